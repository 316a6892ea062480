/*
 * Parses and formats pitch intervals counted in semitones and written as octaves and semitones,
 * such as +1.5. ParseInterval converts text to a semitone count limited to -127..127. The Format
 * and Describe methods turn a count back into signed numeric text or localized words, and
 * Transpose chains parsing, an offset, clamping and FormatFull. Both name tables are indexed by
 * the semitone remainder 1 to 11, leaving the empty entry at 0 unused.
 */
using System;
using System.Text;
internal static class IntervalText {
    private static string[] intervalNames = new string[] { string.Empty, Localization.Localize(StringTable.Get(-695665606)), Localization.Localize(StringTable.Get(-695665659)), Localization.Localize(StringTable.Get(-695665647)), Localization.Localize(StringTable.Get(-695665565)), Localization.Localize(StringTable.Get(-695665587)), 
    Localization.Localize(StringTable.Get(-695665575)), Localization.Localize(StringTable.Get(-695665504)), Localization.Localize(StringTable.Get(-695665524)), Localization.Localize(StringTable.Get(-695665506)), Localization.Localize(StringTable.Get(-695665518)), Localization.Localize(StringTable.Get(-695665412)) };
    private static string[] magnitudeNames = new string[] { string.Empty, Localization.Localize(StringTable.Get(-695665424)), Localization.Localize(StringTable.Get(-695665471)), Localization.Localize(StringTable.Get(-695665647)), Localization.Localize(StringTable.Get(-695665565)), Localization.Localize(StringTable.Get(-695665453)), 
    Localization.Localize(StringTable.Get(-695665369)), Localization.Localize(StringTable.Get(-695665360)), Localization.Localize(StringTable.Get(-695665524)), Localization.Localize(StringTable.Get(-695665506)), Localization.Localize(StringTable.Get(-695665518)), Localization.Localize(StringTable.Get(-695665412)) };
    public static int ParseInterval(string text) {
        TextCursor cursor = new TextCursor(text);
        cursor.SkipWhitespace();
        int result;
        int sign = 1;
        if (cursor[0] == '+') {
            cursor++;
        } else if (cursor[0] == '-') {
            sign = -1;
            cursor++;
        }
        cursor.SkipWhitespace();
        int octaves = 0;
        cursor.ReadInt(out octaves);
        int semitones = 0;
        if (cursor[0] == '.') {
            cursor++;
            cursor.ReadInt(out semitones);
        }
        // The sign applies to the whole value: -1.5 gives (12 + 5) * -1 = -17. The semitone part
        // is not limited to 0..11, so 0.14 gives 14.
        result = (octaves * 12 + semitones) * sign;
        // Out-of-range results give 0 instead of being clamped; for example 10.8 is 128 and
        // returns 0.
        if (result < -127 || result > 127) {
            return 0;
        }
        return result;
    }
    public static string FormatSigned(int interval, string zeroText) {
        if (interval == 0) {
            return zeroText;
        }
        // Octaves and semitones come from the absolute value, so -17 formats with the negative
        // sign text, 1 and 5.
        int sign = interval < 0? -1 : 1;
        interval = Math.Abs(interval);
        int octaves = interval / 12;
        int semitones = interval % 12;
        return string.Format(StringTable.Get(-695665404), sign < 0? StringTable.Get(-695667306) : StringTable.Get(-695666259), octaves, semitones);
    }
    public static string DescribeInterval(int interval) {
        if (interval == 0) {
            return Localization.Localize(StringTable.Get(-695665387));
        }
        StringBuilder builder = new StringBuilder();
        if (interval < 0) {
            builder.Append(Localization.Localize(StringTable.Get(-695665310)));
            interval = -interval;
        } else {
            builder.Append(Localization.Localize(StringTable.Get(-695665291)));
        }
        // For 19, one octave is described, the remainder 7 gets the joining text, and
        // intervalNames[7] is appended after a space. Values from 1 to 11 skip this block and
        // index the table directly.
        if (interval >= 12) {
            int octaves = interval / 12;
            if (octaves == 1) {
                builder.Append(Localization.Localize(StringTable.Get(-695665330)));
            } else {
                builder.AppendFormat(Localization.Localize(StringTable.Get(-695665313)), octaves);
            }
            interval %= 12;
            if (interval != 0) {
                builder.Append(Localization.Localize(StringTable.Get(-695665238)));
            }
        }
        if (interval != 0) {
            builder.Append(' ');
            builder.Append(intervalNames[interval]);
        }
        return builder.ToString();
    }
    /// <summary>
    /// Follows the same steps as DescribeInterval, but with no sign word, no space before the name
    /// and the magnitudeNames table.
    /// </summary>
    public static string DescribeMagnitude(int interval) {
        if (interval == 0) {
            return Localization.Localize(StringTable.Get(-695665387));
        }
        StringBuilder builder = new StringBuilder();
        if (interval < 0) {
            interval = -interval;
        }
        if (interval >= 12) {
            int octaves = interval / 12;
            if (octaves == 1) {
                builder.Append(Localization.Localize(StringTable.Get(-695665219)));
            } else {
                builder.AppendFormat(Localization.Localize(StringTable.Get(-695665268)), octaves);
            }
            interval %= 12;
            if (interval != 0) {
                builder.Append(Localization.Localize(StringTable.Get(-695665250)));
            }
        }
        if (interval != 0) {
            builder.Append(magnitudeNames[interval]);
        }
        return builder.ToString();
    }
    /// <summary>
    /// For 0, FormatSigned returns its own zero text and DescribeMagnitude returns its localized
    /// zero text.
    /// </summary>
    public static string FormatFull(int interval) {
        return string.Format(StringTable.Get(-695665264), FormatSigned(interval, StringTable.Get(-695665184)), DescribeMagnitude(interval));
    }
    public static string Transpose(string text, int offset) {
        // Parsing happens before the offset, so input that ParseInterval rejects starts from 0:
        // 10.8 with offset 5 gives 5. The sum is then clamped to -127..127 instead of being reset.
        int result = ParseInterval(text) + offset;
        if (result <= -127) {
            result = -127;
        }
        if (result >= 127) {
            result = 127;
        }
        return FormatFull(result);
    }
}
