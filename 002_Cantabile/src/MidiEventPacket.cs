using System;
using System.Runtime.InteropServices;

/// <summary>
/// A MIDI message as it crosses to and from the native engine: the status and three data bytes,
/// the timestamp (Length), and for sysex a native blob holding the bytes (Payload, else zero).
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct MidiEventPacket
{
    public byte Status;
    public byte Channel;
    public byte Data1;
    public byte Data2;
    public uint Length;
    public IntPtr Payload;
}
