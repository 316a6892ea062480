/*
 * A plugin item that carries a MIDI filter and a control command map, and reports MIDI status
 * through a fallback lookup built over the filter. The filter's change and program-change events
 * mark the owning document modified or signal it, skipping either when there is no document. The
 * entry lookup starts with the command map. OnInitialize adds the document's plugin instance to it
 * and RefreshDependents removes it, so the instance is present between those calls.
 */
using System;
using System.Collections.Generic;
using Cantabile.Racks;
using Topten.JsonKit;

public sealed class MidiOutputPage : PluginItemBase, ISearchable, INamedItem, IRootedCommandSource
{
    internal FallbackLookup _lookup;

    [Json("midiFilter", KeepInstance = true)]
    internal MidiFilter midiFilter = new MidiFilter();

    internal MessageForwarder routing = new MessageForwarder();
    private EntryLookup _entries = new EntryLookup();
    private ControlCommandMap _commandMap = new ControlCommandMap();

    public MidiOutputPage()
    {
        midiFilter.AnythingChanged = OnFilterModified;
        midiFilter.ProgramChanged.AddAction(OnProgramChanged, 0);
        _lookup = new FallbackLookup(midiFilter);
        _entries.AddChild(_commandMap);
        midiFilter.SetEntryLookup(_entries);
    }

    public override bool IsInput() => true;

    protected override void OnParentChanged()
    {
        // The command map targets the current document, so it is pointed at the new one each time
        // the parent changes.
        _commandMap.SetTarget(GetDocument());
        base.OnParentChanged();
    }

    IEnumerable<string> ISearchable.GetNames()
    {
        return _lookup.GetStatusLines();
    }

    int ISearchable.GetCount()
    {
        return _lookup.GetPriority();
    }

    object ISearchable.BeginQuery(int priority, Action<MidiMessage> callback)
    {
        // Subscribes through the lookup. The returned token is what EndQuery needs to stop the
        // callbacks.
        return _lookup.Subscribe(priority, callback);
    }

    void ISearchable.EndQuery(object token)
    {
        _lookup.Unsubscribe(token);
    }

    MidiFilter IRootedCommandSource.GetMidiFilter()
    {
        return midiFilter;
    }

    internal override void OnInitialize()
    {
        base.OnInitialize();
        _entries.AddChild(GetDocument().GetPluginInstance());
    }

    internal override void RefreshDependents()
    {
        _entries.RemoveChild(GetDocument().GetPluginInstance());
        base.RefreshDependents();
    }

    public ControlCommandMap GetPluginFilter()
    {
        return _commandMap;
    }

    private void OnFilterModified()
    {
        GetDocument()?.MarkModified(false, ModifySource.PluginMidiFilter);
    }

    private void OnProgramChanged()
    {
        GetDocument()?.SignalProgramChanged();
    }
}
