using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

// Validates a list of integer values ('input numbers') are within the legal range and converts them to 0-based
// for a specified range of zero-basedvalues ('supported numbers')
static class IndexParser2
{
    // A helper function that validates a list of values supplied by the user is legal and raises an appropriate
    // exception.
    public static int[] ParseIndices(string argname, object value)
    {
        IEnumerable en = value as IEnumerable;
        // Only enumerables pass; strings and dictionaries are enumerable but are rejected here.
        if (!(value is IEnumerable) || value is string || value is IDictionary)
            throw ParameterChecks.CreateError(argname, "Expected an integer or a list of integers, not " + ParameterChecks.DescribeValue(value) + StringDecoder.GetString(1410061852));

        List<int> vals = new List<int>();
        foreach (var val in en)
        {
            long l;
            // Each entry must convert to a whole number from 1 to int.MaxValue, so the casts to
            // int below cannot overflow.
            if (!ParameterChecks.TryConvertToLong(val, out l) || l < 1 || l > int.MaxValue)
                throw ParameterChecks.CreateError(argname, "Expected an integer or a list of integers between 1 and 32, not " + ParameterChecks.DescribeValue(val) + StringDecoder.GetString(1410061852));

            // Duplicates are rejected rather than merged, so [2, 2] fails.
            if (vals.Contains((int)l))
                throw ParameterChecks.CreateError(argname, $"Duplicate value found: {l}" + StringDecoder.GetString(1409897023));

            vals.Add((int)l);
        }

        if (vals.Count == 0)
            throw ParameterChecks.CreateError(argname, "Expected a list of at least one integer");

        // The 32-value cap is checked only after the whole input has been read.
        if (vals.Count > 32)
            throw ParameterChecks.CreateError(argname, $"Expected a maximum of {32} integers");

        return vals.ToArray();
    }

    /// <summary>
    /// Expects 1-based values of at least 1, as ParseIndices ensures, so a FirstOrDefault result of
    /// 0 means nothing exceeded maxInputIndex. For example, [1, 3] with a maximum of 4 gives [0,
    /// 2].
    /// </summary>
    public static int[] ToZeroBasedIndices(int[] vals, int maxInputIndex, string argname)
    {
        // Check all value are in range
        int badValue = vals.Where(x => x > maxInputIndex).FirstOrDefault();
        if (badValue != 0)
            throw new HttpException(404, $"Invalid {argname} index {badValue}, expected a {argname} between 1 and {maxInputIndex}" + StringDecoder.GetString(1410061852));

        // Convert to zero based
        return vals.Select(x => x - 1).ToArray();
    }
}
