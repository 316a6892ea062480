/*
 * Builds one horizontal strip of controls for a single RackHost2 and keeps it in step with that
 * host. SetViewModel binds the host once, subscribes OnHostChanged to the host's changed event and
 * calls it at once, so every later host change repaints the name, state, run mode, gain, balance,
 * meter and custom buttons. User actions flow the other way: the handlers write to the host or its
 * rack, or go through the shared EditCommands2 object. OnRetireView unsubscribes and clears the
 * bound sources. The static SaveSong and PromptSaveIfNeeded decide whether a modified song may be
 * left, saving it when needed.
 */
using Cantabile;
using System;
using System.IO;
using System.Linq;
using Topten.GuiKit;

public sealed class SongPanelView : ThemedControl, IProvideCommandTarget, IBooleanState, IBlockSource
{
    /// <summary>
    /// Windows virtual-key code for Ctrl, read by OnSelectClick to choose between toggling one
    /// selection and solo selection.
    /// </summary>
    const int VK_CONTROL = 0x11;

    /// <summary>
    /// Single command target handed out for every source, bound to the host in SetViewModel and
    /// unbound in OnRetireView.
    /// </summary>
    EditCommands2 commands;
    ViewSelectButton viewSelectButton;
    RunModeButton runModeButton;
    TriStateCheckButton ShowSongOutputs;
    View PunchOut;
    DropDownButton PunchOutHandle;
    DropDownButton ShowSetListSongs;
    GainSlider gainSlider;
    KnobControl balanceKnob;
    InfoButton customButton1;
    InfoButton customButton2;
    InfoButton customButton3;
    /// <summary>
    /// Null until SetViewModel and again after OnRetireView; most handlers dereference it directly,
    /// so they expect a bound host.
    /// </summary>
    RackHost2 host;
    MeterView meter;
    TriStateIndicatorView inputIndicator;
    TriStateIndicatorView outputIndicator;
    DropDownButton captionButton;

