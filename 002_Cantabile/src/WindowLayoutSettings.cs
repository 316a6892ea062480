/*
 * Holds a snapshot of the main window's layout as JSON-mapped properties: panel visibility and
 * sizes, the active side tab, and the keyboard, timeline, ticker bar and controller bar options. A
 * constructor fills one of two preset layouts. ReadSettings copies the live state out of a
 * MainWindow2, and WriteSettings pushes the stored values back into it, so a layout can be
 * captured, saved and restored later. Name, Index, IncludeWindowPlacement, TabBarVisible, the song
 * and racks tab indexes, ShowHiddenShowNotes and the set-list grid fields are touched by neither
 * copy method. They keep whatever the constructor or the JSON mapping gave them.
 */
using Cantabile;

public sealed class WindowLayoutSettings
{
    // Current name - null if none
    [Topten.JsonKit.JsonAttribute("name", ExcludeIfNull = true)]
    public string Name { get; set; } = null;

    /// <summary>
    /// Omitted from the JSON when it holds -1, the unset value it starts with.
    /// </summary>
    [Topten.JsonKit.JsonAttribute("index", ExcludeIfEquals = -1)]
    public int Index { get; set; } = -1;

    /// <summary>
    /// Written only when false; a missing key leaves the initial true in place.
    /// </summary>
    [Topten.JsonKit.JsonAttribute("includeWindowPlacement", ExcludeIfEquals = true)]
    public bool IncludeWindowPlacement { get; set; } = true;

    /// <summary>
    /// Leaves every layout field at its type default (false, 0 or null), except Index at -1 and
    /// IncludeWindowPlacement and KeyboardShowRangeTitles at true.
    /// </summary>
    public WindowLayoutSettings()
    {
    }

    /// <summary>
    /// Fills one of two preset layouts; neither branch sets KeyboardShowRangeTitles or PointerLock,
    /// so they stay true and false.
    /// </summary>
    public WindowLayoutSettings(bool deviceBoard)
    {
        // Device-board preset: Monitor tab and ticker and controller bars shown, state-behavior
        // panel hidden, song states panel sized but hidden; TickerBarSongs is not set and stays
        // false.
        if (deviceBoard)
        {
            WindowPlacement = null;
            MenuBarVisible = true;
            TabBarVisible = true;
            SidePanelVisible = true;
            SidePanelSize = 220;
            SidePanelActiveTab = SidePanelTab.Monitor;
            StateBehaviorPanelSize = 220;
            StateBehaviorPanelVisible = false;
            SongStatesPanelSize = 220;
            SongStatesPanelVisible = false;
            KeyboardVisible = false;
            KeyboardNormalSize = 70;
            KeyboardCompactSize = 30;
            KeyboardCompactMode = false;
            TimelineVisible = false;
            TimelineSize = 100;
            ToolbarVisible = true;
            TickerBarVisible = true;
            MetronomeVisible = false;
            ShowHiddenShowNotes = false;
            ControllerBarVisible = true;
            ControllerBarSize = 72;
            // Both presets use the same value; WriteSettings later passes it to SwitchLayout by
            // name.
            ControllerBarLayout = Localizer.Translate(StringDecoder.GetString(1410057082), null);
            TickerBarSongStates = true;
            SetListGridLayoutSettings = SongListPanel.ListLayoutSettings.DefaultLayout;
            RequireLongPressToPowerOff = false;
            HiddenMainToolbarControls = string.Empty;
        }
        else
        {
            // Standard preset: SetList tab and state-behavior panel shown, ticker and controller
            // bars hidden, TickerBarSongs on; SongStatesPanelSize and SongStatesPanelVisible are
            // not set here, so they stay 0 and false.
            WindowPlacement = null;
            MenuBarVisible = true;
            TabBarVisible = true;
            SidePanelVisible = true;
            SidePanelSize = 220;
            SidePanelActiveTab = SidePanelTab.SetList;
            StateBehaviorPanelSize = 220;
            StateBehaviorPanelVisible = true;
            KeyboardVisible = false;
            KeyboardNormalSize = 70;
            KeyboardCompactSize = 30;
            KeyboardCompactMode = false;
            TimelineVisible = false;
            TimelineSize = 100;
            ToolbarVisible = true;
            TickerBarVisible = false;
            MetronomeVisible = false;
            ShowHiddenShowNotes = true;
            ControllerBarVisible = false;
            ControllerBarSize = 72;
            ControllerBarLayout = Localizer.Translate(StringDecoder.GetString(1410057082), null);
            TickerBarSongs = true;
            TickerBarSongStates = true;
            SetListGridLayoutSettings = SongListPanel.ListLayoutSettings.DefaultLayout;
            RequireLongPressToPowerOff = false;
            HiddenMainToolbarControls = string.Empty;
        }
    }

