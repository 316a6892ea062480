global using TempoMap = TransportClip;
using Cantabile.Core;
using System;
using System.Collections.Generic;

public abstract class TransportClip : ActivatableHandle, IWindowHandleSource
{
    public object Tag;

    public PrioritizedEvent PositionChanged = new PrioritizedEvent();
    public PrioritizedEvent LevelChanged = new PrioritizedEvent();
    public PrioritizedEvent StateChanged = new PrioritizedEvent();

    readonly string name;

    /// <summary>
    /// The native object is created from the name first; on a nonzero result the handle is released
    /// before throwing so nothing leaks.
    /// </summary>
    public TransportClip(nint handle, string name) : base(handle)
    {
        int result = (int)InvokeNative(2000, name);
        if (result != 0)
        {
            Dispose();
            throw new InvalidOperationException(string.Format(Localizer.Translate(StringDecoder.GetString(1410033785), null), name, NativeInterop.GetErrorMessage(result), result));
        }
        this.name = name;
    }

    /// <summary>
    /// Wrap an existing native object by handle
    /// </summary>
    /// <param name="handle"></param>
    protected TransportClip(nint handle) : base(handle)
    {
    }

    /// <summary>
    /// Closes the clip: its native object is released.
    /// </summary>
    public void Close()
    {
        Dispose();
    }

    public string GetFilePath()
    {
        return GetStringValue(2002, 0);
    }

    public string GetName()
    {
        return name;
    }

    /// <summary>
    /// These fields cache the last value sent to native code and start at the defaults shown;
    /// getters never query the native side.
    /// </summary>
    double tempo = 120;
    public double GetTempo()
    {
        return tempo;
    }

    public void SetTempo(double value)
    {
        InvokeNative(2003, tempo = value);
    }

    bool muted;
    public bool IsMuted()
    {
        return muted;
    }

    public void SetMuted(bool value)
    {
        InvokeNative(2011, muted = value);
    }

    float volume = 1;
    public float GetVolume()
    {
        return volume;
    }

    public void SetVolume(float value)
    {
        InvokeNative(2010, volume = value);
    }

    /// <summary>
    /// Pan starts at 1, the same as volume.
    /// </summary>
    float pan = 1;
    public float GetPan()
    {
        return pan;
    }

    public void SetPan(float value)
    {
        InvokeNative(2009, pan = value);
    }

    TileSize mixMatrix = new TileSize(4, 4);
    public TileSize GetMixMatrix()
    {
        return mixMatrix;
    }

    public void SetMixMatrix(TileSize value)
    {
        // The matrix is packed into a single value for the native call.
        InvokeNative(2004, (mixMatrix = value).Pack());
    }

    /// <summary>
    /// The time signature in force at a position: the clip keeps one for its whole length.
    /// </summary>
    public TileSize GetTimeSignatureAt(long position)
    {
        return GetMixMatrix();
    }

    /// <summary>
    /// The positions where the time signature changes: only the start, as the clip keeps one.
    /// </summary>
    public IEnumerable<long> GetTimeSignatureChanges()
    {
        yield return 0;
    }

    int channelCount;
    public int GetChannelCount()
    {
        return channelCount;
    }

    public void SetChannelCount(int value)
    {
        InvokeNative(2005, channelCount = value);
    }

    int speed = 1;
    public int GetSpeed()
    {
        return speed;
    }

    public void SetSpeed(int value)
    {
        InvokeNative(2006, speed = value);
    }

    long loopStart;
    public long GetLoopStart()
    {
        return loopStart;
    }

    public void SetLoopStart(long value)
    {
        InvokeNative(2007, loopStart = value);
    }

    /// <summary>
    /// A negative loop end means the clip's full length, as GetDurationSeconds treats it.
    /// </summary>
    long loopEnd = -1;
    public long GetLoopEnd()
    {
        return loopEnd;
    }

    public void SetLoopEnd(long value)
    {
        InvokeNative(2008, loopEnd = value);
    }

    /// <summary>
    /// Start is sent before end, each as its own native call.
    /// </summary>
    public void SetLoop(long start, long end)
    {
        SetLoopStart(start);
        SetLoopEnd(end);
    }

    public struct Segment
    {
        public long Start;
        public long End;
        public int Rate;
    }

