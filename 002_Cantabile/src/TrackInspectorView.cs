/*
 * Shows and edits one media player rack in a themed panel with transport buttons, a selection
 * toggle, name and file selectors, a gain slider, four knobs, a meter, a state indicator, a
 * position percentage and a notes button. The constructor builds the child views and wires each
 * control's callback. BindTrack then attaches the rack, subscribes to its signals and pushes the
 * rack's current values into the controls. Control edits flow back through handlers that call
 * setters on the rack, and rack signals drive UpdateState and UpdateTransport to refresh the
 * display. While the transport plays, the animation timer polls UpdatePosition. OnRetireView
 * removes every subscription that BindTrack added and drops the rack.
 */
using System;
using System.Linq;
using Cantabile.Core;
using Topten.GuiKit;
using Topten.GuiKit.DataTransfer;

/// <summary>
/// Every command name resolves to the same command set. The boolean state exposes the bound rack as
/// its state object, and the block source forwards to the rack.
/// </summary>
public sealed class TrackInspectorView : ThemedControl, IProvideCommandTarget, IBooleanState, IBlockSource
{
    /// <summary>
    /// Virtual-key code of the Ctrl key, which OnSelectClick reads to choose between toggling the
    /// selection and exclusive soloing.
    /// </summary>
    const int VK_CONTROL = 17;

    /// <summary>
    /// Last slave-sync flag seen by UpdateState. It starts false, and the transport buttons are
    /// reconfigured only when the rack's flag differs from it.
    /// </summary>
    bool _slaveSync;
    FileDropHandler _dropHandler;
    MediaPlayerCommands _commands;
    ViewSelectButton _viewSelectButton;
    IconButton _playButton;
    IconButton _pauseButton;
    IconButton _stopButton;
    TriStateCheckButton _selectButton;
    DropDownButton _nameButton;
    DropDownButton _fileButton;
    GainSlider _gainSlider;
    KnobControl _mixKnob;
    KnobControl _stepGainKnob;
    KnobControl _maxGainKnob;
    KnobControl _defaultGainKnob;
    MediaPlayerRack _rack;
    MeterView _meterView;
    TriStateIndicatorView _indicator;
    TextView _positionText;
    DropDownButton _notesButton;
    /// <summary>
    /// Last percentage written to the position text, so UpdatePosition can skip redundant text
    /// updates. It is set to -1 when there is no instance, so the next real percentage always
    /// differs and gets written.
    /// </summary>
    int _lastPercent;

