/*
 * Declares callback delegate shapes for native interop, a plain index-and-weight struct, and a
 * loader whose constructor gets a native object from NativeMethods.Create before applying its
 * settings.
 */
using System;
using System.Runtime.InteropServices;

#pragma warning disable 1591

/// <summary>
/// Both strings are marshaled as null-terminated UTF-16 pointers and turned into managed strings.
/// </summary>
internal delegate void RequestContextCallback(RequestContext context, [MarshalAs(UnmanagedType.LPWStr)] string first, [MarshalAs(UnmanagedType.LPWStr)] string second);

public struct Measurement
{
    public int Index;
    public double Weight;
}

internal delegate void IntCallback(int value);

internal delegate void CountCallback(int value);

internal delegate void RecordCallback(Record record);

internal delegate void MessageCallback(int code, [MarshalAs(UnmanagedType.LPWStr)] string message);

internal delegate void NoticeCallback(Notice notice);

internal delegate void FrameCallback(Frame frame);

internal delegate void RequestCallback(Request request);

internal delegate void JobCallback(Job job);

internal sealed partial class CacheLoader : LoaderBase<CacheLoader.LoaderOptions>
{
    public CacheLoader(LoaderOptions settings)
        : base(NativeMethods.Create(NativeKind.CacheLoader, IntPtr.Zero))
    {
        // Runs only after the base constructor has received the handle created above.
        Initialize(settings);
    }
}
