/// <summary>
/// Wraps another volume control and forwards its volume and value writes only when every bit of
/// _delayUntil is set in the native host's mode. Otherwise the write is dropped. Reads always pass
/// through. For example, a mask of 6 with mode 4 drops the write.
/// </summary>
internal sealed class FeatureGatedSink : IVolumeControl
{
    uint _delayUntil;
    IVolumeControl _route;

    public FeatureGatedSink(uint delayUntil, IVolumeControl route)
    {
        _delayUntil = delayUntil;
        _route = route;
    }

    double IVolumeControl.GetVolume()
    {
        return _route.GetVolume();
    }

    bool ShouldDelayUpdate()
    {
        return (NativeHost.Current.GetMode() & _delayUntil) != _delayUntil;
    }

    void IVolumeControl.SetVolume(bool sendGainChange, double gainLevel)
    {
        if (!ShouldDelayUpdate())
        {
            _route.SetVolume(sendGainChange, gainLevel);
        }
    }

    void IVolumeControl.SetValue(bool sendProcessorChange, object processor)
    {
        if (!ShouldDelayUpdate())
        {
            _route.SetValue(sendProcessorChange, processor);
        }
    }
}
