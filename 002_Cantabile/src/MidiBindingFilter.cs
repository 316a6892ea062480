/*
 * Wraps a native MIDI binding filter. Each setter stores the value in the field its getter returns
 * and forwards it to the native object under a fixed index, from 0 for the binding to 3 for
 * enabled. Binding, target and label may change only before a Recorder owns the filter, while
 * enabled may change at any time.
 */
using System;

internal sealed class MidiBindingFilter : NativeHandleObject
{
    public MidiBindingFilter() : base(NativeInterop.Interop_Construct(NativeFunction.CreateMidiBindingFilter, 0))
    {
    }

    Recorder _owner;
    IIndexedHandle _binding;
    IHandleSource _target;
    string _label;
    bool _enabled;

    public Recorder GetOwner()
    {
        return _owner;
    }

    internal void SetOwner(Recorder owner)
    {
        _owner = owner;
    }

    void CheckNotOwned()
    {
        // Thrown by the binding, target and label setters once an owner is set.
        if (GetOwner() != null)
            throw new InvalidOperationException(StringDecoder.GetString(1410035077));
    }

    public IIndexedHandle GetBinding()
    {
        return _binding;
    }

    public void SetBinding(IIndexedHandle value)
    {
        CheckNotOwned();
        InvokeNative(0, NativeHandleExtensions2.ToNativeHandle(_binding = value));
    }

    public IHandleSource GetTarget()
    {
        return _target;
    }

    public void SetTarget(IHandleSource value)
    {
        CheckNotOwned();
        InvokeNative(1, HandleExtensions.ToHandle(_target = value));
    }

    public string GetLabel()
    {
        return _label;
    }

    public void SetLabel(string value)
    {
        CheckNotOwned();
        InvokeNative(2, _label = value);
    }

    public bool GetEnabled()
    {
        return _enabled;
    }

    public void SetEnabled(bool value)
    {
        InvokeNative(3, _enabled = value);
        // The owner, if there is one, is reset so it picks up the new enabled state.
        GetOwner()?.Reset();
    }
}
