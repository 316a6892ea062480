/*
 * Small helpers for arrays and StringBuilder. The two array checks throw ArgumentNullException on
 * a null array, and the third appends the tail of a string from a start index.
 */
using System;
using System.Reflection.Metadata;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using System.Runtime.Versioning;
using System.Text;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
internal static class ArrayUtilities
{
    internal static T FirstOrDefault<T>(T[] array)
    {
        if (array == null)
            throw new ArgumentNullException();

        // An empty array yields default(T), which is null for reference types or 0 for int, so an
        // empty array looks the same as a stored default.
        return array.Length == 0 ? default(T) : array[0];
    }

    internal static bool HasElements<T>(T[] array)
    {
        if (array == null)
            throw new ArgumentNullException();

        return array.Length != 0;
    }

    internal static System.Text.StringBuilder AppendSubstring(System.Text.StringBuilder sb, string value, int startIndex)
    {
        // The count is value.Length - startIndex, so "abcdef" from 2 appends "cdef", and a start
        // of value.Length appends nothing.
        return sb.Append(value, startIndex, value.Length - startIndex);
    }
}
