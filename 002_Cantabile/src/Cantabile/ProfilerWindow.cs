/*
 * A dialog for browsing profiler history, fed either live from the engine through
 * PauseableProfileProvider or from a saved file through StaticProfileProvider. Present keeps one
 * instance in _instance and brings it forward instead of opening another. The Provider setter is
 * the hub: it unhooks and disposes the previous provider, hands the new one to the graph, content
 * and side panel views, subscribes to new intervals and shows the latest one. SetCurrentInterval
 * pushes a chosen interval to all three views and the time stamp. Toolbar buttons, the file menu
 * and shortcut keys all lead to the same handlers, and the window's layout is stored on MainWindow
 * at close and restored before open.
 */
using System;
using Cantabile.Core;
using Cantabile.Gui.Dialogs.PropertyEditor;
using Cantabile.Gui.Settings;
using System.Collections.Generic;
using Topten.GuiKit;
using Topten.RichTextKit;
using Topten.GuiKit.Styles;
using System.IO;
using System.Linq;

namespace Cantabile
{
    public class ProfilerWindow : Dialog
    {
        static ProfilerWindow _instance;

        /// <summary>
        /// Brings an existing window to the front; otherwise creates one owned by the main window
        /// and opens it.
        /// </summary>
        public static void Present()
        {
            if (_instance != null)
            {
                _instance.Activate();
            }
            else
            {
                _instance = new ProfilerWindow();
                _instance.Owner = MainWindow.Instance;
                _instance.Open();
            }
        }

        /// <summary>
        /// Closes the window and forgets it; OnDidClose also clears _instance, so a window the user
        /// closes lets the next Present create a fresh one.
        /// </summary>
        public static void Unpresent()
        {
            if (_instance == null)
                return;

            _instance.Close();
            _instance = null;
        }



        string _fileName;
        IProfileProvider _provider;
        ProfilerContentView _contentView;
        ProfilerSidePanel _sidePanel;
        ProfilerGraphView _graphView;

        View _toolbar;
        Button _pauseButton;
        TextView _timeStamp;
        Button _fileMenuButton;
        Menu _fileMenu;
        CommandDispatcher _commandDispatcher;

