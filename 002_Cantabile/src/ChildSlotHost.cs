/*
 * Wraps two native objects created through NativeInterop. Each setter stores the managed reference
 * or value in a field and sends the native handle, or the value, to the native object through
 * InvokeNative with a fixed slot number per class. The plain getters return the stored field
 * without asking the native side. Each object's own handle is read from native slot 1 or 0 through
 * IHandleSource.
 */
using System;

internal sealed class ChildSlotHost : RegisteredListItem, IHandleSource
{
    public ChildSlotHost() : base(NativeInterop.Interop_Construct(NativeFunction.CreateChildSlotHost, IntPtr.Zero))
    {
    }

    IHandleSource _parent;
    uint _revision;
    IndicatorState _state;

    public IHandleSource GetParent()
    {
        return _parent;
    }

    public void SetParent(IHandleSource parent)
    {
        InvokeNative(0, HandleExtensions.ToHandle(_parent = parent));
    }

    nint IHandleSource.GetHandle2()
    {
        return InvokeNative(1);
    }

    /// <summary>
    /// Re-reads the state from native slot 2 only when TryGetRevision, which takes the stored
    /// revision by ref, reports true. Otherwise it returns the cached value, which is the enum
    /// default until the first read.
    /// </summary>
    public IndicatorState GetTarget()
    {
        if (NativeHost.Current.TryGetRevision(ref _revision))
        {
            _state = (IndicatorState)(int)InvokeNative(2);
        }
        return _state;
    }
}

internal sealed class RoutedConnector : RegisteredListItem, IHandleSource
{
    public RoutedConnector() : base(NativeInterop.Interop_Construct(NativeFunction.CreateRoutedConnector, 0))
    {
    }

    TransportController _sourceLink;
    IHandleSource _targetLink;
    bool _enabled;

    public TransportController GetSourceLink()
    {
        return _sourceLink;
    }

    public void SetSourceLink(TransportController value)
    {
        InvokeNative(1, HandleExtensions2.GetNativeHandle(_sourceLink = value));
    }

    public IHandleSource GetTargetLink()
    {
        return _targetLink;
    }

    public void SetTargetLink(IHandleSource value)
    {
        InvokeNative(2, HandleExtensions.ToHandle(_targetLink = value));
    }

    public bool GetEnabled()
    {
        return _enabled;
    }

    public void SetEnabled(bool value)
    {
        InvokeNative(3, _enabled = value);
    }

    nint IHandleSource.GetHandle2()
    {
        return InvokeNative(0);
    }
}
