/*
 * Hosts an on-screen piano keyboard with a bank selector and a capture toggle. It sends key
 * presses and sustain as MIDI into the on-screen keyboard device, and lights keys from the MIDI
 * that device reports. It also draws each route's key range as an editable bar over the keys,
 * writes drags back to that route, and keeps the visible octaves in step with the attached song's
 * keyboard state. Height is tracked per mode: the live Height belongs to the current mode, while
 * _Height (expanded) or _CompactHeight (compact) holds the other, so toggling restores it.
 * Commands for showing, hiding and display options reach the attributed methods through a
 * dispatcher built on this view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Topten.GuiKit;
using Topten.GuiKit.Styling;
using Topten.RichTextKit;
using Cantabile;


public sealed partial class KeyboardView : LinearLayout, IBooleanState
{
    /// <summary>
    /// Sets the expanded-mode limits; the compact height starts at 30 and waits in _CompactHeight
    /// until compact mode is entered.
    /// </summary>
    public KeyboardView() : base(Orientation.Vertical)
    {
        Width = AutoSize.FillParent;
        Height = 70;
        MinHeight = GetExpandedMinHeight();
        MaxHeight = 350;
        Padding = new EdgeInsets(0);
        _CompactHeight = 30;

        // The control bar owns the piano roll; all key and range work goes through _View, the same
        // instance.
        _ButtonContainer = new ControlBar();
        _View = _ButtonContainer.GetKeyboard();
        SubViews.Add(_ButtonContainer);

        // What reaches the on-screen keyboard device lights its keys; an engine stop or all sounds
        // off releases them all.
        AppHost.GetInstance().GetExtension<OnscreenKeyboardDevice>(null).MidiEventReceived += OnMidiShortMessageSent;
        AppHost.GetInstance().PortsDeactivated.AddAction(OnMidiShortMessageOut, 0);
        AppHost.GetInstance().allSoundsOffEvent.AddAction(ClearKeyRangeHighlights, 0);

        _View.NoteOn = PressNote;
        _View.NoteOff = PressNoteDefaultVelocity;
        _View.SustainOn = SustainOn;
        _View.SustainOff = SustainOff;
        // Octave changes made on the keyboard are stored in the song's keyboard state by
        // SetOctaveRange.
        _View.AddViewChanged(SetOctaveRange);

        // A range is moved and transposed live while it is dragged; the key range listeners hear
        // of it once, when the drag ends.
        _View.NoteMoved = (tag, startKey, endKey) =>
        {
            ((RouteConfig)tag).KeyRangeMin = startKey;
            ((RouteConfig)tag).KeyRangeMax = endKey;
        };
        // A range's Length carries the route's Transpose value, not a duration, so dragging the
        // length edits transposition.
        _View.NoteLengthChanged = (tag, length) => ((RouteConfig)tag).Transpose = length;
        _View.NoteEditFinished = tag => AppHost.GetInstance().ScheduleDeferredUpdate();
        // Activating a range opens the route dialog for the route stored in its Tag.
        _View.NoteActivated = tag => MidiRouteDialog.Show((RouteConfig)tag);

        // Key ranges are rebuilt from the route list each time the set list songs change.
        AppHost.GetInstance().setListSongsChanged.AddHandler(LoadKeyRanges, 0);

        // GetCommandTarget returns this dispatcher for any command name, so the [Command] and
        // [CommandState] methods below are reached through it.
        _CommandDispatcher = new CommandDispatcher(this);
    }

    public ICommandTarget GetCommandTarget(string cmd)
    {
        return _CommandDispatcher;
    }

    /// <summary>
    /// Builds one range per route, with Tag holding the route itself so every callback above can
    /// cast it back to RouteConfig.
    /// </summary>
    private void LoadKeyRanges(List<RouteConfig> lLayout)
    {
        // Colour: an explicit range colour wins; Auto falls back to the target object's colour, or
        // Default when the target is not found. Label: explicit text wins; otherwise the route
        // label, or null when there is no target.
        _View.SetNotes(lLayout.Select(x =>
        {
            var target = x.GetRoute().GetDocument().FindObject(x.GetTargetKind(), x.GetTargetName());
            return new PianoRollView.NoteData()
            {
                StartKey = x.KeyRangeMin,
                EndKey = x.KeyRangeMax,
                Length = x.Transpose,
                Color = x.GetKeyRangeColor() == BasicColor.Auto ? (target == null ? BasicColor.Default : target.Color) : x.GetKeyRangeColor(),
                Label = string.IsNullOrEmpty(x.GetKeyRangeText()) ? (target == null ? null : x.GetRouteLabel()) : x.GetKeyRangeText(),
                Tag = x,
            };
        }).ToList());

        // With no routes, range editing is switched off; ToggleKeyRangesState then also hides the
        // menu command.
        if (_View.GetNotes().Count == 0)
            SetKeyRangesVisible(false);
    }

    /// <summary>
    /// Shows the keyboard, turns range editing on and selects the range whose Tag is this route.
    /// </summary>
    public void ShowForKeyRange(RouteConfig lPlugin)
    {
        Gone = false;
        SetKeyRangesVisible(true);
        TakeFocus(false);
        _View.SelectNote(_View.FindNoteByTag(lPlugin));
    }

    /// <summary>
    /// True only when LoadKeyRanges produced a range for this route.
    /// </summary>
    public bool HasKeyRange(RouteConfig lPlugin)
    {
        return _View.FindNoteByTag(lPlugin) != null;
    }

    public Song GetDocument()
    {
        return _Song;
    }

    /// <summary>
    /// The handler is removed from the old song before the swap, so a detached song no longer moves
    /// this keyboard's range; a null value just detaches.
    /// </summary>
    public void AttachDocument(Song value)
    {
        if (_Song != null)
        {
            _Song.GetKeyboardState().RemoveChangedHandler(OnConfigFieldChanged);
        }


        _Song = value;

        if (_Song != null)
        {
            _Song.GetKeyboardState().AddChangedHandler(OnConfigFieldChanged);
            // Applies the new song's stored octaves at once instead of waiting for a change.
            OnConfigFieldChanged();
        }
    }

    private void OnConfigFieldChanged()
    {
        // Runs only while a song is attached, because the handler is registered only on a non-null
        // song.
        _View.SetRange(_Song.GetKeyboardState().ActiveOctaveA, _Song.GetKeyboardState().ActiveOctaveB);
    }

    public PianoRollView GetKeyboard()
    {
        return _View;
    }

    /// <summary>
    /// The bank chosen in the control bar is the MIDI channel used for every outgoing note and
    /// sustain message.
    /// </summary>
    private int GetChannel()
    {
         return MainWindow2.Instance.QuickController.GetMidiChannel();
    }


    /// <summary>
    /// Only note on, note off and controllers 123 (All Notes Off) and 120 (All Sound Off) are
    /// handled; data1 is the note number, and all other messages are ignored.
    /// </summary>
    private void OnMidiShortMessageSent(MidiMessage msg)
    {
        if (msg.IsNoteOn())
            _View.SetPitchPressed(msg.GetData1Value(), msg.GetChannel(), true);
        if (msg.IsNoteOff())
            _View.SetPitchPressed(msg.GetData1Value(), msg.GetChannel(), false);
        if (msg.IsControlChange() && (msg.GetControllerNumber() == 123 || msg.GetControllerNumber() == 120))
            _View.ReleaseAllKeys(false);
    }


    private void OnMidiShortMessageOut()
    {
        _View.ReleaseAllKeys(false);
    }

    // Show the menu
    protected override void OnContextMenu(PointerKind button, View target, Vector? position)
    {
        // With a pointer position in expanded mode, the menu opens only over the keys; a null
        // position or compact mode always gets the menu.
        if (position != null && !IsCompact() && !_View.IsOverKeyboard(position.Value))
            return;

        TakeFocus(true);


        // The items name commands that are handled by the [Command] methods below.
        var m = new Menu()
        {
            InitItems = new MenuBase[]
            {
                new MenuItem(Localizer.Translate("Find", null), "FindPlugin")
                {
                    Hidden = !AppEnvironment.IsFormatEnabled(FeatureFlag.JumpTo),
                },
                new MenuSeparator() { Hidden = !AppEnvironment.IsFormatEnabled(FeatureFlag.JumpTo) },
                new MenuItem(Localizer.Translate("CompactKeyboard", null), "view.compactOnscreenKeyboard")
                {
                    Hidden = !AppEnvironment.IsFormatEnabled(FeatureFlag.JumpTo),
                },
                new MenuItem(Localizer.Translate("ShowKeyRangeDescriptions", null), "view.showKeyRangeTitles")
                {
                    Hidden = !AppEnvironment.IsFormatEnabled(FeatureFlag.JumpTo),
                },
                new MenuItem(Localizer.Translate("ExtendedToolTips", null), "view.onscreenKeyboardShowMidiNoteNumber"),
                new MenuSeparator() {  Hidden = !AppEnvironment.IsFormatEnabled(FeatureFlag.JumpTo) },
                new MenuItem(Localizer.Translate("KeyRanges", null), "edit.KeyRanges")
            },
        };

        // With a range selected, route items are inserted at index 2, after Find and its
        // separator, and a positionless menu is anchored at the range's centre.
        var kr = _View.GetSelectedNote();
        if (kr != null)
        {
            if (position == null)
                position = _View.GetNoteRectangle(kr).Center;

            var lp = kr.Tag as RouteConfig;

            m.Items.InsertItems(2, new MenuBase[]
            {
                new MenuItem(string.Format(Localizer.Translate("EditPlugin", null), lp.GetName()))
                {
                    Clicked = (item) => MidiRouteDialog.Show(lp),
                },
                new MenuItem(Localizer.Translate("ResetKeyRange", null))
                {
                    Clicked = (item) =>
                    {
                        // Resetting spans the full MIDI note range 0–127.
                        lp.KeyRangeMin = 0;
                        lp.KeyRangeMax = 127;
                    },
                },
                new MenuItem(Localizer.Translate("RemoveFromKeyRange", null))
                {
                    Clicked = (item) =>
                    {
                        // Hides this route's range without removing the route.
                        lp.SetKeyRangeVisible(false);
                    },
                },
                new ColorMenu(lp, null, true, Localizer.Translate(StringDecoder.GetString(1410015961), null)),
                new MenuSeparator(),
            });
        }

        // Falls back to (5,5) when neither the pointer nor a selected range gave a position.
        TrackPopupMenu(m, position ?? new Vector(5,5), button);
    }

    bool IBooleanState.IsReady() => false;

    /// <summary>
    /// Exposes the song's keyboard state, or null with no song attached.
    /// </summary>
    object IBooleanState.GetState() => _Song?.GetKeyboardState();

    public bool IsCompact() => _View.GetCompactMode();
    /// <summary>
    /// The early return keeps repeated calls from overwriting the stored heights. Example: expanded
    /// at 120, compact at 30; entering compact stores 120 in _Height and sets Height to 30; if the
    /// strip is resized to 40 before leaving, _CompactHeight becomes 40 and Height returns to 120.
    /// </summary>
    public void SetCompact(bool value)
    {
        if (_View.GetCompactMode() == value)
            return;
        _View.SetCompactMode(value);
        _ButtonContainer.SetButtonsHidden(value);

        if (_View.GetCompactMode())
        {
            _Height = Height;
            Height = _CompactHeight;
            MinHeight = GetCompactMinHeight();
            // The zoom follows the saved expanded height, not the compact height.
            _View.SetZoom(_Height);
            // Range editing is off while compact and turned back on when expanding.
            _View.SetEditable(false);
        }
        else
        {
            _CompactHeight = Height;
            Height = _Height;
            MinHeight = GetExpandedMinHeight();
            _View.SetEditable(true);
        }
    }

    /// <summary>
    /// Showing key range titles is the view's fit-to-height setting.
    /// </summary>
    public bool IsShowingKeyRangeTitles()
    {
        return _View.GetFitToHeight();
    }

    public void SetShowKeyRangeTitles(bool value)
    {
        _View.SetFitToHeight(value);
    }


    public bool IsKeyRangesVisible() => _View.GetEditingNotes();

    public void SetKeyRangesVisible(bool value)
    {
        _View.SetEditingNotes(value);
    }

    /// <summary>
    /// The expanded height is the live Height when expanded, and the stored _Height otherwise.
    /// </summary>
    public double GetExpandedHeight()
    {
        if (IsCompact())
            return _Height;

        return Height;
    }

    public void SetExpandedHeight(double value)
    {
        // The zoom is updated in both modes; only the height target depends on the mode.
        _View.SetZoom(value);
        if (!IsCompact())
        {
            Height = value;
        }
        else
            _Height = value;
    }

    /// <summary>
    /// Mirror of GetExpandedHeight: the live Height when compact, otherwise the stored
    /// _CompactHeight.
    /// </summary>
    public double GetCollapsedHeight()
    {
        if (IsCompact())
            return Height;
        return _CompactHeight;
    }

    public void SetCollapsedHeight(double value)
    {
        if (IsCompact())
        {
            Height = value;
        }
        else
            _CompactHeight = value;
    }


    /// <summary>
    /// SetCompact swaps MinHeight between these two values as the mode changes.
    /// </summary>
    public float GetExpandedMinHeight() => 60;
    public float GetCompactMinHeight() => 20;


    [Command("view.onscreenKeyboard")]
    void ShowKeyboard()
    {
        Gone = false;
        TakeFocus(false);
    }

    [Command("view.hideOnscreenKeyboard")]
    void HideKeyboard()
    {
        // Focus moves to the main window's active panel once the keyboard is gone.
        Gone = true;
        MainWindow2.Instance.FocusActivePanel();
    }

    [Command("view.toggleOnscreenKeyboard")]
    void ToggleKeyboard()
    {
        if (Gone)
            ShowKeyboard();
        else
            HideKeyboard();
    }

    [Command("view.compactOnscreenKeyboard")]
    void ToggleKeyboardMode()
    {
        SetCompact(!IsCompact());
    }

    [CommandState("view.compactOnscreenKeyboard")]
    CommandState ToggleKeyboardModeState() => IsCompact() ? CommandState.Checked : CommandState.Unchecked;

    [Command("view.showKeyRangeTitles")]
    void ToggleKeyRangesTitles()
    {
        SetShowKeyRangeTitles(!IsShowingKeyRangeTitles());
    }

    [CommandState("view.showKeyRangeTitles")]
    CommandState ToggleKeyRangesTitlesState() => IsShowingKeyRangeTitles() ? CommandState.Checked : CommandState.Unchecked;


    [Command("view.onscreenKeyboardShowMidiNoteNumber")]
    void ToggleOnscreenKeyboardShowMidiNoteNumber()
    {
        GetKeyboard().SetShowNoteNames(!GetKeyboard().GetShowNoteNames());
    }

    [CommandState("view.onscreenKeyboardShowMidiNoteNumber")]
    CommandState ToggleOnscreenKeyboardShowMidiNoteNumberState()
    {
        return GetKeyboard().GetShowNoteNames() ? CommandState.Checked : CommandState.Unchecked;
    }


    [Command("edit.KeyRanges")]
    void ToggleKeyRanges()
    {
        SetKeyRangesVisible(!IsKeyRangesVisible());
    }

    /// <summary>
    /// Hidden while there are no ranges; otherwise the check mark follows editing mode.
    /// </summary>
    [CommandState("edit.KeyRanges")]
    CommandState ToggleKeyRangesState() => _View.GetNotes().Count == 0 ? CommandState.Hidden : IsKeyRangesVisible() ? CommandState.Checked : CommandState.Unchecked;


    /// <summary>
    /// Registered for all sounds off; releases every lit key.
    /// </summary>
    void ClearKeyRangeHighlights()
    {
        _View.ReleaseAllKeys(false);
    }

    void PressNote(int note, int velocity)
    {
        // Uses the piano roll's velocity, the current bank's channel and a zero timestamp.
        SendMidiMessage(MidiMessage.CreateNoteOn(GetChannel(), note, velocity, 0u));
    }

    void ReleaseNote(int note, int velocity)
    {
        SendMidiMessage(MidiMessage.CreateNoteOff(GetChannel(), note, velocity, 0u));
    }

    void PressNoteDefaultVelocity(int note)
    {
        SendMidiMessage(MidiMessage.CreateNoteOnDefaultVelocity(GetChannel(), note, 0u));
    }

    /// <summary>
    /// Played notes go into the on-screen keyboard device, as if from a MIDI keyboard.
    /// </summary>
    void SendMidiMessage(MidiMessage message)
    {
        AppHost.GetInstance().GetExtension<OnscreenKeyboardDevice>(null).Injector.SendMessage(message);
    }

    void SustainOn()
    {
        // Controller 64 is the MIDI sustain pedal: 127 is pedal down, and 0 in SustainOff is pedal
        // up.
        SendMidiMessage(MidiMessage.CreateControlChange(GetChannel(), 64, 127, 0u));
    }

    void SustainOff()
    {
        SendMidiMessage(MidiMessage.CreateControlChange(GetChannel(), 64, 0, 0u));
    }

    void SetOctaveRange()
    {
        // With no song attached, octave changes are not stored.
        if (_Song == null)
            return;
        _Song.GetKeyboardState().ActiveOctaveA = _View.GetRangeStart();
        _Song.GetKeyboardState().ActiveOctaveB = _View.GetRangeEnd();
    }


    /// <summary>
    /// Lays the piano roll over the whole bar and draws a small button strip over its bottom-right
    /// corner.
    /// </summary>
    private sealed class ControlBar : View
    {
        public ControlBar()
        {
            Width = AutoSize.FillParent;
            Height = AutoSize.FillParent;


            _Keyboard = new PianoRollView();
            SubViews.Add(_Keyboard);

            _Container = new LinearLayout()
            {
                Orientation = Orientation.Horizontal,
                RenderMode = RenderMode.Rasterized,
                ThemeClass = nameof(_Container),
                Padding = new EdgeInsets(5, 0, 0, 0),
                InitSubViews = new View[]
                {
                    _BankButton = new Button(string.Empty)
                    {
                        ThemeClass = nameof(_BankButton),
                        Width = AutoSize.WrapContent,
                        Height = AutoSize.FillParent,
                        MeasurementText = "99",
                        Padding = new EdgeInsets(1, 1 ,1, 0),
                        TrackPopup = TrackBankMenu,
                        TakesFocus = false,
                        MaxLines = 1,
                        MarginLeft = 5,
                        MarginRight = 5,
                    },
                    _HideButton = new Button(string.Empty)
                    {
                        ThemeClass = nameof(_HideButton),
                        Width = 20,
                        Height = AutoSize.FillParent,
                        Click = () => { MainWindow2.Instance.SetKeyboardCaptureState(!MainWindow2.Instance.IsKeyboardCaptureActive()); },
                        TooltipInfo = new ValueTooltipInfo(Localizer.Translate("ShowHideKeyboard", null), Localizer.Translate("ShowHideKeyboardHint", null))
                    },
                },
            };
            SubViews.Add(_Container);

            CurrentBankChanged();
            // The bank label follows channel changes, and the capture button is refreshed whenever
            // settings become dirty.
            MainWindow2.Instance.QuickController.ChannelChanged.AddAction(CurrentBankChanged, 0);
            MainWindow2.Instance.SettingsDirty.AddAction(UpdateCaptureButton, 0);
        }

        public PianoRollView GetKeyboard() => _Keyboard;

        public void SetButtonsHidden(bool value)
        {
            _Container.Gone = value;
        }

        protected override void OnGeometryChanged(GeometryFlag flags)
        {
            base.OnGeometryChanged(flags);
            // Any geometry change forces a new layout, so the strip stays in the corner.
            InvalidateLayout();
        }

        protected override void OnLayoutSubviews()
        {
            // The keyboard takes all visible bounds; the strip is measured unconstrained and
            // placed flush bottom-right. Example: bounds 800×70 with a 90×24 strip gives the
            // rectangle (710, 46, 90, 24).
            _Keyboard.FramePixels = VisibleBoundsPixels;
            var sz = _Container.Measure(DpiContent, MeasureKind.Preferred, int.MaxValue, int.MaxValue);
            _Container.Layout(new RectangleI(VisibleBoundsPixels.Width - sz.Width, VisibleBoundsPixels.Height - sz.Height, sz.Width, sz.Height), Gravity.BottomRight);
            base.OnLayoutSubviews();
        }

        void TrackBankMenu()
        {
            var m = new ListPopup<int>(Localizer.Translate("SelectBank", null));
            // Banks are shown as 1–16 for channel indices 0–15, and a choice passes the 0-based
            // index.
            m.SetFormatter((x) => string.Format(Localizer.Translate("BankX", null), x + 1));
            m.SetItemChosen((x) => MainWindow2.Instance.QuickController.SetMidiChannel2(x));
            m.AddItems(Enumerable.Range(0, 16));
            m.SelectIndex(MainWindow2.Instance.QuickController.GetMidiChannel());

            m.Track(_BankButton, Gravity.Top);
        }

        void CurrentBankChanged()
        {
            // Adds one so the label uses the same 1-based numbering as the bank menu.
            _BankButton.Text = string.Format(Localizer.Translate("BankX", null), MainWindow2.Instance.QuickController.GetMidiChannel() + 1);
        }

        void UpdateCaptureButton()
        {
            // The button's checked state mirrors whether keyboard capture is active.
            _HideButton.StateChecked = MainWindow2.Instance.IsKeyboardCaptureActive();
        }

        private readonly PianoRollView _Keyboard;
        readonly LinearLayout _Container;
        readonly Button _BankButton;
        readonly Button _HideButton;
    }

    private CommandDispatcher _CommandDispatcher;
    private Song _Song;
    private ControlBar _ButtonContainer;
    private PianoRollView _View;
    private double _Height;
    private double _CompactHeight;
}
