using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The behaviours a state covers: a mask of plain behaviour bits, and a set of indexed
/// behaviours (ids such as a plugin parameter's flag with its index). A behaviour is contained
/// when all its bits are in the mask or when it is one of the indexed ids.
/// </summary>
public sealed class StateFlags
{
    long _mask;
    HashSet<long> _indexed = new HashSet<long>();

    public StateFlags()
    {
    }

    public StateFlags(IEnumerable<long> behaviours)
    {
        SetBehaviourStates(behaviours);
    }

    // A single bit goes in the mask; any other id is an indexed behaviour
    static bool IsBit(long behaviour) => behaviour != 0 && (behaviour & (behaviour - 1)) == 0;

    public void SetBehaviourState(long behaviour, bool set)
    {
        if (IsBit(behaviour))
            _mask = set ? _mask | behaviour : _mask & ~behaviour;
        else if (set)
            _indexed.Add(behaviour);
        else
            _indexed.Remove(behaviour);
    }

    public bool GetBehaviourState(long behaviour) => Contains(behaviour);

    public void SetBehaviourStates(IEnumerable<long> behaviours)
    {
        foreach (var b in behaviours)
            SetBehaviourState(b, true);
    }

    public void ClearBehaviourStates(IEnumerable<long> behaviours)
    {
        foreach (var b in behaviours)
            SetBehaviourState(b, false);
    }

    public bool HasNoBehaviour() => _mask == 0 && _indexed.Count == 0;

    /// <summary>
    /// A copy limited to the plain behaviours a snapshot saved (its SavedBehaviour mask).
    /// </summary>
    public StateFlags Clone(long savedBehaviour)
    {
        return new StateFlags { _mask = _mask & savedBehaviour, _indexed = new HashSet<long>(_indexed) };
    }

    public void Merge(StateFlags other)
    {
        _mask |= other._mask;
        _indexed.UnionWith(other._indexed);
    }

    public void Add(long behaviour)
    {
        _mask |= behaviour;
    }

    public void Set(long[] indexed)
    {
        _indexed = new HashSet<long>(indexed ?? new long[0]);
    }

    public long GetFirst() => _mask;

    public long[] GetIndices() => _indexed.OrderBy(x => x).ToArray();

    /// <summary>
    /// Each bit of the mask as a value, then the indexed ids.
    /// </summary>
    public IEnumerable<long> GetBits()
    {
        for (int i = 0; i < 64; i++)
        {
            if ((_mask & (1L << i)) != 0)
                yield return 1L << i;
        }
        foreach (var id in GetIndices())
            yield return id;
    }

    public bool Contains(long behaviour) => (behaviour != 0 && (_mask & behaviour) == behaviour) || _indexed.Contains(behaviour);

    public bool Has(long behaviour) => Contains(behaviour);
    public bool Includes(long behaviour) => Contains(behaviour);
    public bool HasFlag(long behaviour) => Contains(behaviour);
    public bool WillMerge(long behaviour) => Contains(behaviour);
    public bool HasBehaviour(long behaviour) => Contains(behaviour);
}
