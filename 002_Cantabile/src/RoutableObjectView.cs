/*
 * Adapts one routable object (a plugin, media player, rack host, or the rack's input or output
 * port provider) to the ItemSource interface, supplying its name, kind, position, colour, port
 * rows and hint buttons. Positions are translated between the object's own wiring coordinates and
 * the view; under the shared wiring layout they are offset by the main input and the input port
 * area width. Rows matching _reAudioPort keep their position on the node. Under the shared layout,
 * other rows keep it in the main window, offset by a cached width of the widest node-stored row.
 * GetHintCount, GetHint, GetTooltip and OnActivated all use the same hint indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Cantabile;
using Cantabile.Core;
using Cantabile.Racks;
using Topten.GuiKit;

public sealed class RoutableObjectView : ItemSource
{
    /// <summary>
    /// Wiring controller, used here only to shift all wiring positions when the input provider is
    /// moved without the shared layout.
    /// </summary>
    RackWiringController _node;
    /// <summary>
    /// Row names for the input side: this array gets the provider's MIDI names and _hiddenInputs
    /// gets its audio names. The output arrays follow the same split, and UpdateHiddenPorts refills
    /// all four together.
    /// </summary>
    string[] _inputs;
    string[] _hiddenInputs;
    string[] _outputs;
    string[] _hiddenOutputs;
    RoutableObject _portProvider;
    /// <summary>
    /// Cached maximum node-stored position of the rows whose names match _reAudioPort. A value of
    /// -1 marks it stale, and GetRowWidth recomputes it on its next call.
    /// </summary>
    double _hiddenPortWidth = -1;

    // Constructor
    public RoutableObjectView(RackWiringController node, RoutableObject provider)
    {
        _node = node;
        _portProvider = provider;
        // Fills the row arrays at once, because the count and category methods index into them.
        UpdateHiddenPorts();
    }

    public RoutableObject GetPortProvider()
    {
        return _portProvider;
    }

    public void UpdateHiddenPorts()
    {
        // Invalidated first because the row names the cached width was computed from are about to
        // change.
        _hiddenPortWidth = -1;
        _inputs = _portProvider.GetMidiFolderNames(true).ToArray();
        _hiddenInputs = _portProvider.GetAudioFolderNames(true).ToArray();
        _outputs = _portProvider.GetMidiPortNames(true).ToArray();
        _hiddenOutputs = _portProvider.GetAudioPortNames(true).ToArray();

        // Runs after the arrays are refilled, so the spacing pass sees the new rows.
        UpdateHiddenPortPositions();
    }

    /// <summary>
    /// Rows whose full port name matches this case-insensitive pattern are the ones HiddenPortPath
    /// reports. Their positions live on the node, while other rows under the shared layout live in
    /// the main window.
    /// </summary>
    private static Regex _reAudioPort = new Regex(StringDecoder.GetString(1409888281), RegexOptions.IgnoreCase);

    public void UpdateHiddenPortPositions()
    {
        if (_portProvider is WiredNodeBase)
        {
            // Only node providers are spaced. OrderBy sorts once when enumeration starts, so the
            // order reflects the positions before any row is moved.
            var items = Enumerable.Range(0, GetRowCount()).OrderBy(x => this.GetValue(x));
            // Pushes rows apart so the first sits at 40 or more and each next one at least 25
            // beyond the previous. For positions 10, 50 and 60, this writes 40, 65 and 90.
            double x = 40;
            foreach (var i in items)
            {
                var w = GetValue(i);
                if (w < x)
                {
                    SetValue(i, x);
                    w = x;
                }
                x = w + 25;
            }
        }
    }

    public override string GetDisplayName()
    {
        // The input and output port providers get fixed translated names; every other object uses
        // its own display name.
        switch (_portProvider.GetObjectKind())
        {
            case RoutableObjectKind.InputPortProvider:
                return Localizer.Translate(StringDecoder.GetString(1409999622), null);

            case RoutableObjectKind.OutputPortProvider:
                return Localizer.Translate(StringDecoder.GetString(1409955350), null);

            default:
                return _portProvider.GetDisplayName();
        }
    }

    public override ItemKind2 GetKind()
    {
        switch (_portProvider.GetObjectKind())
        {
            case RoutableObjectKind.InputPortProvider:
                return ItemKind2.LeftEnv;

            case RoutableObjectKind.OutputPortProvider:
                return ItemKind2.RightEnv;

            default:
                return ItemKind2.Block;
        }
    }

    public override int GetCount()
    {
        // Both name arrays count as rows, MIDI first, so an index at or past _inputs.Length refers
        // into _hiddenInputs.
        return _inputs.Length + _hiddenInputs.Length;
    }

    public override int GetSecondaryCount()
    {
        return _outputs.Length + _hiddenOutputs.Length;
    }

    public static ValueRange FromWiringPosition(RackDocument nav, Vector pos)
    {
        if (nav.GetUseSharedWiringLayout())
        {
            // Inverse of the default branch of GetPosition. With an input area width of 100 and a
            // main input at X 20, view X 300 is stored as 220, and GetPosition turns 220 back into
            // 300. Y passes through unchanged.
            return new ValueRange(pos.X - MainWindow2.Instance.GetInputPortAreaWidth() + nav.GetMainInput().WiringPositionX, pos.Y);
        }
        return new ValueRange(pos.X, pos.Y);
    }

    public override Vector GetPosition()
    {
        var nav = _portProvider.GetDocument();
        // Without a document there is no layout to place the object in, so it sits at the origin.
        if (nav == null)
            return Vector.Zero;

        if (nav.GetUseSharedWiringLayout())
        {
            switch (_portProvider.GetObjectKind())
            {
                case RoutableObjectKind.InputPortProvider:
                    // The port providers are drawn at the edge of their port areas, so their X is
                    // that area's width and their Y is 0.
                    return new Vector(MainWindow2.Instance.GetInputPortAreaWidth(), 0);

                case RoutableObjectKind.OutputPortProvider:
                    return new Vector(MainWindow2.Instance.GetOutputPortAreaWidth(), 0);

                default:
                    // Other objects are shifted so that the main input lines up with the right
                    // edge of the input port area.
                    return new Vector(_portProvider.WiringPositionX - nav.GetMainInput().WiringPositionX + MainWindow2.Instance.GetInputPortAreaWidth(), _portProvider.WiringPositionY);
            }
        }
        else
        {
            return new Vector(_portProvider.WiringPositionX, _portProvider.WiringPositionY);
        }
    }

    public override void SetPosition(Vector value)
    {
        var nav = _portProvider.GetDocument();
        if (nav.GetUseSharedWiringLayout())
        {
            switch (_portProvider.GetObjectKind())
            {
                case RoutableObjectKind.InputPortProvider:
                    // Dragging a port provider resizes its port area instead of storing a position
                    // on the object.
                    MainWindow2.Instance.SetInputPortAreaWidth(value.X);
                    break;

                case RoutableObjectKind.OutputPortProvider:
                    MainWindow2.Instance.SetOutputPortAreaWidth(value.X);
                    break;

                default:
                    _portProvider.SetKeyRange(FromWiringPosition(nav, value));
                    break;
            }
        }
        else
        {
            if (_portProvider.GetObjectKind() == RoutableObjectKind.InputPortProvider)
            {
                // Without shared layout, moving the input provider shifts every wiring position by
                // how far it moved. This uses the old X position, so it has to happen before
                // SetKeyRange.
                _node.ShiftWiringPositions(value.X - _portProvider.WiringPositionX);
            }

            // Without the shared layout, FromWiringPosition returns the position unchanged.
            _portProvider.SetKeyRange(FromWiringPosition(nav, value));
        }
    }

    public override bool IsFixed()
    {
        return _portProvider.HasWiringPosition();
    }

    public override string GetCategory(int i)
    {
        if (i < _inputs.Length)
            return _inputs[i];
        // With two names in _inputs, index 3 returns _hiddenInputs[1].
        return _hiddenInputs[i - _inputs.Length];
    }

    public override string GetLabel(int i)
    {
        // The label only tells the two arrays apart: one string for rows in the first array and
        // another for the rest. GetRowPortName and GetPortProvider rely on this.
        if (i < _inputs.Length)
            return StringDecoder.GetString(1410011599);
        return StringDecoder.GetString(1409916307);
    }

    public override string GetSecondaryCategory(int i)
    {
        if (i < _outputs.Length)
            return _outputs[i];
        return _hiddenOutputs[i - _outputs.Length];
    }

    public override string GetSecondaryLabel(int i)
    {
        if (i < _outputs.Length)
            return StringDecoder.GetString(1410011599);
        return StringDecoder.GetString(1409916307);
    }

    /// <summary>
    /// The object's port behind an input (isInput) or output row: the MIDI rows come first, then
    /// the audio rows.
    /// </summary>
    public IAudioDevice GetPort(bool isInput, int i)
    {
        if (isInput)
            return _portProvider.FindPort(true, i < _inputs.Length, GetCategory(i));
        return _portProvider.FindPort(false, i < _outputs.Length, GetSecondaryCategory(i));
    }

    private int GetRowCount()
    {
        // For the input provider the rows are its output side; for every other object they are its
        // input side. GetValue, SetValue, GetLinkedIndices and the spacing pass all index by this
        // count.
        return _portProvider.GetObjectKind() == RoutableObjectKind.InputPortProvider ? GetSecondaryCount() : GetCount();
    }

    private string GetRowPortName(int i)
    {
        // Label, separator and category form the key under which a row's wiring position is stored
        // and against which _reAudioPort is matched.
        return _portProvider.GetObjectKind() == RoutableObjectKind.InputPortProvider ? GetSecondaryLabel(i) + StringDecoder.GetString(1410061836) + GetSecondaryCategory(i) : GetLabel(i) + StringDecoder.GetString(1410061836) + GetCategory(i);
    }

    private double GetRowWidth()
    {
        // Only rack documents of this type get an offset; elsewhere it is 0. The maximum is taken
        // over the rows matching _reAudioPort and stays cached until SetValue or UpdateHiddenPorts
        // clears it.
        if (_portProvider.GetDocument() is AudioMidiRack)
        {
            if (_hiddenPortWidth < 0)
            {
                _hiddenPortWidth = 0;
                for (int i=0; i<GetRowCount(); i++)
                {
                    string portName = GetRowPortName(i);
                    if (HiddenPortPath(portName))
                    {
                        var w = ((WiredNodeBase)_portProvider).GetWiringPosition(portName);
                        if (w > _hiddenPortWidth)
                        {
                            _hiddenPortWidth = w;
                        }
                    }
                }
            }
            return _hiddenPortWidth;
        }
        else
        {
            return 0;
        }
    }

    private bool HiddenPort()
    {
        // Reports whether the document uses the shared wiring layout, which decides whether rows
        // split into node-stored and window-stored groups.
        return _portProvider.GetDocument().GetUseSharedWiringLayout();
    }

    public override IEnumerable<int> GetLinkedIndices(int column)
    {
        // Under the shared layout, a row is linked only to rows in the same group. With row A
        // matching the pattern, B not and C matching, row 0 yields 0 and 2. Otherwise all rows are
        // linked.
        if (HiddenPort())
        {
            var isHidden = HiddenPortPath(GetRowPortName(column));
            var results = new List<int>();
            for (int i = 0; i < GetRowCount(); i++)
            {
                if (HiddenPortPath(GetRowPortName(i)) == isHidden)
                {
                    results.Add(i);
                }
            }
            return results;
        }
        else
        {
            return Enumerable.Range(0, GetRowCount());
        }
    }

    public override double GetValue(int i)
    {
        string n = GetRowPortName(i);
        // Under the shared layout, rows that don't match the pattern are kept in the main window.
        // Their key is built from one of two prefixes, chosen by whether the provider is
        // RackInputPorts, followed by a separator and the row name.
        if (HiddenPort() && !HiddenPortPath(n))
        {
            string funcName = _portProvider is RackInputPorts ? StringDecoder.GetString(1410047746) : StringDecoder.GetString(1410047787);
            double width = MainWindow2.Instance.GetPortWiringPosition(funcName + StringDecoder.GetString(1410027615) + n);
            // A stored value above 0 is shifted right by the widest node-stored position, so 60
            // with a row width of 120 reads as 180. A value of 0 or less reads as 0.
            if (width > 0)
            {
                return width + GetRowWidth();
            }
            else
            {
                return 0;
            }
        }
        // All other rows read the position stored on the node itself.
        return ((WiredNodeBase)_portProvider).GetWiringPosition(n);
    }

    public static bool HiddenPortPath(string path)
    {
        return _reAudioPort.IsMatch(path);
    }

    public override void SetValue(int i, double width)
    {
        string n = GetRowPortName(i);
        if (HiddenPort() && !HiddenPortPath(n))
        {
            // Reverse of GetValue: 180 with a row width of 120 stores 60. Anything below 40 after
            // the subtraction is raised to 40, so dragging to 130 stores 40, which reads back as
            // 160.
            width = width - GetRowWidth();
            if (width < 40)
            {
                width = 40;
            }

            string funcName = _portProvider is RackInputPorts ? StringDecoder.GetString(1410047746) : StringDecoder.GetString(1410047787);
            MainWindow2.Instance.SetPortWiringPosition(funcName + StringDecoder.GetString(1410027615) + n, width);
        }
        else
        {
            // A node-stored row may be the widest one, so the cached row width is cleared when its
            // position changes.
            _hiddenPortWidth = -1;
            ((WiredNodeBase)_portProvider).SetWiringPosition(n, width);
        }
    }

    public override BasicColor GetColor()
    {
        return _portProvider.Color;
    }

    public override void SetColor(BasicColor value)
    {
        // Colour comes from the object and cannot be changed through this view; callers get
        // NotSupportedException.
        throw new NotSupportedException();
    }

    public override string ToString()
    {
        return GetDisplayName();
    }

    public override bool IsSelectable()
    {
        return _portProvider.IsSuspended();
    }

    public override bool IsHidden()
    {
        var pluginHost = _portProvider as PluginHost;
        // Only a plugin host with audio bypassed counts as hidden; every other object is shown.
        return pluginHost != null && pluginHost.IsAudioBypassed();
    }

    public object GetPortProvider(bool isInput, int i)
    {
        var n = isInput ? GetCategory(i) : GetSecondaryCategory(i);
        // Comparing the label with the first-array string yields the same flag as the index test
        // in GetPort, so both methods reach the same port.
        var isStereo = (isInput ? GetLabel(i) : GetSecondaryLabel(i)) == StringDecoder.GetString(1410011599);
        return _portProvider.FindPort(isInput, isStereo, n);
    }

    public override int GetHintCount()
    {
        // Plugins and media players offer three hint buttons. A rack host offers one run-mode
        // button plus one per custom button of its hosted rack, or just one when nothing is
        // hosted.
        switch (_portProvider.GetObjectKind())
        {
            case RoutableObjectKind.Plugin:
                return 3;

            case RoutableObjectKind.MediaPlayer:
                return 3;

            case RoutableObjectKind.RackHost:
            {
                var rh = _portProvider as RackHost2;
                if (rh.GetHostedRack() == null)
                {
                    return 1;
                }
                return 1 + rh.GetHostedRack().GetCustomButtonCount();
            }

            default:
                return 0;
        }
    }

    public override string GetHint(int i)
    {
        // Each index returns a state-dependent string. For plugins these cover bypass state, load
        // or run state, and whether any node is active; for media players they cover play, pause
        // and stop.
        var pluginHost = _portProvider as PluginHost;
        if (pluginHost != null)
        {
            switch (i)
            {
                case 0:
                    if (!pluginHost.IsAudioBypassed())
                        return StringDecoder.GetString(1409888320);
                    else
                        return StringDecoder.GetString(1409888336);

                case 1:
                    if (pluginHost.HasLoadError())
                        return StringDecoder.GetString(1409888353);
                    switch (pluginHost.GetCurrentRunMode())
                    {
                        case RunMode.Suspended: return StringDecoder.GetString(1409888390);
                        case RunMode.Running: return StringDecoder.GetString(1409888374);
                    }
                    // Run modes other than suspended and running fall through to this string; a
                    // load error was already reported above.
                    return StringDecoder.GetString(1409888415);

                case 2:
                    if (!pluginHost.EnumerateNodes().Any(cc => cc.IsActive()))
                        return StringDecoder.GetString(1409888433);
                    else
                        return StringDecoder.GetString(1409888453);
            }
        }

        var media = _portProvider as MediaPlayerRack;
        if (media != null)
        {
            switch (i)
            {
                case 0:
                    if (media.GetTransportState() != TransportState.Playing)
                        return StringDecoder.GetString(1409888474);
                    else
                        return StringDecoder.GetString(1409888484);

                case 1:
                    if (media.GetTransportState() != TransportState.Paused)
                        return StringDecoder.GetString(1409888503);
                    else
                        return StringDecoder.GetString(1409889024);

                case 2:
                    return StringDecoder.GetString(1410053344);
            }
        }

        var rackHost = _portProvider as RackHost2;
        // For a rack host, only index 0 has a hint string: its load or run state. Its custom
        // buttons are described by GetHintDescription instead. Out-of-range indices and other
        // objects yield null.
        if (rackHost != null && i == 0)
        {
            if (rackHost.HasLoadError())
                return StringDecoder.GetString(1409888353);
            else
            {
                switch (rackHost.GetCurrentRunMode())
                {
                    case RunMode.Running: return StringDecoder.GetString(1409888374);
                    default:
                        return StringDecoder.GetString(1409888390);
                }
            }
        }


        return null;
    }

    public override string GetHintDescription(int i)
    {
        var rh = _portProvider as RackHost2;
        if (rh != null && i>0 && rh.GetHostedRack() != null)
        {
            // Hint i above 0 maps to custom button slot i - 1 because index 0 is the run-mode
            // button; a missing button gives null.
            var button = rh.GetHostedRack().GetCustomButton(rh.GetHostedRack().GetCustomButtonIndex(i-1));
            if (button != null)
                return button.Caption;
        }

        return null;
    }

    public override void OnActivated(int i)
    {
        var pluginHost = _portProvider as PluginHost;
        if (pluginHost != null)
        {
            switch (i)
            {
                case 0:
                    pluginHost.SetAudioBypass(!pluginHost.IsAudioBypassed());
                    break;

                case 1:
                    // If Alt is held, the plugin is unloaded instead of toggling between
                    // running and suspended.
                    if (Keyboard.IsKeyPressed(KeyCode.Alt))
                    {
                        ProcessRunModeChange(pluginHost, RunMode.Unloaded);
                    }
                    else
                    {
                        // Any mode other than running switches to running, so a suspended plugin
                        // is started.
                        ProcessRunModeChange(pluginHost, pluginHost.GetCurrentRunMode() == RunMode.Running ? RunMode.Suspended : RunMode.Running);
                    }
                    break;

                case 2:
                    // If the picker returns null, nothing is shown.
                    var commandSource = GenericPickerDialog<IRootedCommandSource>.PickOne(pluginHost);
                    if (commandSource != null)
                    {
                        MidiFilterDialog.Show(commandSource);
                    }
                    break;
            }
        }

        var media = _portProvider as MediaPlayerRack;
        if (media!=null)
        { 
            switch (i)
            {
                case 0:
                    // A load error is shown instead of playing, and pressing play while already
                    // playing does nothing.
                    if (media.GetLoadError() != null)
                    {
                        MessageBox.Error(media.GetLoadError());
                    }
                    else if (media.GetTransportState() != TransportState.Playing)
                    {
                        media.PlayTransport();
                    }
                    break;

                case 1:
                    // The pause button toggles: playing pauses, paused resumes, and a stopped
                    // player is left as it is.
                    if (media.GetTransportState() == TransportState.Playing)
                    {
                        media.PauseTransport();
                    }
                    else if (media.GetTransportState() == TransportState.Paused)
                    {
                        media.PlayTransport();
                    }
                    break;

                case 2:
                    media.StopTransport();
                    break;
            }
        }

        var rh = _portProvider as RackHost2;
        if (rh != null)
        {
            if (i==0)
            {
                ProcessRunModeChange(rh, rh.GetCurrentRunMode() == RunMode.Running ? RunMode.Suspended : RunMode.Running);
            }
            else
            {
                // Custom buttons are pressed on the hosted rack with the same i - 1 mapping as
                // their descriptions and tooltips; with no hosted rack, nothing happens.
                if (rh.GetHostedRack()!=null)
                {
                    rh.GetHostedRack().PressButton(rh.GetHostedRack().GetCustomButtonIndex(i-1));
                }
            }
        }
    }

    public override TooltipInfo GetTooltip(int i)
    {
        if (_portProvider is PluginHost)
        {
            switch (i)
            {
                case 0:
                    return TrackView.ChannelTooltip;

                case 1:
                    return TrackView.RunModeTooltip;

                case 2:
                    return TrackView.ResetTooltip;
            }
        }

        if (_portProvider is MediaPlayerRack)
        {
            switch (i)
            {
                case 0:
                    return TrackInspectorView.PlayTooltip;

                case 1:
                    return TrackInspectorView.PauseTooltip;

                case 2:
                    return TrackInspectorView.StopTooltip;
            }
        }

        var rh = _portProvider as RackHost2;
        if (rh != null)
        {
            // Index 0 is the run-mode button. Higher indices use a custom button's own tooltip
            // only when both its title and description are non-empty; otherwise the result is
            // null.
            if (i==0)
                return SongPanelView.DefaultTooltip;

            if (rh.GetHostedRack()!=null)
            {
                var button = rh.GetHostedRack().GetCustomButton(rh.GetHostedRack().GetCustomButtonIndex(i-1));
                if (button != null)
                {
                    if (!string.IsNullOrEmpty(button.TooltipTitle) && !string.IsNullOrEmpty(button.TooltipDescription))
                        return new ValueTooltipInfo(button.TooltipTitle, button.TooltipDescription);
                }
            }
        }



        return null;
    }


    /// <summary>
    /// Applies the run mode first, then shows any load error the plugin reports after the change.
    /// The RackHost2 overload below does the same.
    /// </summary>
    static void ProcessRunModeChange(PluginHost plugin, RunMode mode)
    {
        plugin.SetRunMode(mode);
        if (plugin.HasLoadError())
        {
            Topten.GuiKit.MessageBox.Error(plugin.GetLoadError());
        }
    }


    static void ProcessRunModeChange(RackHost2 rackHost, RunMode mode)
    {
        rackHost.SetRunMode(mode);

        if (rackHost.HasLoadError())
        {
            Topten.GuiKit.MessageBox.Error(rackHost.GetLoadError());
        }
    }
}
