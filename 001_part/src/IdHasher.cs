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

        public int ceb() { return Left; }
        public int cec() { return Top; }
        public int ced() { return Right; }
        public int cee() { return Bottom; }
    }

    /// <summary>
    /// A TRIVERTEX: position, then red, green, blue and alpha as 16-bit values.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RampEntry
    {
        public int cfd;
        public int cfe;
        public ushort cff;
        public ushort cfg;
        public ushort cfh;
        public ushort Alpha;
    }

    /// <summary>
    /// A GRADIENT_RECT: the indices of the upper-left and lower-right vertices.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TransferParams
    {
        public uint cbs;
        public uint cbt;
    }

    [DllImport("msimg32.dll", EntryPoint = "GradientFill")]
    public static extern bool buv(IntPtr hdc, IntPtr vertices, uint vertexCount, ref TransferParams mesh, uint meshCount, uint mode);
}
