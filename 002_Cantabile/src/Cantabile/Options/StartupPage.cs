/*
 * Options page that edits MainWindow's startup and shutdown settings. CreateLayout builds the
 * controls and assigns the fields it later reads. OnDidLoad then copies MainWindow.Instance's
 * values into those controls, and ApplyChanges writes them back, so the layout must exist before
 * either runs. The startup choice is a radio group whose selected index is cast to and from
 * MainWindow.StartupSongKind. Editing or picking a startup file forces the first option, "Load
 * this song". StartupKindChanged enables the set-list reload boxes only for the four song-based
 * choices.
 */
namespace Cantabile.Options
{
    using Topten.GuiKit;
    using static Translation;

    class StartupPage : OptionsPage
    {
        public StartupPage() : base(T("Startup/Shutdown"))
        {
        }

        /// <summary>
        /// Holds the first radio button, but its SelectedIndex stands for the choice across the
        /// whole group; that index order must match MainWindow.StartupSongKind.
        /// </summary>
        RadioButton _startupKind;
        TextField _startupFile;
        CheckBox _promptBeforeExit;
        CheckBox _escapeKeyExits;
        CheckBox _reloadSetList;
        CheckBox _promptReloadSetList;

        public override void OnDidLoad()
        {
            var mainWindow = MainWindow.Instance;
            // The file is set before the kind because the field's TextChanged handler selects
            // index 0; assigning the saved kind afterwards overrides that.
            _startupFile.Text = mainWindow.StartupSongFile;
            _startupKind.SelectedIndex = (int)mainWindow.StartupSong;
            // The checkbox shows the inverse of DontReloadSetList, and ApplyChanges inverts it
            // back.
            _reloadSetList.Checked = !mainWindow.DontReloadSetList;
            _promptReloadSetList.Checked = mainWindow.PromptReloadSetList;
            _promptBeforeExit.Checked = mainWindow.PromptBeforeExit;
            _escapeKeyExits.Checked = mainWindow.EscapeKeyExits;
        }

        public override void ApplyChanges()
        {
            var mainWindow = MainWindow.Instance;
            // The cast relies on the radio buttons being declared in the same order as the enum
            // values.
            mainWindow.StartupSong = (MainWindow.StartupSongKind)_startupKind.SelectedIndex;
            mainWindow.StartupSongFile = _startupFile.Text;
            mainWindow.DontReloadSetList = !_reloadSetList.Checked;
            mainWindow.PromptReloadSetList = _promptReloadSetList.Checked;
            mainWindow.PromptBeforeExit = _promptBeforeExit.Checked;
            mainWindow.EscapeKeyExits = _escapeKeyExits.Checked;
        }

        public override View CreateLayout()
        {
            return new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(20, -5, 10, 10),
                InitSubViews = new View[]
                {
                    new OutsetTitleLabel(T("Startup")),
                    new Label(T("On Startup:"))
                    {
                        MarginBottom = 10,
                    },
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Height = -2,
                        MarginBottom = 15,
                        InitSubViews = new View[]
                        {
                            new LinearLayout(Orientation.Vertical)
                            {
                                // The radio buttons in this layout form the group that
                                // _startupKind reports on. The two set-list options and both
                                // reload boxes are hidden when the edition lacks the set-list
                                // feature.
                                IsRadioGroup = true,
                                Height = -2,
                                Width = -2,
                                InitSubViews = new View[]
                                {
                                    _startupKind = new RadioButton(T("&Load this song"))
                                    {
                                        Click = StartupKindChanged,
                                    },
                                    new RadioButton(T("&Start new song"))
                                    {
                                        Click = StartupKindChanged,
                                    },
                                    new RadioButton(T("&Reload the last used song"))
                                    {
                                        Click = StartupKindChanged,
                                    },
                                    new RadioButton(T("&Prompt to reload the last used song"))
                                    {
                                        Click = StartupKindChanged,
                                    },
                                    new RadioButton(T("Load &first song in set list"))
                                    {
                                        Gone = !Edition.Has(Feature.SetLists),
                                        Click = StartupKindChanged,
                                    },
                                    new RadioButton(T("Load &current song in set list"))
                                    {
                                        Gone = !Edition.Has(Feature.SetLists),
                                        Click = StartupKindChanged,
                                    },
                                    _reloadSetList = new CheckBox(T("Re-load t&he last used set list"))
                                    {
                                        Gone = !Edition.Has(Feature.SetLists),
                                    },
                                    _promptReloadSetList = new CheckBox(T("Pro&mpt first"))
                                    {
                                        Gone = !Edition.Has(Feature.SetLists),
                                        MarginLeft = 20,
                                    },
                                }
                            },
                            new LinearLayout(Orientation.Vertical)
                            {
                                Width = -1,
                                Spacing = 5,
                                InitSubViews = new View[]
                                {
                                    _startupFile = new TextField()
                                    {
                                        Width = -1,
                                        MarginLeft = -50,
                                        TextChanged = () =>
                                        {
                                            // Any change to the path, typed or set by the buttons
                                            // below, selects "Load this song" (index 0).
                                            _startupKind.SelectedIndex = 0;
                                        },
                                    },
                                    new LinearLayout(Orientation.Horizontal)
                                    {
                                        Width = -2,
                                        Height = -2,
                                        Spacing = 5,
                                        GravityOverride = Gravity.Right,
                                        InitSubViews = new View[]
                                        {
                                            new Button(T("&Use Current"))
                                            {
                                                // Copies the open song's path. The button is enabled
                                                // only if, when the layout is built, a song with a
                                                // non-empty file name is open.
                                                Click = () =>
                                                {
                                                    _startupFile.Text = CantabileApp.Instance.Song.FileName;
                                                    _startupKind.SelectedIndex = 0;
                                                },
                                                Enabled = CantabileApp.Instance.Song != null && !string.IsNullOrEmpty(CantabileApp.Instance.Song.FileName),
                                            },
                                            new Button(T("&Browse"))
                                            {
                                                Click = () =>
                                                {
                                                    // Opens in the songs folder, filtered to this
                                                    // edition's song extension; cancelling leaves both
                                                    // the path and the choice unchanged.
                                                    var dlg = new FileDialog()
                                                    {
                                                        Directory = CantabileApp.Instance.SongsFolder,
                                                        LoadFileTypes = new string[] { T("Song Files"), "*." + Edition.SongExtension },
                                                    };
                                                    if (!dlg.PromptOpen())
                                                        return;

                                                    _startupFile.Text = dlg.FileName;
                                                    _startupKind.SelectedIndex = 0;
                                                },
                                            },
                                        }
                                    },
                                }
                            },
                        }
                    },
                    new OutsetTitleLabel(T("Shutdown")),
                    _promptBeforeExit = new CheckBox(T("Prompt before e&xiting")),
                    _escapeKeyExits = new CheckBox(T("&Escape key exits")),
                }
            };
        }

        /// <summary>
        /// Runs on each radio click. Indices 0 to 3 are the song choices and 4 and 5 load from the
        /// set list, so the reload-set-list boxes are enabled only below 4. Enabling them also
        /// ticks "Re-load the last used set list". Example: clicking "Load first song in set list"
        /// (index 4) disables both boxes and keeps their ticks; clicking "Start new song" (index 1)
        /// re-enables both and ticks the first.
        /// </summary>
        void StartupKindChanged()
        {
            _promptReloadSetList.Enabled = _reloadSetList.Enabled = _startupKind.SelectedIndex < 4;
            if (_reloadSetList.Enabled)
            {
                _reloadSetList.Checked = true;
            }
        }
    }
}
