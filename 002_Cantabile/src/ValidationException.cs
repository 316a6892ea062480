/*
 * Exception that carries only a message and adds nothing more.
 */
using System;

internal sealed class ValidationException : Exception
{
    public ValidationException(string message) : base(message)
    {
    }
}
