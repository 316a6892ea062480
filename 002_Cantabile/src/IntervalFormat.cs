/*
 * Converts semitone intervals between text and numbers. ParseInterval reads a signed
 * octaves.semitones string into a semitone count, and FormatSignedInterval writes one back out.
 * DescribeInterval and DescribeShortInterval build localized wording from the octave count and a
 * leftover semitone name, which they take from the flat-spelled and sharp-spelled tables
 * respectively. FormatIntervalPair joins the signed and short forms, and OffsetInterval parses,
 * shifts, clamps and reformats.
 */
using System;
using System.Linq;
using System.Text;
using Topten.GuiKit;

static class IntervalFormat
{
    /// <summary>
    /// Indexed by the semitone remainder 0 to 11; index 0 is empty because whole octaves are worded
    /// separately.
    /// </summary>
    static string[] SIntervalValueToStringFlats = new string[]
    {
        string.Empty,
        Localizer.Translate(StringDecoder.GetString(1409883887), null),
        Localizer.Translate(StringDecoder.GetString(1409883900), null),
        Localizer.Translate(StringDecoder.GetString(1409880336), null),
        Localizer.Translate(StringDecoder.GetString(1409880358), null),
        Localizer.Translate(StringDecoder.GetString(1409880372), null),
        Localizer.Translate(StringDecoder.GetString(1409880392), null),
        Localizer.Translate(StringDecoder.GetString(1409880417), null),
        Localizer.Translate(StringDecoder.GetString(1409880437), null),
        Localizer.Translate(StringDecoder.GetString(1409880459), null),
        Localizer.Translate(StringDecoder.GetString(1409880471), null),
        Localizer.Translate(StringDecoder.GetString(1409880485), null),
    };

    /// <summary>
    /// Uses the same indexing as the flat table, and several entries share the flat table's
    /// translations.
    /// </summary>
    static string[] SIntervalValueToStringSharps = new string[]
    {
        string.Empty,
        Localizer.Translate(StringDecoder.GetString(1409880497), null),
        Localizer.Translate(StringDecoder.GetString(1409880512), null),
        Localizer.Translate(StringDecoder.GetString(1409880336), null),
        Localizer.Translate(StringDecoder.GetString(1409880358), null),
        Localizer.Translate(StringDecoder.GetString(1409880534), null),
        Localizer.Translate(StringDecoder.GetString(1409880546), null),
        Localizer.Translate(StringDecoder.GetString(1409880561), null),
        Localizer.Translate(StringDecoder.GetString(1409880437), null),
        Localizer.Translate(StringDecoder.GetString(1409880459), null),
        Localizer.Translate(StringDecoder.GetString(1409880471), null),
        Localizer.Translate(StringDecoder.GetString(1409880485), null),
    };

    /// <summary>
    /// Example: "-1.3" gives sign -1, octaves 1 and semis 3, so the result is -(12 + 3) = -15.
    /// </summary>
    public static int ParseInterval(string s)
    {
        StringPointer p = new StringPointer(s);

        // Whitespace
        p.SkipWhiteSpace();

        // Sign?
        int sign = 1;
        if (p[0] == '+')
            p++;
        else if (p[0] == '-')
        {
            sign = -1;
            p++;
        }

        // Whitespace
        p.SkipWhiteSpace();

        // Octaves
        int octaves = 0;
        p.ParseInt(out octaves);

        int semis = 0;
        // A dot introduces the semitone part; without it semis stays 0, so "2" means 24 semitones.
        if (p[0] == '.')
        {
            p++;
            p.ParseInt(out semis);
        }

        int ret = (octaves * 12 + semis) * sign;
        // Out-of-range results become 0 rather than being clamped, so "11.0" (132) parses as
        // unison.
        if (ret < -127 || ret > 127)
            return 0;
        return ret;

    }

    /// <summary>
    /// A null unison string lets zero fall through and be formatted like any other interval, with
    /// the positive sign.
    /// </summary>
    public static string FormatSignedInterval(int interval, string unison)
    {
        // Unison?
        if (interval == 0 && unison != null)
            return unison;

        // Sign part
        int sign = interval < 0 ? -1 : 1;
        // The magnitude is split into octaves and remainder, so -15 gives sign -1, octaves 1 and
        // semis 3.
        interval = Math.Abs(interval);

        int octaves = interval / 12;
        int semis = interval % 12;

        return string.Format(StringDecoder.GetString(1409880573), sign < 0 ? StringDecoder.GetString(1410057326) : StringDecoder.GetString(1410048805), octaves, semis);
    }

    /// <summary>
    /// Builds a direction word, then the octave wording, then the flat-spelled remainder; zero gets
    /// its own translated word instead.
    /// </summary>
    public static string DescribeInterval(int interval)
    {
        if (interval == 0)
            return Localizer.Translate(StringDecoder.GetString(1409880076), null);

        StringBuilder s = new StringBuilder();

        if (interval < 0)
        {
            s.Append(Localizer.Translate(StringDecoder.GetString(1409880103), null));
            interval = -interval;
        }
        else
        {
            s.Append(Localizer.Translate(StringDecoder.GetString(1409880108), null));
        }

        if (interval >= 12)
        {
            int octaves = interval / 12;
            if (octaves == 1)
                s.Append(Localizer.Translate(StringDecoder.GetString(1409880123), null));
            else
                s.AppendFormat(Localizer.Translate(StringDecoder.GetString(1409880138), null), octaves);

            // Only the remainder below 12 is left, which keeps the table index within 0 to 11; a
            // joining word is added only when both octaves and a remainder exist.
            interval %= 12;
            if (interval != 0)
                s.Append(Localizer.Translate(StringDecoder.GetString(1409880159), null));
        }

        if (interval != 0)
        {
            s.Append(' ');
            s.Append(SIntervalValueToStringFlats[interval]);
        }

        return s.ToString();

    }

    /// <summary>
    /// Unlike DescribeInterval, this drops the sign entirely, so -7 and 7 give the same text, and
    /// it appends the sharp-spelled name with no leading space.
    /// </summary>
    public static string DescribeShortInterval(int interval)
    {
        if (interval == 0)
            return Localizer.Translate(StringDecoder.GetString(1409880076), null);

        StringBuilder s = new StringBuilder();

        if (interval < 0)
        {
            interval = -interval;
        }

        if (interval >= 12)
        {
            int octaves = interval / 12;
            if (octaves == 1)
                s.Append(Localizer.Translate(StringDecoder.GetString(1409880164), null));
            else
                s.AppendFormat(Localizer.Translate(StringDecoder.GetString(1409880181), null), octaves);

            interval %= 12;
            if (interval != 0)
                s.Append(Localizer.Translate(StringDecoder.GetString(1409880203), null));
        }

        if (interval != 0)
        {
            s.Append(SIntervalValueToStringSharps[interval]);
        }

        return s.ToString();

    }

    public static string FormatIntervalPair(int interval)
    {
        // At zero, the signed part shows the supplied unison text instead of a formatted number.
        return string.Format(StringDecoder.GetString(1409880209), FormatSignedInterval(interval, StringDecoder.GetString(1409880225)), DescribeShortInterval(interval));
    }

    /// <summary>
    /// The input is parsed as an interval string, and the shifted value is clamped to -127..127
    /// before formatting. For example, "0.5" plus 3 gives 8.
    /// </summary>
    public static string OffsetInterval(string midiNote, int semitones)
    {
        int iNote = IntervalFormat.ParseInterval(midiNote) + semitones;
        if (iNote <= -127)
            iNote = -127;
        if (iNote >= 127)
            iNote = 127;
        return FormatIntervalPair(iNote);
    }
}
