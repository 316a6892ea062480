/*
 * Frame-quality counters are turned into percentages, differenced between two snapshots, and
 * written or read as five unsigned 64-bit values. A screen cell record derives a scaled width and
 * a packed integer key from its coordinates. Three delegate types describe callbacks, one of which
 * marshals its name as a wide string.
 */
using System.IO;
using System.Runtime.InteropServices;

public struct CounterSnapshot
{
    public ulong FramesBadTimeLineIsTooFast;
    public ulong FramesGood;
    public ulong FramesBadTimeLineIsTooSlow;
    public ulong FramesTotal;
    public ulong FramesBadTimeLineIsUnstable;

    public double GoodFrameRatePC()
    {
        // Both sums become doubles, so if FramesBadTimeLineIsTooSlow and FramesGood are both zero
        // the result is Infinity or NaN rather than an exception.
        return (FramesTotal + FramesBadTimeLineIsUnstable) * 100.0 / (FramesBadTimeLineIsTooSlow + FramesGood);
    }

    public double AudioQualityPC()
    {
        // The ulong subtraction runs before the conversion to double, so if
        // FramesBadTimeLineIsTooFast exceeds FramesGood plus FramesBadTimeLineIsTooSlow, an
        // unchecked context wraps it to a huge value.
        return (FramesGood + FramesBadTimeLineIsTooSlow - FramesBadTimeLineIsTooFast) * 100.0 / (FramesBadTimeLineIsTooSlow + FramesGood);
    }

    /// <summary>
    /// Subtracts field by field, so counters that went down since the last snapshot wrap around in
    /// an unchecked context.
    /// </summary>
    public static CounterSnapshot DeDelta(CounterSnapshot last, CounterSnapshot current)
    {
        return new()
        {
            FramesBadTimeLineIsTooFast = current.FramesBadTimeLineIsTooFast - last.FramesBadTimeLineIsTooFast,
            FramesBadTimeLineIsUnstable = current.FramesBadTimeLineIsUnstable - last.FramesBadTimeLineIsUnstable,
            FramesTotal = current.FramesTotal - last.FramesTotal,
            FramesGood = current.FramesGood - last.FramesGood,
            FramesBadTimeLineIsTooSlow = current.FramesBadTimeLineIsTooSlow - last.FramesBadTimeLineIsTooSlow
        };
    }

    public void Write(BinaryWriter w)
    {
        w.Write(FramesBadTimeLineIsTooFast);
        w.Write(FramesGood);
        w.Write(FramesBadTimeLineIsTooSlow);
        w.Write(FramesTotal);
        w.Write(FramesBadTimeLineIsUnstable);
    }

    /// <summary>
    /// Fields are read in the same order Write emits them, and that order must stay in step.
    /// </summary>
    public void Read(BinaryReader r, int version)
    {
        FramesBadTimeLineIsTooFast = r.ReadUInt64();
        FramesGood = r.ReadUInt64();
        FramesBadTimeLineIsTooSlow = r.ReadUInt64();
        FramesTotal = r.ReadUInt64();
        FramesBadTimeLineIsUnstable = r.ReadUInt64();
    }
}

public struct ScreenCell
{
    public CellKind Kind;
    public long Id;
    public double Start;
    public double Top;
    public double Bottom;
    public double End;
    public double ScaleX;
    public double ScaleY;
    private double _extra;
    public int Row;
    public int Resolution;
    public int Column;
    public long Offset;
    public long Length;
    public long Origin;
    public long Limit;
    public int Flags;

    public int ScaledWidth()
    {
        // The result is truncated toward zero. For example, Start 10, End 2 and Resolution 2 give
        // 8 * 2 / 4 = 4.
        return (int)((Start - End) * Resolution / 4.0);
    }

    public int PackedKey()
    {
        // The shift binds tighter than |, so Row 3 with width 4 gives (1 << 4) | 4 = 20. A width
        // above 15 spills into the row bits.
        return (Row - 2) << 4 | ScaledWidth();
    }
}

internal delegate void ItemAction(Item item);

internal delegate void NamedValueAction(int index, [MarshalAs(UnmanagedType.LPWStr)] string name);

internal delegate void IndexAction(int index);
