/*
 * Parses text as a double and enforces optional inclusive bounds, throwing a FormatException with
 * a localized message that names whichever bounds were supplied.
 */
using System;

internal static class DoubleRangeParser
{
    public static double ParseRangedDouble(string sz, double? min, double? max)
    {
        double value;
        if (!double.TryParse(sz, out value) || (min != null && value < min.Value) || (max != null && value > max.Value))
        {
            // The message depends on which bounds are non-null, not on which check failed: with
            // min 0 and max 10, both "abc" and 11 report the 0 to 10 range.
            if (min!=null && max!=null)
                throw new FormatException(string.Format(Localizer.Translate("ErrorMessage_InvalidNumberMinMax", null), min.Value, max.Value));
            else if (min != null)
                throw new FormatException(string.Format(Localizer.Translate("ErrorMessage_InvalidNumberMin", null), min.Value));
            else if (max != null)
                throw new FormatException(string.Format(Localizer.Translate("ErrorMessage_InvalidNumberMax", null), max.Value));
            else
                throw new FormatException(Localizer.Translate("ErrorMessage_InvalidNumber", null));
        }

        return value;
    }
}
