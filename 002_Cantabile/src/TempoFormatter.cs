/*
 * Formats tempo values as text using one static format field shared by every caller. A SetFormat
 * call changes how every later tempo is formatted.
 */
using System;

static class TempoFormatter
{
    static Cantabile.Utils.TempoFormat _tempoFormat;
    public static Cantabile.Utils.TempoFormat GetFormat()
    {
        return _tempoFormat;
    }

    public static void SetFormat(Cantabile.Utils.TempoFormat tempoFormat)
    {
        _tempoFormat = tempoFormat;
    }

    public static string FormatTempo(double tempo)
    {
        switch (GetFormat())
        {
            case Cantabile.Utils.TempoFormat.DP0:
                return tempo.ToString("0");
            case Cantabile.Utils.TempoFormat.DP1:
                return tempo.ToString("0.0");
            case Cantabile.Utils.TempoFormat.DP2:
                return tempo.ToString("0.00");
            case Cantabile.Utils.TempoFormat.DP3:
                return tempo.ToString("0.000");
            default:
                // Any other format value rounds to three places and drops trailing zeros:
                // 120.12345 gives 120.123, and 120 gives 120.
                return System.Math.Round(tempo, 3).ToString();
        }
    }
}
