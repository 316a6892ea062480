/*
 * Sequentially laid-out node record: a header, start and end offsets, two counts and a flag byte,
 * where any nonzero bit counts as flagged.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct NodeEntry
{
    public RecordHeader Header;
    public long StartOffset;
    public long EndOffset;
    public int ItemCount;
    public int Index;
    public byte Flags;

    public bool HasFlags()
    {
        return Flags != 0;
    }
}
