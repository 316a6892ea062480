/*
 * Acts as the PresetPanel host for a dialog page that edits a media player rack's channel sets.
 * The constructor builds the view from the panel, binds it to the given channels and marks the
 * page as default when channels are given. As host, it offers the rack's cloned audio ports
 * through GetPresets and a fresh ChannelSet as the template. Its flags allow value editing and
 * editing in general but not names, defaults, copying, hints or modulation. Apply writes the
 * edited list back to the rack only when the panel reports unsaved changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

public sealed class ItemSelectionDialog3 : PagedDialog.DialogPage, PresetPanel.IPresetHost
{
    MediaPlayerRack _rack;
    PresetPanel _presetPanel;

    public ItemSelectionDialog3(MediaPlayerRack rack, ChannelSet channels)
        : base(null, null)
    {
        _rack = rack;
        _presetPanel = new PresetPanel();
        SetName(Localizer.Translate(StringDecoder.GetString(1410023022), null));
        SetView(new LinearLayout(Orientation.Vertical)
        {
            MinWidth = 540,
            MinHeight = 300,
            InitSubViews = [
                _presetPanel.BuildView(this),
                ],
        });
        _presetPanel.BindContext(null, channels);
        SetDefault(channels != null);
    }

    public override void Apply()
    {
        if (_presetPanel.HasUnsavedChanges())
        {
            // Cast<ChannelSet> throws if any panel entry is not a ChannelSet, and ToList
            // materialises the list before the rack receives it.
            _rack.RenameAudioPortReferences(_presetPanel.EnumeratePresets().Cast<ChannelSet>().ToList());
        }
        base.Apply();
    }

    public bool IsNameEditable()
    {
        return false;
    }

    public bool IsValueEditable()
    {
        return true;
    }

    public bool IsDefaultAllowed(bool value)
    {
        return false;
    }

    public bool HasExtraOption()
    {
        return false;
    }

    public bool HasSecondaryOption()
    {
        return false;
    }

    public bool IsModulationEnabled()
    {
        return false;
    }

    public bool AllowsEditing()
    {
        return true;
    }

    public bool ShowsHints()
    {
        return false;
    }

    public bool AllowsCopy()
    {
        return false;
    }

    public IEnumerable<INodeTree> GetPresets()
    {
        return _rack.CloneAudioPorts();
    }

    public INodeTree GetPresetTemplate(bool value)
    {
        // Only the false case is supported; a true request throws InvalidOperationException.
        if (value)
            throw new InvalidOperationException();

        return new ChannelSet();
    }

    public IEnumerable<StringPair> GetChannels(bool value)
    {
        // The iterator ends at once, so no channel pairs are offered.
        yield break;
    }

    public bool TracksChannelChanges()
    {
        return true;
    }

    public bool HasChannelSupport()
    {
        return false;
    }

    public string GetClipboardFormat()
    {
        return StringDecoder.GetString(1410023036);
    }

    public Type GetPresetType()
    {
        return typeof(ChannelSet);
    }

    public Type GetModulationType()
    {
        return typeof(ChannelItem);
    }
}
