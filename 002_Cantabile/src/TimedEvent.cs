/// <summary>
/// A MIDI message with a time; equality and hashing use both fields.
/// </summary>
internal struct TimedEvent : System.IEquatable<TimedEvent>
{
    private long Time;
    private MidiMessage Message;

    /// <summary>
    /// Construct this structure.
    /// </summary>
    /// <param name="time">The time of the event.</param>
    /// <param name="msg">The MIDI message.</param>
    public TimedEvent(long time, MidiMessage msg)
    {
        Time = time;
        Message = msg;
    }

    /// <summary>
    /// Get the time of the event.
    /// </summary>
    /// <returns>The time of the event.</returns>
    public long GetTime()
    {
        return Time;
    }

    /// <summary>
    /// Set the time of the event.
    /// </summary>
    /// <param name="value">The time of the event.</param>
    public void SetTime(long value)
    {
        Time = value;
    }

    /// <summary>
    /// Gets the MIDI message.
    /// </summary>
    /// <returns>The MIDI message.</returns>
    public MidiMessage GetMessage()
    {
        return Message;
    }

    /// <summary>
    /// Sets the MIDI message.
    /// </summary>
    /// <param name="value">The MIDI message.</param>
    public void SetMessage(MidiMessage value)
    {
        Message = value;
    }

    public override string ToString()
    {
        // The text opens with '[' but closes with '}'.
        var sb = new System.Text.StringBuilder("MidiShortMessageWithHost [ ");
        sb.Append("  ");
        if (toStringHelper(sb))
            sb.Append(' ');
        sb.Append('}');
        return sb.ToString();
    }

    private bool toStringHelper(System.Text.StringBuilder sb)
    {
        sb.Append("Target = ");
        sb.Append(GetTime().ToString());
        sb.Append(", Message = ");
        sb.Append(GetMessage().ToString());
        return true;
    }

    public static bool operator !=(TimedEvent a, TimedEvent b) => !(a == b);

    public static bool operator ==(TimedEvent a, TimedEvent b) => a.Equals(b);
    public override int GetHashCode()
    {
        // Combines both field hashes so events that differ only in time hash apart.
        return System.Collections.Generic.EqualityComparer<long>.Default.GetHashCode(Time) * -1521134295 + System.Collections.Generic.EqualityComparer<MidiMessage>.Default.GetHashCode(Message);
    }

    /// <summary>
    /// Boxed values of any other type, and null, compare unequal.
    /// </summary>
    public override bool Equals(object obj) => obj is TimedEvent && Equals((TimedEvent)obj);
    public bool Equals(TimedEvent other)
    {
        return System.Collections.Generic.EqualityComparer<long>.Default.Equals(Time, other.Time) &&
               System.Collections.Generic.EqualityComparer<MidiMessage>.Default.Equals(Message, other.Message);
    }
    public void Deconstruct(out long time, out MidiMessage message)
    {
        time = GetTime();
        message = GetMessage();
    }
}
