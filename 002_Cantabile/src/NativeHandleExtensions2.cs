/*
 * Gives a handle's GetHandle2 value as nint, or zero when the handle is null.
 */
using System;
using Cantabile;

static class NativeHandleExtensions2
{
    public static nint ToNativeHandle(this IIndexedHandle plugin)
    {
        if (plugin==null)
            return IntPtr.Zero;
        return plugin.GetHandle2();
    }
}
