internal sealed partial class Oscillator : RegisteredListItem, IIndexedHandle
{
    const NativeFunction OscillatorFunction = (NativeFunction)53;
    const Waveform DefaultWaveform = (Waveform)3;

    /// <summary>
    /// The waveform and frequency fields mirror the last values sent; the getters return them
    /// without asking the native object, and frequency starts at 440.
    /// </summary>
    Waveform waveform = DefaultWaveform;
    double frequency = 440;

    public Oscillator() : base(NativeInterop.Interop_Construct(OscillatorFunction, 0))
    {
    }

    public Waveform GetWaveform()
    {
        return waveform;
    }

    public void SetWaveform(Waveform value)
    {
        // The field is stored first and then sent as its int value.
        InvokeNative(1, (int)(waveform = value));
    }

    public double GetFrequency()
    {
        return frequency;
    }

    public void SetFrequency(double value)
    {
        InvokeNative(2, frequency = value);
    }

    nint IIndexedHandle.GetHandle2()
    {
        return InvokeNative(0);
    }

    /// <summary>
    /// The result is the constant 1, whatever the oscillator's state.
    /// </summary>
    int IIndexedHandle.GetIndex()
    {
        return 1;
    }
}
