using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;

using Microsoft.Win32;

static class CommandLineQuoting
{
	/// <summary>
	/// Escape and quote an command line argument
	/// </summary>
	/// <param name="str">The command line argument to escape</param>
	/// <returns>The quoted and escaped command line argument</returns>
	public static string QuoteArgument(string str)
	{
		StringBuilder sb = new StringBuilder();
		EscapeCommandLineArg(sb, str ?? string.Empty);
		return sb.ToString();
	}

	/// <summary>
	/// Combine two escaped command line arguments
	/// </summary>
	/// <param name="str1">The already escaped command line argument</param>
	/// <param name="str2">The unescaped command line argument</param>
	/// <returns>The two arguments joined</returns>
	public static string QuoteSwitch(string str1, string str2)
	{
		StringBuilder sb = new StringBuilder(str1);
		sb.Append(':');
		EscapeCommandLineArg(sb, str2 ?? string.Empty);
		return sb.ToString();
	}

	/// <summary>
	/// Combine multiple escaped command line arguments
	/// </summary>
	/// <param name="args">An enumerable of already escaped command line argument</param>
	/// <returns>A joined command line string</returns>
	public static string JoinArguments(IEnumerable<string> args)
	{
		// Null or empty entries are skipped, so no doubled spaces appear.
		StringBuilder sb = new StringBuilder();
		foreach (var arg in args)
		{
			if (string.IsNullOrEmpty(arg))
				continue;

			if (sb.Length > 0)
				sb.Append(' ');
			sb.Append(arg);
		}
		return sb.ToString();
	}

	/// <summary>
	/// Wraps the argument in double quotes. Backslashes are doubled only before a quote or the
	/// closing quote, and each quote gets one more backslash. For example, a\"b becomes "a\\\"b"
	/// and c:\dir\ becomes "c:\dir\\". This lets the standard Windows argument parser give back the
	/// original text.
	/// </summary>
	private static void EscapeCommandLineArg(StringBuilder result, string arg)
	{
		result.Append('"');

		// Process the string to produce the specific format.
		int backslashes = 0;
		foreach (char chr in arg)
		{
			if (chr == '\\')
			{
				backslashes++;
			}
			else
			{
				if (chr == '"')
				{
					// Doubles the pending backslashes so they stay literal, and adds one more to
					// escape the quote.
					result.Append('\\', backslashes * 2 + 1);
				}
				else
				{
					// Backslashes that are not before a quote are literal, so they are written
					// unchanged.
					result.Append('\\', backslashes);
				}

				backslashes = 0;
				result.Append(chr);
			}
		}

		// Add the last \'s again.
		result.Append('\\', backslashes * 2);

		// End the quote.
		result.Append('"');
	}
}
