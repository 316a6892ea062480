/*
 * Turns a 16-bit channel bitmask into a label. A single channel is shown by number and all sixteen
 * as the multiple-channels text. Any other mask becomes a list of numbers and ranges after the
 * plural prefix.
 */
using System.Collections.Generic;
using Cantabile;

static class ChannelMaskFormatter
{
    public static string Format(uint bitmask)
    {
        // The singular and plural prefixes both use the same Channel string.
        return Format(bitmask, Localizer.Translate(Strings.Channel, null), Localizer.Translate(Strings.Channel, null), Localizer.Translate(Strings.Multiple_Channels, null));
    }

    public static string Format(uint bitmask, string channel_name_singular, string channel_name_plural, string multiple_channel_name)
    {
        for (int i = 0; i < 16; i++)
        {
            // Matches a mask with exactly one of the low 16 bits set; for example, 0x0004 gives
            // the prefix followed by 3.
            if ((uint)(1 << i) == bitmask)
            {
                return string.Format("{0} {1}", channel_name_singular, i + 1);
            }
        }

        if (bitmask == 0xFFFF)
            return multiple_channel_name;

        var list = new List<string>();
        for (int i = 0; i < 16; i++)
        {
            if ((bitmask & (1 << i)) != 0)
            {
                var start = i;
                // Extends i over the run of set bits. A run of two is listed as two numbers and a
                // longer run as a range, so 0x000B gives 1, 2 and 4.
                while (i < 15 && ((bitmask & (1 << (i + 1))) != 0))
                    i++;

                if (i == start)
                    list.Add(string.Format(Strings.OSC_Channel_Number, i + 1));
                else if (i == start + 1)
                {
                    list.Add(string.Format(Strings.OSC_Channel_Number, start + 1));
                    list.Add(string.Format(Strings.OSC_Channel_Number, start + 2));
                }
                else
                    list.Add(string.Format(Strings.OSC_Channel_Ranges, start + 1, i + 1));
            }
        }

        return string.Format("{0} {1}", channel_name_plural, string.Join(", ", list));
    }
}
