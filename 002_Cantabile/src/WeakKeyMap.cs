/*
 * Maps keys to values while holding each key only through a WeakReference, so an entry stops
 * matching once its key is collected. Lookups are linear scans that compare the stored target to
 * the key as object references.
 */
using System;
using System.Collections.Generic;

sealed class WeakKeyMap<T0, T1>
{
    sealed class WeakEntry
    {
        public WeakReference key = null!;
        public T1 value = default!;
    }

    private List<WeakEntry> _entries = new();

    public void Add(T0 key, T1 value)
    {
        // Drops entries whose key was collected or is this same key, so each live key has at most
        // one entry and Add replaces any earlier value.
        RemoveDeadEntries(key);
        _entries.Add(new WeakEntry { key = new WeakReference(key), value = value });
    }

    public void RemoveDeadEntries(T0 key)
    {
        for (int i = 0; i < _entries.Count; i++)
        {
            var target = _entries[i].key.Target;
            if (target == null || target == (object?)key)
            {
                _entries.RemoveAt(i);
                // Steps back after RemoveAt so that the entry shifted into slot i is checked too.
                i--;
            }
        }
    }

    /// <summary>
    /// Does not prune; dead entries go only through Add or RemoveDeadEntries.
    /// </summary>
    public bool TryGetValue(T0 key, out T1 value)
    {
        for (int i = 0; i < _entries.Count; i++)
        {
            if (_entries[i].key.Target == (object?)key)
            {
                value = _entries[i].value;
                return true;
            }
        }
        value = default!;
        return false;
    }
}
