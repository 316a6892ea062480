/*
 * Shows a window that logs the MIDI traffic of one monitored object at a selected probe point. The
 * object delivers each event to OnMidiEvent, which feeds the log view, the channel side panel and
 * the onscreen keyboard. It then runs the event through a controller decoder, whose selected
 * results come back through OnControllerEvent. While paused, both kinds of entry are buffered and
 * replayed on resume. SetObject binds and unbinds the object's events and monitoring, and closing
 * the window unbinds it; commands from the toolbar, file menu and shortcut keys reach the
 * attributed handlers through a command dispatcher.
 */
using Cantabile.Core;
using System;
using System.Collections.Generic;
using Topten.GuiKit;
using Topten.JsonKit;
using System.Linq;

namespace Cantabile
{
    /// <summary>
    /// Monitor raw input or output from MIDI routers or controls
    /// </summary>
    public class MidiMonitorWindow : Window, IProvideCommandTarget
    {
        View _toolbar;
        TextView _statsLabel;
        Button _pauseButton;
        Button _probePointButton;
        Button _fileMenuButton;
        Menu _fileMenu;
        CommandDispatcher _commandDispatcher;
        BubblingCommandTarget<object> _bubbleTarget;
        MidiMonitorSidePanel _sidePanel;
        MidiMonitorContentView _contentView;
        MidiControllerDecoder _decoder;
        /// <summary>
        /// Timestamp of the MIDI event currently being decoded, used to stamp the controller
        /// entries created in OnControllerEvent.
        /// </summary>
        uint _decoderTime;

        MidiMonitorSettings _settings;
        OnscreenKeyboard _keyboard;
        bool _isPaused;

        /// <summary>
        /// Index into the object's list of probe point names; the same index is passed to
        /// StartMonitoring and StopMonitoring.
        /// </summary>
        int _selectedProbePoint;
        IObjectWithMidiMonitor _object;
        /// <summary>
        /// Non-null only while paused; it holds the entries that arrive until resume.
        /// </summary>
        List<MidiMonitorEventBase> _pendingEventsWhilePaused;

        public static void Show(IObjectWithMidiMonitor obj)
        {
            // At most one window per monitored object, matched by reference; a second request just
            // activates the existing window.
            var window = Window.AllWindows.OfType<MidiMonitorWindow>().FirstOrDefault(x => object.ReferenceEquals(x._object, obj));
            if (window != null)
            {
                window.Activate();
                return;
            }

            window = new MidiMonitorWindow(obj);
            window.Owner = MainWindow.Instance;
            window.Open();
        }

