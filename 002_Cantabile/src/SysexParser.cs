/// <summary>
/// Reads the sysex text a binding keeps in its string parameter: the first line is the message,
/// written as hex bytes ("F0 7E 00 F7") in the pattern syntax BitPatternMatcher compiles.
/// </summary>
internal static class SysexParser
{
    /// <summary>
    /// Splits the text into its first line (the sysex) and the lines after it; false when there is
    /// no sysex line.
    /// </summary>
    public static bool TrySplitSysex(string text, out string sysex, out string remainder)
    {
        int nl = text.IndexOf('\n');
        sysex = (nl < 0 ? text : text.Substring(0, nl)).Trim();
        remainder = nl < 0 ? null : text.Substring(nl + 1);
        return sysex.Length != 0;
    }

    /// <summary>
    /// Compiles the text as a byte pattern and builds its bytes; a text that does not compile gives
    /// the matcher's error and no bytes.
    /// </summary>
    public static bool TryParseBytes(string text, out byte[] data, out string error)
    {
        var matcher = new BitPatternMatcher();
        matcher.SetPattern(text);
        error = matcher.GetError();
        data = matcher.IsValid() ? matcher.Extract() : null;
        return data != null;
    }
}
