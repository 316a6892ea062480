/*
 * Exception that Inflater throws when compressed data is malformed, such as a failed header check
 * or mismatched stored lengths.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
internal class InflateException : ApplicationException
{
	protected InflateException(SerializationInfo info, StreamingContext context)
		: base(info, context) { }

	public InflateException() { }

	public InflateException(string message)
		: base(message) { }

	public InflateException(string message, Exception innerException)
		: base(message, innerException) { }
}
