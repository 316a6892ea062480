/*
 * Defines the string identifiers of application commands, grouped into static classes by area:
 * file, help, insert, state, tools and view. Each class also has a CommandMap dictionary from
 * identifier to display name, built by that class's static initializer through Translation.T, so
 * the names are fixed when the class is first touched. The string value is what callers match, not
 * the C# constant name, and the two often differ. Some constants have no CommandMap entry, so code
 * looking them up there must handle a missing key.
 */
using System;
using System.Collections.Generic;
using Topten.GuiKit;

namespace Cantabile
{
    /// <summary>
    /// Every identifier in this class starts with "file.". Song or rack, set list, recording set
    /// and application-wide file commands are kept as separate ids.
    /// </summary>
    public static class FileCommands
    {
        /// <summary>
        /// NewSong is stored as "file.newSong" but OpenSong as "file.open", so an id's text cannot
        /// be derived from its constant name.
        /// </summary>
        public const string NewSong = "file.newSong";
        public const string OpenSong = "file.open";
        public const string SaveSongOrRack = "file.saveSongOrRack";
        public const string SaveSongOrRackAs = "file.saveSongOrRackAs";
        public const string SaveSongOrRackCopyAs = "file.saveSongOrRackCopyAs";
        public const string RevertSongOrRack = "file.revertSongOrRack";
        public const string NewSetList = "file.newSetList";
        public const string OpenSetList = "file.openSetList";
        public const string SaveSetList = "file.saveSetList";
        public const string SaveSetListAs = "file.saveSetListAs";
        public const string SaveSetListCopyAs = "file.saveSetListCopyAs";
        /// <summary>
        /// SaveSetListAsTemplate and RevertSetList have no entry in CommandMap below, so a lookup
        /// of either there finds nothing.
        /// </summary>
        public const string SaveSetListAsTemplate = "file.saveSetListAsTemplate";
        public const string RevertSetList = "file.revertSetList";
        public const string Save = "file.save";
        public const string SaveAs = "file.saveAs";
        public const string SaveCopyAs = "file.saveCopyAs";
        public const string SaveAsTemplate = "file.saveAsTemplate";
        public const string Revert = "file.revert";
        /// <summary>
        /// None of the four recording-set ids, from NewRecordingSet through RecordingSetSettings,
        /// appear in CommandMap.
        /// </summary>
        public const string NewRecordingSet = "file.newRecordingSet";
        public const string OpenRecordingSet = "file.openRecordingSet";
        public const string SaveRecordingSetAs = "file.saveRecordingSetAs";
        public const string RecordingSetSettings = "file.recordingSetSettings";
        public const string SaveAll = "file.saveAll";
        public const string Options = "file.options";
        public const string SongOrRackOptions = "file.songOrRackOptions";
        public const string AddCurrentSongToSetList = "file.addCurrentSongToSetList";
        public const string AddSongsToSetList = "file.addSongsToSetList";
        public const string AddSongsToSetListBrowse = "file.addSongsToSetListBrowse";
        public const string ImportSongsFromSetList = "file.importSongsFromSetList";
        public const string AddBreakToSetList = "file.addBreakToSetList";
        public const string AddBreakToEndOfSetList = "file.addBreakToEndOfSetList";
        public const string Exit = "file.exit";

