/*
 * An offline-render audio device. Each setting (file, channel count, sample type, start position,
 * chunk bounds, time scale, completion callback) is cached in a field and forwarded to native code
 * through a numbered InvokeNative call. The getters return the cached field, except rendered
 * samples, which is read live from native. Execute checks a native busy flag and then runs a
 * caller action, with a native call in a finally block that runs even if the action throws.
 */
using System;
using Cantabile.Core;

sealed class OfflineRenderer : AudioDevice
{

    public OfflineRenderer()
        : base(IntPtr.Zero, new DeviceInfo(AudioBackendKind.OfflineRender, StringDecoder.GetString(1410029671), StringDecoder.GetString(1410029671), null))
    {
    }

    public string GetFileName()
    {
        return _FileName;
    }

    public void SetFileName(string value)
    {
        // The assignment stores the value and passes that same value to native in one expression.
        InvokeNative(1000, _FileName = value);
    }

    public int GetChannelCount()
    {
        return _ChannelCount;
    }

    public void SetChannelCount(int value)
    {
        InvokeNative(1001, _ChannelCount = value);
    }

    public SampleType GetSampleType()
    {
        return _SampleType;
    }

    public void SetSampleType(SampleType value)
    {
        // The sample type is forwarded as its integer value.
        InvokeNative(1002, (int)(_SampleType = value));
    }

    public void Execute(Action action)
    {
        // A nonzero native value means an operation is already running; in that case the action
        // does not run and the finally block is not reached.
        if (GetLongValue(1003, 0L) != 0)
        {
            throw new InvalidOperationException("Recording '" + _FileName + "' already attempting to measure loudness");
        }

        try
        {
            // A null action is allowed; the native call in finally still runs.
            if (action != null)
            {
                action();
            }
        }
        finally
        {
            InvokeNative(1011);
        }
    }

    public void Cancel()
    {
        InvokeNative(1004);
    }

    public long GetStartPosition()
    {
        return _StartPosition;
    }

    public void SetStartPosition(long value)
    {
        InvokeNative(1005, _StartPosition = value);
    }

    public int GetMinChunkMs()
    {
        return _MinChunkMs;
    }

    public void SetMinChunkMs(int value)
    {
        InvokeNative(1006, _MinChunkMs = value);
    }

    public int GetMaxChunkMs()
    {
        return _MaxChunkMs;
    }

    public void SetMaxChunkMs(int value)
    {
        InvokeNative(1007, _MaxChunkMs = value);
    }

    public double GetTimeScale()
    {
        return _TimeScale;
    }

    public void SetTimeScale(double value)
    {
        InvokeNative(1008, _TimeScale = value);
    }

    public Action GetRenderCallback()
    {
        return _Completed;
    }

    public void SetRenderCallback(Action value)
    {
        // The callback is kept in a field as well as handed to native code, so a managed reference
        // to the delegate remains.
        _Completed = value;
        InvokeNative(1009, _Completed);
    }

    public long GetRenderedSamples()
    {
        return GetLongValue(1010, 0L);
    }

    string _FileName;
    int _ChannelCount;
    long _StartPosition;
    double _TimeScale;
    Action _Completed;
    /// <summary>
    /// These are field defaults only; the constructor does not forward them to native.
    /// </summary>
    SampleType _SampleType = SampleType.Int16LSB;
    int _MinChunkMs = 100;
    int _MaxChunkMs = 300;
}
