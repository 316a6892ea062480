using System;

// Application initialization errors are sometimes non-distinct and confusing, so this custom exception class
// is thrown to provide a valuable starting point for figuring out where exactly initialization has gone wrong.

namespace Topten.GuiKit
{
    /// <summary>
    /// Thrown for any exception out of the init callback or on_WillRun. Application.Run lets it
    /// escape instead of passing it to ExceptionFilter.
    /// </summary>
    public class ApplicationInitException : Exception
    {
        public ApplicationInitException(Exception innerException) : base("Application failed to start", innerException)
        {
        }

        public override string ToString()
        {
            // This assumes InnerException is non-null, which holds because the only constructor
            // takes it.
            return $"{Message}. {InnerException.Message}";
        }
    }

}
