/*
 * Wraps a native list item handle created at construction, and each operation is a numbered call
 * through InvokeNative. Owner and dirty state are stored in fields in the same expression that
 * passes them to the native side. Their getters then read those fields without a native call.
 */
using System;

internal sealed class NativeItem : NativeHandleObject, IHandleHolder
{
    RegisteredListItem m_owner;
    bool m_dirty;

    public NativeItem() : base(NativeInterop.Interop_Construct(NativeFunction.NativeItem, 0))
    {
    }

    nint IHandleHolder.GetHandle()
    {
        return InvokeNative(0);
    }

    public RegisteredListItem Owner()
    {
        return m_owner;
    }

    public void SetOwner(RegisteredListItem owner)
    {
        InvokeNative(1, m_owner = owner);
    }

    public bool IsDirty()
    {
        return m_dirty;
    }

    public void SetDirty(bool dirty)
    {
        InvokeNative(5, m_dirty = dirty);
    }

    public int GetCount()
    {
        return (int)InvokeNative(6);
    }

    public int GetIndex()
    {
        return (int)InvokeNative(7);
    }

    public void Activate()
    {
        InvokeNative(2);
    }

    public void Refresh()
    {
        InvokeNative(3);
    }

    public void Close()
    {
        InvokeNative(4);
    }
}
