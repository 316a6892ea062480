using System;

/// <summary>
/// A template failed to load: the message, and where in the template source the fault lies.
/// </summary>
internal class LoadException : Exception
{
    public LoadException(string message, LocationLabel location) : base(message)
    {
        Location = location;
    }

    /// <summary>
    /// At the lexer's current token.
    /// </summary>
    public LoadException(string message, TemplateLexer lexer) : this(message, lexer.SaveState())
    {
    }

    public readonly LocationLabel Location;
}