    /// <summary>
    /// Segments are null until ClearSegments runs, so AddSegment and GetSegments need ClearSegments
    /// first.
    /// </summary>
    List<Segment> segments;
    public IReadOnlyList<Segment> GetSegments()
    {
        return segments;
    }

    public void ClearSegments()
    {
        segments = new List<Segment>();
        InvokeNative(2012);
    }

    public unsafe void AddSegment(long start, long end, int rate)
    {
        Segment segment = new Segment()
        {
            Start = start,
            End = end,
            Rate = rate,
        };
        segments.Add(segment);
        // Passes the address of a stack copy; it is valid only for the duration of this call.
        InvokeNative(2013, (nint)(&segment));
    }

    /// <summary>
    /// Segments added since the last clear are only finalized natively on commit.
    /// </summary>
    public void CommitSegments()
    {
        InvokeNative(2014);
    }

    /// <summary>
    /// A native handle on the open clip's data, held until ReleaseHandle.
    /// </summary>
    public nint AcquireHandle()
    {
        return InvokeNative(2018);
    }

    public long GetDuration(nint handle)
    {
        return InvokeNative(2019, handle);
    }

    public void ReleaseHandle(nint handle)
    {
        InvokeNative(2020, handle);
    }

    /// <summary>
    /// How many times playback has passed the loop so far.
    /// </summary>
    public int GetLoopIteration()
    {
        return (int)InvokeNative(2021);
    }

    public Cantabile.Core.LoopMode GetLoopMode()
    {
        return (Cantabile.Core.LoopMode)(int)InvokeNative(2016);
    }

    /// <summary>
    /// Setting the current mode does nothing and raises no transport change notification.
    /// </summary>
    public void SetLoopMode(LoopMode value)
    {
        if (value == GetLoopMode())
            return;

        InvokeNative(2015, (int)value);
        NotifyItemChanged(ActivatableHandle.ItemChange.Transport);
    }

    Cantabile.Core.TimeSyncMode syncMode;
    public Cantabile.Core.TimeSyncMode GetSyncMode()
    {
        return syncMode;
    }

    public void SetSyncMode(Cantabile.Core.TimeSyncMode value)
    {
        InvokeNative(2017, (int)(syncMode = value));
    }

    /// <summary>
    /// The play position as a fraction of the file's total length (0 at the start, 1 at the end);
    /// 0 while the length is not known.
    /// </summary>
    public double GetProgress()
    {
        long length = GetTotalLength();
        return length > 0 ? (double)GetPosition() / length : 0;
    }

    /// <summary>
    /// Walks segments inside the loop, adding the gap before each at normal rate and the segment
    /// scaled by its rate; a zero speed or a zero-rate segment means infinite duration. Segments
    /// are assumed ordered by start. The total is converted to seconds with a factor of 1e6.
    /// </summary>
    public double GetDurationSeconds()
    {
        if (GetSpeed() == 0)
            return double.PositiveInfinity;

        long time = 0;
        long tm = GetLoopStart();
        long te = GetLoopEnd() < 0 ? GetTotalLength() : GetLoopEnd();
        long prevx = tm;
        foreach (var t in GetSegments())
        {
            // Segments that fall even partly outside the loop are ignored.
            if (t.Start >= tm && t.End <= te)
            {
                if (t.Rate == 0)
                    return double.PositiveInfinity;

                time += PositionToMicroseconds(t.Start) - PositionToMicroseconds(prevx);
                time += (PositionToMicroseconds(t.End) - PositionToMicroseconds(t.Start)) * t.Rate;
                prevx = t.End;
            }
        }
        // Adds the tail after the last counted segment up to the loop end.
        if (prevx < te)
        {
            time += PositionToMicroseconds(te) - PositionToMicroseconds(prevx);
        }
        return time * GetSpeed() / 1e6;
    }

    /// <summary>
    /// A position of this clip as shown to the user: bar and beat in musical time, else the time
    /// from the start.
    /// </summary>
    public string FormatPosition(long position, bool musical)
    {
        if (musical)
            return PositionToMusicalTime(position).ToShortString();
        return DurationText.ToDurationString(PositionToMicroseconds(position) / 1e6);
    }

    nint IWindowHandleSource.GetHandle2()
    {
        return InvokeNative(2001);
    }
}
