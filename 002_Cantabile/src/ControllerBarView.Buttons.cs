/*
 * Defines the controller bar's custom buttons and the object its layouts are saved and restored
 * through. A CustomButton can run a command or send MIDI through the on-screen keyboard device, as
 * a plain button, a momentary button, a toggle button or a slider, and it can show incoming MIDI.
 * HoldableButton turns pressed-state changes into separate press and release callbacks, which the
 * momentary style uses. LayoutState reads and writes the parent bar's fields through JSON-tagged
 * properties, so serializing it captures the bar and parsing into it rebuilds the bar.
 */
global using ControllerBar = ControllerBarView;
using Topten.GuiKit;
using System;
using Topten.JsonKit;
using System.Collections.Generic;
using System.Linq;
using Cantabile;
using Cantabile.Core;

public sealed partial class ControllerBarView : LockableSplitter
{
    #region Components

    /// <summary>
    /// Inner button of a CustomButton: it raises PressedAction and ReleasedAction on pressed-state
    /// edges, and stretches every child view over its visible area.
    /// </summary>
    sealed class HoldableButton : DynamicButton
    {
        /// <summary>
        /// Last pressed state seen, so each callback fires once per transition, not on every
        /// control-state change.
        /// </summary>
        bool _wasPressed;
        /// <summary>
        /// Invoked without a null check, so both actions must be assigned before the button can be
        /// pressed.
        /// </summary>
        public Action PressedAction;
        public Action ReleasedAction;

        public HoldableButton() : base(null)
        {
        }

        protected override void OnControlStateChanged(ControlState state)
        {
            base.OnControlStateChanged(state);
            // Hover or focus changes also land here; comparing with the stored flag ignores those.
            if (StatePressed != _wasPressed)
            {
                _wasPressed = StatePressed;
                if (StatePressed)
                {
                    PressedAction();
                    return;
                }
                ReleasedAction();
            }
        }

        protected override void OnLayoutSubviews()
        {
            foreach (View v in SubViews)
            {
                // Keeps the slider child over the full button face.
                v.FramePixels = VisibleBoundsPixels;
            }
            base.OnLayoutSubviews();
        }
    }

    public sealed partial class CustomButton : ButtonFrame, IColored
    {
        /// <summary>
        /// Name callers use to find this button through FindButtonByBinding.
        /// </summary>
        string _bindingName;
        string _command;
        MidiCompositeEventKind _midiEventKind;
        int _midiChannel;
        int _midiController;
        int _midiValueMin;
        int _midiValueMax;
        CustomButtonStyle _interactionStyle;
        /// <summary>
        /// Set while SetControlValue runs, so the slider's own change event and MIDI echoes do not
        /// start another send.
        /// </summary>
        bool _blockMidiFeedback;
        /// <summary>
        /// Holds the last value given to SetControlValue; GetSlotIndex returns it.
        /// </summary>
        int _slotIndex;
        public PrioritizedEvent ClickedNotifier;
        public PrioritizedEvent ReleasedNotifier;
        public PrioritizedEvent CommandNotifier;
        public PrioritizedEvent valueNotifier;
        /// <summary>
        /// Last value sent by slider dragging; -1 means nothing sent yet, so the first value always
        /// goes out.
        /// </summary>
        int _lastExecuteValue;
        public PrioritizedEvent colorNotifier;
        BasicColor _color;

        BoundTextView _tipLabel;
        DynamicButton _button;
        GainSlider _slider;