    public TrackInspectorView() : base(StringDecoder.GetString(1410057566))
    {
        // Commands start without a rack. BindTrack and OnRetireView later point them at the bound
        // rack or back to null.
        _commands = new MediaPlayerCommands(null);
        // The handler is kept in a field as well as the base property so that BindTrack and
        // OnRetireView can retarget it. Only file lists are accepted as drop data.
        DropHandler = _dropHandler = new FileDropHandler();
        DropFormats = new string[] { DataFormats.FileList };

        // File selector
        var fileButton = new EditCommandTarget(Localizer.Translate(StringDecoder.GetString(1410071402), null))
        {
            InternalId = 7,
            TrackPopup = ShowFilePopup,
            QuickEntry = OnFileTextEntered,
            TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410021881), null), Localizer.Translate(StringDecoder.GetString(1409962659), null)),
            Tag = new KeyedValues(null, new string[] { StringDecoder.GetString(1410066946), StringDecoder.GetString(1409962704), StringDecoder.GetString(1409962721) }),
        };
        fileButton.SetRenameHandler(OnRename);
        // The file button, the knobs, the gain slider, the select button and the notes button
        // share the main window's pointer-lock release callback.
        fileButton.PointerLock = MainWindow2.Instance.TryReleasePointerLock;

        // Mix knob
        var mixKnob = new KnobControl();
        mixKnob.Id = StringDecoder.GetString(1409999339);
        // The mix knob starts at 1 and resets to 1. FormatMixRatio shows its own fixed label for
        // exactly 1.
        mixKnob.SetValue(1);
        mixKnob.SetDefaultValue(1);
        mixKnob.SetLabel(null);
        mixKnob.InternalId = 10;
        mixKnob.ValueCommittedInternal = OnMixChanged;
        mixKnob.SetMeasurementText(Localizer.Translate(StringDecoder.GetString(1409999357), null));
        mixKnob.TextFormFunc = FormatMixRatio;
        mixKnob.TextParseFunc = ParseMixRatio;
        mixKnob.TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409998866), null), Localizer.Translate(StringDecoder.GetString(1409998891), null));
        mixKnob.Tag = new KeyedValues(null, new string[] { StringDecoder.GetString(1409963336) });
        mixKnob.SetTouchGuard(MainWindow2.Instance.TryReleasePointerLock);

        // Step gain knob
        var stepGainKnob = new KnobControl();
        stepGainKnob.SetLabel(Localizer.Translate(StringDecoder.GetString(1409963358), null));
        stepGainKnob.SetDefaultValue(1);
        stepGainKnob.InternalId = 11;
        stepGainKnob.TextFormFunc = FormatPercent;
        stepGainKnob.TextParseFunc = ParsePercent;
        stepGainKnob.SetMeasurementText(Localizer.Translate(StringDecoder.GetString(1409963369), null));
        stepGainKnob.SetFineStep(0.01f);
        // The mouse position maps to the internal gain through ToFaderCurve, and the internal
        // value maps back through FromFaderCurve. The two functions must stay inverses, or the
        // knob jumps when it is grabbed.
        stepGainKnob.MouseMapToInternal = ToFaderCurve;
        stepGainKnob.MapFromInternal = FromFaderCurve;
        stepGainKnob.SetValue(1);
        stepGainKnob.ValueCommittedInternal = OnStepGainChanged;
        stepGainKnob.TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409963382), null), Localizer.Translate(StringDecoder.GetString(1409963394), null));
        stepGainKnob.Tag = new KeyedValues(null, new string[] { StringDecoder.GetString(1409963445) });
        stepGainKnob.SetTouchGuard(MainWindow2.Instance.TryReleasePointerLock);

        // Max gain knob
        var maxGainKnob = new KnobControl();
        maxGainKnob.SetLabel(Localizer.Translate(StringDecoder.GetString(1409963457), null));
        maxGainKnob.InternalId = 12;
        maxGainKnob.TextFormFunc = PanFadeFormatting.FormatBalancePercent;
        maxGainKnob.TextParseFunc = PanFadeFormatting.ParsePercent;
        maxGainKnob.SetMeasurementText(Localizer.Translate(StringDecoder.GetString(1409963470), null));
        maxGainKnob.SetFineStep(0.02f);
        // This knob works in -1..1 internally, with 0 as both the start and reset value. The
        // mouse's 0..1 travel maps through ToCenteredDeadZone, and ToNormalized maps back.
        maxGainKnob.MouseMapToInternal = ToCenteredDeadZone;
        maxGainKnob.MapFromInternal = ToNormalized;
        maxGainKnob.SetDefaultValue(0);
        maxGainKnob.SetValue(0);
        maxGainKnob.ValueCommittedInternal = OnMaxGainChanged;
        maxGainKnob.TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409963485), null), Localizer.Translate(StringDecoder.GetString(1409963499), null));
        maxGainKnob.Tag = new KeyedValues(null, new string[] { StringDecoder.GetString(1409963041) });
        maxGainKnob.SetTouchGuard(MainWindow2.Instance.TryReleasePointerLock);

        // Default gain knob
        var defaultGainKnob = new KnobControl();
        defaultGainKnob.SetLabel(Localizer.Translate(StringDecoder.GetString(1409963055), null));
        defaultGainKnob.InternalId = 13;
        defaultGainKnob.TextFormFunc = PanFadeFormatting.FormatPanPercent;
        defaultGainKnob.TextParseFunc = PanFadeFormatting.ParsePercentValue;
        defaultGainKnob.SetFineStep(0.02f);
        defaultGainKnob.SetMeasurementText(Localizer.Translate(StringDecoder.GetString(1409963067), null));
        defaultGainKnob.MouseMapToInternal = ToCenteredDeadZoneSnap;
        defaultGainKnob.MapFromInternal = ToNormalizedAlt;
        // The knob shows 0 until a rack is bound, while its reset target is 1. UpdateState
        // overwrites the shown value with the rack's default gain.
        defaultGainKnob.SetValue(0);
        defaultGainKnob.SetDefaultValue(1);
        defaultGainKnob.ValueCommittedInternal = OnDefaultGainChanged;
        defaultGainKnob.TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409963082), null), Localizer.Translate(StringDecoder.GetString(1409963095), null));
        defaultGainKnob.Tag = new KeyedValues(null, new string[] { StringDecoder.GetString(1409963148) });
        defaultGainKnob.SetTouchGuard(MainWindow2.Instance.TryReleasePointerLock);

        // Children stack in this order: transport row, name, file, gain and knob row, meter row,
        // notes.
        InitSubViews = new View[]
        {
            // Transport row
            new LinearLayout(Orientation.Horizontal)
            {
                Gravity = Gravity.Left | Gravity.CenterVertical,
                InitSubViews = new View[]
                {
                    new PassThroughView(),
                    _viewSelectButton = new ViewSelectButton(),
                    _playButton = new IconButton(StringDecoder.GetString(1410070805))
                    {
                        InternalId = 2,
                        StateDisabled = !AppEnvironment.IsFormatEnabled(FeatureFlag.MediaPlayer),
                        Click = OnPlay,
                        TooltipInfo = PlayTooltip,
                        Tag = new KeyedValues(null, new string[] { StringDecoder.GetString(1410051741), StringDecoder.GetString(1410051754), StringDecoder.GetString(1410048339) }),
                    },
                    _pauseButton = new IconButton(StringDecoder.GetString(1409962949))
                    {
                        InternalId = 3,
                        StateDisabled = !AppEnvironment.IsFormatEnabled(FeatureFlag.MediaPlayer),
                        Click = OnPause,
                        TooltipInfo = PauseTooltip,
                        Tag = new KeyedValues(null, new string[] { StringDecoder.GetString(1410051833), StringDecoder.GetString(1410051754) }),
                    },
                    _stopButton = new IconButton(StringDecoder.GetString(1409962975))
                    {
                        InternalId = 4,
                        StateDisabled = !AppEnvironment.IsFormatEnabled(FeatureFlag.MediaPlayer),
                        Click = OnStop,
                        TooltipInfo = StopTooltip,
                        Tag = new KeyedValues(null, new string[] { StringDecoder.GetString(1410048326), StringDecoder.GetString(1410048339) }),
                    },
                    _selectButton = new TriStateCheckButton()
                    {
                        Click = OnSelectClick,
                        InternalId = 5,
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409992662), null), Localizer.Translate(StringDecoder.GetString(1409962994), null)),
                        Tag = new KeyedValues(null, new string[] { StringDecoder.GetString(1409962507), StringDecoder.GetString(1409962512) }),
                        PointerLock = MainWindow2.Instance.TryReleasePointerLock,
                    },
                },
            },

            // Name
            _nameButton = new DropDownButton(Localizer.Translate(StringDecoder.GetString(1409962532), null))
            {
                InternalId = 6,
                ActsLikeMoveHandle = true,
                ContextMenu = CreateMenu,
                KeyClick = OnNameKeyClick,
                DoubleClick = OnNameDoubleClick,
                TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409962557), null), Localizer.Translate(StringDecoder.GetString(1409962581), null)),
            },

            // File
            _fileButton = fileButton,

            // Gain and knobs
            new LinearLayout(Orientation.Horizontal)
            {
                Gravity = Gravity.Left | Gravity.CenterVertical,
                Spacing = 5,
                MarginLeft = 27,
                ShouldClip = true,
                InitSubViews = new View[]
                {
                    _gainSlider = new GainSlider()
                    {
                        Title = Localizer.Translate(StringDecoder.GetString(1409962742), null),
                        InternalId = 9,
                        ValueChanged = OnGainChanged,
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409963279), null), Localizer.Translate(StringDecoder.GetString(1409963284), null)),
                        Tag = new KeyedValues(null, new string[] { StringDecoder.GetString(1410072500) }),
                        PointerLock = MainWindow2.Instance.TryReleasePointerLock,
                    },
                    _mixKnob = mixKnob,
                    _stepGainKnob = stepGainKnob,
                    _maxGainKnob = maxGainKnob,
                    _defaultGainKnob = defaultGainKnob,
                },
            },

            // Meter, state and position
            new LinearLayout(Orientation.Horizontal)
            {
                Gravity = Gravity.Left | Gravity.CenterVertical,
                InitSubViews = new View[]
                {
                    _meterView = new MeterView()
                    {
                        MarginRight = 2,
                        MarginLeft = 2,
                        Width = 100,
                        MaxHeight = 20,
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409963161), null), Localizer.Translate(StringDecoder.GetString(1409963185), null)),
                    },
                    _indicator = new TriStateIndicatorView()
                    {
                        Width = AutoSize.WrapContent,
                        Height = AutoSize.WrapContent,
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409963254), null), Localizer.Translate(StringDecoder.GetString(1409963794), null)),
                    },
                    _positionText = new TextView()
                    {
                        Width = AutoSize.FillParent,
                        Height = AutoSize.WrapContent,
                        Text = StringDecoder.GetString(1409963847),
                        MeasurementText = StringDecoder.GetString(1409963847),
                        Gravity = Gravity.Right,
                        MarginRight = 3,
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409963852), null), Localizer.Translate(StringDecoder.GetString(1409963883), null)),
                    },
                },
            },

            // Notes
            _notesButton = new DropDownButton(string.Empty)
            {
                InternalId = 13,
                Click = OnNotesClick,
                TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410057224), null), Localizer.Translate(StringDecoder.GetString(1410057241), null)),
                PointerLock = MainWindow2.Instance.TryReleasePointerLock,
            },
        };

        // This runs after the initializer because _gainSlider is only assigned while InitSubViews
        // is built.
        _gainSlider.SetKind(ActivationMode2.Volume);
    }

    /// <summary>
    /// These tooltips are static and shared by every instance. Static initializers run before any
    /// instance constructor, so the buttons built above already see them.
    /// </summary>
    public static TooltipInfo PlayTooltip = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410053286), null), Localizer.Translate(StringDecoder.GetString(1409963963), null));
    public static TooltipInfo PauseTooltip = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410053319), null), Localizer.Translate(StringDecoder.GetString(1409964003), null));
    public static TooltipInfo StopTooltip = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410053344), null), Localizer.Translate(StringDecoder.GetString(1409963531), null));

    public override string OnGetClassName() => StringDecoder.GetString(1409963564);

    protected override string OnGetThemeContext() => StringDecoder.GetString(1409963564);

    protected override void OnShowBorderChanged()
    {
        _viewSelectButton.Gone = !showBorder;
        // The first PassThroughView is the spacer that opens the transport row. First() throws if
        // none exists, but the constructor always adds one.
        AllSubViews(false).OfType<PassThroughView>().First().Gone = !showBorder;
        base.OnShowBorderChanged();
    }

    ICommandTarget IProvideCommandTarget.GetCommandTarget(string name) => _commands;

    /// <summary>
    /// Pulls every displayed value from the rack, so it must only run with a rack bound, because
    /// _rack is dereferenced without a null check.
    /// </summary>
    void UpdateState()
    {
        SetHighlighted(_rack.IsSuspended());

        string label = _rack.GetSelectedFileLabel();
        if (_rack.GetTransportState() != TransportState.Playing)
        {
            // Append the marker at the current selection
            var engine = _rack?.GetActiveInstance()?.GetEngine();
            if (engine != null)
            {
                // Positions are compared for exact equality, so the marker text appears only when
                // the playhead sits exactly on a marker. An example is right after locating to
                // that marker. The label then gains the marker number, an optional name and fixed
                // separators.
                var marker = _rack.GetActiveInstance()?.GetStream().GetMarkers().FirstOrDefault(x => x.GetPosition() == engine.GetPosition());
                if (marker != null)
                {
                    label = label + StringDecoder.GetString(1410057319) + marker.GetNumber().ToString();
                    if (!string.IsNullOrEmpty(marker.GetMarkerName()))
                        label = label + StringDecoder.GetString(1409963590) + marker.GetMarkerName();
                    label += StringDecoder.GetString(1410061852);
                }
            }
        }

        // A load error wraps the label, including any marker text, in a fixed format.
        if (_rack.GetLoadError() != null)
            label = string.Format(StringDecoder.GetString(1409963597), label);

        // A disabled media player feature replaces the whole label and overrides both the marker
        // text and the error text.
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.MediaPlayer))
            label = StringDecoder.GetString(1409963619);

        _selectButton.SetState(_rack.GetSelectionState());
        SetBackgroundColor(_rack.Color);
        _viewSelectButton.StateChecked = _rack.IsActive();
        _nameButton.Text = _rack.GetName();
        _fileButton.Text = label;
        _gainSlider.Value = _rack.Gain;
        _mixKnob.SetValue(_rack.GetSendBalance());
        _stepGainKnob.SetValue(_rack.GetStepGain());
        _maxGainKnob.SetValue(_rack.GetMaxGain());
        _defaultGainKnob.SetValue(_rack.GetDefaultGain2());
        // Empty notes show the same fixed placeholder that UpdatePosition uses when there is no
        // instance.
        _notesButton.Text = string.IsNullOrEmpty(_rack.GetUserNotes()) ? StringDecoder.GetString(1410057326) : _rack.GetUserNotes();
        UpdatePosition();

        bool slaveSync = _rack.IsSlaveSync();
        // Runs only on a change, so the buttons are not re-toggled on every state signal. Stop is
        // both disabled and hidden under slave sync.
        if (slaveSync != _slaveSync)
        {
            _slaveSync = slaveSync;
            ViewStateHelper.SetPairDisabled(_playButton, _pauseButton, slaveSync);
            _stopButton.StateDisabled = slaveSync || !AppEnvironment.IsFormatEnabled(FeatureFlag.MediaPlayer);
            _stopButton.Visible = !slaveSync;
        }
    }

    void UpdateTransport()
    {
        // Runs first so that _slaveSync is current before the checked and visible states of play
        // and pause are restored from it.
        UpdateState();
        _playButton.StateChecked = _rack.GetTransportState() == TransportState.Playing;
        _pauseButton.StateChecked = _rack.GetTransportState() == TransportState.Paused;
        ViewStateHelper.RestoreCheckedVisibility(_playButton, _pauseButton, _slaveSync);

        // While playing, the animation timer takes over position updates. When the transport is
        // paused or stopped, the timer is turned off and the position is refreshed once, so the
        // final value stays on screen.
        if (_rack.GetTransportState() == TransportState.Playing)
        {
            WantsAnimationTimer = true;
            return;
        }

        WantsAnimationTimer = false;
        UpdatePosition();
    }

    void OnInstanceLoaded(MediaBinding instance)
    {
        // The instance can be null when BindTrack passes a rack with no active instance. The meter
        // and indicator are then left as they are.
        if (instance != null)
        {
            _meterView.SetSource(instance.CreateView());
            _indicator.StateProvider = instance.GetFactory();
        }
        UpdatePosition();
    }

    void OnInstanceUnloaded(MediaBinding instance)
    {
        _meterView.SetSource(null);
        _indicator.StateProvider = null;
        UpdatePosition();
    }

    protected override void OnRetireView()
    {
        // Undoes BindTrack's subscriptions and clears the command and meter sources before the
        // base class retires the view. Skipping this step would keep the rack signalling a dead
        // view.
        _dropHandler.SetHandler(null);
        if (_rack != null)
        {
            _rack.GetIcon().RemoveAction(UpdateState);
            _rack.positionSignal.RemoveAction(UpdateTransport);
            _rack.unloadedInstances.RemoveHandler(OnInstanceUnloaded);
            _rack.loadedInstances.RemoveHandler(OnInstanceLoaded);
            _rack = null;
            _commands.SetRack(null);
            _meterView.SetSource(null);
            _indicator.StateProvider = null;
        }
        base.OnRetireView();
    }

    public void BindTrack(MediaPlayerRack rack)
    {
        // Only one rack can be bound at a time. Rebinding is possible only after OnRetireView has
        // cleared _rack.
        if (_rack != null)
            throw new InvalidOperationException(StringDecoder.GetString(1409963639));

        _rack = rack;
        _commands.SetRack(rack);
        _dropHandler.SetHandler(rack);
        DebugName = _rack.GetName();

        // Icon changes refresh the display state, position signals refresh the transport, and
        // instance load or unload events rewire the meter and indicator.
        _rack.GetIcon().AddAction(UpdateState, 0);
        _rack.positionSignal.AddAction(UpdateTransport, 0);
        _rack.unloadedInstances.AddHandler(OnInstanceUnloaded, 0);
        _rack.loadedInstances.AddHandler(OnInstanceLoaded, 0);

        // The order is: display state first, then the transport, which calls UpdateState again and
        // sets the timer, then the meter hookup for whichever instance is already active.
        UpdateState();
        UpdateTransport();
        OnInstanceLoaded(_rack.GetActiveInstance());

        if (_rack.GetTransportState() == TransportState.Playing)
            WantsAnimationTimer = true;
    }

    void ShowFilePopup()
    {
        if (_rack == null)
            return;

        // The popup stays closed when there is no rack or when the media player feature is
        // disabled.
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.MediaPlayer))
            return;

        var popup = new ListPopup<int>(Localizer.Translate(StringDecoder.GetString(1409963707), null));
        popup.SetFormatter(FormatFileItem);
        popup.SetItemChosen(OnFileChosen);
        // Items run from -1 to Count-1, and -1 is the "no file" row. With 3 files the items are
        // -1, 0, 1, 2. A selected index of 1 gives popup row 2, because row 0 holds -1.
        popup.AddItems(Enumerable.Range(-1, _rack.GetFiles().Count + 1));
        popup.SelectIndex(_rack.GetSelectedFileIndex() + 1);
        popup.Track(_fileButton, Gravity.Right);
    }

    bool OnFileTextEntered(string text)
    {
        // Returns false when there is no rack, and true once an index has been handed to the rack.
        if (_rack == null)
            return false;

        // Typed numbers are one-based with 0 meaning no file. The parsed 0..Count becomes
        // -1..Count-1, and Count-1 is the last file.
        int index = RangeParser.ParseIntInRange(text, 0, _rack.GetFiles().Count) - 1;
        _rack.SetSelectedFileIndex(index);
        return true;
    }

    /// <summary>
    /// Always reports not ready. GetState still returns the bound rack, or null when none is bound.
    /// </summary>
    bool IBooleanState.IsReady() => false;

    object IBooleanState.GetState() => _rack;

    void UpdatePosition()
    {
        // With no rack or no active instance, the position shows a fixed placeholder, and
        // _lastPercent is set to -1 to force the next write.
        if (_rack == null || _rack.GetActiveInstance() == null)
        {
            _positionText.Text = StringDecoder.GetString(1410057326);
            _lastPercent = -1;
            return;
        }

        // Adding 0.5 before the int cast rounds non-negative progress half up. For example,
        // progress 0.456 gives 45.6 + 0.5 = 46.1, which becomes 46. The engine must be non-null
        // here.
        int percent = (int)(_rack.GetActiveInstance().GetEngine().GetProgress() * 100 + 0.5);
        if (percent == _lastPercent)
            return;

        _lastPercent = percent;
        _positionText.Text = string.Format(StringDecoder.GetString(1409962939), percent);
    }

    protected override void OnAnimationTimer()
    {
        // Only fires while UpdateTransport keeps WantsAnimationTimer set, which means during
        // playback.
        UpdatePosition();
    }

    /// <summary>
    /// Requires a bound rack that implements IBlockProvider. Otherwise the cast or the dereference
    /// throws.
    /// </summary>
    IAliasable IBlockSource.GetBlock() => ((IBlockProvider)_rack).GetBlock();

    void OnSelectClick()
    {
        // Ctrl-click toggles the selection on this rack alone. A plain click asks the document to
        // solo this rack exclusively, with the inverted selection flag.
        if (Keyboard.IsKeyPressed(VK_CONTROL))
        {
            _rack.SetSelected(!_rack.IsSelected());
            return;
        }
        _rack.GetDocument().SetSoloExclusive(_rack, !_rack.IsSelected());
    }

    void OnRename()
    {
        _commands.EditPreset();
    }

    void OnPlay()
    {
        // A rack with a load error shows the error instead of starting playback.
        if (_rack.GetLoadError() != null)
        {
            MessageBox.Error(_rack.GetLoadError());
            return;
        }

        if (_rack.GetTransportState() != TransportState.Playing)
            _rack.PlayTransport();
    }

    void OnPause()
    {
        // Pause toggles. Playing pauses, paused resumes, and a stopped transport does nothing.
        if (_rack.GetTransportState() == TransportState.Playing)
        {
            _rack.PauseTransport();
            return;
        }

        if (_rack.GetTransportState() == TransportState.Paused)
            _rack.PlayTransport();
    }

    void OnStop()
    {
        _rack.StopTransport();
    }

    Menu CreateMenu()
    {
        return _commands.CreateMenu(false, null);
    }

    void OnNameKeyClick()
    {
        TakeFocus(true);
        _commands.RefreshMenu();
    }

    void OnNameDoubleClick()
    {
        // A double-click reuses the key-click handler, so it also takes focus and refreshes the
        // command menu.
        _nameButton.KeyClick.Invoke();
    }

    void OnGainChanged()
    {
        // The slider's double value is narrowed to float for the rack. The knob handlers below do
        // the same with their committed values.
        _rack.Gain = (float)_gainSlider.Value;
    }

    void OnMixChanged(double value)
    {
        _rack.SetSendBalance((float)value);
    }

    void OnStepGainChanged(double value)
    {
        _rack.SetStepGain((float)value);
    }

    void OnMaxGainChanged(double value)
    {
        _rack.SetMaxGain((float)value);
    }

    void OnDefaultGainChanged(double value)
    {
        _rack.SetDefaultGain((float)value);
    }

    void OnNotesClick()
    {
        // Notes change only when the dialog is confirmed. Cancelling leaves the rack untouched.
        var dlg = new TextInputDialog(_rack.GetUserNotes());
        if (dlg.DoModal())
            _rack.SetUserNotes(dlg.GetText());
    }

    string FormatFileItem(int index)
    {
        // Index -1 is the "no file" row. Other indices show one-based, so file 0 is listed as 1
        // with its name.
        if (index < 0)
            return Localizer.Translate(StringDecoder.GetString(1410012341), null);

        return string.Format(StringDecoder.GetString(1410046516), index + 1, _rack.GetFiles()[index].GetName());
    }

    void OnFileChosen(int index)
    {
        // A load error from the new file is shown at once. Typed entry in OnFileTextEntered does
        // not show it.
        _rack.SetSelectedFileIndex(index);
        if (_rack.GetLoadError() != null)
            MessageBox.Error(_rack.GetLoadError());
    }

    static string FormatMixRatio(double value)
    {
        // The endpoints 0 and 1 get their own translated labels. Any other value shows two
        // percentages, the complement first. For example, 0.25 shows 75 and 25.
        if (value == 0)
            return Localizer.Translate(StringDecoder.GetString(1409999188), null);
        if (value == 1)
            return Localizer.Translate(StringDecoder.GetString(1409999207), null);
        return string.Format(Localizer.Translate(StringDecoder.GetString(1409999218), null), (1 - value) * 100, value * 100);
    }

    static double ParseMixRatio(string text)
    {
        // The typed number is read as a percent of the value, so "50" gives 0.5. double.Parse
        // follows the current culture and throws on text that is not a number.
        return double.Parse(text) / 100;
    }

    static string FormatPercent(double value)
    {
        // Shows the ratio as a percent, so 1.25 appears as 125.
        return string.Format(StringDecoder.GetString(1409962939), value * 100);
    }

    static double ParsePercent(string text)
    {
        return double.Parse(text) / 100;
    }

    // Maps 0..0.5 to 0.1..1 and 0.5..1 to 1..2.5, snapping near unity
    static double ToFaderCurve(double value)
    {
        // Worked examples: 0 gives 0.1, 0.25 gives 0.1 + 0.9 × 0.5 = 0.55, 0.75 gives 1 + 0.25 × 3
        // = 1.75, and 1 gives 2.5.
        if (value <= 0.5)
            value = 0.1 + 0.9 * (value * 2);
        else
            value = 1 + (value - 0.5) * 2 * 1.5;

        // Results within 0.03 of unity snap to exactly 1. For example, 0.49 gives 0.982, which
        // becomes 1.
        if (value >= 0.97 && value <= 1.03)
            value = 1;

        return value;
    }

    static double FromFaderCurve(double value)
    {
        // Inverse of ToFaderCurve on each half. 0.1 gives 0, 1 gives 0.5, 1.75 gives 0.5 + 0.75 /
        // 1.5 / 2 = 0.75, and 2.5 gives 1. The unity snap is not undone.
        if (value <= 1)
            return (value - 0.1) / 0.9 / 2;
        return 0.5 + (value - 1) / 1.5 / 2;
    }

    static double ToCenteredDeadZone(double value)
    {
        // Maps 0..1 to -1..1, so 0.75 gives 0.5. Results strictly inside ±0.02 become 0, so 0.505
        // gives 0.01, which becomes 0. The bounds are float literals widened to double.
        value = value * 2 - 1;
        if (value > -0.02f && value < 0.02f)
            return 0;
        return value;
    }

    static double ToNormalized(double value)
    {
        // Inverse of the centered mapping: -1 gives 0, 0 gives 0.5, and 1 gives 1.
        return (value + 1) / 2;
    }

    static double ToCenteredDeadZoneSnap(double value)
    {
        // Same mapping as ToCenteredDeadZone, but the dead zone includes its ±0.02 bounds and
        // compares against double literals.
        value = value * 2 - 1;
        if (value >= -0.02 && value <= 0.02)
            return 0;
        return value;
    }

    static double ToNormalizedAlt(double value)
    {
        // Same inverse as ToNormalized, used by the default gain knob.
        return (value + 1) / 2;
    }
}
