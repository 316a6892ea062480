/*
 * Keeps an in-memory list of entries, each a boolean flag, a label and a value, filled from two
 * sources: AddEntry adds entries marked IsDefault, while the native object created in the
 * constructor reports entries through OnEntryChanged, which adds them unmarked. A removal reported
 * by native code only touches unmarked entries, so locally added ones stay. Lookups scan the list
 * in insertion order and match on flag plus value or label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

/// <summary>
/// Keeps a list of flagged label/value entries, partly reported by native code
/// </summary>
public sealed class FlagStore : NativeHandleObject
{
    bool _Enabled;
    List<FlagEntry> _Entries = new List<FlagEntry>();

    /// <summary>
    /// The native object is built before the body runs; with bRegister true the callback is
    /// registered right away using selector 0.
    /// </summary>
    public FlagStore(bool bRegister = true) : base(NativeInterop.Interop_Construct(NativeFunction.FlagStore, 0))
    {
        if (bRegister)
            RegisterChangeHandler(false);
    }

    internal void SetPrimaryString(string value)
    {
        InvokeNative(3, value);
    }

    internal void SetSecondaryString(string value)
    {
        InvokeNative(4, value);
    }

    public void RegisterChangeHandler(bool bListenToAll)
    {
        var callback = new EntryCallback(OnEntryChanged);
        // Passes selector 1 when bListenToAll is true, otherwise 0, together with the callback
        // delegate.
        InvokeNative(bListenToAll ? 1 : 0, callback);
    }

    public bool IsEnabled()
    {
        return _Enabled;
    }

    public void SetEnabled(bool bValue)
    {
        // _Enabled is assigned first and that new value is then passed to native code; IsEnabled
        // only returns this cached copy.
        InvokeNative(2, _Enabled = bValue);
    }

    public bool IsFlagSet(bool flag, string value)
    {
        var entry = _Entries.FirstOrDefault(x => x.Flag == flag && x.Value == value);
        // The first entry matching flag and value decides: true only if it is a default entry,
        // false if it is a reported one or none matches.
        return entry?.IsDefault ?? false;
    }

    public string ResolveValue(bool flag, string value)
    {
        var entries = _Entries.Where(x => x.IsDefault && x.Flag == flag);
        // Example with a default entry labelled "Loud" with value "L": "L" returns "L", "Loud"
        // returns "L", and any other text, or null, comes back unchanged.
        if (value == null || entries.Any(x => x.Value == value))
            return value;

        // Treat it as a label
        return entries.FirstOrDefault(x => x.Label == value)?.Value ?? value;
    }

    public string LookupName(bool flag, string value)
    {
        var entry = _Entries.FirstOrDefault(x => x.Flag == flag && x.Value == value);
        return entry?.Label ?? value;
    }

    public void AddEntry(bool flag, string label, string value)
    {
        _Entries.Add(new FlagEntry() { Flag = flag, Value = value, Label = label, IsDefault = true });
    }

    public IReadOnlyList<FlagEntry> GetEntries()
    {
        return _Entries;
    }

    public IReadOnlyList<FlagEntry> GetPositiveEntries()
    {
        return _Entries.Where(x => x.Flag).ToList();
    }

    public IReadOnlyList<FlagEntry> GetNegativeEntries()
    {
        return _Entries.Where(x => !x.Flag).ToList();
    }

    // Called by native code
    void OnEntryChanged(bool bAdded, int index, bool flag, string label, string value)
    {
        if (bAdded)
        {
            _Entries.Add(new FlagEntry() { Flag = flag, Label = label, Value = value });
            return;
        }

        // Remove an existing reported entry
        var existing = _Entries.FirstOrDefault(x => x.Flag == flag && x.Value == value && !x.IsDefault);
        if (existing != null)
        {
            _Entries.Remove(existing);
        }
    }

    /// <summary>
    /// A label/value pair with its flag
    /// </summary>
    public sealed class FlagEntry
    {
        public bool Flag;
        public string Label;
        public string Value;
        public bool IsDefault;
    }

    delegate void EntryCallback(bool bAdded, int index, bool flag, [MarshalAs(UnmanagedType.LPUTF8Str)] string label, [MarshalAs(UnmanagedType.LPUTF8Str)] string value);
}