        /// <summary>
        /// The collection initializer calls Add for each pair. A repeated key would therefore throw
        /// while the static initializer runs, and the whole class would then fail on any access.
        /// Keys are compared with the default ordinal, case-sensitive string comparer. Entry order
        /// here differs from the constant order (ImportSongsFromSetList comes after the break
        /// entries), and Dictionary enumeration order is not specified, so callers should not rely
        /// on it.
        /// </summary>
        public static Dictionary<string, string> CommandMap = new Dictionary<string, string>()
        {
            { NewSong, Translation.T("New Song") },
            { OpenSong, Translation.T("Open Song") },
            { SaveSongOrRack, Translation.T("Save Song or Rack") },
            { SaveSongOrRackAs, Translation.T("Save Song or Rack As") },
            { SaveSongOrRackCopyAs, Translation.T("Save Song or Rack Copy") },
            { RevertSongOrRack, Translation.T("Revert Song or Rack") },
            { NewSetList, Translation.T("New Set List") },
            { OpenSetList, Translation.T("Open Set List") },
            { SaveSetList, Translation.T("Save Set List") },
            { SaveSetListAs, Translation.T("Save Set List As") },
            { SaveSetListCopyAs, Translation.T("Save Set List Copy As") },
            { Save, Translation.T("Save") },
            { SaveAs, Translation.T("Save As") },
            { SaveCopyAs, Translation.T("Save Copy") },
            { SaveAsTemplate, Translation.T("Save As Template") },
            { Revert, Translation.T("Revert") },
            { SaveAll, Translation.T("Save All") },
            { Options, Translation.T("File Options") },
            { SongOrRackOptions, Translation.T("Song or Rack Options") },
            { AddCurrentSongToSetList, Translation.T("Add Current Song to Set List") },
            { AddSongsToSetList, Translation.T("Add Songs to Set List") },
            { AddSongsToSetListBrowse, Translation.T("Add Songs to Set List (Browse)") },
            { AddBreakToSetList, Translation.T("Add Break to Set List") },
            { AddBreakToEndOfSetList, Translation.T("Add Break to End of Set List") },
            { ImportSongsFromSetList, Translation.T("Import Songs from Set List") },
            { Exit, Translation.T("Exit") },
        };
    }

    /// <summary>
    /// Every help identifier starts with "help.". ChangeLicense is declared but not added to
    /// CommandMap, so the map holds 11 of the 12 ids.
    /// </summary>
    public static class HelpCommands
    {
        public const string About = "help.about";
        /// <summary>
        /// UserGuides is stored as "help.guides", not "help.userGuides".
        /// </summary>
        public const string UserGuides = "help.guides";
        public const string ChangeLicense = "help.changeLicense";
        public const string UserPortal = "help.userPortal";
        public const string InAppTips = "help.inAppTips";
        public const string TooltipsFull = "help.tooltipsFull";
        public const string TooltipsValues = "help.tooltipsValues";
        public const string TooltipsNone = "help.tooltipsNone";
        public const string Community = "help.community";
        public const string Videos = "help.videos";
        public const string Support = "help.support";
        public const string Blog = "help.blog";

        /// <summary>
        /// The display names are translated once, when HelpCommands is first initialized. Later
        /// calls return those same stored strings.
        /// </summary>
        public static Dictionary<string, string> CommandMap = new Dictionary<string, string>()
        {
            { About, Translation.T("About") },
            { UserGuides, Translation.T("User UserGuides") },
            { InAppTips, Translation.T("Toggle Help Panels") },
            { TooltipsFull, Translation.T("Tooltips - Description and Value") },
            { TooltipsValues, Translation.T("Tooltips - Value Only") },
            { TooltipsNone, Translation.T("Tooltips - None") },
            { UserPortal, Translation.T("User Portal") },
            { Community, Translation.T("Cantabile Community") },
            { Videos, Translation.T("Videos") },
            { Support, Translation.T("Support") },
            { Blog, Translation.T("Blog") },
        };
    }

    /// <summary>
    /// Every insert identifier starts with "insert.". All 11 constants have a matching CommandMap
    /// entry.
    /// </summary>
    public static class InsertCommands
    {
        public const string Plugin = "insert.plugin";
        public const string MediaPlayer = "insert.mediaPlayer";
        public const string EmbeddedRack = "insert.embeddedRack";
        public const string EmbeddedRackFromFile = "insert.embeddedRackFromFile";
        /// <summary>
        /// NewRack and ExistingRack are shown to users as "New Linked Rack" and "Existing Linked
        /// Rack".
        /// </summary>
        public const string NewRack = "insert.newRack";
        public const string ExistingRack = "insert.existingRack";
        /// <summary>
        /// Binding and LearnBinding are stored with an uppercase letter after the dot, unlike
        /// "insert.createBinding". Because lookups are case-sensitive, callers must use exactly
        /// this casing.
        /// </summary>
        public const string Binding = "insert.Binding";
        public const string LearnBinding = "insert.LearnBinding";
        public const string CreateBinding = "insert.createBinding";
        public const string CreatePluginParameterBinding = "insert.createPluginParameterBinding";
        public const string ShowNote = "insert.showNote";

