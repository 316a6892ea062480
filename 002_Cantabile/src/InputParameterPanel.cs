/*
 * A dialog page that edits the rack's audio port routings through a preset panel. The constructor
 * builds the view and then binds the panel to the given item. GetPresets supplies a JSON clone of
 * the rack's ports, so edits leave the rack untouched until Apply writes the panel's presets back.
 * The other host callbacks fix which panel features are on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Topten.JsonKit;

public sealed class InputParameterPanel : PagedDialog.DialogPage, PresetPanel.IPresetHost
{
    AudioMidiRack _parent;
    PresetPanel _sub;

    public InputParameterPanel(AudioMidiRack parent, ChannelRouting2 item) : base(null, null)
    {
        _parent = parent;
        _sub = new PresetPanel();
        SetName(Localizer.Translate(StringDecoder.GetString(1410023022), null));

        SetView(
            new LinearLayout(Orientation.Vertical) 
            {
                MinWidth = 540,
                MinHeight = 300,
                Spacing = 10,

                InitSubViews = 
                [ 
                    _sub.BuildView(this)
                ],
            }
        );

        _sub.BindContext(null, item);
        
        // The page is the default only when an item was given.
        SetDefault(item!=null);
    }
        
    public override void Apply()
    {
        // Writes back only on changes; every preset must cast to ChannelRouting2, the type
        // GetPresetType reports.
        if (_sub.HasUnsavedChanges())
        {
            _parent.SetAudioPorts(_sub.EnumeratePresets().Cast<ChannelRouting2>().ToList());
        }

        base.Apply();
    }

    /// <summary>
    /// A BoundedList parent locks names and a MetronomePlugin parent locks values.
    /// </summary>
    public bool IsNameEditable() => _parent is not BoundedList;

    public bool IsValueEditable() => _parent is not MetronomePlugin;

    public bool IsModulationEnabled() => false;

    public bool IsDefaultAllowed(bool isInput)
    {
        return false;
    }

    public bool HasExtraOption() => true;

    public bool HasSecondaryOption() => false;

    public bool AllowsEditing() => false;

    public bool ShowsHints() => true;

    public bool AllowsCopy() => false;

    public IEnumerable<INodeTree> GetPresets()
    {
        return Json.Clone(_parent.GetAudioPorts());
    }

    public INodeTree GetPresetTemplate(bool isInput)
    {
        // A new preset is an empty routing marked with the requested direction.
        return new ChannelRouting2()
        {
            IsInput = isInput
        };
    }

    public IEnumerable<StringPair> GetChannels(bool isInput)
    {
        // No channel choices are offered for either direction.
        yield break;
    }

    public bool TracksChannelChanges() => true;
    public bool HasChannelSupport() => false;

    public string GetClipboardFormat() => StringDecoder.GetString(1409994775);

    public Type GetPresetType() => typeof(ChannelRouting2);

    public Type GetModulationType() => typeof(NamedItem3);
}
