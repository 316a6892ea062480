using System;
using System.Runtime.InteropServices;

/// <summary>
/// Win32 declarations that part 001 calls: the GDI gradient fill (msimg32 GradientFill) with its
/// rectangle, vertex and mesh structures.
/// </summary>
internal static class IdHasher
{
    /// <summary>
    /// A RECT: left, top, right, bottom.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DeviceContext
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public int GetLeft() { return Left; }
        public int GetTop() { return Top; }
        public int GetRight() { return Right; }
        public int GetBottom() { return Bottom; }
    }

    /// <summary>
    /// A TRIVERTEX: position, then red, green, blue and alpha as 16-bit values.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RampEntry
    {
        public int X;
        public int Y;
        public ushort Red;
        public ushort Green;
        public ushort Blue;
        public ushort Alpha;
    }

    /// <summary>
    /// A GRADIENT_RECT: the indices of the upper-left and lower-right vertices.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TransferParams
    {
        public uint UpperLeft;
        public uint LowerRight;
    }

    [DllImport("msimg32.dll", EntryPoint = "GradientFill")]
    public static extern bool GradientFill(IntPtr hdc, IntPtr vertices, uint vertexCount, ref TransferParams mesh, uint meshCount, uint mode);
}