        /// <summary>
        /// UpdateTitle runs first with no file name, so the title starts as the Live form.
        /// </summary>
        public ProfilerWindow()
        {
            UpdateTitle();
            Resizeable = true;
            Content = new LinearLayout(Orientation.Vertical)
            {
                ThemeClass = "Profiler",
                Width = -1,
                Height = -1,
                InitSubViews = new View[]
                {
                    /* Toolbar = */ _toolbar = new LinearLayout(Orientation.Horizontal)
                    {
                        ThemeClass = ".Toolbar",
                        Width= -1,
                        Height = 28,
                        Gravity = Topten.GuiKit.Gravity.VCenter|Topten.GuiKit.Gravity.Left,
                        InitSubViews = new View[]
                        {
                            /* Pause toggle */ _pauseButton = new Button()
                            {
                                ThemeClass = ".PauseButton",
                                Width = 28,
                                Height = -1,
                                Click = OnPaused,
                                TakesFocus = false,
                                TooltipInfo = new CantabileTooltipInfo(Translation.T("Pause"), Translation.T("Pause or resume display of live profile data")),
                            },
                            /* Separator */ new ToolbarSeparator(),

                            /* Prev */ new Button()
                            {
                                ThemeClass = ".PreviousButton",
                                Width = 28,
                                Height = -1,
                                Click = () => OnNextInterval(-1),
                                TakesFocus= false,
                                TooltipInfo = new CantabileTooltipInfo(Translation.T("Previous Interval"), Translation.T("Move to the previous interval")),
                            },

                            /* Next */ new Button()
                            {
                                ThemeClass = ".NextButton",
                                Width = 28,
                                Height = -1,
                                Click = () => OnNextInterval(1),
                                TakesFocus = false,
                                TooltipInfo = new CantabileTooltipInfo(Translation.T("Next Interval"), Translation.T("Move to the next interval")),
                            },

                            _timeStamp = new TextView()
                            {
                                ThemeClass = ".TimeStamp",
                                Width = -1,
                                Gravity = Topten.GuiKit.Gravity.VCenter|Topten.GuiKit.Gravity.Right,
                            },

                            _fileMenuButton = new Button()
                            {
                                ThemeClass = ".MenuButton",
                                Width = 28,
                                Height = -1,
                                TakesFocus = false,
                                TrackPopup = OnFileMenu,
                            },
                        },
                    },
                    new Splitter(Orientation.Horizontal)
                    {
                        CanHideResizableView=false,
                        InitSubViews = new View[]
                        {
                            /* Left = */ _sidePanel = new ProfilerSidePanel()
                            {
                                Width = 230,
                                MinWidth=230,
                            },
                            _contentView = new ProfilerContentView(),
                        }
                    },


                    _graphView = new ProfilerGraphView(),

                },
            };

            _fileMenu = new Menu(null)
            {
                InitItems = new MenuBase[]
                {
                    new MenuItem("&Paused", Command.Paused),
                    new MenuSeparator(),
                    new MenuItem("&Previous Interval", Command.PreviousInterval),
                    new MenuItem("&Next Interval", Command.NextInterval),
                    new MenuSeparator(),
                    new MenuItem("&Open...",Command.Open),
                    new MenuItem("&Save...",Command.Save),
                    new MenuSeparator(),
                    new MenuItem(Translation.T("C&lose"), Command.Close),
                }
            };

            // Handles command ids through the methods marked Command and CommandState on this
            // window; GetCommandTarget hands it out.
            _commandDispatcher = new CommandDispatcher(this);

            ShortcutKeys = new ShortcutKeys()
            {
                new ShortcutKey("Escape", Command.Close),
                new ShortcutKey("Ctrl+O", Command.Open),
                new ShortcutKey("Ctrl+S", Command.Save),
                new ShortcutKey("Left", Command.PreviousInterval),
                new ShortcutKey("Right", Command.NextInterval),
                new ShortcutKey("Ctrl+P", Command.Paused),
            };

            ShortcutKeys.UpdateMenu(_fileMenu);

            _contentView.TipPanel.RemoveFromSuperview();
            
            // Set last because the Provider setter writes to _graphView, _contentView and
            // _sidePanel, which only exist once the content above is built.
            Provider = new PauseableProfileProvider(CantabileApp.Instance.Environment.Engine.Profiler);
            MinimumSize = new Topten.GuiKit.Size(800, 460);
        }

        void UpdateTitle()
        {
            var filename = _fileName == null ? "Live" : Path.GetFileNameWithoutExtension(_fileName);
            Title = Translation.T("Profiler") + " - " + filename;
        }

        /// <summary>
        /// The window owns the provider assigned here: a replaced provider is unsubscribed and
        /// disposed, and assigning null, as OnWillClose does, just releases the current one.
        /// </summary>
        public IProfileProvider Provider
        {
            get { return _provider; }
            set
            {
                if (_provider != null)
                {
                    if (_provider is PauseableProfileProvider p)
                    {
                        p.PausedChanged -= OnPausedChanged;
                    }

                    _provider.IntervalAvailable -= OnIntervalAvailable;
                    _provider.Dispose();
                }

                _provider = value;
                _graphView.Provider = value;
                _contentView.ProfileProvider = value;
                _sidePanel.ProfileProvider = value;

                if (_provider != null)
                {
                    if (_provider is PauseableProfileProvider p)
                    {
                        p.PausedChanged += OnPausedChanged;
                    }

                    _provider.IntervalAvailable += OnIntervalAvailable;

                    // Shows the newest interval straight away when history exists; otherwise the
                    // views wait for IntervalAvailable.
                    if (_provider.IntervalHistory.Count > 0)
                        OnIntervalAvailable(_provider.IntervalHistory[_provider.IntervalHistory.Count-1]);

                    // Brings the pause button and toolbar state in line with the new provider.
                    OnPausedChanged();
                }
            }
        }

