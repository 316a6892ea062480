// Forwards values to another sink, dropping any that arrive within the throttle interval
internal sealed class ThrottledSink : IVolumeControl
{
    private int _interval;
    private IVolumeControl _target;
    /// <summary>
    /// Zero marks "nothing forwarded yet", so the first value always goes through.
    /// </summary>
    private uint _lastTime;

    public ThrottledSink(int interval, IVolumeControl target)
    {
        _interval = interval;
        _target = target;
        _lastTime = 0;
    }

    // Returns true if a value should be dropped
    private bool IsThrottled()
    {
        // Unsigned subtraction keeps the elapsed time correct across tick counter wraparound.
        uint now = Clock.GetTickCount();
        if (now - _lastTime < _interval && _lastTime != 0)
            return true;

        // Only forwarded values reset the window, so a steady stream faster than the interval
        // still passes one value per interval.
        _lastTime = now;
        return false;
    }

    /// <summary>
    /// Reads are never throttled.
    /// </summary>
    double IVolumeControl.GetVolume()
    {
        return _target.GetVolume();
    }

    void IVolumeControl.SetVolume(bool notify, double value)
    {
        if (!IsThrottled())
            _target.SetVolume(notify, value);
    }

    void IVolumeControl.SetValue(bool notify, object value)
    {
        if (!IsThrottled())
            _target.SetValue(notify, value);
    }
}
