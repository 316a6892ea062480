/// <summary>
/// Counts delivery outcomes and derives percentages, per-interval differences and a fixed binary
/// layout. A second struct holds transport timing and loop settings, from which a beat count and a
/// packed integer are derived.
/// </summary>
public struct DeliveryStatistics
{
    public System.UInt64 Skipped;
    public System.UInt64 Sent;
    public System.UInt64 Received;
    public System.UInt64 Failed;

    public System.UInt64 Retried;

    public System.Double ErrorPercent()
    {
        // Divides by Sent plus Received as doubles, so zero traffic yields NaN or infinity rather
        // than an exception.
        return (((Failed) + (Retried)) * 100d) / (((Received) + (Sent)));
    }

    public System.Double SuccessPercent()
    {
        return (((((Sent) + (Received)) - (Skipped))) * 100d) / (((Received) + (Sent)));
    }

    public static DeliveryStatistics Difference(DeliveryStatistics before, DeliveryStatistics after)
    {
        // The subtraction is unsigned and per field, so each counter in after should be at least
        // its value in before.
        return new DeliveryStatistics() { Failed = (after.Failed) - (before.Failed), Retried = (after.Retried) - (before.Retried), Skipped = (after.Skipped) - (before.Skipped), Sent = (after.Sent) - (before.Sent), Received = (after.Received) - (before.Received) };
    }

    public void WriteTo(System.IO.BinaryWriter writer)
    {
        writer.Write(Skipped);
        writer.Write(Sent);
        writer.Write(Received);
        writer.Write(Failed);
        writer.Write(Retried);
    }

    public void ReadFrom(System.IO.BinaryReader reader, System.Int32 version)
    {
        // Reads the five counters in the order WriteTo writes them, so the two methods must stay
        // in step.
        Skipped = reader.ReadUInt64();
        Sent = reader.ReadUInt64();
        Received = reader.ReadUInt64();
        Failed = reader.ReadUInt64();
        Retried = reader.ReadUInt64();
    }
}

public struct TransportState
{
    public TimeSignature Signature;

    public System.Int64 PositionTick;

    public System.Double PositionSeconds;

    public System.Double Tempo;

    public System.Double Swing;

    public System.Double OriginSeconds;

    public System.Double Pitch;

    public System.Double Gain;

    private System.Double _reserved;

    public int Level;

    public int Numerator;

    public System.Int32 Denominator;

    public System.Int64 LoopStartTick;

    public System.Int64 LoopEndTick;

    public MusicalPosition LoopStart;

    public MusicalPosition LoopEnd;

    public Cantabile.Core.LoopMode LoopMode;

    public System.Int32 BeatCount()
    {
        // The cast truncates toward zero. For example, a 10 s position, a 2 s origin and a
        // numerator of 3 give 8 * 3 / 4 = 6.
        return (System.Int32)((((PositionSeconds) - (OriginSeconds))) * (Numerator) / 4d);
    }

    public System.Int32 PackedState()
    {
        // Level 3 with beat count 5 gives (1 << 4) | 5 = 21. The beat count stays within the low
        // four bits only while it is below 16.
        return ((((Level) - (2)) << (4))) | (BeatCount());
    }
}
