/*
 * Creates an Event-kind native host with a zero context, then applies the given settings.
 */
using System;

internal sealed partial class EventHandle : TypedHandle<EventHandle.EventConfig>
{
    public EventHandle(EventHandle.EventConfig functions) : base(NativeApi.CreateHost(HandleKind.Event, IntPtr.Zero))
    {
        SetAll(functions);
    }
}
