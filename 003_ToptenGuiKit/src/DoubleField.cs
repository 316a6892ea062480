namespace Topten.GuiKit
{
	/// <summary>
	/// A text box view that handles only entry of floating point numbers
	/// </summary>
	public class DoubleField : TextField
	{
		/// <summary>
		/// Construct an instance of DoubleField
		/// </summary>
		public DoubleField()
		{
			Width = 80;
			HasSpinner = true;
			DefaultValue = 0;
			Format = "N2";
			Step = 1;
			MinValue = null;
			MaxValue = null;
		}

		/// <summary>
		/// A property that returns true of the text box contents can be parsed correctly into
		/// a floating point number.
		/// </summary>
		public bool IsValid
		{
			get
			{
				double val;
				// IsValid uses OnParse and the limits, and Value below uses OnParse too.
				// An overridden parser therefore affects both.
				if (!OnParse(Text, out val))
					return false;

				if (MinValue != null && val < MinValue.Value)
					return false;

				if (MaxValue != null && val > MaxValue.Value)
					return false;

				return true;
			}
		}

		/// <summary>
		/// A property to access the current value of the field. Can be set or gotten. Gets
		/// the value to DefaultValue if the current text can't be parsed (ie: is invalid).
		/// </summary>
		public double Value
		{
			get
			{
				double val;
				if (!OnParse(Text, out val))
					return DefaultValue;
				// Out-of-range text reads as the nearest limit. For example, with MaxValue 10,
				// text of 25 reads as 10.
				return ClampValue(val);
			}
			set
			{
				Text = OnFormat(ClampValue(value));
			}
		}

		/// <summary>
		/// Called when a double needs to be parsed from a string. The default implmentation
		/// uses double.TryParse.
		/// </summary>
		/// <param name="value">The string to be parsed</param>
		/// <param name="val">The out parameter to receive the decoded value</param>
		/// <returns>True if the value could be parsed, false if the string isn't a valid double value.</returns>
		/// <remarks>This method should parse the value using the CurrentCulture.</remarks>
		public virtual bool OnParse(string value, out double val)
		{
			return double.TryParse(value, out val);
		}

		/// <summary>
		/// Called when a double needs to be formatted as a string. The default implementation
		/// uses val.ToString(...) using the `Format` descriptor.
		/// </summary>
		/// <param name="val">The double value to be formatted</param>
		/// <returns>The formatted string</returns>
		/// <remarks>Important: the supplied formatting must result in numbers that can be parsed
		/// by the same instance of the `DoubleField` widget.</remarks>
		public virtual string OnFormat(double val)
		{
			return val.ToString(Format);
		}

		protected override void OnSpinner(int delta)
		{
			// Each spinner click changes the value by Step, then the result is clamped and
			// reformatted. For example, 9.5 + 1 with Max 10 gives "10.00".
			Value = Value + (Step * delta);
		}

		private double ClampValue(double val)
		{
			// The minimum is checked first, so if MinValue is above MaxValue the result is
			// MaxValue.
			if (MinValue != null && val < MinValue.Value)
				val = MinValue.Value;

			if (MaxValue != null && val > MaxValue.Value)
				val = MaxValue.Value;

			return val;
		}

		protected override void OnFocusPresenceChanged()
		{
			if (ActiveFocusPresence == Presence.Absent)
			{
				// This resets formating and clamps value
				Value = Value;
			}

			// Base implementation
			base.OnFocusPresenceChanged();
		}

		/// <summary>
		/// The value returned when the current field value isn't valid
		/// </summary>
		public double DefaultValue;

		/// <summary>
		/// The number format specifier that passed to value.ToString(...) to format the value
		/// returned by the Value property. The default implementation of `Parse` and `Format`
		/// both use this format.
		/// </summary>
		public string Format;

		/// <summary>
		/// An optional minimum value accepted by the control
		/// </summary>
		public double? MinValue;

		/// <summary>
		/// An optional maximum value accepted by the control
		/// </summary>
		public double? MaxValue;

		/// <summary>
		/// The step by which the spinner will increase / decrease the value
		/// </summary>
		public double Step;
	}
}