        /// <summary>
        /// Built when InsertCommands is first touched. A key added twice here would throw during
        /// that initialization.
        /// </summary>
        public static Dictionary<string, string> CommandMap = new Dictionary<string, string>()
        {
            { Plugin, Translation.T("Plugin") },
            { EmbeddedRack, Translation.T("Embedded Rack") },
            { EmbeddedRackFromFile, Translation.T("Embedded Rack (from file)") },
            { NewRack, Translation.T("New Linked Rack") },
            { ExistingRack, Translation.T("Existing Linked Rack") },
            { MediaPlayer, Translation.T("Media Player") },
            { Binding, Translation.T("Binding") },
            { LearnBinding, Translation.T("Learn Binding") },
            { CreateBinding, Translation.T("Create Binding") },
            { CreatePluginParameterBinding, Translation.T("Create Plugin Parameter Binding") },
            { ShowNote, Translation.T("Show Note") },
        };
    }


    /// <summary>
    /// Declares 20 state identifiers, but CommandMap covers only the first 11, from New through
    /// ToggleLockAll. UpdateAll and the eight ids after it have no display name there.
    /// </summary>
    public static class StateCommands
    {
        public const string New = "state.new";
        public const string NewLinkedClone = "state.newLinkedClone";
        /// <summary>
        /// UnlinkClone pairs with NewLinkedClone. Both are mapped, as "Unlink Clone" and "New
        /// Linked Clone".
        /// </summary>
        public const string UnlinkClone = "state.unlinkClone";
        public const string Edit = "state.edit";
        public const string Update = "state.update";
        public const string Delete = "state.delete";
        public const string Reset = "state.reset";
        /// <summary>
        /// Locked is shown as "Lock/Unlock Current State", while LockAll, UnlockAll and
        /// ToggleLockAll have their own ids for all states.
        /// </summary>
        public const string Locked = "state.locked";
        public const string LockAll = "state.lockAll";
        public const string UnlockAll = "state.unlockAll";
        public const string ToggleLockAll = "state.toggleLockAll";
        public const string UpdateAll = "state.updateAll";
        public const string ExcludeFromLinkedClones = "state.excludeFromLinkedClones";
        /// <summary>
        /// SetDefaultStateBehaviour is stored as "state.setDefaultBehaviour", dropping "State". The
        /// two Load ids below follow the same pattern.
        /// </summary>
        public const string SetDefaultStateBehaviour = "state.setDefaultBehaviour";
        public const string LoadDefaultStateBehaviour = "state.loadDefaultBehaviour";
        public const string LoadFactoryStateBehaviour = "state.loadFactoryBehaviour";
        /// <summary>
        /// CaptureDefaultValues is stored as "state.captureReset" and DiscardDefaultValues as
        /// "state.clearReset", so the ids use the word "reset" where the constant names say
        /// "default values".
        /// </summary>
        public const string CaptureDefaultValues = "state.captureReset";
        public const string DiscardDefaultValues = "state.clearReset";
        public const string AllRacksSetReset = "state.allRacksSetReset";
        public const string AllRacksClearReset = "state.allRacksClearReset";

        /// <summary>
        /// The map ends at ToggleLockAll. For example, looking up StateCommands.UpdateAll
        /// ("state.updateAll") with the indexer throws KeyNotFoundException, while TryGetValue
        /// returns false.
        /// </summary>
        public static Dictionary<string, string> CommandMap = new Dictionary<string, string>()
        {
            {  New, Translation.T("New State") },
            {  NewLinkedClone, Translation.T("New Linked Clone") },
            {  UnlinkClone, Translation.T("Unlink Clone") },
            {  Edit, Translation.T("Edit Current State") },
            {  Update, Translation.T("Update State") },
            {  Delete, Translation.T("Delete Current State") },
            {  Reset, Translation.T("Reset Current State") },
            {  Locked, Translation.T("Lock/Unlock Current State") },
            {  LockAll, Translation.T("Lock All States") },
            {  UnlockAll, Translation.T("Unlock All States") },
            {  ToggleLockAll, Translation.T("Lock/Unlock All States") },
        };
    }

