/*
 * Hosts the timeline of the active song's media player. The panel has a toolbar with transport
 * buttons, a play-range selector, a loop-count selector and a position readout, and below it a
 * scrollable, zoomable timeline view. The panel follows one MediaPlayer at a time. It picks that
 * player from the main window's active object or from the current song. Through the MediaPlayer
 * and ConnectedFile setters it subscribes to that player's currently connected file. User edits
 * flow to the file's MediaFile and Transport, partly through the ITimelineSite callbacks that the
 * timeline view invokes. Changes from the file and transport come back through event handlers that
 * refresh the buttons, markers and play range.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Topten.GuiKit;
using Topten.JsonKit;
using Cantabile.Racks;
using Cantabile.Core;
using Topten.GuiKit.DataTransfer;
using Cantabile.Dialogs;
using static Cantabile.Translation;

namespace Cantabile
{
    /// <summary>
    /// A vertical panel that also acts as command target and context, binding target and location,
    /// and site for its TimelineView. Most behaviour depends on whether _connectedFile is null, and
    /// almost every handler returns early or shows "-" when it is.
    /// </summary>
    public class TimelinePanel : LinearLayout, IProvideCommandTarget, IProvideCommandContext, IViewWithActiveObject, IViewWithBindingTarget, IViewWithBindingLocation, ITimelineSite
    {
        /// <summary>
        /// Builds the toolbar and the timeline view. It also hooks two global events that choose
        /// the media player. Those handlers stay attached to the app-wide singletons for the life
        /// of this panel.
        /// </summary>
        public TimelinePanel() 
            : base(Orientation.Vertical)
        {
            // Basic properties
            ThemeClass = "TimelinePanel";
            Id = "TimelinePanel";
            Name = T("Timeline Panel");
            Height = 100;
            MinHeight = 80;
            TakesFocus = true;
            // The panel starts hidden and only takes space once something makes it visible.
            Gone = true;

            // Command dispatcher
            _commandDispatcher = new CommandDispatcher(this);

            // Drop files handling
            DropHandler = _dropHandler = new MediaFileDropHandler();
            // Only file-list drops are accepted, and they go to a media file drop handler that the
            // MediaPlayer setter retargets whenever the followed player changes.
            DropFormats = new string[] { DataFormats.FileList };

            // Monitor main window's active object
            MainWindow.Instance.ActiveObjectChanged += () =>
            {
                // When the newly active object is a media player, the panel switches to it. Any
                // other active object leaves the current player unchanged.
                if (MainWindow.Instance.ActiveObject is MediaPlayer x)
                    MediaPlayer = x;

                // Selecting a route whose owner is a media player also follows that player, so
                // picking one of the player's routes counts as picking the player.
                if (MainWindow.Instance.ActiveObject is Route r)
                {
                    if (r.Owner is MediaPlayer)
                        MediaPlayer = (MediaPlayer)r.Owner;
                }
            };

            // Monitor song change to have a player
            CantabileApp.Instance.SongChanged += (oldSong) => 
            {
                // On every song change the player is reset: the first MediaPlayer among the new
                // song's objects, or null when there is no song or no player, which disconnects
                // the panel.
                MediaPlayer mediaPlayer = null;
                if (CantabileApp.Instance.Song != null)
                {
                    mediaPlayer = CantabileApp.Instance.Song.Objects.OfType<MediaPlayer>().FirstOrDefault();
                }
                MediaPlayer = mediaPlayer;
            };

            // Toolbar panel with transport buttons etc...
            InitSubViews = new View[]
            {
                _bar = new LinearLayout(Orientation.Horizontal)
                {
                    Id = "TimelineToolbar",
                    Name = T("Timeline Toolbar"),
                    RenderMode = RenderMode.CacheIfPossible,
                    Width = -1,
                    Height = 28,
                    Gravity = Gravity.Top | Gravity.Center,
                    Spacing = 8,
                    MarginLeft = 10,

                    InitSubViews = new View[]
                    {
                        new TextView(T("Range:")) { MarginLeft=5 },
                        _playRangeButton = new ToolbarTextButton("-")
                        {
                            Id = "buttonPlayRange",
                            Name = "Play Range",
                            Width = -2, 
                            MinWidth = 150,
                            TrackPopup = OnPlayRangePopup,
                            TooltipInfo = new CantabileTooltipInfo(T("Play Range"), T("Selects the active play range")),
                            Tag = new BindingPoints( BindingRoute.TransportState_PlayRangeSelect, BindingRoute.TransportState_PlayRangeIndex, BindingRoute.TransportState_PlayRangePrevious, BindingRoute.TransportState_PlayRangeNext ),
                        },
                        _loopCountButton = new ToolbarTextButton("-")
                        {
                            Id = "buttonLoopCount",
                            Name = "Loop Count",
                            MarginLeft = 20,
                            Width = -2,
                            MeasurementText = T("Loop 999 or 999"),
                            Gravity = Gravity.VCenter | Gravity.Right,
                            TrackPopup = OnLoopCountPopup,
                            TooltipInfo = new CantabileTooltipInfo(T("Loop Count"), T("Sets the number of times to loop a play range.")),
                        },
                        _selectedValueButton = new ToolbarTextButton("-")
                        {
                            Id = "textSelectedPosition",
                            MarginLeft = 20,
                            Width = -2, 
                            MeasurementText = T("  9999:99:99.999  "), 
                            Gravity = Gravity.VCenter|Gravity.Right,
                            TooltipInfo = new CantabileTooltipInfo(T("Current Position"), T("Displays the current transport position/time.")),
                        },
                        _playButton = new SymbolButton(".PlayButton")
                        {
                            Id = "buttonPlay",
                            Name = T("Play"),
                            TakesFocus = false,
                            MarginLeft = 20,
                            Click = ()=>
                            {
                                // Each transport button does nothing when no file is connected,
                                // because of the null-conditional on _connectedFile.
                                _connectedFile?.FilePlayer.Transport.Play();
                            },
                            Tag = new BindingPoints( BindingRoute.TransportState_Playing, BindingRoute.TransportState_Demoing ),
                        },
                        _pauseButton = new SymbolButton(".PauseButton")
                        {
                            Id = "buttonPause",
                            Name = T("Pause"),
                            TakesFocus = false,
                            Click = ()=>
                            {
                                _connectedFile?.FilePlayer.Transport.PlayPause();
                            },
                            Tag = new BindingPoints( BindingRoute.TransportState_Paused, BindingRoute.TransportState_Demoing ),
                        },
                        _stopButton = new SymbolButton(".StopButton")
                        {
                            Id = "buttonStop",
                            Name = T("Stop"),
                            TakesFocus = false,
                            Click = ()=>
                            {
                                _connectedFile?.FilePlayer.Transport.StopPlay();
                            },
                            Tag = new BindingPoints( BindingRoute.TransportState_Stopped ),
                        },
                        _rewindButton = new SymbolButton(".RewindButton")
                        {
                            Id = "buttonRewind",
                            Name = T("Rewind"),
                            TakesFocus = false,
                            MarginLeft = 20,
                            PressedChanged = ()=>
                            { 
                                // PressedChanged fires on both press and release. The mode chosen
                                // here only applies while the button is held, and release sets the
                                // transport back to Normal.
                                TransportPlayMode rewindMode;
                                if (_timeline.TimeFormat == TimeFormat.Musical)
                                    rewindMode = Topten.GuiKit.Keyboard.IsKeyPressed(VKeys.SHIFT) ? TransportPlayMode.RewindSlower : TransportPlayMode.Rewind;
                                else
                                    rewindMode = Topten.GuiKit.Keyboard.IsKeyPressed(VKeys.SHIFT) ? TransportPlayMode.RewindSlower2 : TransportPlayMode.Rewind2;
                 
                                // The field is copied into a local before the null check, so the
                                // check and the assignment use the same file object.
                                var file = _connectedFile;
                                if (file != null)
                                {
                                    // Example: in Musical format with Shift held, pressing sets
                                    // RewindSlower and releasing sets Normal. In any other format
                                    // the same press sets RewindSlower2.
                                    file.FilePlayer.Transport.PlayMode = _rewindButton.StatePressed ?  rewindMode : TransportPlayMode.Normal;
                                } 
                            },
                            Tag = new BindingPoints( BindingRoute.TransportState_RewindingFast, BindingRoute.TransportState_RewindingNormal ),
                        },
                        _fastForwardButton = new SymbolButton(".FastForwardButton")
                        {
                            Id = "buttonFastForward",
                            Name = T("Fast Forward"),
                            TakesFocus = false,
                            PressedChanged = ()=>
                            { 
                                // Same scheme as rewind: Musical format picks FastForward or
                                // FastForwardSlower, otherwise the "2" variants, and Shift selects
                                // the slower one.
                                TransportPlayMode fastForwardMode;
                                if (_timeline.TimeFormat == TimeFormat.Musical)
                                    fastForwardMode = Topten.GuiKit.Keyboard.IsKeyPressed(VKeys.SHIFT) ? TransportPlayMode.FastForwardSlower : TransportPlayMode.FastForward;
                                else
                                    fastForwardMode = Topten.GuiKit.Keyboard.IsKeyPressed(VKeys.SHIFT) ? TransportPlayMode.FastForwardSlower2 : TransportPlayMode.FastForward2;
                                var file = _connectedFile;
                                if (file != null)
                                {
                                    // StatePressed is read at the moment of the event, so a
                                    // release always returns the transport to Normal play.
                                    file.FilePlayer.Transport.PlayMode = _fastForwardButton.StatePressed ?  fastForwardMode : TransportPlayMode.Normal;
                                } 
                            },
                            Tag = new BindingPoints( BindingRoute.TransportState_FastForwardingFast, BindingRoute.TransportState_FastForwardingNormal ),
                        },
                        _previousMarkerButton = new SymbolButton(".PreviousMarkerButton")
                        {
                            Id = "buttonPreviouwMarker",
                            Name = T("Previous Marker"),
                            TakesFocus = false,
                            MarginLeft = 20,
                            Click = ()=>
                            {
                                // Marker navigation is delegated to the connected file, which
                                // moves the transport to the neighbouring marker.
                                _connectedFile?.PreviousMarker();
                            }, 
                            Tag = new BindingPoints( BindingRoute.TransportState_PreviousMarker ),
                        },
                        _nextMarkerButton = new SymbolButton(".NextMarkerButton")
                        {
                            Id = "buttonNextMarker",
                            Name = T("Next Marker"),
                            TakesFocus = false,
                            Click = ()=>
                            {
                                _connectedFile?.NextMarker();
                            }, 
                            Tag = new BindingPoints( BindingRoute.TransportState_NextMarker ),
                        },
                        new View() { Width = -1 },
                        _fileMenuButton = new Button("")
                        {
                            Id = "buttonMenu",
                            Name = "Menu Button",
                            ThemeClass = ".MenuButton",
                            Width = 24,
                            Height = 24,
                            TakesFocus = false,
                            TrackPopup = OnFileMenu,
                            TooltipInfo = new CantabileTooltipInfo(T("Timeline Menu"), T("Commands for working with the time line")),
                        },
                    }
                },

                new ScrollView() 
                { 
                    Width = -1, 
                    Height = -1,
                    MousePanKey = VKeys.CONTROL,
                    HorizontalMouseWheel = true,
                    EnableZoom = true,

                    ContentView = _timeline = new TimelineView()
                    {
                        Width = -1, 
                        Height = -1, 
                        Site = this,
                    },
                }, 
            };
        }

        /// <summary>
        /// Routes every command id that reaches this panel to the [Command]/[CommandState] methods
        /// below; see GetCommandTarget.
        /// </summary>
        CommandDispatcher _commandDispatcher;
        MediaFileDropHandler _dropHandler;
        View _bar;
        Button _fileMenuButton;
        Button _playRangeButton;
        Button _selectedValueButton;
        Button _loopCountButton;
        TimelineView _timeline;
        SymbolButton _playButton;
        SymbolButton _pauseButton;
        SymbolButton _stopButton;
        SymbolButton _previousMarkerButton;
        SymbolButton _nextMarkerButton;
        SymbolButton _rewindButton;
        SymbolButton _fastForwardButton;
        /// <summary>
        /// The player currently followed. It is only changed through the MediaPlayer property so
        /// that event subscriptions stay paired.
        /// </summary>
        MediaPlayer _mediaPlayer;
        /// <summary>
        /// The followed player's connected file, or null. It is only changed through ConnectedFile,
        /// and most commands and callbacks check it first.
        /// </summary>
        ConnectedMediaFile _connectedFile;
        /// <summary>
        /// Built on first use by OnFileMenu and reused for later popups.
        /// </summary>
        Menu _fileMenu;



        /// <summary>
        /// Called when the user right clicks on this view, or presses the context menu key
        /// </summary>
        protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? pt)
        {
            // A context menu raised without a point (for example from the keyboard) skips the
            // marker hit test and only goes to the base handler.
            if (pt != null)
            { 
                // Convert point to timeline
                var timelinePt = ConvertCoordsTo(_timeline, pt.Value);

                // Hit test
                var label = _timeline.HitTestLabel(timelinePt);
                // Only a click that lands on a marker label produces this menu. Clicks elsewhere
                // on the panel fall through to the base handler.
                if (label != null)
                {
                    // The label stays highlighted while the menu is open, and MenuClosed clears it
                    // again.
                    _timeline.SelectedLabel = label;

                    Menu menu = new Menu
                    {
                        InitItems = new MenuBase[]
                        { 
                            new MenuItem(T("Edit...")) { Clicked = (mi) =>
                            {
                                // The dialog edits the MediaMarker object in place. On OK the
                                // label is rebuilt from it, so text, position and colour all pick
                                // up the edits.
                                var dlg = new MediaMarkerDialog((MediaMarker)label.User, _timeline.Timescale, _timeline.TimeFormat);
                                if (dlg.DoModal())
                                {
                                    // Remove-then-add is used instead of patching the label,
                                    // because CreateTimelineLabelFromMediaMarker also recomputes
                                    // the displayed text.
                                    _timeline.Labels.Remove(label);
                                    _timeline.Labels.Add(CreateTimelineLabelFromMediaMarker((MediaMarker)label.User));
                                    _connectedFile?.MediaFile.OnModified();
                                }
                            }},
                            
                            new MenuItem(T("Move to current position")) { Clicked = (mi) =>
                            {
                                if (_connectedFile!=null)
                                {
                                    // Label and marker are both set to the play position. The
                                    // label alone only changes the display, and the marker holds
                                    // the value the file keeps.
                                    label.Position= _timeline.PlayPosition;
                                    ((MediaMarker)label.User).Position = label.Position;
                                    _timeline.RedrawLabels();
                                    _connectedFile?.MediaFile.OnModified();
                                }
                            }},

                            new MenuSeparator(),

                            new MenuItem(T("Delete")) { Clicked = (mi) =>
                            {
                                if (_connectedFile!=null)
                                {
                                    // The marker is removed from the file and its label from the
                                    // timeline. Both are needed, since ReloadMarkers is not called
                                    // here.
                                    _connectedFile.MediaFile.Markers.Remove((MediaMarker)label.User);
                                    _timeline.Labels.Remove(label);
                                    _connectedFile.MediaFile.OnModified();
                                }
                            }},


                            new MenuSeparator(),

                            new ColorMenu((MediaMarker)label.User)
                            {
                                ColorApplied=()=>
                                {
                                    // The ColorMenu writes the marker's colour itself, so the
                                    // callback only copies it onto the label and flags the file as
                                    // modified.
                                    label.Color = ((MediaMarker)label.User).Color;
                                    _connectedFile?.MediaFile.OnModified();
                                }
                            },

                            new MenuSeparator(),

                            new MenuItem(T("Show Marker &Numbers")) { Clicked = (mi) =>
                            {
                                // Toggling through the property rebuilds every label with or
                                // without number prefixes.
                                ShowMarkerNumbers = !ShowMarkerNumbers;
                            }, Checked=_showMarkerNumbers },

                            new MenuItem(T("Reassign all Marker Numbers")) { Clicked = (mi) =>
                            {
                                ReassignMarkerNumbers();
                            }}
                        },

                        MenuClosed=(m)=>
                        {
                            // Runs however the menu closes, including when it is dismissed without
                            // choosing an item.
                            _timeline.SelectedLabel=null;
                        }
                    };

                    // Shown at the click point; pt is known to be non-null inside this branch.
                    TrackPopupMenu(menu, pt.Value, pointerKind);
                 }
            }

            // The base handler runs in every case, whether or not a marker menu was shown.
            base.OnContextMenu(pointerKind, subView, pt);
        }

        /// <summary>
        /// Renumbers all markers from 1 upward in order of position, then rebuilds the labels so
        /// the new numbers appear.
        /// </summary>
        void ReassignMarkerNumbers()
        {
            if (_connectedFile == null)
                return;

            var number=1;
            // Example: markers at positions 500, 100 and 300 get numbers 3, 1 and 2. Markers at
            // equal positions keep their relative order, because OrderBy is a stable sort.
            foreach (var m in _connectedFile.MediaFile.Markers.OrderBy(x=>x.Position))
            {
                m.Number = number++;
            }
            _connectedFile.MediaFile.OnModified();

            ReloadMarkers();
        }

        /// <summary>
        /// Clears the timeline labels and recreates one per marker of the connected file. With no
        /// file the timeline is left with no labels.
        /// </summary>
        void ReloadMarkers()
        {
            _timeline.Labels.Clear();
            if (_connectedFile != null)
            {
                foreach (var m in _connectedFile.MediaFile.Markers)
                {
                    _timeline.Labels.Add(CreateTimelineLabelFromMediaMarker(m));
                }
            }
        }

        /// <summary>
        /// Marked for JSON serialization under "showMarkerNumbers". It is read directly by
        /// CreateTimelineLabelFromMediaMarker.
        /// </summary>
        [Json("showMarkerNumbers")]
        bool _showMarkerNumbers;

        /// <summary>
        /// Setting the same value does nothing. A real change reloads the markers so that every
        /// label's text is regenerated.
        /// </summary>
        public bool ShowMarkerNumbers
        {
            get => _showMarkerNumbers;
            set
            {
                if (_showMarkerNumbers != value)
                {
                    _showMarkerNumbers = value;
                    ReloadMarkers();
                }
            }
        }

        /// <summary>
        /// Lets the panel menu command open the same popup as the toolbar's menu button.
        /// </summary>
        [Command("view.panelMenu")]
        void onPanelMenu()
        {
            _fileMenuButton.OnTrackPopup(PointerKind.Mouse);
        }

        /// <summary>
        /// Records whether the transport was playing when a play-position drag began, so
        /// OnFinishedDraggingPlayPosition can resume only in that case.
        /// </summary>
        bool _wasPlaying;





        /// <summary>
        /// The timeline's selected value is what the position readout shows, so any change to it
        /// refreshes the readout.
        /// </summary>
        void ITimelineSite.OnSelectedValueChanged()
        {
            UpdateSelectedValueDisplay();
        }

        /// <summary>
        /// Saves the timeline's visible range into the media file. OnCurrentPlayRangeChanged later
        /// restores it from the file.
        /// </summary>
        void ITimelineSite.OnViewRangeChanged()
        {
            if (_connectedFile == null)
                return;

            _connectedFile.MediaFile.ViewStartPosition = _timeline.ViewRangeStart;
            _connectedFile.MediaFile.ViewEndPosition = _timeline.ViewRangeEnd;
        }

        /// <summary>
        /// Pushes a play range edited on the timeline into the media file. The file's range-change
        /// event then flows back through OnCurrentPlayRangeChanged.
        /// </summary>
        void ITimelineSite.OnPlayRangeChanged()
        {
            _connectedFile?.MediaFile.SetPlayRange(_timeline.PlayRangeStart, _timeline.PlayRangeEnd);
        }

        /// <summary>
        /// Seeking while playing first pauses the transport, so a click on the timeline leaves
        /// playback paused at the new position.
        /// </summary>
        void ITimelineSite.OnPlayPositionChanged(long position)
        {
            if (_connectedFile != null)
            {
                // A paused or stopped transport is left in its state and only its position moves.
                if (_connectedFile.FilePlayer.Transport.State == TransportState.Playing)
                    _connectedFile.FilePlayer.Transport.Pause();

                _connectedFile.FilePlayer.Transport.Position = position;
            }
        }

        /// <summary>
        /// Pauses for the length of a drag and remembers the prior playing state. It pairs with
        /// OnFinishedDraggingPlayPosition.
        /// </summary>
        void ITimelineSite.OnStartedDraggingPlayPosition()
        {
            if (_connectedFile != null)
            {
                // Must be captured before Pause(), which changes the state being tested.
                _wasPlaying = _connectedFile.FilePlayer.Transport.State == TransportState.Playing;
                _connectedFile.FilePlayer.Transport.Pause();
            }
        }

        /// <summary>
        /// Resumes playback only if it was playing when the drag started. A drag that began paused
        /// or stopped stays that way.
        /// </summary>
        void ITimelineSite.OnFinishedDraggingPlayPosition()
        {
            if (_connectedFile != null)
            {
                if (_wasPlaying)
                    _connectedFile.FilePlayer.Transport.Play();
            }
        }








        /// <summary>
        /// Switching players moves the event subscriptions from the old player to the new one,
        /// retargets the drop handler and the connected file, and refreshes the display.
        /// </summary>
        MediaPlayer MediaPlayer
        {
            get => _mediaPlayer;
            set
            {
                // Without this guard, assigning the current player again would add its handlers a
                // second time.
                if (_mediaPlayer == value)
                    return;

                // The old player's handlers are removed before the field changes, so events from a
                // player that is no longer followed stop reaching the panel.
                if (_mediaPlayer != null)
                {
                    _mediaPlayer.Detached -= OnPlayerDetached;
                    _mediaPlayer.UpdateDisplay -= OnPlayerUpdateDisplay;
                    _mediaPlayer.FileDidConnect -= OnFileDidConnect;
                    _mediaPlayer.FileWillDisconnect -= OnFileWillDisconnect;
                }

                _mediaPlayer = value;
                // Keeps file drops aimed at the followed player. A null player is passed through
                // as well.
                _dropHandler.MediaPlayer = value;

                if (_mediaPlayer != null)
                {
                    _mediaPlayer.Detached += OnPlayerDetached;
                    _mediaPlayer.UpdateDisplay += OnPlayerUpdateDisplay;
                    _mediaPlayer.FileDidConnect += OnFileDidConnect;
                    _mediaPlayer.FileWillDisconnect += OnFileWillDisconnect;
                }

                // Picks up a file the new player already has connected, since FileDidConnect only
                // reports later connections.
                ConnectedFile = _mediaPlayer?.ConnectedFile;

                // Called directly so that sync-mode button states and the readout match the new
                // player at once.
                OnPlayerUpdateDisplay();
            }
        }

        /// <summary>
        /// Raised by the followed player once a file is connected; the panel switches to it.
        /// </summary>
        void OnFileDidConnect(ConnectedMediaFile file)
        {
            ConnectedFile = file;
        }

        /// <summary>
        /// Drops the file before it disconnects, so the panel's handlers come off while the file
        /// and its transport still exist.
        /// </summary>
        void OnFileWillDisconnect(ConnectedMediaFile file)
        {
            ConnectedFile = null;
        }

        /// <summary>
        /// Moves the media-file and transport subscriptions to the new file, sets up the timeline
        /// renderer and timescale, and then refreshes every toolbar readout.
        /// </summary>
        ConnectedMediaFile ConnectedFile
        {
            get => _connectedFile;
            set
            {
                // Like the MediaPlayer setter, this guard stops handlers from being attached twice
                // to the same file.
                if (_connectedFile == value)
                    return;

                if (_connectedFile != null)
                {
                    _connectedFile.MediaFile.CurrentPlayRangeChanged -= OnCurrentPlayRangeChanged;
                    _connectedFile.MediaFile.CurrentPlayRangeNameChanged -= OnCurrentPlayRangeNameChanged;
                    _connectedFile.MediaFile.LoopCountChanged -= OnCurrentLoopCountChanged;
                    _connectedFile.FilePlayer.Transport.StateChanged -= OnPlayerTransportStateChanged;
                    _connectedFile.FilePlayer.Transport.TimeScaleChanged -= OnPlayerTimeScaleChanged;
                }

                // The field is assigned before the new subscriptions and ReloadMarkers, because
                // that method and the handlers read _connectedFile.
                _connectedFile = value;

                if (_connectedFile != null)
                {
                    // Labels are rebuilt for the new file's markers before the timeline is pointed
                    // at its transport.
                    ReloadMarkers();

                    // Handle play range
                    _connectedFile.MediaFile.CurrentPlayRangeChanged += OnCurrentPlayRangeChanged;
                    _connectedFile.MediaFile.CurrentPlayRangeNameChanged += OnCurrentPlayRangeNameChanged;
                    _connectedFile.MediaFile.LoopCountChanged += OnCurrentLoopCountChanged;
                    _connectedFile.FilePlayer.Transport.StateChanged += OnPlayerTransportStateChanged;

                    _connectedFile.FilePlayer.Transport.TimeScaleChanged += OnPlayerTimeScaleChanged;

                    // Setup timeline view
                    _timeline.ContentRenderer = new TimelineContentRenderer(_connectedFile.FilePlayer);
                    // The transport serves as the timeline's timescale, so positions drawn on the
                    // timeline are in transport units.
                    _timeline.Timescale = _connectedFile.FilePlayer.Transport;
                    _timeline.TimeFormat = _connectedFile.MediaFile.TimeFormat;
                }
                else
                {
                    // Setup timeline view
                    _timeline.ContentRenderer = null;
                    // With no file the renderer and timescale are cleared.
                    // OnPlayerTransportStateChanged then sees a null Timescale and moves the play
                    // position to 0.
                    _timeline.Timescale = null;
                }

                // Update button state
                OnCurrentPlayRangeNameChanged();
                // The refresh calls run whether the new file is null or not. Each handler covers
                // the null case by showing "-", returning early or falling back to Stopped.
                OnCurrentPlayRangeChanged();
                OnCurrentLoopCountChanged();
                OnPlayerTransportStateChanged();
                OnCurrentPlayRangeChanged();
            }
        }

        /// <summary>
        /// Builds a timeline label for a marker. The marker is kept in User so the context menu can
        /// get back to the MediaMarker behind a clicked label.
        /// </summary>
        TimelineLabel CreateTimelineLabelFromMediaMarker(MediaMarker m)
        {
            string text;

            // Example with numbers shown: marker 3 with no name reads "3.", and with name "Intro"
            // it reads "3. Intro". With numbers hidden they read three spaces and "Intro".
            if (_showMarkerNumbers)
            { 
                if (string.IsNullOrWhiteSpace(m.Name))
                {
                     text = m.Number.ToString() + ".";
                }
                else
                {
                     text = string.Format("{0}. {1}", m.Number, m.Name);
                }
            }
            else
            {
                if (string.IsNullOrWhiteSpace(m.Name))
                {
                     // A name that is blank or whitespace becomes three spaces rather than an
                     // empty string.
                     text = "   ";
                }
                else
                {
                     text = m.Name;
                }
            }

            // Position and Color are copied from the marker here. Later marker edits reach the
            // label only through the context-menu code or ReloadMarkers.
            return new TimelineLabel()
            {
                Text = text,
                Position = m.Position,
                Color = m.Color,
                User = m
            };
        }

        /// <summary>
        /// Copies the file's play range and stored view range into the timeline. The final false
        /// argument is passed through to SetViewRange unchanged.
        /// </summary>
        void OnCurrentPlayRangeChanged()
        {
            if (_connectedFile == null)
                return;

            // Update UI
            _timeline.PlayRangeStart = _connectedFile.MediaFile.StartPosition;
            _timeline.PlayRangeEnd = _connectedFile.MediaFile.EndPosition;
            // The view range comes from the values that OnViewRangeChanged saved, so each file
            // reopens at its last visible span.
            _timeline.SetViewRange(_connectedFile.MediaFile.ViewStartPosition, _connectedFile.MediaFile.ViewEndPosition, false);
        }

        /// <summary>
        /// Shows "-" with no file, the current range's name when one is selected, and "(All)" when
        /// the whole file is the play range (CurrentPlayRange is null).
        /// </summary>
        void OnCurrentPlayRangeNameChanged()
        {
            if (_connectedFile == null)
            {
                _playRangeButton.Text = "-";
            }
            else if (_connectedFile.MediaFile.CurrentPlayRange != null)
            {
                _playRangeButton.Text = _connectedFile.MediaFile.CurrentPlayRange.Name;
            }
            else
            {
                _playRangeButton.Text = T("(All)");
            }
        }

        /// <summary>
        /// Loop count 0 reads "Loop On", 1 reads "Loop Off", and any other value such as 4 reads
        /// "Loop x4".
        /// </summary>
        void OnCurrentLoopCountChanged()
        {
            if (_connectedFile == null)
            {
                _loopCountButton.Text = "-";
            }
            else if (_connectedFile.MediaFile.LoopCount == 0)
                _loopCountButton.Text = T("Loop On");
            else if (_connectedFile.MediaFile.LoopCount == 1)
                _loopCountButton.Text = T("Loop Off");
            else
                _loopCountButton.Text = string.Format(T("Loop x{0}"), _connectedFile.MediaFile.LoopCount);
        }

        /// <summary>
        /// Show the list of available play ranges
        /// </summary>
        void OnPlayRangePopup()
        {
            // With no file there are no ranges to choose from, so the popup does not open.
            if (_connectedFile == null)
                return;

            // Make sure sorted
            _connectedFile.MediaFile.SortPlayRanges();

            // Show menu
            new PopupMenu<MediaPlayRange>()
            {
                // A null entry is put first to stand for "(All)". Choosing it sets
                // CurrentPlayRange to null, the same as Clear Play Range.
                FormatItem = (r) => r == null ? T("(All)") : r.Name,
                ClickItem = (r) => _connectedFile.MediaFile.CurrentPlayRange = r,
                LoadItems = Enumerable.Repeat<MediaPlayRange>(null, 1).Concat(_connectedFile.MediaFile.PlayRanges),
                SelectedItem = _connectedFile.MediaFile.CurrentPlayRange,
                Title = T("Choose Play Range"),
            }.Track(_playRangeButton);
        }

        /// <summary>
        /// Offers loop counts 0 through 17 in a popup. Item 17 does not set a count directly; it
        /// opens a dialog for any count.
        /// </summary>
        void OnLoopCountPopup()
        {
            if (_connectedFile == null)
                return;

            // Make sure sorted
            _connectedFile.MediaFile.SortPlayRanges();

            // Show menu
            new PopupMenu<int>()
            {
                // Example: item 0 shows "On (Infinite)", 1 shows "Off", 2 to 16 show their number,
                // and 17 shows "Other...". Enumerable.Range(0, 18) yields exactly these 18 values.
                FormatItem = (r) => r==0 ? T("On (Infinite)") : r==1 ? T("Off") : r==17 ? T("Other...") : r.ToString(),
                ClickItem = (r) => 
                { 
                    // Handle "other..."
                    if (r==17)
                    {
                        // The dialog starts from the current count, and the file is only changed
                        // when the dialog is confirmed.
                        var dlg = new LoopCountDialog(_connectedFile.MediaFile.LoopCount);
                        if (dlg.DoModal())
                            _connectedFile.MediaFile.LoopCount = dlg.LoopCount;
                    }
                    else
                        _connectedFile.MediaFile.LoopCount = r;
                },
                LoadItems = Enumerable.Range(0, 18),
                SelectedItem = _connectedFile.MediaFile.LoopCount,
                Title = T("Choose LoopCount"),
            }.Track(_loopCountButton);
        }


        /// <summary>
        /// When the followed player is detached, its file is dropped. The player itself stays
        /// assigned until another one is chosen.
        /// </summary>
        void OnPlayerDetached()
        {
            ConnectedFile = null;
        }

        /// <summary>
        /// Caches the last sync state applied to the buttons, so OnPlayerUpdateDisplay only changes
        /// button states when the state flips.
        /// </summary>
        bool _synced;
        void OnPlayerUpdateDisplay()
        {
            UpdateSelectedValueDisplay();

            // Only the two SyncEmitMTC modes count as synced; any other mode, or no player, counts
            // as unsynced.
            bool synced = _mediaPlayer != null && (_mediaPlayer.SyncMode == SyncMode.SyncEmitMTCSlave || _mediaPlayer.SyncMode == SyncMode.SyncEmitMTCMaster);
            if (synced != _synced)
            {
                _synced = synced;

                if (synced)
                {
                    // While synced the transport is not driven from here. Play, pause and stop are
                    // disabled, play and pause appear only while checked, and stop switches to its
                    // alternate look.
                    _playButton.StateDisabled = true;
                    _pauseButton.StateDisabled = true;
                    _stopButton.StateDisabled = true;
                    _playButton.Visible = _playButton.StateChecked;
                    _pauseButton.Visible = _pauseButton.StateChecked;
                    _stopButton.StateAlternate = true;
                }
                else
                {
                    // Leaving sync returns the buttons to normal. They are enabled only when the
                    // edition includes the Transport feature.
                    _playButton.StateDisabled = !Edition.Has(Feature.Transport);
                    _pauseButton.StateDisabled = !Edition.Has(Feature.Transport);
                    _stopButton.StateDisabled = !Edition.Has(Feature.Transport);
                    _playButton.Visible = true;
                    _pauseButton.Visible = true;
                    _stopButton.StateAlternate = false;
                }
            }
        }

        /// <summary>
        /// Mirrors the transport state onto the buttons, starts or stops the animation timer, and
        /// snaps the drawn play position to the transport.
        /// </summary>
        void OnPlayerTransportStateChanged()
        {
            // No file is treated as Stopped, which unchecks both play and pause.
            var state = _connectedFile?.FilePlayer.Transport.State ?? TransportState.Stopped;
            _playButton.StateChecked = state == TransportState.Playing;
            _pauseButton.StateChecked = state == TransportState.Paused;

            // In sync mode the visibility of play and pause follows the checked state, so only the
            // button for the active state stays visible.
            if (_synced)
            {
                _playButton.Visible = _playButton.StateChecked;
                _pauseButton.Visible = _pauseButton.StateChecked;
            }

            // The animation timer runs only while playing. OnAnimationTimer moves the playhead
            // each tick, and the timer stops in every other state.
            if (state == TransportState.Playing)
            {
                WantsAnimationTimer = true;
            }
            else
            {
                WantsAnimationTimer = false;
            }

            // A null timescale (no file) puts the playhead at 0.
            _timeline.SetPlayPosition(_timeline.Timescale?.Position ?? 0, true);
        }

        /// <summary>
        /// A time-scale change on the transport only needs a repaint, because the timeline reads
        /// positions through that same transport.
        /// </summary>
        void OnPlayerTimeScaleChanged()
        {
            _timeline.Invalidate();
        }

        /// <summary>
        /// Runs each tick while playing and keeps both the playhead and the readout in step with
        /// the transport.
        /// </summary>
        protected override void OnAnimationTimer()
        {
            _timeline.SetPlayPosition(_timeline.Timescale?.Position ?? 0, true);
            UpdateSelectedValueDisplay();
        }
       

        /// <summary>
        /// Formats the timeline's selected value with the transport. The second argument is true
        /// when the timeline is in Musical format, otherwise false.
        /// </summary>
        void UpdateSelectedValueDisplay()
        {
            if (_connectedFile != null)
            {
                _selectedValueButton.Text = _connectedFile.FilePlayer.Transport.FormatTime(_timeline.SelectedValue, _timeline.TimeFormat == TimeFormat.Musical);
            }
            else
            {
                _selectedValueButton.Text = "-";
            }
        }


        /// <summary>
        /// Focus given to the panel goes to the timeline view, so keyboard input goes to the
        /// timeline rather than the toolbar.
        /// </summary>
        protected override View FindViewToTakeFocus()
        {
            return _timeline;
        }

        /// <summary>
        /// Every command id goes to the same dispatcher, whatever the id.
        /// </summary>
        ICommandTarget IProvideCommandTarget.GetCommandTarget(string id)
        {
            return _commandDispatcher;
        }
        /// <summary>
        /// Shows the timeline menu under the menu button. The items only carry command ids, and
        /// their state comes from the [CommandState] methods of this class.
        /// </summary>
        private void OnFileMenu()
        {
            // Built once and kept. Later calls reuse the same Menu instance.
            if (_fileMenu == null)
                _fileMenu = new Menu()
                {
                    InitItems = new MenuBase[]
                    {
                        new MenuItem(T("Show &All"), "timeline|view.zoomAll"),
                        new MenuItem(T("Zoom to &Current Position"), "timeline|view.zoomFocus"),
                        new MenuItem(T("Zoom to Pla&y Range"), "timeline|view.zoomPlayRange"),
                        new MenuItem(T("Zoom &In"), "timeline|view.zoomIn"),
                        new MenuItem(T("Zoom &Out"), "timeline|view.zoomOut"),
                        new MenuSeparator(),

                        new MenuItem(T("Set Play Range &Start"), "timeline|edit.setLeftMarker"),
                        new MenuItem(T("Set Play Range &End"), "timeline|edit.setRightMarker"),
                        new MenuItem(T("C&lear Play Range"), "timeline|edit.clearMarkers"),
                        new MenuSeparator(),

                        new MenuItem(T("Sna&p Cursor (Shift to override)"), "timeline|edit.snapMode"),
                        new MenuSeparator(),

                        new MenuItem(T("&Musical Time Format"), "timeline|view.musicalTimeFormat"),
                        new MenuItem(T("Realtime Time &Format"), "timeline|view.realtimeTimeFormat"),
                        new MenuSeparator(),

                        new MenuItem(T("&Save Play Range"), "timeline|edit.savePlayRange"),
                        new MenuItem(T("Re&name Play Range"), "edit.rename"),
                        new MenuItem(T("&Delete Play Range"), "edit.delete"),
                        new MenuSeparator(),

                        new MenuItem(T("Create &Marker..."), "timeline|edit.createMarker"),
                    }
                };

            // Refreshes the shortcut-key display on the menu items each time, before the menu is
            // shown.
            MainWindow.Instance.ShortcutKeys.UpdateMenu(_fileMenu, false);
            _fileMenuButton.TrackPopupMenu(_fileMenu, Gravity.Bottom | Gravity.Left, PointerKind.Mouse);
        }

        /// <summary>
        /// All zoom and chooser commands are disabled, though still shown, whenever no file is
        /// connected.
        /// </summary>
        [CommandState("timeline|view.zoomAll")]
        [CommandState("timeline|view.zoomFocus")]
        [CommandState("timeline|view.zoomPlayRange")]
        [CommandState("timeline|view.zoomIn")]
        [CommandState("timeline|view.zoomOut")]
        [CommandState("timeline|view.choosePlayRange")]
        [CommandState("timeline|view.chooseLoopMode")]
        CommandState onTimelineCommand() => _connectedFile == null ? CommandState.Disabled : CommandState.Enabled;

        /// <summary>
        /// The zoom commands are thin wrappers that forward to the matching TimelineView method.
        /// </summary>
        [Command("timeline|view.zoomAll")]
        void OnZoomAll()
        {
            _timeline.ZoomAll();
        }

        [Command("timeline|view.zoomFocus")]
        void OnZoomFocus()
        {
            _timeline.ZoomToPlayPosition();
        }

        [Command("timeline|view.zoomPlayRange")]
        void OnZoomPlayRange()
        {
            _timeline.ZoomRangeMarkers();
        }

        [Command("timeline|view.zoomIn")]
        void OnZoomIn()
        {
            _timeline.ZoomIn();
        }

        [Command("timeline|view.zoomOut")]
        void OnZoomOut()
        {
            _timeline.ZoomOut();
        }



        /// <summary>
        /// Moves the play-range start to the current play position. The timeline then reports the
        /// change through OnPlayRangeChanged.
        /// </summary>
        [Command("timeline|edit.setLeftMarker")]
        void onSetLeftMarker()
        {
            if (_connectedFile != null)
            {
                _timeline.PlayRangeStart = _timeline.PlayPosition;
            }
        }


        /// <summary>
        /// Moves the play-range end to the play position, then stops playback and returns the
        /// transport to the range start.
        /// </summary>
        [Command("timeline|edit.setRightMarker")]
        void onSetRightMarker()
        {
            if (_connectedFile != null)
            {
                _timeline.PlayRangeEnd = _timeline.PlayPosition;
                // The position is set after StopPlay, so the transport rests at the start of the
                // range that was just closed.
                _connectedFile.FilePlayer.Transport.StopPlay();
                _connectedFile.FilePlayer.Transport.Position = _timeline.PlayRangeStart;
            }
        }


        /// <summary>
        /// Clearing sets no current range, which the range button shows as "(All)".
        /// </summary>
        [Command("timeline|edit.clearMarkers")]
        void onClearMarkers()
        {
            if (_connectedFile != null)
            {
                _connectedFile.MediaFile.CurrentPlayRange = null;
            }
        }


        /// <summary>
        /// Unlike the zoom commands, these are hidden entirely when no file is connected, not just
        /// disabled.
        /// </summary>
        [CommandState("timeline|edit.savePlayRange")]
        [CommandState("edit.delete")]
        [CommandState("edit.deleteKeepConnections")]
        [CommandState("edit.rename")]
        CommandState NeedFile() => _connectedFile == null ? CommandState.Hidden : CommandState.Enabled;


        /// <summary>
        /// Asks for a name and saves the current play range under it.
        /// </summary>
        [Command("timeline|edit.savePlayRange")]
        void onSavePlayRange()
        {
            if (_connectedFile == null)
                return;

            // The name is blank by default. A temporary range suggests the name of the range it
            // was derived from.
            string name = "";
            if (_connectedFile.MediaFile.CurrentPlayRange != null)
            {
                if (_connectedFile.MediaFile.CurrentPlayRange.Temporary)
                {
                    name = _connectedFile.MediaFile.CurrentPlayRange.DerivedFromName;
                }
            }

            // The validation callback is empty, so any name the dialog returns is passed to
            // SavePlayRange.
            var dlg = new RenameDialog(T("Save Play Range"), name, (newName) =>
            {
            });

            // Turned off for this dialog. The rename dialog below leaves the default in place.
            dlg.CancelIfRedundant = false;
            if (dlg.DoModal())
            {
                _connectedFile.MediaFile.SavePlayRange(dlg.NewName);
            }
        }

        /// <summary>
        /// Disabled rather than hidden when no file is connected.
        /// </summary>
        [CommandState("timeline|edit.createMarker")]
        CommandState onCreateMarkerState() => _connectedFile == null ? CommandState.Disabled : CommandState.Enabled;

        /// <summary>
        /// Creates a marker at the play position with the lowest free number, lets the user edit
        /// it, and adds it only if the dialog is confirmed.
        /// </summary>
        [Command("timeline|edit.createMarker")]
        void onCreateMarker()
        {
            if (_connectedFile == null)
                return;

            // Create a new item
            var item = new MediaMarker()
            {
                Color = BasicColor.Default,
                Position = _timeline.PlayPosition,
            };

            // Find a unique number for it
            for (int i = 1; i < 128; i++)
            {
                // Example: with markers numbered 1, 2 and 4, the loop stops at 3. If every number
                // from 1 to 127 is taken, the loop assigns no number and Number keeps whatever
                // value the new MediaMarker had.
                if (!_connectedFile.MediaFile.Markers.Any(x => x.Number == i))
                {
                    item.Number = i;
                    break;
                }
            }

            // Open the edit dialog
            var dlg = new MediaMarkerDialog(item, _timeline.Timescale, _timeline.TimeFormat);
            // Cancelling discards the marker, and the file is left untouched.
            if (!dlg.DoModal())
                return;

            // Add it
            _connectedFile.MediaFile.Markers.Add(item);
            // The file is flagged as modified and a single label is added, instead of rebuilding
            // every label.
            _connectedFile.MediaFile.OnModified();
            _timeline.Labels.Add(CreateTimelineLabelFromMediaMarker(item));
        }

        /// <summary>
        /// Renames the current play range. When there is none ("(All)"), it behaves like Save Play
        /// Range instead.
        /// </summary>
        [Command("edit.rename")]
        void onRenameRange()
        {
            if (_connectedFile == null)
                return;

            if (_connectedFile.MediaFile.CurrentPlayRange == null)
            {
                onSavePlayRange();
                return;
            }

            // Rename dialog
            var dlg = new RenameDialog(T("Rename Play Range"), _connectedFile.MediaFile.CurrentPlayRange.Name, (newName) =>
            {
                // Another range with the same name makes validation fail. Keeping the current
                // range's own name is allowed, because that one is excluded by reference.
                if (_connectedFile.MediaFile.PlayRanges.Any(x=>x.Name == newName && !object.ReferenceEquals(x, _connectedFile.MediaFile.CurrentPlayRange)))
                    throw new ValidationError(T("A play range with this name already exists"));
            });

            if (dlg.DoModal())
            {
                _connectedFile.MediaFile.RenamePlayRange(dlg.NewName);
            }
        }


        /// <summary>
        /// Both delete commands delete the current play range, and do nothing when no file is
        /// connected.
        /// </summary>
        [Command("edit.delete")]
        [Command("edit.deleteKeepConnections")]
        void onDeleteRange()
        {
            _connectedFile?.MediaFile.DeletePlayRange();
        }

        /// <summary>
        /// Renames the generic rename and delete commands to their play-range wording while this
        /// panel is the command target.
        /// </summary>
        [CommandText("edit.rename")]
        string OnRenameCommandText() => T("&Rename Play Range");

        [CommandText("edit.delete")]
        [CommandText("edit.deleteKeepConnections")]
        string OnDeleteCommandText() => T("&Delete Play Range");

        /// <summary>
        /// Lets keyboard commands open the same popups as the range and loop buttons.
        /// </summary>
        [Command("timeline|view.choosePlayRange")]
        void OnChoosePlayRange()
        {
            _playRangeButton.TrackPopup();
        }

        [Command("timeline|view.chooseLoopMode")]
        void OnChooseLoopMode()
        {
            _loopCountButton.TrackPopup();
        }

        /// <summary>
        /// Stores the format in the media file and on the timeline, then reformats the readout.
        /// With no file nothing changes.
        /// </summary>
        void SetTimeFormat(TimeFormat timeFormat)
        {
            if (_connectedFile != null)
            {
                _connectedFile.MediaFile.TimeFormat = timeFormat;
                _timeline.TimeFormat = timeFormat;
                UpdateSelectedValueDisplay();
            }
        }

        /// <summary>
        /// Both time-format commands go through SetTimeFormat, so file, timeline and readout stay
        /// consistent.
        /// </summary>
        [Command("timeline|view.musicalTimeFormat")]
        void OnMusicalTimeFormat()
        {
            SetTimeFormat(TimeFormat.Musical);
        }

        [Command("timeline|view.realtimeTimeFormat")]
        void OnRealtimeTimeFormat()
        {
            SetTimeFormat(TimeFormat.Realtime);
        }

        /// <summary>
        /// Checked when this is the current format, enabled otherwise, and disabled when no file is
        /// connected. The realtime query mirrors it.
        /// </summary>
        [CommandState("timeline|view.musicalTimeFormat")]
        CommandState queryMusicalTimeFormat()
        {
            if (_connectedFile == null)
                return CommandState.Disabled;

            return _timeline.TimeFormat == TimeFormat.Musical ? CommandState.Checked : CommandState.Enabled;
        }

        [CommandState("timeline|view.realtimeTimeFormat")]
        CommandState queryRealtimeTimeFormat()
        {
            if (_connectedFile == null)
                return CommandState.Disabled;

            return _timeline.TimeFormat == TimeFormat.Realtime ? CommandState.Checked : CommandState.Enabled;
        }

        /// <summary>
        /// These select commands choose which timeline indicator is selected. Unlike most commands
        /// here, they do not check for a connected file.
        /// </summary>
        [Command("timeline|edit.selectContent")]
        void onSelectContent()
        {
            _timeline.SelectIndicator(TimelineView.IndicatorKind.Content);
        }

        [Command("timeline|edit.selectLeftMarker")]
        void onSelectLeftMarker()
        {
            _timeline.SelectIndicator(TimelineView.IndicatorKind.LeftMarker);
        }

        [Command("timeline|edit.selectRightMarker")]
        void onSelectRightMarker()
        {
            _timeline.SelectIndicator(TimelineView.IndicatorKind.RightMarker);
        }

        [Command("timeline|edit.selectPlayPosition")]
        void onSelectPlayPosition()
        {
            _timeline.SelectIndicator(TimelineView.IndicatorKind.PlayPosition);
        }

        /// <summary>
        /// Toggles snapping on the timeline. The menu's Shift hint refers to the timeline's own
        /// handling.
        /// </summary>
        [Command("timeline|edit.snapMode")]
        void onSnapMode()
        {
            _timeline.SnapMode = !_timeline.SnapMode;
        }

        /// <summary>
        /// Always enabled, and Checked is added while snapping is on.
        /// </summary>
        [CommandState("timeline|edit.snapMode")]
        CommandState onSnapModeState()
        {
            return _timeline.SnapMode ? CommandState.Checked | CommandState.Enabled : CommandState.Enabled;
        }

        /// <summary>
        /// Marked for JSON serialization under "snapMode". It stores no value of its own and reads
        /// and writes the timeline's SnapMode directly.
        /// </summary>
        [Json("snapMode")]
        public bool SnapMode
        {
            get => _timeline.SnapMode;
            set => _timeline.SnapMode = value;
        }

        /// <summary>
        /// Supplies the "timeline" context that the "timeline|" command ids refer to.
        /// </summary>
        string IProvideCommandContext.GetCommandContext()
        {
            return "timeline";
        }

        /// <summary>
        /// Bindings target the followed player by name, and there is no target while no file is
        /// connected.
        /// </summary>
        string IViewWithBindingTarget.GetBindingTargetName()
        {
            if (_connectedFile == null)
                return null;
            return _mediaPlayer.Name;
        }

        /// <summary>
        /// The binding location is the rack that owns the followed player. The result is null when
        /// there is no file or when the owner is not a RackBase.
        /// </summary>
        RackBase IViewWithBindingLocation.GetBindingLocation()
        {
            if (_connectedFile == null)
                return null;
            return _mediaPlayer.Owner as RackBase;
        }

        /// <summary>
        /// The panel follows the main window's active object itself, through the constructor's
        /// handler.
        /// </summary>
        bool IViewWithActiveObject.MonitorsActiveObject { get => false; }

        /// <summary>
        /// Reports the followed player, not the connected file, as this view's active object.
        /// </summary>
        object IViewWithActiveObject.ActiveObject { get => _mediaPlayer; }
    }
}
