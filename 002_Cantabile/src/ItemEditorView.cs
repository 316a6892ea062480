/*
 * A toolbar-like row control that edits one set of output ports. The constructor builds the child
 * views and keeps references to the interactive ones in fields. Bind attaches an OutputPorts
 * instance, and UpdateFromPorts copies that instance's state into the controls on binding and on
 * each Changed notification. Gain edits and notes edits write back to the ports. OnRetireView
 * undoes the bindings. Most handlers read _outputPorts without a null check, so they rely on Bind
 * having run first.
 */
using System;
using System.Linq;
using Topten.GuiKit;

public sealed class ItemEditorView : ThemedControl, IBooleanState, IProvideCommandTarget, INameSource
{
    private OutputPorts _outputPorts;
    private ViewSelectButton _viewSelectButton;
    private DropDownButton _menuButton;
    private DropDownButton _optionsButton;
    private GainSlider _gainSlider;
    private MeterView _meter;
    private TriStateIndicatorView _indicator;
    private DropDownButton _notesButton;
    private TrackMenuProvider _menuProvider;

    /// <summary>
    /// The assignments inside the initializer store each created control in its field, so later
    /// methods can reach them without searching the view tree.
    /// </summary>
    public ItemEditorView() : base(StringDecoder.GetString(1410057566))
    {
        // Created with no host; Bind and OnRetireView later attach and detach the ports.
        _menuProvider = new TrackMenuProvider(null);
        InitSubViews = new View[]
        {
            new LinearLayout(Orientation.Horizontal)
            {
                Gravity = Gravity.Left | Gravity.CenterVertical,
                InitSubViews = new View[]
                {
                    new PassThroughView(),
                    _viewSelectButton = new ViewSelectButton() { Visible = false },
                },
            },
            _menuButton = new DropDownButton(string.Empty)
            {
                InternalId = 6,
                ContextMenu = BuildMenu,
            },
            _optionsButton = new DropDownButton(string.Empty)
            {
                InternalId = 7,
            },
            new LinearLayout(Orientation.Horizontal)
            {
                Gravity = Gravity.Left | Gravity.CenterVertical,
                Spacing = 3,
                MarginLeft = 27,
                InitSubViews = new View[]
                {
                    _gainSlider = new GainSlider()
                    {
                        Title = Localizer.Translate(StringDecoder.GetString(1409955631), null),
                        InternalId = 9,
                        ValueChanged = OnGainChanged,
                        TooltipInfo = new ValueTooltipInfo(
                            Localizer.Translate(StringDecoder.GetString(1409955631), null),
                            Localizer.Translate(StringDecoder.GetString(1409955645), null)),
                        PointerLock = MainWindow2.Instance.TryReleasePointerLock,
                    },
                },
            },
            new LinearLayout(Orientation.Horizontal)
            {
                Gravity = Gravity.Left | Gravity.CenterVertical,
                InitSubViews = new View[]
                {
                    _meter = new MeterView()
                    {
                        MarginRight = 2,
                        MarginLeft = 2,
                        Width = 100,
                        Weight = 1,
                        MaxHeight = 20,
                        TooltipInfo = new ValueTooltipInfo(
                            Localizer.Translate(StringDecoder.GetString(1409963161), null),
                            Localizer.Translate(StringDecoder.GetString(1409955727), null)),
                    },
                    _indicator = new TriStateIndicatorView()
                    {
                        Width = AutoSize.WrapContent,
                        Height = AutoSize.WrapContent,
                        TooltipInfo = new ValueTooltipInfo(
                            Localizer.Translate(StringDecoder.GetString(1409963254), null),
                            Localizer.Translate(StringDecoder.GetString(1409955764), null)),
                    },
                },
            },
            _notesButton = new DropDownButton(string.Empty)
            {
                InternalId = 13,
                Click = OnNotesClicked,
                TooltipInfo = new ValueTooltipInfo(
                    Localizer.Translate(StringDecoder.GetString(1410057224), null),
                    Localizer.Translate(StringDecoder.GetString(1410057241), null)),
                PointerLock = MainWindow2.Instance.TryReleasePointerLock,
            },
        };
        // Runs after the initializer because _gainSlider is only assigned once the view array has
        // been built.
        _gainSlider.SetKind(ActivationMode2.Volume);
    }

