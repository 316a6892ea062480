/*
 * A MIDI event binding point (event kind, zero-based channel, a data number held in _data,
 * velocity, or a SysEx string) whose settings are saved through JsonKit attributes and shown in
 * property editors. GetBindingSource builds a CompositeEventItem from these fields and attaches it
 * to the node returned by the _getNode delegate. It keeps both the item and the node so that
 * SetBindingSource can detach and dispose that same item later. GetKind sorts the event into a
 * command, switch, value or object from its kind and whether a number is chosen. The text property
 * maps _label to a patch-list path that is stored root-relative.
 */
using Cantabile.Bindings;
using Cantabile.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.JsonKit;

sealed class MidiEventTrigger : BindingPoint, IValueLookup, INameHolder, IStringResolver, ITextProperty, FilterHost, INameProvider, IJsonWriting
{
    int _channel;
    /// <summary>
    /// Controller, note or program number; for note-like kinds -1 means no number is chosen.
    /// </summary>
    int _data;
    string _sysExData;
    [Json("patchFile", ExcludeIfNull = true)]
    string _patchFile;
    CompositeEventItem _item;
    MidiOutputNode _node;
    ByteSequenceBuilder _sysExObject;
    string _label;
    Func<MidiOutputNode> _getNode;
    MidiCompositeEventKind _eventKind = MidiCompositeEventKind.Controller;
    /// <summary>
    /// -1 means no velocity is set; it is also the value left out of the JSON.
    /// </summary>
    int _velocity = -1;

    public MidiEventTrigger(string label, Func<MidiOutputNode> getNode)
    {
        _label = label;
        _getNode = getNode;
    }

    public override bool CanWrite()
    {
        return EventKind != MidiCompositeEventKind.SysEx && _getNode != null;
    }

    [Json("event")]
    [SourceLine("Event", 52, Scope = ParameterEditorKind.Popup)]
    public MidiCompositeEventKind EventKind
    {
        get => _eventKind;
        set
        {
            // Crossing between note-like and other kinds resets the number: Controller with 7
            // changed to Note gives -1, and Note changed to Controller gives 0; a change within
            // one group keeps it.
            if (IsNoteEvent(value) != IsNoteEvent(_eventKind))
                _data = IsNoteEvent(value) ? -1 : 0;
            _eventKind = value;
            NotifyChanged();
        }
    }

    [Json("channel")]
    public int Channel
    {
        get => _channel;
        set
        {
            _channel = value;
            NotifyChanged();
        }
    }

    [Json("controller")]
    public int Controller
    {
        get => _data;
        set
        {
            _data = value;
            NotifyChanged();
        }
    }

    [Json("sysexData", ExcludeIfNull = true)]
    public string SysexData
    {
        get => _sysExData;
        set
        {
            _sysExData = value;
            NotifyChanged();
        }
    }

    private static bool IsNoteEvent(MidiCompositeEventKind e)
    {
        switch (e)
        {
            case MidiCompositeEventKind.Note:
            case MidiCompositeEventKind.NoteOff:
            // Program-change kinds count as note-like here, so they share the -1 "nothing chosen"
            // default and the "(None)" label.
            case MidiCompositeEventKind.ProgramChange:
            case MidiCompositeEventKind.BankedProgramChange:
                return true;
        }

        return false;
    }

    [SourceLine("$(controllerNumberName)", 114)]
    public MidiCompositeEvent EventDescriptor
    {
        get
        {
            if (EventKind == MidiCompositeEventKind.SysEx)
                return new MidiCompositeEvent(_sysExData);
            // A new descriptor is built on every read; note-like kinds get a "(None)" label for
            // the unset number.
            return new MidiCompositeEvent(EventKind, Controller, Channel, IsNoteEvent(EventKind) ? "(None)" : null, false);
        }

        set
        {
            // Copies FirstData to Controller and SecondData to Channel, each of which raises a
            // change, and clears the cached SysEx object; EventKind is left as it is.
            Controller = value.FirstData;
            Channel = value.SecondData;
            _sysExData = value.SysExData;
            _sysExObject = null;
            NotifyChanged();
        }
    }

    [Json("velocity", ExcludeIfEquals = -1)]
    [SourceLine("Velocity", 135, Scope = ParameterEditorKind.Velocity)]
    public int Velocity
    {
        get => _velocity;
        set
        {
            _velocity = value;
            NotifyChanged();
        }
    }

