/*
 * Converts float arrays to and from Base64 by reinterpreting their raw bytes in machine byte
 * order, so a round trip restores the same bit patterns.
 */
using System;
using System.Runtime.InteropServices;

internal static class FloatArrayCodec
{
    public static string EncodeFloats(float[] peaks)
    {
        Span<float> span = peaks.AsSpan();
        return Convert.ToBase64String(MemoryMarshal.AsBytes(span), Base64FormattingOptions.None);
    }

    public static float[] DecodeFloats(string base64)
    {
        var bytes = Convert.FromBase64String(base64);
        return MemoryMarshal.Cast<byte, float>(bytes.AsSpan()).ToArray();
    }
}