    /// <summary>
    /// Declares 18 tools identifiers. CommandMap names 15 of them; AutoRenewSubscription,
    /// PromptPlatform and UpdateAvailable are left out.
    /// </summary>
    public static class ToolsCommands
    {
        /// <summary>
        /// The "tools." prefix keeps this id distinct from FileCommands.Options ("file.options"),
        /// so both can be keys in one dictionary even though their constant names match.
        /// </summary>
        public const string Options = "tools.options";
        public const string StartStopEngine = "tools.startStopEngine";
        public const string ScanPluginsQuick = "tools.scanPluginsQuick";
        public const string ScanPluginsFull = "tools.scanPluginsFull";
        public const string AllSoundsOff = "tools.allSoundsOff";
        public const string ResetAll = "tools.resetAll";
        public const string InvokeBinding = "tools.invokeBinding";
        /// <summary>
        /// ToggleKeyboardCapture is stored as "tools.keyboardCapture" and displayed as "Capture
        /// Keyboard".
        /// </summary>
        public const string ToggleKeyboardCapture = "tools.keyboardCapture";
        public const string PreloadSetList = "tools.preloadSetList";
        public const string OpenSettingsFolder = "tools.openSettingsFolder";
        public const string VerifySetList = "tools.verifySetList";
        public const string PrintableSetList = "tools.printableSetList";
        public const string PrintableStateList = "tools.printableStateList";
        public const string ShowHeldNotes = "tools.showHeldNotes";
        public const string ReloadTheme = "tools.reloadTheme";
        public const string AutoRenewSubscription = "tools.autoRenewSubscription";
        public const string PromptPlatform = "tools.promptPlatform";
        public const string UpdateAvailable = "tools.updateAvailable";

        /// <summary>
        /// Entries are not in declaration order; ResetAll appears near the end. Each value is
        /// translated once, when ToolsCommands is first initialized.
        /// </summary>
        public static Dictionary<string, string> CommandMap = new Dictionary<string, string>()
        {
            { Options, Translation.T("Options") },
            { StartStopEngine, Translation.T("Start-Stop Engine") },
            { ScanPluginsQuick, Translation.T("Scan Plugins (Quick)") },
            { ScanPluginsFull, Translation.T("Scan Plugins (Full)") },
            { AllSoundsOff, Translation.T("All Sounds Off") },
            { InvokeBinding, Translation.T("Invoke Binding") },
            { ToggleKeyboardCapture, Translation.T("Capture Keyboard") },
            { PreloadSetList, Translation.T("Preload Set List") },
            { OpenSettingsFolder, Translation.T("Open Settings Folder") },
            { VerifySetList, Translation.T("Verify Set List") },
            { PrintableSetList, Translation.T("Printable Set List") },
            { PrintableStateList, Translation.T("Printable State List") },
            { ResetAll, Translation.T("Reset All") },
            { ShowHeldNotes, Translation.T("Show Externally Held Notes") },
            { ReloadTheme, Translation.T("Reload Current Theme") },
        };
    }

    /// <summary>
    /// The view identifiers fall into show, hide and toggle sets for the same bars and panels, plus
    /// panel, timeline, routing and zoom commands. All but three have CommandMap entries.
    /// </summary>
    public static class ViewCommands
    {
        public const string ShowNotes = "view.showNotes";
        /// <summary>
        /// Main and Bindings are stored with an uppercase letter after "view.". Lookups compare
        /// case, so "view.main" would not match.
        /// </summary>
        public const string Main = "view.Main";
        public const string Bindings = "view.Bindings";
        public const string MidiMonitor = "view.midiMonitor";
        public const string Profiler = "view.profiler";

        public const string CompactOnscreenKeyboard = "view.compactOnscreenKeyboard";
        /// <summary>
        /// The stored id ends in "MidiNoteNumber", singular, though the constant name is plural.
        /// </summary>
        public const string OnscreenKeyboardShowMidiNoteNumbers = "view.onscreenKeyboardShowMidiNoteNumber";

