/*
 * A tree of timing counters in which each node records call count, total, minimum and maximum
 * times. A node writes itself and then its children depth-first through a BinaryWriter, and reads
 * back in the same field order. Accumulate works bottom-up and appends to each parent a remainder
 * child holding the part of its own times that its children do not account for.
 */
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

    public virtual void WriteTo(System.IO.BinaryWriter writer)
    {
        writer.Write(Name ?? string.Empty);
        writer.Write(Index);
        writer.Write(CallCount);
        writer.Write(TotalTime);
        writer.Write(MinTime);
        writer.Write(MaxTime);
        if (Children == null)
        {
            writer.Write(0);
            return;
        }
        writer.Write(Children.Count);
        foreach (var child in Children)
        {
            child.WriteTo(writer);
        }
    }

    /// <summary>
    /// A count of 0 leaves Children unchanged rather than empty. The version is only passed on
    /// to the children.
    /// </summary>
    public virtual void ReadFrom(System.IO.BinaryReader reader, int version)
    {
        Name = reader.ReadString();
        Index = reader.ReadInt32();
        CallCount = reader.ReadUInt32();
        TotalTime = reader.ReadUInt32();
        MinTime = reader.ReadUInt32();
        MaxTime = reader.ReadUInt32();
        var count = reader.ReadInt32();
        if (count > 0)
        {
            Children = new List<TimingStatistics>();
            for (int index = 0; index < count; index++)
            {
                {
                    var child = new TimingStatistics();
                    child.ReadFrom(reader, version);
                    Children.Add(child);
                }
            }
        }
    }

    public void Record(uint time)
    {
        CallCount++;
        TotalTime += time;
        // On the first call both extremes start at the sample, so the initial 0 of MinTime does
        // not stick; samples 5 then 3 give min 3, max 5, total 8.
        if (time < MinTime || CallCount == 1)
        {
            MinTime = time;
        }
        if (time > MaxTime || CallCount == 1)
        {
            MaxTime = time;
        }
    }

    public uint GetAverageTime()
    {
        if (CallCount != 0)
        {
            // Integer division truncates: a total of 10 over 3 calls gives 3.
            return TotalTime / CallCount;
        }
        return 0;
    }

    public override string ToString()
    {
        return $"{StringDecoder.GetString(1410034359)}{Name}{StringDecoder.GetString(1410034377)}{CallCount}{StringDecoder.GetString(1410034394)}{GetAverageTime()}{StringDecoder.GetString(1410034406)}{MinTime}{StringDecoder.GetString(1410034418)}{MaxTime}";
    }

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
            // Child minima and maxima are summed rather than compared, giving the children's
            // combined share of this node's extremes.
            max += child.MaxTime;
            min += child.MinTime;
        }
        {
            // Each difference floors at 0 rather than wrapping the unsigned value. A total of 100
            // against children summing 70 leaves 30, while 60 against 70 leaves 0. The remainder
            // keeps this node's call count.
            var remainder = new TimingStatistics()
            {
                Name = StringDecoder.GetString(1410034341),
                MaxTime = MaxTime > max ? MaxTime - max : 0,
                MinTime = MinTime > min ? MinTime - min : 0,
                TotalTime = TotalTime > total ? TotalTime - total : 0,
                CallCount = CallCount,
            };
            // A second call adds another remainder, because the earlier remainder is now counted
            // among the children.
            Children.Add(remainder);
        }
    }
}
