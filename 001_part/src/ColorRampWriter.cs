/*
 * Fills a rectangle with a two-color linear ramp: the area's corners become two vertices carrying
 * the start and end colors, which are pinned and handed to IdHasher.GradientFill as one rectangle.
 */
using System;

using System.Runtime.InteropServices;

static class ColorRampWriter
{
    public static void WriteRamp( IntPtr target, ref IdHasher.DeviceContext area, uint startColor, uint endColor, bool vertical )
    {

        IdHasher.RampEntry[] vertices = new IdHasher.RampEntry[2];

        vertices[0].X = area.GetLeft();
        vertices[0].Y = area.GetTop();
        // Colors hold red in the low byte, then green, then blue; each 8-bit channel moves to the
        // high byte of a 16-bit value, so 0x0000FF gives Red 0xFF00.
        vertices[0].Red = (ushort)( ( startColor & 0xff ) << 8 );
        vertices[0].Green = (ushort)( ( startColor >> 8 & 0xff ) << 8 );
        vertices[0].Blue = (ushort)( ( startColor >> 16 & 0xff ) << 8 );

        vertices[1].X = area.GetRight();
        vertices[1].Y = area.GetBottom();
        vertices[1].Red = (ushort)( ( endColor & 0xff ) << 8 );
        vertices[1].Green = (ushort)( ( endColor >> 8 & 0xff ) << 8 );
        vertices[1].Blue = (ushort)( ( endColor >> 16 & 0xff ) << 8 );

        IdHasher.TransferParams rampParams;
        // The single rectangle joins vertex 0, the upper left, to vertex 1, the lower right.
        rampParams.UpperLeft = 0;
        rampParams.LowerRight = 1;

        // Pinning keeps the array at a fixed address while GradientFill reads it through the raw
        // pointer.
        GCHandle pinned = GCHandle.Alloc( vertices, GCHandleType.Pinned );
        IdHasher.GradientFill( target, pinned.AddrOfPinnedObject(), 2, ref rampParams, 1, vertical ? 1u : 0u );
        pinned.Free();
    }
}
