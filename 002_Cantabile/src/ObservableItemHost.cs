/*
 * Wraps a natively constructed list item and keeps a managed list of MidiHook objects in step with
 * it. Each added item is owned by this host, and its handle is pushed to the native side at the
 * item's index. A removed item's handle is passed back before its ownership is cleared.
 */
using System;
using Topten.GuiKit;

public sealed class ObservableItemHost : RegisteredListItem, IHandleSource, IWindowHandleHolder
{
    IHandleSource parent;
    ObservableList<MidiHook> items = new ObservableList<MidiHook>();

    public ObservableItemHost(bool flag)
        : base(NativeInterop.Interop_Construct(NativeFunction.NewObservableItemHost, IntPtr.Zero))
    {
        InvokeNative(0, flag);
        items.onItemAdded = (i, f) =>
            {
                f.SetOwner(this);
                SetPointerValue(i, f.GetHandle3());
            };
        items.onItemRemoved = (i, f) =>
            {
                SetPointerRef(i, f.GetHandle3());
                f.SetOwner(null);
            };
    }

    public ObservableList<MidiHook> GetItems()
    {
        return items;
    }

    public IHandleSource GetParentItem()
    {
        return parent;
    }

    public void SetParentItem(IHandleSource value)
    {
        InvokeNative(1, HandleExtensions.ToHandle(parent = value));
    }

    public void Invalidate()
    {
        InvokeNative(3);
    }

    nint IHandleSource.GetHandle2()
    {
        return InvokeNative(2);
    }

    /// <summary>
    /// Callers reaching GetHandle2 through IWindowHandleHolder get a different native call than
    /// callers going through IHandleSource.
    /// </summary>
    nint IWindowHandleHolder.GetHandle2()
    {
        return InvokeNative(4);
    }
}
