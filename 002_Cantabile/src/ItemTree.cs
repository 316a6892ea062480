/*
 * Holds a header record plus TimingStatistics children, and can sort them, fold them into a merged
 * copy, and write or read itself as binary. BuildMergedCopy shallow-clones the node, walks one or
 * two levels of children, and combines entries with the same Name into fresh TimingStatistics
 * ordered by largest MaxTime. WriteTo and ReadFrom must keep the same field order, including
 * Height before Width, followed by the base class data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Topten.JsonKit;

public sealed class ItemTree : TimingStatistics
{
    public uint Version;
    public DateTime Timestamp;
    public int Level;
    public int Index2;
    public int Sequence;
    public MemoryCounters Primary;
    public PerfCounterRange Range;
    public uint Checksum;

    public string Name;
    public string Title;

    public int Minimum;
    public int Maximum;
    public int Width;
    public int Height;
    public int Scale;

    public ItemTree()
    {
    }

    /// <summary>
    /// Sort the child items and accumulate their statistics
    /// </summary>
    public void SortRecursively()
    {
        // Orders children by Index, then by Name, before each child accumulates its own
        // statistics.
        Children.Sort((a, b) =>
        {
            if (a.Index != b.Index)
                return a.Index - b.Index;

            return string.Compare(a.Name, b.Name);
        });

        foreach (var i in Children)
            i.Accumulate();
    }

    /// <summary>
    /// Create a copy that merges the child items by label
    /// </summary>
    public ItemTree BuildMergedCopy()
    {
        // Clone the topmost node
        var clone = (ItemTree)this.MemberwiseClone();
        // Maps each label to its aggregate, so later items with the same Name add into it instead
        // of becoming new children.
        var merged = new Dictionary<string, TimingStatistics>();

        // Create a new list to hold merged items
        clone.Children = new List<TimingStatistics>();

        if (Children != null)
        {
            foreach (var i in Children)
            {
                // A child with a negative Index is dropped from the merged copy together with all
                // of its own children.
                if (i.Index < 0)
                    continue;

                // A leaf child is merged directly. A child that has children is replaced by those
                // children, only one level down, so deeper descendants are never visited.
                if (i.Children == null)
                {
                    MergeItem(i, ref clone, ref merged);
                }
                else
                {
                    foreach (var h in i.Children)
                    {
                        // Grandchildren with this name are skipped; every other grandchild merges
                        // by label.
                        if (h.Name != StringDecoder.GetString(1410034341))
                        {
                            MergeItem(h, ref clone, ref merged);
                        }
                    }
                }
            }
        }

        // Sort the merged list
        clone.Children.Sort((a, b) =>
        {
            // Comparing b to a gives descending MaxTime, and ties fall back to ascending Name. For
            // example, entries with MaxTime 5 and 9 end up with the 9 entry first.
            var result = b.MaxTime.CompareTo(a.MaxTime);
            if (result == 0)
                return string.Compare(a.Name, b.Name);
            return result;
        });

        return clone;
    }

    /// <summary>
    /// parent and merged are passed by ref, but only their contents change. The first item for a
    /// label seeds a new aggregate and appends it to parent.Children; later items add TotalTime and
    /// CallCount and widen MinTime and MaxTime. For example, (TotalTime 3, MinTime 1) plus
    /// (TotalTime 4, MinTime 2) gives TotalTime 7, MinTime 1.
    /// </summary>
    static void MergeItem(TimingStatistics item, ref ItemTree parent, ref Dictionary<string, TimingStatistics> merged)
    {
        // A null label is keyed as an empty string, so null and empty labels merge into one entry.
        // The first entry keeps the original null Name.
        var label = item.Name ?? string.Empty;
        TimingStatistics agg;
        if (!merged.TryGetValue(label, out agg))
        {
            agg = new TimingStatistics()
            {
                Name = item.Name,
                TotalTime = item.TotalTime,
                CallCount = item.CallCount,
                MinTime = item.MinTime,
                MaxTime = item.MaxTime,
            };
            merged.Add(label, agg);

            parent.Children.Add(agg);
            return;
        }

        agg.TotalTime += item.TotalTime;
        agg.CallCount += item.CallCount;
        agg.MinTime = Math.Min(agg.MinTime, item.MinTime);
        agg.MaxTime = Math.Max(agg.MaxTime, item.MaxTime);
    }

    public override void WriteTo(BinaryWriter writer)
    {
        writer.Write(Version);
        writer.Write(Timestamp.ToBinary());
        writer.Write(Level);
        writer.Write(Index2);
        writer.Write(Sequence);
        Primary.WriteTo(writer);
        Range.WriteTo(writer);
        writer.Write(Checksum);
        // Null Name and Title are written as empty strings, so they read back as empty strings
        // rather than null.
        writer.Write(Name ?? string.Empty);
        writer.Write(Title ?? string.Empty);
        writer.Write(Minimum);
        writer.Write(Maximum);
        writer.Write(Height);
        writer.Write(Width);
        writer.Write(Scale);

        base.WriteTo(writer);
    }


    public override void ReadFrom(BinaryReader reader, int version)
    { 
        Version = reader.ReadUInt32();
        Timestamp = DateTime.FromBinary(reader.ReadInt64());
        Level = reader.ReadInt32();
        Index2 = reader.ReadInt32();
        Sequence = reader.ReadInt32();
        // Primary and Range are filled in place rather than replaced, in the same order WriteTo
        // wrote them.
        Primary.ReadFrom(reader, version);
        Range.ReadFrom(reader, version);
        Checksum = reader.ReadUInt32();
        Name = reader.ReadString();
        Title = reader.ReadString();
        Minimum = reader.ReadInt32();
        Maximum = reader.ReadInt32();
        // Height is read before Width to match the write order; changing the order on only one
        // side would swap the two values.
        Height = reader.ReadInt32();
        Width = reader.ReadInt32();
        Scale = reader.ReadInt32();

        base.ReadFrom(reader, version);
    }
}
