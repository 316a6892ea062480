/*
 * Mirrors sequence settings held by a native object. Each setter stores its value in a field and
 * sends it to the native side under a fixed index, while the getters return only the stored field.
 * The native side reports value changes through a callback that the constructor registers once,
 * and these are forwarded to ValueChanged.
 */
using System;

sealed class SequenceSettings : RegisteredListItem
{
    // Held so the native side's callback isn't collected
    IntCallback _callback;
    public Action<int> ValueChanged;
    ActivatableHandle _effect;
    OutputMode _mode;
    long _offset;
    long _length;
    bool _enabled = true;

    public SequenceSettings()
        : base(NativeInterop.Interop_Construct(NativeFunction.CreateSequenceSettings, 0))
    {
        _callback = new IntCallback(OnValueChanged);
        InvokeNative(1, _callback);
    }

    void OnValueChanged(int value)
    {
        ValueChanged?.Invoke(value);
    }

    public ActivatableHandle GetEffect()
    {
        return _effect;
    }

    public void SetEffect(ActivatableHandle value)
    {
        // The assignment inside the argument updates the field before the handle is converted and
        // sent.
        InvokeNative(0, HandleExtensions2.GetNativeHandle(_effect = value));
    }

    public OutputMode GetMode()
    {
        return _mode;
    }

    public void SetMode(OutputMode value)
    {
        InvokeNative(4, (int)(_mode = value));
    }

    public long GetOffset()
    {
        return _offset;
    }

    public void SetOffset(long value)
    {
        InvokeNative(2, _offset = value);
    }

    public long GetLength()
    {
        return _length;
    }

    public void SetLength(long value)
    {
        InvokeNative(3, _length = value);
    }

    public bool GetEnabled()
    {
        return _enabled;
    }

    public void SetEnabled(bool value)
    {
        InvokeNative(5, _enabled = value);
    }
}
