using System;

internal sealed class NativeWindow : NativeHandleObject
{
    private IWindowHandleSource _source;

    /// <summary>
    /// The native object is built from the source's handle at construction.
    /// </summary>
    public NativeWindow(IWindowHandleSource source) : base(NativeInterop.Interop_Construct(NativeFunction.Window, source.GetHandle2()))
    {
        _source = source;
    }

    /// <summary>
    /// Each check is nonzero only when the native window has that handle.
    /// </summary>
    public bool HasWindowHandle() => InvokeNative(3) != IntPtr.Zero;
    public bool HasDeviceHandle() => InvokeNative(4) != IntPtr.Zero;
    public bool HasCursorHandle() => InvokeNative(5) != IntPtr.Zero;

    public int GetStateCode()
    {
        return (int)InvokeNative(6);
    }

    /// <summary>
    /// A note of the window's MIDI content: its number and where it starts and ends.
    /// </summary>
    public struct Note
    {
        public int NoteNumber;
        public long Start;
        public long End;
    }

    /// <summary>
    /// The native side is told the range first, then lends the data as a byte buffer that is
    /// copied and read as an array of the given element type; no data gives an empty array.
    /// </summary>
    T[] GetRange<T>(int slot, long start, long end, int count) where T : struct
    {
        InvokeNative(7, start);
        InvokeNative(8, end);
        InvokeNative(9, count);
        var bytes = GetByteArray(slot);
        if (bytes == null)
            return new T[0];
        return System.Runtime.InteropServices.MemoryMarshal.Cast<byte, T>(bytes).ToArray();
    }

    /// <summary>
    /// The samples between two positions, interleaved by channel (GetStateCode gives the count).
    /// </summary>
    public float[] GetSamples(long start, long end)
    {
        return GetRange<float>(10, start, end, 0);
    }

    /// <summary>
    /// Count peak pairs from start on, each over samplesPerPixel samples.
    /// </summary>
    public StereoGain[] GetPeaks(long start, int samplesPerPixel, int count)
    {
        return GetRange<StereoGain>(11, start, start + (long)samplesPerPixel * count, count);
    }

    public Note[] GetNotes(long start, long end)
    {
        return GetRange<Note>(12, start, end, 0);
    }

    public static void SetTitle(string title)
    {
        NativeInterop.Interop_SetTitle(title);
    }
}