    string INameHolder.GetName()
    {
        var str = new List<string>();
        // Joins the display name, the value label and the channel text with commas. Example:
        // channel 0 gives "<suffix> Channel 1", because the stored channel is zero-based; a
        // negative channel reads "All Channels".
        var ev = MidiCompositeEvent2.GetDisplayName(EventKind);
        if (ev != null)
        {
            str.Add(ev);

            if (MidiCompositeEvent2.GetMaxValue(EventKind) > 0)
            {
                // Program and transport kinds with no number chosen get a fixed label instead of a
                // value label.
                if (MidiCompositeEvent2.IsProgramOrTransport(EventKind) && Controller < 0)
                {
                    str.Add("Controller Fine");
                }
                else
                {
                    str.Add(MidiCompositeEvent2.GetValueLabel(EventKind, Controller));
                }
            }
            var channelDisplayName = MidiCompositeEvent2.GetUnitSuffix(EventKind);
            if (channelDisplayName != null)
            { 
                if (Channel >= 0)
                {
                    str.Add(string.Format(Localizer.Translate("{0} Channel {1}", null), channelDisplayName, Channel + 1));
                }
                else
                {
                    str.Add(Localizer.Translate("All Channels", null));
                }
            }

            if (EventKind==MidiCompositeEventKind.SysEx && _sysExData!=null)
            {
                str.Add(_sysExData);
            }
        }
        // Reached when the kind has no display name.
        if (str.Count == 0)
        {
            return "(nothing selected)";
        }
        else
        {
            return "MIDI: " + string.Join(", ", str);
        }
    }

    public string GetText()
    {
        // The first read fills _patchFile from the host's patch list entry for _label, kept
        // root-relative; each read returns it expanded.
        if (_patchFile == null)
            _patchFile = DataDirectory.ToRootRelativePath(AppHost.GetInstance().GetPatchListEntry(_label));
        return DataDirectory.ExpandRootToken(_patchFile);
    }

    public void SetText(string value)
    {
        // Writes the host's patch list and the local root-relative copy, so GetText and the JSON
        // agree.
        AppHost.GetInstance().SetPatchListEntry(_label, value);
        _patchFile = DataDirectory.ToRootRelativePath(value);
        NotifyChanged();
    }

    public string GetDisplayName()
    {
        if (EventKind == MidiCompositeEventKind.Note && Controller >= 0)
        {
            return Localizer.Translate("Key Switch", null);
        }
        
        return null;
    }

    void IJsonWriting.OnJsonWriting(IJsonWriter w)
    {
        // Normalises the stored path just before JsonKit writes the patchFile field.
        _patchFile = DataDirectory.NormalizePath(_patchFile);
    }

    public override BindingPointKind GetKind()
    {
        // Kinds that need a chosen number are handled first; e.g. Note becomes a command only when
        // both a note and a velocity are set, otherwise it is a value.
        switch (EventKind)
        {
            // Single value event types - value if controller isn't selected, otherwise command.
            case MidiCompositeEventKind.NoteOff:
            case MidiCompositeEventKind.SongSelect:
                return Controller >= 0 ? BindingPointKind.Command : BindingPointKind.Value;

            case MidiCompositeEventKind.Note:
                return Controller >= 0 && Velocity >= 0 ? BindingPointKind.Command : BindingPointKind.Value;

            case MidiCompositeEventKind.NoteVelocity:
                return BindingPointKind.Value;

            case MidiCompositeEventKind.NoteSwitch:
                return BindingPointKind.Switch;

            case MidiCompositeEventKind.ProgramChange:
                return Controller >= 0 ? BindingPointKind.Command : BindingPointKind.Value;

            case MidiCompositeEventKind.BankedProgramChange:
                return Controller >= 0 ? BindingPointKind.Command : BindingPointKind.Value;

            case MidiCompositeEventKind.SysEx:
                return BindingPointKind.Object;
        }

        // Other events - kind depends on the number of values the event has.
        switch (MidiCompositeEvent2.GetValueCount(EventKind, Controller))
        {
            case 0:
                return BindingPointKind.Command;

            case 1:
                return BindingPointKind.Switch;

            default:
                return BindingPointKind.Value;
        }
    }

