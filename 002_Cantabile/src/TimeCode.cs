/*
 * Parses text into a time position of one of four kinds: percentage, opaque count, clock time, or
 * bar and beat. Kind records which one, and only that kind's field is filled, plus Sign. Parse and
 * TryParse both delegate to PrivateParse, which reports any bad input by throwing. Parse rewraps
 * that exception as a FormatException, and TryParse returns false with a default result.
 */
using System;

internal struct TimeCode
{
    public static TimeCode Parse(string value)
    {
        try
        {
            return PrivateParse(value);
        }
        catch (Exception x)
        {
            throw new FormatException(StringDecoder.GetString(1409878271), x);
        }
    }

    public static bool TryParse(string value, out TimeCode result)
    {
        try
        {
            result = PrivateParse(value);
            return true;
        }
        catch
        {
            result = default(TimeCode);
            return false;
        }
    }

    /// <summary>
    /// Formats are tried in a fixed order, so an earlier marker wins: '%', then 'n' or 'N', then
    /// ':', then a space. Anything else is read as a bare bar number. An empty or all-space string
    /// fails at value[0].
    /// </summary>
    static TimeCode PrivateParse(string value)
    {
        // Clean up white space at the ends
        value = value.Trim();

        TimeCode result = new TimeCode();
        if (value[0] == '+' || value[0] == '-')
        {
            // Sign stays 0 when there is no leading sign.
            result.Sign = value[0] == '+' ? +1 : -1;
            value = value.Substring(1);
        }

        int pos;
        string[] elements;

        // Percentage time
        pos = value.IndexOf('%');
        if (pos>=0)
        {
            // The marker must be the last character: "50%" gives Fraction 0.5, while "50%x" is
            // rejected.
            if (pos != value.Length - 1 )
                throw new FormatException();

            result.Kind = Cantabile.Utils.TimeCodeKind.Fraction;
            result.Fraction = double.Parse(value.Substring(0, pos)) / 100.0;

            return result;
        }

        // Opaque (track time)
        pos = value.IndexOfAny(new char[] { 'n', 'N' });
        if (pos >= 0)
        {
            // "1234n" gives OpaqueCount 1234.
            if (pos != value.Length - 1)
                throw new FormatException();

            result.Kind = Cantabile.Utils.TimeCodeKind.Opaque;
            result.OpaqueCount = long.Parse(value.Substring(0, pos));
            return result;
        }

        // Real-time
        if (value.Contains(':'))
        {
            elements = value.Split(':');
            for (int i = 0; i < elements.Length; i++)
            {
                // Blank parts, as in ":30", are replaced by a fixed string before parsing.
                if (string.IsNullOrWhiteSpace(elements[i]))
                    elements[i] = StringDecoder.GetString(1410058902);
            }

            if (elements.Length == 3)
            {
                int hours = int.Parse(elements[0]);
                int mins = int.Parse(elements[1]);
                double secs = double.Parse(elements[2]);

                result.Kind = Cantabile.Utils.TimeCodeKind.RealTime;
                // "1:02:03.5" gives 3600 + 120 + 3.5 = 3723.5 seconds.
                result.Seconds = hours * 3600 + mins * 60 + secs;
                return result;
            }
            else if (elements.Length == 2)
            {
                int mins = int.Parse(elements[0]);
                double secs = double.Parse(elements[1]);

                result.Kind = Cantabile.Utils.TimeCodeKind.RealTime;
                // Two parts are minutes and seconds, so "2:30" gives 150.
                result.Seconds = mins * 60 + secs;
                return result;
            }
            else
            {
                throw new FormatException();
            }
        }

        // Musical time
        if (value.Contains(' '))
        {
            elements = value.Split(' ');
            // The split is on a single space, so a doubled space makes three parts and is
            // rejected.
            if (elements.Length != 2)
                throw new FormatException();

            result.Kind = Cantabile.Utils.TimeCodeKind.MusicalTime;
            result.Bar = int.Parse(elements[0]);
            result.Beat = double.Parse(elements[1]);
            return result;
        }

        // A bare number such as "12" is read as that bar with Beat 1.
        result.Kind = Cantabile.Utils.TimeCodeKind.MusicalTime;
        result.Bar = int.Parse(value);
        result.Beat = 1;
        return result;
    }

    public Cantabile.Utils.TimeCodeKind Kind;
    public int Sign;
    public long OpaqueCount;        // Opaque
    public double Seconds;      // Seconds
    public int Bar;         // Measures
    public double Beat;      // Beats
    public double Fraction;      // Fraction
}
