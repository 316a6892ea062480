using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// SHA-1 of the UTF-8 bytes of a string.
/// </summary>
static class HashHelper
{
	public static byte[] ComputeSha1Bytes(string input)
	{
		// Create a new SHA1 hash.
		SHA1 sha = SHA1.Create();

		// Convert the input string to a byte array and compute the hash.
		byte[] data = sha.ComputeHash(Encoding.UTF8.GetBytes(input));
		return data;
	}

	/// <summary>
	/// Yields 40 uppercase hex digits, two per byte.
	/// </summary>
	public static string ComputeSha1Hex(string input)
	{
		var sb = new StringBuilder();
		foreach (var b in ComputeSha1Bytes(input))
		{
			sb.Append(b.ToString("X2"));
		}

		return sb.ToString();
	}
}