    public override bool CanRead()
    {
        var kind = EventKind;
        // Only controller, RPN and NRPN events can be read back from the output node.
        return kind == MidiCompositeEventKind.Controller || kind == MidiCompositeEventKind.RpnCoarse || kind == MidiCompositeEventKind.RpnFine || kind == MidiCompositeEventKind.NRpnCoarse || kind == MidiCompositeEventKind.NRpnFine;
    }

    public override IWindowHost GetBindingSource()
    {
        // Velocity is passed as the item's event index. The item is added to the node's children
        // only when a node exists, and _item and _node are kept so that teardown removes it from
        // that same node.
        var item = new CompositeEventItem();
        item.SetName($"MIDI Trigger: {_label}, {EventKind}");
        item.SetKind(_eventKind);
        item.SetSecondData(_channel);
        item.SetFirstData(_data);
        item.SetEventIndex(_velocity);
        var node = GetOutputNode();
        node?.GetChildren().Add(item);
        _item = item;
        _node = node;
        return item;
    }

    public override void SetBindingSource(IWindowHost host)
    {
        // Tears down the item made by GetBindingSource whatever host is passed; with no live item
        // it does nothing.
        var item = _item;
        if (item == null)
            return;

        _node?.GetChildren().Remove(item);
        _item = null;
        _node = null;
        item.SetHandleSource(null);
        item.Dispose();
    }

    public override bool IsCalculated()
    {
        // False whenever no item is live; otherwise the result is IsReferenceChanged applied to
        // the node captured at creation and the delegate.
        return _item != null && IsReferenceChanged(_node, _getNode);
    }

    MidiOutputNode GetOutputNode()
    {
        return _getNode?.Invoke();
    }

    public override double GetValue()
    {
        // Returns 0 for a kind that can't be read, for a missing node, and for a NaN reply.
        if (!CanRead())
            return 0;

        var node = GetOutputNode();
        if (node == null)
            return 0;

        var result = node.SendCompositeEvent(EventKind, Channel, Controller);
        return double.IsNaN(result) ? 0 : result;
    }

    public override Range2 GetRange()
    {
        // Example: a value count of 128 gives the range 0 to 127.
        return new Range2(0, MidiCompositeEvent2.GetValueCount(EventKind, Controller) - 1);
    }

    public override ParameterValueType GetCurrentKind()
    {
        switch (EventKind)
        {
            case MidiCompositeEventKind.ProgramChange:
                return ParameterValueType.ProgramNumber;

            case MidiCompositeEventKind.PitchBend:
                return ParameterValueType.PitchBend;

            case MidiCompositeEventKind.BankedProgramChange:
                return ParameterValueType.BankedProgramNumber;

            default:
                return ParameterValueType.Integer;
        }
    }

    object IValueLookup.LookupValue(string key)
    {
        // "MidiEvent" yields the event-kind list source, "$(description)" yields this object, and
        // any other key yields null.
        if (key == "MidiEvent")
            return new EventKindSource(this);

        if (key == "$(description)")
            return this;

        return null;
    }

    string IStringResolver.ResolveText(string format)
    {
        switch (format)
        {
            case "$(algorithmName)":
                // Falls back to the translated "(nothing selected)" text when the kind has no
                // category name.
                return MidiCompositeEvent2.GetCategoryName(EventKind) ?? Localizer.Translate("(nothing selected)", null);
        }

        return null;
    }

    bool FilterHost.DisplayProperty(string format)
    {
        // Only the "$(description)" property is filtered, and it is shown just for Note and
        // NoteSwitch events.
        return format != "$(description)" || (EventKind == MidiCompositeEventKind.Note || EventKind == MidiCompositeEventKind.NoteSwitch);
    }

    /// <summary>
    /// Feeds an item picker with every selectable event kind, each keyed by its display name.
    /// </summary>
    sealed class EventKindSource : IKeyedItems
    {
        MidiEventTrigger _owner;

        public EventKindSource(MidiEventTrigger owner)
        {
            _owner = owner;
        }

        IEnumerable<object> IKeyedItems.GetItems()
        {
            return MidiCompositeEvent2.AllSelectableKinds.Select(x => (object)x);
        }

        string IKeyedItems.GetItemKey(object item)
        {
            return MidiCompositeEvent2.GetDisplayName((MidiCompositeEventKind)item);
        }
    }
}
