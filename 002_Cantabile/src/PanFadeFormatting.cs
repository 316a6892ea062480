/*
 * Turns pan and fade placements, and balance or pan amounts, into localized text. It also parses
 * percentage text back into fractions and computes the gain for one side at a position from -1 to
 * 1. ComputeFadeGain reuses the pan curves by recasting its placement, so both kinds share one set
 * of formulas.
 */
using System;
using Cantabile;

static class PanFadeFormatting
{
    public static string PanPlacementName(PanPlacement placement)
    {
        // Each listed placement gets its own translated label, and None shares its label with the
        // fade None. Any other enum value throws InvalidOperationException.
        switch (placement)
        {
            case PanPlacement.LeftBalance:
                return Localizer.Translate(StringDecoder.GetString(1409955371), null);
            case PanPlacement.RightBalance:
                return Localizer.Translate(StringDecoder.GetString(1409955390), null);
            case PanPlacement.LeftPan:
                return Localizer.Translate(StringDecoder.GetString(1409955408), null);
            case PanPlacement.RightPan:
                return Localizer.Translate(StringDecoder.GetString(1409955431), null);
            case PanPlacement.None:
                return Localizer.Translate(StringDecoder.GetString(1410071402), null);
            default:
                throw new InvalidOperationException(StringDecoder.GetString(1409955445));
        }
    }

    public static string FadePlacementName(FadePlacement placement)
    {
        switch (placement)
        {
            case FadePlacement.FrontBalance:
                return Localizer.Translate(StringDecoder.GetString(1409955473), null);
            case FadePlacement.RearBalance:
                return Localizer.Translate(StringDecoder.GetString(1409955499), null);
            case FadePlacement.FrontPan:
                return Localizer.Translate(StringDecoder.GetString(1409955518), null);
            case FadePlacement.RearPan:
                return Localizer.Translate(StringDecoder.GetString(1409955532), null);
            case FadePlacement.None:
                return Localizer.Translate(StringDecoder.GetString(1410071402), null);
            default:
                throw new InvalidOperationException(StringDecoder.GetString(1409955555));
        }
    }

    /// <summary>
    /// The text is read as a percentage, so 50 becomes 0.5. double.Parse uses the current culture
    /// and throws FormatException on text that is not a number.
    /// </summary>
    public static double ParsePercent(string text)
    {
        return double.Parse(text) / 100.0;
    }

    public static string FormatBalancePercent(double value)
    {
        // Zero gets its own label. A negative value goes through a separate format using its
        // magnitude, so -0.25 passes 25, and 0.25 also passes 25 to the positive format.
        if (value == 0)
            return Localizer.Translate(StringDecoder.GetString(1409993096), null);

        if (value < 0)
            return string.Format(Localizer.Translate(StringDecoder.GetString(1409955582), null), value * -100.0);

        return string.Format(Localizer.Translate(StringDecoder.GetString(1409952012), null), value * 100.0);
    }

    public static double ParsePercentValue(string text)
    {
        return double.Parse(text) / 100.0;
    }

    public static string FormatPanPercent(double value)
    {
        if (value == 0)
            return Localizer.Translate(StringDecoder.GetString(1409952033), null);

        if (value < 0)
            return string.Format(Localizer.Translate(StringDecoder.GetString(1409952044), null), value * -100.0);

        return string.Format(Localizer.Translate(StringDecoder.GetString(1409952066), null), value * 100.0);
    }

    public static float ComputeFadeGain(float value, FadeCurve curve, FadePlacement placement)
    {
        // The cast keeps the underlying enum value, so each fade placement gets the gain of the
        // pan placement with the same number.
        return ComputePanGain(value, curve, (PanPlacement)placement);
    }

    public static float ComputePanGain(float value, FadeCurve curve, PanPlacement placement)
    {
        // Rescales the position from -1..1 to 0..1, so -1 gives 0, 0 gives 0.5 and 1 gives 1.
        // Input outside that range is not clamped.
        value = (value + 1f) / 2f;

        switch (placement)
        {
            case PanPlacement.RightBalance:
                // The right side stays at full gain from centre rightwards and fades linearly to
                // the left. For example, position -0.5 gives 0.25, and 0.25 * 2 = 0.5.
                return value <= 0.5 ? value * 2f : 1f;

            case PanPlacement.LeftBalance:
                return (float)(value <= 0.5 ? 1.0 : (1.0 - value) * 2.0);

            // The left curves fall from 1 to 0 as the position moves right. At centre (0.5),
            // SinCos gives cos(pi/4) = 0.707, Linear gives 0.5 and Power25 gives 0.5^0.25 = 0.841.
            case PanPlacement.LeftPan:
                switch (curve)
                {
                    case FadeCurve.SinCos:
                        return (float)Math.Cos(value * Math.PI / 2.0);
                    // SquareRoot and Power50 compute the same value.
                    case FadeCurve.SquareRoot:
                        return (float)Math.Sqrt(1.0 - value);
                    case FadeCurve.Linear:
                        return (float)(1.0 - value);
                    case FadeCurve.Power25:
                        return (float)Math.Pow(1.0 - value, 0.25);
                    case FadeCurve.Power50:
                        return (float)Math.Pow(1.0 - value, 0.5);
                    case FadeCurve.Power75:
                        return (float)Math.Pow(1.0 - value, 0.75);
                    case FadeCurve.Balance:
                        return (float)(value <= 0.5 ? 1.0 : (1.0 - value) * 2.0);
                }
                break;

            // The right curves mirror the left ones, so with SinCos the left squared plus the
            // right squared is 1 at every position.
            case PanPlacement.RightPan:
                switch (curve)
                {
                    case FadeCurve.SinCos:
                        return (float)Math.Sin(value * Math.PI / 2.0);
                    case FadeCurve.SquareRoot:
                        return (float)Math.Sqrt(value);
                    case FadeCurve.Linear:
                        return value;
                    case FadeCurve.Power25:
                        return (float)Math.Pow(value, 0.25);
                    case FadeCurve.Power50:
                        return (float)Math.Pow(value, 0.5);
                    case FadeCurve.Power75:
                        return (float)Math.Pow(value, 0.75);
                    case FadeCurve.Balance:
                        return value <= 0.5 ? value * 2f : 1f;
                }
                break;
        }

        // Returns unity gain for None and for any placement or curve that has no case above.
        return 1f;
    }
}
