/*
 * Tests a string, ignoring case, against one fixed pattern fetched from StringDecoder.
 */
using System.Text.RegularExpressions;

internal static class RegexHelpers
{
    public static bool IsMatchingPattern(string value)
    {
        return Regex.IsMatch(value, StringDecoder.GetString(1409882420), RegexOptions.IgnoreCase);
    }
}
