/*
 * Merges several audio buffers into one, reporting for each sample index the largest value among
 * the children. A nesting counter is shared by Start, Stop and the list callbacks, so children
 * keep running while the group is started, even when they are added or removed meanwhile.
 */
using System;
using Topten.GuiKit;

internal sealed class LevelMeterGroup : IAudioBuffer
{
    /// <summary>
    /// Start/Stop nesting depth. Children run while it is above zero, so each Start needs a
    /// matching Stop.
    /// </summary>
    int _suspendLevel;
    readonly ObservableList<IAudioBuffer> _children = new ObservableList<IAudioBuffer>();

    public LevelMeterGroup()
    {
        _children.onItemAdded = ChildAdded;
        _children.onItemRemoved = ChildRemoved;
    }

    public ObservableList<IAudioBuffer> GetChildren() => _children;

    public void Start()
    {
        _suspendLevel++;
        if (_suspendLevel == 1)
        {
            EnumerableExtensions2.ForEachItem(_children, x => x.Start());
        }
    }

    public void Stop()
    {
        _suspendLevel--;
        if (_suspendLevel == 0)
        {
            EnumerableExtensions2.ForEachItem(_children, x => x.Stop());
        }
    }

    float[] _preferredValues = Array.Empty<float>();
    uint _revision;

    public float[] GetSamples()
    {
        // When this call reports false, the last computed array is returned unchanged. Before the
        // first computation that array is empty.
        if (!NativeHost.Current.TryGetRevision(ref _revision))
            return _preferredValues;

        var valueArrays = new float[_children.Count][];

        var len = 0;
        for (int i = 0; i < _children.Count; i++)
        {
            valueArrays[i] = _children[i].GetSamples();
            if (valueArrays[i].Length > len)
                len = valueArrays[i].Length;
        }

        // The buffer is reused while the longest child length stays the same and is cleared by
        // hand. A newly allocated array already starts zeroed.
        if (_preferredValues.Length != len)
        {
            _preferredValues = new float[len];
        }
        else
        {
            for (int i = 0; i < _preferredValues.Length; i++)
            {
                _preferredValues[i] = 0;
            }
        }

        // Element-wise maximum: children [0.2, 0.5] and [0.4] give [0.4, 0.5]. The buffer starts
        // at zero, so results never fall below zero.
        for (int i = 0; i < valueArrays.Length; i++)
        {
            var va = valueArrays[i];
            for (int j = 0; j < va.Length; j++)
                if (_preferredValues[j] < va[j])
                    _preferredValues[j] = va[j];
        }
        return _preferredValues;
    }


    void ChildAdded(int index, IAudioBuffer child)
    {
        if (_suspendLevel > 0)
            child.Start();
    }

    void ChildRemoved(int index, IAudioBuffer child)
    {
        if (_suspendLevel > 0)
            child.Stop();
    }
}