        /// <summary>
        /// Steps from the shown interval's position in the history and ignores steps that leave it,
        /// e.g. with 10 entries and index 9 shown, +1 gives 10 and nothing changes. If the shown
        /// interval is not in the history, IndexOf gives -1, so +1 selects the first entry.
        /// </summary>
        void OnNextInterval(int delta)
        {
            if (_provider == null)
                return;

            int n = _provider.IntervalHistory.Count;
            int c = _provider.IntervalHistory.IndexOf(_contentView.Interval);
            c += delta;
            if (c < 0 || c >= n)
                return;

            // Stepping also pauses a live provider, so arriving intervals do not move the view
            // away from the chosen one.
            SetCurrentInterval(c, true, true);
        }

        /// <summary>
        /// A provider that cannot pause, such as one loaded from a file, shows the button checked;
        /// the toolbar's error state follows the button.
        /// </summary>
        void OnPausedChanged()
        {
            if (_provider is PauseableProfileProvider ph)
            {
                _pauseButton.StateChecked = ph.IsPaused;
            }
            else
            {
                _pauseButton.StateChecked = true;
            }
            _toolbar.StateError = _pauseButton.StateChecked;
        }

        void UpdateTimeStamp(Core.Profiler.Interval interval)
        {
            // A zero buffer size is reported as a stopped engine or disabled profiler rather than
            // showing a time.
            if (interval.bufferSize == 0)
            {
                _timeStamp.Text = Translation.T("Audio engine stopped or Profiler disabled");
            }
            else
            {
                _timeStamp.Text = interval.systemTime.ToString();
            }
        }

        /// <summary>
        /// The index must be valid for Provider.IntervalHistory; scrollVisible and pause are used
        /// when the user navigates.
        /// </summary>
        public void SetCurrentInterval(int index, bool scrollVisible, bool pause)
        {
            var interval = Provider.IntervalHistory[index];

            _contentView.Interval = interval;
            _sidePanel.Interval = interval;
            _graphView.IntervalIndex = index;
            UpdateTimeStamp(interval);

            if (scrollVisible)
                _graphView.ScrollSelectedItemVisible();

            if (pause && _provider is PauseableProfileProvider pp)
            {
                pp.Pause();
            }
        }

        /// <summary>
        /// Neither scrolls nor pauses; an interval missing from the history passes IndexOf's -1 to
        /// the graph view.
        /// </summary>
        public void SetCurrentInterval(Core.Profiler.Interval interval)
        {
            _contentView.Interval = interval;
            _sidePanel.Interval = interval;
            _graphView.IntervalIndex = Provider.IntervalHistory.IndexOf(interval);
            UpdateTimeStamp(interval);
        }

        /// <summary>
        /// Shows the newest history entry rather than the argument.
        /// </summary>
        void OnIntervalAvailable(Core.Profiler.Interval interval)
        {
            SetCurrentInterval(Provider.IntervalHistory.Count - 1, false, false);
        }

        void OnFileMenu()
        {
            _fileMenuButton.TrackPopupMenu(_fileMenu, Topten.GuiKit.Gravity.VBottom | Topten.GuiKit.Gravity.Left, PointerKind.Popup);
        }

        /// <summary>
        /// Restores the saved placement, column widths and side panel width before the base class
        /// opens the window.
        /// </summary>
        protected override void OnWillOpen()
        {
            Placement = MainWindow.Instance.ProfilerWindowPlacement;
            _contentView.GetColumnLayout().ColumnWidthsByKey = MainWindow.Instance.ProfilerWindowColumnLayout;
            _sidePanel.Width = MainWindow.Instance.ProfilerSidePanelWidth;
            base.OnWillOpen();
        }

        protected override void OnDidOpen()
        {
            _contentView.TakeFocus(false);
            base.OnDidOpen();
        }

        /// <summary>
        /// Saves the layout back to MainWindow, then setting Provider to null unsubscribes and
        /// disposes the provider.
        /// </summary>
        protected override void OnWillClose()
        {
            MainWindow.Instance.ProfilerWindowPlacement = Placement;
            MainWindow.Instance.ProfilerWindowColumnLayout = _contentView.GetColumnLayout().ColumnWidthsByKey;
            MainWindow.Instance.ProfilerSidePanelWidth = _sidePanel.Width;
            Provider = null;
            base.OnWillClose();
        }

