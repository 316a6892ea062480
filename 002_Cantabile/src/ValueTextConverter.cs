/*
 * Converts MIDI values between text and integers using two ranges: plain note values below 128,
 * and intervals stored offset by 1000. Text starting with either of two fixed prefixes is parsed
 * as an interval and raised by 1000. OffsetText parses, shifts by a delta while keeping the value
 * in its own range, and formats the result.
 */
using System;

internal static class ValueTextConverter
{
    public static int ParseMidiValue(string text)
    {
        text = text.Trim();
        if (text.StartsWith(StringDecoder.GetString(1410048805)) || text.StartsWith(StringDecoder.GetString(1410057326)))
        {
            return IntervalFormat.ParseInterval(text) + 1000;
        }
        return NoteNumbers.ParseNote(text);
    }

    public static string FormatMidiValue(int value)
    {
        if (value >= 128)
        {
            return IntervalFormat.FormatSignedInterval(value - 1000, null);
        }
        return NoteNumbers.FormatNumbered(value);
    }

    public static int AdjustValue(int value, int delta)
    {
        if (value < 128)
        {
            value += delta;
            // Plain values clamp to -127..127, so no delta can push them into the interval range
            // at 128 and above.
            if (value <= -127)
            {
                value = -127;
            }
            if (value >= 127)
            {
                value = 127;
            }
        }
        else
        {
            // Intervals are shifted back by 1000, clamped to ±127, then offset again; 1005 with a
            // delta of 200 gives 1127.
            value = value - 1000 + delta;
            if (value < -127)
            {
                value = -127;
            }
            if (value > 127)
            {
                value = 127;
            }
            value += 1000;
        }
        return value;
    }

    public static string OffsetText(string text, int delta)
    {
        return FormatMidiValue(AdjustValue(ParseMidiValue(text), delta));
    }
}
