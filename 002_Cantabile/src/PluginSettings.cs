using System;

/// <summary>
/// The metronome's sound node: sounds the beat and measure clicks of the transport it follows,
/// and is a stereo source for the output ports that take the metronome. Setters push their value
/// to the native node's slot. No caller names its native kind; 55 is one no other object uses.
/// </summary>
public sealed class PluginSettings : RegisteredListItem, IIndexedHandle
{
    public PluginSettings() : base(NativeInterop.Interop_Construct((NativeFunction)55, IntPtr.Zero))
    {
    }

    // The transport whose beats are sounded
    public void SetDevice(TransportController value) => InvokeNative(1, value);

    // The beat sound and the measure sound (a file, or the built-in sounds' names)
    public void SetName2(string value) => InvokeNative(2, value);
    public void SetLabel(string value) => InvokeNative(3, value);

    public void SetGain(float value) => InvokeNative(4, value);

    // Balance of the measure sound against the beat sound
    public void SetOffset(float value) => InvokeNative(5, value);

    // Sounds on, and the measure's own sound on
    public void SetEnabled(bool value) => InvokeNative(6, value);
    public void SetActive(bool value) => InvokeNative(7, value);

    nint IIndexedHandle.GetHandle2() => InvokeNative(0);
    int IIndexedHandle.GetIndex() => 2;
}
