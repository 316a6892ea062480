using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

public class TimingStatistics
{
    public string Name;
    public int Index;
    public uint CallCount;
    public uint TotalTime;
    public uint MinTime;
    public uint MaxTime;
    public List<TimingStatistics> Children;
    public TimingStatistics()
    {
    }

    /// <summary>
    /// Field order must match ReadFrom exactly. Null children are written as a count of 0.
    /// </summary>
    public virtual void WriteTo(System.IO.BinaryWriter a)
    {
        a.Write(Name ?? string.Empty);
        a.Write(Index);
        a.Write(CallCount);
        a.Write(TotalTime);
        a.Write(MinTime);
        a.Write(MaxTime);
        if (Children == null)
        {
            a.Write(0);
            return;
        }
        a.Write(Children.Count);
        foreach (var child in Children)
        {
            child.WriteTo(a);
        }
    }

    /// <summary>
    /// A count of 0 leaves Children unchanged rather than empty. The argument b is only passed on
    /// to the children.
    /// </summary>
    public virtual void ReadFrom(System.IO.BinaryReader a, int b)
    {
        Name = a.ReadString();
        Index = a.ReadInt32();
        CallCount = a.ReadUInt32();
        TotalTime = a.ReadUInt32();
        MinTime = a.ReadUInt32();
        MaxTime = a.ReadUInt32();
        var count = a.ReadInt32();
        if (count > 0)
        {
            Children = new List<TimingStatistics>();
            for (int index = 0; index < count; index++)
            {
                {
                    var child = new TimingStatistics();
                    child.ReadFrom(a, b);
                    Children.Add(child);
                }
            }
        }
    }

    /// <summary>
    /// The first call sets both min and max regardless, because MinTime starts at 0. TotalTime is a
    /// uint and wraps on overflow.
    /// </summary>
    public void Record(uint a)
    {
        CallCount++;
        TotalTime += a;
        if (a < MinTime || CallCount == 1)
        {
            MinTime = a;
        }
        if (a > MaxTime || CallCount == 1)
        {
            MaxTime = a;
        }
    }

    /// <summary>
    /// Integer division. Zero calls return 0.
    /// </summary>
    public uint GetAverageTime()
    {
        if (CallCount != 0)
        {
            return TotalTime / CallCount;
        }
        return 0;
    }

    public override string ToString()
    {
        return $"{StringDecoder.GetString(1410034359)}{Name}{StringDecoder.GetString(1410034377)}{CallCount}{StringDecoder.GetString(1410034394)}{GetAverageTime()}{StringDecoder.GetString(1410034406)}{MinTime}{StringDecoder.GetString(1410034418)}{MaxTime}";
    }

    /// <summary>
    /// Recurses first, then appends a remainder child holding the parent minus the sum of its
    /// children, floored at 0. For example, a total of 100 with children of 30 and 50 gives a
    /// remainder of 20. Each call appends another remainder.
    /// </summary>
    public void Accumulate()
    {
        if (Children == null || Children.Count == 0)
        {
            return;
        }
        uint total = 0;
        uint min = 0;
        uint max = 0;
        foreach (var child in Children)
        {
            child.Accumulate();
            total += child.TotalTime;
            max += child.MaxTime;
            min += child.MinTime;
        }
        {
            var remainder = new TimingStatistics()
            {
                Name = StringDecoder.GetString(1410034341),
                MaxTime = MaxTime > max ? MaxTime - max : 0,
                MinTime = MinTime > min ? MinTime - min : 0,
                TotalTime = TotalTime > total ? TotalTime - total : 0,
                CallCount = CallCount,
            };
            Children.Add(remainder);
        }
    }
}
