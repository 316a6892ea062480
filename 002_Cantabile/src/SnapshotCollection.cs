/*
 * Wraps an event sequence and can freeze its item list. Start copies the source's items into a
 * snapshot that GetItems returns until Stop, and new source items reach subscribers only while
 * stopped. Start and end ticks and the count always come from the live source, even while started.
 * Dispose detaches from the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class SnapshotCollection : IEventStream, IEventSequence, IDisposable
{
    bool _started;
    IEventSequence _source;
    List<ItemTree> _snapshot;

    event Action<ItemTree> ItemAdded;
    event Action StateChanged;

    public SnapshotCollection(IEventSequence source)
    {
        _source = source;
        _source.Subscribe(OnSourceItem);
    }

    public IEventSequence GetSource()
    {
        return _source;
    }

    private void OnSourceItem(ItemTree item)
    {
        // Items that arrive while started are dropped, not queued, so they are not replayed after
        // Stop.
        if (!_started)
            ItemAdded?.Invoke(item);
    }

    public void Start()
    {
        if (_started)
            return;

        _started = true;
        // ToList makes a separate list, so later additions to the source do not show up in the
        // snapshot.
        _snapshot = _source.GetItems().ToList();
        StateChanged?.Invoke();
    }

    public void Stop()
    {
        if (!_started)
            return;

        _started = false;
        _snapshot = null;
        StateChanged?.Invoke();
    }

    public bool IsStarted()
    {
        return _started;
    }

    bool IEventStream.IsRunning()
    {
        return IsStarted();
    }

    public IReadOnlyList<ItemTree> GetItems()
    {
        if (!_started)
            return _source.GetItems();
        return _snapshot;
    }

    public long GetStartTicks()
    {
        return _source.GetStartTicks();
    }

    public long GetEndTicks()
    {
        return _source.GetEndTicks();
    }

    public int GetCount()
    {
        // Read from the live source, so while started this can differ from the snapshot's count.
        return _source.GetCount();
    }

    public void Subscribe(Action<ItemTree> handler)
    {
        ItemAdded += handler;
    }

    public void Unsubscribe(Action<ItemTree> handler)
    {
        ItemAdded -= handler;
    }

    /// <summary>
    /// StateChanged is raised by both Start and Stop, so the handler runs on either change.
    /// </summary>
    public void OnStarted(Action handler)
    {
        StateChanged += handler;
    }

    public void OnStopped(Action handler)
    {
        StateChanged -= handler;
    }

    public void Dispose()
    {
        if (_source != null)
            _source.Unsubscribe(OnSourceItem);
    }
}
