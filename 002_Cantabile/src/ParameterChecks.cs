/*
 * Converts loosely typed parameter values into numbers and rejects bad ones with an HttpException
 * carrying status 400. TryConvertToLong and TryConvertToDouble accept only certain boxed numeric
 * types. The Parse methods build on them and throw through CreateError. DescribeValue renders the
 * rejected value for the message.
 */
using System;
using System.Collections;
using System.Globalization;

internal static class ParameterChecks
{
    public static HttpException CreateError(string name, string message)
    {
        // The message joins fixed text pieces with the parameter name and the detail message.
        // NormalizeLines uses the same separator.
        return new HttpException(400, StringDecoder.GetString(1409895831) + name + StringDecoder.GetString(1410068699) + message);
    }

    /// <summary>
    /// Exactly one of a value and a true clear flag must be given. For example, value 5 with flag
    /// null returns 5, and value null with flag true returns null. Both given throws, neither given
    /// throws, and a non-bool flag throws.
    /// </summary>
    public static long? ParseNullableLong(string name, object value, object clearFlag)
    {
        bool clear;
        if (clearFlag == null)
            clear = false;
        else if (clearFlag is bool flag)
            clear = flag;
        else
            throw CreateError(name, StringDecoder.GetString(1409906760) + DescribeValue(clearFlag) + StringDecoder.GetString(1410061852));

        // A value that is present must also be a non-negative integer, or ParseNonNegativeLong
        // throws first.
        long? result = value != null ? ParseNonNegativeLong(name, value) : null;

        if (result.HasValue && clear)
            throw CreateError(name, StringDecoder.GetString(1409906810));

        if (!result.HasValue && !clear)
            throw CreateError(name, StringDecoder.GetString(1409906859));

        return result;
    }

    public static long ParseNonNegativeLong(string name, object value)
    {
        // Rejects negatives, non-integral numbers and unsupported types alike, so 3.0 gives 3
        // while -1 and 2.5 throw.
        if (!TryConvertToLong(value, out var result) || result < 0)
            throw CreateError(name, StringDecoder.GetString(1409906933) + DescribeValue(value) + StringDecoder.GetString(1410061852));

        return result;
    }

    public static int ParseIntInRange(string name, string label, object value, int min, int max)
    {
        // Both bounds are inclusive. With min 1 and max 16, 16 passes and 17 throws. Because the
        // checked value stays within int bounds, the cast below loses nothing.
        if (!TryConvertToLong(value, out var result) || result < min || result > max)
        {
            throw CreateError(name, $"{StringDecoder.GetString(1410061592)}{label}{StringDecoder.GetString(1409907498)}{min}{StringDecoder.GetString(1410057326)}{max}{StringDecoder.GetString(1409896331)}{DescribeValue(value)}{StringDecoder.GetString(1410061852)}");
        }
        return (int)result;
    }

    /// <summary>
    /// Only int, long, ulong up to long.MaxValue, integral double and integral decimal succeed.
    /// Other types, such as float, short or string, return false and leave result at 0.
    /// </summary>
    public static bool TryConvertToLong(object value, out long result)
    {
        result = 0;
        switch (value)
        {
            case int i:
                result = i;
                return true;

            case long l:
                result = l;
                return true;

            case ulong u when u <= long.MaxValue:
                result = (long)u;
                return true;

            // NaN fails the floor test because NaN never equals itself, and infinities fail the
            // range test.
            case double d when d == Math.Floor(d) && d >= long.MinValue && d <= long.MaxValue:
                result = (long)d;
                return true;

            case decimal m when m == decimal.Floor(m) && m >= long.MinValue && m <= long.MaxValue:
                result = (long)m;
                return true;
        }
        return false;
    }

    public static bool TryConvertToDouble(object value, out double result)
    {
        // Unlisted types map to NaN, so IsFinite rejects them together with NaN and infinite
        // inputs.
        result = value switch
        {
            int i => i,
            long l => l,
            ulong u => u,
            double d => d,
            float f => f,
            decimal m => (double)m,
            _ => double.NaN,
        };
        return double.IsFinite(result);
    }

    public static string NormalizeLines(string text)
    {
        // A null text becomes empty. CR and LF both split, and empty pieces are dropped, so CRLF
        // pairs and blank lines add no empty lines.
        return string.Join(StringDecoder.GetString(1410068699), (text ?? string.Empty).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
    }

    public static string DescribeValue(object value)
    {
        // Order matters here. A string is also IEnumerable and a dictionary is also IEnumerable,
        // so both must be matched before the IEnumerable case. Numbers are formatted with the
        // invariant culture.
        return value switch
        {
            null => StringDecoder.GetString(1409907530),
            string s => StringDecoder.GetString(1410066290) + s + StringDecoder.GetString(1410066290),
            bool b => b ? StringDecoder.GetString(1410028287) : StringDecoder.GetString(1410028804),
            IDictionary => StringDecoder.GetString(1409907540),
            IEnumerable => StringDecoder.GetString(1409907556),
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => value.GetType().Name,
        };
    }
}
