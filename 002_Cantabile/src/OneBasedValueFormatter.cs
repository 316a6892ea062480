/*
 * Converts between displayed numbers and stored values 0 to 127 by subtracting or adding
 * DisplayOffset. With offset 1, "16" parses to 15 and 15 formats as "16".
 */
using System;
using Topten.GuiKit;

/// <summary>
/// Parses and formats numbers shown to the user with an offset
/// </summary>
internal static class OneBasedValueFormatter
{
    public static int DisplayOffset = 1;

    public static bool TryParse(string str, out int channel)
    {
        try
        {
            channel = Parse(str);
            return true;
        }
        catch
        {
            channel = 0;
            return false;
        }
    }

    public static int Parse(string str)
    {
        var i = int.Parse(str) - DisplayOffset;
        // The range check applies to the stored value, so with offset 1 the accepted text is 1 to
        // 128. Format performs no range check.
        if (i < 0 || i > 127)
            throw new FormatException(StringDecoder.GetString(1410056426));

        return i;
    }

    public static string Format(int channel)
    {
        return (channel + DisplayOffset).ToString();
    }
}
