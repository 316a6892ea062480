namespace Topten.GuiKit
{
    /// <summary>
    /// The state of an input method composition: text already committed, text still being
    /// composed, the caret within it and how each run of it is marked
    /// </summary>
    public class ImeCompositionString
    {
        public ImeComposeKind Kind;

        /// <summary>
        /// Text the input method has committed
        /// </summary>
        public string Result;

        /// <summary>
        /// Text still being composed (null once the composition is finished)
        /// </summary>
        public string Composition;

        public int CaretPosition;

        public AttributeRange[] Attributes;

        /// <summary>
        /// The committed text followed by the text being composed
        /// </summary>
        public string FullString => (Result ?? "") + (Composition ?? "");

        /// <summary>
        /// How the input method marks a run of the composition (the Win32 ATTR_* values)
        /// </summary>
        public enum Attribute
        {
            Input = 0,
            TargetConverted = 1,
            Converted = 2,
            TargetNotConverted = 3,
            InputError = 4,
            FixedConverted = 5,
        }

        public struct AttributeRange
        {
            public int Offset;
            public int Length;
            public Attribute Kind;
        }
    }
}
