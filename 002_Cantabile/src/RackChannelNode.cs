/*
 * Picks a media player from the current song, either from the song itself or from one of its
 * racks, and hands it to SetEngine. RackIndex chooses the document and MediaPlayerIndex chooses
 * the player, each given as an int or a name. UpdateTarget repeats the lookup whenever either
 * property changes, and on song loads while an editor-bound instance stays subscribed. The nested
 * sources supply labels and choice lists for both properties through LookupValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.JsonKit;

internal sealed partial class RackChannelNode : TransportBindingBase, IValueLookup
{
    private IPluginEditor _editor;
    private object _rackIndex = 0;
    private object _mediaPlayerIndex = 0;

    public RackChannelNode() : base(StringDecoder.GetString(1410066676), Localizer.Translate(StringDecoder.GetString(1410046773), null))
    {
    }

    public RackChannelNode(IPluginEditor editor) : this()
    {
        _editor = editor;
        // Subscribes before the first lookup so that later song loads re-run UpdateTarget. The
        // parameterless constructor has no subscription and re-targets only when a property is
        // set.
        AppHost.GetInstance().songLoadedEvent.AddAction(new Action(UpdateTarget), 0);
        UpdateTarget();
    }

    public override IAliasable WithOptions(IPluginEditor editor, bool flag)
    {
        // The flag is ignored. The new node starts with both indexes at 0, not at this node's
        // values.
        return new RackChannelNode(editor);
    }

    public override void Refresh()
    {
        AppHost.GetInstance().songLoadedEvent.RemoveAction(new Action(UpdateTarget));
        base.Refresh();
    }

    [Json("rackIndex")]
    [SourceLine("Rack", 71, Scope = ParameterEditorKind.SpecialString)]
    public object RackIndex
    {
        get
        {
            return _rackIndex;
        }
        set
        {
            // Non-string values become int so that the `is int` tests in GetRackDocument and
            // UpdateTarget match. For example, a long or double 2 becomes int 2, while strings
            // keep name lookup.
            if (value != null && !(value is string))
                value = Convert.ChangeType(value, typeof(int));

            _rackIndex = value;
            _editor?.SetValue(this, true);
            UpdateTarget();
        }
    }

    [Json("mediaPlayerIndex")]
    [SourceLine("Media Player", 90, Scope = ParameterEditorKind.SpecialString)]
    public object MediaPlayerIndex
    {
        get
        {
            return _mediaPlayerIndex;
        }
        set
        {
            // Same conversion as RackIndex. An int here is a zero-based position among the chosen
            // document's media players.
            if (value != null && !(value is string))
                value = Convert.ChangeType(value, typeof(int));

            _mediaPlayerIndex = value;
            _editor?.SetValue(this, true);
            UpdateTarget();
        }
    }

    public override string DisplayValue
    {
        get
        {
            // With an editor, the label joins the formatted rack value, a fixed string and the
            // formatted player value. Without one, it falls back to the base text.
            if (_editor != null)
            {
                return LabelFormatter.Format(Localizer.Translate(StringDecoder.GetString(1410065984), null), _rackIndex, Localizer.Translate(StringDecoder.GetString(1410065979), null), 0, false)
                    + StringDecoder.GetString(1410068699)
                    + LabelFormatter.Format(Localizer.Translate(StringDecoder.GetString(1410059942), null), _mediaPlayerIndex, 1, false);
            }
            return base.DisplayValue;
        }
    }

    /// <summary>
    /// The document the media player is picked from: the current song for rack 0, else the song's
    /// rack named by RackIndex or numbered from 1 in the song's rack list; null when there is none.
    /// </summary>
    RackDocument GetRackDocument()
    {
        var song = AppHost.GetInstance().GetCurrentSong();
        if (song == null)
            return null;

        var racks = song.GetObjects().OfType<RackHost2>();
        // Example: with racks A, B and C in song order, 0 returns the song, 2 returns B's rack and
        // 5 returns null.
        if (_rackIndex is int index)
            return index == 0 ? song : racks.ElementAtOrDefault(index - 1)?.GetRack();

        return racks.FirstOrDefault(x => x.GetName() == _rackIndex as string)?.GetRack();
    }

    /// <summary>
    /// Points the bindings at the media player MediaPlayerIndex names (by name, or numbered from 0)
    /// in the chosen document, or at none.
    /// </summary>
    void UpdateTarget()
    {
        var players = GetRackDocument()?.GetObjects().OfType<MediaPlayerRack>();
        MediaPlayerRack player = null;
        if (players != null)
        {
            // Example: 1 picks the second media player, a name picks the first player with that
            // name, and an index past the end gives null.
            if (_mediaPlayerIndex is int index)
                player = players.ElementAtOrDefault(index);
            else
                player = players.FirstOrDefault(x => x.GetName() == _mediaPlayerIndex as string);
        }
        // Called even when nothing matched, so a failed lookup passes null to SetEngine.
        SetEngine(player);
    }

    object IValueLookup.LookupValue(string key)
    {
        if (key == StringDecoder.GetString(1410068286))
            return new RackIndexSource(this);

        if (key == StringDecoder.GetString(1410068316))
            return new MediaPlayerSource(this);

        throw new NotImplementedException();
    }

    /// <summary>
    /// SetKeyName assigns through RackIndex, so parsed text also triggers UpdateTarget.
    /// </summary>
    private sealed class RackIndexSource : IKeyValueStore
    {
        private RackChannelNode _owner;

        public RackIndexSource(RackChannelNode owner)
        {
            _owner = owner;
        }

        public string GetKeyName()
        {
            return LabelFormatter.Format(Localizer.Translate(StringDecoder.GetString(1410065984), null), _owner.RackIndex, Localizer.Translate(StringDecoder.GetString(1410065979), null), 0, true);
        }

        public void SetKeyName(string name)
        {
            _owner.RackIndex = LabelFormatter.Parse(name, Localizer.Translate(StringDecoder.GetString(1410065979), null), 0);
        }

        public IEnumerable<(string, string)> GetEntries()
        {
            // The first entry uses the translated text that GetKeyName and SetKeyName pass to
            // LabelFormatter. The second fixed entry is repeated after the rack names.
            yield return (Localizer.Translate(StringDecoder.GetString(1410065979), null), Localizer.Translate(StringDecoder.GetString(1410065979), null));
            yield return (StringDecoder.GetString(1410057326), StringDecoder.GetString(1410057326));

            // Rack names are listed only when a song is open. The trailing fixed entry appears
            // only if at least one rack was listed.
            if (AppHost.GetInstance().GetCurrentSong() != null)
            {
                bool any = false;
                foreach (var rack in AppHost.GetInstance().GetCurrentSong().GetObjects().OfType<RackHost2>())
                {
                    yield return (rack.GetName(), rack.GetName());
                    any = true;
                }

                if (any)
                    yield return (StringDecoder.GetString(1410057326), StringDecoder.GetString(1410057326));
            }

            // Numbered choices run from 1 to 15. Each pairs the formatter's true-flag text with
            // its false-flag text.
            for (int i = 1; i < 16; i++)
            {
                yield return (LabelFormatter.Format(Localizer.Translate(StringDecoder.GetString(1410065984), null), i, 0, true),
                              LabelFormatter.Format(Localizer.Translate(StringDecoder.GetString(1410065984), null), i, 0, false));
            }
        }
    }

    private sealed class MediaPlayerSource : IKeyValueStore
    {
        private RackChannelNode _owner;

        public MediaPlayerSource(RackChannelNode owner)
        {
            _owner = owner;
        }

        public string GetKeyName()
        {
            return LabelFormatter.Format(Localizer.Translate(StringDecoder.GetString(1410059942), null), _owner.MediaPlayerIndex, 1, true);
        }

        public void SetKeyName(string name)
        {
            _owner.MediaPlayerIndex = LabelFormatter.Parse(name, 1);
        }

        public IEnumerable<(string, string)> GetEntries()
        {
            RackDocument document = _owner.GetRackDocument();
            if (document != null)
            {
                bool any = false;
                foreach (var player in document.GetObjects().OfType<MediaPlayerRack>())
                {
                    yield return (player.GetName(), player.GetName());
                    any = true;
                }

                if (any)
                    yield return (StringDecoder.GetString(1410057326), StringDecoder.GetString(1410057326));
            }

            // Numbered choices run from 0 to 15, matching the zero-based ints that UpdateTarget
            // passes to ElementAtOrDefault.
            for (int i = 0; i < 16; i++)
            {
                yield return (LabelFormatter.Format(Localizer.Translate(StringDecoder.GetString(1410059942), null), i, 1, true),
                              LabelFormatter.Format(Localizer.Translate(StringDecoder.GetString(1410059942), null), i, 1, false));
            }
        }
    }
}
