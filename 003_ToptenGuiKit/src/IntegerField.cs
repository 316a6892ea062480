using System.Linq;

namespace Topten.GuiKit
{
    /// <summary>
    /// A text field that accepts only integer values.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class IntegerField : TextField
    {
        /// <summary>
        /// The value to be used if the text field does not parse.
        /// </summary>
        public int DefaultValue;

        /// <summary>
        /// A minimum value.
        /// </summary>
        public int? MinValue;

        /// <summary>
        /// A maximum value.
        /// </summary>
        public int? MaxValue;

        /// <summary>
        /// A step size for the spinner clicks.
        /// </summary>
        public int Step;

        /// <summary>
        /// Creates a new IntegerField
        /// </summary>
        public IntegerField()
        {
            Width = 80;
            HasSpinner = true;
            DefaultValue = 0;
            Step = 1;
            MinValue = null;
            MaxValue = null;
        }

        /// <summary>
        /// Gets whether the string in the field can be parsed to an integer.
        /// </summary>
        public bool IsValid
        {
            get
            {
                // The text has to parse and also fall within MinValue and MaxValue; Value, by
                // contrast, silently clamps.
                if (!OnParse(Text, out int val))
                    return false;

                if (MinValue.HasValue && val < MinValue.Value)
                    return false;

                if (MaxValue.HasValue && val > MaxValue.Value)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Parse an integer from a string
        /// </summary>
        /// <param name="value">The string to be converted</param>
        /// <param name="val">The integer value</param>
        /// <returns>true if the string parsed; otherwise false</returns>
        public virtual bool OnParse(string value, out int val) => int.TryParse(value, out val);

        /// <summary>
        /// Format an integer into a string
        /// </summary>
        /// <param name="val">The integer to convert</param>
        /// <returns>The string representing the value</returns>
        public virtual string OnFormat(int val) => val.ToString();

        /// <summary>
        /// Get/set the integer value
        /// </summary>
        public int Value
        {
            get
            {
                // Text that does not parse gives DefaultValue, and that default is not clamped.
                if (!OnParse(Text, out int val))
                    return DefaultValue;

                return ClampValue(val);

            }
            set
            {
                 Text = OnFormat(ClampValue(value));
            }
        }

        /// <inheritdoc/>
        protected override void OnSpinner(int delta)
        {
            // Each spinner step reads the clamped value, adds the step, and clamps again. Starting
            // from 9 with MaxValue 10 and Step 5, the result is 10.
            Value += Step * delta;
        }

        int ClampValue(int val)
        {
            if (MinValue.HasValue && val < MinValue.Value)
                val = MinValue.Value;

            if (MaxValue.HasValue && val > MaxValue.Value)
                val = MaxValue.Value;

            return val;
        }

        /// <inheritdoc/>
        protected override void OnFocusPresenceChanged()
        {
            // Clamp to min/max
            if (ActiveFocusPresence == Presence.Absent)
            {
                // Reassigning the value when focus leaves rewrites the text as a clamped,
                // formatted number. Text that did not parse is replaced with DefaultValue.
                Value = Value;
            }

            base.OnFocusPresenceChanged();
        }
    }
}