        /// <summary>
        /// The show ids are stored without the word "show", for example ShowMenuBar =
        /// "view.menuBar". FullScreen sits in this group but is displayed as "Toggle Full Screen
        /// Mode".
        /// </summary>
        public const string FullScreen = "view.fullScreen";
        public const string ShowMenuBar = "view.menuBar";
        public const string ShowTabBar = "view.tabBar";
        public const string ShowToolBar = "view.toolBar";
        public const string ShowTickerBar = "view.tickerBar";
        public const string ShowMetronome = "view.metronome";
        public const string ShowTimeline = "view.timeline";
        public const string ShowOnscreenKeyboard = "view.onscreenKeyboard";
        public const string ShowControllerBar = "view.controllerBar";
        public const string ShowSidePanel = "view.sidePanel";
        public const string ShowLiveMode = "view.liveMode";
        /// <summary>
        /// Pointer lock commands are split across the three sets: PointerLockOn and
        /// PointerLockOffOnce here, PointerLockOff among the hide ids, and TogglePointerLock among
        /// the toggles.
        /// </summary>
        public const string PointerLockOn = "view.pointerLockOn";
        public const string PointerLockOffOnce = "view.pointerLockOffOnce";
        public const string ShowSetListGrid = "view.setListGrid";

        public const string HideMenuBar = "view.hideMenuBar";
        public const string HideTabBar = "view.hideTabBar";
        /// <summary>
        /// Casing differs between related ids: "view.toolBar" for show, but "view.hideToolbar" and
        /// "view.toggleToolbar" for hide and toggle. Callers must match each one exactly.
        /// </summary>
        public const string HideToolBar = "view.hideToolbar";
        public const string HideTickerBar = "view.hideTickerBar";
        public const string HideMetronome = "view.hideMetronome";
        public const string HideOnscreenKeyboard = "view.hideOnscreenKeyboard";
        public const string HideTimeline = "view.hideTimeline";
        public const string HideControllerBar = "view.hideControllerBar";
        public const string HideSidePanel = "view.hideSidePanel";
        /// <summary>
        /// HideLiveMode is displayed as "Leave Live Mode", matching ShowLiveMode's "Enter Live
        /// Mode".
        /// </summary>
        public const string HideLiveMode = "view.hideLiveMode";
        public const string PointerLockOff = "view.pointerLockOff";
        public const string HideSetListGrid = "view.hideSetListGrid";


        public const string ToggleMenuBar = "view.toggleMenuBar";
        public const string ToggleTabBar = "view.toggleTabBar";
        public const string ToggleToolBar = "view.toggleToolbar";
        public const string ToggleTickerBar = "view.toggleTickerBar";
        public const string ToggleMetronome = "view.toggleMetronome";
        public const string ToggleOnscreenKeyboard = "view.toggleOnscreenKeyboard";
        public const string ToggleTimeline = "view.toggleTimeline";
        public const string ToggleSidePanel = "view.toggleSidePanel";
        public const string ToggleControllerBar = "view.toggleControllerBar";
        public const string ToggleLiveMode = "view.toggleLiveMode";
        public const string TogglePointerLock = "view.togglePointerLock";
        public const string ToggleSetListGrid = "view.toggleSetListGrid";

        /// <summary>
        /// These panel ids all map to display names. OpenInShell is the only one whose name depends
        /// on the platform.
        /// </summary>
        public const string SetList = "view.setList";
        public const string SongParts = "view.songParts";
        public const string States = "view.states";
        public const string StateBehaviours = "view.stateBehaviours";
        public const string Recordings = "view.recordings";
        public const string RecorderPorts = "view.recorderPorts";
        public const string MonitorPanel = "view.monitorPanel";
        public const string QuickController = "view.quickController";
        public const string OpenInShell = "view.openInShell";
        public const string BackgroundRack = "view.backgroundRack";
        /// <summary>
        /// HideActivePanel is a single command not tied to any specific panel, unlike the per-bar
        /// hide ids above.
        /// </summary>
        public const string HideActivePanel = "view.hideActivePanel";

        public const string ShowHiddenItems = "view.showHiddenItems";

        public const string TogglePopups = "view.togglePopups";
        public const string ClosePopups = "view.closePopups";

