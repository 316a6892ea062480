/*
 * Builds a control strip for one plugin host. It holds buttons for channel, bypass, run mode,
 * selection, name menu and program, a gain slider with four knobs, a level meter with input and
 * output indicators, and a notes button. BindModel attaches one PluginHost, wires the command
 * handler, meter and indicators to it, and subscribes OnModelChanged to the host's icon and
 * program-changed signals, so each signal repaints every control from the model. User edits flow
 * the other way: each control's callback writes straight to the model. OnRetireView undoes the
 * binding, after which BindModel may be called again.
 */
using System;
using System.Linq;
using Cantabile;
using Topten.GuiKit;

public sealed class TrackView : ThemedControl, IProvideCommandTarget, IBooleanState, IBlockSource
{
    /// <summary>
    /// Windows virtual-key codes for Ctrl and Alt, polled with Keyboard.IsKeyPressed at click time
    /// to choose between two variants of the selection and run-mode actions.
    /// </summary>
    const int VK_CONTROL = 0x11;
    const int VK_MENU = 0x12;

    /// <summary>
    /// Builds every child control up front with no model yet, so the values shown are placeholders
    /// until BindModel runs OnModelChanged. The four knobs are created before InitSubViews so the
    /// same instances can be kept in fields and also placed in the layout row.
    /// </summary>
    public TrackView()
        : base(StringDecoder.GetString(1410057566))
    {
        // Created with no plugin; BindModel supplies one through SetPlugin and OnRetireView clears
        // it again.
        m_CommandHandler = new PluginCommandHandler(null);

        m_BalanceKnob = new KnobControl()
        {
            Id = StringDecoder.GetString(1409999339),
            InternalId = 10,
            TextFormFunc = FormatBalance,
            TextParseFunc = ParsePercent,
            TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409998866), null), Localizer.Translate(StringDecoder.GetString(1409998891), null)),
            Tag = new KeyedValues(null, new[] { StringDecoder.GetString(1409963336) }),
        };
        // Value and reset value are both 1; ValueCommittedInternal sends each committed value to
        // the model through OnBalanceChanged.
        m_BalanceKnob.SetValue(1);
        m_BalanceKnob.SetDefaultValue(1);
        m_BalanceKnob.SetLabel(null);
        m_BalanceKnob.ValueCommittedInternal = OnBalanceChanged;
        m_BalanceKnob.SetMeasurementText(Localizer.Translate(StringDecoder.GetString(1409999357), null));
        m_BalanceKnob.SetTouchGuard(MainWindow2.Instance.TryReleasePointerLock);

        m_MinGainKnob = new KnobControl()
        {
            Id = StringDecoder.GetString(1409927992),
            InternalId = 11,
            TextFormFunc = FormatPanning,
            TextParseFunc = a => double.Parse(a) / 100.0,
            TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409928032), null), Localizer.Translate(StringDecoder.GetString(1409928054), null)),
            Tag = new KeyedValues(null, new[] { StringDecoder.GetString(1409927688) }),
        };
        // Same setup as the balance knob, but its display uses FormatPanning, which lists the two
        // percentages in the opposite order.
        m_MinGainKnob.SetValue(1);
        m_MinGainKnob.SetDefaultValue(1);
        m_MinGainKnob.SetLabel(null);
        m_MinGainKnob.ValueCommittedInternal = OnMinGainChanged;
        m_MinGainKnob.SetMeasurementText(Localizer.Translate(StringDecoder.GetString(1409928015), null));
        m_MinGainKnob.SetTouchGuard(MainWindow2.Instance.TryReleasePointerLock);

        m_MaxGainKnob = new KnobControl()
        {
            Id = StringDecoder.GetString(1409927707),
            InternalId = 12,
            TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409963485), null), Localizer.Translate(StringDecoder.GetString(1409963499), null)),
            Tag = new KeyedValues(null, new[] { StringDecoder.GetString(1409963041) }),
        };
        m_MaxGainKnob.SetLabel(Localizer.Translate(StringDecoder.GetString(1409963457), null));
        // These are PanFadeFormatting's formatter and parser, not this class's ParsePercent.
        m_MaxGainKnob.TextFormFunc = PanFadeFormatting.FormatBalancePercent;
        m_MaxGainKnob.TextParseFunc = PanFadeFormatting.ParsePercent;
        m_MaxGainKnob.SetMeasurementText(Localizer.Translate(StringDecoder.GetString(1409963470), null));
        m_MaxGainKnob.SetFineStep(0.02f);
        // The pointer's 0..1 position is stretched to -1..1 with a small dead zone by
        // ToDeadZoneBipolar, and ToUnipolar maps values back to 0..1; a pointer at 0.75 gives 0.5,
        // and 0.5 maps back to 0.75.
        m_MaxGainKnob.MouseMapToInternal = ToDeadZoneBipolar;
        m_MaxGainKnob.MapFromInternal = ToUnipolar;
        m_MaxGainKnob.SetValue(0);
        m_MaxGainKnob.SetDefaultValue(0);
        m_MaxGainKnob.ValueCommittedInternal = OnMaxGainChanged;
        m_MaxGainKnob.SetTouchGuard(MainWindow2.Instance.TryReleasePointerLock);

        m_DefaultGainKnob = new KnobControl()
        {
            Id = StringDecoder.GetString(1409927717),
            InternalId = 13,
            TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409963082), null), Localizer.Translate(StringDecoder.GetString(1409963095), null)),
            Tag = new KeyedValues(null, new[] { StringDecoder.GetString(1409963148) }),
        };
        m_DefaultGainKnob.SetLabel(Localizer.Translate(StringDecoder.GetString(1409963055), null));
        m_DefaultGainKnob.TextFormFunc = PanFadeFormatting.FormatPanPercent;
        m_DefaultGainKnob.TextParseFunc = PanFadeFormatting.ParsePercentValue;
        m_DefaultGainKnob.SetFineStep(0.02f);
        m_DefaultGainKnob.SetMeasurementText(Localizer.Translate(StringDecoder.GetString(1409963067), null));
        // Inline form of ToDeadZoneBipolar with inclusive bounds, so a mapped value of exactly
        // ±0.02 also snaps to 0; a pointer at 0.505 gives 0.01 and returns 0, while 0.9 gives 0.8.
        m_DefaultGainKnob.MouseMapToInternal = a =>
        {
            a = a * 2 - 1;
            if (a >= -0.02 && a <= 0.02)
                return 0;
            return a;
        };
        m_DefaultGainKnob.MapFromInternal = ToUnipolar;
        m_DefaultGainKnob.SetValue(0);
        m_DefaultGainKnob.SetDefaultValue(1);
        m_DefaultGainKnob.ValueCommittedInternal = OnDefaultGainChanged;
        m_DefaultGainKnob.SetTouchGuard(MainWindow2.Instance.TryReleasePointerLock);

        // Child order: the button row, the name button, the program button, the row with reset,
        // gain and knobs, the meter row, then the notes button.
        this.InitSubViews =
        [
            new LinearLayout(Orientation.Horizontal)
            {
                // The leading PassThroughView and the select button in this row are the two views
                // OnShowBorderChanged hides when no border is shown.
                Gravity = Gravity.Top,
                InitSubViews =
                [
                    new PassThroughView(),

                    m_SelectButton = new ViewSelectButton(),

                    m_BypassButton = new IconButton(StringDecoder.GetString(1409927591))
                    {
                        Id = StringDecoder.GetString(1409927608),
                        InternalId = 2,
                        Click = ToggleAudioBypass,
                        TooltipInfo = ChannelTooltip,
                        Tag = new KeyedValues(null, new[] { StringDecoder.GetString(1409927632) }),
                        PointerLock = MainWindow2.Instance.TryReleasePointerLock,
                        TabStop = true,
                        TakesFocusOnClick = false,
                    },

                    m_RunModeButton = new RunModeButton()
                    {
                        Id = StringDecoder.GetString(1409927651),
                        RunModeRequested = OnRunModeRequested,
                        InternalId = 3,
                        TooltipInfo = RunModeTooltip,
                        Tag = new KeyedValues(null, new[] { StringDecoder.GetString(1410070094) }),
                        PointerLock = MainWindow2.Instance.TryReleasePointerLock,
                    },

                    m_SelectionButton = new TriStateCheckButton()
                    {
                        Id = StringDecoder.GetString(1409951743),
                        Click = OnSelectionClicked,
                        InternalId = 5,
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409992662), null), Localizer.Translate(StringDecoder.GetString(1409962994), null)),
                        Tag = new KeyedValues(null, new[] { StringDecoder.GetString(1409962507), StringDecoder.GetString(1409962512) }),
                        MarginLeft = 22,
                        PointerLock = MainWindow2.Instance.TryReleasePointerLock,
                        TakesFocusOnClick = false,
                    },
                ],
            },

            m_NameButton = new DropDownButton(Localizer.Translate(StringDecoder.GetString(1409927671), null))
            {
                // ContextMenu builds the command menu from m_CommandHandler; KeyClick and
                // DoubleClick both end in OnNameKeyClick, which takes focus and refreshes that
                // menu.
                Id = StringDecoder.GetString(1410049726),
                InternalId = 6,
                ActsLikeMoveHandle = true,
                ContextMenu = CreateMenu,
                KeyClick = OnNameKeyClick,
                DoubleClick = OnNameDoubleClick,
                TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409927671), null), Localizer.Translate(StringDecoder.GetString(1409927173), null)),
            },

            m_ProgramButton = new EditCommandTarget(Localizer.Translate(StringDecoder.GetString(1410071402), null))
            {
                // TrackPopup opens the program list and QuickEntry parses a typed number;
                // OnRenameProgram is attached separately after the layout is built.
                Id = StringDecoder.GetString(1409927288),
                InternalId = 7,
                TrackPopup = OnTrackProgramPopup,
                QuickEntry = OnProgramTyped,
                TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409927309), null), Localizer.Translate(StringDecoder.GetString(1409927331), null)),
                Tag = new KeyedValues(null, new[] { StringDecoder.GetString(1410070502), StringDecoder.GetString(1409927394), StringDecoder.GetString(1409927409) }),
                PointerLock = MainWindow2.Instance.TryReleasePointerLock,
            },

            new LinearLayout(Orientation.Horizontal)
            {
                Gravity = Gravity.Top,
                Spacing = 5,
                ShouldClip = true,
                InitSubViews =
                [
                    m_ResetButton = new IconButton(StringDecoder.GetString(1409927940))
                    {
                        Id = StringDecoder.GetString(1409927968),
                        InternalId = 8,
                        Click = ExecuteResetCommand,
                        TakesFocus = true,
                        TakesFocusOnClick = true,
                        TooltipInfo = ResetTooltip,
                        Visible = AppEnvironment.IsFormatEnabled(FeatureFlag.MidiFilters),
                        PointerLock = MainWindow2.Instance.TryReleasePointerLock,
                    },

                    m_GainSlider = new GainSlider()
                    {
                        Id = StringDecoder.GetString(1409951360),
                        Title = Localizer.Translate(StringDecoder.GetString(1409951383), null),
                        InternalId = 9,
                        ValueChanged = OnGainChanged,
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409951383), null), Localizer.Translate(StringDecoder.GetString(1409951415), null)),
                        Tag = new KeyedValues(null, new[] { StringDecoder.GetString(1410072500) }),
                        PointerLock = MainWindow2.Instance.TryReleasePointerLock,
                    },

                    m_BalanceKnob,
                    m_MinGainKnob,
                    m_MaxGainKnob,
                    m_DefaultGainKnob,
                ],
            },

            new LinearLayout(Orientation.Horizontal)
            {
                Gravity = Gravity.Top,
                InitSubViews =
                [
                    m_Meter = new MeterView()
                    {
                        Id = StringDecoder.GetString(1410000726),
                        MarginRight = 2,
                        MarginLeft = 2,
                        Width = 100,
                        MaxHeight = 20,
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409963161), null), Localizer.Translate(StringDecoder.GetString(1409927733), null)),
                    },

                    m_InputLevelIndicator = new TriStateIndicatorView()
                    {
                        Id = StringDecoder.GetString(1409927799),
                        Width = AutoSize.WrapContent,
                        Height = AutoSize.WrapContent,
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409927817), null), Localizer.Translate(StringDecoder.GetString(1409927846), null)),
                    },

                    m_OutputLevelIndicator = new TriStateIndicatorView()
                    {
                        Id = StringDecoder.GetString(1409927903),
                        Width = AutoSize.WrapContent,
                        Height = AutoSize.WrapContent,
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409963254), null), Localizer.Translate(StringDecoder.GetString(1409927920), null)),
                    },
                ],
            },

            m_NotesButton = new DropDownButton(string.Empty)
            {
                Id = StringDecoder.GetString(1410057718),
                InternalId = 13,
                Click = OnEditNotes,
                TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410057224), null), Localizer.Translate(StringDecoder.GetString(1410057241), null)),
                PointerLock = MainWindow2.Instance.TryReleasePointerLock,
            },
        ];

        // Runs after InitSubViews, because m_ProgramButton is only assigned inside that
        // initializer.
        m_ProgramButton.SetRenameHandler(OnRenameProgram);
        m_Meter.SetChannelLimit(7);
        m_GainSlider.SetKind(ActivationMode2.Volume);
    }

    #region Controls

    /// <summary>
    /// Never null; only the plugin it targets changes.
    /// </summary>
    private readonly PluginCommandHandler m_CommandHandler;
    private ViewSelectButton m_SelectButton;
    private RunModeButton m_RunModeButton;
    private IconButton m_BypassButton;
    private TriStateCheckButton m_SelectionButton;
    private DropDownButton m_NameButton;
    private EditCommandTarget m_ProgramButton;
    private IconButton m_ResetButton;
    private GainSlider m_GainSlider;
    private KnobControl m_BalanceKnob;
    private KnobControl m_MinGainKnob;
    private KnobControl m_MaxGainKnob;
    private KnobControl m_DefaultGainKnob;
    /// <summary>
    /// The bound host, or null before BindModel and after OnRetireView; most handlers below use it
    /// without a null check, so they expect the view to be bound.
    /// </summary>
    private PluginHost m_Model;
    private MeterView m_Meter;
    private TriStateIndicatorView m_OutputLevelIndicator;
    private TriStateIndicatorView m_InputLevelIndicator;
    private DropDownButton m_NotesButton;

    #endregion

    /// <summary>
    /// Static, built once when the type is initialized and shared by every instance; the bypass,
    /// run-mode and reset buttons each use one of these.
    /// </summary>
    public static ValueTooltipInfo ChannelTooltip = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409952634), null), Localizer.Translate(StringDecoder.GetString(1409951308), null));
    public static ValueTooltipInfo RunModeTooltip = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409928485), null), Localizer.Translate(StringDecoder.GetString(1409928503), null));
    public static ValueTooltipInfo ResetTooltip = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409990657), null), Localizer.Translate(StringDecoder.GetString(1409928548), null));

    public override string OnGetClassName()
    {
        return StringDecoder.GetString(1409928605);
    }

    /// <summary>
    /// When showBorder is false, hides the select button and the first PassThroughView among all
    /// subviews, which is the one the constructor places at the start of the top row; First() would
    /// throw if there were none.
    /// </summary>
    protected override void OnShowBorderChanged()
    {
        m_SelectButton.Gone = !showBorder;
        AllSubViews(false).OfType<PassThroughView>().First().Gone = !showBorder;
        base.OnShowBorderChanged();
    }

    /// <summary>
    /// Every command name resolves to the same handler, whatever the argument.
    /// </summary>
    ICommandTarget IProvideCommandTarget.GetCommandTarget(string command)
    {
        return m_CommandHandler;
    }

    #region Actions

    /// <summary>
    /// Pushes the whole model state into the controls, so it can serve as the handler for either
    /// subscribed signal without knowing what changed.
    /// </summary>
    void OnModelChanged()
    {
        SetHighlighted(m_Model.IsSuspended());
        SetBackgroundColor(m_Model.Color);
        m_RunModeButton.SetRunMode(m_Model.GetCurrentRunMode());
        m_SelectionButton.SetState(m_Model.GetSelectionState());
        m_RunModeButton.SetStateError(m_Model.HasLoadError());
        m_BypassButton.StateChecked = m_Model.IsAudioBypassed();
        m_SelectButton.StateChecked = m_Model.IsActive();
        m_NameButton.Text = m_Model.GetName();

        // A load error shows a translated message; otherwise, with a display offset of 1 and
        // current program 0, the text formats 1 with the instance's GetLastErrorMessage, and with
        // no instance the same placeholder used for empty notes is shown.
        if (m_Model.HasLoadError())
            m_ProgramButton.Text = Localizer.Translate(StringDecoder.GetString(1409928620), null);
        else
            m_ProgramButton.Text = m_Model.GetPluginInstance() != null ? string.Format(StringDecoder.GetString(1410046516), m_Model.GetPluginInstance().GetCurrentProgram() + OneBasedValueFormatter.DisplayOffset, m_Model.GetPluginInstance().GetLastErrorMessage()) : StringDecoder.GetString(1410057326);

        m_GainSlider.Value = m_Model.GetGain();
        m_BalanceKnob.SetValue(m_Model.GetSendBalance());
        m_MinGainKnob.SetValue(m_Model.GetMinGain());
        m_MaxGainKnob.SetValue(m_Model.GetMaxGain());
        m_DefaultGainKnob.SetValue(m_Model.GetDefaultGain2());

        m_NotesButton.Text = string.IsNullOrEmpty(m_Model.GetUserNotes()) ? StringDecoder.GetString(1410057326) : m_Model.GetUserNotes();
        // Checked when at least one node from EnumerateNodes reports IsActive; an empty sequence
        // leaves it unchecked.
        m_ResetButton.StateChecked = m_Model.EnumerateNodes().Any(x => x.IsActive());
    }

    /// <summary>
    /// Reverses BindModel: removes both OnModelChanged actions, drops the model and detaches
    /// handler, meter and indicators. A new Action over the same method and instance is equal,
    /// under .NET delegate equality, to the one added in BindModel.
    /// </summary>
    protected override void OnRetireView()
    {
        if (m_Model != null)
        {
            m_Model.GetIcon().RemoveAction(new Action(OnModelChanged));
            m_Model.ProgramChangedSignal.RemoveAction(new Action(OnModelChanged));
            m_Model = null;

            m_CommandHandler.SetPlugin(null);
            m_Meter.SetSource(null);
            m_InputLevelIndicator.StateProvider = null;
            m_OutputLevelIndicator.StateProvider = null;
        }
        // Runs whether or not a model was bound.
        base.OnRetireView();
    }

    /// <summary>
    /// Allowed once per binding: a second call while a model is set throws
    /// InvalidOperationException, so the view must be retired first. The model and command handler
    /// are set before anything reads them, and OnModelChanged runs last to fill the controls
    /// without waiting for a signal.
    /// </summary>
    public void BindModel(PluginHost plugin)
    {
        if (m_Model != null)
            throw new InvalidOperationException(StringDecoder.GetString(1409928637));

        m_Model = plugin;

        m_CommandHandler.SetPlugin(plugin);

        DebugName = m_Model.GetName();

        // The indicators receive method groups rather than values, so they hold the way to read
        // the host's maximum levels, not a snapshot.
        m_Meter.SetSource(m_Model.GetOwnerBinding());
        m_InputLevelIndicator.StateProvider = m_Model.GetMaxInputLevel;
        m_OutputLevelIndicator.StateProvider = m_Model.GetMaxOutputLevel;

        m_Model.GetIcon().AddAction(new Action(OnModelChanged), 0);
        m_Model.ProgramChangedSignal.AddAction(new Action(OnModelChanged), 0);

        OnModelChanged();
    }

    /// <summary>
    /// With Alt held, requests Unloaded. Otherwise Running becomes Suspended, and any other mode,
    /// Suspended or Unloaded included, becomes Running.
    /// </summary>
    void ToggleRunMode()
    {
        if (Keyboard.IsKeyPressed(VK_MENU))
        {
            m_CommandHandler.SetRunMode(RunMode.Unloaded);
            return;
        }
        m_CommandHandler.SetRunMode(m_Model.GetCurrentRunMode() == RunMode.Running ? RunMode.Suspended : RunMode.Running);
    }

    /// <summary>
    /// Does nothing without a plugin instance. Lists indexes 0 through GetEditorWidth() - 1, shown
    /// one-based by FormatProgramName, preselects SelectedProgram and opens beside the program
    /// button.
    /// </summary>
    void OnTrackProgramPopup()
    {
        if (m_Model.GetPluginInstance() == null)
            return;

        var popup = new ListPopup<int>(Localizer.Translate(StringDecoder.GetString(1409932031), null));
        popup.SetFormatter(FormatProgramName);
        popup.SetItemChosen(OnProgramChosen);
        popup.AddItems(Enumerable.Range(0, m_Model.GetPluginInstance().GetEditorWidth()));

        popup.SetTopView(new LinearLayout(Orientation.Horizontal)
        {
            Width = AutoSize.FillParent,
            Height = AutoSize.WrapContent,
            Spacing = 5,
            InitSubViews =
            [
                new TextView(string.Format(Localizer.Translate(StringDecoder.GetString(1409932563), null), PluginInstance.GetProcessPrecisionName(m_Model.GetPluginInstance().GetProcessPrecision())))
                {
                    Padding = new EdgeInsets(0, 2, 0, 0),
                    Width = AutoSize.FillParent,
                },
                new Button(Localizer.Translate(StringDecoder.GetString(1409932587), null))
                {
                    Id = StringDecoder.GetString(1409932603),
                    ThemeClass = StringDecoder.GetString(1409961816),
                    Click = () =>
                    {
                        // Ends tracking of all popups, this list included, before the modal dialog
                        // runs.
                        PopupWindow.EndTrackAll();
                        new MetronomeDialog(m_Model).DoModal();
                    },
                },
            ],
        });

        popup.SelectItem(m_Model.SelectedProgram);
        popup.Track(m_ProgramButton, Gravity.Right);
    }

    /// <summary>
    /// Returns false when there is no plugin instance and true once a program has been set.
    /// </summary>
    bool OnProgramTyped(string text)
    {
        if (m_Model.GetPluginInstance() == null)
            return false;

        // Typed numbers are in the displayed numbering. The range check uses the display bounds,
        // and subtracting the display offset turns the value back into a zero-based index; with an
        // offset of 1 and 8 programs, typing 8 selects index 7.
        int index = RangeParser.ParseIntInRange(text, OneBasedValueFormatter.DisplayOffset, m_Model.GetPluginInstance().GetEditorWidth() + OneBasedValueFormatter.DisplayOffset) - OneBasedValueFormatter.DisplayOffset;
        m_Model.GetPluginInstance().SetCurrentProgram(index);
        return true;
    }

    /// <summary>
    /// Always reports not ready; GetState hands out the bound model, or null when unbound.
    /// </summary>
    bool IBooleanState.IsReady()
    {
        return false;
    }

    object IBooleanState.GetState()
    {
        return m_Model;
    }

    /// <summary>
    /// Ctrl held toggles only this host's selection; a plain click calls SetSoloExclusive on the
    /// document with the negated selection state, so an unselected host passes true.
    /// </summary>
    void OnSelectionClicked()
    {
        if (Keyboard.IsKeyPressed(VK_CONTROL))
        {
            m_Model.SetSelected(!m_Model.IsSelected());
            return;
        }
        m_Model.GetDocument().SetSoloExclusive(m_Model, !m_Model.IsSelected());
    }

    /// <summary>
    /// Acts only for instances whose IsEffect is true. The dialog starts with GetLastErrorMessage.
    /// On OK, an empty result with a non-default GetProcessPrecision calls ApplySettings(null,
    /// false); otherwise a result that differs from the current text is applied with true, and an
    /// unchanged result does nothing. Cancel changes nothing.
    /// </summary>
    void OnRenameProgram()
    {
        if (m_Model.GetPluginInstance() == null || !m_Model.GetPluginInstance().IsEffect())
            return;

        var dialog = new TextInputDialog4(Localizer.Translate(StringDecoder.GetString(1409932705), null), m_Model.GetPluginInstance().GetLastErrorMessage(), _ => { });
        if (dialog.DoModal())
        {
            if (string.IsNullOrEmpty(dialog.GetResultText()) && m_Model.GetPluginInstance().GetProcessPrecision() != default)
            {
                m_Model.GetPluginInstance().ApplySettings(null, false);
                return;
            }
            if (dialog.GetResultText() != m_Model.GetPluginInstance().GetLastErrorMessage())
                m_Model.GetPluginInstance().ApplySettings(dialog.GetResultText(), true);
        }
    }

    /// <summary>
    /// After OnRetireView m_Model is null, and ?. then returns null instead of calling GetBlock.
    /// </summary>
    public IAliasable GetBlock()
    {
        return ((IBlockProvider)m_Model)?.GetBlock();
    }

    /// <summary>
    /// Only the model changes here; the button's checked state comes from OnModelChanged.
    /// </summary>
    void ToggleAudioBypass()
    {
        m_Model.SetAudioBypass(!m_Model.IsAudioBypassed());
    }

    /// <summary>
    /// The requested mode is ignored; the outcome is decided by ToggleRunMode from the current mode
    /// and the Alt key.
    /// </summary>
    void OnRunModeRequested(RunMode mode)
    {
        ToggleRunMode();
    }

    Menu CreateMenu()
    {
        return m_CommandHandler.CreateMenu(false, null);
    }

    /// <summary>
    /// OnNameDoubleClick also reaches this method by invoking the button's KeyClick delegate.
    /// </summary>
    void OnNameKeyClick()
    {
        TakeFocus(true);
        m_CommandHandler.RefreshMenu();
    }

    void OnNameDoubleClick()
    {
        m_NameButton.KeyClick();
    }

    /// <summary>
    /// The slider value is a double narrowed to float for the model; the four knob callbacks below
    /// narrow their committed value the same way.
    /// </summary>
    void OnGainChanged()
    {
        m_Model.SetGain((float)m_GainSlider.Value);
    }

    void OnBalanceChanged(double value)
    {
        m_Model.SetSendBalance((float)value);
    }

    void OnMinGainChanged(double value)
    {
        m_Model.SetMinGain((float)value);
    }

    void OnMaxGainChanged(double value)
    {
        m_Model.SetMaxGain((float)value);
    }

    void OnDefaultGainChanged(double value)
    {
        m_Model.SetDefaultGain((float)value);
    }

    /// <summary>
    /// Cancelling the dialog leaves the notes unchanged.
    /// </summary>
    void OnEditNotes()
    {
        var dialog = new TextInputDialog(m_Model.GetUserNotes());
        if (dialog.DoModal())
            m_Model.SetUserNotes(dialog.GetText());
    }

    /// <summary>
    /// index is zero-based; with a display offset of 1, index 0 is shown as 1 alongside
    /// GetChannelLayout(0), using the same format string OnModelChanged uses for the current
    /// program.
    /// </summary>
    string FormatProgramName(int index)
    {
        return string.Format(StringDecoder.GetString(1410046516), index + OneBasedValueFormatter.DisplayOffset, m_Model.GetPluginInstance().GetChannelLayout(index));
    }

    void OnProgramChosen(int index)
    {
        m_Model.GetPluginInstance().SetCurrentProgram(index);
    }

    #endregion

    #region Value Formatting

    /// <summary>
    /// Static because it sends the command through the main window's command target rather than
    /// this view's handler.
    /// </summary>
    static void ExecuteResetCommand()
    {
        MainWindow2.Instance.GetMainCommandTarget().ExecuteCommand(StringDecoder.GetString(1410056112), null);
    }

    /// <summary>
    /// Exact 0 and 1 get their own translated labels; any other value shows two percentages, (1 -
    /// value) first and value second, so 0.25 gives 75 and 25.
    /// </summary>
    static string FormatBalance(double value)
    {
        if (value == 0)
            return Localizer.Translate(StringDecoder.GetString(1409999188), null);
        if (value == 1)
            return Localizer.Translate(StringDecoder.GetString(1409999207), null);
        return string.Format(Localizer.Translate(StringDecoder.GetString(1409999218), null), (1.0 - value) * 100, value * 100);
    }

    /// <summary>
    /// Turns a typed percentage into a fraction: "25" gives 0.25. double.Parse uses the current
    /// culture and throws FormatException on text that is not a number.
    /// </summary>
    static double ParsePercent(string text)
    {
        return double.Parse(text) / 100.0;
    }

    /// <summary>
    /// Mirror of FormatBalance with the two arguments swapped: for 0.25 the first is 25 and the
    /// second 75.
    /// </summary>
    static string FormatPanning(double value)
    {
        if (value == 0)
            return Localizer.Translate(StringDecoder.GetString(1409927530), null);
        if (value == 1)
            return Localizer.Translate(StringDecoder.GetString(1409927547), null);
        return string.Format(Localizer.Translate(StringDecoder.GetString(1409927556), null), value * 100, (1.0 - value) * 100);
    }

    /// <summary>
    /// Stretches 0..1 to -1..1 and snaps values strictly inside ±0.02 to 0: 0.505 becomes 0.01 and
    /// then 0, while 0.75 becomes 0.5.
    /// </summary>
    static double ToDeadZoneBipolar(double value)
    {
        value = value * 2 - 1;
        if (value > -0.02f && value < 0.02f)
            return 0;
        return value;
    }

    /// <summary>
    /// Inverse of the stretch in ToDeadZoneBipolar outside its dead zone: -1 gives 0, 0 gives 0.5
    /// and 1 gives 1.
    /// </summary>
    static double ToUnipolar(double value)
    {
        return (value + 1) / 2;
    }

    #endregion
}
