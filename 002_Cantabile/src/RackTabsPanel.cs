/*
 * Hosts a strip of tabs inside a split rack view: optional special tabs for the set list grid and
 * the current song's show notes, then rack tabs and plugin editor tabs. Layouts are saved as lists
 * of description strings, and RestoreLayout turns each one back into a tab through the regexes in
 * CreateTabFromDescription, reusing matching tabs that already exist. Per-tab view state lives in
 * one shared JsonObjectMap, whose current entry name switches between live and normal mode and is
 * flushed on attach, detach, mode change, save requests and JSON writing. GetCommandTarget routes
 * commands to the active rack view first, then the song rack, then this panel's own dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Cantabile;
using Cantabile.Racks;
using Topten.GuiKit;
using Topten.JsonKit;

public sealed class RackTabsPanel : SelectionPanel, IProvideCommandTarget, IJsonWriting
{
    /// <summary>
    /// Number of special tabs (set list grid, show notes) currently present, kept at the front of
    /// the item list. Saved active-tab indices subtract it and parsing adds it back, and tab moves
    /// may not enter this prefix. Example: with both special tabs present the count is 2, so the
    /// third tab overall is saved with index 0.
    /// </summary>
    private int _fixedChildCount;
    /// <summary>
    /// Shared state map. Its current name picks the live or normal entry. A null current name means
    /// the panel is detached, and SaveTabStates and RestoreTabStates then do nothing.
    /// </summary>
    private JsonObjectMap _viewState;
    private SetListGridTab _setListTab;
    private ShowNotesTab _showNotesTab;
    private CommandDispatcher _commandDispatcher;

    /// <summary>
    /// Descriptions of the tabs that were selected before the show notes tab or the set list grid
    /// took over. OnSelectionChanging records them so that hiding either special tab can return to
    /// the earlier tab.
    /// </summary>
    private string _prevStandardTab;
    private string _prevSetListTab;

    public RackTabsPanel(string id, JsonObjectMap viewState)
    {
        Id = id;
        _viewState = viewState;
        // GetCommandTarget returns this dispatcher last, and only when it reports the command as
        // enabled.
        _commandDispatcher = new CommandDispatcher(this);

        MinWidth = MIN_WIDTH;
        MinHeight = MIN_HEIGHT;

        // Create fixed set list grid tab
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.SetListGrid))
        {
            // Added before any other tab, so the grid sits at index 0 and counts toward the fixed
            // prefix.
            AddItem(_setListTab = new SetListGridTab());
            _fixedChildCount++;
        }

        // Rebuilds the show notes tab whenever the song changes, registered with priority -100.
        AppHost.GetInstance().songChangedHandler.AddHandler(OnSongChanged, -100);

        // Create current song show notes tab
        UpdateShowNotesTab(AppHost.GetInstance().GetCurrentSong());

        // Details are shown only for the panel whose id equals one specific decoded id.
        SetDetailsShown(id == StringDecoder.GetString(1409975908));
        // Clicking the panel's action collapses the surrounding split view (see OnActionClicked).
        ActionClicked = OnActionClicked;
    }

    private const double MIN_WIDTH = 100;
    private const double MIN_HEIGHT = 100;

    /// <summary>
    /// Matches the index of the active tab in a saved layout
    /// </summary>
    static readonly Regex ActiveTabIdRe = new Regex(StringDecoder.GetString(1409975922), RegexOptions.Singleline);

    /// <summary>
    /// Matches the song rack source
    /// </summary>
    static readonly Regex SongSourceRe = new Regex(StringDecoder.GetString(1409975932), RegexOptions.Singleline);

    /// <summary>
    /// Matches the pre-song rack source
    /// </summary>
    static readonly Regex PreSongRackSourceRe = new Regex(StringDecoder.GetString(1409975953), RegexOptions.Singleline);

    /// <summary>
    /// Matches the post-song rack source
    /// </summary>
    static readonly Regex PostSongRackSourceRe = new Regex(StringDecoder.GetString(1409975981), RegexOptions.Singleline);

    /// <summary>
    /// Matches a nested rack source
    /// </summary>
    static readonly Regex NestedRackSourceRe = new Regex(StringDecoder.GetString(1409976008), RegexOptions.Singleline);

    /// <summary>
    /// Matches a plugin source
    /// </summary>
    static readonly Regex PluginSourceRe = new Regex(StringDecoder.GetString(1409976040), RegexOptions.Singleline);

    /// <summary>
    /// Returns true if a tab showing the song rack exists
    /// </summary>
    public bool HasRackTab()
    {
        // Only a tab whose source is a Song counts. Tabs for nested, pre-song or post-song racks
        // do not.
        return FindSongRackTab() != null;
    }

    /// <summary>
    /// Finds the tab showing the song rack (if any)
    /// </summary>
    private RackTab FindSongRackTab()
    {
        return GetItems().OfType<RackTab>().Where(x => x.GetRackSource() is Song).FirstOrDefault();
    }

    /// <summary>
    /// Takes the song rack tab from another panel, or creates a new one
    /// </summary>
    public void AdoptRackTabFrom(RackTabsPanel other)
    {
        // Does nothing if this panel already has a song rack tab, so the song rack never gets a
        // second tab here.
        if (FindSongRackTab() != null)
            return;

        // other may be null; the code then falls through and creates a fresh tab.
        var tab = other?.FindSongRackTab();
        if (tab != null)
        {
            // Moves the same tab object between panels, so its existing view and state go with it.
            other.MoveItemTo(tab, this);
            SelectItem(tab);
            return;
        }

        // Falls back to a new tab whose view mode follows the host's routing diagram preference,
        // selected as a taken one is.
        AddItem(tab = new RackTab(AppHost.GetInstance().GetCurrentSong(), AppHost.GetInstance().PreferRoutingDiagram ? RackViewMode.Wiring : RackViewMode.Table));
        SelectItem(tab);
    }

    /// <summary>
    /// Recreates the show notes tab for the specified song
    /// </summary>
    private void UpdateShowNotesTab(Song song)
    {
        // Removes the old tab first and decrements the count, so replacing the tab leaves
        // _fixedChildCount unchanged. When the song is null or the feature is off, the panel is
        // left with no show notes tab.
        if (_showNotesTab != null)
        {
            RemoveItem(_showNotesTab);
            _showNotesTab = null;
            _fixedChildCount--;
        }

        if (song != null && AppEnvironment.IsFormatEnabled(FeatureFlag.ShowNotes))
        {
            _showNotesTab = new ShowNotesTab(song);
            AddItem(_showNotesTab);
            // AddItem appends at the end, so the items are reordered to put special tabs first
            // while keeping their relative order. Example: [SetList, RackA, PluginB, ShowNotes]
            // becomes [SetList, ShowNotes, RackA, PluginB], which keeps the fixed prefix
            // contiguous.
            SetItemOrder(GetItems().Where(x => IsSpecialTab(x)).Concat(GetItems().Where(x => !IsSpecialTab(x))).ToList());
            _fixedChildCount++;
        }
    }

    private bool IsSpecialTab(IPluginView item)
    {
        // Set list grid and show notes tabs are treated as the fixed prefix everywhere else in the
        // panel.
        return item is SetListGridTab || item is ShowNotesTab;
    }

    /// <summary>
    /// Captures the current tab layout
    /// </summary>
    public SavedTabLayout SaveLayout(bool portableOnly)
    {
        var layout = new SavedTabLayout();
        layout.id = Id;
        // Special tabs are left out of the saved list. Tabs for which GetTabDescription gives null
        // stay in the list as null entries, and RestoreLayout later skips those.
        layout.Tabs = GetItems().Where(x => !IsSpecialTab(x)).Select(x => GetTabDescription(x, portableOnly)).ToList();
        // Stored as a string id rather than a raw index (see GetActiveTabId).
        layout.ActiveTabId = GetActiveTabId(GetSelectedItem());
        return layout;
    }

    /// <summary>
    /// Restores a previously saved tab layout, reusing existing tabs where possible
    /// </summary>
    public void RestoreLayout(SavedTabLayout layout)
    {
        // Special tabs are kept as they are. Plugin tabs whose plugin has the GUI state flag take
        // no part in matching and are appended after the restored tabs. Every other tab goes into
        // 'available', where it can be reused once or is closed.
        var keptTabs = GetItems().Where(x => IsSpecialTab(x)).ToList();
        var unboundPluginTabs = GetItems().Where(x =>
        {
            var pluginTab = x as PluginTab;
            return pluginTab != null && pluginTab.GetPlugin().HasGuiStateFlag();
        }).ToList();

        var available = GetItems().Where(x => !keptTabs.Contains(x) && !unboundPluginTabs.Contains(x)).ToList();
        // Parsed before the loop, as an absolute index that includes the fixed prefix.
        int activeIndex = ParseActiveTabId(layout.ActiveTabId);

        for (int i = 0; i < layout.Tabs.Count; i++)
        {
            var newTab = CreateTabFromDescription(layout.Tabs[i]);
            if (newTab == null)
            {
                // A description that cannot be recreated means one fewer tab, so an active index
                // at or after that tab's absolute position shifts down by one. Example: with 1
                // fixed tab and activeIndex 4, a failure at i = 1 gives 4 >= 2, so activeIndex
                // becomes 3.
                if (activeIndex >= i + _fixedChildCount)
                {
                    activeIndex--;
                }
            }
            else
            {
                // Reusing an equal tab keeps its existing view, and the freshly built newTab is
                // discarded. Removing the match from 'available' stops one tab from satisfying two
                // descriptions.
                var existing = available.FirstOrDefault(x => IsSameTab(x, newTab));
                if (existing != null)
                {
                    keptTabs.Add(existing);
                    available.Remove(existing);
                }
                else
                {
                    AddItem(newTab);
                    keptTabs.Add(newTab);
                }
            }
        }

        // Any tab that no description matched is closed.
        available.ForEach(x => RemoveItem(x));
        // Final order: special tabs, then the tabs in saved layout order, then the unbound plugin
        // tabs.
        SetItemOrder(keptTabs.Concat(unboundPluginTabs));

        // A pinned set list grid that is currently selected keeps the selection. Otherwise the
        // saved active tab is selected, or else the first rack tab.
        if (_setListTab == null || GetSelectedItem() != _setListTab || !_setListTab.IsPinned())
        {
            if (activeIndex >= 0)
            {
                SelectIndex(activeIndex);
                return;
            }
            SelectItem(GetItems().FirstOrDefault(x => x is RackTab));
        }
    }

    /// <summary>
    /// Rack tabs are equal when they share the same source reference and the same view mode. Plugin
    /// tabs are equal when they share the same PluginHost. Tabs of different kinds are never equal.
    /// </summary>
    private bool IsSameTab(object a, object b)
    {
        var rackTabA = a as RackTab;
        if (rackTabA != null)
        {
            var rackTabB = b as RackTab;
            if (rackTabB != null && rackTabA.GetRackSource() == rackTabB.GetRackSource() && rackTabA.GetViewMode() == rackTabB.GetViewMode())
                return true;
        }

        var pluginTabA = a as PluginTab;
        if (pluginTabA != null)
        {
            var pluginTabB = b as PluginTab;
            if (pluginTabB != null && pluginTabA.GetPlugin() == pluginTabB.GetPlugin())
                return true;
        }

        return false;
    }

    private string GetActiveTabId(IPluginView item)
    {
        if (item == null)
            return null;

        // Special tabs use the same fixed strings that GetTabDescription and the view-state keys
        // use for them.
        if (item is SetListGridTab)
            return StringDecoder.GetString(1409976222);

        if (item is ShowNotesTab)
            return StringDecoder.GetString(1409975870);

        // Counts the tab's position among all tabs except plugin tabs with the GUI state flag,
        // then removes the fixed prefix. Example: items [SetList, RackA, flagged PluginX, RackB]
        // with RackB selected give filtered index 2, minus 1, so the suffix is 1.
        int index = GetItems().Where(x =>
        {
            var pluginTab = x as PluginTab;
            return pluginTab == null || !pluginTab.GetPlugin().HasGuiStateFlag();
        }).ToList().IndexOf(item);
        // A tab missing from the filtered list, such as a flagged plugin tab, yields null.
        // Restoring then falls back to the first rack tab.
        if (index < 0)
            return null;

        return $"{StringDecoder.GetString(1410057067)}{index - _fixedChildCount}";
    }

    private int ParseActiveTabId(string id)
    {
        if (id == null)
            return -1;

        if (id == StringDecoder.GetString(1409976222))
            return EnumerableExtensions2.IndexOfElement<IPluginView>(GetItems(), _setListTab);

        if (id == StringDecoder.GetString(1409975870))
            return EnumerableExtensions2.IndexOfElement<IPluginView>(GetItems(), _showNotesTab);

        Match m = ActiveTabIdRe.Match(id);
        // Turns a relative id back into an absolute index. Example: suffix 1 with _fixedChildCount
        // 1 gives index 2.
        if (m.Success)
            return int.Parse(m.Groups[1].Captures[0].Value) + _fixedChildCount;

        return -1;
    }

    /// <summary>
    /// Builds the description string that SaveLayout stores and FindTabByDescription compares.
    /// Checks run in order: song rack, then pre or post rack chosen by CreateSessionHandle, then
    /// nested rack. With portableOnly set, descriptions that embed an object path are not produced
    /// and those tabs give null.
    /// </summary>
    string GetTabDescription(IPluginView item, bool portableOnly)
    {
        // Magic tabs
        if (item is SetListGridTab)
            return StringDecoder.GetString(1409976222);

        if (item is ShowNotesTab)
            return StringDecoder.GetString(1409975870);

        // Rack tab?
        var rackTab = item as RackTab;
        if (rackTab != null)
        {
            if (rackTab.GetRackSource().IsSong())
                return $"{StringDecoder.GetString(1409988867)}{rackTab.GetViewMode()}";

            var rack = rackTab.GetRackSource() as AudioMidiRack;
            if (rack != null)
            {
                if (rack.CreateSessionHandle() == PluginOrder.Pre)
                    return $"{StringDecoder.GetString(1409988879)}{rackTab.GetViewMode()}";

                if (rack.CreateSessionHandle() == PluginOrder.Post)
                    return $"{StringDecoder.GetString(1409988898)}{rackTab.GetViewMode()}";
            }

            if (rack != null && !portableOnly && rack.GetParentRack() != null)
                return $"{StringDecoder.GetString(1410072448)}{rackTab.GetViewMode()}{StringDecoder.GetString(1410061836)}{rack.GetParentRack().GetObjectPath()}";
        }

        // Plugin tab?
        var pluginTab = item as PluginTab;
        // Plugin tabs with the GUI state flag, and any plugin tab when portableOnly is set, fall
        // through to null.
        if (pluginTab != null && !portableOnly && !pluginTab.GetPlugin().HasGuiStateFlag())
            return StringDecoder.GetString(1410072438) + pluginTab.GetPlugin().GetObjectPath();

        return null;
    }

    /// <summary>
    /// Deletes every case-insensitive match of a fixed pattern. FindTabByDescription uses the
    /// result as a looser second comparison. Null passes through unchanged.
    /// </summary>
    private static string NormalizeDescription(string description)
    {
        if (description == null)
            return null;

        return Regex.Replace(description, StringDecoder.GetString(1409988916), string.Empty, RegexOptions.IgnoreCase);
    }

    private IPluginView FindTabByDescription(string description)
    {
        if (description == null)
            return null;

        // An exact match is tried first. Only then are both sides normalized, so descriptions that
        // differ only in the removed text still match. Tabs whose description is null can never
        // match, because the input here is non-null.
        var tab = GetItems().FirstOrDefault(x => GetTabDescription(x, false) == description);
        if (tab != null)
            return tab;

        tab = GetItems().FirstOrDefault(x => NormalizeDescription(GetTabDescription(x, false)) == NormalizeDescription(description));
        return tab;
    }

    string GetCurrentTabDescription()
    {
        return GetTabDescription(GetSelectedItem(), false);
    }

    /// <summary>
    /// Selects the tab matching a description, or the first fixed tab
    /// </summary>
    private void SelectTabByDescription(string description)
    {
        var tab = FindTabByDescription(description);
        if (tab != null)
        {
            SelectItem(tab);
            return;
        }

        // Falls back to the first special tab when no tab matches, including when no earlier tab
        // was recorded.
        SelectItem(GetItems().FirstOrDefault(x => IsSpecialTab(x)));
    }

    /// <summary>
    /// Patterns are tried in a fixed order and the first usable match wins. Group 1 must name a
    /// RackViewMode value, since Enum.Parse throws otherwise. Returning null tells RestoreLayout
    /// that the tab is dropped.
    /// </summary>
    private IPluginView CreateTabFromDescription(string description)
    {
        if (description == null)
            return null;

        // Song rack
        Match m = SongSourceRe.Match(description);
        if (m.Success)
        {
            var viewMode = Enum.Parse<RackViewMode>(m.Groups[1].Captures[0].Value);
            // A song rack description binds to whatever song is current, not to a stored song.
            return new RackTab(AppHost.GetInstance().GetCurrentSong(), viewMode);
        }

        // Pre-song rack
        m = PreSongRackSourceRe.Match(description);
        // If there is no master rack, matching continues with the later patterns instead of
        // returning.
        if (m.Success && AppHost.GetInstance().GetMasterRack() != null)
        {
            var viewMode = Enum.Parse<RackViewMode>(m.Groups[1].Captures[0].Value);
            return new RackTab(AppHost.GetInstance().GetMasterRack(), viewMode);
        }

        // Post-song rack
        m = PostSongRackSourceRe.Match(description);
        if (m.Success && AppHost.GetInstance().GetRackRecordingEntry() != null)
        {
            var viewMode = Enum.Parse<RackViewMode>(m.Groups[1].Captures[0].Value);
            return new RackTab(AppHost.GetInstance().GetRackRecordingEntry(), viewMode);
        }

        // Nested rack
        m = NestedRackSourceRe.Match(description);
        if (m.Success)
        {
            var viewMode = Enum.Parse<RackViewMode>(m.Groups[1].Captures[0].Value);
            string path = m.Groups[2].Captures[0].Value;
            var host = AppHost.GetInstance().GetCurrentSong().FindObjectByPath(RoutableObjectKind.RackHost, path) as RackHost2;
            // Returns null when no rack host exists at that path in the current song, or when the
            // host has no rack.
            if (host?.GetRack() == null)
                return null;

            return new RackTab(host.GetRack(), viewMode);
        }

        // Plugin
        m = PluginSourceRe.Match(description);
        if (m.Success)
        {
            string path = m.Groups[1].Captures[0].Value;
            var plugin = AppHost.GetInstance().GetCurrentSong().FindObjectByPath(RoutableObjectKind.Plugin, path) as PluginHost;
            if (plugin == null)
                return null;
            // The plugin must have a non-default run mode and a live instance. PluginTab closes
            // itself when its run mode returns to default, so such a tab would close at once.
            if (plugin.GetCurrentRunMode() == default)
                return null;
            if (plugin.GetPluginInstance() == null)
                return null;

            return new PluginTab(plugin);
        }

        return null;
    }

    /// <summary>
    /// Returns the rack view of the selected tab (if it's a rack tab)
    /// </summary>
    public RackViewHost GetActiveRackView()
    {
        // Null when the selected tab is not a rack tab. GetContentView creates the view on first
        // call, so this call can build it.
        return (RackViewHost)(GetSelectedItem() as RackTab)?.GetContentView();
    }

    /// <summary>
    /// Activates the show notes tab
    /// </summary>
    public NoteListPanel ActivateShowNotes()
    {
        var tab = GetItems().OfType<ShowNotesTab>().FirstOrDefault();
        SelectItem(tab);
        // Null when there is no show notes tab; otherwise the note panel is created on demand.
        return (NoteListPanel)tab?.GetContentView();
    }

    public NoteListPanel GetShowNotesView()
    {
        return (NoteListPanel)GetItems().OfType<ShowNotesTab>().FirstOrDefault()?.GetContentView();
    }

    /// <summary>
    /// Closes all rack tabs that aren't showing the song
    /// </summary>
    public void CloseRackTabs()
    {
        // ToList takes a snapshot before any removal. Song rack tabs stay, and if the selected tab
        // is closed, selection first steps to the previous index.
        GetItems().OfType<RackTab>().Where(x => !(x.GetRackSource() is Song)).ToList().ForEach(tab =>
        {
            if (tab == GetSelectedItem())
            {
                SelectIndex(GetSelectedIndex() - 1);
            }
            RemoveItem(tab);
        });
    }

    public IEnumerable<IRackItem> GetRackTabItems()
    {
        return GetItems().OfType<IRackItem>();
    }

    private void SaveTabStates()
    {
        // A null current name means the panel is not attached (see OnHostDetached), so nothing is
        // written.
        if (_viewState.GetCurrentName() == null)
            return;

        EnumerableExtensions2.ForEachItem<IPersistableTab>(GetItems().OfType<IPersistableTab>(), x => x.SaveState(_viewState));
        // Tab bar visibility is written through TabsVisibilityState, whose TabsVisible getter
        // reads IsHeaderShown.
        _viewState.SetTypedValue<TabsVisibilityState>(StringDecoder.GetString(1409988963), new TabsVisibilityState(this));
    }

    private void RestoreTabStates()
    {
        if (_viewState.GetCurrentName() == null)
            return;

        EnumerableExtensions2.ForEachItem<IPersistableTab>(GetItems().OfType<IPersistableTab>(), x => x.RestoreState(_viewState));
        // A new wrapper is passed so the stored visibility can be applied through its TabsVisible
        // setter, which calls SetHeaderShown.
        _viewState.UpdateTypedValue<TabsVisibilityState>(StringDecoder.GetString(1409988963), new TabsVisibilityState(this));
    }

    /// <summary>
    /// Switches to the view state for live or normal mode, creating it if needed
    /// </summary>
    private void SelectViewState(bool liveMode)
    {
        // Picks one of two entry names according to the mode.
        _viewState.SetCurrentName(liveMode ? StringDecoder.GetString(1409988990) : StringDecoder.GetString(1409988979));
        if (!_viewState.HasKey(_viewState.GetCurrentName()))
        {
            // The first visit to a mode seeds its entry: CopyEntry receives the other mode's name,
            // then three sub-entries are overwritten from the main window's active view state.
            // Their keys are the same ones SaveTabStates, SetListGridTab and ShowNotesTab use.
            _viewState.CopyEntry(liveMode ? StringDecoder.GetString(1409988979) : StringDecoder.GetString(1409988990));

            var settings = MainWindow2.Instance.GetActiveViewState();
            _viewState.SetValue(StringDecoder.GetString(1409988963), new Dictionary<string, object>()
            {
                { StringDecoder.GetString(1409989003), settings.TabBarVisible },
            });
            _viewState.SetValue(StringDecoder.GetString(1409976222), new Dictionary<string, object>()
            {
                { StringDecoder.GetString(1409989017), settings.SetListGridPinned },
                { StringDecoder.GetString(1409989028), settings.SetListGridLayoutSettings },
            });
            _viewState.SetValue(StringDecoder.GetString(1409975870), new Dictionary<string, object>()
            {
                { StringDecoder.GetString(1409989047), settings.ShowHiddenShowNotes },
            });
        }
    }

    private void OnLiveModeChanged(bool liveMode)
    {
        // Order matters: save into the old mode's entry, switch the name, then restore from the
        // new entry.
        SaveTabStates();
        SelectViewState(liveMode);
        RestoreTabStates();
    }

    protected override void OnHostAttached()
    {
        // Both handlers stay registered only while attached; OnHostDetached removes them.
        MainWindow2.Instance.LiveModeChanged.AddHandler(OnLiveModeChanged, 0);
        MainWindow2.Instance.SaveRequested.AddAction(SaveTabStates, 0);
        // Picks the entry for the current mode before restoring, so tabs read the right state.
        SelectViewState(MainWindow2.Instance.IsLiveMode());
        RestoreTabStates();
        base.OnHostAttached();
    }

    protected override void OnHostDetached()
    {
        // Saves before clearing the name, because a null name turns later saves into no-ops. All
        // tabs are then removed from a snapshot list.
        SaveTabStates();
        _viewState.SetCurrentName(null);
        MainWindow2.Instance.LiveModeChanged.RemoveHandler(OnLiveModeChanged);
        MainWindow2.Instance.SaveRequested.RemoveAction(SaveTabStates);
        GetItems().ToList().ForEach(x => RemoveItem(x));
        base.OnHostDetached();
    }

    /// <summary>
    /// Returns the rack document of the selected tab (if any)
    /// </summary>
    public RackDocument GetActiveRackSource()
    {
        // Works for rack tabs, the show notes tab (its song) and plugin tabs (the plugin's
        // document). The set list grid yields null.
        return (GetSelectedItem() as IRackSourceProvider)?.GetRackSource();
    }

    /// <summary>
    /// Activates an existing tab for a rack document, or opens a new one
    /// </summary>
    public IRackItem GetOrCreateRackTab(RackDocument source, RackViewMode viewMode)
    {
        if (source == null)
            return null;

        // A match needs the same source and, unless Any was asked for, the same view mode.
        var existingTab = GetItems().OfType<RackTab>().FirstOrDefault(x => x.GetRackSource() == source && (viewMode == RackViewMode.Any || viewMode == x.GetViewMode()));
        if (existingTab != null)
        {
            if (viewMode == RackViewMode.Any || existingTab.GetViewMode() == viewMode)
            {
                SelectItem(existingTab);
                return existingTab;
            }
        }

        if (viewMode == RackViewMode.Any)
        {
            // Any is turned into a concrete mode before a tab is built, because
            // RackTabButton.ApplyViewMode throws for any mode other than Table, Wiring or
            // Bindings.
            viewMode = source.IsRoutingDiagramView() ? RackViewMode.Wiring : RackViewMode.Table;
        }

        var tab = new RackTab(source, viewMode);
        AddItem(tab);
        SelectItem(tab);
        return tab;
    }

    /// <summary>
    /// Activates an existing plugin tab, or opens a new one
    /// </summary>
    public void OpenPluginTab(PluginHost plugin, bool show)
    {
        // An existing tab is selected whatever 'show' is. A new tab is selected only when 'show'
        // is set; Show also focuses the panel and activates its window, and relies on the owner
        // set through OnMessage.
        var existingTab = GetItems().OfType<PluginTab>().FirstOrDefault(x => x.GetPlugin() == plugin);
        if (existingTab != null)
        {
            SelectItem(existingTab);
            return;
        }

        var tab = new PluginTab(plugin);
        AddItem(tab);
        if (show)
        {
            tab.Show();
        }
    }

    public ICommandTarget GetCommandTarget(string name)
    {
        // Ask the active rack view first
        var target = GetActiveRackView()?.GetCommandTarget(name);
        // The rack view's target is used only when it reports the command as enabled; otherwise
        // the search goes on.
        if (target != null && (target.GetCommandState(name) & CommandState.Enabled) == CommandState.Enabled)
        {
            return target;
        }

        // Check the song rack
        if (name == StringDecoder.GetString(1409976878) || name == StringDecoder.GetString(1409976931) || name == StringDecoder.GetString(1410055366))
        {
            // For these three command names the song rack tab is selected as a side effect, and
            // its target is returned even when not enabled.
            target = ShowRackTabContent()?.GetCommandTarget(name);
            if (target != null)
                return target;
        }

        // Then us
        var state = _commandDispatcher.GetCommandState(name);
        if ((state & CommandState.Enabled) == CommandState.Enabled)
        {
            return _commandDispatcher;
        }

        return null;
    }

    [Command("insert.showNote")]
    private void Command_InsertShowNote()
    {
        // Without a current song nothing happens. The show notes tab is selected before the editor
        // opens, and the note is inserted only if the modal editor is confirmed.
        var song = AppHost.GetInstance().GetCurrentSong();
        if (song == null)
            return;

        SelectItem(_showNotesTab);

        var note = new ShowNote();
        var editor = new NoteEditorWindow(null, note);
        if (!editor.DoModal())
            return;

        song.GetNotes().Insert(-1, note);
    }

    [CommandState("insert.showNote")]
    private CommandState Command_InsertShowNote_State()
    {
        // Gated only by the feature flag; the song check happens when the command runs.
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.ShowNotes))
            return CommandState.Disabled;

        return CommandState.Enabled;
    }

    [Command("view.tabBar")]
    private void Command_ShowTabBar()
    {
        SetHeaderShown(true);
    }

    [Command("view.hideTabBar")]
    private void Command_HideTabBar()
    {
        SetHeaderShown(false);
    }

    [Command("view.toggleTabBar")]
    private void Command_ToggleTabBar()
    {
        SetHeaderShown(!IsHeaderShown());
    }

    [CommandState("view.toggleTabBar")]
    private CommandState Command_ToggleTabBar_State()
    {
        // Reports Enabled while the tab bar is hidden and Checked while it is shown.
        if (!IsHeaderShown())
            return CommandState.Enabled;

        return CommandState.Checked;
    }

    /// <summary>
    /// Runs before the selection moves, so GetSelectedItem is still the outgoing tab. Its
    /// description is recorded unless it is the special tab in question, and its state is saved
    /// only while attached.
    /// </summary>
    protected override void OnSelectionChanging()
    {
        if (!(GetSelectedItem() is ShowNotesTab))
        {
            _prevStandardTab = GetCurrentTabDescription();
        }

        if (!(GetSelectedItem() is SetListGridTab))
        {
            _prevSetListTab = GetCurrentTabDescription();
        }

        if (IsHostAttached)
        {
            (GetSelectedItem() as IPersistableTab)?.SaveState(_viewState);
        }

        base.OnSelectionChanging();
    }

    protected override void OnSelectionChanged()
    {
        // The incoming tab reads its state from the current view-state entry, but only while
        // attached.
        if (IsHostAttached)
        {
            (GetSelectedItem() as IPersistableTab)?.RestoreState(_viewState);
        }

        base.OnSelectionChanged();
    }

    /// <summary>
    /// Activates the song rack tab and returns its rack view
    /// </summary>
    public RackViewHost ShowRackTabContent()
    {
        // Returns null without changing selection when the panel has no song rack tab.
        var tab = FindSongRackTab();
        if (tab == null)
            return null;

        SelectItem(tab);
        return (RackViewHost)tab.GetContentView();
    }

    public RackViewHost GetCurrentRackContent()
    {
        var tab = GetSelectedItem() as RackTab;
        if (tab != null)
            return (RackViewHost)tab.GetContentView();

        return null;
    }

    /// <summary>
    /// Determines whether the show notes tab is currently selected
    /// </summary>
    public bool IsShowNotesActive()
    {
        return GetSelectedItem() == _showNotesTab;
    }

    public void SetShowNotesVisible(bool visible)
    {
        if (visible)
        {
            SelectItem(_showNotesTab);
            return;
        }

        // Returns to the tab recorded before show notes was selected, or to the first special tab
        // if it is gone.
        SelectTabByDescription(_prevStandardTab);
    }

    [Command("view.showNotes")]
    private void Command_ShowShowNotes()
    {
        SetShowNotesVisible(true);
    }

    [Command("view.hideShowNotes")]
    private void Command_HideShowNotes()
    {
        SetShowNotesVisible(false);
    }

    [Command("view.toggleShowNotes")]
    private void Command_ToggleShowNotes()
    {
        SetShowNotesVisible(!IsShowNotesActive());
    }

    [CommandState("view.toggleShowNotes")]
    private CommandState Command_ToggleShowNotes_State()
    {
        // Disabled when there is no show notes tab (no song, or feature off); otherwise Enabled
        // when hidden and Checked when shown.
        if (_showNotesTab == null)
            return CommandState.Disabled;
        if (!IsShowNotesActive())
            return CommandState.Enabled;

        return CommandState.Checked;
    }

    /// <summary>
    /// Determines whether the set list grid tab is currently selected
    /// </summary>
    public bool IsSetListGridActive()
    {
        return GetSelectedItem() == _setListTab;
    }

    public void SetSetListGridVisible(bool visible)
    {
        if (visible)
        {
            SelectItem(_setListTab);
            return;
        }

        // Returns to the tab recorded before the grid was selected, with the same fallback as show
        // notes.
        SelectTabByDescription(_prevSetListTab);
    }

    [Command("view.toggleSetListGrid")]
    private void Command_ToggleSetListGridTab()
    {
        SetSetListGridVisible(!IsSetListGridActive());
    }

    [Command("view.setListGrid")]
    private void Command_ShowSetListGridTab()
    {
        SetSetListGridVisible(true);
    }

    [Command("view.hideSetListGrid")]
    private void Command_HideSetListGridTab()
    {
        SetSetListGridVisible(false);
    }

    [CommandState("view.toggleSetListGrid")]
    private CommandState Command_ToggleSetListGridTab_State()
    {
        if (!IsSetListGridActive())
            return CommandState.Enabled;

        return CommandState.Checked;
    }

    [Command("edit.find")]
    void Command_FindInSetListGrid()
    {
        // Needs the feature flag, which is also what creates _setListTab in the constructor.
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.SetListGrid))
            return;

        SetSetListGridVisible(true);
        ((SongListPanel)_setListTab.GetContentView()).ShowSearch(true);
    }

    /// <summary>
    /// Needs a SplitRackView ancestor and switches split mode on if it is off. The target is the
    /// first panel that is not this one. Duplicating casts the tab to RackTab and opens a copy
    /// there; moving hands the same tab object across.
    /// </summary>
    void DuplicateTabInternal(IPluginView tab, bool duplicate)
    {
        // Find the split view
        var splitView = SuperviewOfType<SplitRackView>();
        if (splitView == null)
            return;

        // Make sure split mode is enabled
        if (splitView.GetSplitMode() == SplitMode.None)
        {
            splitView.SetSplitMode(SplitMode.Either);
        }

        // Find other panel
        var other = splitView.GetAllPanels().Where(x => x != this).FirstOrDefault();
        if (other == null)
            return;

        if (duplicate)
        {
            var rackTab = (RackTab)tab;
            var newTab = new RackTab(rackTab.GetRackSource(), rackTab.GetViewMode());
            other.AddItem(newTab);
            other.SelectItem(newTab);
            other.TakeFocus(true);
            return;
        }

        // Selection steps to the previous index before the move, so this panel keeps a selected
        // tab.
        var tabIndex = GetSelectedIndex();
        SelectIndex(tabIndex - 1);
        MoveItemTo(tab, other);
        other.SelectItem(tab);
        other.TakeFocus(true);
    }

    [Command("view.duplicateTab")]
    void Command_DuplicateRackTab()
    {
        // Duplicates within this panel; the cast expects the selected tab to be a rack tab.
        var tab = (RackTab)GetSelectedItem();
        var newTab = new RackTab(tab.GetRackSource(), tab.GetViewMode());
        AddItem(newTab);
        SelectItem(newTab);
    }

    [Command("view.duplicateTabToOtherPanel")]
    void Command_DuplicateTab()
    {
        DuplicateTabInternal(GetSelectedItem(), true);
    }

    [Command("view.moveTabToOtherPanel")]
    void Command_MoveTabToOtherPanel()
    {
        DuplicateTabInternal(GetSelectedItem(), false);
    }

    [Command("view.CloseTab")]
    void Command_CloseTab()
    {
        // Rack and plugin tab buttons carry a close handler, and it is run first. Without one,
        // only a secondary panel holding nothing but special tabs collapses the split; the primary
        // panel never does.
        var button = GetSelectedItem().GetActionButton() as HoverIconButton;
        if (button != null && button.IconClicked != null)
        {
            button.IconClicked();
            return;
        }

        var splitView = SuperviewOfType<SplitRackView>();
        if (this == splitView.GetPrimaryPanel())
            return;

        if (GetItems().Any(x => !(x is ShowNotesTab) && !(x is SetListGridTab)))
            return;

        splitView.SetSplitMode(SplitMode.None);
    }

    [CommandState("view.CloseTab")]
    CommandState Command_CloseTab_State()
    {
        // Mirrors the checks in Command_CloseTab so the command's state matches what it would do.
        if ((GetSelectedItem()?.GetActionButton() as HoverIconButton)?.IconClicked != null)
            return CommandState.Enabled;

        var splitView = SuperviewOfType<SplitRackView>();
        if (this == splitView.GetPrimaryPanel())
            return CommandState.Disabled;
        if (GetItems().Any(x => !(x is ShowNotesTab) && !(x is SetListGridTab)))
            return CommandState.Disabled;

        return CommandState.Enabled;
    }

    public void OnJsonWriting(IJsonWriter writer)
    {
        // Flushes every tab's state into the view-state map before the panel is serialized.
        SaveTabStates();
    }

    protected override void OnFocusPresenceChanged()
    {
        base.OnFocusPresenceChanged();
    }

    /// <summary>
    /// Moves the selected tab by the specified number of positions
    /// </summary>
    private void MoveSelectedTab(int delta)
    {
        // Only tabs after the fixed prefix move, and never into it. Example: fixed 1, items [S, A,
        // B, C], B selected, delta -1: newIndex 1, removing B and inserting at 1 gives [S, B, A,
        // C]. The upper bound is checked in CanMoveSelectedTab.
        if (GetSelectedIndex() >= _fixedChildCount)
        {
            int newIndex = GetSelectedIndex() + delta;
            if (newIndex >= _fixedChildCount)
            {
                var items = GetItems().ToList();
                items.RemoveAt(GetSelectedIndex());
                items.Insert(newIndex, GetSelectedItem());
                SetItemOrder(items);
                SelectIndex(newIndex);
            }
        }
    }

    private bool CanMoveSelectedTab(int delta)
    {
        if (GetSelectedIndex() >= _fixedChildCount)
        {
            int newIndex = GetSelectedIndex() + delta;
            // The target index must stay inside the movable range, from _fixedChildCount up to the
            // last item.
            return newIndex >= _fixedChildCount && newIndex < GetItems().Count();
        }
        return false;
    }

    [Command("view.moveTabLeft")]
    private void Command_MoveTabLeft()
    {
        MoveSelectedTab(-1);
    }

    [Command("view.moveTabRight")]
    private void Command_MoveTabRight()
    {
        MoveSelectedTab(1);
    }

    [CommandState("view.moveTabLeft")]
    private CommandState Command_MoveTabLeft_State()
    {
        if (!CanMoveSelectedTab(-1))
            return CommandState.Disabled;

        return CommandState.Enabled;
    }

    [CommandState("view.moveTabRight")]
    private CommandState Command_MoveTabRight_State()
    {
        if (!CanMoveSelectedTab(1))
            return CommandState.Disabled;

        return CommandState.Enabled;
    }

    private void OnSongChanged(Song song)
    {
        // Ignores the argument and reads the current song from the host instead.
        UpdateShowNotesTab(AppHost.GetInstance().GetCurrentSong());
    }

    private void OnActionClicked()
    {
        SuperviewOfType<SplitRackView>().SetSplitMode(SplitMode.None);
    }

    /// <summary>
    /// Persists the visibility of the tab bar
    /// </summary>
    private sealed class TabsVisibilityState
    {
        /// <summary>
        /// The JSON-facing wrapper holds no value of its own. TabsVisible reads and writes the
        /// owner's header visibility directly, so serializing captures it and deserializing applies
        /// it.
        /// </summary>
        private RackTabsPanel _owner;

        public TabsVisibilityState(RackTabsPanel owner)
        {
            _owner = owner;
        }

        [Json("tabsVisible")]
        public bool TabsVisible
        {
            get { return _owner.IsHeaderShown(); }
            set { _owner.SetHeaderShown(value); }
        }
    }

    /// <summary>
    /// The fixed set list grid tab
    /// </summary>
    private sealed class SetListGridTab : IPluginView, IPersistableTab
    {
        /// <summary>
        /// Created lazily by GetContentView. Until then the header view is null, IsPinned is false,
        /// and save and restore are skipped.
        /// </summary>
        private SongListPanel _panel;

        public SetListGridTab()
        {
        }

        public void OnMessage(SelectionPanel panel)
        {
        }

        public Button GetActionButton()
        {
            var button = new IconButton(StringDecoder.GetString(1409976110));
            button.Width = 30;
            button.TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409976147), null), Localizer.Translate(StringDecoder.GetString(1409976167), null));
            // The tag's values include the same string GetTabDescription returns for this tab.
            button.Tag = new KeyedValues(StringDecoder.GetString(1409976209), new string[] { StringDecoder.GetString(1409976222) });
            return button;
        }

        public View GetContentView()
        {
            if (_panel == null)
            {
                _panel = new SongListPanel();
            }
            return _panel;
        }

        public View GetHeaderView()
        {
            return _panel?.GetPinButton();
        }

        public void Refresh()
        {
        }

        void IPersistableTab.RestoreState(JsonObjectMap state)
        {
            if (_panel != null)
            {
                state.UpdateTypedValue<SongListPanel>(StringDecoder.GetString(1409976222), _panel);
            }
        }

        void IPersistableTab.SaveState(JsonObjectMap state)
        {
            if (_panel != null)
            {
                state.SetTypedValue<SongListPanel>(StringDecoder.GetString(1409976222), _panel);
            }
        }

        public bool IsPinned()
        {
            return _panel?.Pinned ?? false;
        }
    }

    /// <summary>
    /// The fixed show notes tab for the current song
    /// </summary>
    private sealed class ShowNotesTab : IPluginView, IRackSourceProvider, IPersistableTab
    {
        /// <summary>
        /// Both fields are cleared by OnActivated, after which GetContentView would build a panel
        /// with no document.
        /// </summary>
        private Song _song;
        private NoteListPanel _panel;

        public ShowNotesTab(Song song)
        {
            _song = song;
        }

        public RackDocument GetRackSource()
        {
            // Lets GetActiveRackSource report the song while notes are shown.
            return _song;
        }

        public void OnActivated()
        {
            if (_panel != null)
            {
                // Detaches the panel from the song before both references are dropped.
                _panel.SetDocument(null);
                _panel = null;
                _song = null;
            }
        }

        public Button GetActionButton()
        {
            var button = new IconButton(StringDecoder.GetString(1409976236));
            button.Width = 30;
            button.TooltipInfo = new ValueTooltipInfo(Localizer.Translate(StringDecoder.GetString(1409976275), null), Localizer.Translate(StringDecoder.GetString(1409976290), null));
            // The first tag value matches this tab's description string.
            button.Tag = new KeyedValues(StringDecoder.GetString(1409976209), new string[] { StringDecoder.GetString(1409975870), StringDecoder.GetString(1409975886) });
            return button;
        }

        public View GetContentView()
        {
            if (_panel == null)
            {
                _panel = new NoteListPanel();
                _panel.SetDocument(_song);
            }
            return _panel;
        }

        public void Refresh()
        {
        }

        void IPersistableTab.RestoreState(JsonObjectMap state)
        {
            if (_panel != null)
            {
                state.UpdateTypedValue<NoteListPanel>(StringDecoder.GetString(1409975870), _panel);
            }
        }

        void IPersistableTab.SaveState(JsonObjectMap state)
        {
            if (_panel != null)
            {
                state.SetTypedValue<NoteListPanel>(StringDecoder.GetString(1409975870), _panel);
            }
        }
    }

    /// <summary>
    /// A saved tab layout
    /// </summary>
    public sealed class SavedTabLayout
    {
        private string _id;

        [Json("activeTabId")]
        public string ActiveTabId;

        /// <summary>
        /// Entries can be null for tabs that produced no description; RestoreLayout accounts for
        /// them.
        /// </summary>
        [Json("tabs", KeepInstance = true)]
        public List<string> Tabs = new List<string>();

        public SavedTabLayout()
        {
        }

        [Json("id")]
        public string id
        {
            get { return _id; }
            set { _id = value; }
        }
    }

    /// <summary>
    /// A tab showing a rack document
    /// </summary>
    private sealed class RackTab : IPluginView, IRackItem, IRackSourceProvider, IPersistableTab
    {
        /// <summary>
        /// _source and _viewMode follow the view as it changes (OnViewUpdated). _owner is set and
        /// cleared through OnMessage.
        /// </summary>
        private RackDocument _source;
        private RackViewMode _viewMode;
        private RackViewHost _view;
        private RackTabButton _button;
        private SelectionPanel _owner;

        public RackTab(RackDocument source, RackViewMode viewMode)
        {
            _source = source;
            _viewMode = viewMode;
        }

        public RackDocument GetRackSource()
        {
            return _source;
        }

        public RackViewMode GetViewMode()
        {
            return _viewMode;
        }

        public bool IsActive()
        {
            // Needs _owner, which is set only while the tab belongs to a panel.
            return _owner.GetSelectedItem() == this;
        }

        public RackViewHost Activate2()
        {
            _owner.SelectItem(this);
            // _view stays null until GetContentView has run.
            return _view;
        }

        public void OnActivated()
        {
            if (_view != null)
            {
                // Retires the view and stops update tracking, but keeps the _view reference.
                _view.RetireView();
                _view.updateTracker.RemoveAction(OnViewUpdated);
            }
        }

        public void OnMessage(SelectionPanel owner)
        {
            // A null owner means the tab left its panel, so the subscription is removed. Otherwise
            // the tab removes itself from the owner when the source's wiringBatchEnded fires.
            _owner = owner;
            if (_owner == null)
            {
                _source.wiringBatchEnded.RemoveAction(RemoveFromOwner);
                return;
            }
            _source.wiringBatchEnded.AddAction(RemoveFromOwner, 0);
        }

        private string GetTitle()
        {
            // The rack name, plus a marker appended while the source is modified.
            return _source.GetName() + (_source.IsModified() ? StringDecoder.GetString(1409976097) : string.Empty);
        }

        public Button GetActionButton()
        {
            if (_button == null)
            {
                // Built once; its close icon runs OnCloseClicked.
                var button = new RackTabButton(GetTitle(), _viewMode);
                button.IconClicked = OnCloseClicked;
                _button = button;
            }
            return _button;
        }

        public View GetContentView()
        {
            if (_view == null)
            {
                // Created on first request and subscribed so OnViewUpdated runs on view changes.
                _view = new RackViewHost(_source, _viewMode);
                _view.updateTracker.AddAction(OnViewUpdated, 0);
            }
            return _view;
        }

        private void RemoveFromOwner()
        {
            _owner.RemoveItem(this);
        }

        private void OnViewUpdated()
        {
            // Moves the wiringBatchEnded subscription from the old source to the rack the view now
            // shows, which can be null.
            if (_source != null)
            {
                _source.wiringBatchEnded.RemoveAction(RemoveFromOwner);
            }

            _source = _view.GetCurrentRack();
            _viewMode = _view.GetViewMode();

            if (_source != null)
            {
                _source.wiringBatchEnded.AddAction(RemoveFromOwner, 0);
            }

            _button?.ApplyViewMode(_viewMode);
            // The title is refreshed only when the view has a current rack, since GetTitle reads
            // the source.
            if (_view.GetCurrentRack() != null)
            {
                _button.Text = GetTitle();
            }

            var splitView = _owner?.SuperviewOfType<SplitRackView>();
            // Lets the split view update its active rack view and plugin editor after this tab's
            // content changes.
            splitView?.UpdateActiveRackView();
            splitView?.UpdateActivePluginEditor();
        }

        public View GetHeaderView()
        {
            return _view.GetTrackerView();
        }

        public void Refresh()
        {
        }

        void IPersistableTab.RestoreState(JsonObjectMap state)
        {
            // Rack state is attached to and detached from the view itself; nothing happens before
            // the view exists.
            _view?.AttachViewContext(state);
        }

        void IPersistableTab.SaveState(JsonObjectMap state)
        {
            _view?.DetachViewContext(state);
        }

        private void OnCloseClicked()
        {
            // Closing a song tab when the song's custom object count is 1 runs a main-window
            // command instead of removing the tab.
            if (_source.IsSong() && _source.GetCustomObjectCount() == 1)
            {
                MainWindow2.Instance.GetMainCommandTarget().ExecuteCommand(StringDecoder.GetString(1410003003), null);
                return;
            }

            var owner = _owner;
            // Selects the previous index before removing, so the panel still has a selection.
            owner.SelectIndex(owner.GetSelectedIndex() - 1);
            _owner.RemoveItem(this);
        }

        internal sealed class RackTabButton : SelectionPanel.HoverIconButton
        {
            public RackTabButton(string title, RackViewMode viewMode) : base(title)
            {
                ApplyViewMode(viewMode);
                SetHasIcon(true);
            }

            /// <summary>
            /// Maps each of the three concrete modes to a theme class. Any other value, such as
            /// Any, throws InvalidOperationException, so rack tabs must be built with a concrete
            /// mode.
            /// </summary>
            public void ApplyViewMode(RackViewMode viewMode)
            {
                string themeClass;
                switch (viewMode)
                {
                    case RackViewMode.Table:
                        themeClass = StringDecoder.GetString(1409975390);
                        break;
                    case RackViewMode.Wiring:
                        themeClass = StringDecoder.GetString(1409975420);
                        break;
                    case RackViewMode.Bindings:
                        themeClass = StringDecoder.GetString(1409975457);
                        break;
                    default:
                        throw new InvalidOperationException();
                }
                ThemeClass = themeClass;
            }

            protected override void OnContextMenu(PointerKind kind, View view, Vector? position)
            {
                // Offers five command entries and a Close entry. Close runs IconClicked, the same
                // path as the close icon. Without a position the menu opens at (10, 10).
                var menu = new Menu(null);
                menu.InitItems = new ReadOnlyArray<MenuBase>(new MenuBase[]
                {
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409975310), null), StringDecoder.GetString(1409975326)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409975351), null), StringDecoder.GetString(1409975366)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409975767), null), StringDecoder.GetString(1409975789)),
                    new MenuSeparator(),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1410044437), null), StringDecoder.GetString(1409975492)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409975516), null), StringDecoder.GetString(1409975549)),
                    new MenuSeparator(),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409995408), null), null) { Clicked = OnCloseMenuItemClicked },
                });
                TrackPopupMenu(menu, position ?? new Vector(10, 10), kind);
            }

            private void OnCloseMenuItemClicked(MenuItem item)
            {
                IconClicked?.Invoke();
            }
        }
    }

    /// <summary>
    /// A tab showing a plugin editor
    /// </summary>
    private sealed class PluginTab : IPanelController, IPluginView, IRackSourceProvider
    {
        /// <summary>
        /// The constructor subscribes OnRunModeChanged to the event from _plugin.GetIcon().
        /// Building the editor, or OnActivated without an editor, removes that subscription.
        /// </summary>
        private RackTabsPanel _owner;
        private PluginEditorView _editor;
        private PluginHost _plugin;
        private Button _button;

        public PluginTab(PluginHost plugin)
        {
            _plugin = plugin;
            _plugin.GetIcon().AddAction(OnRunModeChanged, 0);
        }

        private void OnRunModeChanged()
        {
            // A run mode back at its default value closes the tab.
            if (_plugin.GetCurrentRunMode() == default)
            {
                SetExpanded(false);
            }
        }

        public PluginHost GetPlugin()
        {
            return _plugin;
        }

        public RackDocument GetRackSource()
        {
            return _plugin?.GetDocument();
        }

        public void Show()
        {
            _owner.SelectItem(this);
            _owner.TakeFocus(true);
            ((Window)_owner.ContainingWindow).Activate();
        }

        public void SetExpanded(bool expanded)
        {
            // When closing the selected tab, selection first steps to the previous index. After
            // that, any owned tab is removed, whatever value 'expanded' has.
            if (_owner != null && !expanded && _owner.GetSelectedItem() == this)
            {
                var owner = _owner;
                owner.SelectIndex(owner.GetSelectedIndex() - 1);
            }

            if (_owner != null)
            {
                _owner.RemoveItem(this);
            }
        }

        bool IPanelController.IsVisible()
        {
            return true;
        }

        void IPanelController.SetTitle(string title)
        {
            // The title is applied only once the button exists; the other panel-controller calls
            // do nothing.
            if (_button != null)
            {
                _button.Text = title;
            }
        }

        void IPanelController.SetSize(double x, double y)
        {
        }

        void IPanelController.Toggle()
        {
        }

        void IPanelController.Hide()
        {
        }

        public void OnActivated()
        {
            // If an editor exists, it is unbound and dropped; otherwise the run-mode subscription
            // is removed. Either way the subscription ends up removed, since GetContentView drops
            // it when building the editor.
            if (_editor != null)
            {
                _editor.Unbind();
                _editor = null;
                return;
            }
            _plugin.GetIcon().RemoveAction(OnRunModeChanged);
        }

        public void OnMessage(SelectionPanel owner)
        {
            // The cast means plugin tabs must live in a RackTabsPanel.
            _owner = (RackTabsPanel)owner;
        }

        public Button GetActionButton()
        {
            if (_button == null)
            {
                var button = new PluginTabButton(_plugin.GetDisplayName());
                button.IconClicked = OnCloseClicked;
                _button = button;
            }
            return _button;
        }

        public View GetContentView()
        {
            if (_editor == null)
            {
                // The run-mode subscription is dropped when the editor is created, so the tab no
                // longer closes itself on run-mode changes after that.
                _plugin.GetIcon().RemoveAction(OnRunModeChanged);
                _editor = new PluginEditorView(this, _plugin, false);
            }
            return _editor;
        }

        public void Refresh()
        {
        }

        private void OnCloseClicked()
        {
            SetExpanded(false);
        }

        internal sealed class PluginTabButton : SelectionPanel.HoverIconButton
        {
            public PluginTabButton(string title) : base(title)
            {
                SetHasIcon(true);
                // Plugin tab buttons use a single theme class, unlike rack tab buttons, which
                // follow the view mode.
                ThemeClass = StringDecoder.GetString(1409975725);
            }

            protected override void OnContextMenu(PointerKind kind, View view, Vector? position)
            {
                var menu = new Menu(null);
                menu.InitItems = new ReadOnlyArray<MenuBase>(new MenuBase[]
                {
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409975767), null), StringDecoder.GetString(1409975789)),
                    new MenuSeparator(),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409975310), null), StringDecoder.GetString(1409975326)),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409975351), null), StringDecoder.GetString(1409975366)),
                    new MenuSeparator(),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409995408), null), null) { Clicked = item => IconClicked?.Invoke() },
                });
                TrackPopupMenu(menu, position ?? new Vector(10, 10), kind);
            }
        }
    }

    // A tab showing a rack, as the main view finds and shows it
    public interface IRackItem
    {
        RackDocument GetRackSource();
        RackViewMode GetViewMode();
        bool IsActive();
        RackViewHost Activate2();
    }

    /// <summary>
    /// Implemented by rack, show notes and plugin tabs; GetActiveRackSource reads it from the
    /// selected tab.
    /// </summary>
    private interface IRackSourceProvider
    {
        RackDocument GetRackSource();
    }

    /// <summary>
    /// Implemented by the set list grid, show notes and rack tabs. It is called in bulk by
    /// SaveTabStates and RestoreTabStates, and per tab on selection changes.
    /// </summary>
    private interface IPersistableTab
    {
        void RestoreState(JsonObjectMap state);
        void SaveState(JsonObjectMap state);
    }
}
