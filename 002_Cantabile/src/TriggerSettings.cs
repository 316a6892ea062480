/*
 * Keeps managed copies of the settings of a native trigger object created in the constructor. Each
 * setter stores the value in its field and passes it to InvokeNative with a fixed slot number.
 * Each getter returns the stored field with no native call. The field initializers are only the
 * managed starting values, because the constructor sends none of them to the native object. The
 * two cached-value getters query the native object again only when
 * NativeHost.Current.TryGetRevision returns true for their own stored revision. In all other cases
 * they return the value from the last query.
 */
using System;
using Cantabile.Core;

/// <summary>
/// Trigger settings backed by a native object
/// </summary>
internal sealed class TriggerSettings : RegisteredListItem, IHandleSource
{
    public TriggerSettings()
        : base(NativeInterop.Interop_Construct(NativeFunction.CreateTriggerSettings, IntPtr.Zero))
    {
    }

    IHandleSource _target;
    bool _enabled = true;
    bool _active = true;
    uint _minValue = 65535u;
    uint _maxValue = 16777215u;
    int _channelFilter = -1;
    int _noteFilter = -1;
    int _velocityFilter;
    CurveMapping _action;
    int _lowerThreshold = -1;
    int _upperThreshold = -1;
    ComparisonOperator _comparison = ComparisonOperator.GreaterThanOrEqual;
    int _sensitivity = 64;
    bool _isInverted;
    uint _cachedRevision;
    IndicatorState _cachedValue;
    uint _otherCachedRevision;
    IndicatorState _otherCachedValue;

    public IHandleSource GetTarget()
    {
        return _target;
    }

    public void SetTarget(IHandleSource value)
    {
        // The assignment expression stores the target and converts that same value to a handle, so
        // the field and the native side receive one value.
        InvokeNative(16, HandleExtensions.ToHandle(_target = value));
    }

    public bool GetEnabled()
    {
        return _enabled;
    }

    public void SetEnabled(bool value)
    {
        InvokeNative(0, _enabled = value);
    }

    public bool GetActive()
    {
        return _active;
    }

    public void SetActive(bool value)
    {
        InvokeNative(1, _active = value);
    }

    public uint GetMinValue()
    {
        return _minValue;
    }

    public void SetMinValue(uint value)
    {
        InvokeNative(2, _minValue = value);
    }

    public uint GetMaxValue()
    {
        return _maxValue;
    }

    public void SetMaxValue(uint value)
    {
        InvokeNative(3, _maxValue = value);
    }

    public int GetChannelFilter()
    {
        return _channelFilter;
    }

    public void SetChannelFilter(int value)
    {
        InvokeNative(4, _channelFilter = value);
    }

    public int GetNoteFilter()
    {
        return _noteFilter;
    }

    public void SetNoteFilter(int value)
    {
        InvokeNative(5, _noteFilter = value);
    }

    public int GetVelocityFilter()
    {
        return _velocityFilter;
    }

    public void SetVelocityFilter(int value)
    {
        InvokeNative(6, _velocityFilter = value);
    }

    public CurveMapping GetAction()
    {
        return _action;
    }

    public void SetAction(CurveMapping value)
    {
        // Slot 14 receives the native handle of the curve mapping, not the object itself.
        InvokeNative(14, HandleExtensions2.GetNativeHandle(_action = value));
    }

    public int GetLowerThreshold()
    {
        return _lowerThreshold;
    }

    public void SetLowerThreshold(int value)
    {
        InvokeNative(8, _lowerThreshold = value);
    }

    public int GetUpperThreshold()
    {
        return _upperThreshold;
    }

    public void SetUpperThreshold(int value)
    {
        InvokeNative(9, _upperThreshold = value);
    }

    public ComparisonOperator GetComparison()
    {
        return _comparison;
    }

    public void SetComparison(ComparisonOperator value)
    {
        // The enum is passed as its int value.
        InvokeNative(10, (int)(_comparison = value));
    }

    public int GetSensitivity()
    {
        return _sensitivity;
    }

    public void SetSensitivity(int value)
    {
        InvokeNative(11, _sensitivity = value);
    }

    public bool GetIsInverted()
    {
        return _isInverted;
    }

    public void SetIsInverted(bool value)
    {
        InvokeNative(15, _isInverted = value);
    }

    public IndicatorState GetCachedValue()
    {
        // Each cached value keeps its own revision number, so a refresh of one does not mark the
        // other as current.
        if (NativeHost.Current.TryGetRevision(ref _cachedRevision))
            _cachedValue = (IndicatorState)(int)InvokeNative(12);
        return _cachedValue;
    }

    public IndicatorState GetOtherCachedValue()
    {
        if (NativeHost.Current.TryGetRevision(ref _otherCachedRevision))
            _otherCachedValue = (IndicatorState)(int)InvokeNative(13);
        return _otherCachedValue;
    }

    public void Reset()
    {
        // Reset goes to the native object only. The managed fields keep their values, so the
        // getters return what was last set from this class.
        InvokeNative(17);
    }

    nint IHandleSource.GetHandle2()
    {
        // The native handle is read through slot 7 on every call rather than being cached.
        return InvokeNative(7);
    }
}