        public CustomButton()
        {
            ClickedNotifier = new PrioritizedEvent();
            ReleasedNotifier = new PrioritizedEvent();
            CommandNotifier = new PrioritizedEvent();
            valueNotifier = new PrioritizedEvent();
            // Any rounded slider value differs from -1, so the first change after construction is
            // sent.
            _lastExecuteValue = -1;
            colorNotifier = new PrioritizedEvent();
            MinWidth = 40;
            Width = 70;
            TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410052013), null), Localizer.Translate(StringDecoder.GetString(1410052036), null));

            InitSubViews = [
                (_tipLabel = new BoundTextView(null) {
                    ThemeClass = StringDecoder.GetString(1410052082),
                    Width = AutoSize.FillParent
                }),
                (_button = new HoldableButton()
                {
                    ThemeClass = StringDecoder.GetString(1410052093),
                    Width = AutoSize.FillParent,
                    Height = AutoSize.FillParent,
                    TakesFocus = false,
                    InitSubViews = [
                        (_slider = new GainSlider() {
                            RenderAlignment = Gravity.Center,
                            Gone = true,
                            ValueChanged = ControllerSliderChanged,
                            FormatValue = x=>Math.Round(x).ToString(),
                            ValueToPosition=x=>MidiValueMax == MidiValueMin ?  0 : (x - MidiValueMin) / (MidiValueMax - MidiValueMin),
                            PositionToValue=x=>MidiValueMax == MidiValueMin ? MidiValueMin : MidiValueMin + Math.Round(x * (MidiValueMax - MidiValueMin)),
                            ShowValueOnChange = false,
                            Title = StringDecoder.GetString(1410051599),
                            TooltipInfo = new ValueTooltipInfo(null, Localizer.Translate(StringDecoder.GetString(1410055919), null))
                        }),
                    ],
                    Click = HandleClick,
                    PressedAction = () =>
                    {
                        // A momentary button sends the maximum while held and the minimum on
                        // release, as if it were a key.
                        if (InteractionStyle == CustomButtonStyle.MomentaryButton)
                            SetControlValue(MidiValueMax, true);
                        ClickedNotifier.Invoke();
                    },
                    ReleasedAction = () =>
                    {
                        if (InteractionStyle == CustomButtonStyle.MomentaryButton)
                            SetControlValue(MidiValueMin, true);
                        ReleasedNotifier.Invoke();
                    },
                })
            ];
        }

        /// <summary>
        /// Shows an incoming MIDI event when it matches this button's settings; it never sends
        /// anything back.
        /// </summary>
        public void HandleMidiEvent(MidiCompositeEvent2 e)
        {
            // Drops the echo of a message this button is sending right now.
            if (_blockMidiFeedback)
                return;

            // Rejects the event when the kind differs, when a kind that carries a channel comes in
            // on another channel, or when a kind with a non-zero range size names another
            // controller number in e.Value.
            if ((MidiCompositeEvent2.HasUnitSuffix(e.Kind) && e.Channel != MidiChannel) ||
                e.Kind != MidiEventKind ||
                (e.Value != MidiController && MidiCompositeEvent2.GetRangeSize(e.Kind) != 0))
                return;

            // send is false: the value is shown only and not sent again.
            SetControlValue(e.Parameter, false);
        }

        /// <summary>
        /// Rebuilds the slider's tick marks for the current range. With min 0 and max 127, the
        /// middle tick is (127 + 0) / 2 + 1 = 64; with equal ends only the two end ticks are added.
        /// </summary>
        void Refresh()
        {
            _slider.InplaceTicks.Clear();
            _slider.InplaceTicks.Add(new Topten.GuiKit.Slider.Tick() { Value = MidiValueMin, Title = _midiValueMin.ToString(), Major = true });
            _slider.InplaceTicks.Add(new Topten.GuiKit.Slider.Tick() { Value = MidiValueMax, Title = _midiValueMax.ToString(), Major = true });
            if (_midiValueMin != _midiValueMax)
            {
                int mid = (_midiValueMax + _midiValueMin) / 2 + 1;
                _slider.InplaceTicks.Add(new Topten.GuiKit.Slider.Tick() { Value = mid, Title = mid.ToString(), Major = true });
            }
        }

        /// <summary>
        /// Click handler. A set Command takes precedence and returns early, so CommandNotifier is
        /// not raised for command buttons.
        /// </summary>
        public void HandleClick()
        {
            if (Command != null)
            {
                MainWindow2.Instance.GetMainCommandTarget().ExecuteCommand(Command, null);
                return;
            }

            // Momentary buttons are left out here because their values come from the press and
            // release actions.
            if (InteractionStyle == CustomButtonStyle.Button)
                SetControlValue(MidiValueMax, true);
            else if (InteractionStyle == CustomButtonStyle.ToggleButton)
                SetControlValue(_button.StateChecked ? MidiValueMin : MidiValueMax, true);
            CommandNotifier?.Invoke();
        }

        public int GetSlotIndex()
        {
            return _slotIndex;
        }

        /// <summary>
        /// Shows a value (checked only on the maximum, or the slider position) and, when send is
        /// set, sends it through the on-screen keyboard device. Its echo is dropped while
        /// _blockMidiFeedback is set.
        /// </summary>
        public void SetControlValue(int value, bool send)
        {
            // Stored before anything else so GetSlotIndex reflects this value even if sending
            // throws.
            _slotIndex = value;
            _blockMidiFeedback = true;
            try
            {
                // For the two-state styles only the maximum counts as checked, so any other value,
                // such as an incoming 64 with max 127, shows unchecked.
                if (InteractionStyle == CustomButtonStyle.MomentaryButton || InteractionStyle == CustomButtonStyle.ToggleButton)
                    _button.StateChecked = value == MidiValueMax;
                else if (InteractionStyle == CustomButtonStyle.Slider)
                    _slider.Value = value;

                if (send)
                    AppHost.GetInstance().GetExtension<OnscreenKeyboardDevice>(null).Injector.SendMessage(MidiEventKind, MidiChannel, MidiController, -1, value, 0);
            }
            finally
            {
                // Reset in finally so an exception while sending cannot leave the button deaf to
                // MIDI and slider input.
                _blockMidiFeedback = false;
            }
            valueNotifier.Invoke();
        }

        /// <summary>
        /// Slider ValueChanged handler: turns the user's drag into sends, one per distinct integer
        /// value.
        /// </summary>
        void ControllerSliderChanged()
        {
            if (_blockMidiFeedback)
                return;

            // The slider works in doubles; rounding means moving from 63.6 to 64.2 sends 64 only
            // once.
            int v = (int)Math.Round(_slider.Value);
            if (v == _lastExecuteValue)
                return;
            _lastExecuteValue = v;

            SetControlValue(v, true);
        }

        [Json("BindingName")]
        public string BindingName
        {
            get => _bindingName;
            set => _bindingName = value;
        }

        [Json("Width")]
        public new double Width
        {
            get => base.Width;
            set => base.Width = value;
        }

        [Json("TipText")]
        public string TipText
        {
            // TipText lives in the label itself, so there is no backing field.
            get => _tipLabel.GetText();
            set
            {
                _tipLabel.SetText(value);
                // An empty or null tip hides the label and gives the button area its space.
                _tipLabel.Gone = string.IsNullOrEmpty(value);
            }
        }

        [Json("CaptionText")]
        public string CaptionText
        {
            get => _button.FormatString;
            set
            {
                _button.FormatString = value;
                // The slider shows its value while changing only when a caption exists and does
                // not contain that StringDecoder string.
                _slider.ShowValueOnChange = value != null && !value.Contains(StringDecoder.GetString(1410051610));
            }
        }

        [Json("Command")]
        public string Command
        {
            get => _command;
            set => _command = value;
        }

        [Json("MidiEventKind")]
        public MidiCompositeEventKind MidiEventKind
        {
            get => _midiEventKind;
            set => _midiEventKind = value;
        }

        [Json("MidiChannel")]
        public int MidiChannel
        {
            get => _midiChannel;
            set => _midiChannel = value;
        }

        [Json("MidiController")]
        public int MidiController
        {
            get => _midiController;
            set => _midiController = value;
        }

        [Json("MidiValueMin")]
        public int MidiValueMin
        {
            get => _midiValueMin;
            set
            {
                // Each bound change rebuilds the ticks, so both ends must be set before the ticks
                // are final.
                _midiValueMin = value;
                Refresh();
            }
        }

        [Json("MidiValueMax")]
        public int MidiValueMax
        {
            get => _midiValueMax;
            set
            {
                _midiValueMax = value;
                Refresh();
            }
        }

        [Json("AutoHomeValue")]
        public int? AutoHomeValue
        {
            // Null means the slider does not return home; otherwise the home value is reported as
            // an int.
            get => _slider.AutoHome ? (int)_slider.HomeValue : null;
            set
            {
                _slider.AutoHome = value.HasValue;
                if (value.HasValue)
                {
                    // The slider is moved to the home value at once as well as remembering it.
                    _slider.Value = value.Value;
                    _slider.HomeValue = value.Value;
                }
                else
                {
                    // Uses the minimum as it is at this moment; a later MidiValueMin change does
                    // not move the home value.
                    _slider.HomeValue = _midiValueMin;
                }
            }
        }

        [Json("InteractionStyle")]
        public CustomButtonStyle InteractionStyle
        {
            get => _interactionStyle;
            set
            {
                _interactionStyle = value;
                // The slider is visible only in Slider style; other styles show the plain button.
                _slider.Gone = value != CustomButtonStyle.Slider;
                // Clearing the checked state and the sent-value memory keeps state from the old
                // style from showing in the new one.
                _button.StateChecked = false;
                _lastExecuteValue = -1;
            }
        }

        [Json("color")]
        public BasicColor Color
        {
            get => _color;
            set
            {
                _color = value;
                UpdateColor();
                // Raised after the background is updated, so listeners see the new colour applied.
                colorNotifier?.Invoke();
            }
        }

        /// <summary>
        /// Applies the chosen preset colour as the background, or clears it for Auto so the theme
        /// background shows through. The enum value indexes the faded colours directly.
        /// </summary>
        void UpdateColor()
        {
            if (_color == BasicColor.Auto)
                Background = null;
            else
                Background = ColorScheme.fadedColors[(int)_color];
        }

        protected override void OnBroadcast(object data)
        {
            // Only an int broadcast of 1 re-applies the colour; every other broadcast is ignored.
            if (data is int && (int)data == 1)
                UpdateColor();
        }

        protected override void OnLayoutSubviews()
        {
            base.OnLayoutSubviews();
            // Runs after the base layout so the button's bounds are final before the slider is
            // placed over them.
            _slider.Frame = _button.VisibleBounds;
        }

        /// <summary>
        /// Opens the edit dialog on this button; callers insert it or raise ChangeNotifier only
        /// when this returns true.
        /// </summary>
        public bool ShowEditor()
        {
            ButtonEditDialog dlg = new ButtonEditDialog(this);
            return dlg.DoModal();
        }
    }
    #endregion
}

