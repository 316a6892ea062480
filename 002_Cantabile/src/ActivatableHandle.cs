using System;
using Cantabile.Core;

/// <summary>
/// A native item a transport can play (media clips, the metronome, the MIDI clock router): the
/// TransportController lists it, owns it and makes one of them active at a time. The item tells its
/// owner what changed so the transport raises the matching events, and converts between its own
/// positions, musical time and microseconds. Its own native slots start at 1000; the item kinds
/// use theirs below (the router, the metronome) or from 2000 (clips).
/// </summary>
public class ActivatableHandle : RegisteredListItem
{
    /// <summary>
    /// What changed on an item (TransportController.NotifyItemChanged raises one event per flag).
    /// </summary>
    [Flags]
    public enum ItemChange
    {
        Duration = 1,
        Cue = 2,
        Loop = 4,
        Markers = 8,
        State = 16,
        /// <summary>
        /// The item's loop mode: what the transport does at the loop's end.
        /// </summary>
        Transport = 32,
    }

    TransportController owner;
    bool active;

    protected ActivatableHandle(nint handle) : base(handle)
    {
    }

    public TransportController GetOwner()
    {
        return owner;
    }

    /// <summary>
    /// Set by the owning transport as the item is added to or removed from its list.
    /// </summary>
    internal void SetOwner(TransportController value)
    {
        owner = value;
    }

    /// <summary>
    /// The transport that plays this item: the one whose list holds it.
    /// </summary>
    public TransportController GetTransport()
    {
        return owner;
    }

    /// <summary>
    /// Moves the item from its current transport's list to the given one's (null: to none),
    /// optionally making it that transport's current item.
    /// </summary>
    public void SetTransport(TransportController transport, bool makeCurrent)
    {
        if (owner != null)
        {
            if (owner.GetCurrentItem() == this)
                owner.SetCurrentItem(null);
            owner.GetItems().Remove(this);
        }
        if (transport == null)
            return;
        transport.GetItems().Add(this);
        if (makeCurrent)
            transport.SetCurrentItem(this);
    }

    public bool IsActive()
    {
        return active;
    }

    public void SetActive(bool value)
    {
        InvokeNative(1000, active = value);
    }

    public TransportState GetTransportState()
    {
        return (TransportState)(int)InvokeNative(1001);
    }

    /// <summary>
    /// Raised when the item reports a change of its own.
    /// </summary>
    public PrioritizedEvent Changed = new PrioritizedEvent();

    /// <summary>
    /// Tells the item's listeners and the owning transport (if any) what changed, so it raises its
    /// events.
    /// </summary>
    protected void NotifyItemChanged(ItemChange change)
    {
        Changed.Invoke();
        owner?.NotifyItemChanged(change);
    }

    public long GetPosition()
    {
        return InvokeNative(1002);
    }

    public long GetTotalLength()
    {
        return InvokeNative(1003);
    }

    public long PositionToMicroseconds(long position)
    {
        return GetLongValue(1004, position);
    }

    public long MicrosecondsToPosition(long microseconds)
    {
        return GetLongValue(1005, microseconds);
    }

    public unsafe long MusicalTimeToPosition(CellPosition position)
    {
        // The native side reads the position through its address during the call.
        return InvokeNative(1006, (IntPtr)(&position));
    }

    public unsafe CellPosition PositionToMusicalTime(long position)
    {
        // The native side writes the bar and beat through the result's address during the call.
        CellPosition result;
        InvokeNative(1007, (IntPtr)position, (IntPtr)(&result));
        return result;
    }
}
