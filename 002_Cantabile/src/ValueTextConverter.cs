using System;

internal static class ValueTextConverter
{
    /// <summary>
    /// Intervals are stored offset by 1000. For example, an interval of -3 is stored as 997.
    /// </summary>
    public static int ParseMidiValue(string a)
    {
        a = a.Trim();
        if (a.StartsWith(StringDecoder.GetString(1410048805)) || a.StartsWith(StringDecoder.GetString(1410057326)))
        {
            return IntervalFormat.ParseInterval(a) + 1000;
        }
        return NoteNumbers.ParseNote(a);
    }

    /// <summary>
    /// Any value of 128 or more is treated as an offset interval.
    /// </summary>
    public static string FormatMidiValue(int a)
    {
        if (a >= 128)
        {
            return IntervalFormat.FormatSignedInterval(a - 1000, null);
        }
        return NoteNumbers.FormatNumbered(a);
    }

    /// <summary>
    /// Notes clamp to -127..127. Intervals clamp their unoffset value to the same range and then
    /// get the offset back. For example, 1125 plus 5 gives 1127.
    /// </summary>
    public static int AdjustValue(int a, int b)
    {
        if (a < 128)
        {
            a += b;
            if (a <= -127)
            {
                a = -127;
            }
            if (a >= 127)
            {
                a = 127;
            }
        }
        else
        {
            a = a - 1000 + b;
            if (a < -127)
            {
                a = -127;
            }
            if (a > 127)
            {
                a = 127;
            }
            a += 1000;
        }
        return a;
    }

    public static string OffsetText(string a, int b)
    {
        return FormatMidiValue(AdjustValue(ParseMidiValue(a), b));
    }
}
