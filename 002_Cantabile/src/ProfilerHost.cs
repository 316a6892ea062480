/*
 * Hosts a resizable profiler dialog with a button bar, a side panel and tree view split side by
 * side, and a timeline underneath. All three views are fed from one IEventSequence provider.
 * SetProfileData detaches the old provider (unsubscribe, dispose), hands the new one to every
 * view, and subscribes so each update shows the newest interval. Toolbar buttons, the popup menu
 * and shortcut keys reach the same command methods through a CommandDispatcher. ShowWindow reuses
 * the window held in s_instance, and layout is restored from and saved to MainWindow2 around open
 * and close.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Topten.GuiKit;

public sealed class ProfilerHost : Dialog
{
    /// <summary>
    /// The open window. ShowWindow sets it, and CloseWindow and OnDidClose clear it so the next
    /// ShowWindow builds a fresh one.
    /// </summary>
    static ProfilerHost s_instance;

    private string _path;
    /// <summary>
    /// Current data source, null after the window closes. Replace it only through SetProfileData so
    /// subscriptions and disposal stay paired.
    /// </summary>
    private IEventSequence _provider;

    private ThumbnailTreeView _profilerPanel;

    FileInfoPanel _renderPanel;
    TimelineScroller _timeline;
    View _buttonBar;
    Button _pauseButton;
    /// <summary>
    /// Kept so ShowTopNodes can keep its check mark in step with the tree's flat mode.
    /// </summary>
    CheckBox _topNodesButton;
    /// <summary>
    /// Shows the selected interval's timestamp, or "0" when its Index2 is zero.
    /// </summary>
    TextView _intervalText;
    Button _moreButton;
    Menu _moreMenu;
    CommandDispatcher _commandDispatcher;

    public ProfilerHost()
    {
        // _path is still null here, so the first title reads "Profiler - Untitled".
        UpdateTitle();

        this.Resizeable = true;

        Content = new LinearLayout(Orientation.Vertical)
        {
            ThemeClass = "profiler.body",
            Width = AutoSize.FillParent,
            Height = AutoSize.FillParent,

            InitSubViews =
            [
                _buttonBar = new LinearLayout(Orientation.Horizontal)
                {
                    ThemeClass = "profiler.buttonbar",
                    Width = AutoSize.FillParent,
                    Height = 28,
                    Gravity = Gravity.Middle|Gravity.Left,

                    InitSubViews =
                    [
                        _pauseButton = new Button(string.Empty)
                        {
                            ThemeClass = "profiler.pause",
                            Width = 28,
                            Height = AutoSize.FillParent,
                            Click = TogglePaused,
                            TakesFocus = false,
                            TooltipInfo = new ValueTooltipInfo(Localizer.Localize("Pause", null), Localizer.Localize("Pause the sampling process", null))
                        },

                        new SeparatorView(),

                        new Button(string.Empty)
                        {
                            ThemeClass = "profiler.firstinterval",
                            Width = 28,
                            Height = AutoSize.FillParent,
                            Click = OnPreviousIntervalClick,
                            TakesFocus = false,
                            TooltipInfo = new ValueTooltipInfo(Localizer.Localize("Previous Interval", null), Localizer.Localize("Display the previous 1024 sample intervals", null))
                        },

                        new Button(string.Empty)
                        {
                            ThemeClass = "profiler.lastinterval",
                            Width = 28,
                            Height = AutoSize.FillParent,
                            Click = OnNextIntervalClick,
                            TakesFocus = false,
                            TooltipInfo = new ValueTooltipInfo(Localizer.Localize("Latest Interval", null), Localizer.Localize("Display the latest 1024 sample intervals", null))
                        },

                        new SeparatorView(),

                        _topNodesButton = new CheckBox(Localizer.Localize("Top Nodes Only", null))
                        {
                            Click = () => ShowTopNodes(!_profilerPanel.IsFlat()),
                            TakesFocus = false,
                            MarginLeft = 5,
                            TooltipInfo = new ValueTooltipInfo(Localizer.Localize("Top Nodes Only", null), Localizer.Localize("Display only the top node of profiler entries", null))
                        },

                        _intervalText = new TextView()
                        {
                            ThemeClass = "profiler.intervaltext",
                            Width = AutoSize.FillParent,
                            Gravity = Gravity.Middle|Gravity.Right,
                        },

                        _moreButton = new Button(string.Empty)
                        {
                            ThemeClass = "profiler.more",
                            Width = 28,
                            Height = AutoSize.FillParent,
                            TakesFocus=false,
                            TrackPopup = OnMore,
                        },
                    ],
                },
                new Splitter(Orientation.Horizontal)
                {
                    CanHideResizableView = false,
                    InitSubViews =
                    [
                        _renderPanel = new FileInfoPanel()
                        {
                            Width = 230,
                            MinWidth = 230,
                        },

                        _profilerPanel = new ThumbnailTreeView(),
                    ],
                },
                _timeline = new TimelineScroller(),
            ],
        };

        // Items carry command names rather than handlers; they are resolved through the dispatcher
        // returned by GetCommandTarget.
        _moreMenu = new Menu()
        {
            InitItems = [
                new MenuItem(Localizer.Localize("_Open", null), "profilerWindow.open"),
                new MenuSeparator(),
                new MenuItem(Localizer.Localize("_Live Profiler", null), "profilerWindow.paused"),
                new MenuItem(Localizer.Localize("_Untitled", null), "profilerWindow.untitled"),
                new MenuSeparator(),
                new MenuItem(Localizer.Localize("Show _Top Nodes Only", null), "profilerWindow.topNodes"),
                new MenuSeparator(),
                new MenuItem(Localizer.Localize("_Next Interval", null), "profilerWindow.nextInterval"),
                new MenuItem(Localizer.Localize("_Previous Interval", null), "profilerWindow.previousInterval"),
                new MenuSeparator(),
                new MenuItem(Localizer.Localize("Save _Snapshot", null), "profilerWindow.save"),
                ],
        };

        // Built over this dialog so the [Command] and [CommandState] methods below can be found.
        _commandDispatcher = new CommandDispatcher(this);

        // Always handle command keys here
        ShortcutKeys =
        [
            new ShortcutKey("CmdOrCtrl+S", "profilerWindow.save"),
            new ShortcutKey("CmdOrCtrl+Right", "profilerWindow.nextInterval"),
            new ShortcutKey("CmdOrCtrl+Left", "profilerWindow.previousInterval"),
            new ShortcutKey("CmdOrCtrl+L", "profilerWindow.paused"),
            new ShortcutKey("CmdOrCtrl+U", "profilerWindow.untitled"),
            new ShortcutKey("CmdOrCtrl+O", "profilerWindow.open"),
            new ShortcutKey("CmdOrCtrl+T", "profilerWindow.topNodes"),
        ];
        // Applies the shortcut list to _moreMenu, so it must come after both the menu and
        // ShortcutKeys are assigned.
        ShortcutKeys.UpdateMenu(_moreMenu, false);

        // The panel above the tree's column headers is detached, leaving the side panel and
        // timeline beside the tree.
        _profilerPanel.GetSpacer().RemoveFromSuperview();

        // Starts on live sampling. It has to run after the layout is built because SetProfileData
        // calls into _timeline, _profilerPanel and _renderPanel.
        SetProfileData(new SnapshotCollection(AppHost.GetInstance().GetProfiler()));

        MinimumSize = new Size(800, 460);
    }

    /// <summary>
    /// Brings an already open window forward instead of opening a second one; otherwise creates it
    /// owned by the main window.
    /// </summary>
    public static void ShowWindow()
    {
        if (s_instance != null)
        {
            s_instance.Activate();
            return;
        }
        s_instance = new ProfilerHost();
        s_instance.Owner = MainWindow2.Instance;
        s_instance.Open();
    }

    /// <summary>
    /// Does nothing when no window is open.
    /// </summary>
    public static void CloseWindow()
    {
        if (s_instance == null)
            return;
        s_instance.Close();
        s_instance = null;
    }

    void UpdateTitle()
    {
        // For example, a _path of "/data/run1.pr4" gives "run1", so the title becomes "Profiler -
        // run1".
        string shortPath = _path == null ? "Untitled" : System.IO.Path.GetFileNameWithoutExtension(_path);
        this.Title = Localizer.Localize("Profiler", null) + " - " + shortPath;
    }

    public IEventSequence GetProfileData()
    {
        return _provider;
    }

    /// <summary>
    /// Accepts null, which clears all three views and leaves nothing subscribed. The previous
    /// provider is disposed, so callers must not keep using it afterwards.
    /// </summary>
    public void SetProfileData(IEventSequence provider)
    {
        // Release existing
        if (_provider!=null)
        {
            var snapshots = _provider as SnapshotCollection;
            if (snapshots != null)
            {
                snapshots.OnStopped(UpdateProfilerState);
            }
            _provider.Unsubscribe(OnProfileUpdated);
            _provider.Dispose();
        }

        // Wire up
        _provider = provider;
        _timeline.SetSource(provider);
        _profilerPanel.SetTotals(provider);
        _renderPanel.SetSession(provider);
        if (_provider != null)
        {
            var snapshots = _provider as SnapshotCollection;
            if (snapshots != null)
            {
                snapshots.OnStarted(UpdateProfilerState);
            }
            _provider.Subscribe(OnProfileUpdated);
            // If the provider already holds items, the last one is shown now rather than waiting
            // for the next update. An empty provider leaves the views as SetTotals and SetSession
            // left them.
            if (_provider.GetItems().Count > 0)
            {
                OnProfileUpdated(_provider.GetItems()[_provider.GetItems().Count - 1]);
            }
            // Syncs the pause button with the new provider, for example checked for a loaded file.
            UpdateProfilerState();
        }
    }

    /// <summary>
    /// Moves relative to the interval the tree currently shows, found by looking up its ledger in
    /// the item list. Out-of-range moves are dropped. With 5 items and index 4 shown, delta +1
    /// gives 5, which is at least count, so nothing changes.
    /// </summary>
    void ShowAnotherInterval(int delta)
    {
        if (_provider == null)
            return;
        int count = _provider.GetItems().Count;
        int current = EnumerableExtensions2.IndexOfElement(_provider.GetItems(), _profilerPanel.GetLedger());
        current += delta;
        if (current < 0 || current >= count)
            return;
        // Scrolls the timeline to the new selection and passes holdSampling as true.
        ShowInterval(current, true, true);
    }

    /// <summary>
    /// Non-live providers always show the pause button checked. A live collection shows it checked
    /// only while started. The button bar's error state mirrors that checked state.
    /// </summary>
    void UpdateProfilerState()
    {
        var snapshots = _provider as SnapshotCollection;
        if (snapshots != null)
        {
            _pauseButton.StateChecked = snapshots.IsStarted();
        }
        else
        {
            _pauseButton.StateChecked = true;
        }

        _buttonBar.StateError = _pauseButton.StateChecked;
    }

    void UpdateIntervalText(ItemTree profile)
    {
        // Index2 of zero shows the literal "0" instead of a timestamp.
        if (profile.Index2 == 0)
        {
            _intervalText.Text = Localizer.Localize("0", null);
            return;
        }
        _intervalText.Text = profile.Timestamp.ToString();
    }

    /// <summary>
    /// Does no bounds check, so index must be valid for the current item list. ShowAnotherInterval
    /// range-checks first, and OnProfileUpdated passes Count-1. GetProfileData must also be
    /// non-null here.
    /// </summary>
    public void ShowInterval(int index, bool scrollToSelected, bool holdSampling)
    {
        var pi = GetProfileData().GetItems()[index];
        _profilerPanel.SetLedger(pi);
        _renderPanel.SetFile(pi);
        _timeline.SetSelectedIndex(index);
        UpdateIntervalText(pi);

        if (scrollToSelected)
        {
            _timeline.EnsureSelectedVisible();
        }

        // With holdSampling set and a live collection, this calls Start on it. File-backed
        // providers are unaffected.
        if (holdSampling)
        {
            var snapshots = _provider as SnapshotCollection;
            if (snapshots != null)
            {
                snapshots.Start();
            }
        }
    }

    /// <summary>
    /// Selects by object instead of index: the timeline index comes from looking the profile up in
    /// the item list. It neither scrolls nor touches sampling.
    /// </summary>
    public void ShowInterval(ItemTree profile)
    {
        _profilerPanel.SetLedger(profile);
        _renderPanel.SetFile(profile);
        _timeline.SetSelectedIndex(EnumerableExtensions2.IndexOfElement(GetProfileData().GetItems(), profile));
        UpdateIntervalText(profile);
    }

    /// <summary>
    /// Ignores its argument and always jumps to the last item, without scrolling the timeline.
    /// </summary>
    void OnProfileUpdated(ItemTree profile)
    {
        ShowInterval(GetProfileData().GetItems().Count-1, false, false);
    }

    void OnMore()
    {
        _moreButton.TrackPopupMenu(_moreMenu, Gravity.Bottom|Gravity.Left, PointerKind.Mouse);
    }

    /// <summary>
    /// Layout is applied before base.OnWillOpen so the window opens already at its saved placement,
    /// column widths, side-panel width and top-nodes mode.
    /// </summary>
    protected override void OnWillOpen()
    {
        // Restore layout
        Placement = MainWindow2.Instance.ProfilerWindowPlacement;
        _profilerPanel.GetColumnHeaders().ColumnWidthsByKey = MainWindow2.Instance.ProfilerWindowColumnLayout;
        _renderPanel.Width = MainWindow2.Instance.ProfilerSidePanelWidth;
        // Goes through ShowTopNodes so the checkbox matches the restored flat mode.
        ShowTopNodes(MainWindow2.Instance.ProfilerTopNodes);

        base.OnWillOpen();
    }

    protected override void OnDidOpen()
    {
        _profilerPanel.TakeFocus(false);
        base.OnDidOpen();
    }

    /// <summary>
    /// Layout is read while the views still exist. SetProfileData(null) then unsubscribes from and
    /// disposes the provider before the base close runs.
    /// </summary>
    protected override void OnWillClose()
    {
        // Save layout
        MainWindow2.Instance.ProfilerWindowPlacement = this.Placement;
        MainWindow2.Instance.ProfilerWindowColumnLayout = _profilerPanel.GetColumnHeaders().ColumnWidthsByKey;
        MainWindow2.Instance.ProfilerSidePanelWidth = _renderPanel.Width;
        MainWindow2.Instance.ProfilerTopNodes = _profilerPanel.IsFlat();

        SetProfileData(null);
        base.OnWillClose();
    }

    protected override void OnDidClose()
    {
        // Clears the static so a later ShowWindow creates a new window rather than activating a
        // closed one.
        s_instance = null;
        base.OnDidClose();
    }

    public override ICommandTarget GetCommandTarget()
    {
        return _commandDispatcher;
    }

    [Command("profilerWindow.untitled")]
    public void ResetProfile()
    {
        SetProfileData(new SnapshotCollection(AppHost.GetInstance().GetProfiler()));
        _path = null;
        UpdateTitle();
    }

    /// <summary>
    /// Calls base.OnClose directly, so it skips the Dispose call in this class's OnClose override.
    /// </summary>
    [Command("profilerWindow.close")]
    public void RequestClose()
    {
        base.OnClose();
    }

    /// <summary>
    /// Disposes the dialog once the base close has run.
    /// </summary>
    public override void OnClose()
    {
        base.OnClose();
        this.Dispose();
    }

    /// <summary>
    /// Writes the current provider to the chosen .pr4 file. _path and the title are left unchanged.
    /// A failure is reported in an error box and nothing else changes.
    /// </summary>
    [Command("profilerWindow.save")]
    public void SaveProfile()
    {
        FileDialog dlg = new FileDialog();

        List<string> filters = new List<string>();
        filters.Add(Localizer.Localize("Profile Snapshots (*.pr4)", null));
        filters.Add("*.pr4");

        dlg.LoadFileTypes = filters.ToArray();

        // Cancelling the prompt returns without writing.
        if (!DialogHelpers.PromptForFileWithOption(dlg))
            return;

        try
        {
            BunFileWriter.SaveToFile(_provider, dlg.FileName);
        }
        catch (Exception x)
        {
            MessageBox.Error(string.Format(Localizer.Localize("Failed to save profile to '{0}'", null), dlg.FileName), x);
        }
    }

    /// <summary>
    /// Replaces the provider with a PackageReader over the chosen file. _path and the title change
    /// only if SetProfileData returns without throwing. If the reader's constructor throws, the old
    /// provider stays in place.
    /// </summary>
    [Command("profilerWindow.open")]
    public void OpenProfile()
    {
        FileDialog dlg = new FileDialog();

        List<string> filters = new List<string>();
        filters.Add(Localizer.Localize("Profile Snapshots (*.pr4)", null));
        filters.Add("*.pr4");

        dlg.LoadFileTypes = filters.ToArray();

        if (!DialogHelpers.PromptForFile(dlg))
            return;

        try
        {
            SetProfileData(new PackageReader(dlg.FileName));
            _path = dlg.FileName;
            UpdateTitle();
        }
        catch (Exception x)
        {
            MessageBox.Error(string.Format(Localizer.Localize("Failed to open profile '{0}'", null), dlg.FileName), x);
        }
    }

    /// <summary>
    /// With a loaded file (any non-live provider), this switches back to a fresh live collection
    /// and clears the path. Otherwise it starts or stops the live collection.
    /// </summary>
    [Command("profilerWindow.paused")]
    public void TogglePaused()
    {
        // Paused toggle
        var snapshots = _provider as SnapshotCollection;
        if (snapshots == null)
        {
            ResetProfile();
            return;
        }

        if (snapshots.IsStarted())
            snapshots.Stop();
        else
            snapshots.Start();
    }

    /// <summary>
    /// Reports Checked for non-live providers and for a running collection, and Enabled when the
    /// collection is stopped, matching UpdateProfilerState's button logic.
    /// </summary>
    [CommandState("profilerWindow.paused")]
    public CommandState GetPausedState()
    {
        var snapshots = _provider as SnapshotCollection;
        if (snapshots == null)
            return CommandState.Checked;
        if (!snapshots.IsStarted())
            return CommandState.Enabled;
        return CommandState.Checked;
    }

    [Command("profilerWindow.nextInterval")]
    public void NextInterval()
    {
        ShowAnotherInterval(1);
    }

    [Command("profilerWindow.previousInterval")]
    public void PreviousInterval()
    {
        ShowAnotherInterval(-1);
    }

    /// <summary>
    /// Sets the tree's flat mode and the checkbox together. Every path that changes top-nodes mode
    /// goes through here.
    /// </summary>
    void ShowTopNodes(bool bOnly)
    {
        _profilerPanel.SetFlat(bOnly);
        _topNodesButton.Checked = bOnly;
    }

    [Command("profilerWindow.topNodes")]
    public void ToggleTopNodes()
    {
        ShowTopNodes(!_profilerPanel.IsFlat());
    }

    /// <summary>
    /// Reports Checked while the tree is flat, Enabled otherwise.
    /// </summary>
    [CommandState("profilerWindow.topNodes")]
    public CommandState GetTopNodesState()
    {
        if (!_profilerPanel.IsFlat())
            return CommandState.Enabled;
        return CommandState.Checked;
    }

    /// <summary>
    /// Toolbar buttons share ShowAnotherInterval with the keyboard and menu commands, so all of
    /// them apply the same range check.
    /// </summary>
    void OnPreviousIntervalClick()
    {
        ShowAnotherInterval(-1);
    }

    void OnNextIntervalClick()
    {
        ShowAnotherInterval(1);
    }
}
