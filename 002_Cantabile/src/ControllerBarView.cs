/*
 * Builds the controller bar: a horizontal, lockable strip of user-defined buttons followed by
 * transport, transpose, tempo, song, song part and continue groups. It keeps named layouts as
 * plain JSON dictionaries; the current layout is captured through a LayoutState snapshot when
 * saved and written back into the views when switched or imported. A context menu edits buttons
 * (add, copy, cut, paste, move, recolour, edit) and manages layouts and group visibility. Handlers
 * registered on the transport, recording settings and tempo indicator keep button states in step
 * with the application.
 */
using System;
using Topten.GuiKit;
using Topten.GuiKit.DataTransfer;
using Topten.JsonKit;
using System.Collections.Generic;
using System.Linq;
using Cantabile;
using Cantabile.Core;

public sealed partial class ControllerBarView : LockableSplitter
{
    /// <summary>
    /// Raised after any edit to the buttons, so owners can note that the layout changed.
    /// </summary>
    public PrioritizedEvent ChangeNotifier;
    /// <summary>
    /// Name under which SaveLayout(null) stores the live state; null until a layout is saved or
    /// switched to.
    /// </summary>
    string _selectedLayoutName;
    /// <summary>
    /// Layout name to a parsed JSON copy of a LayoutState; entries are data only, not live views.
    /// </summary>
    Dictionary<string, Dictionary<string, object>> _layoutsJson;
    /// <summary>
    /// Holds the CustomButtons and, always as its last child, a stretch view; insert and move
    /// positions count on that last child.
    /// </summary>
    LockableSplitter _buttonContainer;
    CommandPanel _buttonRecord;
    CommandRow _buttonPlay;
    CommandRow _buttonPause;
    CommandRow _buttonStop;
    CommandRow _comboLoopMode;
    View _containerTransposeLabel;
    View _containerTempoLabel;
    View _containerSongLabel;
    View _containerState;
    View _containerCondition;
    Button _buttonMarker;
    Button _buttonTrack;
    Button _buttonFlash;
    FlashController _flashController;
    Button _buttonTranspose;

