/*
 * Builds a horizontal toolbar that edits the metronome of one Song: time signature, tempo,
 * start/stop, volume, and a second knob bound to the measure/beat balance. SetMetronome attaches a
 * song or null and subscribes to its tempo, time signature, engine-settings and router change
 * events. UpdateTimeSignatureText, UpdateTempoText and UpdateUI then keep the controls in step.
 * User actions write straight to the song's Metronome, which raises those same events to refresh
 * the display. The tempo and time-signature preset lists are JSON fields persisted through the
 * registration in the constructor, seeded with defaults when a popup first opens. Most handlers do
 * nothing while no song is attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Topten.JsonKit;

/// <summary>
/// Toolbar view that also acts as its own persisted-settings object and as an IBooleanState whose
/// state is the attached metronome.
/// </summary>
public sealed class MetronomeControls : LinearLayout, IBooleanState
{
    /// <summary>
    /// Tempo bounds checked only by the up/down arrow buttons and the Up/Down keys; typed values
    /// and presets are not limited here.
    /// </summary>
    const double MinTempo = 5;
    const double MaxTempo = 300;

    Button _timeSignatureButton;
    Button _tempoButton;
    GainSlider _tempoEntryField;
    Button _startStopButton;
    KnobControl _volumeKnob;
    KnobControl _pitchKnob;
    /// <summary>
    /// The song whose Metronome these controls edit; null means nothing is attached, the start
    /// button is disabled and the text fields show placeholder text.
    /// </summary>
    Song _metronome;

    public MetronomeControls() : base(Orientation.Horizontal)
    {
        Id = "MetronomeToolBar";
        // Registers this instance under the toolbar key so the public Json-tagged preset fields
        // are saved and restored with the app's settings.
        AppHost.GetInstance().AddPersistedValue("MetronomeToolBar", this);
        // The toolbar starts hidden; showing it is left to other code.
        Gone = true;

        IsNavigationRoot = true;
        IsLocalFocusContainer = true;

        Width = AutoSize.FillParent;
        Height = AutoSize.WrapContent;
        Padding = new EdgeInsets(0, 3, 0, 4);
        ThemeClass = "MetronomeToolBar";

        Gravity = Gravity.VCenter | Gravity.HCenter;

        // Volume knob
        _volumeKnob = new FontScaleSlider()
        {
            Id = nameof(_volumeKnob),
            ValueCommittedInternal = OnVolumeChanged,
            TooltipInfo = new ValueTooltipInfo(Localizer.Localize("Metronome volume", null), Localizer.Localize("Double click to restore default setting", null)),
            Tag = new KeyedValues("MetronomeToolBar", new string[] { "tempo.volume" }),
        };
        // Touch or pointer use of the knob first tries to release the main window's pointer lock;
        // every button below installs the same guard.
        _volumeKnob.SetTouchGuard(() => MainWindow2.Instance.TryReleasePointerLock());

        // Pitch knob
        _pitchKnob = new KnobControl();
        _pitchKnob.Id = nameof(_pitchKnob);
        _pitchKnob.SetLabel(Localizer.Localize(StringDecoder.GetString(1409961341), null));
        _pitchKnob.InternalId = 12;
        _pitchKnob.TextFormFunc = Percent.FormatPercent;
        _pitchKnob.TextParseFunc = Percent.ParsePercent;
        _pitchKnob.SetMeasurementText(Localizer.Localize(StringDecoder.GetString(1409961358), null));
        _pitchKnob.SetFineStep(0.02f);
        // Maps the knob's 0..1 position to a -1..1 value and snaps anything within 0.02 of the
        // centre to exactly 0. For example, 0.505 gives 0.01, which becomes 0, while 0.75 gives
        // 0.5.
        _pitchKnob.MouseMapToInternal = val =>
        {
            val = val * 2 - 1;
            if (val > -0.02f && val < 0.02f)
                return 0;
            return val;
        };
        // Inverse of the mapping above, so an internal value of 0.5 is drawn at position 0.75 and
        // 0 sits at the centre.
        _pitchKnob.MapFromInternal = val => (val + 1) / 2;
        // Zero is both the starting value and the double-click default, matching the centred value
        // UpdateUI sets when no song is attached.
        _pitchKnob.SetValue(0);
        _pitchKnob.SetDefaultValue(0);
        _pitchKnob.ValueCommittedInternal = OnPitchChanged;
        _pitchKnob.TooltipInfo = new ValueTooltipInfo(Localizer.Localize("Relative pitch", null), Localizer.Localize("Double click to restore default setting", null));
        _pitchKnob.SetTouchGuard(() => MainWindow2.Instance.TryReleasePointerLock());

        InitSubViews = new View[]{
            new LinearLayout(Orientation.Horizontal)
            {
                Gravity = Gravity.VCenter | Gravity.HCenter,
                Spacing = 10,
                Width = AutoSize.WrapContent,
                Height = AutoSize.FillParent,
                RenderMode = RenderMode.Rasterized,
                InitSubViews = new View[]
                {
                    _timeSignatureButton = new PresetTextField(StringDecoder.GetString(1410057326))
                    {
                        Id = nameof(_timeSignatureButton),
                        TrackPopup = TrackTimeSignaturePresets,
                        TooltipInfo =  new ValueTooltipInfo(Localizer.Localize("[LMB/RMB/Up]: increase time signature", null), Localizer.Localize("[Down]: decrease time signature", null)),
                        Tag = new KeyedValues("MetronomeToolBar", new string[] { "tempo.time-signature.increase", "tempo.time-signature.decrease", "", "" }),
                        textValidator = ParseTimeSignature,
                        PointerLock = () => MainWindow2.Instance.TryReleasePointerLock(),
                    },

                    new SeparatorView(),

                    // Tempo presets button
                    _tempoButton = new PresetTextField(StringDecoder.GetString(1410057326))
                    {
                        Id = nameof(_tempoButton),
                        TrackPopup = TrackTempoPresets,
                        TooltipInfo =  new ValueTooltipInfo(Localizer.Localize("Tempo Presets...", null), Localizer.Localize(StringDecoder.GetString(1409959972), null)),
                        Tag = new KeyedValues("MetronomeToolBar", new string[] { "tempo.tempo.presets", StringDecoder.GetString(1409960057), StringDecoder.GetString(1409960090), StringDecoder.GetString(1409960108) }),
                        textValidator = s => ParseTempo(s),
                        PointerLock = () => MainWindow2.Instance.TryReleasePointerLock(),
                    },

                    // Tempo
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Width = AutoSize.WrapContent,
                        Height = AutoSize.WrapContent,
                        InitSubViews = new View[]
                        {
                            // Down arrow
                            new Button(string.Empty)
                            {
                                Id = "_bpmDownArrow",
                                ThemeClass = "_bpmDownArrow",
                                Width = 24,
                                Height = 24,
                                AutoRepeat = true,
                                Click = BpmDownClick,
                                TakesFocus = false,
                                TooltipInfo = new ValueTooltipInfo(Localizer.Localize("Decrease Tempo", null), Localizer.Localize("Keyboard Shortcut: [Down]", null)),
                                Tag = new KeyedValues("MetronomeToolBar", new string[] { "tempo.tempo.decrease" }),
                                PointerLock = () => MainWindow2.Instance.TryReleasePointerLock(),
                            },
                            
                            // Up arrow
                            new Button(string.Empty)
                            {
                                Id = "_bpmUpArrow",
                                ThemeClass = "_bpmUpArrow",
                                Width = 24,
                                Height = 24,
                                AutoRepeat = true,
                                Click = BpmUpClick,
                                TakesFocus = false,
                                TooltipInfo = new ValueTooltipInfo(Localizer.Localize("Increase Tempo", null), Localizer.Localize("Keyboard Shortcut: [Up]", null)),
                                Tag = new KeyedValues("MetronomeToolBar", new string[] { "tempo.tempo.increase" }),
                                PointerLock = () => MainWindow2.Instance.TryReleasePointerLock(),
                            },
                        }
                    },

                    // The edit field
                    _tempoEntryField = new GainSlider()
                    {
                        Id = nameof(_tempoEntryField),
                        MarginTop = 3,
                        ShowValueOnChange = false,
                        ValueChanged = OnEdited,
                        TooltipInfo = new ValueTooltipInfo(Localizer.Localize("Tempo", null), Localizer.Localize("Click to enter tempo manually", null)),
                        Tag = new KeyedValues("MetronomeToolBar", new string[] { "tempo.tempo" }),
                        PointerLock = () => MainWindow2.Instance.TryReleasePointerLock(),
                    },

                    new SeparatorView(),

                    // Start/Stop button
                    _startStopButton = new Button(string.Empty)
                    {
                        Id = nameof(_startStopButton),
                        ThemeClass = nameof(_startStopButton),
                        Width = 24,
                        Height = 24,
                        Click = OnStartStopClick,
                        TooltipInfo = new ValueTooltipInfo(Localizer.Localize("Enable or disable the metronome", null), Localizer.Localize("Keyboard Shortcut: [Space]", null)),
                        Tag = new KeyedValues("MetronomeToolBar", new string[] { "tempo.startstop" }),
                        PointerLock = () => MainWindow2.Instance.TryReleasePointerLock(),
                    },

                    _volumeKnob,

                    _pitchKnob,
                }
            }

        };

        // Switches the slider into its tempo editing mode after the view tree is built.
        _tempoEntryField.SetKind(ActivationMode2.Tempo);

        // These delegates read the fields each time they are called, so the host still sees the
        // current lists after the JSON setter of _tempoPresets replaces them.
        AppHost.GetInstance().TempoPresets = () => tempoPresets;
        AppHost.GetInstance().TimeSignaturePresets = () => timeSignaturePresets;
    }

    /// <summary>
    /// Right-click menu offering help, a toggle of the metronome's engine override, a separator and
    /// a binding item.
    /// </summary>
    protected override void OnContextMenu(PointerKind deviceKind, View viewHit, Vector? pos)
    {
        var m = new Topten.GuiKit.Menu(null);
        m.InitItems = new MenuBase[]
            {
                new MenuItem(Localizer.Localize("Show Help...", null), "help.search?q=metronome"),
                new MenuItem(Localizer.Localize("Toggle Metronome Pane", null), null)
                    {
                        Enabled = _metronome!=null,
                        Checked = AppHost.GetInstance().GetMetronomePerSongSounds(),
                        Clicked = (MenuItem x) =>
                        {
                            // Flips the engine override and then clears and re-selects the
                            // metronome, so the main window rebuilds its view of the newly chosen
                            // settings.
                            if (_metronome!=null)
                            {
                                _metronome.Metronome.SetEngineOverride(!_metronome.Metronome.IsEngineOverride());
                                MainWindow2.Instance.SetSelection(null);
                                MainWindow2.Instance.SetSelection(_metronome.Metronome);
                            }
                        },
                    },
                new MenuSeparator(),
                new BindingMenuItem()
            };
        // Hidden items are dropped and any separators left dangling are removed. The menu opens at
        // the pointer position, or at the centre of the toolbar when none is given, such as for
        // keyboard-invoked menus.
        m.FilterItems(x => !x.Hidden);
        m.RemoveUnnecessarySeparators();
        TrackPopupMenu(m, pos ?? VisibleBounds.Center, deviceKind);
    }

    /// <summary>
    /// Syncs the start button, volume knob and pitch knob with the attached metronome; with none
    /// attached, the button is unchecked and disabled and the knobs go back to gain 1 and balance
    /// 0.
    /// </summary>
    void UpdateUI()
    {
        if (_metronome != null)
        {
            _startStopButton.StateChecked = _metronome.Metronome.GetSoundsEnabled();
            _startStopButton.StateDisabled = false;
            _volumeKnob.SetValue(_metronome.Metronome.GetSoundsGain());
            _pitchKnob.SetValue(_metronome.Metronome.GetMeasureBeatBalance());
        }
        else
        {
            _startStopButton.StateChecked = false;
            _startStopButton.StateDisabled = true;
            _volumeKnob.SetValue(1);
            _pitchKnob.SetValue(0);
        }
    }

    // Ensures at least one visual metronome plugin is routed
    bool ValidateVisualMetronomeRouting()
    {
        // The metronome counts as routed if any audio output port, or failing that any audio input
        // port, has ConnectToMetronome set.
        if (AppHost.GetInstance().GetAudioOutputPorts().FirstOrDefault(x => x.ConnectToMetronome)!=null)
            return true;

        if (AppHost.GetInstance().GetAudioInputPorts().FirstOrDefault(x => x.ConnectToMetronome) != null)
            return true;

        // With no routed port the user is told how to configure one, and false stops
        // OnStartStopClick from enabling sounds.
        MessageBox.Information(Localizer.Localize("The metronome needs to be sent to a plugin that includes a visual metronome.\nPlease go to the Configuration page and check the 'Receive Metronome' box on the visual metronome plugin you want to use.", null));
        return false;
    }


    /// <summary>
    /// Validator for the time-signature field: it either applies the parsed value and returns true
    /// or throws, so it never returns false. A parse failure is rethrown as an
    /// InvalidOperationException with a localized message, and the field can show that text.
    /// </summary>
    bool ParseTimeSignature(string s)
    {
        TileSize v;

        try
        {
            v = TileSize.ParseJson(s);
        }
        catch
        {
            throw new InvalidOperationException(Localizer.Localize("The text entered does not appear to be a valid time signature", null));
        }
        
        // Values that parse but fail IsValid get the range message instead, e.g. a beat count
        // above 64 or a denominator of 3.
        if (!v.IsValid())
            throw new InvalidOperationException(Localizer.Localize("The number of beats per bar needs to be in the range 1 through 64 and the beat denominator either 1, 2, 4, 8, 16 or 32", null));

        _metronome.Metronome.TimeSignature = v;
        return true;
    }
   
    /// <summary>
    /// Seeds each preset list with built-in defaults only while it is empty, so removing every
    /// preset brings the defaults back the next time a popup opens. Both lists are re-sorted on
    /// each call.
    /// </summary>
    void UpdatePresets()
    {
        if (timeSignaturePresets.Count == 0)
        {
            timeSignaturePresets.AddRange(new TileSize[]
            {
                new TileSize(2, 2),
                new TileSize(4, 2),
                new TileSize(2, 4),
                new TileSize(3, 4),
                new TileSize(4, 4),
                new TileSize(3, 8),
                new TileSize(6, 8),
                new TileSize(9, 8),
                new TileSize(12, 8),
            });
        }

        if (tempoPresets.Count == 0)
        {
            tempoPresets.AddRange(new double[]
            {
                60,
                96,
                108,
                120,
                140,
            });
        }

        // Orders time signatures by Stride, then by Level when Stride is equal.
        timeSignaturePresets.Sort((a,b) => 
            {
                if (a.Stride != b.Stride)
                    return a.Stride - b.Stride;
                else
                    return a.Level - b.Level;
            });
        
        tempoPresets.Sort();
    }

    /// <summary>
    /// Legacy integer view of the tempo presets. Reading rounds each value and drops duplicates, so
    /// 119.6 and 120.4 both become a single 120. Writing converts the ints back into the double
    /// list.
    /// </summary>
    [Json("tempoPresets")]
    public List<int> _tempoPresets
    {
        get { return tempoPresets.Select(x=>(int)Math.Round(x)).Distinct().ToList(); }
        set { tempoPresets = value.Select(x=>(double)x).ToList(); }
    }

    /// <summary>
    /// Persisted tempo presets kept as doubles so fractional tempos survive saving.
    /// </summary>
    [Json("tempoPresetsFP")]
    public List<double> tempoPresets = new List<double>();

    [Json("timeSignaturePresets")]
    public List<TileSize> timeSignaturePresets = new List<TileSize>();

    /// <summary>
    /// Router change handler; it refreshes both the tempo and the time-signature text because a
    /// router change can affect either.
    /// </summary>
    void UpdateTextFields()
    {
        UpdateTempoText();
        UpdateTimeSignatureText();
    }

    void UpdateTimeSignatureText()
    {
        if (_metronome == null)
        {
            _timeSignatureButton.Text = StringDecoder.GetString(1410057326);
            return;
        }

        _timeSignatureButton.Text = _metronome.Metronome.TimeSignature.ToString();
    }

    /// <summary>
    /// Shows the placeholder while no song is attached or the router reports a special active item.
    /// In that case the entry field's value is also left untouched.
    /// </summary>
    void UpdateTempoText()
    {
        if (_metronome == null)
        {
            _tempoButton.Text = StringDecoder.GetString(1410057326);
            return;
        }

        if (_metronome.GetRouter().HasSpecialActiveItem())
        {
            _tempoButton.Text = StringDecoder.GetString(1410057326);
            return;
        }

        _tempoButton.Text = string.Format("{0} BPM", TempoFormatter.FormatTempo(_metronome.Metronome.GetTempo()));
        // Copies the tempo into the slider as well; OnEdited then sees equal values and does not
        // call SetTempo again.
        _tempoEntryField.Value = _metronome.Metronome.GetTempo();
    }


    
    /// <summary>
    /// Opens the time-signature preset list under its button. Choosing an item applies it to the
    /// metronome, and the top row offers adding the current value or removing the selected one.
    /// </summary>
    void TrackTimeSignaturePresets()
    {
        if (_metronome == null)
            return;
            
        UpdatePresets();
        var popup = new ListPopup<TileSize>(Localizer.Localize("Time Signature Presets", null));
        popup.SetFormatter(x => x.ToString());
        popup.SetItemChosen(x => _metronome.Metronome.TimeSignature = x);
        popup.AddItems(timeSignaturePresets);
        popup.SelectItem(_metronome.Metronome.TimeSignature);
        popup.SetTopView(new LinearLayout(Orientation.Horizontal)
        {
            Width = AutoSize.FillParent,
            Height = AutoSize.WrapContent,
            Spacing = 5,
            InitSubViews = new View[]{
                new Button(Localizer.Localize("Add Current...", null))
                {
                    Id = "AddButton",
                    ThemeClass = "Button.none",
                    TakesFocus = false,
                    TabStop = false,
                    Width = AutoSize.FillParent,
                    Click = () =>
                    {
                        PopupWindow.EndTrackAll();
                        AddCurrentTimeSignaturePreset();
                    }
                },

                new Button(Localizer.Localize("Remove Selected", null)) 
                { 
                    Id = "RemoveButton", 
                    ThemeClass = "Button.none",
                    TakesFocus = false,
                    TabStop = false,
                    Width = AutoSize.FillParent,
                    Click = () =>
                    {
                        // The selection is read before all popups are closed, and then that preset
                        // is removed by equality from the list.
                        var selection = popup.GetSelectedItem();
                        PopupWindow.EndTrackAll();
                        timeSignaturePresets.Remove(selection);
                    }
                },
            }
        });

        popup.Track(_timeSignatureButton, Gravity.Bottom | Gravity.HCenter);
    }


    /// <summary>
    /// Like the time-signature popup, but it also refuses to open while the router has a special
    /// active item, the same case in which the tempo text shows a placeholder.
    /// </summary>
    void TrackTempoPresets()
    {
        if (_metronome == null || _metronome.GetRouter().HasSpecialActiveItem())
            return;

        UpdatePresets();
        var popup = new ListPopup<double>(Localizer.Localize("Tempo Presets", null));
        popup.SetFormatter(x => string.Format("{0} BPM", TempoFormatter.FormatTempo(x)));
        popup.SetItemChosen(x => _metronome.Metronome.SetTempo(x));
        popup.AddItems(tempoPresets);
        popup.SelectItem(_metronome.Metronome.GetTempo());
        popup.SetTopView(new LinearLayout(Orientation.Horizontal)
        {
            Width = AutoSize.FillParent,
            Height = AutoSize.WrapContent,
            Spacing = 5,
            InitSubViews = new View[]{
                new Button(string.Format(Localizer.Localize("Add Current...", null), _metronome.Metronome.GetTempo()))
                {
                    Id = "AddButton",
                    ThemeClass = "Button.none",
                    TakesFocus = false,
                    TabStop = false,
                    Width = AutoSize.FillParent,
                    Click = () =>
                    {
                        PopupWindow.EndTrackAll();
                        AddCurrentTempoPreset();
                    }
                },
                new Button(Localizer.Localize("Remove Selected", null)) 
                { 
                    Id = "RemoveButton", 
                    ThemeClass = "Button.none",
                    TakesFocus = false,
                    TabStop = false,
                    Width = AutoSize.FillParent,
                    Click = () =>
                    {
                        // Removal is by double equality, so only a preset exactly equal to the
                        // selected value is removed.
                        double selection = popup.GetSelectedItem();
                        PopupWindow.EndTrackAll();
                        tempoPresets.Remove(selection);
                    }
                }
            }
        });

        popup.Track(_tempoButton, Gravity.Bottom | Gravity.HCenter);
    }


    /// <summary>
    /// Opens a dialog seeded with the current time signature. On confirm, the choice is added to
    /// the presets if not already present and is applied to the metronome even when it was a
    /// duplicate.
    /// </summary>
    void AddCurrentTimeSignaturePreset()
    {
        var dlg = new PlaybackOptionsDialog();
        dlg.SetSelection(_metronome.Metronome.TimeSignature);

        if (!dlg.DoModal())
            return;
        
        if (!timeSignaturePresets.Contains(dlg.GetSelection()))
            timeSignaturePresets.Add(dlg.GetSelection());

        _metronome.Metronome.TimeSignature = dlg.GetSelection();
    }


    /// <summary>
    /// Same flow for tempo: the dialog starts at the current tempo, and a confirmed value is added
    /// if new and always set as the tempo.
    /// </summary>
    void AddCurrentTempoPreset()
    {
        var dlg = new IntervalDialog();
        dlg.SetInterval(_metronome.Metronome.GetTempo());
        if (!dlg.DoModal())
            return;

        if (!tempoPresets.Contains(dlg.GetInterval()))
            tempoPresets.Add(dlg.GetInterval());

        _metronome.Metronome.SetTempo(dlg.GetInterval());
    }

    public Song GetMetronome()
    {
        return _metronome;
    }

    /// <summary>
    /// Handlers are detached from the old song before the field is replaced; without that, the old
    /// song's events would keep writing into this toolbar. The refresh calls at the end run even
    /// for null, which puts every control into its detached state.
    /// </summary>
    public void SetMetronome(Song metro)
    {
        if (_metronome != null)
        {
            _metronome.Metronome.TimeSignatureChanged -= UpdateTimeSignatureText;
            _metronome.Metronome.TempoChanged -= UpdateTempoText;
            _metronome.Metronome.EngineSettingsChanged -= UpdateUI;
            _metronome.GetRouter().RemoveChangeHandler(UpdateTextFields);
        }

        _metronome = metro;

        if (_metronome!=null)
        {
            _metronome.Metronome.TimeSignatureChanged += UpdateTimeSignatureText;
            _metronome.Metronome.TempoChanged += UpdateTempoText;
            _metronome.Metronome.EngineSettingsChanged += UpdateUI;
            _metronome.GetRouter().AddChangeHandler(UpdateTextFields);
        }
        

        UpdateTimeSignatureText();
        UpdateTempoText();

        UpdateUI();
    }
    

    // Return all focusable sub-views in this localized focus scope
    public IEnumerable<View> GetFocusableSubViews()
    {
        return AllSubViews(false).Where(x=>x.TakesFocus);
    }

    /// <summary>
    /// Up and Down change the tempo by one only when the key press targets the tempo preset field.
    /// The result is rounded, so 119.6 becomes 121 on Up. Other keys, key releases and arrows aimed
    /// elsewhere go to the base class.
    /// </summary>
    protected override void OnKey(Key a)
    {
        if (a.IsPress)
        {
            switch (a.KeyCode)
            {
                case KeyCode.Up:
                {
                    if (a.TargetView == _tempoButton && _metronome != null && _metronome.Metronome.GetTempo() < MaxTempo)
                    {
                        _metronome.Metronome.SetTempo(Math.Round(_metronome.Metronome.GetTempo() + 1.0));
                    }
                    break;
                }

                case KeyCode.Down:
                {
                    if (a.TargetView == _tempoButton && _metronome != null && _metronome.Metronome.GetTempo() > MinTempo)
                    {
                        _metronome.Metronome.SetTempo(Math.Round(_metronome.Metronome.GetTempo() - 1.0));
                    }
                    break;
                }

                default:
                    base.OnKey(a);
                    break;
            }
        }
        else
        {
            base.OnKey(a);
        }
    }


    /// <summary>
    /// Always reports not ready.
    /// </summary>
    bool IBooleanState.IsReady()
    {
        return false;
    }

    /// <summary>
    /// The state object is the attached metronome, or null when no song is set.
    /// </summary>
    object IBooleanState.GetState()
    {
        return _metronome?.Metronome;
    }


    /// <summary>
    /// Called when the tempo slider changes. The comparison uses the unrounded field value, so a
    /// field value of 120.4 against a tempo of 120 still calls SetTempo, with 120.
    /// </summary>
    void OnEdited()
    {
        if (_metronome != null && _metronome.Metronome.GetTempo() != _tempoEntryField.Value)
        {
            _metronome.Metronome.SetTempo(Math.Round(_tempoEntryField.Value));
        }
    }

    /// <summary>
    /// Auto-repeating arrow handler: it lowers the tempo by one and rounds, and does nothing once
    /// the tempo is at or below MinTempo.
    /// </summary>
    void BpmDownClick()
    {
        if (_metronome != null && _metronome.Metronome.GetTempo() > MinTempo)
        {
            _metronome.Metronome.SetTempo(Math.Round(_metronome.Metronome.GetTempo() - 1.0));
        }

    }

    /// <summary>
    /// Raises the tempo by one and rounds, stopping once the tempo reaches MaxTempo.
    /// </summary>
    void BpmUpClick()
    {
        if (_metronome != null && _metronome.Metronome.GetTempo() < MaxTempo)
        {
            _metronome.Metronome.SetTempo(Math.Round(_metronome.Metronome.GetTempo() + 1.0));
        }

    }

    /// <summary>
    /// Routing is checked only when turning sounds on; turning them off is never blocked.
    /// </summary>
    void OnStartStopClick()
    {
        if (_metronome == null)
            return;

        if (!_metronome.Metronome.GetSoundsEnabled() && !ValidateVisualMetronomeRouting())
            return;

        _metronome.Metronome.SetSoundsEnabled(!_metronome.Metronome.GetSoundsEnabled());
    }


    /// <summary>
    /// Knob values arrive as doubles and are narrowed to float for the metronome.
    /// </summary>
    void OnVolumeChanged(double value)
    {
        if (_metronome != null)
        {
            _metronome.Metronome.SetSoundsGain((float)value);
        }
    }

    /// <summary>
    /// Receives the -1..1 value produced by the knob's mapping, with the centre snapped to 0.
    /// </summary>
    void OnPitchChanged(double value)
    {
        if (_metronome != null)
        {
            _metronome.Metronome.SetMeasureBeatBalance((float)value);
        }
    }

    /// <summary>
    /// Validator for the tempo preset field; it defers to the IPathChecker implementation of the
    /// tempo entry slider.
    /// </summary>
    bool ParseTempo(string s)
    {
        return ((IPathChecker)_tempoEntryField).IsValidPath(s);
    }

    /// <summary>
    /// Single-line, focusable, tab-stop text button whose entered text is checked by a
    /// caller-supplied delegate.
    /// </summary>
    private sealed class PresetTextField : SingleLineButton, IPathChecker
    {
        public Func<string, bool> textValidator;

        public PresetTextField(string text) : base(text)
        {
            ThemeClass = StringDecoder.GetString(1409963732);
            Width = 100;
            MaxLines = 1;
            TakesFocus = true;
            TabStop = true;
        }

        bool IPathChecker.IsValidPath(string s)
        {
            // With no validator assigned, every text is rejected.
            return textValidator != null && textValidator(s);
        }
    }
}