    /// <summary>
    /// Captures the window's current layout into this object; the state-behavior panel is read as
    /// the window's bottom panel and the song states panel as its top panel.
    /// </summary>
    public void ReadSettings(MainWindow2 prefs)
    {
        WindowPlacement = prefs.GetPlacement();
        MenuBarVisible = prefs.IsMenuBarVisible();
        SidePanelVisible = prefs.IsSidePanelVisible();
        SidePanelSize = prefs.GetSidePanelWidth();
        SidePanelActiveTab = prefs.GetSidePanelTab();
        StateBehaviorPanelSize = prefs.GetBottomPanelHeight();
        StateBehaviorPanelVisible = prefs.IsBottomPanelVisible();
        SongStatesPanelSize = prefs.GetTopPanelHeight();
        SongStatesPanelVisible = prefs.IsTopPanelVisible();
        KeyboardVisible = prefs.IsKeyboardPanelVisible();
        // The normal keyboard size comes from the panel width and the compact size from its
        // height; option one holds compact mode and option two range titles.
        KeyboardNormalSize = prefs.GetKeyboardPanelWidth();
        KeyboardCompactSize = prefs.GetKeyboardPanelHeight();
        KeyboardCompactMode = prefs.IsKeyboardOptionOne();
        KeyboardShowRangeTitles = prefs.IsKeyboardOptionTwo();
        TimelineVisible = prefs.IsTimelineVisible();
        TimelineSize = prefs.GetTimelineHeight();
        ToolbarVisible = prefs.IsToolbarVisible();
        TickerBarVisible = prefs.IsTickerBarVisible();
        MetronomeVisible = prefs.IsMetronomeVisible();
        ControllerBarVisible = prefs.IsControllerBarVisible();
        ControllerBarSize = prefs.GetControllerBarHeight();
        // The controller bar layout is kept by name and switched to again
        // in WriteSettings.
        ControllerBarLayout = prefs.ControllerBar.GetCurrentLayoutName();
        // Option B feeds TickerBarSongs and option A TickerBarSongStates; WriteSettings uses the
        // same pairing.
        TickerBarSongs = prefs.IsTickerBarOptionB();
        TickerBarSongStates = prefs.IsTickerBarOptionA();
        PointerLock = prefs.IsPointerLockEnabled();
        // RequireLongPressToPowerOff and HiddenMainToolbarControls are taken from the
        // keep-session-alive flag and the status text, and WriteSettings writes them back through
        // the matching setters.
        RequireLongPressToPowerOff = prefs.GetKeepSessionAlive();
        HiddenMainToolbarControls = prefs.GetStatusText();
    }

    /// <summary>
    /// Applies the stored values to the window, the reverse of ReadSettings; on a freshly built
    /// preset, the fields no preset sets (PointerLock false, KeyboardShowRangeTitles true) are
    /// applied as well.
    /// </summary>
    public void WriteSettings(MainWindow2 prefs, bool restorePlacement)
    {
        // With restorePlacement false the window keeps its current placement and WindowPlacement
        // is ignored.
        if (restorePlacement)
        {
            prefs.SetPlacement(WindowPlacement);
        }
        prefs.SetMenuBarVisible(MenuBarVisible);
        prefs.SetSidePanelVisible(SidePanelVisible);
        prefs.SetSidePanelWidth(SidePanelSize);
        prefs.SetSidePanelTab(SidePanelActiveTab);
        prefs.SetSidePanelWidth(SidePanelSize);
        prefs.SetBottomPanelHeight(StateBehaviorPanelSize);
        prefs.SetBottomPanelVisible(StateBehaviorPanelVisible);
        prefs.SetTopPanelHeight(SongStatesPanelSize);
        prefs.SetTopPanelVisible(SongStatesPanelVisible);
        prefs.SetKeyboardPanelVisible(KeyboardVisible);
        prefs.SetKeyboardPanelWidth(KeyboardNormalSize);
        prefs.SetKeyboardPanelHeight(KeyboardCompactSize);
        prefs.SetKeyboardOptionTwo(KeyboardShowRangeTitles);
        prefs.SetKeyboardOptionOne(KeyboardCompactMode);
        prefs.SetTimelineVisible(TimelineVisible);
        prefs.SetTimelineHeight(TimelineSize);
        prefs.SetToolbarVisible(ToolbarVisible);
        prefs.SetTickerBarVisible(TickerBarVisible);
        prefs.SetTickerBarOptionB(TickerBarSongs);
        prefs.SetTickerBarOptionA(TickerBarSongStates);
        prefs.SetMetronomeVisible(MetronomeVisible);
        prefs.SetControllerBarVisible(ControllerBarVisible);
        prefs.SetControllerBarHeight(ControllerBarSize);
        // Switches by the name that ReadSettings captured or that a preset set.
        prefs.ControllerBar.SwitchLayout(ControllerBarLayout);
        prefs.SetPointerLockEnabled(PointerLock);
        prefs.SetKeepSessionAlive(RequireLongPressToPowerOff);
        (prefs.Content as SplitRackView).FocusActivePanel(false);
        prefs.SetStatusText(HiddenMainToolbarControls);
    }

    [Topten.JsonKit.Json("placement")]
    public string WindowPlacement { get; set; }

