using System;

namespace Topten.GuiKit
{
    /// <summary>
    /// The base class for exceptions thrown for validation errors.  
    /// </summary>
    public abstract class ValidationErrorBase : Exception
    {
        /// <summary>
        /// Subclasses implement OnErrorShown, which runs once the error has been displayed.
        /// </summary>
        public ValidationErrorBase(string message) : base(message)
        {
        }

		public abstract void OnErrorShown();
    }
}
