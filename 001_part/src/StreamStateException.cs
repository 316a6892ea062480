using System;

/// <summary>
/// Thrown when a store is read before anything was written to it.
/// </summary>
internal sealed class StreamStateException : Exception
{
    public StreamStateException(string message)
        : base(message)
    {
    }
}
