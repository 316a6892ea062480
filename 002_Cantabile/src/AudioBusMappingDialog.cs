/*
 * Lets the user edit how a plugin's audio busses map to named channel groups, or have that mapping
 * generated from the bus configuration when auto-map is checked. The dialog works on its own
 * copies of the host's ports and bus list, and a shared PresetPanel edits them through the
 * IPresetHost callbacks below. The bus list can be replaced later by a message, which re-runs
 * auto-map if it is checked. Apply writes the edited groups back to the host and records the
 * auto-map flag as an undoable action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Topten.GuiKit;
using Topten.JsonKit;

public sealed class AudioBusMappingDialog : PagedDialog.DialogPage, PresetPanel.IPresetHost
{
    PluginHost host;
    PresetPanel presetPanel;
    CheckBox autoMapCheckBox;
    /// <summary>
    /// Channel groups taken from the host through Json.Clone; an empty list when the host has no
    /// ports. GetPresets hands this list to the preset panel.
    /// </summary>
    List<ChannelGroup> channelGroups;
    /// <summary>
    /// Stays null when the plugin reports no channels, which hides the auto-map checkbox and makes
    /// GetChannels list plugin busses instead of per-channel entries.
    /// </summary>
    List<PluginHost.AudioBusEntry> busConfiguration;

    public AudioBusMappingDialog(PluginHost pluginHost, ChannelGroup selected) : base(null, null)
    {
        host = pluginHost;
        presetPanel = new PresetPanel();
        channelGroups = host.GetAudioPorts() == null ? new List<ChannelGroup>() : Json.Clone(host.GetAudioPorts());
        if (host.GetPluginInstance().GetChannelCount() > 0 )
        {
            busConfiguration = Json.Clone(host.AudioBusConfiguration);
        }

        SetName(Localizer.Translate(StringDecoder.GetString(1410023022), null));
        SetView(new LinearLayout(Orientation.Vertical)
        {
            MinWidth = 540,
            MinHeight = 300,
            InitSubViews = new View[] 
            {
                autoMapCheckBox = new CheckBox(Localizer.Translate(StringDecoder.GetString(1409997362), null))
                {
                    Click = () =>
                    {
                        // The panel can only be edited by hand when auto-map is not driving the
                        // list: either no bus configuration exists (so the checkbox is hidden) or
                        // the box is unchecked.
                        presetPanel.SetEnabled(busConfiguration == null || !autoMapCheckBox.Checked);
                        if ( autoMapCheckBox.Checked )
                        {
                            AutoMapBusses();
                        }
                    },
                    Gone = busConfiguration == null,
                    Checked = host.AutoMapAudioBusses,
                    MarginBottom = 10,
                },                  
                presetPanel.BuildView(this),
            }
        });

        presetPanel.BindContext(null, selected); 
        // Same enable rule as the checkbox click, applied to the initial checked state taken from
        // the host.
        presetPanel.SetEnabled(busConfiguration == null || !autoMapCheckBox.Checked);
        SetDefault(selected != null);
        presetPanel.AddMenuEntry(Localizer.Translate(StringDecoder.GetString(1409997411), null), () =>
        {
            // Collects the routes belonging to this host, then drops every preset that no route
            // matches on both direction and name.
            var keys = RouteCollector.CollectRoutes(host.GetDocument(), xd => xd == host);
            var toRemove = presetPanel.EnumeratePresets().ToList().Where(q => keys.FirstOrDefault(d => d.IsInput() == q.IsInput() && d.GetName() == q.GetName()) == null).ToArray();
            foreach (var d in toRemove)
            {
                presetPanel.RemovePresetByKey(d.IsInput(), d.GetName());
            }
        });
        presetPanel.AddMenuEntry(Localizer.Translate(StringDecoder.GetString(1409997434), null), () =>
        {
            List<ChannelGroup> l;
            // Rebuilds the list from the bus configuration when there is one, otherwise from the
            // host's own configuration.
            if (busConfiguration != null)
            {
                l = ChannelLayoutBuilder.CreatePortsFromBusList(busConfiguration, false);
            }
            else
            {
                l = ChannelLayoutBuilder.CreatePortsFromConfig(host, false);
            }
            presetPanel.PopulateList(l, null);
        });
    }

    /// <summary>
    /// Ports are written straight to the host, while the auto-map flag goes through the document's
    /// undo stack.
    /// </summary>
    public override void Apply()
    {
        host.SetAudioPorts(presetPanel.EnumeratePresets().Cast<ChannelGroup>().ToList());
        host.GetDocument().GetUndoStack().Execute(new AutoMapUndoAction(host, autoMapCheckBox.Checked));
    }

    public bool IsNameEditable() => true;

    public bool IsValueEditable() => true;

    public bool IsDefaultAllowed(bool value) => false;

    public bool HasExtraOption() => false;

    public bool HasSecondaryOption() => false;

    public bool AllowsEditing() => true;

    public bool IsModulationEnabled() => true;

    public bool ShowsHints() => false;

    public bool AllowsCopy() => false;

    public IEnumerable<INodeTree> GetPresets() => channelGroups;

    public INodeTree GetPresetTemplate(bool isInput) => new ChannelGroup(isInput);

    /// <summary>
    /// Lists the channel keys and display names offered by the preset panel, in order. With a bus
    /// configuration there is one entry per set bit of each active bus arrangement; without one
    /// there is one entry per plugin bus. For outputs, outputs are listed first and then inputs,
    /// each with its own index.
    /// </summary>
    public IEnumerable<StringPair> GetChannels(bool forInputs)
    {
        if (busConfiguration != null)
        {
            if (forInputs)
            {
                // The inx counter is declared once for the whole bus loop, so numbering runs on
                // across busses. For example, an active input bus with arrangement 3 (bits 0 and
                // 1) yields indexes 0 and 1, and a later active input bus with one bit set yields
                // index 2.
                for (int i = 0, inx = 0; i < busConfiguration.Count; i++)
                {
                    var bc = busConfiguration[i];
                    if ( bc.isInput && bc.isActive )
                    {
                        for (int j = 0; j < 64; j++)
                        {
                            // Each of the 64 possible arrangement bits is tested on its own, so a
                            // bus yields one entry per speaker bit, named from that single bit.
                            ulong bit = 1ul << j;
                            if (((ulong)bc.arrangement & bit) != 0)
                            {
                                yield return new StringPair(string.Format(StringDecoder.GetString(1410066233), inx++), string.Format(StringDecoder.GetString(1410071865), bc.busName, BitmaskDescriber.GetSingleBitName((ChannelArrangement)bit)));
                            }
                        }
                    }
                }
            }
            else
            {
                for (int i = 0, inx = 0; i < busConfiguration.Count; i++)
                {
                    var bc = busConfiguration[i];
                    if (!bc.isInput && bc.isActive)
                    {
                        for (int j = 0; j < 64; j++)
                        {
                            ulong bit = 1ul << j;
                            if (((ulong)bc.arrangement & bit) != 0)
                            {
                                yield return new StringPair(string.Format(StringDecoder.GetString(1409997728), inx++), string.Format(StringDecoder.GetString(1410071865), bc.busName, BitmaskDescriber.GetSingleBitName((ChannelArrangement)bit)));
                            }
                        }
                    }
                }

                // Inputs are listed again on the output side with a fresh counter, so output and
                // input indexes both start at zero.
                for (int i = 0, inx = 0; i < busConfiguration.Count; i++)
                {
                    var bc = busConfiguration[i];
                    if (bc.isInput && bc.isActive)
                    {
                        for (int j = 0; j < 64; j++)
                        {
                            ulong bit = 1ul << j;
                            if (((ulong)bc.arrangement & bit) != 0)
                            {
                                yield return new StringPair(string.Format(StringDecoder.GetString(1409997752), inx++), string.Format(StringDecoder.GetString(1409997777), bc.busName, BitmaskDescriber.GetSingleBitName((ChannelArrangement)bit)));
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // Without a bus configuration the index is the plugin's bus number, one entry per bus.
            if (forInputs)
            {
                for (int i = 0; i < host.GetPluginInstance().GetBusCount(true); i++)
                {
                    yield return new StringPair(string.Format(StringDecoder.GetString(1410066233), i), host.GetPluginInstance().GetAudioPortInfo(true, i).Name);
                }
            }
            else
            {
                for (int i = 0; i < host.GetPluginInstance().GetBusCount(false); i++)
                {
                    yield return new StringPair(string.Format(StringDecoder.GetString(1409997728), i), string.Format(Localizer.Translate(StringDecoder.GetString(1409997802), null), host.GetPluginInstance().GetAudioPortInfo(false, i).Name));
                }
                for (int i = 0; i < host.GetPluginInstance().GetBusCount(true); i++)
                {
                    yield return new StringPair(string.Format(StringDecoder.GetString(1409997752), i), string.Format(Localizer.Translate(StringDecoder.GetString(1409997312), null), host.GetPluginInstance().GetAudioPortInfo(true, i).Name));
                }
            }
        }

        // Input channel lists also offer every node of each input preset group, except groups
        // whose name contains a backslash.
        if (forInputs)
        {
            foreach (var j in presetPanel.EnumeratePresets().Where(q => q.IsInput()))
            {
                if (j.GetName().Contains('\\'))
                    continue;
                foreach (var k in j.GetNodes())
                    yield return new StringPair(string.Format(StringDecoder.GetString(1409997344), j.GetName(), k.Name), string.Format(Localizer.Translate(StringDecoder.GetString(1410071865), null), j.GetName(), k.Name));
            }
        }
    }

    public bool TracksChannelChanges() => true;

    public bool HasChannelSupport() => false;

    public string GetClipboardFormat() => StringDecoder.GetString(1409997458);

    public Type GetPresetType() => typeof(ChannelGroup);

    public Type GetModulationType() => typeof(AssignmentSet);

    /// <summary>
    /// A matching message replaces the bus configuration with the supplied list. Auto-map is
    /// re-applied if checked, and every message is still passed on to the base page.
    /// </summary>
    public override void ReceiveMessage(string message, object value)
    {
        if (message == StringDecoder.GetString(1409997638))
        {
            busConfiguration = (List<PluginHost.AudioBusEntry>)value;
            if (autoMapCheckBox.Checked)
            {
                AutoMapBusses();
            }
        }

        base.ReceiveMessage(message, value);
    }

    /// <summary>
    /// Does nothing without a bus configuration; otherwise it resets the panel context and replaces
    /// the whole preset list with ports built from the bus list.
    /// </summary>
    void AutoMapBusses()
    {
        if (busConfiguration == null)
            return;
        presetPanel.UpdateContext(null);
        var t = ChannelLayoutBuilder.CreatePortsFromBusList(busConfiguration, false).Cast<INodeTree>().ToList();
        presetPanel.PopulateList(t, null);
    }

    /// <summary>
    /// Stores the flag value not currently held by the host. Undo and Redo both swap it with the
    /// host's flag. Example: host false, action built with true; Redo sets the host to true and
    /// keeps false; Undo sets the host back to false and keeps true.
    /// </summary>
    sealed class AutoMapUndoAction : UndoableAction<RackDocument>
    {
        bool autoMap;
        PluginHost host;

        public AutoMapUndoAction(PluginHost pluginHost, bool value)
        {
            this.host = pluginHost;
            this.autoMap = value;
        }

        public override void Redo(RackDocument v)
        {
            Swap();
        }

        public override void Undo(RackDocument v)
        {
            Swap();
        }

        void Swap()
        {
            var b = host.AutoMapAudioBusses;
            host.AutoMapAudioBusses = autoMap;
            autoMap = b;
        }
    }
}
