/*
 * Binds a rack view to one rack host of the current song, chosen either by name or by zero-based
 * position among the song's rack hosts. The parameterless instance carries only the identity;
 * WithOptions makes an editor-bound instance that subscribes to song loads, so it looks up its
 * rack again whenever a song loads or RackIndex changes. Through IValueLookup, an editor asking
 * for the RackIndex field gets an accessor that shows the choice as a label, parses a typed label
 * back, and lists the song's rack names followed by sixteen numbered entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.JsonKit;

internal sealed partial class RackIndexModule : MessageBase, IValueLookup
{
    private IPluginEditor _rackHeadController;
    /// <summary>
    /// Holds either a boxed int position or a string rack name; a new module starts at position 0.
    /// </summary>
    private object _rackIndex = 0;

    public RackIndexModule() : base("rackView", Localizer.Translate("CantabileRackView", null))
    {
    }

    public RackIndexModule(IPluginEditor rackHeadController) : this()
    {
        _rackHeadController = rackHeadController;
        // Only the editor-bound instance listens for song loads; Refresh removes the
        // handler.
        AppHost.GetInstance().songLoadedEvent.AddAction(InvalidateIndex, 0);
        InvalidateIndex();
    }

    public override IAliasable WithOptions(IPluginEditor editor, bool forLayout)
    {
        return new RackIndexModule(editor);
    }

    public override void Refresh()
    {
        AppHost.GetInstance().songLoadedEvent.RemoveAction(InvalidateIndex);
        base.Refresh();
    }
    
    [Json("rackIndex")]
    [SourceLine("Rack", 52, Scope = ParameterEditorKind.SpecialString)]
    public object RackIndex
    {
        get => _rackIndex;
        set
        {
            // Numbers of any other type, such as a long, become int so that the "is int" test in
            // InvalidateIndex treats them as positions; strings stay names.
            if (value != null && !(value is string))
            {
                value = Convert.ChangeType(value, typeof(int));
            }
            _rackIndex = value;
            // Each assignment looks up the rack again and tells the editor at once.
            InvalidateIndex();
        }
    }

    /// <summary>
    /// Points the bindings at the rack view RackIndex names (by name, or numbered from 0 among the
    /// current song's rack hosts), or at none, and lets the editor show the new choice.
    /// </summary>
    void InvalidateIndex()
    {
        var racks = AppHost.GetInstance().GetCurrentSong()?.GetObjects().OfType<RackHost2>();
        RackHost2 rack = null;
        if (racks != null)
        {
            // A position past the end gives no rack rather than throwing: index 3 with two rack
            // hosts yields null, and the bindings point at nothing.
            if (_rackIndex is int index)
                rack = racks.ElementAtOrDefault(index);
            else
                rack = racks.FirstOrDefault(x => x.GetName() == _rackIndex as string);
        }
        SetChannel(rack);
        _rackHeadController?.SetValue(this, true);
    }

    public override string Title
    {
        get
        {
            if (_rackHeadController != null)
            {
                // Only editor-bound instances show the chosen rack in their title; other instances
                // keep the base title.
                return LabelFormatter.Format(Localizer.Translate("RackViewFiedls", null), _rackIndex, 1, false);
            }

            return base.Title;
        }
    }

    class RackIndexAccessor : IKeyValueStore
    {
        private RackIndexModule _self;

        public RackIndexAccessor(RackIndexModule self)
        {
            _self = self;
        }

        public string GetKeyName()
        {
            return LabelFormatter.Format(Localizer.Translate("RackViewFiedls", null), _self.RackIndex, 1, true);
        }

        public void SetKeyName(string value)
        {
            // The parsed value goes through the RackIndex setter, so typing a label looks up the
            // rack again straight away.
            _self.RackIndex = LabelFormatter.Parse(value, 1);
        }

        public IEnumerable<(string, string)> GetEntries()
        {
            var song = AppHost.GetInstance().GetCurrentSong();
            if (song != null)
            {
                bool any = false;
                foreach (var rack in song.GetObjects().OfType<RackHost2>())
                {
                    yield return (rack.GetName(), rack.GetName());
                    any = true;
                }

                if (any)
                {
                    // The "-" entry separates rack names from the numbered list and appears only
                    // when the song has at least one rack host.
                    yield return ("-", "-");
                }
            }

            // Sixteen numbered choices, positions 0 to 15, are always offered, even with no song
            // loaded; each entry pairs the two formattings of the same label.
            for (int i = 0; i < 16; i++)
            {
                yield return (LabelFormatter.Format(Localizer.Translate("RackViewFiedls", null), i, 1, true), LabelFormatter.Format(Localizer.Translate("RackViewFiedls", null), i, 1, false));
            }
        }
    }

    object IValueLookup.LookupValue(string fieldName)
    {
        if (fieldName == "RackIndex")
        {
            return new RackIndexAccessor(this);
        }

        // RackIndex is the only field this lookup answers; any other name throws.
        throw new NotSupportedException();
    }
}
