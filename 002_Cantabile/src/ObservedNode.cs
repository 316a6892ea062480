/*
 * Wraps a native object created in the base constructor and mirrors each settable property in a
 * managed field, pushing every change to the native side through numbered InvokeNative slots. The
 * constructor sends the scope handle, the label and the active flag in that order. Getters return
 * only the managed copies, while HasPendingUpdates and EnumHeldEvents ask the native side each
 * time.
 */
using System;

#pragma warning disable 1591, 108, 114

public sealed class ObservedNode : RegisteredListItem, IHandleSource
{
    private readonly FlagStore scope;
    private readonly string label;
    private readonly bool isActive;
    private string currentTag;
    private IHandleSource parent;
    private bool isLocked;
    private PackedHeaderCallback subscribedCallback;
    
    public ObservedNode(FlagStore flags, string name) : base(NativeInterop.Interop_Construct(NativeFunction.ObservedNode_Create, 0))
    {
        InvokeNative(0, (scope = flags).GetHandle3());
        InvokeNative(1, label = name);
        // The active flag is looked up once here, so later changes in the FlagStore don't reach
        // this field.
        InvokeNative(2, isActive = flags.IsFlagSet(true, name));
    }
    
    public FlagStore GetScope()
    {
        return scope;
    }

    public string GetLabel()
    {
        return label;
    }

    public bool IsActive()
    {
        return isActive;
    }

    public string GetCurrentTag()
    {
        return currentTag;
    }

    public void SetCurrentTag(string tag)
    {
        InvokeNative(3, currentTag = tag);
    }

    public bool HasPendingUpdates()
    {
        return InvokeNative(4) != IntPtr.Zero;
    }

    public void Subscribe(Action<MidiMessage> handler)
    {
        // Each call replaces the stored delegate. The handler is captured by Forward, which turns
        // every packet into a MidiMessage.
        var __callback__ = subscribedCallback = new PackedHeaderCallback(Forward);
        Subscribe(__callback__);
        // The field keeps the delegate reachable while the native side may still hold it.
        GC.KeepAlive(__callback__);

        #region void Forward(MidiEventPacket packet)
        void Forward(MidiEventPacket packet)
        {
            handler(new MidiMessage(ref packet));
        }
        #endregion
    }
    /// <summary>
    /// This overload doesn't store the callback in subscribedCallback.
    /// </summary>
    public void Subscribe(PackedHeaderCallback callback)
    {
        InvokeNative(5, callback);
    }

    public IHandleSource GetParent()
    {
        return parent;
    }

    public void SetParent(IHandleSource value)
    {
        // The field keeps the object itself, while the native side receives only its handle.
        InvokeNative(7, HandleExtensions.ToHandle(parent = value));
    }

    public bool IsLocked()
    {
        return isLocked;
    }

    public void SetLocked(bool value)
    {
        InvokeNative(8, isLocked = value);
    }

    /// <summary>
    /// The notes and controllers held on this input device, as the engine lists them: three bytes
    /// each (channel, note or controller number, 1 for a controller).
    /// </summary>
    public void EnumHeldEvents(Action<int, int, bool> callback)
    {
        var held = GetByteArray(9);
        // Only complete triples are read. A length of 7 gives i = 0 and i = 3, and the seventh
        // byte is ignored.
        for (int i = 0; i + 2 < held.Length; i += 3)
            callback(held[i], held[i + 1], held[i + 2] != 0);
    }

    /// <summary>
    /// The handle is fetched from the native side on every call and isn't cached.
    /// </summary>
    IntPtr IHandleSource.GetHandle2()
    {
        return InvokeNative(6);
    }
}