public sealed partial class ControllerBarView : LockableSplitter
{
    /// <summary>
    /// JSON surrogate for a bar layout. It stores nothing itself: each property reads or writes the
    /// parent's views live, so Json.Format captures the bar and ReparseInto or ParseFileInto
    /// rebuilds it.
    /// </summary>
    public sealed class LayoutState
    {
        ControllerBarView _parent;

        public LayoutState(ControllerBarView c)
        {
            _parent = c;
        }

        [Json("customButtons")]
        List<CustomButton> Buttons
        {
            // A fresh list each time, in on-screen order; the trailing stretch view is not a
            // CustomButton and is skipped.
            get => _parent._buttonContainer.SubViews.OfType<CustomButton>().ToList();
            set
            {
                // Replaces all buttons at once, then adds the stretch view back, which must stay
                // last for the insert and move logic in the bar.
                _parent._buttonContainer.InitSubViews = value.ToArray<View>();
                _parent._buttonContainer.SubViews.Add(new View() { Width = AutoSize.FillParent });
                _parent._buttonContainer.InvalidateLayout();
                // Tells listeners the buttons changed, as any other edit does.
                _parent.ChangeNotifier.Invoke();
            }
        }

        [Json("transposeVisible")]
        bool TransposeVisible
        {
            // Visibility is stored as the inverse of Gone, so true in JSON means shown.
            get => !_parent._containerTransposeLabel.Gone;
            set => _parent._containerTransposeLabel.Gone = !value;
        }