        public MidiMonitorWindow(IObjectWithMidiMonitor obj)
        {
            // Setup decoder
            _decoder = new MidiControllerDecoder();

            // Clone settings
            _settings = Json.Clone(MainWindow.Instance.MidiMonitorSettings);

            // Setup window
            Resizeable = true;
            Size = new Size(880, 400);

            // Stacks the toolbar, a splitter holding the side panel beside the log view, and the
            // onscreen keyboard.
            Content = new LinearLayout()
            {
                ThemeClass = "MidiMonitor",
                Width = -1,
                Height = -1,
                InitSubViews =
                {
                    (_toolbar = new LinearLayout(Orientation.Horizontal)
                    {
                        Id = "Toolbar",
                        ThemeClass = ".Toolbar",
                        Width = -1,
                        Height = 28,
                        Gravity = Gravity.HExpand | Gravity.Top,
                        InitSubViews =
                        {
                            (_pauseButton = new Button(Constants.StrEmpty)
                            {
                                Id = "buttonPause",
                                ThemeClass = ".PauseButton",
                                Width = 28,
                                Height = -1,
                                Click = onPaused,
                                TakesFocus = false,
                                TooltipInfo = new CantabileTooltipInfo(
                                    Translation.T("Pause"),
                                    Translation.T("Pause or resume display of live profile data")
                                    ),
                            }),
                            (_probePointButton = new Button(Constants.StrEmpty)
                            {
                                Id = "buttonProbePoint",
                                ThemeClass = ".ProbePointDropDown",
                                MaxWidth=150.0,
                                Width=-1,
                                Height = 24,
                                MinWidth = 50,
                                TrackPopup = OnProbePointPopup,
                                TakesFocus = false,
                            }),
                            (_statsLabel = new TextView(Translation.T("No events."))
                            {
                                Id = "textStats",
                                ThemeClass = ".Stats",
                                Width=-1,
                            }),
                            (_fileMenuButton = new Button(Constants.StrEmpty)
                            {
                                Id = "buttonMenu",
                                ThemeClass = ".MenuButton",
                                Width = 28,
                                Height = -1,
                                TakesFocus = false,
                                TrackPopup = OnFileMenu,
                            })
                        }
                    }),
                    new Splitter(Orientation.Horizontal)
                    {
                        CanHideResizableView = false,
                        InitSubViews=
                        {
                            (_sidePanel = new MidiMonitorSidePanel()
                            {
                                Width=320,
                                MinWidth=230,
                            }),
                            (_contentView = new MidiMonitorContentView()),
                        }
                    },
                    (_keyboard = new OnscreenKeyboard()
                    {
                        Id="keyboard",
                        Height = 70,
                        Enabled = false,
                    }),
                }
            };

            // Setup menu
            _fileMenu = new Menu()
            {
                InitItems =
                {
                    new MenuItem("&Paused", Command.Paused),
                    new MenuItem("Clear &Log", Command.ClearLogAndReset),
                    new MenuSeparator(),
                    new MenuItem("&Copy", Command.Copy),
                    new MenuItem("Copy &All", Command.CopyAll),
                    new MenuSeparator(),
                    new MenuItem("&Settings...", Command.Settings),
                    new MenuSeparator(),
                    new MenuItem(Translation.T("C&lose"), Command.Close),
                },
            };

            // Setup command routing
            _commandDispatcher = new CommandDispatcher(this);

            // Setup short cut keys
            ShortcutKeys = new ShortcutKeys(new ShortcutKey[]
            {
                new ShortcutKey("Escape", Command.Close),
                new ShortcutKey("Ctrl+C", Command.Copy),
                new ShortcutKey("Ctrl+Shift+C", Command.CopyAll),
                new ShortcutKey("Ctrl+A", Command.SelectAll),
                new ShortcutKey("Ctrl+F", Command.Settings),
                new ShortcutKey("Ctrl+X", Command.ClearLogAndReset),
                new ShortcutKey("Ctrl+P", Command.Paused),
            });
            // Runs after the shortcut table is assigned, so the file menu items can pick up the
            // keys bound to their commands.
            ShortcutKeys.UpdateMenu(_fileMenu);

            // Remove tips panel
            _contentView.TipPanel.RemoveFromSuperview();

            // Setup
            SetObject(obj);
            // The decoder reports decoded controller messages back into this window.
            _decoder.OnControllerEvent = OnControllerEvent;
            _contentView.SetSettings(_settings);
            // The content view reports its event count text, which is shown in the toolbar's stats
            // label.
            _contentView.EventCountMessage = x => _statsLabel.Text = x;

            ApplyViewSettings();

            // Setup bubbling command target
            _bubbleTarget = new BubblingCommandTarget<object>()
            {
                GetContext = () => ((View)Content).InactiveFocusedView == null ? (object)Content : ((View)Content).InactiveFocusedView,
                GetOuterContext = (v) =>
                {
                    // Commands that aren't handled directly start at the focused view (or the
                    // content root) and walk up through superviews, then to the window itself.
                    // Returning null at the window ends the chain.
                    if (object.ReferenceEquals(v, this))
                        return null;
                    var vv = ((View)v).Superview;
                    if (vv == null)
                        return this;
                    return vv;
                }
            };
        }

