/*
 * Options page that lets the user edit the application's audio input and output ports through a
 * PresetPanel. The panel calls back into this page through the IPresetHost members to get presets,
 * templates, channel names and editing flags. The presets are Json.Clone copies of the host's two
 * port lists. ApplyChanges later writes the panel's items back into those lists and persists them.
 * The device key, the channel list and the empty-list hint all come from the single
 * AudioSettingsPage in the same dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile;
using Topten.GuiKit;
using Topten.JsonKit;

sealed class ListOptionsPage : OptionsPage, PresetPanel.IPresetHost
{
    PresetPanel _presetPanel;

    public ListOptionsPage() : base(Localizer.Translate(StringDecoder.GetString(1410023022), null))
    {
        _presetPanel = new PresetPanel();
    }

    public bool IsNameEditable() => true;
    public bool IsValueEditable() => true;
    public bool IsModulationEnabled() => true;
    /// <summary>
    /// Defaults are allowed only when the flag is false.
    /// </summary>
    public bool IsDefaultAllowed(bool all) => !all;
    public bool HasExtraOption() => true;
    public bool HasSecondaryOption() => true;
    public bool AllowsEditing() => false;
    public bool ShowsHints() => true;
    public bool AllowsCopy() => true;

    public IEnumerable<INodeTree> GetPresets()
    {
        // Ports are cloned, so panel edits reach the host's lists only when ApplyChanges replaces
        // them.
        var tracks = AppHost.GetInstance().GetAudioInputPorts().Select<PlaybackTrackBuilder, AudioPort>(x => Json.Clone(x));
        var outputs = AppHost.GetInstance().GetAudioOutputPorts().Select<AudioOutputPort, AudioPort>(x => Json.Clone(x));
        // Track presets come first, followed by the output presets.
        return tracks.Concat(outputs);
    }

    public INodeTree GetPresetTemplate(bool track)
    {
        // True gives a PlaybackTrackBuilder template and false gives an AudioOutputPort template.
        if (track)
            return new PlaybackTrackBuilder();
        return new AudioOutputPort();
    }

    public IEnumerable<StringPair> GetChannels(bool includeHidden)
    {
        var device = GetAudioSettingsPage().GetDriver();
        // With no driver, the sequence is empty.
        if (device == null)
            yield break;

        // The flag chooses input channels when true and output channels when false.
        var channels = includeHidden ? device.GetInputChannels() : device.GetOutputChannels();
        for (int i = 0; i < channels.Length; i++)
        {
            // Each pair holds the channel index formatted through the decoded pattern and the
            // channel's name.
            yield return new StringPair(string.Format(StringDecoder.GetString(1410066233), i), channels[i].GetName());
        }
    }

    public bool TracksChannelChanges() => false;
    public bool HasChannelSupport() => true;
    public string GetClipboardFormat() => StringDecoder.GetString(1409948718);
    public Type GetPresetType() => typeof(AudioPort);
    public Type GetModulationType() => typeof(AssignmentGroup);

    public override void OnDidLoad()
    {
        base.OnDidLoad();
        // The dialog must be an OptionsWindow. The target becomes null if it is not an INodeTree,
        // and the key is null when no device is selected.
        _presetPanel.BindContext(GetDeviceKey(), ((OptionsWindow)OptionsDialog).target as INodeTree);
        _presetPanel.GetEmptyHint().Gone = false;
        UpdateHint();
    }

    public override void OnWillUnload()
    {
        // Releases the settings page's driver, which GetChannels reads, before the base unload
        // runs.
        GetAudioSettingsPage().ReleaseDriver();
        base.OnWillUnload();
    }

    public void RefreshItems()
    {
        _presetPanel.UpdateContext(GetDeviceKey());
        UpdateHint();
    }

    AudioSettingsPage GetAudioSettingsPage()
    {
        // Single throws if the dialog has no AudioSettingsPage or more than one.
        return OptionsDialog.Pages.OfType<AudioSettingsPage>().Single();
    }

    public void LoadPage()
    {
        // The page is loaded first so the panel is bound before its presets are reloaded.
        OptionsDialog.EnsurePageLoaded(this);
        _presetPanel.ReloadPresets();
    }

    void UpdateHint()
    {
        if (_presetPanel.GetEmptyHint() == null)
            return;

        var device = GetAudioSettingsPage().GetSelectedDevice();
        if (device != null)
        {
            // The suffix is a translated note only when a failed device is reported, and empty
            // otherwise. It is formatted together with the device's display name.
            string failed = GetAudioSettingsPage().GetFailedDevice() != null ? Localizer.Translate(StringDecoder.GetString(1409948747), null) : string.Empty;
            _presetPanel.GetEmptyHint().Text = string.Format(Localizer.Translate(StringDecoder.GetString(1409948771), null), device.GetDisplayName(), failed);
            return;
        }
        // A different message is shown when no device is selected.
        _presetPanel.GetEmptyHint().Text = Localizer.Translate(StringDecoder.GetString(1409948806), null);
    }

    string GetDeviceKey()
    {
        var device = GetAudioSettingsPage().GetSelectedDevice();
        if (device != null)
            return device.Key();
        return null;
    }

    public override void OnDidAppear()
    {
        _presetPanel.ApplyPendingFocus();
        base.OnDidAppear();
    }

    public override View CreateLayout()
    {
        LinearLayout rootLayout = new LinearLayout(Orientation.Vertical);
        rootLayout.Padding = new EdgeInsets(20, -5, 10, 10);
        rootLayout.Spacing = 5;

        rootLayout.InitSubViews = new View[]
        {
            new OffsetLabel(Localizer.Translate(StringDecoder.GetString(1410023022), null)),
            _presetPanel.BuildView(this),
            new AutoSizedTextView(Localizer.Translate(StringDecoder.GetString(1409948839), null))
            {
                // The trailing text is shown only in wizard mode.
                Gone = !OptionsDialog.WizardMode,
            },
        };

        return rootLayout;
    }

    /// <summary>
    /// Replaces both live lists wholesale with the panel's items, split by type, then calls the
    /// host's SavePersistedState.
    /// </summary>
    public override void ApplyChanges()
    {
        // Items of any type other than the two port types are dropped by the OfType filters.
        var items = _presetPanel.EnumeratePresets();
        AppHost.GetInstance().GetAudioInputPorts().Clear();
        AppHost.GetInstance().GetAudioInputPorts().AddRange(items.OfType<PlaybackTrackBuilder>());
        AppHost.GetInstance().GetAudioOutputPorts().Clear();
        AppHost.GetInstance().GetAudioOutputPorts().AddRange(items.OfType<AudioOutputPort>());
        // State is saved only after both lists have been replaced.
        AppHost.GetInstance().SavePersistedState();
    }
}
