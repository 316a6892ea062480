namespace Topten.GuiKit
{
    /// <summary>
    /// Can be thrown when editing information in a form that contains an error.
    /// </summary>
    /// <remarks>
    /// Several standard views throw this exception... eg: NumericField
    /// in the event that the entered value was invalid.
    /// </remarks>
    public class ValidationError : ValidationErrorBase
    {
        /// <summary>
        /// Initializes a new <see cref="ValidationError"/>
        /// </summary>
        /// <param name="message">The validation failure message</param>
        /// <param name="editor">The editor failing validation</param>
        public ValidationError(string message, View editor = null)
            : base(message)
        {
            Editor = editor;
        }

        /// <summary>
        /// Gets the editor view containing the failed edit
        /// </summary>
        public View Editor { get; private set; }

        /// <summary>
        /// Can be overridden by derived classes to handle display of the error message
        /// when the error has been presented to the user.
        /// </summary>
        /// <remarks>
        /// The base implementation attempts to make the failing editor the input focus.
        /// </remarks>
        public override void OnErrorShown()
        {
            // Moves focus to the failing editor only when one was given.
            if (Editor != null)
            {
                Editor.TakeFocus(true);
            }
        }
    }
}