        /// <summary>
        /// Provides access to the content view of the monitor
        /// </summary>
        public MidiMonitorContentView ContentView
        {
            get { return _contentView; }
        }

        public MidiMonitorSidePanel SidePanel
        {
            get { return _sidePanel; }
        }

        /// <summary>
        /// Take focus when opened
        /// </summary>
        protected override void OnWillOpen()
        {
            // Focus goes to the log view as the window opens.
            _contentView.TakeFocus(true);
            base.OnWillOpen();
        }

        // Get a command target for messages not handled directly by the window
        override public ICommandTarget GetCommandTarget()
        {
            // Commands not handled directly bubble through the view chain built in the
            // constructor.
            return _bubbleTarget;
        }

        // Route window commands to the dispatcher
        ICommandTarget IProvideCommandTarget.GetCommandTarget(string id)
        {
            // Every command id goes to the same dispatcher, which calls the attributed handler
            // methods of this window.
            return _commandDispatcher;
        }

        /// <summary>
        /// Watch for escape key
        /// </summary>
        protected override bool OnPreviewKeyEvent(Key key)
        {
            // Key code 27 is Escape; a key-down closes the window here and marks the key as
            // handled so it goes no further.
            if (key.EventKind == KeyEventKind.KeyDown && key.KeyCode == 27)
            {
                OnClose();
                return true;
            }

            return base.OnPreviewKeyEvent(key);
        }

        /// <summary>
        /// Order matters: monitoring of the old probe point stops before its handlers are detached,
        /// and a new object always starts at its default probe point. Passing null only unbinds.
        /// AllSoundsOff is hooked and unhooked together with the object, so it stays subscribed
        /// once per bound object.
        /// </summary>
        void SetObject(IObjectWithMidiMonitor obj)
        {
            // Unbind old object
            if (_object != null)
            {
                // Stop Monitoring
                _object.StopMonitoring(_selectedProbePoint);

                // Unhook object events
                _object.DescriptionChanged -= OnObjectDescriptionChanged;
                _object.Detached -= OnObjectDetached;
                CantabileApp.Instance.AllSoundsOff -= OnAllSoundsOff;
            }

            // Keep ref
            _object = obj;

            if (_object != null)
            {
                // Reset current monitor point
                _selectedProbePoint = _object.DefaultProbePoint;

                // Hook object events
                _object.DescriptionChanged += OnObjectDescriptionChanged;
                _object.Detached += OnObjectDetached;
                _object.StartMonitoring(_object.DefaultProbePoint, OnMidiEvent);
                CantabileApp.Instance.AllSoundsOff += OnAllSoundsOff;


                // Update title
                OnObjectDescriptionChanged();

                // Show probe point name
                ShowProbePointName();
            }
        }

        void OnAllSoundsOff()
        {
            // An all-sounds-off clears the keyboard's held notes and lets the log view react.
            _keyboard.ReleaseAllNotes(false);
            _contentView.OnAllSoundsOff();
        }

        void ShowProbePointName()
        {
            var points = _object.EnumProbePointNames()?.ToList();
            // Without probe point names the selector is hidden, and nothing in this class shows it
            // again.
            if (points == null)
            {
                _probePointButton.Gone = true;
                return;
            }
            _probePointButton.Text = points[_selectedProbePoint];
        }


        /// <summary>
        /// Lists probe point indexes, formatted by name. Choosing a different point moves
        /// monitoring to it and clears the log, side panel and keyboard, so data from the two
        /// points never mix. Choosing the current point does nothing.
        /// </summary>
        void OnProbePointPopup()
        {
            var points = _object.EnumProbePointNames()?.ToList();
            if (points == null)
                return;

            new PopupMenu<int>(Translation.T("Choose Monitor Point"))
            {
                FormatItem = e => points[e],
                ClickItem = (e) =>
                {
                    if (_selectedProbePoint != e)
                    {
                        _object.StopMonitoring(_selectedProbePoint);
                        _selectedProbePoint = e;
                        _object.StartMonitoring(e, OnMidiEvent);
                        ShowProbePointName();
                        onClearLogAndReset();
                    }
                },
                LoadItems = Enumerable.Range(0, points.Count),
                SelectedItem = _selectedProbePoint,
            }.Track(_probePointButton, Gravity.Right|Gravity.Bottom);
         }