    /// <summary>
    /// The bar starts hidden. From the left: the custom buttons (the original button and the six
    /// controller buttons, then the stretch view the button editing relies on), record, play, pause,
    /// stop and loop mode, then the transpose, tempo, song, song part and continue groups. The
    /// play, pause, stop and loop buttons are the transport bar's buttons (same look, command,
    /// tooltip and binding points).
    /// </summary>
    public ControllerBarView() : base(Orientation.Horizontal)
    {
        ChangeNotifier = new PrioritizedEvent();
        _layoutsJson = new Dictionary<string, Dictionary<string, object>>();

        Id = StringDecoder.GetString(1410051617);
        Name = Localizer.Translate("Controller Bar", null);
        ThemeClass = StringDecoder.GetString(1410051617);
        Gone = true;
        Width = AutoSize.FillParent;
        Height = 72;
        MinHeight = 46;
        MaxHeight = 240;

        InitSubViews = new View[]
        {
            _buttonContainer = new LockableSplitter(Orientation.Horizontal)
            {
                Name = Localizer.Translate("User Buttons", null),
                ShouldClip = true,
            },

            _buttonRecord = new CommandPanel(),

            _buttonPlay = new CommandRow(StringDecoder.GetString(1410051677), StringDecoder.GetString(1410053265),
                new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410053286), null), Localizer.Translate(StringDecoder.GetString(1410051699), null)),
                new KeyedValues(StringDecoder.GetString(1410067150), new string[] { StringDecoder.GetString(1410051741), StringDecoder.GetString(1410051754) })),
            _buttonPause = new CommandRow(StringDecoder.GetString(1410051770), StringDecoder.GetString(1410053921),
                new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410053319), null), Localizer.Translate(StringDecoder.GetString(1410051791), null)),
                new KeyedValues(StringDecoder.GetString(1410067150), new string[] { StringDecoder.GetString(1410051833), StringDecoder.GetString(1410051754) })),
            _buttonStop = new CommandRow(StringDecoder.GetString(1410048261), StringDecoder.GetString(1410053331),
                new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410053344), null), Localizer.Translate(StringDecoder.GetString(1410048283), null)),
                new KeyedValues(StringDecoder.GetString(1410067150), new string[] { StringDecoder.GetString(1410048326), StringDecoder.GetString(1410048339) })),
            _comboLoopMode = new CommandRow(StringDecoder.GetString(1410048348), StringDecoder.GetString(1410048374),
                new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1410048399), null), Localizer.Translate(StringDecoder.GetString(1410048415), null))
                {
                    GetPlaceholder = text => LoopStateInfo.GetLoopModeLabel(AppHost.GetInstance().GetTransport().GetLoopMode())
                },
                new KeyedValues(StringDecoder.GetString(1410067150), new string[]
                {
                    StringDecoder.GetString(1410044257),
                    StringDecoder.GetString(1410048491),
                    StringDecoder.GetString(1410048511),
                    StringDecoder.GetString(1410048013),
                    StringDecoder.GetString(1410048037),
                    StringDecoder.GetString(1410048066),
                    StringDecoder.GetString(1410048091),
                    StringDecoder.GetString(1410048119)
                })),

            _containerTransposeLabel = new ButtonFrame()
            {
                MinWidth = 160,
                Width = 160,
                TooltipInfo = new ValueTooltipInfo(Localizer.Translate("Global Transpose", null), Localizer.Translate("Adjusts the global MIDI tranpose setting.", null)),
                InitSubViews = new View[]
                {
                    CreateTitle(Localizer.Translate("Transpose", null)),
                    new LinearLayout(Orientation.Horizontal)
                    {
                        InitSubViews = new View[]
                        {
                            CreateCommandButton(StringDecoder.GetString(1410052093), "-", "control.transposeDown"),
                            _buttonTranspose = new DynamicButton(null)
                            {
                                ThemeClass = StringDecoder.GetString(1410052093),
                                Width = AutoSize.FillParent,
                                Height = AutoSize.FillParent,
                                FormatString = "$(Transpose)",
                                TakesFocus = false,
                                TrackPopup = ShowTransposeMenu,
                                TextUpdated = RefreshTranspose,
                            },
                            CreateCommandButton(StringDecoder.GetString(1410052093), "+", "control.transposeUp"),
                        },
                    },
                },
            },

            _containerTempoLabel = new ButtonFrame()
            {
                MinWidth = 70,
                Width = 100,
                TooltipInfo = new ValueTooltipInfo(Localizer.Translate("Tap Tempo", null), Localizer.Translate("Tap this button to set the metronome tempo.", null)),
                InitSubViews = new View[]
                {
                    CreateTitle("$(TimeSignature) $(Tempo)bpm"),
                    _buttonFlash = new Button(string.Empty)
                    {
                        ThemeClass = ".TempoButton",
                        Width = AutoSize.FillParent,
                        Height = AutoSize.FillParent,
                        TakesFocus = false,
                        Click = SyncFlash,
                    },
                },
            },

            _containerSongLabel = new ButtonFrame()
            {
                MinWidth = 140,
                Width = 200,
                TooltipInfo = new ValueTooltipInfo(Localizer.Translate("Song Selector", null), Localizer.Translate("Select a song from the set list.", null)),
                InitSubViews = new View[]
                {
                    CreateTitle(Localizer.Translate("Song $(SongNumber) of $(SongCount)", null)),
                    new LinearLayout(Orientation.Horizontal)
                    {
                        ThemeClass = ".ButtonGroup",
                        InitSubViews = new View[]
                        {
                            CreateCommandButton(".Previous", string.Empty, "control.previousSong"),
                            _buttonMarker = new DynamicButton(null)
                            {
                                ThemeClass = StringDecoder.GetString(1410052093),
                                Width = AutoSize.FillParent,
                                Height = AutoSize.FillParent,
                                FormatString = "$(Song)",
                                TakesFocus = false,
                                TrackPopup = ShowMarkerMenu,
                            },
                            CreateCommandButton(".Next", string.Empty, "control.nextSong"),
                        },
                    },
                },
            },

            _containerState = new ButtonFrame()
            {
                MinWidth = 140,
                Width = 200,
                TooltipInfo = new ValueTooltipInfo(Localizer.Translate("Song Part Selector", null), Localizer.Translate("Select a part from the current song.", null)),
                InitSubViews = new View[]
                {
                    CreateTitle(Localizer.Translate("Part $(SongPart) of $(SongPartCount)", null)),
                    new LinearLayout(Orientation.Horizontal)
                    {
                        ThemeClass = ".ButtonGroup",
                        InitSubViews = new View[]
                        {
                            CreateCommandButton(".Previous", string.Empty, "control.previousSongPart"),
                            _buttonTrack = new DynamicButton(null)
                            {
                                ThemeClass = StringDecoder.GetString(1410052093),
                                Width = AutoSize.FillParent,
                                Height = AutoSize.FillParent,
                                FormatString = "$(State)",
                                TakesFocus = false,
                                TrackPopup = ShowTrackMenu,
                            },
                            CreateCommandButton(".Next", string.Empty, "control.nextSongPart"),
                        },
                    },
                },
            },

            _containerCondition = new ButtonFrame()
            {
                MinWidth = 70,
                Width = 100,
                TooltipInfo = new ValueTooltipInfo(Localizer.Translate("Continue", null), Localizer.Translate("Moves to the next song part, or next song if at the end of the current song.", null)),
                InitSubViews = new View[]
                {
                    CreateTitle(Localizer.Translate("Continue", null)),
                    new Button(string.Empty)
                    {
                        ThemeClass = ".ContinueButton",
                        Width = AutoSize.FillParent,
                        Height = AutoSize.FillParent,
                        TakesFocus = false,
                        Click = () => MainWindow2.Instance.GetMainCommandTarget().ExecuteCommand("control.nextSongOrPartInstant", null),
                    },
                },
            },
        };

        // The default buttons go in first and the stretch view last, which fixes the order the
        // menu code expects.
        InitOriginalSetup();
        InitControllerSetup();
        _buttonContainer.SubViews.Add(new View() { Width = AutoSize.FillParent });

        // The tempo button mirrors the main window's tempo indicator and updates whenever its
        // flash state changes.
        _flashController = MainWindow2.Instance.TempoIndicator;
        _flashController.AddStateChanged(RefreshFlash);

        // Registered with priority 0; a score or loop change refreshes the transport buttons the
        // same way a state change does.
        AppHost.GetInstance().GetTransport().itemChanged.AddAction(OnScoreLoopChanged, 0);
        AppHost.GetInstance().GetTransport().stateChanged.AddAction(OnTransportStateChanged, 0);
        AppHost.GetInstance().GetTransport().loopModeChanged.AddAction(OnLoopModeChanged, 0);
        AppHost.GetInstance().GetRecordingSettings().StateChanged.AddAction(OnRecordingChanged, 0);
        // Initial sync, since the handlers only fire on later changes.
        RefreshTransportState();
        RefreshLoopMode();
    }

    /// <summary>
    /// Group heading text; the $(...) fields in it are filled in by BoundTextView.
    /// </summary>
    static BoundTextView CreateTitle(string text)
    {
        return new BoundTextView(text)
        {
            ThemeClass = StringDecoder.GetString(1410052082),
            Width = AutoSize.FillParent,
        };
    }

    /// <summary>
    /// Small fixed-width button that runs command on the main command target; the command string is
    /// captured by the click closure.
    /// </summary>
    static Button CreateCommandButton(string themeClass, string text, string command)
    {
        return new Button(text)
        {
            ThemeClass = themeClass,
            Width = 44,
            Height = AutoSize.FillParent,
            TakesFocus = false,
            Click = () => MainWindow2.Instance.GetMainCommandTarget().ExecuteCommand(command, null),
        };
    }

    #region Designer and Resizing

    public override string OnGetClassName()
    {
        // Same StringDecoder id as the constructor's Id and ThemeClass.
        return StringDecoder.GetString(1410051617);
    }

    protected override bool OnShouldUseThemeClassAsOuterClass()
    {
        return true;
    }

    /// <summary>
    /// Adds the single default button, with no command and no MIDI settings.
    /// </summary>
    void InitOriginalSetup()
    {
        _buttonContainer.SubViews.Add(new CustomButton()
        {
            TipText = Localizer.Translate(StringDecoder.GetString(1410049088), null),
            CaptionText = StringDecoder.GetString(1410049101),
            Width = 70,
        });
    }

    void InitControllerSetup()
    {
        // For i = 4 the controller is 4 + 76 = 80; for i = 3 it is 3 + 16 = 19.
        for (int i = 0; i < 6; i++)
        {
            _buttonContainer.SubViews.Add(new CustomButton()
            {
                TipText = Localizer.Translate(StringDecoder.GetString(1410049123), null),
                CaptionText = string.Format(StringDecoder.GetString(1410056976), i + 1),
                MidiEventKind = MidiCompositeEventKind.Controller,
                InteractionStyle = CustomButtonStyle.MomentaryButton,
                MidiController = i + (i > 3 ? 76 : 16),     // CC's 16,17,18,19,80,81
                MidiValueMax = 127,                         // Max value is always 127
            });
        }
    }

    #endregion

    #region Controller Json Object
    /// <summary>
    /// Makes sure that at least one layout exists
    /// </summary>
    public void EnsureLayoutExists()
    {
        // Saves the current state under a translated default name, which also makes that name
        // current.
        if (_layoutsJson.Count == 0)
        {
            SaveLayout(Localizer.Translate(StringDecoder.GetString(1410057082), null));
        }
    }

    public string GetCurrentLayoutName()
    {
        return _selectedLayoutName;
    }

    /// <summary>
    /// Does nothing for null, unknown or current names. Otherwise the current state is saved under
    /// the old name first, so edits made since the last save are kept.
    /// </summary>
    public void SwitchLayout(string layout)
    {
        if (_selectedLayoutName != layout && layout != null && _layoutsJson.ContainsKey(layout))
        {
            SaveLayout(null);
            _selectedLayoutName = layout;
            // Runs after the name changes because RestoreCurrentLayout looks up
            // _selectedLayoutName.
            RestoreCurrentLayout();
        }
    }

    [Json("layouts")]
    public Dictionary<string, Dictionary<string, object>> ControllerBarLayoutsJson
    {
        get
        {
            // Captures the live state first, so serializing the bar writes the latest edits of the
            // current layout.
            SaveLayout(null);
            return _layoutsJson;
        }

        set
        {
            // Replaces the dictionary only; the views and the current name are left as they are.
            _layoutsJson = value;
        }
    }

    void RestoreCurrentLayout()
    {
        if (_layoutsJson.TryGetValue(_selectedLayoutName, out var jl))
        {
            // Parsing into a snapshot sends each stored value through LayoutState's setters, which
            // rebuild the bar.
            Json.ReparseInto(CreateStateSnapshot(), jl);
        }
    }

    /// <summary>
    /// With null, saves under the current name; with a name, saves under it and makes it current.
    /// Nothing is saved when both are null or empty.
    /// </summary>
    public void SaveLayout(string layout)
    {
        if (layout == null)
            layout = _selectedLayoutName;

        // Null or empty?
        if (string.IsNullOrEmpty(layout))
            return;

        // Clone 
        var json = Json.Format(CreateStateSnapshot());
        // The format-then-parse round trip stores a detached dictionary, so later view edits do
        // not change the saved entry.
        _layoutsJson[layout] = Json.Parse<Dictionary<string, object>>(json);
        _selectedLayoutName = layout;
    }

    public IEnumerable<string> GetLayoutNames()
    {
        return _layoutsJson.Keys;
    }

    public LayoutState CreateStateSnapshot()
    {
        return new LayoutState(this);
    }

    public CustomButton FindButtonByBinding(string name)
    {
        // Case-insensitive match; returns null when no button matches.
        return GetCustomButtons().FirstOrDefault(x => string.Compare(x.BindingName, name, true) == 0);
    }

    public IEnumerable<CustomButton> GetCustomButtons()
    {
        return _buttonContainer.SubViews.OfType<CustomButton>();
    }

    /// <summary>
    /// Anchors a popup above the view when it is visible in its superviews; otherwise it is placed
    /// at the bottom right of the enclosing SplitRackView.
    /// </summary>
    void PositionTip(View view, PopupWindow popup)
    {
        if (view.IsSuperVisible)
        {
            popup.Track(view, Gravity.Top);
            return;
        }

        popup.Track(SuperviewOfType<SplitRackView>(), Gravity.Right | Gravity.Bottom);
    }

    public void ShowMarkerMenu()
    {
        // Nothing to pick without a rack or with an empty song list.
        var playlist = AppHost.GetInstance().GetCurrentRack();
        if (playlist == null || playlist.GetSongs().Count == 0)
            return;

        var popup = new ListPopup<ColoredItem>(null);
        popup.SetFormatter(GetMarkerLabel);
        popup.SetItemChosen(item =>
        {
            // The rack may have changed while the popup was open; a stale choice is ignored.
            if (AppHost.GetInstance().GetCurrentRack() != playlist)
                return;

            // Items that are not songs, such as titles, stand for the first song after them; a
            // title at the end chooses nothing.
            var song = item as SongPerformance;
            if (song == null)
            {
                // Use the next song after the chosen item
                for (int i = playlist.GetSongs().IndexOf(item) + 1; i < playlist.GetSongs().Count; i++)
                {
                    song = playlist.GetSongs()[i] as SongPerformance;
                    if (song != null)
                        break;
                }
            }

            if (song != null)
                playlist.PlayTrack(LoadTarget.Immediate, song, StringDecoder.GetString(1410044173));
        });
        popup.AddItems(playlist.GetSongs());
        // Highlights the song now loaded.
        popup.SelectItem(playlist.GetCurrentTrack());
        popup.SetTitle(Localizer.Translate(StringDecoder.GetString(1410049134), null));

        PositionTip(_buttonMarker, popup);
    }

    /// <summary>
    /// Song labels include the formatted program number when there is one; titles use another
    /// format; any other item gets an empty label.
    /// </summary>
    static string GetMarkerLabel(ColoredItem item)
    {
        var song = item as SongPerformance;
        if (song != null)
        {
            var pn = ProgramNumbers.Format(song.GetBankedProgramNumber());
            if (!string.IsNullOrWhiteSpace(pn))
            {
                return string.Format(StringDecoder.GetString(1410046516), pn, song.GetSongName());
            }
            return song.GetSongName();
        }

        var title = item as TitleModel;
        if (title != null)
            return string.Format(StringDecoder.GetString(1410051883), title.Title);

        return string.Empty;
    }

    public void ShowTrackMenu()
    {
        var song = AppHost.GetInstance().GetCurrentSong();
        if (song == null || song.GetStateList().Count == 0)
            return;

        var popup = new ListPopup<RackState>(null);
        popup.SetFormatter(x =>
        {
            var pn = ProgramNumbers.Format(x.GetBankedProgramNumber());
            if (!string.IsNullOrWhiteSpace(pn))
            {
                return string.Format(StringDecoder.GetString(1410046516), pn, x.GetName());
            }
            return x.GetName();
        });
        // The choice applies only if the same song is still current, and the part loads instantly.
        popup.SetItemChosen(x =>
        {
            if (AppHost.GetInstance().GetCurrentSong() == song)
                song.LoadState(x, LoadMode.Instant, null);
        });
        popup.AddItems(song.GetStateList());
        popup.SelectItem(song.GetCurrentState());
        popup.SetTitle(Localizer.Translate(StringDecoder.GetString(1410049148), null));

        PositionTip(_buttonTrack, popup);
    }

    public void ShowTransposeMenu()
    {
        var song = AppHost.GetInstance().GetCurrentSong();
        if (song == null)
            return;

        var popup = new ListPopup<int>(null);
        popup.SetFormatter(x => IntervalFormat.FormatSignedInterval(x, StringDecoder.GetString(1410058902)));
        popup.SetItemChosen(x =>
        {
            if (AppHost.GetInstance().GetCurrentSong() != null)
                AppHost.GetInstance().GetCurrentSong().GetMainInput().SetTranspose(x);
        });
        // Range(-12, 25) yields -12 through +12; reversing it puts +12 at the top.
        popup.AddItems(Enumerable.Range(-12, 25).Reverse());
        // Highlights the current transpose, so 0 is selected on an untransposed song.
        popup.SelectItem(song.GetMainInput().GetTranspose());
        popup.SetTitle(Localizer.Translate(StringDecoder.GetString(1410049170), null));

        PositionTip(_buttonTranspose, popup);
    }

    #endregion

    #region Design Time Menu and Tools


    protected override void OnContextMenu(PointerKind kind, View? sender, Vector? position)
    {
        // The menu is for a button when the click hit a CustomButton or any view inside one;
        // otherwise it is the bar menu.
        var custombutton = sender?.SuperviewOfType<CustomButton>();
        var menu = BuildContextMenu(custombutton);
        // Keyboard-invoked menus may have no position, so a fixed offset near the corner is used.
        TrackPopupMenu(menu, position ?? new Vector(10, 10), kind);
    }

    /// <summary>
    /// Builds a different menu for a button than for the bar background; both start with the
    /// add-button item.
    /// </summary>
    Menu BuildContextMenu(CustomButton custombutton)
    {
        // Pre-cache current clipboard contents
        var clipboard = DataBundle.FromClipboard();
        // Private clipboard format under which buttons are copied as JSON.
        var clipboardFormat = StringDecoder.GetString(1410051895);

        Menu menu = new Menu(null);
        menu.Items.Add(new MenuItem(Localizer.Translate(StringDecoder.GetString(1410049195), null), null)
        {
            Clicked = (s) =>
            {
                var b = new CustomButton();
                if (b.ShowEditor())
                {
                    // Insert at desired position 
                    int pos = _buttonContainer.SubViews.Count - 1;
                    if (custombutton != null)
                        pos = _buttonContainer.SubViews.IndexOf(custombutton);
                    _buttonContainer.SubViews.Insert(pos, b);

                    ChangeNotifier?.Invoke();
                }
            }
        });

        if (custombutton == null)
        {
            menu.Items.Add(new MenuItem(Localizer.Translate(StringDecoder.GetString(1410059389), null), null)
            {
                Clicked = (s) =>
                {
                    // The clipboard contents were read when the menu was built, so this paste uses
                    // the same data the Enabled check tested.
                    var n = Json.Parse<CustomButton>(clipboard.GetData<string>(clipboardFormat));

                    // Insert at desired position 
                    int pos = _buttonContainer.SubViews.Count - 1;
                    if (custombutton != null)
                        pos = _buttonContainer.SubViews.IndexOf(custombutton);
                    _buttonContainer.SubViews.Insert(pos, n);

                    ChangeNotifier?.Invoke();
                },
                Enabled = clipboard.QueryFormat(clipboardFormat),
            });
        }

        if (custombutton != null)
        {
            menu.Items.Add(new MenuItem(Localizer.Translate(StringDecoder.GetString(1410049214), null), null)
            {
                Clicked = (s) =>
                {
                    // Duplicate: a JSON clone goes into the editor and is placed right after the
                    // original only if the dialog is confirmed.
                    var n = Json.Clone(custombutton);
                    if (n.ShowEditor())
                    {
                        _buttonContainer.SubViews.Insert(_buttonContainer.SubViews.IndexOf(custombutton) + 1, n);
                        ChangeNotifier?.Invoke();
                    }
                }
            });

            menu.Items.Add(new MenuSeparator());

            menu.Items.Add(new MenuItem(Localizer.Translate(StringDecoder.GetString(1410044418), null), null)
            {
                Clicked = (s) =>
                {
                    // Cut: copies the button's JSON to the clipboard, then removes the button.
                    var d = new DataBundle();
                    d.Add(clipboardFormat, Json.Format(custombutton));
                    d.SetClipboard();

                    _buttonContainer.SubViews.Remove(custombutton);
                    ChangeNotifier?.Invoke();
                }
            });

            menu.Items.Add(new MenuItem(Localizer.Translate(StringDecoder.GetString(1410044424), null), null)
            {
                Clicked = (s) =>
                {
                    var d = new DataBundle();
                    d.Add(clipboardFormat, Json.Format(custombutton));
                    d.SetClipboard();
                }
            });

            menu.Items.Add(new MenuItem(Localizer.Translate(StringDecoder.GetString(1410044907), null), null)
            {
                Clicked = (s) =>
                {
                    var replace = Json.Parse<CustomButton>(clipboard.GetData<string>(clipboardFormat));

                    // Insert at desired position 
                    int pos = _buttonContainer.SubViews.IndexOf(custombutton);
                    _buttonContainer.SubViews.Insert(pos, replace);

                    ChangeNotifier?.Invoke();
                },

                Enabled = clipboard.QueryFormat(clipboardFormat),
            });

            menu.Items.Add(new MenuItem(Localizer.Translate(StringDecoder.GetString(1410044919), null), null)
            {
                Clicked = (s) =>
                {
                    _buttonContainer.SubViews.Remove(custombutton);
                    ChangeNotifier?.Invoke();
                }
            });

            menu.Items.Add(new MenuSeparator());

            menu.Items.Add(new MenuItem(Localizer.Translate(StringDecoder.GetString(1410049236), null), null)
            {
                // The first button cannot move left.
                Enabled = _buttonContainer.SubViews.IndexOf(custombutton) > 0,
                Clicked = (s) =>
                {
                    int pos = _buttonContainer.SubViews.IndexOf(custombutton);
                    // Remove then insert at pos - 1 swaps the button with its left neighbour.
                    _buttonContainer.SubViews.RemoveAt(pos);
                    _buttonContainer.SubViews.Insert(pos - 1, custombutton);
                    ChangeNotifier?.Invoke();
                }
            });
            menu.Items.Add(new MenuItem(Localizer.Translate(StringDecoder.GetString(1410049259), null), null)
            {
                // Count - 2 is the last button before the stretch view, so the last button cannot
                // move right and the stretch view stays last.
                Enabled = _buttonContainer.SubViews.IndexOf(custombutton) < _buttonContainer.SubViews.Count - 2,
                Clicked = (s) =>
                {
                    int pos = _buttonContainer.SubViews.IndexOf(custombutton);
                    _buttonContainer.SubViews.RemoveAt(pos);
                    _buttonContainer.SubViews.Insert(pos + 1, custombutton);
                    ChangeNotifier?.Invoke();
                }
            });

            menu.Items.Add(new MenuSeparator());

            menu.Items.Add(new ColorMenu(custombutton, null, false, null));

            menu.Items.Add(new MenuItem(Localizer.Translate(StringDecoder.GetString(1410049273), null), null)
            {
                Clicked = (s) =>
                {
                    if (custombutton.ShowEditor())
                    {
                        ChangeNotifier?.Invoke();
                    }
                }
            });
        }

        if (custombutton == null)
        {
            menu.Items.Add(new MenuSeparator());

            var layouts = new Menu(Localizer.Translate(StringDecoder.GetString(1410049805), null));
            menu.Items.Add(layouts);
            foreach (var lay in _layoutsJson.Keys.OrderBy(x => x))
            {
                layouts.Items.Add(new MenuItem(lay, null)
                {
                    Clicked = (s) => SwitchLayout(lay),
                    Checked = lay == GetCurrentLayoutName(),
                });
            }

            layouts.Items.Add(new MenuSeparator());

            layouts.Items.Add(new MenuItem(Localizer.Translate(StringDecoder.GetString(1410049823), null), null)
            {
                Clicked = (s) => SaveAs(),
            });

            if (_layoutsJson.Count > 1)
            {
                var delete = new Menu(Localizer.Translate(StringDecoder.GetString(1410057384), null));
                layouts.Items.Add(delete);
                // Only offered with more than one layout, and the current layout is left off the
                // list.
                foreach (var lay in _layoutsJson.Keys.Where(x => x != GetCurrentLayoutName() /* don't let user delete current */).OrderBy(x => x))
                {
                    delete.Items.Add(
                        new MenuItem(lay, null)
                        {
                            Clicked = (s) =>
                            {
                                if (MessageBox.PromptYesNo(string.Format(Localizer.Translate(StringDecoder.GetString(1410051931), null), lay)))
                                {
                                    // Only the saved entry is removed; the live bar is not
                                    // changed.
                                    _layoutsJson.Remove(lay);
                                }
                            }
                        }
                    );
                }
            }

            layouts.Items.Add(new MenuSeparator());

            layouts.Items.Add(new MenuItem(Localizer.Translate(StringDecoder.GetString(1410049833), null), null)
            {
                Clicked = (s) => Export(),
            });
            layouts.Items.Add(new MenuItem(Localizer.Translate(StringDecoder.GetString(1410049848), null), null)
            {
                Clicked = (s) => Import(),
            });

            menu.Items.Add(new MenuSeparator());

            // Each AddRow entry toggles a group's visibility, checked while shown.
            AddRow(menu, Localizer.Translate(StringDecoder.GetString(1410049871), null), _buttonRecord);
            AddRow(menu, Localizer.Translate(StringDecoder.GetString(1410049881), null), _buttonPlay);
            AddRow(menu, Localizer.Translate(StringDecoder.GetString(1410049893), null), _buttonPause);
            AddRow(menu, Localizer.Translate(StringDecoder.GetString(1410049904), null), _buttonStop);
            AddRow(menu, Localizer.Translate(StringDecoder.GetString(1410049916), null), _comboLoopMode);

            menu.Items.Add(new MenuSeparator());

            AddRow(menu, Localizer.Translate(StringDecoder.GetString(1410049939), null), _containerTransposeLabel);
            AddRow(menu, Localizer.Translate(StringDecoder.GetString(1410049954), null), _containerTempoLabel);
            AddRow(menu, Localizer.Translate(StringDecoder.GetString(1410049965), null), _containerSongLabel);
            AddRow(menu, Localizer.Translate(StringDecoder.GetString(1410049984), null), _containerState);
            AddRow(menu, Localizer.Translate(StringDecoder.GetString(1410050011), null), _containerCondition);

            menu.Items.Add(new MenuSeparator());

            menu.Items.Add(new BindingMenuItem());

            menu.Items.Add(new MenuSeparator());

            menu.Items.Add(
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1410050028), null), null)
                {
                    // Lock toggling goes through SetLocked so the button container follows.
                    Checked = IsLocked(),
                    Clicked = (i) => SetLocked(!IsLocked()),
                }
            );
        }

        return menu;
    }

    /// <summary>
    /// Saves the current layout, then starts the new one from the chosen kind before saving it
    /// under the entered name, which becomes current.
    /// </summary>
    void SaveAs()
    {
        try
        {
            // The dialog gets LayoutExists to check the entered name against existing layouts.
            var dlg = new NameEntryDialog(LayoutExists);
            if (!dlg.DoModal())
                return;

            // Saves the old layout first, so its edits are kept before the buttons are replaced.
            SaveLayout(null);

            // Minimal keeps the current buttons as the new layout's start; every other kind clears
            // them.
            if (dlg.GetSelectedKind() != NameEntryDialog.EntryKind.Minimal)
            {
                _buttonContainer.SubViews.Clear();

                // A kind matched by neither case ends with the stretch view alone.
                switch (dlg.GetSelectedKind())
                {
                    case NameEntryDialog.EntryKind.Small_Project:
                        InitOriginalSetup();
                        break;

                    case NameEntryDialog.EntryKind.MetalRun:
                        InitOriginalSetup();
                        InitControllerSetup();
                        break;
                }

                // Finish up
                _buttonContainer.SubViews.Add(new View() { Width = AutoSize.FillParent });
                _buttonContainer.InvalidateLayout();
                ChangeNotifier?.Invoke();
            }

            SaveLayout(dlg.GetEnteredName());
        }
        catch (Exception x)
        {
            MessageBox.Error(Localizer.Translate(StringDecoder.GetString(1410050046), null), x);
        }
    }

    void Export()
    {
        var dlg = new FileDialog();
        dlg.LoadFileTypes = [Localizer.Translate(StringDecoder.GetString(1410049564), null), StringDecoder.GetString(1410049599), Localizer.Translate(StringDecoder.GetString(1410049624), null), StringDecoder.GetString(1410049640)];

        if (!DialogHelpers.PromptForFileWithOption(dlg))
            return;

        try
        {
            // Writes the live state, not the stored dictionary, so it matches what is on screen.
            Json.WriteFileAtomic(dlg.FileName, CreateStateSnapshot());
        }
        catch (Exception x)
        {
            MessageBox.Error(string.Format(Localizer.Translate(StringDecoder.GetString(1410049654), null), dlg.FileName), x);
        }
    }

    void Import()
    {
        var dlg = new FileDialog();
        dlg.LoadFileTypes = [Localizer.Translate(StringDecoder.GetString(1410049564), null), StringDecoder.GetString(1410049599), Localizer.Translate(StringDecoder.GetString(1410049624), null), StringDecoder.GetString(1410049640)];
        if (!DialogHelpers.PromptForFile(dlg))
            return;

        try
        {
            // Applies the file straight to the views; the stored layout changes only on the next
            // save.
            Json.ParseFileInto(dlg.FileName, CreateStateSnapshot());
        }
        catch (Exception x)
        {
            MessageBox.Error(string.Format(Localizer.Translate(StringDecoder.GetString(1410049690), null), dlg.FileName), x);
        }
    }

    /// <summary>
    /// Adds a menu item that shows and flips whether item is visible.
    /// </summary>
    void AddRow(Menu parent, string text, View item)
    {
        parent.Items.Add(new MenuItem(text, null)
        {
            Checked = !item.Gone,
            Clicked = (i) => item.Gone = !item.Gone,
        });
    }


    public bool IsLocked()
    {
        return base.Locked;
    }

    public void SetLocked(bool value)
    {
        base.Locked = value;
        _buttonContainer.Locked = value;
    }

    #endregion

    protected override void OnLoadTheme()
    {
        base.OnLoadTheme();
        Background = GetThemeClass<ThemeData>().Background;

    }

    #region Model to View Updates

    void RefreshTransportState()
    {
        var transport = AppHost.GetInstance().GetTransport();
        bool isPlaying = transport != null && transport.IsPlaying();
        // Play and pause show checked for their matching transport state; with no transport both
        // are unchecked.
        _buttonPlay.GetActionButton().StateChecked = transport != null && transport.GetTransportState() == TransportState.Playing;
        _buttonPause.GetActionButton().StateChecked = transport != null && transport.GetTransportState() == TransportState.Paused;
        // Play, pause and stop are disabled whenever the transport does not report playing.
        _buttonPlay.GetActionButton().StateDisabled = !isPlaying;
        _buttonPause.GetActionButton().StateDisabled = !isPlaying;
        _buttonStop.GetActionButton().StateDisabled = !isPlaying;
        // Record is disabled only when there is no transport.
        _buttonRecord.StateDisabled = transport == null;
    }

    void RefreshLoopMode()
    {
        ButtonExtensions.SetLoopModeState(_comboLoopMode.GetActionButton(), AppHost.GetInstance().GetTransport().GetLoopMode());
    }

    void SyncFlash()
    {
        _flashController.SyncMetronome();
    }

    /// <summary>
    /// None only clears the checked state and leaves the alternate flag as it was. A beat other
    /// than the downbeat is shown with the alternate state.
    /// </summary>
    void RefreshFlash()
    {
        switch (_flashController.GetState())
        {
            case FlashController.FlashState.None:
                _buttonFlash.StateChecked = false;
                return;

            case FlashController.FlashState.Downbeat:
                _buttonFlash.StateChecked = true;
                _buttonFlash.StateAlternate = false;
                return;

            case FlashController.FlashState.Beat:
                _buttonFlash.StateChecked = true;
                _buttonFlash.StateAlternate = true;
                return;
        }
    }

    void RefreshTranspose()
    {
        // Checked when the current song has a non-zero transpose; with no song it is unchecked.
        _buttonTranspose.StateChecked = AppHost.GetInstance().GetCurrentSong() != null && AppHost.GetInstance().GetCurrentSong().GetMainInput().GetTranspose() != 0;
    }

    /// <summary>
    /// Passes one incoming MIDI event to every custom button, each of which decides whether it
    /// matches.
    /// </summary>
    void CustomButtonGlobalMidiReceived(MidiCompositeEvent2 midievent)
    {
        foreach (CustomButton b in _buttonContainer.SubViews.OfType<CustomButton>())
        {
            b.HandleMidiEvent(midievent);
        }
    }

    #endregion

    #region Model Changed Notifications
    void OnTransportStateChanged()
    {
        RefreshTransportState();
    }

    void OnScoreLoopChanged()
    {
        RefreshTransportState();
    }

    void OnLoopModeChanged()
    {
        RefreshLoopMode();
    }

    void OnRecordingChanged()
    {
        // Record shows checked while the recording settings report busy.
        _buttonRecord.GetActionButton().StateChecked = AppHost.GetInstance().GetRecordingSettings().IsBusy();
    }

    bool LayoutExists(string name)
    {
        return _layoutsJson.ContainsKey(name);
    }
    #endregion

    class ThemeData
    {
        public IDrawable Background;
    }

    /// <summary>
    /// Button fires max once per click, MomentaryButton sends max while held and min on release,
    /// ToggleButton alternates between them, and Slider sends each distinct rounded value while
    /// dragged.
    /// </summary>
    public enum CustomButtonStyle
    {
        Button = 0,
        MomentaryButton = 1,
        ToggleButton = 2,
        Slider = 3,
    }
}
