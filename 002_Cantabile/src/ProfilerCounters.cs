using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// The process memory counters the engine reports (CounterHost.GetMemoryCounters), as the profiler
/// frames and the system variables read them.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct MemoryCounters
{
    public uint PageFaultCount;
    public uint Total;
    public ulong WorkingSetSize;
    public ulong PagefileUsage;
    /// <summary>
    /// The largest working set the process has had (the file panel shows it as the peak memory).
    /// </summary>
    public ulong PeakWorkingSetSize;

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(PageFaultCount);
        writer.Write(Total);
        writer.Write(WorkingSetSize);
        writer.Write(PagefileUsage);
        writer.Write(PeakWorkingSetSize);
    }

    public void ReadFrom(BinaryReader reader, int version)
    {
        PageFaultCount = reader.ReadUInt32();
        Total = reader.ReadUInt32();
        WorkingSetSize = reader.ReadUInt64();
        PagefileUsage = reader.ReadUInt64();
        PeakWorkingSetSize = reader.ReadUInt64();
    }
}

/// <summary>
/// The engine's CPU time counters (CounterHost.GetCpuTimes): time elapsed and time its audio
/// threads were busy, with the highest load seen. The difference of two samples gives the load
/// over the span between them.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct PerfCounterRange
{
    public long Elapsed;
    public long Busy;
    public double Peak;

    public static PerfCounterRange Difference(PerfCounterRange earlier, PerfCounterRange later)
    {
        return new PerfCounterRange()
        {
            Elapsed = later.Elapsed - earlier.Elapsed,
            Busy = later.Busy - earlier.Busy,
            Peak = later.Peak,
        };
    }

    /// <summary>
    /// Percent of the elapsed time spent busy; 0 over an empty span.
    /// </summary>
    public double GetLoad()
    {
        return Elapsed == 0 ? 0 : Busy * 100.0 / Elapsed;
    }

    public double GetPeak()
    {
        return Peak;
    }

    public void WriteTo(BinaryWriter writer)
    {
        writer.Write(Elapsed);
        writer.Write(Busy);
        writer.Write(Peak);
    }

    public void ReadFrom(BinaryReader reader, int version)
    {
        Elapsed = reader.ReadInt64();
        Busy = reader.ReadInt64();
        Peak = reader.ReadDouble();
    }
}
