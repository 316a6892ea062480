using System;

internal static class IntParser
{
  /// <summary>
  /// Strips one leading prefix character. Returns -1 when the text does not parse, so that cannot
  /// be told apart from a real -1. Null input throws.
  /// </summary>
  public static int ParseInt(string a)
  {
    if (a.StartsWith(StringTable.GetString(-695666009)))
      a = a.Substring(1);
    int result;
    if (int.TryParse(a, out result))
      return result;
    return -1;
  }
}
