/*
 * Holds two types. MediaFileDropHandler accepts a dragged file list for a media player when at
 * least one file is a known media type, then appends the files to the player. MainWindowViewState
 * is a JSON-serialised snapshot of the main window's layout: panel visibility, sizes, active tabs,
 * controller bar layout name, set list grid settings and pointer lock. Its constructor seeds one
 * of two default sets, chosen by live mode. CaptureState copies the current values from a
 * MainWindow, and RestoreState writes them back. Each property maps to a fixed JSON key, and a
 * deprecated key is still accepted on load.
 */
using System.Linq;
using Topten.GuiKit;
using Topten.GuiKit.DataTransfer;
using Topten.JsonKit;

namespace Cantabile
{
    /// <summary>
    /// Does nothing useful until MediaPlayer is assigned; with it null, drags are refused and drops
    /// return false.
    /// </summary>
    public class MediaFileDropHandler : IDropHandler
    {
        public MediaFileDropHandler()
        {
        }

        public Racks.MediaPlayer MediaPlayer { get; set; }

        /// <summary>
        /// Offers Copy only when a player is set, the bundle carries a file list, and at least one
        /// file maps to a type other than None. A list of five files with one recognised media file
        /// is still accepted.
        /// </summary>
        public DragAction OnDragEnter(IDragOperation op)
        {
            if (MediaPlayer!=null )
            {
                if (op.DataBundle.QueryFormat(DataFormats.FileList))
                {
                    if (op.DataBundle.GetData<FileList>(DataFormats.FileList).Any(x => Racks.MediaPlayer.DetermineMediaFileType(x) != Racks.MediaFileType.None))
                    {
                        return DragAction.Copy;
                    }
                }
            }

            return DragAction.None;
        }

        /// <summary>
        /// Returns Copy with no checks; the content test happens only in OnDragEnter.
        /// </summary>
        public DragAction OnDragOver(IDragOperation op)
        {
            return DragAction.Copy;
        }

        /// <summary>
        /// Passes the player, its existing Files and the dropped list to CreateFiles, then adds
        /// whatever comes back. True means the drop was taken, false only when no player is set.
        /// </summary>
        public bool OnDrop(IDragOperation op)
        {
            if (MediaPlayer==null)
            {
                return false;
            }

            var files = op.DataBundle.GetData<FileList>(DataFormats.FileList);
            var media_files = Racks.MediaPlayer.CreateFiles(MediaPlayer, MediaPlayer.Files, files);
            MediaPlayer.AddFiles(media_files);
            return true;
        }

        public void OnDragLeave()
        {
        }
    }

    public class MainWindowViewState
    {
        /// <summary>
        /// The two branches differ only in a few values. Live mode opens on song tab 0 and the
        /// Monitor side tab, shows the ticker bar and controller bar, hides the state behaviour
        /// panel and hides hidden show notes. Otherwise it opens on song tab 1 and the SetList tab,
        /// with those choices reversed. SongStatesPanelSize and SongStatesPanelVisible are set only
        /// in the live branch, so the other branch leaves them at 0 and false. SetListGridPinned
        /// and PointerLock start false in both.
        /// </summary>
        public MainWindowViewState(bool liveMode)
        {
            if (liveMode)
            {
                WindowPlacement = null;
                MenuBarVisible = true;
                TabBarVisible = true;
                SidePanelVisible = true;
                SidePanelSize = 220;
                RacksPanelActiveTab = 0;
                SongPanelActiveTab = 0;
                RacksPanelSize = 150;
                RacksPanelZoomed = false;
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
                // The default layout name passes through Translation.T, so the stored string
                // follows the language active when the state is created.
                ControllerBarLayout = Translation.T("Default");

                TickerBarSongStates = true;

                SetListGridVisible = false;
                // Both modes share the grid's default layout settings object.
                SetListGridLayoutSettings = SetListGrid.GridLayoutSettings.Defaults;
            }
            else
            {
                WindowPlacement = null;
                MenuBarVisible = true;
                TabBarVisible = true;
                SidePanelVisible = true;
                SidePanelSize = 220;
                SongPanelActiveTab = 1;
                RacksPanelActiveTab = 0;
                RacksPanelSize = 150;
                RacksPanelZoomed = false;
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
                ControllerBarLayout = Translation.T("Default");

                TickerBarSongStates = true;

                SetListGridVisible = false;
                SetListGridLayoutSettings = SetListGrid.GridLayoutSettings.Defaults;
            }
        }