        [Json("transposeWidth")]
        double TransposeWidth
        {
            get => _parent._containerTransposeLabel.Width;
            set => _parent._containerTransposeLabel.Width = value;
        }

        [Json("recordVisible")]
        bool RecordVisible
        {
            get => !_parent._buttonRecord.Gone;
            set => _parent._buttonRecord.Gone = !value;
        }

        [Json("playVisible")]
        bool PlayVisible
        {
            get => !_parent._buttonPlay.Gone;
            set => _parent._buttonPlay.Gone = !value;
        }

        [Json("pauseVisible")]
        bool PauseVisible
        {
            get => !_parent._buttonPause.Gone;
            set => _parent._buttonPause.Gone = !value;
        }

        [Json("stopVisible")]
        bool StopVisible
        {
            get => !_parent._buttonStop.Gone;
            set => _parent._buttonStop.Gone = !value;
        }

        [Json("loopModeVisible")]
        bool LoopModeVisible
        {
            get => !_parent._comboLoopMode.Gone;
            set => _parent._comboLoopMode.Gone = !value;
        }

        [Json("tempoVisible")]
        bool TempoVisible
        {
            get => !_parent._containerTempoLabel.Gone;
            set => _parent._containerTempoLabel.Gone = !value;
        }

        [Json("tempoWidth")]
        double TempoWidth
        {
            get => _parent._containerTempoLabel.Width;
            set => _parent._containerTempoLabel.Width = value;
        }

        [Json("songVisible")]
        bool SongVisible
        {
            get => !_parent._containerSongLabel.Gone;
            set => _parent._containerSongLabel.Gone = !value;
        }

        [Json("songWidth")]
        double SongWidth
        {
            get => _parent._containerSongLabel.Width;
            set => _parent._containerSongLabel.Width = value;
        }

        [Json("stateVisible")]
        bool StateVisible
        {
            get => !_parent._containerState.Gone;
            set => _parent._containerState.Gone = !value;
        }

        [Json("stateWidth")]
        double StateWidth
        {
            get => _parent._containerState.Width;
            set => _parent._containerState.Width = value;
        }

        [Json("continueButtonVisible")]
        bool ContinueButtonVisible
        {
            get => !_parent._containerCondition.Gone;
            set => _parent._containerCondition.Gone = !value;
        }

        [Json("continueButtonWidth")]
        double ConditionButtonWidth
        {
            get => _parent._containerCondition.Width;
            set => _parent._containerCondition.Width = value;
        }

        [Json("locked")]
        bool Locked
        {
            // Goes through SetLocked so the inner button container locks together with the bar.
            get => _parent.IsLocked();
            set => _parent.SetLocked(value);
        }
    }
}
