/*
 * Parses text as an int, first removing one string-table prefix if present, and returns -1 when
 * parsing fails.
 */
using System;

internal static class IntParser
{
  public static int ParseInt(string text)
  {
    if (text.StartsWith(StringTable.GetString(-695666009)))
      text = text.Substring(1);
    int result;
    if (int.TryParse(text, out result))
      return result;
    return -1;
  }
}
