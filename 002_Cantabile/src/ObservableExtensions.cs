/*
 * Adds named undo grouping to the rack document's undo manager: Subscribe and SubscribeTagged open
 * a disposable group tagged with a DisplayNameProvider or a SessionHandler, and SubscribeObserver
 * executes one action in a DisplayNameProvider group.
 */
using System;

static class ObservableExtensions
{
    public static IDisposable Subscribe(this UndoManager<RackDocument> This, string name)
    {
        return This.BeginGroup(new DisplayNameProvider(name));
    }

    public static void SubscribeObserver(this UndoManager<RackDocument> This, UndoableAction<RackDocument> action)
    {
        This.ExecuteInGroup<DisplayNameProvider>(action);
    }

    public static IDisposable SubscribeTagged(this UndoManager<RackDocument> This, string name)
    {
        return This.BeginGroup(new SessionHandler(name));
    }
}
