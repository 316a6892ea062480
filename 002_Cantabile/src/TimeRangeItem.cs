/// <summary>
/// Base for timed items that print their elapsed time: subclasses supply the current time and
/// labels, and both MIDI filters reject by default. FormatTimeRange turns milliseconds into seconds
/// with one decimal, adding a delta when start is non-zero. For example, current 2500, start 1000
/// and offset 500 give "2.0 (Δ1.5)", and start equal to current gives empty.
/// </summary>
public abstract class TimeRangeItem
{
    public uint StartTime;

    public abstract uint GetCurrentTime();

    public abstract string GetLabel();

    public abstract string GetDescription();

    public abstract string GetLongDescription();

    public virtual bool Accepts(MidiMessage message)
    {
        return false;
    }

    public virtual bool Accepts(MidiCompositeEvent2 compositeEvent)
    {
        return false;
    }

    public static string FormatTimeRange(uint current, uint start, uint offset)
    {
        if (start == 0)
        {
            return ((current - offset) / 1000d).ToString("#,0.0");
        }

        if (start == current)
        {
            return string.Empty;
        }
        else
        {
            return ((current - offset) / 1000d).ToString("#,0.0") + " (Δ" + ((current - start) / 1000d).ToString("#,0.0") + ")";
        }
    }

    public string FormatElapsed(uint offset) => FormatTimeRange(GetCurrentTime(), StartTime, offset);
}