    [Topten.JsonKit.Json("menuBarVisible")]
    public bool MenuBarVisible { get; set; }

    /// <summary>
    /// Still mapped to JSON; the presets set it to true, but neither copy method reads or writes
    /// it.
    /// </summary>
    [Topten.JsonKit.Json("tabBarVisible", Deprecated = true)]
    public bool TabBarVisible { get; set; }

    [Topten.JsonKit.Json("sidePanelVisible")]
    public bool SidePanelVisible { get; set; }

    [Topten.JsonKit.Json("sidePanelSize")]
    public double SidePanelSize { get; set; }

    /// <summary>
    /// Setter-only alias: a value found under the old rackPanelActiveTab key is forwarded into
    /// SongPanelActiveTab.
    /// </summary>
    [Topten.JsonKit.Json("rackPanelActiveTab", Deprecated =true)]
    int _rackPanelActiveTab { set => SongPanelActiveTab = value; }

    /// <summary>
    /// Neither this nor RacksPanelActiveTab is read from or written to the window by this class.
    /// </summary>
    [Topten.JsonKit.Json("songPanelActiveTab")]
    public int SongPanelActiveTab { get; set; }

    [Topten.JsonKit.Json("racksPanelActiveTab")]
    public int RacksPanelActiveTab { get; set; }

    [Topten.JsonKit.Json("sidePanelActiveTab")]
    public SidePanelTab SidePanelActiveTab { get; set; }

    [Topten.JsonKit.Json("stateBehaviorPanelSize")]
    public double StateBehaviorPanelSize { get; set; }

    [Topten.JsonKit.Json("stateBehaviorPanelVisible")]
    public bool StateBehaviorPanelVisible { get; set; }

    [Topten.JsonKit.Json("songStatesPanelSize")]
    public double SongStatesPanelSize { get; set; }

    [Topten.JsonKit.Json("songStatesPanelVisible")]
    public bool SongStatesPanelVisible { get; set; }

    [Topten.JsonKit.Json("keyboardVisible")]
    public bool KeyboardVisible { get; set; }

    [Topten.JsonKit.Json("keyboardSize")]
    public double KeyboardNormalSize { get; set; }

    [Topten.JsonKit.Json("keyboardCompactSize")]
    public double KeyboardCompactSize { get; set; }

    [Topten.JsonKit.Json("keyboardCompactMode")]
    public bool KeyboardCompactMode { get; set; }

    /// <summary>
    /// Starts true, so JSON without this key keeps range titles on.
    /// </summary>
    [Topten.JsonKit.Json("keyboardShowRangeTitles")]
    public bool KeyboardShowRangeTitles { get; set; } = true;

    [Topten.JsonKit.Json("timelineVisible")]
    public bool TimelineVisible { get; set; }

    [Topten.JsonKit.Json("timelineSize")]
    public double TimelineSize { get; set; }

    [Topten.JsonKit.Json("toolbarVisible")]
    public bool ToolbarVisible { get; set; }

    [Topten.JsonKit.Json("tickerBarSongs")]
    public bool TickerBarSongs { get; set; }

    [Topten.JsonKit.Json("tickerBarSongStates")]
    public bool TickerBarSongStates { get; set; }

    [Topten.JsonKit.Json("controllerBarVisible")]
    public bool ControllerBarVisible { get; set; }

    [Topten.JsonKit.Json("controllerBarSize")]
    public double ControllerBarSize { get; set; }

    [Topten.JsonKit.Json("controllerBarLayout")]
    public string ControllerBarLayout { get; set; }

    [Topten.JsonKit.Json("tickerBarVisible")]
    public bool TickerBarVisible { get; set; }

    [Topten.JsonKit.Json("metronomeVisible")]
    public bool MetronomeVisible { get; set; }

    /// <summary>
    /// Set by the presets (true in the standard one, false on a device board) but never copied to
    /// or from the window.
    /// </summary>
    [Topten.JsonKit.Json("showHiddenShowNotes", Deprecated =true)]
    public bool ShowHiddenShowNotes { get; set; }

    [Topten.JsonKit.Json("setListGridPinned", Deprecated = true)]
    public bool SetListGridPinned { get; set; }

    /// <summary>
    /// Both presets start from SongListPanel.ListLayoutSettings.DefaultLayout; the copy methods
    /// leave it alone.
    /// </summary>
    [Topten.JsonKit.Json("setListGridLayoutSettings", Deprecated = true)]
    public SongListPanel.ListLayoutSettings SetListGridLayoutSettings { get; set; }

    /// <summary>
    /// Not set by either preset, so it starts false until ReadSettings captures the window's
    /// pointer lock.
    /// </summary>
    [Topten.JsonKit.Json("pointerLock")]
    public bool PointerLock {get;set;}

    [Topten.JsonKit.Json("requireLongPressToPowerOff")]
    public bool RequireLongPressToPowerOff { get; set; }

    [Topten.JsonKit.Json("hiddenMainToolbarControls")]
    public string HiddenMainToolbarControls { get; set; }
}
