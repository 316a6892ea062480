using System;

/// <summary>
/// An error the program reports to the user with its message, such as an audio driver that can't
/// be opened.
/// </summary>
public class ProgramException : Exception
{
    public ProgramException(string message) : base(message)
    {
    }
}