    public SongPanelView() : base(StringDecoder.GetString(1410057566))
    {
        // The lambda defers the RackTabsPanel lookup to each call, instead of searching the
        // superview chain during construction, before this view has been placed anywhere.
        commands = new EditCommands2(() => SuperviewOfType<RackTabsPanel>(), null);

        // State selector: clicking opens ShowStatePopup, typing a number goes to
        // OnStateNumberEntered and renaming goes to OnEditState; it becomes ShowSetListSongs in
        // the view tree.
        var stateSelector = new EditCommandTarget(Localizer.Translate(StringDecoder.GetString(1410071402), null))
        {
            ThemeClass = StringDecoder.GetString(1409937963),
            InternalId = 7,
            TrackPopup = ShowStatePopup,
            QuickEntry = OnStateNumberEntered,
            TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409937978), null), Localizer.Translate(StringDecoder.GetString(1409937997), null)),
            Tag = new KeyedValues(null, new string[] { StringDecoder.GetString(1410066884), StringDecoder.GetString(1410066838), StringDecoder.GetString(1410049385), StringDecoder.GetString(1410049446) }),
        };
        stateSelector.SetRenameHandler(OnEditState);
        stateSelector.PointerLock = MainWindow2.Instance.TryReleasePointerLock;

        balanceKnob = new KnobControl();
        balanceKnob.Id = StringDecoder.GetString(1409999339);
        // Balance runs from 0 to 1. Its value and its double-click default are both set to 1, the
        // balance a new object starts with, so a reset returns it there.
        balanceKnob.SetValue(1);
        balanceKnob.SetDefaultValue(1);
        balanceKnob.SetLabel(null);
        balanceKnob.InternalId = 10;
        balanceKnob.ValueCommittedInternal = OnBalanceChanged;
        balanceKnob.SetMeasurementText(Localizer.Translate(StringDecoder.GetString(1409999357), null));
        balanceKnob.TextFormFunc = FormatBalance;
        balanceKnob.TextParseFunc = ParseBalance;
        balanceKnob.TooltipInfo = new ValueTooltipInfo(Localizer.Translate("Set List Gain", null), Localizer.Translate("Drag to adjust set list gain. Double click to reset.", null));
        balanceKnob.Tag = new KeyedValues(null, new string[] { StringDecoder.GetString(1409963336) });
        balanceKnob.SetTouchGuard(MainWindow2.Instance.TryReleasePointerLock);

        // Left to right: view-select and run controls, the name handle, the state selector, gain,
        // balance and custom buttons, then the meter and indicators, and finally the caption
        // button.
        InitSubViews = new View[]
            {
                new LinearLayout(Orientation.Horizontal)
                {
                    // Vertically centres the first group and packs it to the left.
                    Gravity=Gravity.CenterVertical|Gravity.Left,
                    InitSubViews=new View[]
                    {
                          new PassThroughView(),
                          viewSelectButton=new ViewSelectButton(),
                          PunchOut=new IconButton(StringDecoder.GetString(1409938363))
                          {
                              Enabled=false,
                          },
                          runModeButton=new RunModeButton()
                          {
                              RunModeRequested=OnRunModeRequested,
                              InternalId=3,
                              TooltipInfo=DefaultTooltip,
                              Tag=new KeyedValues(null, new string[] { StringDecoder.GetString(1410070184) }),
                              PointerLock = MainWindow2.Instance.TryReleasePointerLock,
                          },
                          ShowSongOutputs=new TriStateCheckButton()
                          {
                              Click=OnSelectClick,
                              InternalId=5,
                              TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409992662), null), Localizer.Translate(StringDecoder.GetString(1409962994), null)),
                              Tag=new KeyedValues(null, new string[] { "ShowSongOutputs", "StateChecked" }),
                              MarginLeft=22,
                              PointerLock = MainWindow2.Instance.TryReleasePointerLock,
                          },
                    }
                },
                PunchOutHandle=new DropDownButton(Localizer.Translate("Performance Name", null))
                {
                    InternalId=6,
                    ActsLikeMoveHandle=true,
                    ContextMenu = GetContextMenu,
                    KeyClick = OnHandleKeyClick,
                    DoubleClick = OnHandleDoubleClick,
                    TooltipInfo=new ValueTooltipInfo(Localizer.Translate("Performance Name", null), Localizer.Translate("Move view to reveal the set list or song selector", null))
                },
                ShowSetListSongs=stateSelector,
                new LinearLayout(Orientation.Horizontal)
                {
                    Gravity=Gravity.CenterVertical|Gravity.Left,
                    MarginLeft=27,
                    Spacing=3,
                    ShouldClip = true,
                    InitSubViews=new View[]
                    {
                        gainSlider=new GainSlider()
                        {
                            Title=Localizer.Translate("Save Set List", null),
                             InternalId=9,
                             ValueChanged=OnGainChanged,
                             TooltipInfo=new ValueTooltipInfo(Localizer.Translate("Save Set List", null), Localizer.Translate("Drage to adjust set list gain amount", null)),
                             Tag=new KeyedValues(null, new string[] { "SetListGain" }),
                             PointerLock = MainWindow2.Instance.TryReleasePointerLock,
                        },
                        balanceKnob,

                        customButton1=new InfoButton()
                        {
                            MarginLeft = 2,
                            InternalId=11,
                            Click=OnCustomButton1Click,
                            SelectionChanged=OnCustomButton1Changed,
                            Visible = AppEnvironment.IsFormatEnabled(FeatureFlag.CustomButtons),
                        },

                        customButton2=new InfoButton()
                        {
                            InternalId=12,
                            Click=OnCustomButton2Click,
                            SelectionChanged=OnCustomButton2Changed,
                            Visible = AppEnvironment.IsFormatEnabled(FeatureFlag.CustomButtons),
                        },

                        customButton3=new InfoButton()
                        {
                            InternalId=13,
                            Click=OnCustomButton3Click,
                            SelectionChanged=OnCustomButton3Changed,
                            Visible = AppEnvironment.IsFormatEnabled(FeatureFlag.CustomButtons),
                        },
                    }
                },

                new LinearLayout(Orientation.Horizontal)
                {
                    Gravity=Gravity.CenterVertical|Gravity.Left,
                    InitSubViews=new View[]
                    {
                        meter=new MeterView()
                        {
                            MarginRight=2,
                            MarginLeft=2,
                            Width = 100,
                            MaxHeight = 20,
                            TooltipInfo=new ValueTooltipInfo(Localizer.Translate("MIDI Panic", null), Localizer.Translate("Click to send all notes off, move all controllers to default value and reset sustain and after touch.", null)),
                        },
                        inputIndicator=new TriStateIndicatorView()
                        {
                            Width=AutoSize.WrapContent,
                            Height=AutoSize.WrapContent,
                            TooltipInfo = new ValueTooltipInfo(Localizer.Translate("Song Level Meter", null), Localizer.Translate("Meter showing the full level of incoming midi and audio. Click to reset.", null)),
                        },
                        outputIndicator=new TriStateIndicatorView()
                        {
                            Width=AutoSize.WrapContent,
                            Height=AutoSize.WrapContent,
                            TooltipInfo = new ValueTooltipInfo(Localizer.Translate("Song Gain", null), Localizer.Translate("Adjust gain for the selected song. Hold Ctrl to disable gain. Double click to reset.", null)),
                        },
                    }
                },

                captionButton = new DropDownButton(string.Empty)
                {
                    InternalId=13,
                    Click=OnEditCaption,
                    TooltipInfo = new ValueTooltipInfo(Localizer.Translate("Support", null), Localizer.Translate("Click to automatically open a support page for this performance", null)),
                    PointerLock = MainWindow2.Instance.TryReleasePointerLock,
                },
            };

        // The slider exists only once InitSubViews has been assigned, so its kind is
        // set after the tree is built.
        gainSlider.SetKind(ActivationMode2.Volume);
    }

    /// <summary>
    /// Static, so one tooltip instance is shared by every panel; the run-mode button uses it.
    /// </summary>
    public static TooltipInfo DefaultTooltip = new ValueTooltipInfo(Localizer.Translate("Status", null), Localizer.Translate("Contains the song and set list load/save buttons, open recent button and midi panic button.", null));

    public override string OnGetClassName() => "StatusBar";

    /// <summary>
    /// With no border, hides both the view-select button and the first PassThroughView in the tree.
    /// First throws if there is none, so the one added in the constructor must stay.
    /// </summary>
    protected override void OnShowBorderChanged()
    {
        viewSelectButton.Gone = !showBorder;
        AllSubViews(false).OfType<PassThroughView>().First().Gone = !showBorder;
        base.OnShowBorderChanged();
    }



    /// <summary>
    /// The source is ignored; every caller gets the same commands object.
    /// </summary>
    ICommandTarget IProvideCommandTarget.GetCommandTarget(string source)
    {
        return commands;
    }


    // Called when the host object changes
    private void OnHostChanged()
    {
        // An unsaved host gets a trailing asterisk, so "Verse" shows as "Verse*".
        string displayName = host.GetDisplayName();

        if (host.HasUnsavedChanges())
        {
            displayName += "*";
        }

        // The pop-out state drives both the checked look and which of two tooltips PunchOut shows.
        PunchOut.StateChecked = host.IsPoppedOut();
        if (host.IsPoppedOut())
            PunchOut.TooltipInfo = new ValueTooltipInfo(Localizer.Translate("Song Outputs", null), Localizer.Translate("Click to hide the set list and song outputs editors and return to the performance display", null));
        else
            PunchOut.TooltipInfo = new ValueTooltipInfo(Localizer.Translate("Punch Out", null), Localizer.Translate("Click to reveal the actions of the currently active song", null));

        ShowSongOutputs.SetState(host.GetSelectionState());
        SetHighlighted(host.IsSuspended());
        SetBackgroundColor(host.Color);
        viewSelectButton.StateChecked = host.IsActive();

        PunchOutHandle.Text = displayName;

        // Three cases: with a current rack state the text reads "program: name" (e.g. "5: Intro");
        // otherwise a non-empty RackState string shows as "Rack: value"; otherwise the text is
        // empty.
        if (host.GetRack() != null && host.GetRack().GetCurrentState() != null)
        {
            ShowSetListSongs.Text = string.Format("{0}: {1}", ProgramNumbers.Format(host.GetRack().GetCurrentState().GetBankedProgramNumber()), host.GetRack().GetCurrentState().GetName());
        }
        else if (!string.IsNullOrEmpty(host.RackState))
        {
            ShowSetListSongs.Text = string.Format("Rack: {0}", host.RackState);
        }
        else
        {
            ShowSetListSongs.Text = string.Empty;
        }

        // The "bomb" theme marks a host that is song controller over a song-controlled rack. The
        // else branch restores the class set in the constructor, so the marking clears when either
        // condition stops holding.
        if (host.IsSongController() && host.GetRack() != null && host.GetRack().SongControlled)
        {
            ShowSetListSongs.ThemeClass = "bomb";
        }
        else
        {
            ShowSetListSongs.ThemeClass = StringDecoder.GetString(1409937963);
        }

        // Only Running is passed through. Any other run mode shows as Suspended.
        runModeButton.SetRunMode(host.GetRunMode() == RunMode.Running ? RunMode.Running : RunMode.Suspended);
        runModeButton.StateDisabled = !host.CanGoLive();
        runModeButton.SetStateError(host.HasLoadError());

        // The meter source is re-read on every change, so a new audio buffer from the host is
        // picked up.
        meter.SetSource(host.GetAudioBuffer());

        balanceKnob.SetValue(host.GetSendBalance());
        gainSlider.Value = host.Gain;

        // An empty or null caption falls back to a fixed placeholder text.
        captionButton.Text = string.IsNullOrEmpty(host.GetCaption()) ? StringDecoder.GetString(1410057326) : host.GetCaption();

        // The three custom buttons map to rack slots 0, 1 and 2 in order.
        UpdateCustomButton(customButton1, 0);
        UpdateCustomButton(customButton2, 1);
        UpdateCustomButton(customButton3, 2);
    }

    /// <summary>
    /// With no rack, null is passed, so the button gets no info.
    /// </summary>
    private void UpdateCustomButton(InfoButton button, int index)
    {
        button.SetInfo(host.GetRack()?.GetCustomButton(index));
    }

    /// <summary>
    /// Writes the slot and marks the host modified with RackCustomButton as the source. Unlike the
    /// click handlers, this needs a rack, because GetRack is not null-checked.
    /// </summary>
    private void StoreCustomButton(int index, AudioMidiRack.CustomButton button)
    {
        host.GetRack().SetCustomButton(index, button);
        host.MarkModified(false, Cantabile.Racks.ModifySource.RackCustomButton);
    }

    /// <summary>
    /// Detaching OnHostChanged stops the host from calling into a retired view. Clearing host also
    /// lets SetViewModel's once-only check accept a new host.
    /// </summary>
    protected override void OnRetireView()
    {
        if (host != null)
        {
            host.GetChangedEvent().RemoveAction(OnHostChanged);
            host = null;
            commands.SetHost(null);
            meter.SetSource(null);
            inputIndicator.StateProvider = null;
            outputIndicator.StateProvider = null;
        }
        base.OnRetireView();
    }

    protected override void OnSuperviewChanged()
    {
        base.OnSuperviewChanged();
    }

    #region Click Handlers

    /// <summary>
    /// Focus is taken before the menu refresh, so the refreshed menu follows this panel.
    /// </summary>
    private void OnHandleKeyClick()
    {
        TakeFocus(true);
        commands.RefreshMenu();
    }

    /// <summary>
    /// Double-click runs the same delegate stored as the handle's KeyClick, currently
    /// OnHandleKeyClick.
    /// </summary>
    private void OnHandleDoubleClick()
    {
        PunchOutHandle.KeyClick.Invoke();
    }

    private void OnGainChanged()
    {
        // The slider value is narrowed to float for the host.
        host.Gain = (float)gainSlider.Value;
    }

    /// <summary>
    /// Wired to ValueCommittedInternal, so the host gets the committed value, for example on
    /// release, rather than every intermediate drag value.
    /// </summary>
    private void OnBalanceChanged(double value)
    {
        host.SetSendBalance((float)value);
    }

    private void OnCustomButton1Click()
    {
        // Does nothing when the host has no rack.
        host.GetRack()?.PressButton(0);
    }

    private void OnCustomButton2Click()
    {
        host.GetRack()?.PressButton(1);
    }

    private void OnCustomButton3Click()
    {
        host.GetRack()?.PressButton(2);
    }

    private void OnCustomButton1Changed()
    {
        // Saves the button's new info into the matching rack slot; slots 1 and 2 follow below.
        StoreCustomButton(0, customButton1.GetInfo());
    }

    private void OnCustomButton2Changed()
    {
        StoreCustomButton(1, customButton2.GetInfo());
    }

    private void OnCustomButton3Changed()
    {
        StoreCustomButton(2, customButton3.GetInfo());
    }

    #endregion

    /// <summary>
    /// Binds the host once and sets everything up in order. The commands and indicators are bound,
    /// the changed handler is subscribed, then OnHostChanged fills the view. Button and slider
    /// visibility is set last. This gain-slider visibility is decided only here; OnHostChanged does
    /// not update it.
    /// </summary>
    public void SetViewModel(RackHost2 value)
    {
        // A second call while a host is bound throws; a call after OnRetireView is accepted.
        if (host != null)
            throw new InvalidOperationException("Host alerady set, can't set twice");

        host = value;
        commands.SetHost(value);
        DebugName = host.GetDisplayName();
        inputIndicator.StateProvider = host.GetInputState;
        outputIndicator.StateProvider = host.GetOutputState;

        // Monitor for changes to update view
        host.GetChangedEvent().AddAction(OnHostChanged, 0);

        // Get initial view state
        OnHostChanged();
        // The expand check applies only when a border is shown; otherwise OnShowBorderChanged has
        // already hidden the button.
        if (showBorder)
            viewSelectButton.Visible = host.CanExpand();

        // Show/hide set list gain depending on whether perofrmance is song controlled
        gainSlider.Visible = host.GetRack() != null && host.GetRack().SongControlled;
    }

    /// <summary>
    /// Saves to the song's own path. On any exception it shows an error with the path and returns
    /// false instead of rethrowing, so callers only need the result.
    /// </summary>
    public static bool SaveSong(AudioMidiRack file)
    {
        try
        {
            file.SaveFile(file.GetFilePath(), true);
            return true;
        }
        catch (Exception ex)
        {
            MessageBox.Error(string.Format(Localizer.Translate("Failed to save the song file '{0}':", null), file.GetFilePath()), ex);
            return false;
        }

    }

    /// <summary>
    /// Returns true when the caller may go on replacing the song, and false to abort. A null or
    /// unmodified song always returns true.
    /// </summary>
    public static bool PromptSaveIfNeeded(AudioMidiRack file, LoadTarget which)
    {
        if (file == null)
            return true;

        if (!file.IsModified())
            return true;

        var autoSave = MainWindow2.Instance.AutoSaveSongs;
        // MIDI and set-list loads use their own auto-save settings; any other target keeps the
        // general one.
        switch (which)
        {
            case LoadTarget.MidiFileRequestSave:
                autoSave = MainWindow2.Instance.AutoSaveSongsFromMidi;
                break;

            case LoadTarget.SetListRequestSave:
                autoSave = MainWindow2.Instance.AutoSaveSongsFromSetList;
                break;
        }

        // The setting is a nullable bool. True saves without asking, false goes on without saving,
        // and null asks the user.
        if (autoSave != null)
        {
            // No prompt
            if (!autoSave.Value)
                return true;

            // Auto save
            return SaveSong(file);
        }
        else
        {
            // Prompt...
            var result = MessageBox.PromptYesNoCancel(string.Format(Localizer.Translate("The song '{0}' has unsaved changes. Do you want to save them?", null), Path.GetFileNameWithoutExtension(file.GetFilePath())));
            // Yes returns the save result, so a failed save also aborts. No goes on without
            // saving. Any other answer, such as Cancel, aborts.
            switch (result)
            {
                case MessageBox.Result.Yes:
                    return SaveSong(file);

                case MessageBox.Result.No:
                    return true;

                default:
                    return false;
            }
        }
    }

    private void ToggleRunMode()
    {
        // Running becomes Suspended, and any other mode becomes Running; the change goes through
        // the commands object, not straight to the host.
        commands.SetRunMode(host.GetRunMode() == RunMode.Running ? RunMode.Suspended : RunMode.Running);
    }

    /// <summary>
    /// The requested mode is ignored; a request always toggles.
    /// </summary>
    private void OnRunModeRequested(RunMode mode)
    {
        ToggleRunMode();
    }

    /// <summary>
    /// Ctrl-click flips only this host's selection. A plain click selects this host exclusively, or
    /// deselects it when it was already selected.
    /// </summary>
    private void OnSelectClick()
    {
        if (Keyboard.IsKeyPressed(VK_CONTROL))
        {
            host.SetSelected(!host.IsSelected());
            return;
        }

        host.GetDocument().SetSoloExclusive(host, !host.IsSelected());
    }

    private Menu GetContextMenu()
    {
        return commands.CreateMenu(false, null);
    }

    /// <summary>
    /// Lists state indices 0 to Count-1 and formats each as "program: name" through the formatter.
    /// Nothing opens without a rack.
    /// </summary>
    private void ShowStatePopup()
    {
        if (host.GetRack() == null)
            return;

        var popup = new ListPopup<int>(Localizer.Translate(StringDecoder.GetString(1409939265), null));
        popup.SetFormatter(index =>
        {
            return string.Format("{0}: {1}", ProgramNumbers.Format(host.GetRack().GetStateList()[index].GetBankedProgramNumber()), host.GetRack().GetStateList()[index].GetName());
        });
        popup.SetItemChosen(OnStateChosen);
        popup.AddItems(Enumerable.Range(0, host.GetRack().GetStateList().Count));
        // Pre-selects the rack's current state by its position in the state list.
        popup.SelectIndex(host.GetRack().GetStateList().IndexOf(host.GetRack().GetCurrentState()));

        // The song-controller checkbox appears only when the feature flag is on and the rack is
        // song controlled.
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.SongControlledStates) && host.GetRack().SongControlled)
        {
            // Declared first so the Click delegate can capture the variable that the initializer
            // then assigns.
            CheckBox songControlCheckbox = null;
            popup.SetTopView(new LinearLayout(Orientation.Horizontal)
            {
                Width = AutoSize.FillParent,
                Height = AutoSize.WrapContent,
                Spacing = 5,
                InitSubViews = new View[]
                {
                    songControlCheckbox = new CheckBox(Localizer.Translate("EnableSongControlled", null))
                    {
                        Width=AutoSize.FillParent,
                        StateChecked = host.IsSongController(),
                        Click=delegate {
                            host.SetSongController(songControlCheckbox.Checked);
                        }
                    },
                }
            });
        }

        // The popup opens above the state selector button.
        popup.Track(ShowSetListSongs, Gravity.Top);
    }

    /// <summary>
    /// Returns false when the text is not a program number, there is no rack, or no state has that
    /// id. Otherwise it loads the state instantly and returns true.
    /// </summary>
    private bool OnStateNumberEntered(string text)
    {
        int number = 0;
        if (!ProgramNumbers.TryParse(text, out number))
            return false;

        if (host.GetRack() == null)
            return false;

        RackState state = host.GetRack().FindStateById(number);
        if (state == null)
            return false;

        host.GetRack().LoadState(state, LoadMode.Instant, null);
        return true;
    }

    private void OnStateChosen(int index)
    {
        // The index comes from the popup items, which are positions in the same state list.
        host.GetRack().LoadState(host.GetRack().GetStateList()[index], LoadMode.Instant, null);
    }

    private void OnEditState()
    {
        // Returns quietly when there is no host, rack or current state.
        RackState state = host?.GetRack()?.GetCurrentState();
        if (state == null)
            return;

        StatePanel.EditState(host.GetRack(), state);
    }

    private void OnEditCaption()
    {
        var dialog = new TextInputDialog(host.GetCaption());
        // Only a confirmed dialog changes the caption; cancelling leaves it as it was.
        if (dialog.DoModal())
        {
            host.SetCaption(dialog.GetText());
        }
    }

    /// <summary>
    /// Always reports not ready, and hands out the bound host, possibly null, as the state.
    /// </summary>
    bool IBooleanState.IsReady() { return false; }
    object IBooleanState.GetState() { return host; }

    public IAliasable GetBlock()
    {
        // A null host gives null; a host that does not implement IBlockProvider would make the
        // cast throw.
        return ((IBlockProvider)host)?.GetBlock();
    }

    private RackTabsPanel GetTabsPanel() => SuperviewOfType<RackTabsPanel>();

    /// <summary>
    /// Maps balance 0..1 to text. The two ends use fixed strings; in between both shares are
    /// formatted as percentages, so 0.25 passes 75 and 25 to the format.
    /// </summary>
    private static string FormatBalance(double value)
    {
        if (value == 0)
            return Localizer.Translate(StringDecoder.GetString(1409999188), null);

        if (value == 1)
            return Localizer.Translate(StringDecoder.GetString(1409999207), null);

        return string.Format(Localizer.Translate(StringDecoder.GetString(1409999218), null), (1 - value) * 100, value * 100);
    }

    private static double ParseBalance(string text)
    {
        // Reads a percentage back into 0..1, so "25" gives 0.25. double.Parse uses the current
        // culture and throws on text it cannot read.
        return double.Parse(text) / 100;
    }
}
