/*
 * Turns an enum value into the names of its set single-bit flags. The table of those members is
 * built once per enum type by reflection and cached in a static generic class, and GetFlagNames
 * masks the value's bits against it. For value 6 with members A=2, B=4 and C=6, C is skipped as
 * multi-bit and the result is A, B.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

internal static class EnumFlags
{
    public static IReadOnlyList<string> GetFlagNames<T>(T value) where T : struct
    {
        ulong bits = Convert.ToUInt64(value);
        return FlagTable<T>.flagEntries
            .Where(x => (bits & x.Value) != 0)
            .Select(x => x.Name)
            .ToList();
    }

    private static class FlagTable<T> where T : struct
    {
        // Single-bit members only, one name per bit, ordered by bit
        public static readonly (string Name, ulong Value)[] flagEntries = typeof(T)
            .GetFields(BindingFlags.Static | BindingFlags.Public)
            .Select(f => (f.Name, Convert.ToUInt64(f.GetValue(null))))
            .Where(x => x.Item2 != 0 && (x.Item2 & (x.Item2 - 1)) == 0)
            .GroupBy(x => x.Item2)
            .Select(g => g.First())
            .OrderBy(x => x.Item2)
            .ToArray();
    }
}
