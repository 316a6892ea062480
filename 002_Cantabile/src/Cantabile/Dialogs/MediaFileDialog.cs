/*
 * Shows and edits one MediaFile's name, file path, playback settings and port assignments in a
 * resizable dialog. The port assignment lists are loaded from clones, and the MediaFile itself is
 * written only in OnOK, after every check has passed. CreateMetaData runs at construction and
 * after each file change. It works out the media type, disposes the previous Player and loads a
 * new one, caches MIDI track names, then calls SetupFileType to show the matching list and to
 * enable the editing buttons only when a player loaded. The add, edit, delete and move handlers
 * branch on the player's runtime type, and the dialog disposes the player when it closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Topten.GuiKit.Controls;
using static Topten.GuiKit.ColumnHeaders;
using Cantabile.Racks;
using Topten.JsonKit;
using Cantabile.Core;
using static Cantabile.Translation;

namespace Cantabile.Dialogs
{
    /// <summary>
    /// Each edit stays local to the dialog's controls until OK, so Cancel leaves the MediaFile as
    /// it was.
    /// </summary>
    public class MediaFileDialog : Dialog
    {
        /// <summary>
        /// Not changed here; it is only passed on to the assignment sub-dialogs.
        /// </summary>
        private MediaPlayer _mediaPlayer;
        /// <summary>
        /// The object being edited; its properties are overwritten at the end of a successful OnOK.
        /// </summary>
        private MediaFile _mediaFile;
        /// <summary>
        /// Holds cloned assignments for audio files; it is only shown while the detected type is
        /// Audio.
        /// </summary>
        private ListBox<MediaPlayerAudioPortChannelAssignment> _audioAssignments;
        /// <summary>
        /// Holds cloned assignments for MIDI files; its first column uses _midiTrackNames when they
        /// are available.
        /// </summary>
        private ListBox<MediaPlayerMidiPortAssignment> _midiAssignments;
        private Button _addButton;
        private Button _editButton;
        private Button _deleteButton;
        private Button _moveUpButton;
        private Button _moveDownButton;

        private TextField _name;
        private TextField _file;
        private TextField _tempo;
        private TextField _timeSignature;
        private PercentageField _speed;
        private DbField _gain;
        private IntervalField _transpose;
        private CheckBox _ignoreGlobalTranspose;
        /// <summary>
        /// Recomputed by CreateMetaData from the file text; it decides which list is shown and
        /// which list OnOK saves.
        /// </summary>
        private MediaFileType _fileType;
        /// <summary>
        /// Loaded from the current file path and null whenever loading failed; the dialog owns it
        /// and disposes it on reload and on close.
        /// </summary>
        private Player _player;
        /// <summary>
        /// Track names indexed by source track number; null unless a MIDI file loaded successfully.
        /// </summary>
        private List<string> _midiTrackNames;

        public MediaFileDialog(MediaPlayer player, MediaFile file)
        {
            _mediaPlayer = player;
            _mediaFile = file;

            Title = T("Media File Properties");
            Resizeable = true;


            // Adds a Help button next to the standard OK and Cancel buttons.
            var buttonContainer = new OKCancelButtons()
            {
                SubViews =
                {
                    new Button(T("&Help"))
                    {
                        Id = "buttonHelp",
                        Click=() =>
                        {
                            Platform.OpenURL("http://docs.example/guides/mediaFileSettings");
                        }
                    }
                }
            };

            // The initializers also assign the control fields, so every field exists before
            // CreateMetaData runs at the end of the constructor.
            Content = new LinearLayout(Orientation.Vertical)
            {
                Spacing = 8,
                Padding = 10,
                InitSubViews =
                {
                    new TitleLabel(T("Media File")),
                    new GridLayout()
                    {
                        Columns = GridMetrics.FromSizes(-2, -1),
                        ColumnSpacing = 8,
                        RowSpacing = 8,
                        MarginLeft = 10,
                        InitSubViews =
                        {
                            new Label(T("&Name:")) { MinWidth = 60 },
                            _name = new TextField()
                            {
                                Id = "textName",
                                MinWidth = 280,
                                Width = -1,
                                Text = file.Name
                            },

                            new Label(T("&File:")),
                            _file = new TextField()
                            {
                                Id = "textFile",
                                MinWidth = 400,
                                Width = -1,
                                Text = file.FileName,
                                TextChanged = CreateMetaData,
                            },
                            new View(),
                            new Button(T("&Browse..."))
                            {
                                Id = "buttonBrowse",
                                GravityOverride = Gravity.Right,
                                Click=OnBrowse,
                            }
                        }
                    },

                    new TitleLabel(T("Playback Settings")),
                    new GridLayout()
                    {
                        Height = -2,
                        Columns = GridMetrics.Repeat(5, -2),
                        ColumnSpacing = 8,
                        RowSpacing = 8,
                        MarginLeft = 10,

                        InitSubViews =
                        {
                            new Label(T("&Tempo:")) { MinWidth = 60 },
                            _tempo = new TextField() {Id = "textTempo", Text = file.Tempo==null ? "" : file.Tempo.Value.ToString() },
                            new Label(T("Time &Sig:")),
                            _timeSignature = new TextField() {Id = "textTimeSignature", Text = file.TimeSignature == null ? "" : file.TimeSignature.Value.ToString() },
                            new FrameLayout() {Width=100},

                            new Label(T("&Gain:")),
                            _gain =new DbField() { Id = "textGain", Value = file.Gain, Width = -1 },

                            new Label(T("S&peed:")),
                            _speed =new PercentageField() { Id = "textSpeed", MinValue = 0.1f, MaxValue = 5, Value = file.Speed, Width = -1 },
                            new View(),

                            new Label(T("T&ranspose:")),
                            _transpose = new IntervalField() { Id = "textTranspose", Value = file.Transpose, Width = -1, ColumnSpan = 2 },

                            _ignoreGlobalTranspose = new CheckBox(T("&Ignore Global Transpose Settings")) { Id = "checkIgnoreGlobalTranspose", Checked = file.IgnoreGlobalTranspose, ColumnSpan = 2 },
                        }
                    },

                    new TitleLabel(T("Port Assignments")),
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Spacing = 8,
                        MinHeight = 80,
                        InitSubViews =
                        {
                            _midiAssignments = new ListBox<MediaPlayerMidiPortAssignment>()
                            {
                                Id = "listMidiAssignments",
                                Width = -1,
                                Height = -1,
                                Columns = new Column[]
                                    {
                                        new Column(T("Track"), 120),
                                        new Column(T("Port"), 120),
                                        new Column(T("Settings"), 120)    
                                    },
                                FormatSubItem = FormatMidiAssignment,
                                LoadItems = file.MidiPortAssignments == null ? null : file.MidiPortAssignments.Clone(),
                                DoubleClick = onEditAssignment,
                                ProvideContextMenu = onGetMidiAssignmentContextMenu,
                            },

                            _audioAssignments = new ListBox<MediaPlayerAudioPortChannelAssignment>()
                            {
                                Id = "listAudioAssignments",
                                Width = -1,
                                Height = -1,
                                Columns = new Column[]
                                    { 
                                        new Column(T("Source Channel"), 120),
                                        new Column (T("Port"), 120),
                                        new Column (T("Port Channel"), 120)
                                    },
                                FormatSubItem = FormatAudioAssignment,
                                LoadItems = file.AudioPortAssignments == null ? null : file.AudioPortAssignments.Clone(),
                                DoubleClick = onEditAssignment,
                            },

                            new LinearLayout(Orientation.Vertical)
                            {
                                Width = -2,
                                Height = -2,
                                Spacing = 5,
                                InitSubViews = 
                                {
                                    _addButton = new Button(T("&Add..."))
                                    {
                                        Id="buttonAdd",
                                        Click = onAddAssignment,
                                    },

                                    _editButton = new Button(T("&Edit..."))
                                    {
                                        Id="buttonEdit",
                                        Click=onEditAssignment,
                                    },

                                    _deleteButton = new Button(T("&Delete"))
                                    {
                                        Id="buttonDelete",
                                        Click=onDeleteAssignment,
                                    },


                                    new LinearLayout(Orientation.Horizontal)
                                    {
                                        Height = -2,
                                        Spacing = 5,
                                        InitSubViews =
                                        {
                                            _moveDownButton = new Button("▲")
                                            {
                                                Name = T("Move Up"), 
                                                Id = "buttonMoveUp",
                                                Width=-1,
                                                Click=()=>onMoveBy(-1)
                                            },

                                            _moveUpButton = new Button("▼")
                                            { 
                                                Name = T("Move Down"),
                                                Id = "buttonMoveDown",
                                                Width=-1,
                                                Click=()=>onMoveBy(1),
                                            },
                                        }
                                    },
                                }
                            },
                        },
                    },

                    buttonContainer,
                }
            };

            // In the initializer, _file's Text is set before its TextChanged handler, so this call
            // is what loads the player and metadata for the starting file.
            CreateMetaData();
        }

        /// <summary>
        /// Offers a context menu only when a MIDI row is selected; returning null means no menu is
        /// shown.
        /// </summary>
        Menu onGetMidiAssignmentContextMenu()
        {
            if (_midiAssignments.SelectedItem == null)
                return null;

            return new Menu()
            {
                InitItems =
                {
                    new MenuItem(T("Show Track Info..."))
                    {
                        Clicked=onShowTrackInfo
                    }
                }
            };
        }

        /// <summary>
        /// Falls back to the "No track selected" message in three cases: nothing is selected, the
        /// player is not a MidiPlayer (an audio file or a failed load), or SourceTrack is out of
        /// range, for example track 5 when the file has 3 tracks.
        /// </summary>
        void onShowTrackInfo(MenuItem mi)
        {
            if (_midiAssignments.SelectedItem != null)
            {
                var midiPlayer = _player as MidiPlayer;
                if (midiPlayer != null)
                {
                    int sourceTrack = _midiAssignments.SelectedItem.SourceTrack;
                    if (sourceTrack >= 0 && sourceTrack < midiPlayer.Tracks.Count)
                    {
                        MessageBox.Information(midiPlayer.Tracks[sourceTrack].Description);
                        return;
                    }
                }
            }

            MessageBox.Information(T("No track selected"));
        }

        /// <summary>
        /// The file dialog opens at the current path. Each filter joins the extensions, so "wav"
        /// and "mp3" become "*.wav;*.mp3". Cancelling leaves the path and the player unchanged.
        /// </summary>
        void OnBrowse()
        {
            var dlg = new FileDialog() 
            {
                FileName = _file.Text,
                LoadFileTypes = new string[]
                {
                    T("All Media Files"), String.Join(";", MediaPlayer.AllExtensions.Select(x=>"*."+x)),
                    T("Audio Files"), String.Join(";", MediaPlayer.AudioExtensions.Select(x=>"*."+x)),
                    T("MIDI Files"), String.Join(";", MediaPlayer.MidiExtensions.Select(x=>"*."+x)),
                    T("All Files"), "*.*"
                }
            };
            if (!dlg.PromptOpen())
                return;

            _file.Text = dlg.FileName;
            // Reloads the player for the chosen file, so the file type, list visibility and button
            // states follow the new path.
            CreateMetaData();
        }





        /// <summary>
        /// Column 0 shows the zero-based channel as one-based, so SourceChannel 0 appears as "Ch:
        /// 1". Any column beyond 2 returns null.
        /// </summary>
        string FormatAudioAssignment(MediaPlayerAudioPortChannelAssignment item, int col)
        {
            switch (col)
            {
                case 0: return string.Format("Ch: {0}", item.SourceChannel + 1);
                case 1: return item.PortName;
                case 2: return item.PortChannel;
                default: return null;
            }
        }

        string FormatMidiAssignment(MediaPlayerMidiPortAssignment item, int col)
        {
            switch (col)
            {
                case 0:
                    // The name is shown only if names were loaded, the index is in range and the
                    // name is not empty. With SourceTrack 2 named Bass the text is "Track 3:
                    // Bass"; otherwise it is just "Track 3".
                    if (_midiTrackNames!=null && item.SourceTrack >= 0 && item.SourceTrack<_midiTrackNames.Count && !String.IsNullOrEmpty(_midiTrackNames[item.SourceTrack]))
                        return string.Format(T("Track {0}: {1}"), item.SourceTrack + 1, _midiTrackNames[item.SourceTrack]);
                    else
                        return string.Format(T("Track {0}"), item.SourceTrack + 1);

                case 1: return item.PortName;
                case 2: 
                    // Shows a dash when there are no filter items, otherwise the count with a
                    // plural suffix: 1 gives "1 filter" and 3 gives "3 filters".
                    return item.MidiFilter.Items.Count == 0 ? "-" : 
                        string.Format(T("{0} filter{1}"), item.MidiFilter.Items.Count, (item.MidiFilter.Items.Count == 1 ? "" : "s"));
                default: return null;
            }
        }



        /// <summary>
        /// The checks run in order, and any ValidationError or OperationCanceledException stops OK
        /// before a single property is written. A failed check therefore leaves the MediaFile
        /// untouched.
        /// </summary>
        protected override void OnOK()
        {
            // Validate name
            if (String.IsNullOrWhiteSpace(_name.Text))
                throw new ValidationError(T("Please enter a name"), _name);

            // Check file type
            var type = MediaPlayer.DetermineMediaFileType(_file.Text);
            // An unrecognised extension is a hard error. A recognised file that could not be
            // loaded only triggers the confirmation below.
            if (type == MediaFileType.Unknown)
                throw new ValidationError(string.Format(T("Unknown media file type.\n\n{0}"), _file.Text), null);

            // Player is null if couldn't load file
            if (_player == null)
            {
                // A null player means the file could not be loaded; the user may still keep the
                // path, and answering No cancels OK.
                if (!MessageBox.PromptYesNo(string.Format(T("The media file doesn't exist.  Are you sure you want to continue?\n\n{0}"), _file.Text)))
                    throw new OperationCanceledException();
            }

            // Check have some port assignments
            if ((_fileType == MediaFileType.Audio && _audioAssignments.Items.Count == 0) ||
                (_fileType == MediaFileType.MIDI && _midiAssignments.Items.Count == 0))
            {
                // Uses _fileType from the last load. An Unknown type has already been rejected
                // above, so only Audio or MIDI can reach this check.
                if (!MessageBox.PromptYesNo(T("You haven't created any port assignments - nothing from this file will be heard.  Are you sure you want to continue?")))
                    throw new OperationCanceledException();
            }

            // Validate tempo
            double? parsedTempo = null;
            if (!String.IsNullOrWhiteSpace(_tempo.Text))
            {
                double tempo;
                // The range is inclusive and parsed with the current culture, so "4" is rejected
                // while "5" and "120.5" are accepted.
                if (!double.TryParse(_tempo.Text, out tempo) || tempo < 5 || tempo > 300)
                    throw new ValidationError(string.Format(T("Invalid tempo, please enter a number between {0} and {1}"), 5, 300), _tempo);

                parsedTempo = tempo;
            }
            else if (type == MediaFileType.Audio)
            {
                // A blank tempo is accepted for MIDI and stored as null, which matches the
                // "Unchanged" placeholder; audio files need an explicit tempo.
                throw new ValidationError(T("Audio files must have a tempo specified"), _tempo);
            }

            // Validate time signature
            TimeSignature? parsedTimeSignature = null;
            if (!String.IsNullOrWhiteSpace(_timeSignature.Text))
            {
                TimeSignature ts;
                // TimeSignature.TryParse decides which text is valid. As with tempo, a blank value
                // stays null for MIDI and is an error for audio.
                if (!TimeSignature.TryParse(_timeSignature.Text, out ts))
                    throw new ValidationError(T("Invalid time signature"), _timeSignature);

                parsedTimeSignature = ts;
            }
            else if (type == MediaFileType.Audio)
            {
                throw new ValidationError(T("Audio files must have a time signature specified"), _timeSignature);
            }

            // Write-back starts only once validation and all prompts are through.
            _mediaFile.Name = _name.Text;
            _mediaFile.FileName = _file.Text;
            _mediaFile.Tempo = parsedTempo;
            _mediaFile.TimeSignature = parsedTimeSignature;
            // Both fields hold wider values and are narrowed to float to match the MediaFile
            // properties.
            _mediaFile.Speed = (float)_speed.Value;
            _mediaFile.Gain = (float)_gain.Value;
            _mediaFile.Transpose = _transpose.Value;
            _mediaFile.IgnoreGlobalTranspose = _ignoreGlobalTranspose.Checked;

            // Only the list that matches the file type is stored, and the other is set to null, so
            // switching a file from audio to MIDI drops the audio assignments.
            if (_fileType == MediaFileType.Audio)
            {
                _mediaFile.AudioPortAssignments = _audioAssignments.Items.ToList();
                _mediaFile.MidiPortAssignments = null;
            }
            if (_fileType == MediaFileType.MIDI)
            {
                _mediaFile.AudioPortAssignments = null;
                _mediaFile.MidiPortAssignments = _midiAssignments.Items.ToList();
            }

            // Called last so the dialog closes only after the MediaFile has been updated.
            base.OnOK();
        }

        /// <summary>
        /// Setting _player to null after Dispose keeps the player from being disposed a second
        /// time.
        /// </summary>
        protected override void OnDidClose()
        {
            base.OnDidClose();

            if (_player != null)
            {
                _player.Dispose();
                _player = null;
            }
        }

        /// <summary>
        /// The placeholders hint at the MIDI meaning of a blank field ("Unchanged") or at typical
        /// audio values. For an Unknown type the lists keep their previous visibility and only the
        /// buttons change.
        /// </summary>
        void SetupFileType()
        {
            if (_fileType == MediaFileType.MIDI)
            {
                _tempo.PlaceholderText = T("Unchanged");
                _timeSignature.PlaceholderText = T("Unchanged");
                _audioAssignments.Gone = true;
                _midiAssignments.Gone = false;

                // Refreshes every row so that newly loaded track names appear in the Track column.
                _midiAssignments.UpdateAllItems();
            }
            else if (_fileType == MediaFileType.Audio)
            {
                _tempo.PlaceholderText = T("120");
                _timeSignature.PlaceholderText = T("4/4");
                _audioAssignments.Gone = false;
                _midiAssignments.Gone = true;

                _audioAssignments.UpdateAllItems();
            }
            // The sub-dialogs cast _player to AudioPlayer or MidiPlayer, so editing is only
            // allowed while a player exists. The move buttons follow the same rule.
            _addButton.Enabled = _player != null;
            _editButton.Enabled = _player != null;
            _deleteButton.Enabled = _player != null;
            _moveUpButton.Enabled = _player != null;
            _moveDownButton.Enabled = _player != null;
        }

        /// <summary>
        /// The order matters: work out the type, dispose the previous player, clear the old names,
        /// try to load, then update the UI. Both the success path and the failure path end in
        /// SetupFileType.
        /// </summary>
        void CreateMetaData()
        {
            // Get the new file type
            _fileType = MediaPlayer.DetermineMediaFileType(_file.Text);

            // Dispose old player
            if (_player != null)
            {
                _player.Dispose();
                _player = null;
            }

            // Cleared before loading so that a failed load, or a switch to audio, leaves no track
            // names from the previous file.
            _midiTrackNames = null;

            // Create new player
            try
            {
                // If CreatePlayer throws, _player stays null because the assignment never
                // completes.
                _player = MediaPlayer.CreatePlayer(_file.Text);

                if (_fileType == MediaFileType.MIDI)
                {
                    // The names follow the player's track order, so list index N holds the name of
                    // source track N.
                    _midiTrackNames = ((MidiPlayer)_player).Tracks.Select(x => x.Name).ToList();
                }
            }
            catch
            {
                // SetupFileType still runs on failure so the buttons are disabled and the lists
                // match the detected type.
                SetupFileType();
                return;
            }

            SetupFileType();
            // Reads the transport length as a position, then as seconds (microseconds divided by a
            // million, so 90,000,000 gives 90.0) and as a musical position.
            var tr = _player.Transport;
            var pos = tr.Length;
            var secs = tr.ConvertPositionToMicros(pos) / 1000000.0;
            var musPos = tr.ConvertPositionToMusicalPosition(pos);
        }

        /// <summary>
        /// The assignment object is edited in place. True means the user accepted; callers check
        /// the player type before this cast.
        /// </summary>
        bool EditAudioAssignment(MediaPlayerAudioPortChannelAssignment a)
        {
            var dlg = new MediaFileAudioAssignmentDialog(_mediaPlayer, (AudioPlayer)_player, a);
            return dlg.DoModal();
        }

        bool EditMidiAssignment(MediaPlayerMidiPortAssignment a)
        {
            // Same contract as the audio version, but it casts the player to MidiPlayer.
            var dlg = new MediaFileMidiAssignmentDialog(_mediaPlayer, (MidiPlayer)_player, a);
            return dlg.DoModal();
        }

        /// <summary>
        /// The new assignment is added and selected only if the user accepts the sub-dialog, so
        /// cancelling discards it. Any player that is not an AudioPlayer is treated as MIDI.
        /// </summary>
        void onAddAssignment()
        {
            if (_player == null)
                return;

            if (_player is AudioPlayer)
            {
                var newAssignment = new MediaPlayerAudioPortChannelAssignment();
                if (EditAudioAssignment(newAssignment))
                {
                    _audioAssignments.Items.Add(newAssignment);
                    _audioAssignments.SelectedItem = newAssignment;
                }
            }
            else
            {
                var newAssignment = new MediaPlayerMidiPortAssignment();
                if (EditMidiAssignment(newAssignment))
                {
                    _midiAssignments.Items.Add(newAssignment);
                    _midiAssignments.SelectedItem = newAssignment;
                }
            }
        }

        /// <summary>
        /// Shared by the Edit button and by double-clicking either list. It edits the selected
        /// assignment in place and then refreshes that row.
        /// </summary>
        void onEditAssignment()
        {
            if (_player == null)
                return;

            if (_player is AudioPlayer)
            {
                var assignment = _audioAssignments.SelectedItem;
                if (assignment != null && EditAudioAssignment(assignment))
                {
                    // UpdateItem redraws the row so its formatted columns reflect the edited
                    // values.
                    _audioAssignments.UpdateItem(assignment);
                }
            }
            else
            {
                var assignment = _midiAssignments.SelectedItem;
                if (assignment != null && EditMidiAssignment(assignment))
                {
                    _midiAssignments.UpdateItem(assignment);
                }
            }
        }

        /// <summary>
        /// Removes every selected row in the visible list, which may be several at once.
        /// </summary>
        void onDeleteAssignment()
        {
            if (_player == null)
                return;


            if (_player is AudioPlayer)
            {
                // ToList takes a snapshot of the selection first, so the collection being
                // enumerated is not changed while items are removed.
                foreach (var i in _audioAssignments.SelectedItems.ToList())
                    _audioAssignments.Items.Remove(i);
            }
            else
            {
                foreach (var i in _midiAssignments.SelectedItems.ToList())
                    _midiAssignments.Items.Remove(i);
            }
        }


        /// <summary>
        /// A delta of -1 moves the selected rows up and +1 moves them down, all together. With no
        /// player neither type test matches, so nothing moves.
        /// </summary>
        void onMoveBy(int delta)
        {
            if (_player is AudioPlayer)
            {
                // Move items
                _audioAssignments.Items.MoveBy(_audioAssignments.SelectedIndices, delta);
            }
            if (_player is MidiPlayer)
            {
                // Move items
                _midiAssignments.Items.MoveBy(_midiAssignments.SelectedIndices, delta);
            }
        }

    }
}
