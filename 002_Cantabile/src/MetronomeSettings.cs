/// <summary>
/// Mirrors a native metronome's enabled flag, time signature (4/4 at start) and tempo (120 at
/// start) in fields. Each setter forwards the change to the native object under its own
/// InvokeNative index. The getters read only the fields, never the native side.
/// </summary>
sealed class MetronomeSettings : ActivatableHandle
{
    private bool _enabled;
    private TileSize _timeSignature = new TileSize(4, 4);
    private double _tempo = 120.0;

    public MetronomeSettings() : base(NativeInterop.Interop_Construct(NativeFunction.Metronome, 0))
    {
    }

    public bool IsEnabled()
    {
        return _enabled;
    }

    public void SetEnabled(bool value)
    {
        InvokeNative(0, _enabled = value);
    }

    public TileSize GetTimeSignature()
    {
        return _timeSignature;
    }

    public void SetTimeSignature(TileSize value)
    {
        _timeSignature = value;
        InvokeNative(1, value.Pack());
    }

    public double GetTempo()
    {
        return _tempo;
    }

    public void SetTempo(double value)
    {
        InvokeNative(2, _tempo = value);
    }
}
