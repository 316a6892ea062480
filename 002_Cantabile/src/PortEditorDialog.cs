/*
 * Edits one media track's settings in a modal dialog: its name, its file path, several numeric
 * values, and an ordered list of port maps. The kind of port map follows the chosen file, either
 * audio ChannelRoute items or MIDI MidiPortSettings items. Each change of the file path runs
 * UpdateContent, which reclassifies the file, reopens it into _doc, gathers MIDI track names and
 * shows only the matching list. The list boxes start from JSON clones of the track's assignments,
 * so adding, editing, reordering and loading presets change only those copies. OnOK validates
 * every field before it writes anything back to the track, and the dialog disposes _doc on each
 * reload and on close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;
using Topten.JsonKit;

public sealed class PortEditorDialog : Dialog
{
    /// <summary>
    /// The rack supplies the shared preset store and the default preset names, and it is passed on
    /// to the per-map editor dialogs.
    /// </summary>
    MediaPlayerRack _engine;
    MediaTrack _docInfo;
    ListBox<ChannelRoute> _audioPortMaps;
    ListBox<MidiPortSettings> _midiPortMaps;
    Button _addMap;
    Button _editMapProperties;
    Button _deleteMap;
    Button _moveDown;
    Button _moveUp;
    TextField _documentName;
    TextField _fileName;
    TextField _latencyMsTextbox;
    TextField _timeOffsetMsTextbox;
    PercentSpinnerField _dynamicPort;
    ChannelSelector _deviceMap;
    NumericField _transpose;
    CheckBox _tickSyncCheckbox;
    /// <summary>
    /// The kind of the current file, recomputed by UpdateContent on each path change; it picks
    /// which list is shown, which preset set is offered and which list OnOK stores.
    /// </summary>
    MediaKind _sessionType;
    /// <summary>
    /// The opened file, or null when the current path could not be opened; null disables the map
    /// buttons and makes OnOK ask before it goes on.
    /// </summary>
    TransportClip _doc;
    /// <summary>
    /// Track names from the opened MIDI document, indexed by a map's SourceTrack; null for audio
    /// files or when opening failed.
    /// </summary>
    List<string> _channelNames;

    /// <summary>
    /// Builds the whole view tree once and seeds each control from docInfo; nothing goes back to
    /// docInfo until OnOK succeeds.
    /// </summary>
    public PortEditorDialog(MediaPlayerRack engine, MediaTrack docInfo)
    {
        _engine = engine;
        _docInfo = docInfo;

        Title = LocalisedString("Document Settings");
        Resizeable = true;

        _deviceMap = new ChannelSelector
        {
            Id = "DeviceMap",
            Width = AutoSize.FillParent,
        };
        // The gain seeds the device selector; OnOK reads it back with ReadValue and stores it
        // through SetGain.
        _deviceMap.WriteValue(docInfo.GetGain());

        _dynamicPort = new PercentSpinnerField
        {
            Id = "DynamicPort",
            Width = AutoSize.FillParent,
        };
        // The allowed range is 0.1 to 5, and the starting value comes from GetSpeed; OnOK casts
        // the result back to float for SetSpeed.
        _dynamicPort.SetMinimum(0.1f);
        _dynamicPort.SetMaximum(5);
        _dynamicPort.SetValue(docInfo.GetSpeed());

        _transpose = new NumericField
        {
            Id = StringDecoder.GetString(1410021623),
            Width = AutoSize.FillParent,
            ColumnSpan = 2,
        };
        // The transpose value round-trips unchanged through GetTranspose and SetTranspose.
        _transpose.SetValue(docInfo.GetTranspose());

        // The variable is assigned inside the initializer below so that one more button can be
        // added to that row once the tree exists.
        OKCancelButtons okCancelButtons;

        Content = new LinearLayout(Orientation.Vertical)
        {
            Spacing = 8,
            Padding = new EdgeInsets(10),
            InitSubViews = new View[]
            {
                new ThemedTextView(LocalisedString("Document")),

                new GridLayout
                {
                    Columns = GridMetrics.FromSizes(AutoSize.WrapContent, AutoSize.FillParent),
                    ColumnSpacing = 8,
                    RowSpacing = 8,
                    MarginLeft = 10,
                    InitSubViews= new View[]
                    {
                        new Label(LocalisedString("Name:")){ MinWidth = 60 },
                        _documentName = new TextField
                        {
                            Id = "DocumentName",
                            MinWidth = 280,
                            Width = AutoSize.FillParent,
                            Text = docInfo.GetName(),
                        },
                        new Label(LocalisedString("File:")),
                        _fileName = new TextField
                        {
                            Id = "FileName",
                            MinWidth = 400,
                            Width = AutoSize.FillParent,
                            Text = docInfo.GetFileName(),
                            TextChanged = UpdateContent,
                        },
                        new View(),
                        new Button(LocalisedString("Browse..."))
                        {
                            Id="BrowseDocument",
                            GravityOverride = Gravity.Right,
                            Click = OnBrowseDocument,
                        }
                    }
                },

                new ThemedTextView(LocalisedString("Engine")),

                new GridLayout
                {
                    Height = AutoSize.WrapContent,
                    Columns = GridMetrics.Repeat(5, AutoSize.WrapContent),
                    ColumnSpacing = 8,
                    RowSpacing = 8,
                    MarginLeft = 10,

                    InitSubViews = new View[]
                    {
                        new Label(LocalisedString("Latency:")){ MinWidth = 60 },
                        _latencyMsTextbox = new TextField
                        {
                            Id = "Latency",
                            Text = docInfo.GetTempo() == null ? string.Empty : docInfo.GetTempo().Value.ToString(),
                        },
                        new Label(LocalisedString("Time Offset:")),
                        _timeOffsetMsTextbox = new TextField
                        {
                            Id = "TimeOffset",
                            Text = docInfo.GetTimeSignature() == null ? string.Empty : docInfo.GetTimeSignature().Value.ToString(),
                        },
                        new FrameLayout{ Width = 100 },
                        new Label(LocalisedString("Controller Device:")),
                        _deviceMap,
                        new Label(LocalisedString("Page Turner:")),
                        _dynamicPort,
                        new View(),
                        new Label(LocalisedString(StringDecoder.GetString(1410021601))),
                        _transpose,
                        _tickSyncCheckbox = new CheckBox(LocalisedString("Enable tick tock clock use")){
                            Id = "EnableTickSync",
                            Checked = docInfo.GetIgnoreGlobalTranspose(),
                            ColumnSpan = 2,
                        }
                    }
                },

                new ThemedTextView(LocalisedString("Port Maps")),

                new LinearLayout(Orientation.Horizontal)
                {
                    Spacing = 8,
                    MinHeight = 80,
                    InitSubViews = new View[]
                    {
                        _midiPortMaps = new ListBox<MidiPortSettings>
                        {
                            Id = "MidiPortMaps",
                            Width = AutoSize.FillParent,
                            Height = AutoSize.FillParent,
                            Columns = new Column[]
                            {
                                new Column(LocalisedString("Cantabile Input"), 120),
                                new Column(LocalisedString("MIDI Output"), 120),
                                new Column(LocalisedString("Output Channel"), 120),
                            },
                            FormatSubItem = (a, index) =>
                            {
                                // Column 0 shows the 1-based source track, prefixed with the track
                                // name when one is known. For example, SourceTrack 2 with names
                                // Bass, Piano, Drums shows "3: Drums"; an empty name or an index
                                // beyond the list shows just "3".
                                switch (index)
                                {
                                    case 0:
                                        // The bounds check also covers _channelNames being null,
                                        // which happens for audio files and for paths that failed
                                        // to open.
                                        if (_channelNames != null && a.SourceTrack >= 0 && a.SourceTrack < _channelNames.Count && !string.IsNullOrEmpty(_channelNames[a.SourceTrack]))
                                        {
                                            return string.Format(LocalisedString("{0}: {1}"), a.SourceTrack + 1, _channelNames[a.SourceTrack]);
                                        }
                                        return string.Format(LocalisedString("{0}"), a.SourceTrack + 1);

                                    case 1: return a.PortName;
                                    case 2:
                                        {
                                            // An empty channel set means no channel filter and
                                            // shows "All"; otherwise the count gets a plural
                                            // suffix, so 1 gives "1 channel" and 3 gives "3
                                            // channels".
                                            if (a.GetMidiFilter().GetChannels().Count == 0)
                                                return "All";

                                            var channelCount = a.GetMidiFilter().GetChannels().Count;
                                            return string.Format(LocalisedString("{0} channel{1}"), channelCount, channelCount == 1 ? string.Empty : "s");
                                        }
                                }
                                // Any column index other than 0, 1 or 2 gets no text.
                                return null;
                            },
                            LoadItems = docInfo.MidiPortAssignments == null ? null : Json.Clone(docInfo.MidiPortAssignments),
                            DoubleClick = OnDoubleClickPortMap,
                            ProvideContextMenu = CreateMapContextMenu,
                        },
                        _audioPortMaps = new ListBox<ChannelRoute>
                        {
                            Id = "AudioPortMaps",
                            Width = AutoSize.FillParent,
                            Height = AutoSize.FillParent,
                            Columns = new Column[]
                            {
                                new Column(LocalisedString("Asio Output"), 120),
                                new Column(LocalisedString("Plugin Input"), 120),
                                new Column(LocalisedString("Effective Latency"), 120),
                            },
                            FormatSubItem = (a, index) =>
                            {
                                // Source channels are shown 1-based, so SourceChannel 0 appears as
                                // "1"; the port name and the PortChannel value are shown as they
                                // are.
                                switch (index)
                                {
                                    case 0: return string.Format("{0}", a.SourceChannel + 1);
                                    case 1: return a.PortName;
                                    case 2: return a.PortChannel;
                                }
                                return null;
                            },
                            LoadItems = docInfo.AudioPortAssignments == null ? null : Json.Clone(docInfo.AudioPortAssignments),
                            DoubleClick = OnDoubleClickPortMap,
                        },
                        new LinearLayout(Orientation.Vertical)
                        {
                            Width = AutoSize.WrapContent,
                            Height = AutoSize.WrapContent,
                            Spacing = 5,
                            InitSubViews = new View[]
                            {
                                _addMap = new Button(LocalisedString("Add"))
                                {
                                    Id = "AddMap",
                                    Click = OnAddMap
                                },
                                _editMapProperties = new Button(LocalisedString("Edit"))
                                {
                                    Id = "EditMap",
                                    Click = OnDoubleClickPortMap,
                                },
                                _deleteMap = new Button(LocalisedString("Remove"))
                                {
                                    Id = "DeleteMap",
                                    Click = OnDeleteMap,
                                },
                                new LinearLayout(Orientation.Horizontal)
                                {
                                    Height = AutoSize.WrapContent,
                                    Spacing = 5,
                                    InitSubViews= new View[]
                                    {
                                        _moveUp = new Button("▲"){
                                            Name = LocalisedString("Move map up"),
                                            Id = "MoveUp",
                                            Width = AutoSize.FillParent,
                                            Click = OnMoveMapUp,
                                        },
                                        _moveDown = new Button("▼"){
                                            Name = LocalisedString("Move map down"),
                                            Id = "MoveDown",
                                            Width = AutoSize.FillParent,
                                            Click = OnMoveMapDown,
                                        },
                                    }
                                },
                                new Button(LocalisedString("Presets"))
                                {
                                    HasDropArrow = true,
                                    ProvidePopupMenu = () => CreatePublishMenu(),
                                }
                            }
                        },

                    }
                },

                okCancelButtons = new OKCancelButtons(Orientation.Horizontal),
            }
        };

        // Adds one more button to the OK/Cancel row; its label and Id come from decoded strings,
        // and clicking it opens a URL through OpenHomepage.
        okCancelButtons.SubViews.Add(new Button(LocalisedString(StringDecoder.GetString(1410021908)))
        {
            Id = StringDecoder.GetString(1410021920),
            Click = OpenHomepage,
        });

        // Must run after every control exists: it opens the starting file, loads channel names,
        // shows the right list and sets the button states.
        UpdateContent();
    }

    /// <summary>
    /// All UI text goes through Localizer.Translate with a null second argument.
    /// </summary>
    static string LocalisedString(string text)
    {
        return Localizer.Translate(text, null);
    }

    static void OpenHomepage()
    {
        Platform.OpenURL(StringDecoder.GetString(1410021782));
    }

    /// <summary>
    /// Up passes -1 and down passes +1 to MoveMap, so each click moves the selection by one place.
    /// </summary>
    void OnMoveMapUp() { MoveMap(-1); }
    void OnMoveMapDown() { MoveMap(1); }

    /// <summary>
    /// The preset set depends on _sessionType; callers that add or remove presets cast the result
    /// back to its concrete List type and change the store in place.
    /// </summary>
    IEnumerable<NamedItem2> GetPortMapPresets()
    {
        return MediaPlayerRack.Presets.GetPresets(_sessionType);
    }

    /// <summary>
    /// Rebuilt each time the Presets button opens, so it always shows the current presets and
    /// default. For each preset, taken in case-insensitive name order, it adds a load item, an item
    /// in the remove submenu and a toggle in the default submenu.
    /// </summary>
    Menu CreatePublishMenu()
    {
        var menu = new Menu(null);
        var presets = GetPortMapPresets();
        var removeMenu = new Menu(LocalisedString("Remove"));
        var defaultMenu = new Menu(LocalisedString(StringDecoder.GetString(1410021943)));
        // The current default is read once, when the menu is built; both the check marks and the
        // toggle logic compare against this snapshot.
        var currentDefault = _sessionType == MediaKind.Midi ? _engine.GetDefaultMidiPreset() : _engine.GetDefaultAudioPreset();

        foreach (var i in presets.OrderBy(x => x.Name, StringComparer.OrdinalIgnoreCase))
        {
            menu.Items.Add(new MenuItem(i.Name, null)
            {
                Clicked = (s) =>
                {
                    if (_sessionType == MediaKind.Midi)
                    {
                        // Loading replaces the visible list with a JSON clone of the preset's
                        // assignments, so later edits in the dialog do not change the stored
                        // preset.
                        _midiPortMaps.Items.Clear();
                        _midiPortMaps.Items.AddRange(Json.Clone((AssignmentCollection)i).Assignments);
                    }
                    else
                    {
                        _audioPortMaps.Items.Clear();
                        _audioPortMaps.Items.AddRange(Json.Clone((AssignmentsSettings)i).assignments);
                    }
                }
            });

            removeMenu.Items.Add(new MenuItem(i.Name, null)
            {
                Clicked = (s) =>
                {
                    // Removes that preset object from the store list for the current session type;
                    // the visible port maps are left as they are.
                    if (_sessionType == MediaKind.Midi)
                    {
                        ((List<AssignmentCollection>)GetPortMapPresets()).Remove((AssignmentCollection)i);
                    }
                    else
                    {
                        ((List<AssignmentsSettings>)GetPortMapPresets()).Remove((AssignmentsSettings)i);
                    }
                }
            });

            defaultMenu.Items.Add(new MenuItem(i.Name, null)
            {
                Checked = currentDefault == i.Name,
                Clicked = (s) =>
                {
                    // Clicking the item that is already the default clears it to null, and
                    // clicking any other item makes that one the default. For example, with
                    // default "Stage", clicking "Stage" clears it and clicking "Home" sets "Home".
                    var name = currentDefault == i.Name ? null : i.Name;
                    if (_sessionType == MediaKind.Midi)
                    {
                        _engine.SetDefaultMidiPreset(name);
                    }
                    else
                    {
                        _engine.SetDefaultAudioPreset(name);
                    }
                }
            });
        }

        // With no presets, a disabled placeholder item stands in for the empty list.
        if (!presets.Any())
        {
            menu.Items.Add(new MenuItem(LocalisedString(StringDecoder.GetString(1410021952)), null) { Enabled = false });
        }

        menu.Items.Add(new MenuSeparator());

        menu.Items.Add(new MenuItem(LocalisedString("Save Preset..."), null) { Clicked = (s) => OnSavePreset() });

        // The remove and default submenus are added only when at least one preset exists.
        if (presets.Any())
        {
            menu.Items.Add(removeMenu);
            menu.Items.Add(new MenuSeparator());
            menu.Items.Add(defaultMenu);
        }

        return menu;
    }

    /// <summary>
    /// Asks for a name, and cancelling leaves the store untouched. A JSON clone of the visible list
    /// is saved through ListExtensions2.AddNamed, so later edits in the dialog do not reach the
    /// saved preset.
    /// </summary>
    void OnSavePreset()
    {
        var dlg = new TextInputDialog3(null);
        if (!dlg.DoModal())
        {
            return;
        }

        // The MIDI branch returns early, so the audio path below runs for every other session
        // type.
        if (_sessionType == MediaKind.Midi)
        {
            var m = new AssignmentCollection();
            m.Name = dlg.GetText();
            m.Assignments = Json.Clone(_midiPortMaps.Items.ToList());
            ListExtensions2.AddNamed((List<AssignmentCollection>)GetPortMapPresets(), m);
            return;
        }

        var a = new AssignmentsSettings();
        a.Name = dlg.GetText();
        a.assignments = Json.Clone(_audioPortMaps.Items.ToList());
        ListExtensions2.AddNamed((List<AssignmentsSettings>)GetPortMapPresets(), a);
    }

    /// <summary>
    /// This menu is attached only to the MIDI list and appears only when an item is selected;
    /// returning null shows no menu.
    /// </summary>
    Menu CreateMapContextMenu()
    {
        if (_midiPortMaps.SelectedItem == null)
        {
            return null;
        }

        var menu = new Menu(null);
        menu.InitItems = new MenuItem[]
        {
            new MenuItem(LocalisedString(StringDecoder.GetString(1410021995)), null)
            {
                Clicked = OnShowChannelInfo,
            }
        };
        return menu;
    }

    /// <summary>
    /// Shows the details of the document track that the selected map reads from. A fixed message
    /// appears instead when nothing is selected, when _doc is not an AudioMixer, or when
    /// SourceTrack is outside the track list.
    /// </summary>
    void OnShowChannelInfo(MenuItem item)
    {
        if (_midiPortMaps.SelectedItem != null)
        {
            var mixer = _doc as AudioMixer;
            if (mixer != null)
            {
                int index = _midiPortMaps.SelectedItem.SourceTrack;
                if (index >= 0 && index < mixer.GetTracks().Count)
                {
                    MessageBox.Information(mixer.GetTracks()[index].GetDetails());
                    return;
                }
            }
        }
        MessageBox.Information(LocalisedString(StringDecoder.GetString(1410022018)));
    }

    void OnBrowseDocument()
    {
        // The filter list alternates a label with a pattern. Each pattern joins the file
        // extensions with the decoded separator, after prefixing every extension with a decoded
        // string.
        var separator = StringDecoder.GetString(1410056201);
        var dlg = new FileDialog();
        dlg.FileName = _fileName.Text;
        // Four label and pattern pairs: all supported files, audio files, MIDI files, and a fourth
        // entry with a fixed pattern.
        dlg.LoadFileTypes = new string[]
        {
            LocalisedString(StringDecoder.GetString(1410022042)),
            string.Join(separator, MediaPlayerRack.AllFileExtensions.Select(x => StringDecoder.GetString(1410021846) + x)),
            LocalisedString(StringDecoder.GetString(1410022060)),
            string.Join(separator, MediaPlayerRack.AudioFileExtensions.Select(x => StringDecoder.GetString(1410021846) + x)),
            LocalisedString(StringDecoder.GetString(1410022082)),
            string.Join(separator, MediaPlayerRack.MidiFileExtensions.Select(x => StringDecoder.GetString(1410021846) + x)),
            LocalisedString(StringDecoder.GetString(1410049624)),
            StringDecoder.GetString(1410049640),
        };

        // Cancelling leaves the path as it was.
        if (!DialogHelpers.PromptForFile(dlg))
        {
            return;
        }

        // UpdateContent is called explicitly so the newly chosen file is reopened and the list
        // visibility is refreshed.
        _fileName.Text = dlg.FileName;
        UpdateContent();
    }

    /// <summary>
    /// The checks run in this order: name, file kind, existence, empty map list, latency, time
    /// offset. Any thrown error or cancellation leaves docInfo untouched, because writing starts
    /// only after every check has passed.
    /// </summary>
    protected override void OnOK()
    {
        if (string.IsNullOrWhiteSpace(_documentName.Text))
        {
            throw new ValidationError(LocalisedString("Please enter a document name"), _documentName);
        }

        var type = MediaPlayerRack.GetMediaKind(_fileName.Text);
        if (type == MediaKind.Unknown)
        {
            throw new ValidationError(string.Format(LocalisedString("The file '{0}' is not a valid Cantabile document"), _fileName.Text), null);
        }

        // _doc is null when UpdateContent could not open the path; answering No cancels the OK.
        if (_doc == null)
        {
            if (!MessageBox.PromptYesNo(string.Format(LocalisedString("The document '{0}' does not exist. Create it?"), _fileName.Text)))
            {
                throw new OperationCanceledException();
            }
        }

        // Only the list for the current kind counts; an empty one needs confirmation, since the
        // track would then process no input or output.
        if ((_sessionType == MediaKind.Audio && _audioPortMaps.Items.Count == 0) ||
            (_sessionType == MediaKind.Midi && _midiPortMaps.Items.Count == 0))
        {
            if (!MessageBox.PromptYesNo(LocalisedString("No port map defined for this document, input/output won't be processed. Are you sure you want to continue?")))
            {
                throw new OperationCanceledException();
            }
        }

        // Latency is optional for MIDI files and required for audio files. When given, it must
        // parse as a double (current culture) and lie between 5 and 300 inclusive, so "4" is
        // rejected, "5" and "300" pass, and "" passes only for MIDI.
        double? latency = null;
        if (!string.IsNullOrWhiteSpace(_latencyMsTextbox.Text))
        {
            double latencyCandidate;
            if (!double.TryParse(_latencyMsTextbox.Text, out latencyCandidate) || latencyCandidate < 5 || latencyCandidate > 300)
            {
                throw new ValidationError(string.Format(LocalisedString("Latency must be between {0}-{1}ms"), 5, 300), _latencyMsTextbox);
            }
            latency = latencyCandidate;
        }
        else if (type == MediaKind.Audio)
        {
            throw new ValidationError(LocalisedString("Please enter the audio buffer latency"), _latencyMsTextbox);
        }

        // The time offset is parsed with TileSize.TryParse and follows the same rule: optional for
        // MIDI, required for audio.
        TileSize? timeOffset = null;
        if (!string.IsNullOrWhiteSpace(_timeOffsetMsTextbox.Text))
        {
            TileSize offsetCandidate;
            if (!TileSize.TryParse(_timeOffsetMsTextbox.Text, out offsetCandidate))
            {
                throw new ValidationError(LocalisedString("Time offset isn't a number"), _timeOffsetMsTextbox);
            }
            timeOffset = offsetCandidate;
        }
        else if (type == MediaKind.Audio)
        {
            throw new ValidationError(LocalisedString("Please enter the audio output time offset"), _timeOffsetMsTextbox);
        }

        // From here on every field is written back; the latency goes through SetTempo and the
        // offset through SetTimeSignature.
        _docInfo.SetName(_documentName.Text);
        _docInfo.SetFileName(_fileName.Text);
        _docInfo.SetTempo(latency);
        _docInfo.SetTimeSignature(timeOffset);
        _docInfo.SetSpeed((float)_dynamicPort.GetValue());
        _docInfo.SetGain((float)_deviceMap.ReadValue());
        _docInfo.SetTranspose(_transpose.GetValue());
        _docInfo.SetIgnoreGlobalTranspose(_tickSyncCheckbox.Checked);

        // Only the list for the current kind is stored, and the other assignment set is cleared to
        // null. ToList hands the track a new list rather than the list box's own collection.
        if (_sessionType == MediaKind.Audio)
        {
            _docInfo.AudioPortAssignments = _audioPortMaps.Items.ToList();
            _docInfo.MidiPortAssignments = null;
        }

        if (_sessionType == MediaKind.Midi)
        {
            _docInfo.AudioPortAssignments = null;
            _docInfo.MidiPortAssignments = _midiPortMaps.Items.ToList();
        }

        // The base OK runs only after all values have been written.
        base.OnOK();
    }

    /// <summary>
    /// Releases the opened document however the dialog closes, OK or Cancel.
    /// </summary>
    protected override void OnDidClose()
    {
        base.OnDidClose();

        if (_doc != null)
        {
            _doc.Dispose();
            _doc = null;
        }
    }

    /// <summary>
    /// Runs from the constructor, on every change of the file text and after Browse. The previous
    /// _doc is always disposed before a new open, and the channel names are reset. If opening
    /// fails, the exception is swallowed, _doc stays null, and the UI update disables the map
    /// buttons.
    /// </summary>
    void UpdateContent()
    {
        _sessionType = MediaPlayerRack.GetMediaKind(_fileName.Text);
        if (_doc != null)
        {
            _doc.Dispose();
            _doc = null;
        }

        _channelNames = null;
        try
        {
            _doc = MediaPlayerRack.OpenMediaFile(_fileName.Text);

            // Get channel names from this document
            if (_sessionType == MediaKind.Midi)
            {
                // A MIDI document is cast to AudioMixer, and its track names are listed in track
                // order so that a map's SourceTrack indexes them directly.
                _channelNames = ((AudioMixer)_doc).GetTracks().Select(x => x.GetName()).ToList();
            }
        }
        catch
        {
            UpdateContentInternal();
            return;
        }

        // The UI is refreshed before the handle calls below, so the MIDI rows pick up the newly
        // loaded channel names.
        UpdateContentInternal();

        // Acquires a handle, queries the duration and releases the handle; the duration value is
        // not used.
        var handle = _doc.AcquireHandle();
        _doc.GetDuration(handle);
        _doc.ReleaseHandle(handle);
    }

    /// <summary>
    /// Shows only the list that matches the file kind, sets the placeholders of the two numeric
    /// fields, and refreshes that list's rows. An unknown kind leaves the list visibility and
    /// placeholders as they were. The five map buttons are enabled only while a document is open.
    /// </summary>
    void UpdateContentInternal()
    {
        if (_sessionType == MediaKind.Midi)
        {
            _latencyMsTextbox.PlaceholderText = LocalisedString(StringDecoder.GetString(1410022587));
            _timeOffsetMsTextbox.PlaceholderText = LocalisedString(StringDecoder.GetString(1410022587));
            _audioPortMaps.Gone = true;
            _midiPortMaps.Gone = false;
            _midiPortMaps.UpdateAllItems();
        }
        else if (_sessionType == MediaKind.Audio)
        {
            _latencyMsTextbox.PlaceholderText = LocalisedString(StringDecoder.GetString(1410022603));
            _timeOffsetMsTextbox.PlaceholderText = LocalisedString(StringDecoder.GetString(1410022609));
            _audioPortMaps.Gone = false;
            _midiPortMaps.Gone = true;
            _audioPortMaps.UpdateAllItems();
        }
        _addMap.Enabled = _doc != null;
        _editMapProperties.Enabled = _doc != null;
        _deleteMap.Enabled = _doc != null;
        _moveDown.Enabled = _doc != null;
        _moveUp.Enabled = _doc != null;
    }

    /// <summary>
    /// The overload is chosen by the map's static type. The audio editor gets _doc as a
    /// NativeWrapper, and it edits the map in place, returning true only when confirmed.
    /// </summary>
    bool EditPortMapContents(ChannelRoute map)
    {
        var dlg = new AudioPortDialog(_engine, (NativeWrapper)_doc, map);
        return dlg.DoModal();
    }

    /// <summary>
    /// The MIDI editor gets _doc as an AudioMixer, edits the settings in place, and returns true
    /// only when confirmed.
    /// </summary>
    bool EditPortMapContents(MidiPortSettings a)
    {
        var dlg = new RouteSettingsDialog(_engine, (AudioMixer)_doc, a);
        return dlg.DoModal();
    }

    /// <summary>
    /// The branch depends on the runtime type of _doc rather than on _sessionType. A new map joins
    /// the list and becomes selected only when its editor was confirmed.
    /// </summary>
    void OnAddMap()
    {
        if (_doc == null)
        {
            return;
        }

        if (_doc is NativeWrapper)
        {
            var map = new ChannelRoute();
            if (EditPortMapContents(map))
            {
                _audioPortMaps.Items.Add(map);
                _audioPortMaps.SelectedItem = map;
            }
        }
        else
        {
            var map = new MidiPortSettings();
            if (EditPortMapContents(map))
            {
                _midiPortMaps.Items.Add(map);
                _midiPortMaps.SelectedItem = map;
            }
        }
    }

    /// <summary>
    /// Shared by double-clicks on both lists and by the Edit button. It edits the selected map in
    /// place and redraws that row only when the editor was confirmed.
    /// </summary>
    void OnDoubleClickPortMap()
    {
        if (_doc == null)
        {
            return;
        }

        if (_doc is NativeWrapper)
        {
            var map = _audioPortMaps.SelectedItem;
            if (map != null && EditPortMapContents(map))
            {
                _audioPortMaps.UpdateItem(map);
            }
        }
        else
        {
            var map = _midiPortMaps.SelectedItem;
            if (map != null && EditPortMapContents(map))
            {
                _midiPortMaps.UpdateItem(map);
            }
        }
    }

    /// <summary>
    /// Removes every selected map. ToList takes a snapshot first, so items are not removed from the
    /// collection that is being enumerated.
    /// </summary>
    void OnDeleteMap()
    {
        if (_doc == null)
        {
            return;
        }

        if (_doc is NativeWrapper)
        {
            foreach (var port in _audioPortMaps.SelectedItems.ToList())
            {
                _audioPortMaps.Items.Remove(port);
            }
        }
        else
        {
            foreach (var port in _midiPortMaps.SelectedItems.ToList())
            {
                _midiPortMaps.Items.Remove(port);
            }
        }
    }

    /// <summary>
    /// Moves every selected map by one place in the given direction. When _doc is null both type
    /// tests fail, so nothing moves.
    /// </summary>
    void MoveMap(int direction)
    {
        if (_doc is NativeWrapper)
        {
            _audioPortMaps.Items.MoveBy(_audioPortMaps.SelectedIndices, direction);
        }
        if (_doc is AudioMixer)
        {
            _midiPortMaps.Items.MoveBy(_midiPortMaps.SelectedIndices, direction);
        }
    }
}
