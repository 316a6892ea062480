/*
 * Wraps an exception with an HTTP status code, given either as a plain int or as an HttpStatusCode
 * value cast to its number.
 */
using System;
using System.Net;

sealed class HttpException : Exception
{
	readonly int _statusCode;

	public HttpException(int status)
	{
		_statusCode = status;
	}

	public HttpException(HttpStatusCode status)
	{
		// The cast yields the enum's numeric code, so HttpStatusCode.NotFound stores 404.
		_statusCode = (int)status;
	}

	public HttpException(int status, string message) : base(message)
	{
		_statusCode = status;
	}

	public HttpException(HttpStatusCode status, string message) : base(message)
	{
		_statusCode = (int)status;
	}

	public HttpException(int status, string message, Exception innerException) : base(message, innerException)
	{
		_statusCode = status;
	}

	public HttpException(HttpStatusCode status, string message, Exception innerException) : base(message, innerException)
	{
		_statusCode = (int)status;
	}

	public int GetStatusCode()
	{
		return _statusCode;
	}

	/// <summary>
	/// Returns the same stored code as GetStatusCode.
	/// </summary>
	public int ReadStatusCode()
	{
		return _statusCode;
	}
}