    /// <summary>
    /// When the border is off, this hides the select button and the pass-through spacer. First
    /// would throw if no PassThroughView existed, but the constructor adds one.
    /// </summary>
    protected override void OnShowBorderChanged()
    {
        _viewSelectButton.Gone = !showBorder;
        AllSubViews(false).OfType<PassThroughView>().First().Gone = !showBorder;
        base.OnShowBorderChanged();
    }

    public override string OnGetClassName()
    {
        return StringDecoder.GetString(1409955836);
    }

    /// <summary>
    /// Each call reads the gain, active state, colour and notes fresh from the ports. When the
    /// notes are null or empty, the notes button falls back to a fixed label instead of showing
    /// blank text.
    /// </summary>
    private void UpdateFromPorts()
    {
        SetBackgroundColor(_outputPorts.Color);
        _viewSelectButton.StateChecked = _outputPorts.IsActive();
        _menuButton.Text = Localizer.Translate(StringDecoder.GetString(1409955350), null);
        _gainSlider.Value = _outputPorts.GetGain();
        _notesButton.Text = string.IsNullOrEmpty(_outputPorts.GetUserNotes()) ? StringDecoder.GetString(1410057326) : _outputPorts.GetUserNotes();
    }

    /// <summary>
    /// The null guard makes retiring a view that was never bound skip the detaching. It removes the
    /// same action Bind added, so the ports stop calling back into a retired view.
    /// </summary>
    protected override void OnRetireView()
    {
        if (_outputPorts != null)
        {
            _outputPorts.Changed.RemoveAction(UpdateFromPorts);
            _meter.SetSource(null);
            _indicator.StateProvider = null;
            _outputPorts = null;
            _menuProvider.SetHost(null);
        }
        base.OnRetireView();
    }

    /// <summary>
    /// The host and the Changed subscription are set before the first UpdateFromPorts call, so the
    /// controls show the current state right away.
    /// </summary>
    public void Bind(OutputPorts ports)
    {
        _outputPorts = ports;
        _menuProvider.SetHost(ports);
        _outputPorts.Changed.AddAction(UpdateFromPorts, 0);
        _meter.SetSource(ports.GetRoutingGraph());
        _indicator.StateProvider = ports.GetMaxOutputLevel;
        UpdateFromPorts();
        _gainSlider.Tag = new KeyedValues(null, new string[] { StringDecoder.GetString(1410068107) });
    }

    /// <summary>
    /// Always reports not ready.
    /// </summary>
    bool IBooleanState.IsReady()
    {
        return false;
    }

    /// <summary>
    /// Returns the bound ports, or null once the view has been retired.
    /// </summary>
    object IBooleanState.GetState()
    {
        return _outputPorts;
    }

    /// <summary>
    /// Returns the same provider whatever name is asked for.
    /// </summary>
    ICommandTarget IProvideCommandTarget.GetCommandTarget(string name)
    {
        return _menuProvider;
    }

    /// <summary>
    /// Picks between two labels depending on whether the ports are audio. It dereferences
    /// _outputPorts, so it needs a bound view.
    /// </summary>
    string INameSource.GetLabel()
    {
        if (_outputPorts.GetKind().IsAudio())
        {
            return StringDecoder.GetString(1410069293);
        }
        return StringDecoder.GetString(1410072476);
    }

    private Menu BuildMenu()
    {
        return _menuProvider.CreateMenu(false, null);
    }

    private void OnGainChanged()
    {
        // The slider value is narrowed to float before being stored.
        _outputPorts.SetGain((float)_gainSlider.Value);
    }

    private void OnNotesClicked()
    {
        var dialog = new TextInputDialog(_outputPorts.GetUserNotes());
        // The notes change only when the dialog is confirmed. Cancelling leaves the existing notes
        // as they are.
        if (dialog.DoModal())
        {
            _outputPorts.SetUserNotes(dialog.GetText());
        }
    }
}
