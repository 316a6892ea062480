/*
 * Gets a native handle from an IWindowHandleHolder through GetHandle2, and returns IntPtr.Zero for
 * a null holder.
 */
using System;
using System.Reflection.Metadata;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.Marshalling;
using System.Runtime.Versioning;

internal static class NativeHandleExtensions
{
    public static nint ToIntPtr(this IWindowHandleHolder m)
    {
        if (m == null)
            return IntPtr.Zero;
        else
            return m.GetHandle2();
    }
}