        void OnObjectDescriptionChanged()
        {
            // Objects without a description give a null argument, which string.Format renders as
            // empty text.
            Title = string.Format(Translation.T("MIDI Monitor - {0}"), (_object as IObjectWithDescription)?.Description);
        }

        void OnObjectDetached()
        {
            // Closing leads to OnDidClose, which unbinds the object.
            Close();
        }

        /// <summary>
        /// Unhook from object
        /// </summary>
        protected override void OnDidClose()
        {
            // Unbind from object
            SetObject(null);

            base.OnDidClose();
        }

        /// <summary>
        /// Popup file menu
        /// </summary>
        void OnFileMenu()
        {
            _fileMenuButton.TrackPopupMenu(_fileMenu, Gravity.Right | Gravity.Top, PointerKind.Mouse);
        }

        /// <summary>
        /// Command ids shared by the file menu items, the shortcut keys and the attributed handlers
        /// below.
        /// </summary>
        public static class Command
        {
            public const string Close = "midiMonitorWindow.close";
            public const string Paused = "midiMonitorWindow.paused";
            public const string ClearLogAndReset = "midiMonitorWindow.clearLogAndReset";
            public const string Settings = "midiMonitorWindow.settings";
            public const string Copy = "midiMonitorWindow.copy";
            public const string CopyAll = "midiMonitorWindow.copyAll";
            public const string SelectAll = "midiMonitorWindow.selectAll";
        }

        [CommandAttribute(Command.Close)]
        void onClose()
        {
            // The Escape shortcut is also routed here.
            InvokeClose();
        }

        [CommandAttribute(Command.Paused)]
        void onPaused()
        {
            // The same handler runs for the pause button, the menu item and Ctrl+P. Pausing starts
            // a fresh buffer. Resuming hands the whole buffer to the log view in one call, then
            // replays each entry in arrival order (MIDI entries to the side panel and keyboard,
            // controller entries to the side panel) before dropping the buffer.
            _isPaused = !_isPaused;
            _pauseButton.StateChecked = _isPaused;
            if (_isPaused)
            {
                _pendingEventsWhilePaused = new List<MidiMonitorEventBase>();
            }
            else
            {
                _contentView.AddEvents(_pendingEventsWhilePaused);
                foreach (var ee in _pendingEventsWhilePaused)
                {
                    if (ee is MidiMonitorEvent)
                    {
                        var me = ee as MidiMonitorEvent;
                        _sidePanel.OnMidiEvent(me.MidiEvent);
                        UpdateKeyboard(me.MidiEvent);
                    }
                    else
                    {
                        var ce = ee as MidiMonitorControllerEvent;
                        if (ce != null)
                            _sidePanel.OnControllerEvent(ce.MidiControllerEvent);
                    }
                }
                _pendingEventsWhilePaused = null;
            }
        }

        [CommandStateAttribute(Command.Paused)]
        CommandState onPausedState()
        {
            // Drives the check mark on the Paused menu item.
            return _isPaused ? CommandState.Checked : CommandState.Enabled;
        }

        [CommandAttribute(Command.ClearLogAndReset)]
        void onClearLogAndReset()
        {
            // Resets all three displays; monitoring itself keeps running.
            _contentView.Clear();
            _sidePanel.Reset();
            _keyboard.ReleaseAllNotes(false);
        }