        /// <summary>
        /// The timeline ids carry a "timeline|" prefix before "view.". For example, Timeline_ZoomIn
        /// ("timeline|view.zoomIn") and ZoomIn ("view.zoomIn") are different keys, so both can sit
        /// in CommandMap, and both display "Zoom In".
        /// </summary>
        public const string Timeline_ZoomAll = "timeline|view.zoomAll";
        public const string Timeline_ZoomFocus = "timeline|view.zoomFocus";
        public const string Timeline_ZoomIn = "timeline|view.zoomIn";
        public const string Timeline_ZoomOut = "timeline|view.zoomOut";
        public const string Timeline_ZoomPlayRange = "timeline|view.zoomPlayRange";
        public const string Timeline_ChoosePlayRange = "timeline|view.choosePlayRange";
        public const string Timeline_ChooseLoopMode = "timeline|view.chooseLoopMode";
        /// <summary>
        /// Timeline_MusicalTimeFormat and Timeline_RealtimeTimeFormat are not in CommandMap, unlike
        /// the other timeline ids.
        /// </summary>
        public const string Timeline_MusicalTimeFormat = "timeline|view.musicalTimeFormat";
        public const string Timeline_RealtimeTimeFormat = "timeline|view.realtimeTimeFormat";

        public const string ToggleActivePane = "view.toggleActivePane";
        public const string CollapseAll = "view.collapseAll";
        public const string ExpandAll = "view.expandAll";

        public const string ToggleZoomRack = "view.toggleZoomRack";

        /// <summary>
        /// TrackParameterChanges has no CommandMap entry.
        /// </summary>
        public const string TrackParameterChanges = "view.trackParameterChanges";

        public const string AdjustLayout = "view.adjustLayout";

        public const string MasterGainLevels = "view.masterGainLevels";

        public const string RoutingViewTable = "view.routingViewTable";
        /// <summary>
        /// RoutingViewDiagram is stored as "view.routingViewWiring", so the id text does not follow
        /// the constant name.
        /// </summary>
        public const string RoutingViewDiagram = "view.routingViewWiring";
        public const string ToggleRoutingView = "view.toggleRoutingView";
        /// <summary>
        /// ExpandObjectPorts uses a "diagram|" prefix, and the whole string, prefix included, is
        /// the dictionary key.
        /// </summary>
        public const string ExpandObjectPorts = "diagram|view.toggleExpandObjectPorts";

        /// <summary>
        /// These three zoom ids have no prefix, which keeps them distinct from the "timeline|" zoom
        /// ids above.
        /// </summary>
        public const string ZoomIn = "view.zoomIn";
        public const string ZoomOut = "view.zoomOut";
        public const string Zoom100Percent = "view.zoom100Percent";

        /// <summary>
        /// Information is displayed as "Show Plugin Information".
        /// </summary>
        public const string Information = "view.information";

        public const string PanelMenu = "view.panelMenu";