        /// <summary>
        /// Most values are read from MainWindow properties, but the controller bar layout name and
        /// the grid's pinned flag and layout settings come from the ControllerBar and SetListGrid
        /// objects it exposes.
        /// </summary>
        public void CaptureState(MainWindow w)
        {
            WindowPlacement = w.WindowPlacement;
            MenuBarVisible = w.MenuBarVisible;
            TabBarVisible = w.TabBarVisible;

            SidePanelVisible = w.SidePanelVisible;
            SidePanelSize = w.SidePanelSize;
            SongPanelActiveTab = w.SongPanelActiveTab;
            RacksPanelActiveTab = w.RacksPanelActiveTab;
            RacksPanelZoomed = w.RacksPanelZoomed;
            RacksPanelSize = w.RacksPanelSize;

            SidePanelActiveTab = w.SidePanelActiveTab;
            StateBehaviorPanelSize = w.StateBehaviorPanelSize;
            StateBehaviorPanelVisible = w.StateBehaviorPanelVisible;

            SongStatesPanelSize = w.SongStatesPanelSize;
            SongStatesPanelVisible = w.SongStatesPanelVisible;

            KeyboardVisible = w.KeyboardVisible;
            KeyboardNormalSize = w.KeyboardNormalSize;
            KeyboardCompactSize = w.KeyboardCompactSize;
            KeyboardCompactMode = w.KeyboardCompactMode;

            TimelineVisible = w.TimelineVisible;
            TimelineSize = w.TimelineSize;
            ToolbarVisible = w.ToolbarVisible;
            TickerBarVisible = w.TickerBarVisible;
            MetronomeVisible = w.MetronomeVisible;

            ShowHiddenShowNotes = w.ShowHiddenShowNotes;

            ControllerBarVisible = w.ControllerBarVisible;
            ControllerBarSize = w.ControllerBarSize;
            ControllerBarLayout = w.ControllerBar.LayoutName;

            TickerBarSongStates = w.TickerBarSongStates;

            SetListGridVisible = w.SetListGridVisible;
            SetListGridPinned = w.SetListGrid.Pinned;
            SetListGridLayoutSettings = w.SetListGrid.LayoutSettings;

            PointerLock = w.PointerLock;
        }

        /// <summary>
        /// Writes every captured value back. SetListGridVisible goes through the window before the
        /// grid's Pinned and LayoutSettings are set on the grid itself.
        /// </summary>
        public void RestoreState(MainWindow w)
        {
            w.WindowPlacement = WindowPlacement;
            w.MenuBarVisible = MenuBarVisible;
            w.TabBarVisible = TabBarVisible;
            w.SidePanelVisible = SidePanelVisible;
            w.SidePanelSize = SidePanelSize;
            w.SongPanelActiveTab = SongPanelActiveTab;
            w.RacksPanelActiveTab = RacksPanelActiveTab;
            w.RacksPanelZoomed = RacksPanelZoomed;
            w.RacksPanelSize = RacksPanelSize;
            w.SidePanelActiveTab = SidePanelActiveTab;
            w.SidePanelSize = SidePanelSize;
            w.StateBehaviorPanelSize = StateBehaviorPanelSize;
            w.StateBehaviorPanelVisible = StateBehaviorPanelVisible;
            w.SongStatesPanelSize = SongStatesPanelSize;
            w.SongStatesPanelVisible = SongStatesPanelVisible;
            w.KeyboardVisible = KeyboardVisible;
            w.KeyboardNormalSize = KeyboardNormalSize;
            w.KeyboardCompactSize = KeyboardCompactSize;
            w.KeyboardCompactMode = KeyboardCompactMode;
            w.TimelineVisible = TimelineVisible;
            w.TimelineSize = TimelineSize;
            w.ToolbarVisible = ToolbarVisible;
            w.TickerBarVisible = TickerBarVisible;
            w.TickerBarSongStates = TickerBarSongStates;

            w.MetronomeVisible = MetronomeVisible;
            w.ShowHiddenShowNotes = ShowHiddenShowNotes;

            w.ControllerBarVisible = ControllerBarVisible;
            w.ControllerBarSize = ControllerBarSize;
            w.ControllerBar.LayoutName = ControllerBarLayout;

            w.SetListGridVisible = SetListGridVisible;
            w.SetListGrid.Pinned = SetListGridPinned;
            w.SetListGrid.LayoutSettings = SetListGridLayoutSettings;

            w.PointerLock = PointerLock;
        }
        /// <summary>
        /// Each Json attribute fixes the key used in saved data; changing a key string would stop
        /// earlier saved values from loading into that property.
        /// </summary>
        [Json("placement")]
        public string WindowPlacement { get; set; }