        [CommandAttribute(Command.Settings)]
        void onSettings()
        {
            // The dialog gets this window's own settings object, and on OK the log is refiltered
            // and panel visibility is reapplied. Saving as default stores a clone in the main
            // window, so the two never share an instance.
            var dlg = new MidiMonitorSettingsDialog(_settings);
            if (!dlg.DoModal())
                return;

            _contentView.Refilter();
            ApplyViewSettings();

            if (dlg.SaveAsDefault)
            {
                MainWindow.Instance.MidiMonitorSettings = Json.Clone(_settings);
            }
        }

        void ApplyViewSettings()
        {
            // The flags decide whether the keyboard and side panel are shown.
            _keyboard.Gone = !_settings.Flags.HasFlag(MidiMonitorFlags.Keyboard);
            _sidePanel.Gone = !_settings.Flags.HasFlag(MidiMonitorFlags.ChannelState);
        }

        private void UpdateKeyboard(MidiEvent me)
        {
            // Notes are tracked per note number and channel. Controllers 120 and 123 are the MIDI
            // All Sound Off and All Notes Off messages, which release every held key.
            if (me.IsNoteOn)
            {
                _keyboard.TrackNote(me.NoteNumber, me.Channel, true);
            }
            if (me.IsNoteOff)
            {
                _keyboard.TrackNote(me.NoteNumber, me.Channel, false);
            }
            if ((me.IsController && (me.Controller == 123 || me.Controller == 120)))
            {
                _keyboard.ReleaseAllNotes(false);
            }
        }

        /// <summary>
        /// Handle incoming midi events
        /// </summary>
        private void OnMidiEvent(MidiEvent me)
        {
            // Add the event to the view
            var ee = new MidiMonitorEvent(me);
            // While paused, only the display is deferred; the decoding below still runs for every
            // event, so the decoder's state keeps up.
            if (_isPaused)
            {
                _pendingEventsWhilePaused.Add(ee);
            }
            else
            {
                _contentView.AddEvent(ee);
                _sidePanel.OnMidiEvent(me);
                UpdateKeyboard(me);
            }

            // Decode the message
            _decoderTime = me.timeStamp;
            // Set before decoding because OnControllerEvent stamps the entries it creates with
            // this time.
            _decoder.Decode(ref me);
        }

        private void OnControllerEvent(MidiControllerEvent ev)
        {
            // Only these kinds are logged; any other decoded kind is ignored.
            switch (ev.Kind)
            {
                case MidiControllerEventKind.QuarterFrame:
                case MidiControllerEventKind.SongReset:
                case MidiControllerEventKind.ParameterChange:
                case MidiControllerEventKind.TimeCodeChange:
                case MidiControllerEventKind.TimeCodeMinutes:
                case MidiControllerEventKind.TimeCodeSeconds:
                case MidiControllerEventKind.TimeCodeFrames:
                case MidiControllerEventKind.TimeCodeDuration:
                case MidiControllerEventKind.TimeCodeType:
                case MidiControllerEventKind.TimeSignatureNumerator:
                case MidiControllerEventKind.TimeSignatureDenominator:
                case MidiControllerEventKind.Tempo:
                case MidiControllerEventKind.Beat:
                case MidiControllerEventKind.DevicePowerState:
                case MidiControllerEventKind.ProgramNameUpdate:
                case MidiControllerEventKind.NextMeasureBeat:
                case MidiControllerEventKind.CurrentMeasureBeat:
                case MidiControllerEventKind.ActionStart:
                case MidiControllerEventKind.ActionEnd:
                case MidiControllerEventKind.ActionNew:
                    var mycv = new MidiMonitorControllerEvent(_decoderTime, ev);
                    if (_isPaused)
                    {
                        _pendingEventsWhilePaused.Add(mycv);
                    }
                    else
                    {
                        _contentView.AddEvent(mycv);
                        _sidePanel.OnControllerEvent(ev);
                    }
                    break;
            }
        }
    }
}