        /// <summary>
        /// The OpenInShell entry checks Platform.IsWindows once, during static initialization. On
        /// Windows it stores "Show in Explorer", otherwise "Reveal in Finder". The choice is not
        /// re-evaluated later. This map holds every view id except the three noted above.
        /// </summary>
        public static Dictionary<string, string> CommandMap = new Dictionary<string, string>()
        {
            { ShowNotes, Translation.T("Show Notes") },
            { Main, Translation.T("Main") },
            { Bindings, Translation.T("Bindings") },
            { MidiMonitor, Translation.T("MIDI Monitor") },
            { Profiler, Translation.T("Profiler") },

            { FullScreen, Translation.T("Toggle Full Screen Mode") },
            { ShowMenuBar, Translation.T("Menu Bar") },
            { ShowTabBar, Translation.T("Tab Bar") },
            { ShowToolBar, Translation.T("Toolbar") },
            { ShowTickerBar, Translation.T("Ticker Bar") },
            { ShowMetronome, Translation.T("Metronome") },
            { ShowTimeline, Translation.T("Timeline") },
            { ShowOnscreenKeyboard, Translation.T("Onscreen Keyboard") },
            { ShowControllerBar, Translation.T("Controller Bar") },
            { ShowSidePanel, Translation.T("Side Panel") },
            { ShowLiveMode, Translation.T("Enter Live Mode") },
            { PointerLockOn, Translation.T("Enable Pointer Lock") },
            { PointerLockOffOnce, Translation.T("Disable Pointer Lock Once") },
            { ShowSetListGrid, Translation.T("Show Set List Grid") },

            { HideMenuBar, Translation.T("Hide Menu Bar") },
            { HideTabBar, Translation.T("Hide Tab Bar") },
            { HideToolBar, Translation.T("Hide Toolbar") },
            { HideTickerBar, Translation.T("Hide Ticker Bar") },
            { HideMetronome, Translation.T("Hide Metronome") },
            { HideOnscreenKeyboard, Translation.T("Hide Onscreen Keyboard") },
            { HideTimeline, Translation.T("Hide Timeline") },
            { HideControllerBar, Translation.T("Hide Controller Bar") },
            { HideSidePanel, Translation.T("Hide Side Panel") },
            { HideLiveMode, Translation.T("Leave Live Mode") },
            { PointerLockOff, Translation.T("Disable Pointer Lock") },
            { HideSetListGrid, Translation.T("Hide Set List Grid") },

            { ToggleMenuBar, Translation.T("Toggle Menu Bar") },
            { ToggleTabBar, Translation.T("Toggle Tab Bar") },
            { ToggleToolBar, Translation.T("Toggle Toolbar") },
            { ToggleTickerBar, Translation.T("Toggle Ticker Bar") },
            { ToggleMetronome, Translation.T("Toggle Metronome") },
            { ToggleOnscreenKeyboard, Translation.T("Toggle Onscreen Keyboard") },
            { ToggleTimeline, Translation.T("Toggle Timeline") },
            { ToggleSidePanel, Translation.T("Toggle Side Panel") },
            { ToggleControllerBar, Translation.T("Toggle Controller Bar") },
            { ToggleLiveMode, Translation.T("Toggle Live Mode") },
            { TogglePointerLock, Translation.T("Toggle Pointer Lock") },
            { ToggleSetListGrid, Translation.T("Toggle Set List Grid") },

            { CompactOnscreenKeyboard, Translation.T("Compact On-screen Keyboard") },
            { OnscreenKeyboardShowMidiNoteNumbers, Translation.T("On-screen Keyboard Show MIDI Note Numbers") },

            { SetList, Translation.T("Set List") },
            { SongParts, Translation.T("Song Parts") },
            { States, Translation.T("States") },
            { StateBehaviours, Translation.T("State Behaviours") },
            { Recordings, Translation.T("Recordings") },
            { RecorderPorts, Translation.T("Recorder Ports") },
            { MonitorPanel, Translation.T("Monitor") },
            { QuickController, Translation.T("Quick Controller") },
            { BackgroundRack, Translation.T("Background Rack") },
            { HideActivePanel, Translation.T("Hide Active Panel") },
            { ShowHiddenItems, Translation.T("Show Hidden Items") },

            { TogglePopups, Translation.T("Toggle Popup Windows") },
            { ClosePopups, Translation.T("Close Popup Windows") },

            // Timeline Commands
            { Timeline_ZoomAll, Translation.T("Show All") },
            { Timeline_ZoomFocus, Translation.T("Zoom to Play Position") },
            { Timeline_ZoomIn, Translation.T("Zoom In") },
            { Timeline_ZoomOut, Translation.T("Zoom Out") },
            { Timeline_ZoomPlayRange, Translation.T("Zoom to Play Range") },
            { Timeline_ChoosePlayRange, Translation.T("Choose Play Range") },
            { Timeline_ChooseLoopMode, Translation.T("Choose Loop Mode") },

            { OpenInShell, Topten.GuiKit.Platform.IsWindows ? Translation.T("Show in Explorer") : Translation.T("Reveal in Finder") },

            { ToggleActivePane, Translation.T("Toggle Active Pane") },
            { CollapseAll, Translation.T("Collapse All") },
            { ExpandAll, Translation.T("Expand All") },

            { ToggleZoomRack, Translation.T("Toggle Zoom Rack") },

            { AdjustLayout, Translation.T("Adjust Layout") },

            { MasterGainLevels, Translation.T("Master Gain Levels") },

            { RoutingViewTable, Translation.T("Routing Table") },
            { RoutingViewDiagram, Translation.T("Routing Diagram") },
            { ToggleRoutingView, Translation.T("Toggle Routing View") },
            { ExpandObjectPorts, Translation.T("Expand Object Ports on Routing Diagram") },

            { ZoomIn, Translation.T("Zoom In") },
            { ZoomOut, Translation.T("Zoom Out") },
            { Zoom100Percent, Translation.T("Zoom 100%") },

            { Information, Translation.T("Show Plugin Information") },

            { PanelMenu, Translation.T("Activate Panel Menu") },
        };
    }

}
