/// <summary>
/// Links a node to a handle source. Attach looks up an audio input device by the stored key through
/// the session and, if one is found, parents it to the handler. Detach clears that parent and
/// forgets the node. IsAttached reports whether the last lookup found something.
/// </summary>
internal sealed class Subscription
{
    readonly PerformanceSession _manager;
    ObservedNode _changeWatcher;
    readonly string _shortcutId;
    readonly IHandleSource _handler;

    public Subscription(PerformanceSession manager, string shortcutId, IHandleSource handler)
    {
        _manager = manager;
        _shortcutId = shortcutId;
        _handler = handler;
    }

    public string GetKey()
    {
        return _shortcutId;
    }

    public IHandleSource GetTarget()
    {
        return _handler;
    }

    public bool IsAttached()
    {
        return _changeWatcher != null;
    }

    public void Attach()
    {
        _changeWatcher = _manager.FindAudioInputDeviceByName(GetKey());
        if (_changeWatcher != null)
        {
            _changeWatcher.SetParent(GetTarget());
        }
    }

    public void Detach()
    {
        if (_changeWatcher != null)
        {
            _changeWatcher.SetParent(null);
        }

        _changeWatcher = null;
    }
}
