/*
 * Formats seconds as clock-style text and parses such text back, using the invariant culture both
 * ways.
 */
using System;
using System.Globalization;
using System.Linq;
using Topten.GuiKit;

static class DurationText
{
    public static string ToDurationString(double sec)
    {
        // The hh specifier is only the hours component, so whole days are dropped: 90000 seconds
        // gives 01:00:00.
        return TimeSpan.FromSeconds(sec).ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture);
    }


    public static string ToShortDurationString(double sec)
    {
        return TimeSpan.FromSeconds(sec).ToString(@"mm\:ss\.fff", CultureInfo.InvariantCulture);
    }



    public static bool TryParseDuration(string str, out double seconds)
    {
        seconds = 0;
        str = str.Trim();
        // Text without a colon, or with an inner space, is rejected, so a bare number never parses
        // as seconds.
        if (str.IndexOf(':') < 0 || str.IndexOf(' ') >= 0)
            return false;

        // Allow leading +
        if (str.StartsWith("+"))
            str = str.Substring(1);

        // Reversed so index 0 is seconds. "1:02:03.5" yields 3723.5, and minutes are not
        // range-checked, so "1:75" yields 135.
        var parts = str.Split(':').Reverse().ToArray();

        // Check at most 3 parts
        if (parts.Length > 3)
            return false;

        // Seconds
        double s = 0;
        if (parts.Length >= 1)
        {
            if (!double.TryParse(parts[0], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out s))
                return false;
        }

        // Minutes
        int m = 0;
        if (parts.Length >= 2)
        {
            // NumberStyles.None rejects signs, spaces and empty parts, so ":30" fails.
            if (!int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out m))
                return false;
        }

        // Hours
        int h = 0;
        if (parts.Length >= 3)
        {
            if (!int.TryParse(parts[2], NumberStyles.None, CultureInfo.InvariantCulture, out h))
                return false;
        }

        // Done
        seconds = h * 60 * 60 + m * 60 + s;
        return true;
    }
}
