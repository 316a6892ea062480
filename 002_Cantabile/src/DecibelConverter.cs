/*
 * Converts between decibels and linear gain, and turns decibel values into display text and back.
 * Formatting treats anything at or below GainToDb(1e-05), which is -100 dB, as silence.
 * TryParseGain reads percentages, numbers with or without "dB", and silence words.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using Topten.GuiKit;

internal static class DecibelConverter
{
    public static double DbToGain(double dB)
    {
        // At or below -80 dB the gain is exactly 0; otherwise it is 10^(dB/20), so -6 dB gives
        // about 0.501.
        if (dB <= -80)
            return 0;
        return Math.Pow(10, dB / 20.0);
    }

    public static double GainToDb(double f)
    {
        return 20.0 * Math.Log10(f);
    }

    public static string FormatDecibels(double dB, string silenceString)
    {
        if (dB <= GainToDb(1e-05))
        {
            return silenceString;
        }

        // Zero and negative values carry an explicit sign ("+0.00 dB", "-3.50 dB"); positive
        // values use the unsigned pattern.
        if (dB <= 0)
        {
            return string.Format(Localizer.Translate("{0:+#0.00;-#0.00} dB", null), dB);
        }
        else
        {
            return string.Format(Localizer.Translate("{0:#0.00} dB", null), dB);
        }
    }

    public static string FormatDecibelsShort(double dB, string silenceString)
    {
        if (dB <= GainToDb(1e-05))
        {
            return silenceString;
        }

        if (dB <= 0)
        {
            return string.Format(Localizer.Translate("{0:+#0.00;-#0.00} dB", null), dB);
        }
        else
        {
            return string.Format(Localizer.Translate("{0:#0.00} dB", null), dB);
        }
    }

    public static bool TryParseGain(string text, out double db)
    {
        // Check for percentage
        if (text.Contains(" %"))
        {
            text = text.Replace(" %", "").Trim().ToLower();
            if (!Double.TryParse(text, out double value))
            {
                db = 0;
                return false;
            }

            // "50 %" becomes a gain of 0.5, about -6.02 dB, and "100 %" becomes 0 dB.
            value /= 100.0;
            db = GainToDb(value);
        }
        else
        {

            // Cleanup
            text = text.ToLower().Replace("db", "").Trim();

            // Empty string?
            if (string.IsNullOrWhiteSpace(text))
            {
                db = 0;
                return true;
            }

            // Silence?
            if (text == Localizer.Translate("silence", null).ToLower() || text == "-oo")
            {
                // GainToDb(0) is negative infinity, which passes the +50 dB cap below and so
                // counts as a successful parse.
                db = GainToDb(0);
                return true;
            }

            // Parse
            if (!double.TryParse(text, out db))
            {
                db = 0;
                return false;
            }
        }


        // Above +50 dB the result is clamped to 50 but still reported as a failed parse.
        if (db > 50)
        {
            db = 50;
            return false;
        }

        return true;
    }

    static public float PositionToFader(float p)
    {
        // Below 0.5 the mapping is p*2, covering 0 to 1; above 0.5 it rises eight times as
        // steeply, so 0.75 gives 3 and 1.0 gives 5.
        if (p < 0.5)
            return p * 2;
        else
            return (float)(1.0 + (p - 0.5f) * 8);
    }
}