        protected override void OnDidClose()
        {
            _instance = null;
            base.OnDidClose();
        }

        public override ICommandTarget GetCommandTarget()
        {
            return _commandDispatcher;
        }

        /// <summary>
        /// Returns to live engine data with a new provider; clearing _fileName makes the title read
        /// Live again.
        /// </summary>
        public void OpenLive()
        {
            Provider = new PauseableProfileProvider(CantabileApp.Instance.Environment.Engine.Profiler);
            _fileName = null;
            UpdateTitle();
        }

        [Command(Command.Close)]
        public void onClose()
        {
            base.OnClose();
        }

        /// <summary>
        /// Disposes the window after the base close.
        /// </summary>
        public override void OnClose()
        {
            base.OnClose();
            Dispose();
        }

        [Command(Command.Save)]
        public void Save()
        {
            try
            {
                var dlg = new FileDialog();
                // The file dialog shows the description followed by the file pattern.
                dlg.LoadFileTypes = new List<string>()
                {
                    Translation.T("Cantabile Profile History"),
                    "*.cantabileProfile"
                }.ToArray();
                // A cancelled dialog leaves everything unchanged.
                if (!dlg.PromptSave())
                    return;
                _provider.Save(dlg.FileName);
            }
            catch (Exception x)
            {
                // Any failure in the dialog or the save is logged and shown to the user instead of
                // propagating.
                Log.Exception("Error saving profile data", x);
                MessageBox.Error(x.Message);
            }
        }

        [Command(Command.Open)]
        public void OnOpenFile()
        {
            try
            {
                var dlg = new FileDialog();
                dlg.LoadFileTypes = new List<string>()
                {
                    Translation.T("Cantabile Profile History"),
                    "*.cantabileProfile"
                }.ToArray();

                if (!dlg.PromptOpen())
                    return;

                // The file name and title change only after the provider was built and assigned,
                // so a failed load keeps the previous provider and title.
                Provider = new StaticProfileProvider(dlg.FileName);
                _fileName = dlg.FileName;
                UpdateTitle();

            }
            catch (Exception x)
            {
                Log.Exception("Error opening profile data", x);
                MessageBox.Error(x.Message);
            }
        }

        [Command(Command.Paused)]
        public void OnPaused()
        {
            // Without a live provider, such as after opening a file, the Pause command switches
            // back to live data instead of toggling.
            var pp = _provider as PauseableProfileProvider;
            if (pp == null)
            {
                OpenLive();
                return;
            }

            if (pp != null)
            {
                if (pp.IsPaused)
                {
                    pp.Resume();
                }
                else
                {
                    pp.Pause();
                }
            }
        }

        /// <summary>
        /// Reports Checked when data is not live or is paused, and Normal only while live data is
        /// running, matching OnPausedChanged.
        /// </summary>
        [CommandState(Command.Paused)]
        public CommandState OnPausedState()
        {
            var pp = _provider as PauseableProfileProvider;
            if (pp == null)
                return CommandState.Checked;

            if (!pp.IsPaused)
                return CommandState.Normal;

            return CommandState.Checked;
        }

        [Command(Command.NextInterval)]
        public void OnNextInterval() => OnNextInterval(1);

        [Command(Command.PreviousInterval)]
        public void OnPreviousInterval() => OnNextInterval(-1);

        /// <summary>
        /// Ids shared by the menu items, the shortcut keys and the Command attributes that bind
        /// them to handlers.
        /// </summary>
        private static class Command
        {
            public const string Save = "profilerWindow.save";
            public const string Open = "profilerWindow.open";
            public const string Close = "profilerWindow.close";
            public const string Paused = "profilerWindow.paused";
            public const string NextInterval = "profilerWindow.nextInterval";
            public const string PreviousInterval = "profilerWindow.previousInterval";
        }

    }
}
