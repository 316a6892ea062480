/*
 * Converts position values to display labels and back. Integers are shown with an added offset and
 * an optional label, other values through ToString, and position 0 can be shown as a
 * caller-supplied start text.
 */
using System;

internal static class LabelFormatter
{
    /// <summary>
    /// A null value returns a fixed string. The int case adds offset before formatting, so value 4
    /// with offset 1 is shown as 5; other values use ToString.
    /// </summary>
    public static string Format(string label, object value, int offset, bool valueOnly)
    {
        if (value == null)
        {
            return StringDecoder.GetString(1410034335);
        }

        if (valueOnly)
        {
            if (value is int)
            {
                var pos = (int)value;
                return string.Format(StringDecoder.GetString(1410066233), pos + offset);
            }

            return value.ToString();
        }
        else
        {
            if (value is int)
            {
                var pos = (int)value;
                return string.Format(StringDecoder.GetString(1409966414), label, pos + offset);
            }
            else
            {
                return string.Format(StringDecoder.GetString(1409966431), label, value.ToString());
            }
        }
    }

    public static string Format(string label, object value, string startText, int offset, bool valueOnly)
    {
        // Handle zero point to point as "start"
        if (value is int)
        {
            var pos = (int)value;
            if (pos == 0)
            {
                return startText;
            }
        }

        return LabelFormatter.Format(label, value, offset, valueOnly);
    }

    /// <summary>
    /// Formats a range from two values, with the to side always using offset 1. A from value of int
    /// 0 drops the from part and shows only the to side.
    /// </summary>
    public static string Format(string fromLabel, object from, string toLabel, object to)
    {
        // Handle zero point to point as "start"
        if (from is int)
        {
            var pos = (int)from;
            if (pos == 0)
            {
                return LabelFormatter.Format(toLabel, to, 1, false);
            }
        }

        return string.Format(StringDecoder.GetString(1409966447), LabelFormatter.Format(fromLabel, from, 0, false), LabelFormatter.Format(toLabel, to, 1, false));
    }

    /// <summary>
    /// Inverse of Format. After trimming, text that begins with the prefix string, and whose rest
    /// from the second character parses as an int, returns that int minus offset. Any other text
    /// comes back as the trimmed string, and null gives an empty string.
    /// </summary>
    public static object Parse(string text, int offset)
    {
        if (text == null)
        {
            return string.Empty;
        }

        text = text.Trim();
        if (text.StartsWith(StringDecoder.GetString(1410057067)))
        {
            if (int.TryParse(text.Substring(1), out var number))
            {
                return number - offset;
            }
        }

        return text;
    }

    public static object Parse(string text, string startText, int offset)
    {
        if (text == null)
        {
            return 0;
        }

        // A case-insensitive match on the start text maps back to 0, mirroring the Format overload
        // that shows 0 as startText.
        if (string.Compare(text, startText, true) == 0)
        {
            return 0;
        }

        return LabelFormatter.Parse(text, offset);
    }
}