        [Json("menuBarVisible")]
        public bool MenuBarVisible { get; set; }

        [Json("tabBarVisible")]
        public bool TabBarVisible { get; set; }

        [Json("sidePanelVisible")]
        public bool SidePanelVisible { get; set; }

        [Json("sidePanelSize")]
        public double SidePanelSize { get; set; }

        /// <summary>
        /// Setter only, with no getter: an old "rackPanelActiveTab" value still loads and lands in
        /// SongPanelActiveTab, but nothing is written under that key.
        /// </summary>
        [Json("rackPanelActiveTab", Deprecated = true)]
        int _rackPanelActiveTab
        {
            set { SongPanelActiveTab = value; }
        }

        [Json("songPanelActiveTab")]
        public int SongPanelActiveTab { get; set; }

        [Json("racksPanelActiveTab")]
        public int RacksPanelActiveTab { get; set; }

        [Json("racksPanelSize")]
        public double RacksPanelSize { get; set; }

        [Json("racksPanelZoomed")]
        public bool RacksPanelZoomed { get; set; }

        [Json("sidePanelActiveTab")]
        public SidePanelTab SidePanelActiveTab { get; set; }

        [Json("stateBehaviorPanelSize")]
        public double StateBehaviorPanelSize { get; set; }

        [Json("stateBehaviorPanelVisible")]
        public bool StateBehaviorPanelVisible { get; set; }

        [Json("songStatesPanelSize")]
        public double SongStatesPanelSize { get; set; }

        [Json("songStatesPanelVisible")]
        public bool SongStatesPanelVisible { get; set; }

        [Json("keyboardVisible")]
        public bool KeyboardVisible { get; set; }

        /// <summary>
        /// The key stays "keyboardSize" while the property is KeyboardNormalSize; the key, not the
        /// property name, must match saved data.
        /// </summary>
        [Json("keyboardSize")]
        public double KeyboardNormalSize { get; set; }

        [Json("keyboardCompactSize")]
        public double KeyboardCompactSize { get; set; }

        [Json("keyboardCompactMode")]
        public bool KeyboardCompactMode { get; set; }

        [Json("timelineVisible")]
        public bool TimelineVisible { get; set; }

        [Json("timelineSize")]
        public double TimelineSize { get; set; }

        [Json("toolbarVisible")]
        public bool ToolbarVisible { get; set; }

        /// <summary>
        /// Stored separately from TickerBarVisible; both modes default it to true.
        /// </summary>
        [Json("tickerBarSongStates")]
        public bool TickerBarSongStates { get; set; }

        [Json("controllerBarVisible")]
        public bool ControllerBarVisible { get; set; }
        [Json("controllerBarSize")]
        public double ControllerBarSize { get; set; }
        /// <summary>
        /// Holds a layout name, read from and written to ControllerBar.LayoutName rather than a
        /// MainWindow property.
        /// </summary>
        [Json("controllerBarLayout")]
        public string   ControllerBarLayout { get; set; }

        [Json("tickerBarVisible")]
        public bool TickerBarVisible { get; set; }

        [Json("metronomeVisible")]
        public bool MetronomeVisible { get; set; }

        [Json("showHiddenShowNotes")]
        public bool ShowHiddenShowNotes { get; set; }

        [Json("setListGridVisible")]
        public bool SetListGridVisible { get; set; }

        [Json("setListGridPinned")]
        public bool SetListGridPinned { get; set; }

        /// <summary>
        /// The whole layout settings object is serialised under this single key.
        /// </summary>
        [Json("setListGridLayoutSettings")]
        public SetListGrid.GridLayoutSettings SetListGridLayoutSettings { get; set; }

        /// <summary>
        /// Not set by the constructor, so it stays false until CaptureState copies the window's
        /// value.
        /// </summary>
        [Json("pointerLock")]
        public bool PointerLock { get; set; }

    }
}
