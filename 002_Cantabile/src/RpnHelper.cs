using System.Globalization;

/// <summary>
/// Shows and reads (N)RPN parameter numbers (14 bits: coarse in the high seven, fine in the low
/// seven) in the format chosen in the options, as ProgramNumbers does for program numbers.
/// </summary>
static class RpnHelper
{
    public static Cantabile.RpnFormat format;

    /// <summary>
    /// Combined gives the whole number (123), Separate the coarse and fine parts (0.123),
    /// ZeroPadded the whole number in at least three digits (012).
    /// </summary>
    public static string FormatRpn(int value)
    {
        switch (format)
        {
            case Cantabile.RpnFormat.Separate:
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", value >> 7, value & 0x7f);
            case Cantabile.RpnFormat.ZeroPadded:
                return value.ToString("D3", CultureInfo.InvariantCulture);
        }
        return value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Reads a whole number or a coarse.fine pair, in any of the formats; false when the text is
    /// neither or the number is outside 0 to 16383.
    /// </summary>
    public static bool TryParseRpn(string text, out int value)
    {
        value = 0;
        if (text == null)
            return false;
        var parts = text.Trim().Split('.');
        if (parts.Length == 1)
        {
            if (!int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out value))
                return false;
        }
        else if (parts.Length == 2)
        {
            if (!int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out int coarse) ||
                !int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out int fine) ||
                coarse > 0x7f || fine > 0x7f)
                return false;
            value = (coarse << 7) | fine;
        }
        else
        {
            return false;
        }
        return value <= 0x3fff;
    }

    public static int AddClamped(int value, int delta)
    {
        value += delta;
        if (value < 0)
            value = 0;
        if (value > 0x3fff)
            value = 0x3fff;
        return value;
    }
}
