/*
 * An exception type that only passes its message on to Exception.
 */
using System;

internal sealed class ConfigurationException : Exception
{
    public ConfigurationException(string message) : base (message)
    {
    }
}
