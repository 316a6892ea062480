/*
 * Hosts the tabbed panel for the song or rack currently shown. It holds the Show Notes, Routing
 * and Bindings tabs, plus one closable tab per docked plugin editor, with solo, eject, set-list,
 * zoom and routing-view buttons around them. SetCurrentRack is the hub: it saves and restores
 * per-rack view state, points the three sub-panels at the rack, rewires rack and host event
 * handlers, and switches the toolbar between song and rack layouts. Commands reach the panel
 * through a CommandDispatcher built over this object, which routes the attributed handlers to the
 * current rack. Plugin tabs live in _pluginViews and are re-sorted whenever one is added or object
 * indices change.
 */
using Cantabile.Dialogs;
using Cantabile.Racks;
using DarkView;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Topten.GuiKit;
using Cantabile.Gui.Controls;
using Topten.JsonKit;
using static Cantabile.Translation;

namespace Cantabile
{
    /// <summary>
    /// Most command handlers below act on _rack. The fixed tab order built in the constructor (Show
    /// Notes, Routing, Bindings) must match TabIndex, because tabs are selected by casting that
    /// enum to an index.
    /// </summary>
    public class RackPanel : TabbedPanel, IProvideCommandTarget, IViewWithBindingLocation, IViewWithBindingTarget
    {
        /// <summary>
        /// Key code passed to Keyboard.IsKeyPressed. A Ctrl-click on the solo button toggles only
        /// this host instead of soloing it exclusively.
        /// </summary>
        const int VK_CONTROL = 0x11;

        Button _setListButton;
        Button _ejectButton;
        SoloModeButton _soloButton;
        Button _wiringViewButton;
        Button _tableViewButton;
        Button _zoomButton;

        /// <summary>
        /// Primary host of the current Rack, or null for songs and host-less racks. Its
        /// UpdateDisplay event is subscribed only while it is held here.
        /// </summary>
        RackHost _connectedHost;
        RackBase _rack;
        /// <summary>
        /// Set by SetCurrentRack. The BackgroundRackFileChanged handler follows the background rack
        /// only while this is true.
        /// </summary>
        bool _isBackgroundRack;
        TabBar.Button _showNotesButton;
        CommandDispatcher _commandDispatcher;

        /// <summary>
        /// Every docked plugin editor site. Sites add themselves in their constructor and remove
        /// themselves in Close, and DisplayOrder uses membership here to tell plugin tabs from the
        /// fixed ones.
        /// </summary>
        List<EmbeddedPluginViewSite> _pluginViews = new List<EmbeddedPluginViewSite>();

        // Private class for a plugin tab button
        class PluginTabButton : TabBar.Button
        {
            /// <summary>
            /// closeHandler is wired to the close button, so clicking the cross runs the owning
            /// site's Close.
            /// </summary>
            public PluginTabButton(string name, View view, Action closeHandler)
                : base(name, view)
            {
                // Class name
                ThemeClass = "TabBar.PluginTab";

                // Empty-text button styled as a cross. It starts hidden, never takes focus, and is
                // made visible only by mouse presence.
                _closeButton = new Button("")
                {
                    ThemeClass = "CloseCross",
                    Width = 20,
                    Height = 22,
                    TakesFocus = false,
                    Visible = false,
                    Click = closeHandler,
                };

                // Added as a child of the tab itself, so it travels with the tab when plugin tabs
                // are re-sorted.
                SubViews.Add(_closeButton);
            }

            protected override void OnLayoutSubviews()
            {
                // Position close button
                var r = VisibleBoundsPixels;
                // The width is in device-independent units, converted to pixels and pinned to the
                // right edge. Example: on a tab 120 px wide, if DpiContent converts 20 to 30 px,
                // the button gets Left 90 and Width 30.
                var szCloseButton = DpiContent.ToPixels(_closeButton.Width);
                r.Left = r.Width - szCloseButton;
                r.Width = szCloseButton;
                _closeButton.FramePixels = r;

                // Do default processing
                base.OnLayoutSubviews();
            }

            protected override void OnMousePresenceChanged()
            {
                // Shown for any presence other than Absent, and hidden again when the mouse
                // leaves.
                _closeButton.Visible = MousePresence != Presence.Absent;
                base.OnMousePresenceChanged();
            }

            Button _closeButton;
        }


        // Private class for a plugin embedded in the rack view
        class EmbeddedPluginViewSite : IPluginEditorViewSite
        {
            /// <summary>
            /// Builds the editor view before the tab button, so Button is still null while the
            /// PluginEditorView constructor runs. The order of registration, activation and sorting
            /// below matters.
            /// </summary>
            public EmbeddedPluginViewSite(RackPanel owner, Plugin plugin, bool activate)
            {
                Owner = owner;

                View = new PluginEditorView(this, plugin, false);

                Button = new PluginTabButton(plugin.Name, View, Close);

                owner.TabBar.CenterContainer.SubViews.Add(Button);

                // Registered before SortPluginButtons runs. That method returns early on an empty
                // list, and DisplayOrder ranks only registered buttons after the fixed tabs.
                Owner._pluginViews.Add(this);

                // Activate it
                if (activate)
                    Activate();

                // Flag it as docked and open
                plugin.GuiEditorDocked = true;
                plugin.GuiEditorOpen = true;

                // Re-sort plugin buttons to work around default side effect of adding it to the end
                owner.SortPluginButtons();
            }

            /// <summary>
            /// Button, Owner and View are set once in the constructor.
            /// </summary>
            public TabBar.Button Button { get; private set; }
            public RackPanel Owner { get; private set; }
            public PluginEditorView View { get; private set; }

            /// <summary>
            /// Derived from the view, so it always matches the plugin the view holds.
            /// </summary>
            public Plugin Plugin => View.Plugin;

            /// <summary>
            /// Turns off zoom on the enclosing RacksContainer, selects this tab, then brings the
            /// containing window forward. It assumes the panel sits inside a RacksContainer and a
            /// Window.
            /// </summary>
            public void Activate()
            {
                Owner.SuperviewOfType<RacksContainer>().RacksZoomed = false;
                Owner.TabBar.SelectedTab = Button;

                ((Window)Owner.ContainingWindow).Activate();
            }

            /// <summary>
            /// Marks the editor closed, moves the selection away if this tab is showing,
            /// disconnects the plugin from the view, then removes the tab and deregisters the site.
            /// </summary>
            public void Close()
            {
                // Undock it
                Plugin.GuiEditorOpen = false;

                // If the plugin editor is selected get back to tracks / lines
                if (Owner.TabBar.SelectedTab == Button)
                {
                    // Find the most recent other plugin tab
                    TabBar.Button newTab = null;
                    // Tab tags hold the tick count stamped when each tab was selected (see
                    // SelectedTabChanged). Tabs never selected keep a non-uint tag and are
                    // skipped. Example: other tabs tagged 500 and 900 lead to the 900 one being
                    // chosen.
                    uint newTime = 0;
                    foreach (var tb in Owner.CenterContainer.SubViews.OfType<TabBar.Button>())
                    {
                        if (tb == Button)
                            continue;

                        if (tb.Tag is uint u && u > newTime)
                        {
                            newTab = tb;
                            newTime = u;
                        }
                    }

                    // Switch to the new tab
                    if (newTab != null)
                    {
                        Owner.TabBar.SetSelectedTab(newTab, true);
                    }
                    else
                    {
                        // Switch to the routing page
                        Owner.ActivateAndFocusTab(TabIndex.Routing);
                    }
                }

                // Disconnect the plugin
                View.DisconnectPlugin();

                // Remove the tab
                Button.RemoveFromSuperview();
                Owner._pluginViews.Remove(this);
            }



            #region IPluginEditorViewSite
            /// <summary>
            /// Always reports docked, since this site only places editors inside the rack panel's
            /// tab bar.
            /// </summary>
            bool IPluginEditorViewSite.IsDocked()
            {
                return true;
            }

            /// <summary>
            /// Button is null if the view calls this from its own constructor, because the site
            /// creates the view before the tab button.
            /// </summary>
            void IPluginEditorViewSite.UpdateTitle(string name)
            {
                if (Button != null)
                    Button.Text = name;
            }

            /// <summary>
            /// This and the two members below do nothing for the docked site.
            /// </summary>
            void IPluginEditorViewSite.AdjustFrameSize(double dx, double dy)
            {
            }

            void IPluginEditorViewSite.ResizeFrame()
            {
            }

            void IPluginEditorViewSite.SaveLayout()
            {
            }
            #endregion
        }

        /// <summary>
        /// Builds the left, centre and right tab-bar containers and selects the Routing tab. It
        /// then creates the command dispatcher and hooks app-level events for the background rack
        /// and object re-indexing.
        /// </summary>
        public RackPanel()
        {
            Width = -1;
            Height = -1;
            MinHeight = 100;

            // Create the top bar
            TabBar.LeftContainer = new LinearLayout(Orientation.Horizontal)
            {
                Gravity = Gravity.Center | Gravity.Top,
                Padding = new EdgeInsets(0, 0, 10, 0),
                InitSubViews =
                {
                    (_setListButton = new Button("")
                    {
                        ThemeClass = "SetListGridButton",
                        Width = 28,
                        Height = -1,
                        TakesFocus = false,
                        Click = () =>
                        {
                            // Runs through the main window's command target; this class has no
                            // handler for view.toggleSetListGrid.
                            MainWindow.Instance.GetMainCommandTarget().ExecuteCommand("view.toggleSetListGrid", null);
                        },
                        Gone = !Edition.Has(Feature.ViewSetListGrid),
                        TooltipInfo = new CantabileTooltipInfo(T("Set List Grid"), T("Show the set list in a large grid view.")),
                        Tag = new BindingPoints(new long[] { 23 }),
                    }),
                    (_ejectButton = new TabBar.EjectButton()
                    {
                        Click = () =>
                        {
                            // Leaves the current rack through the enclosing RacksContainer.
                            // SetCurrentRack shows this button only while a rack, not a song, is
                            // current.
                            SuperviewOfType<RacksContainer>().PopRack();
                        },
                        Gone = true,
                    }),

                    (_soloButton = new SoloModeButton()
                    {
                        TabStop = false,
                        TakesFocus = false,
                        SoloState = SoloState.Off,
                        Click = () =>
                        {
                            // Toggle solo state of child rack/lineset
                            if (_connectedHost != null)
                            {
                                // Ctrl-click flips only this host's solo flag. A plain click calls
                                // the owner's SetSoloExclusive with the inverted current state.
                                if (Keyboard.IsKeyPressed(VK_CONTROL))
                                {
                                    _connectedHost.Solo = !_connectedHost.Solo;
                                }
                                else
                                {
                                    _connectedHost.Owner.SetSoloExclusive(_connectedHost, !_connectedHost.Solo);
                                }
                            }
                        },
                        TooltipInfo = new CantabileTooltipInfo(T("Solo"), T("Solo this rack")),
                        Tag = new BindingPoints(new long[] { 1, 2 })
                    }),
                },
            };


            // Create the tab view
            TabBar.CenterContainer = new LinearLayout(Orientation.Horizontal)
            {
                InitSubViews =
                {
                    (_showNotesButton = new TabBar.Button(T("Show Notes"), ShowNotesPanel = new ShowNotesPanel())
                    {
                        Gone = !Edition.Has(Feature.FileSongShowNotes),
                        TooltipInfo = new CantabileTooltipInfo(T("Show Notes"), T("Displays useful information during performance - text notes, reminders, images etc...")),
                        Tag = new BindingPoints(new long[] { 2, 5 }),
                    }),

                    (new TabBar.Button(T("Routing"), RoutingPanel = new RoutingPanel())
                    {
                        TooltipInfo = new CantabileTooltipInfo(T("Routing"), T("The routing panel is used load objects (eg: Plugins) and create audio and MIDI routes between them.")),
                        Tag = new BindingPoints(new long[] { 3, 5 }),
                    }),

                    (new TabBar.Button(T("Bindings"), BindingsPanel = new BindingsPanel() )
                    {
                        Gone = !Edition.Has(Feature.Bindings),
                        TooltipInfo = new CantabileTooltipInfo(T("Bindings"), T("Create connections between objects.  eg: control a plugin parameter using a MIDI CC.")),
                        Tag = new BindingPoints(new long[] { 4 }),
                    })
                },
            };



            // Create the right hand top bar
            TabBar.RightContainer = new LinearLayout(Orientation.Horizontal)
            {
                Gravity = Gravity.Center | Gravity.Bottom,
                Padding = new EdgeInsets(10, 0, 0, 0),
                InitSubViews =
                {
                    (_tableViewButton = new Button("")
                    {
                        ThemeClass = "TableViewButton",
                        Width = 28,
                        Height = -1,
                        TakesFocus = false,
                        Click = () =>
                        {
                            // Takes focus on this panel before running the command through the
                            // main window's command target; the wiring button below does the same.
                            this.TakeFocus(true);
                            MainWindow.Instance.GetMainCommandTarget().ExecuteCommand("view.routingViewTable", null);
                        },
                        StateChecked = true,
                        TooltipInfo = new CantabileTooltipInfo(T("Table View"), T("Show routings as a table."))
                    }),
                    (_wiringViewButton = new Button("")
                    {
                        ThemeClass = "WiringViewButton",
                        Width = 28,
                        Height = -1,
                        TakesFocus = false,
                        Click = () =>
                        {
                            this.TakeFocus(true);
                            MainWindow.Instance.GetMainCommandTarget().ExecuteCommand("view.routingViewWiring", null);
                        },
                        TooltipInfo = new CantabileTooltipInfo(T("Wiring View"), T("Show routings as wiring diagram."))
                    }),
                    (_zoomButton = new Button("")
                    {
                        TakesFocus = false,
                        ThemeClass = "MaximizeRackButton",
                        Width = 28,
                        Height = -1,
                        Click =
                        () =>
                        {
                            // Zoom state lives on the RacksContainer. The button's checked look is
                            // set separately through UpdateZoomButton.
                            var racksContainer = SuperviewOfType<RacksContainer>();
                            racksContainer.RacksZoomed = !racksContainer.RacksZoomed;
                        },
                        TooltipInfo = new CantabileTooltipInfo(T("Maximize Rack"), T("Maximizes this rack view.")),
                        Gone = true,
                    })
                },
            };

            // With no rack yet, this leaves the zoom button unchecked and the table-view button
            // selected.
            UpdateZoomButton(false);

            // Overwrites button.Tag with the selection tick count, which the plugin site's Close
            // reads to pick the most recently used tab. The table and wiring toggles appear only
            // for the Routing tab.
            TabBar.SelectedTabChanged += (button, index) =>
            {
                // Remember when the tab was selected
                button.Tag = Timer.TickCount;

                // Show or hide routing panel specific button
                ShowRoutingButtons(button.ContentView == RoutingPanel);
            };

            // Select the routing tab
            TabBar.SelectedTab = TabBar.FindTabOfType<RoutingPanel>();

            // Dispatcher over this panel; GetCommandTarget returns it for every id.
            _commandDispatcher = new CommandDispatcher(this);


            // Monitor the background rack and show it if we're supposed to be showing it and it changes
            CantabileApp.Instance.BackgroundRackFileChanged += () =>
            {
                // Followed only while the background rack is the one shown. If the background rack
                // has been cleared, this falls back to the song.
                if (_isBackgroundRack)
                {
                    // Switch to it
                    if (CantabileApp.Instance.BackgroundRack != null)
                        SetCurrentRack(CantabileApp.Instance.BackgroundRack);
                    else
                        SetCurrentRack(CantabileApp.Instance.Song);
                }
            };

            // Double-clicking the tab bar acts as the zoom button, but only while that button is
            // visible, which SetCurrentRack allows for racks.
            TabBar.DoubleClick += () =>
            {
                if (_zoomButton.Visible)
                    _zoomButton.Click();
            };

            // Object indices feed plugin sort orders, so plugin tabs are re-sorted when they
            // change.
            CantabileApp.Instance.ObjectIndiciesChanged += SortPluginButtons;
        }

        protected override View FindViewToTakeFocus()
        {
            return base.FindViewToTakeFocus();
        }

        /// <summary>
        /// Hides both routing-view toggles unless show is true.
        /// </summary>
        void ShowRoutingButtons(bool show)
        {
            _tableViewButton.Gone = !show;
            _wiringViewButton.Gone = !show;
        }

        /// <summary>
        /// Returns early with no plugin tabs, leaving the fixed tabs as built. The comparator
        /// subtracts DisplayOrder values: fixed tabs rank by current index, plugins rank after
        /// them.
        /// </summary>
        void SortPluginButtons()
        {
            if (_pluginViews.Count == 0)
                return;

            // Sort the buttons on the tab bar
            TabBar.CenterContainer.SortSubViews((a, b) => DisplayOrder(a) - DisplayOrder(b));
        }

        /// <summary>
        /// Reuses an existing site for the same plugin and activates it only if asked. Otherwise
        /// the new site registers itself, adds its tab and optionally activates, so the instance
        /// needs no storing here.
        /// </summary>
        public void AddPluginView(Plugin plugin, bool activate = true)
        {
            // Check if already open
            var site = _pluginViews.FirstOrDefault(x => x.Plugin == plugin);
            if (site != null)
            {
                if (activate)
                    site.Activate();
                return;
            }

            new EmbeddedPluginViewSite(this, plugin, activate);
        }


        /// <summary>
        /// The table button is selected unless a rack is current and set to view as a routing
        /// diagram; with no rack, the table button is selected.
        /// </summary>
        public void UpdateRoutingViewButtons()
        {
            bool bRoutingDiagram = _rack != null && _rack.ViewAsRoutingDiagram;
            _tableViewButton.StateSelected = !bRoutingDiagram;
            _wiringViewButton.StateSelected = bRoutingDiagram;
        }

        /// <summary>
        /// Also refreshes the routing-view buttons, so both are updated together.
        /// </summary>
        public void UpdateZoomButton(bool zoomed)
        {
            _zoomButton.StateChecked = zoomed;
            UpdateRoutingViewButtons();
        }

        /// <summary>
        /// Raw tab-bar index, covering the three fixed tabs first and any plugin tabs after them.
        /// </summary>
        public int SelectedTab
        {
            get
            {
                return TabBar.SelectedTabIndex;
            }
            set
            {
                TabBar.SelectedTabIndex = value;
            }
        }

        /// <summary>
        /// Sets the eject button's text to the display name, plus a bullet for a modified
        /// non-embedded Rack. Example: "Drums" with unsaved changes shows "Drums •". Nothing
        /// changes when _rack is null.
        /// </summary>
        void UpdateRackTitle()
        {
            if (_rack != null)
            {
                string s = _rack.DisplayName;
                if (_rack is Rack r)
                {
                    if (!r.IsEmbedded && r.Modified)
                        s = s + " •";
                }

                _ejectButton.Text = s;
            }
        }

        /// <summary>
        /// Moves the UpdateDisplay subscription from the old host to the new primary host, then
        /// refreshes the solo button. Songs and racks without a primary host leave the button Off.
        /// </summary>
        void OnPrimaryHostChanged()
        {
            if (_connectedHost != null)
            {
                _connectedHost.UpdateDisplay -= UpdateSoloButton;
            }

            _connectedHost = null;
            if (_rack is Rack rack)
            {
                if (rack.PrimaryHost != null)
                {
                    _connectedHost = rack.PrimaryHost;
                    _connectedHost.UpdateDisplay += UpdateSoloButton;
                }
            }

            UpdateSoloButton();
        }

        /// <summary>
        /// Mirrors the host's solo state, or Off when there is no host.
        /// </summary>
        void UpdateSoloButton()
        {
            if (_connectedHost != null)
            {
                _soloButton.SoloState = _connectedHost.SoloState;
            }
            else
            {
                _soloButton.SoloState = SoloState.Off;
            }
        }

        /// <summary>
        /// Order matters here. The outgoing rack's view state is saved and its handlers removed
        /// before _rack changes. The sub-panels are retargeted before saved view state is applied
        /// to them. The toolbar layout is set before the solo and routing buttons refresh. In live
        /// mode, view state is neither saved nor restored. Null is accepted and gives the song
        /// layout with no handlers attached.
        /// </summary>
        public void SetCurrentRack(RackBase value)
        {
            // Save view state
            if (_rack != null && !MainWindow.Instance.IsLiveMode())
            {
                // Stored on the rack as an opaque object and cast back to ViewState on restore.
                _rack.ViewState = new ViewState()
                {
                    RoutingPanel = RoutingPanel.ViewState,
                    BindingsPanel = BindingsPanel.ViewState,
                    ActiveTab = (TabIndex)TabBar.SelectedTabIndex,
                };

                _rack.ModifiedChanged -= UpdateRackTitle;
                _rack.DisplayNameChanged -= UpdateRackTitle;
                _rack.ViewAsRoutingDiagramChanged -= UpdateRoutingViewButtons;
                if (_rack is Rack oldRack)
                {
                    oldRack.PrimaryHostChanged -= OnPrimaryHostChanged;
                }
            }

            // New rack
            _rack = value;
            // Reference comparison with the app's background rack at the moment of switching.
            _isBackgroundRack = _rack == CantabileApp.Instance.BackgroundRack;

            ShowNotesPanel.RackBase = _rack;
            RoutingPanel.RackBase = _rack;
            BindingsPanel.RackBase = _rack;

            // Restore view state
            if (_rack != null && _rack.ViewState != null && !MainWindow.Instance.IsLiveMode())
            {
                var s = (ViewState)_rack.ViewState;
                RoutingPanel.ViewState = s.RoutingPanel;
                BindingsPanel.ViewState = s.BindingsPanel;
                // Index taken from the saved TabIndex. For racks, a restored Show Notes index 0 is
                // moved to Routing below.
                SelectedTab = (int)s.ActiveTab;
            }

            // Setup
            if (_rack != null)
            {
                // Subscribed only after the new rack is assigned, so every handler reads the new
                // _rack.
                _rack.ModifiedChanged += UpdateRackTitle;
                _rack.DisplayNameChanged += UpdateRackTitle;
                _rack.ViewAsRoutingDiagramChanged += UpdateRoutingViewButtons;
                if (_rack is Rack rack)
                {
                    rack.PrimaryHostChanged += OnPrimaryHostChanged;
                }
            }

            // What kind is it
            if (_rack != null && _rack.IsRack)
            {
                // Rack layout: the eject button shows the title, set-list and Show Notes are
                // hidden, and zoom is available. Show Notes (index 0) isn't offered for racks, so
                // a selection there moves to Routing, and any tip panels are removed.
                UpdateRackTitle();
                TabBar.StateAlternate = true;
                _ejectButton.Gone = false;
                _setListButton.Gone = true;
                _zoomButton.Gone = false;
                _showNotesButton.Gone = true;
                if (SelectedTab == 0)
                    SelectedTab = 1;

                // Remove any tip panels
                AllSubViews(false).OfType<TipPanel>().ToList().ForEach(x => x.RemoveFromSuperview());
            }
            else
            {
                // Song or null layout: Show Notes visibility goes back to the edition check.
                TabBar.StateAlternate = false;
                _ejectButton.Gone = true;
                _setListButton.Gone = false;
                _zoomButton.Gone = true;
                _showNotesButton.Gone = !Edition.Has(Feature.FileSongShowNotes);
            }

            // Called after the subscriptions, so the solo button tracks the new rack's primary
            // host.
            OnPrimaryHostChanged();
            UpdateRoutingViewButtons();
        }

        /// <summary>
        /// The setter runs the full SetCurrentRack switch.
        /// </summary>
        public RackBase RackBase
        {
            get { return _rack; }
            set { SetCurrentRack(value); }
        }

        public ShowNotesPanel ShowNotesPanel { get; private set; }

        /// <summary>
        /// Serialized under "routingPanel". The getter always yields RoutingPanel's table panel,
        /// and the setter discards any assignment.
        /// </summary>
        [Json("routingPanel", KeepInstance = true)]
        public TablePanel TablePanel
        {
            get
            {
                return RoutingPanel.TablePanel;
            }
            private set
            {
            }
        }

        public RoutingPanel RoutingPanel { get; private set; }

        /// <summary>
        /// Serialized under "bindingsPanel", alongside the table panel.
        /// </summary>
        [Json("bindingsPanel", KeepInstance = true)]
        public BindingsPanel BindingsPanel { get; private set; }


        /// <summary>
        /// Loops until it gets a usable name or a cancel. Cancel returns null. A name without the
        /// .cantabileRack extension (checked ignoring case) or a rack already open brings the
        /// prompt back. Choosing the current file returns currentName unchanged. The racks folder
        /// is created if missing before the dialog opens.
        /// </summary>
        string PromptRackFileName(string currentName)
        {
            var dlg = new FileDialog()
            {
                LoadFileTypes = new[] { T("Rack Files"), "*.cantabileRack" },
                FileName = currentName,
                Directory = Utils.Folder.EnsureExists(CantabileApp.Instance.RacksFolder),
            };

            while (true)
            {
                if (!dlg.PromptSave())
                    return null;

                if (!dlg.FileName.EndsWith(".cantabileRack", StringComparison.CurrentCultureIgnoreCase))
                {
                    MessageBox.Error("Rack files must be saved with a .cantabileRack file extension");
                    continue;
                }

                // Checked before the already-open test, which could otherwise also match the
                // current rack while it is loaded.
                if (RackManager.IsSameFile(dlg.FileName, currentName))
                    return currentName;

                if (CantabileApp.Instance.RackManager.Get<Rack>(dlg.FileName) != null)
                {
                    MessageBox.Error("Rack is already open and can't be overwritten");
                    continue;
                }

                break;
            }

            return dlg.FileName;
        }





        /// <summary>
        /// Hides the set list grid, selects the tab by casting TabIndex into the fixed tab order,
        /// then takes focus on this panel.
        /// </summary>
        public void ActivateAndFocusTab(TabIndex index)
        {
            SuperviewOfType<MainWindowView>().SetListGridVisible = false;
            TabBar.SelectedTabIndex = (int)index;

            // Take focus
            TakeFocus(false);
        }

        /// <summary>
        /// Values 0, 1 and 2 are the positions of the fixed tabs created in the constructor.
        /// </summary>
        public enum TabIndex
        {
            ShowNotes,
            Routing,
            Bindings,
        }


        // Save view state
        // (not accessed via public API)
        class ViewState
        {
            /// <summary>
            /// Opaque states from each sub-panel, handed back unchanged on restore.
            /// </summary>
            public object RoutingPanel;
            public object BindingsPanel;
            public TabIndex ActiveTab;
        }


        /// <summary>
        /// Ignores id; every lookup gets this panel's dispatcher.
        /// </summary>
        public ICommandTarget GetCommandTarget(string id)
        {
            return _commandDispatcher;
        }


        /// <summary>
        /// Dispatches on the lowercased extension of the path after any shell id is stripped. Each
        /// branch inserts a new plugin into _rack and returns it. Unknown extensions return null
        /// without a message, and any exception is shown in a message box and also yields null.
        /// Requires a current rack.
        /// </summary>
        public object InsertFile(string filename)
        {
            try
            {
                // Work out the insertion method
                string ext = Path.GetExtension(Core.PluginUtils.StripShellId(filename)).ToLower();
                switch (ext)
                {
                    case ".vst":
                    case ".dll":
                    case ".vst3":
                        {
                            // Load the plugin
                            var pi = CantabileApp.Instance.PluginDatabase.Everything.FirstOrDefault(x => x.Path == filename);
                            // Prefers the database name for the exact path, falling back to the
                            // file name. Example: "Synth.dll" missing from the database gives
                            // "Synth".
                            var name = pi?.Name ?? Path.GetFileNameWithoutExtension(filename);

                            var plugin = new Plugin()
                            {
                                PluginPath = filename,
                                RunMode = RunMode.Processor,
                            };
                            plugin.Name = _rack.MakeUniquePluginName(name, plugin.PluginId);
                            plugin.DisplayExpanded = true;
                            // Loaded before routing so that PluginInfo.Category can be read. A
                            // failed load becomes an exception caught below.
                            plugin.LoadPlugin();
                            if (plugin.IsFailed)
                                throw new InvalidOperationException(plugin.FailedMessage);

                            // Work out default routes
                            var so = new RoutableObjectSet();
                            so.Objects.Add(plugin);
                            // The set holds only this plugin, and an Instrument category sets the
                            // instrument flag for its default routes.
                            _rack.CreateDefaultRoutes(so, plugin, plugin.PluginInfo.Category == Core.PluginCategory.Instrument, true);

                            // Insert it
                            _rack.ImportObjects(so, -1);

                            return plugin;
                        }

                    case ".fxb":
                    case ".fxp":
                    case ".cantabilefxb":
                        {
                            // Read the file
                            var data = File.ReadAllBytes(filename);

                            // Extract the plugin ID and find the plugin
                            var pluginId = Core.PluginUtils.ExtractPluginID(data);
                            // Formats the plugin ID as 8 uppercase hex digits and compares it,
                            // ignoring case, with database ids. Example: 0x00ABCDEF becomes
                            // "00ABCDEF".
                            var pluginInfo = CantabileApp.Instance.PluginDatabase.Everything.FirstOrDefault(x => string.Compare(x.Id, string.Format("{0:X8}", pluginId), true) == 0);
                            if (pluginInfo == null)
                                throw new InvalidOperationException(string.Format(T("Unable to load preset/bank as it references an unknown plugin ID: 0x{0:X8}"), pluginId));

                            // Insert the plugin
                            var plugin = new Plugin()
                            {
                                PluginPath = pluginInfo.Path,
                                PluginData = Utils.Compression.Compress(data),
                                RunMode = RunMode.Processor,
                            };
                            // The whole file was stored, compressed, as PluginData above. Unlike
                            // the program and bank branches, no restore step follows insertion.
                            plugin.Name = _rack.MakeUniquePluginName(pluginInfo.Name, plugin.PluginId);
                            _rack.InsertObject(-1, plugin);

                            return plugin;
                        }


                    case ".cantabileprogram":
                        {
                            // Parse file
                            var ps = Json.ParseFile<Plugin.ProgramState>(filename);

                            // Find plugin
                            var pluginInfo = CantabileApp.Instance.PluginDatabase.Everything.FirstOrDefault(x => string.Compare(x.Id, ps.PluginId, true) == 0);
                            if (pluginInfo == null)
                                throw new InvalidOperationException(string.Format(T("Unable to load preset/bank as it references an unknown plugin ID: {0}"), ps.PluginId));

                            // Insert the plugin
                            var plugin = new Plugin()
                            {
                                PluginPath = pluginInfo.Path,
                                RunMode = RunMode.Processor,
                            };
                            plugin.Name = _rack.MakeUniquePluginName(pluginInfo.Name, plugin.PluginId);
                            _rack.InsertObject(-1, plugin);
                            // Program state is applied only after the plugin is in the rack.
                            plugin.RestoreProgramState(ps);

                            return plugin;
                        }

                    case ".cantabilebank":
                        {
                            // Parse file
                            var pd = Json.ParseFile<Plugin.BankState>(filename);
                            // Upper-cased, which is the form the error message shows; the lookup
                            // itself ignores case.
                            pd.PluginId = pd.PluginId.ToUpperInvariant();

                            // Find plugin
                            var pluginInfo = CantabileApp.Instance.PluginDatabase.Everything.FirstOrDefault(x => string.Compare(x.Id, pd.PluginId, true) == 0);
                            if (pluginInfo == null)
                                throw new InvalidOperationException(string.Format(T("Unable to load preset/bank as it references an unknown plugin ID: {0}"), pd.PluginId));

                            // Insert the plugin
                            var plugin = new Plugin()
                            {
                                PluginPath = pluginInfo.Path,
                                RunMode = RunMode.Processor,
                            };
                            plugin.Name = _rack.MakeUniquePluginName(pluginInfo.Name, plugin.PluginId);
                            _rack.InsertObject(-1, plugin);
                            plugin.RestoreBankState(pd);

                            return plugin;
                        }
                }

            }
            catch (Exception ex)
            {
                // Reports the failure, then falls through to return null.
                MessageBox.Error(ex.Message);
            }

            return null;
        }




        // Handle an undo change
        [CommandState("edit.undo")]
        CommandState onCommandStateUndo()
        {
            // Disabled with no rack or nothing to undo; otherwise returns the default
            // CommandState.
            if (_rack == null)
                return CommandState.Disabled;
            if (!_rack.UndoManager.CanUndo)
                return CommandState.Disabled;
            return default(CommandState);
        }

        [CommandState("edit.redo")]
        CommandState onCommandStateRedo()
        {
            // Same rules as undo, applied to redo.
            if (_rack == null)
                return CommandState.Disabled;
            if (!_rack.UndoManager.CanRedo)
                return CommandState.Disabled;
            return default(CommandState);
        }

        [Command("edit.undo")]
        void onUndo()
        {
            // Undo and redo act on the current rack's own history.
            _rack.UndoManager.Undo(_rack);
        }

        [Command("edit.redo")]
        void onRedo()
        {
            _rack.UndoManager.Redo(_rack);
        }

        [CommandText("edit.undo")]
        string onCommandUndoText()
        {
            // The menu text includes the pending action's description; null when nothing can be
            // undone.
            if (_rack.UndoManager.CanUndo)
                return string.Format(T("&Undo {0}"), _rack.UndoManager.UndoDescription);
            return null;
        }

        [CommandText("edit.redo")]
        string onCommandRedoText()
        {
            if (_rack.UndoManager.CanRedo)
                return string.Format(T("&Redo {0}"), _rack.UndoManager.RedoDescription);
            return null;
        }


        [Command("insert.plugin")]
        void onInsertPlugin()
        {
            // Switches to Routing before the modal selector. A cancelled dialog inserts nothing.
            ActivateAndFocusTab(TabIndex.Routing);

            var pluginSelector = new PluginSelectorDialog(CantabileApp.Instance.PluginDatabase);
            if (!pluginSelector.DoModal())
                return;

            // Insert it
            var plugin = InsertFile(pluginSelector.SelectedFile) as Plugin;

            // Open the editor
            if (plugin != null && CantabileApp.Instance.AutoOpenPlugins)
            {
                // The editor opens only after a successful plugin insert and only when the app's
                // auto-open option is on.
                CantabileApp.Instance.OpenPluginEditor(plugin, false, null, true);
            }
        }


        /// <summary>
        /// Does nothing without a current rack. A file already hosted in this rack is refused with
        /// a message.
        /// </summary>
        public void InsertRack(string filename)
        {
            if (_rack == null)
                return;

            ActivateAndFocusTab(TabIndex.Routing);

            if (_rack.FindRackHost(filename) != null)
            {
                MessageBox.Error("You can't add the same rack twice.");
                return;
            }

            _rack.InsertRack(filename);
        }


        [CommandState("insert.existingRack")]
        [CommandState("insert.newRack")]
        CommandState onUpdateInsertNewRack()
        {
            // Enabled only for songs, so new and existing linked racks can be inserted only into a
            // song.
            if (_rack == null)
                return CommandState.Disabled;
            if (_rack.IsSong)
                return CommandState.Enabled;
            return CommandState.Disabled;
        }

        [Command("insert.embeddedRack")]
        void onInsertEmbeddedRack()
        {
            // Inserts a fresh empty Rack as an embedded rack; assumes a rack is current.
            ActivateAndFocusTab(TabIndex.Routing);

            // Generate a new rack
            var rack = new Rack();
            _rack.InsertEmbeddedRack(rack);
        }

        [Command("insert.embeddedRackFromFile")]
        void onInsertEmbeddedRackFromFile()
        {
            // Prompt for filename
            var filename = PromptOpenRackFileName();
            if (filename == null)
                return;

            ActivateAndFocusTab(TabIndex.Routing);

            // Try loading it
            try
            {
                var rack = new Rack();
                rack.Load(filename);
                // The display name is the file name without its extension, e.g.
                // "Strings.cantabileRack" gives "Strings".
                rack.DisplayName = Path.GetFileNameWithoutExtension(filename);
                _rack.InsertEmbeddedRack(rack);
            }
            catch (Exception x)
            {
                MessageBox.Error(x.Message);
            }
        }

        [Command("insert.newRack")]
        void onInsertNewRack()
        {
            // The new rack is saved to disk before insertion because InsertRack works from a file
            // name. An optional template supplies its initial content.
            try
            {
                ActivateAndFocusTab(TabIndex.Routing);

                // Create a new rack
                var dlg = new NewLinkedRackDialog2();
                if (!dlg.DoModal())
                    return;

                // Load it if template specified
                var rack = new Rack();
                if (dlg.TemplateFile != null)
                {
                    rack.Load(dlg.TemplateFile);
                }

                // Save it
                rack.Save(dlg.FileName, true);

                // Insert it
                InsertRack(dlg.FileName);
            }
            catch (Exception x)
            {
                MessageBox.Error(x.Message);
            }
        }

        /// <summary>
        /// Open dialog starting in the racks folder, returning null on cancel. Unlike the save
        /// prompt, it doesn't create the folder.
        /// </summary>
        public static string PromptOpenRackFileName()
        {
            var dlg = new FileDialog()
            {
                LoadFileTypes = new[] { T("Rack Files"), "*.cantabileRack" },
                Directory = CantabileApp.Instance.RacksFolder,
            };

            if (!dlg.PromptOpen())
                return null;

            return dlg.FileName;
        }

        [Command("insert.existingRack")]
        void onInsertExistingRack()
        {
            ActivateAndFocusTab(TabIndex.Routing);

            // Inserts whichever rack file the chooser returns, subject to InsertRack's duplicate
            // check.
            var mfsr = new ChooseRackDialog();
            if (!mfsr.DoModal())
                return;

            InsertRack(mfsr.SelectedFile);
        }

        [Command("insert.mediaPlayer")]
        void onInsertMediaPlayer()
        {
            // Creates, names and routes a media player, then inserts it into the current rack.
            ActivateAndFocusTab(TabIndex.Routing);

            // Create a new media player object...
            var mp = new MediaPlayer();

            // Give it a unique name
            mp.Name = _rack.MakeUniqueName(RoutableObjectKind.MediaPlayer, "Media Player", 1, true);

            // Create default ports
            mp.CreateDefaultPorts();

            // Create an audio route to the outputs
            var am = mp.GetAudioSources(false).FirstOrDefault();
            // Routes only the first audio source to the environment's default output port, through
            // the rack's single ExternalOutputPorts object; SingleOrDefault throws if the rack
            // holds more than one. With no source, no default port or no outputs object, the
            // player is inserted unrouted.
            if (am != null)
            {
                // Get main outport from rack
                var mainOutputs = _rack.Objects.OfType<ExternalOutputPorts>().SingleOrDefault();
                var mainMainLeft = CantabileApp.Instance.Environment.AudioOutputPorts.FirstOrDefault(x=>x.Default);
                if (mainMainLeft != null && mainOutputs != null)
                {
                    var r = new AudioRoute()
                    {
                        SourcePort = am,
                        TargetKind = mainOutputs.Kind,
                        TargetName = mainOutputs.Name,
                        TargetPort = mainMainLeft.Name,
                    };

                    mp.Routes.Add(r);
                }
                
            }

            // Insert it
            _rack.InsertObject(-1, mp);
        }


        [Command("insert.Binding")]
        void onInsertBinding()
        {
            // Switches to Bindings before the panel starts inserting; learning below follows the
            // same order.
            ActivateAndFocusTab(TabIndex.Bindings);
            BindingsPanel.OnInsert();
        }

        [Command("insert.LearnBinding")]
        void onLearnBinding()
        {
            ActivateAndFocusTab(TabIndex.Bindings);
            BindingsPanel.OnLearn();
        }

        [Command("insert.showNote")]
        void onInsertShowNote()
        {
            // Shows the Show Notes tab first, then asks its panel to insert.
            ActivateAndFocusTab(TabIndex.ShowNotes);
            ShowNotesPanel.OnInsert();
        }

        [CommandState("insert.showNote")]
        CommandState onCanInsertShowNote()
        {
            // Enabled only when the current object is a Song.
            if (_rack is Song)
                return CommandState.Enabled;
            return CommandState.Disabled;
        }


        [Command("view.Main")]
        void OnViewMain()
        {
            ActivateAndFocusTab(TabIndex.Routing);
        }

        [Command("view.showNotes")]
        void OnViewShowNotes()
        {
            ActivateAndFocusTab(TabIndex.ShowNotes);
        }

        [Command("view.Bindings")]
        void OnViewBindings()
        {
            ActivateAndFocusTab(TabIndex.Bindings);
        }

        /// <summary>
        /// Ids ending in "Instant" load immediately, others use slow mode. Example:
        /// "control.nextStateInstant" gives Instant, "control.nextState" gives Slow.
        /// </summary>
        static DelayLoadMode IsDelayedCommand(string id)
        {
            return id.EndsWith("Instant") ? DelayLoadMode.Instant : DelayLoadMode.Slow;
        }


        [Command("control.nextState")]
        [Command("control.nextStateInstant")]
        void onNextState(string id)
        {
            if (_rack == null)
                return;
            // Steps forward one state, wrapping at the end only if the rack's wrap setting is on.
            _rack.NextState(1, IsDelayedCommand(id), _rack.WrapAtAndOfStates);
        }

        [Command("control.previousState")]
        [Command("control.previousStateInstant")]
        void onPreviousState(string id)
        {
            if (_rack == null)
                return;
            // Same as next, with a step of -1.
            _rack.NextState(-1, IsDelayedCommand(id), _rack.WrapAtAndOfStates);
        }

        [Command("control.firstState")]
        [Command("control.firstStateInstant")]
        void onFirstState(string id)
        {
            if (_rack != null)
                _rack.LoadFirstState(IsDelayedCommand(id));
        }

        [Command("control.lastState")]
        [Command("control.lastStateInstant")]
        void onLastState(string id)
        {
            if (_rack != null)
                _rack.LoadLastState(IsDelayedCommand(id));
        }

        /// <summary>
        /// Embedded racks resolve to the rack that owns their primary host; any other rack or song
        /// resolves to itself. The embedded case assumes a primary host exists, and yields null if
        /// its owner isn't a RackBase.
        /// </summary>
        RackBase FileTarget
        {
            get
            {
                if (_rack is Rack r && r.IsEmbedded)
                {
                    return r.PrimaryHost.Owner as RackBase;
                }
                return _rack;
            }
        }

        [CommandState("file.save")]
        [CommandState("file.saveSongOrRack")]
        public CommandState OnSaveCommandState()
        {
            // Embedded racks can't be saved from here; everything else, including no rack, is
            // enabled.
            if (_rack is Rack r && r.IsEmbedded)
                return CommandState.Disabled;

            return CommandState.Enabled;
        }

        [CommandState("file.saveAs")]
        [CommandState("file.saveSongOrRackAs")]
        public CommandState OnSaveAsCommandState()
        {
            // Editions without multiple-rack files disable Save As for racks only.
            if (!Edition.Has(Feature.FileMultipleRack) && _rack is Rack)
                return CommandState.Disabled;

            return CommandState.Enabled;
        }

        [CommandText("file.save")]
        [CommandText("file.saveSongOrRack")]
        public string OnSaveText()
        {
            // Only a non-embedded Rack gets custom text; songs, embedded racks and no rack return
            // null.
            var r = _rack as Rack;
            if (r == null)
                return null;
            if (r.IsEmbedded)
                return null;
            return _rack.IsRack ? T("&Save Rack") : T("&Save Song");
        }


        [CommandText("file.saveAs")]
        [CommandText("file.saveSongOrRackAs")]
        public string OnSaveAsText()
        {
            // Text chosen by IsRack; null with no rack.
            if (_rack != null)
                return _rack.IsRack ? T("Save Rack &As...") : T("Save Song &As...");
            return null;
        }



        [CommandText("file.saveCopyAs")]
        [CommandText("file.saveSongOrRackCopyAs")]
        public string OnSaveCopyAsText()
        {
            if (_rack != null)
                return _rack.IsRack ? T("Save Rack &Copy As...") : T("Save Song &Copy As...");
            return null;
        }




        /// <summary>
        /// Songs save through SongSaveActions; racks save in place, with errors shown. Nothing
        /// happens with no rack.
        /// </summary>
        [Command("file.save")]
        [Command("file.saveSongOrRack")]
        public void OnSave()
        {
            if (_rack is Song song)
            {
                SongSaveActions.SaveSong(song);
                return;
            }

            // Handle rack file save
            if (_rack is Rack rack)
            {
                try
                {
                    rack.Save();
                }
                catch (Exception x)
                {
                    MessageBox.Error(x.Message);
                }
            }
        }


        /// <summary>
        /// For racks it refuses the background rack, requires a primary host, prompts, then saves.
        /// A new name rebinds the host to the new file and makes its reloaded rack current, then
        /// focus and the states panel are updated, even after a failed save.
        /// </summary>
        [Command("file.saveAs")]
        [Command("file.saveSongOrRackAs")]
        public void OnSaveAs()
        {
            // Handle song save as...
            if (_rack is Song song)
            {
                // Prompt for a filename
                SongSaveActions.SaveSongAs(song, false);
                return;
            }

            // Handle rack save
            if (!(_rack is Rack rack))
                return;



            // Prevent saving the background rack
            if (rack == CantabileApp.Instance.BackgroundRack)
            {
                MessageBox.Information("The background rack can be moved in the Songs Options page under File Locations - Background Rack File.");
                return;
            }

            // Get the parent host
            var parentRackHost = rack.PrimaryHost;
            // Racks not hosted anywhere can't be saved under a new name here.
            if (parentRackHost == null)
                return;
          
            // Prompt for new filename
            var filename = PromptRackFileName(rack.FileName);
            if (filename == null)
                return;

            try
            {
                // Shortcut if same filename
                if (rack.FileName == filename)
                {
                    // Same file: saved in place and returned early, skipping the focus and
                    // states-panel updates at the end.
                    rack.Save(rack.FileName, true);
                    return;
                }

                // Save it
                rack.Save(filename, true);

                // Replace rack host with new file
                parentRackHost.ReloadRack(false, () =>
                {
                    // Runs inside ReloadRack: the host drops its embedded rack and takes the new
                    // file name.
                    parentRackHost.EmbeddedRack = null;
                    parentRackHost.RackFile = filename;
                });

                // Switch to the saved rack
                SetCurrentRack(parentRackHost.Rack);
            }
            catch (Exception x)
            {
                MessageBox.Error(x.Message);
            }

            // Give focus to rack panel
            this.TakeFocus(false);

            // Notify the states panel
            SuperviewOfType<MainWindowView>().SidePanel.StatesPanel.SetContent(parentRackHost.Rack);
        }


        [Command("file.saveCopyAs")]
        [Command("file.saveSongOrRackCopyAs")]
        public void OnSaveCopyAs()
        {
            // Handle song save as...
            if (_rack is Song song)
            {
                // Prompt for a filename
                SongSaveActions.SaveSongAs(song, true);
                return;
            }

            // Handle rack save as
            if (!(_rack is Rack rack))
                return;

            // Prompt for new filename
            var filename = PromptRackFileName(rack.FileName);
            if (filename == null)
                return;

            // Save it
            try
            {
                // Writes a copy only. Unlike Save As, the rack's host and the current rack are
                // left as they are, and the flag passed is false rather than true.
                rack.Save(filename, false);
            }
            catch (Exception x)
            {
                MessageBox.Error(x.Message);
            }
        }

        [CommandText("file.saveAsTemplate")]
        public string OnSaveAsTemplateText()
        {
            if (_rack != null)
                return _rack.IsRack ? T("Save As Rack Template...") : T("Save As Song Template...");
            return null;
        }

        /// <summary>
        /// The extension follows the kind: .cantabileRack for racks, the edition's song extension
        /// otherwise. Names of files already loaded are refused. Assumes a rack is current.
        /// </summary>
        [Command("file.saveAsTemplate")]
        public void OnSaveAsTemplate()
        {
            try
            {
                // Choose name
                var dlg = new SaveTemplateDialog(_rack.IsRack ? ".cantabileRack" : "." + Edition.SongExtension)
                {
                    Title = _rack.IsRack ? T("Save Rack Template") : T("Save Song Template"),
                };

                if (!dlg.DoModal())
                    return;

                // Make sure not already loaded
                if (CantabileApp.Instance.RackManager.IsLoaded(dlg.FileName))
                {
                    MessageBox.Error(string.Format(T("A file with this name is already loaded and can't be overwritten.\n\n{0}"), dlg.FileName));
                    return;
                }

                // Save it
                _rack.Save(dlg.FileName, false);
            }
            catch (Exception x)
            {
                MessageBox.Error(x.Message);
            }
        }



        [CommandState("file.revert")]
        [CommandState("file.revertSongOrRack")]
        public CommandState OnRevertCommandState()
        {
            // Revert needs a current rack with a non-empty file name.
            if (_rack == null || string.IsNullOrEmpty(_rack.FileName))
                return CommandState.Disabled;

            return CommandState.Enabled;
        }

        [CommandText("file.revert")]
        [CommandText("file.revertSongOrRack")]
        public string OnRevertText()
        {
            if (string.IsNullOrEmpty(_rack?.FileName))
                return null;
            if (_rack.IsRack)
                return T("Re&vert Rack...");
            return T("Re&vert Song...");
        }


        [Command("file.revert")]
        [Command("file.revertSongOrRack")]
        public void OnRevert()
        {
            // Confirmation is asked only when there are unsaved changes; a clean file reverts
            // straight away.
            if (string.IsNullOrEmpty(_rack?.FileName))
                return;

            // Prompt
            if (_rack.Modified && !MessageBox.PromptYesNo(string.Format(T("Are you sure you want to revert and discard all changes to this file?\n\n{0}"), _rack.FileName)))
            {
                return;
            }

            try
            {
                if (_rack.IsSong)
                {
                    CantabileApp.Instance.RevertSong();
                }
                else
                {
                    RevertRack(_rack as Rack);
                }
            }
            catch (Exception x)
            {
                MessageBox.Error(x.Message);
            }
        }

        /// <summary>
        /// Runs the confidence check first, then reloads the primary host with loaded racks locked,
        /// reverting inside the reload callback. Afterwards the same Rack object is made current
        /// again, which rebinds the panels and handlers. Without a primary host, only the check
        /// runs.
        /// </summary>
        void RevertRack(Rack rack)
        {
            // Do a health check on everything
            CantabileApp.Instance.RackManager.RunRevertConfidenceCheck(rack);

            // Reload the rack
            var parentRackHost = rack.PrimaryHost;
            if (parentRackHost == null)
                return;

            try
            {
                // The lock is released when the using block ends, after the reload and its revert
                // callback have run.
                using (CantabileApp.Instance.RackManager.LockLoadedRacks())
                {
                    parentRackHost.ReloadRack(true, () =>
                    {
                        // Revert it
                        CantabileApp.Instance.RackManager.Revert(rack, null);
                    });
                }

                // Switch to the saved rack
                SetCurrentRack(rack);
            }
            catch (Exception x)
            {
                MessageBox.Error(x.Message);
            }

            // Give focus to rack panel
            this.TakeFocus(false);

            // Notify the states panel
            SuperviewOfType<MainWindowView>().SidePanel.StatesPanel.SetContent(rack);
        }


        [CommandText("file.options")]
        [CommandText("file.songOrRackOptions")]
        public string OnOptionsText()
        {
            // Rack text for any Rack; song text otherwise, including when no rack is current.
            if (_rack is Rack)
                return T("Rack O&ptions...");
            return T("Song O&ptions...");
        }

        [CommandState("file.options")]
        [CommandState("file.songOrRackOptions")]
        public CommandState OnFileOptionsState()
        {
            if (_rack is Rack rack && rack.IsEmbedded)
                return CommandState.Disabled;
            return CommandState.Enabled;
        }

        [Command("file.options")]
        [Command("file.songOrRackOptions")]
        public void OnFileOptions()
        {
            if (_rack == null)
                return;

            // Embedded racks are excluded here as well as in the state handler.
            if (_rack is Rack rack && rack.IsEmbedded)
                return;

            // Show dialog
            var dlg = new RackPropertiesDialog(_rack);
            dlg.DoModal();
        }

        RackBase IViewWithBindingLocation.GetBindingLocation()
        {
            // The binding location is the current rack, or null if none.
            return _rack;
        }

        string IViewWithBindingTarget.GetBindingTargetName()
        {
            // Fixed target name for bindings aimed at this view.
            return "global.view";
        }

        [Command("edit.trimRackOfUnusedPluginPorts")]
        public void OnTrimUnusedPluginPorts()
        {
            // The predicate accepts every port, so all unused ports in the rack are collected.
            var unusedPorts = RackTrimming.FindUnusedPorts(_rack, p => true);

            if (unusedPorts.Count == 0)
            {
                MessageBox.Show(T("No unused plugins ports"), MessageBox.Button.Ok, MessageBox.Icon.Information);
                return;
            }

            // Show dialog
            var dlg = new Dialogs.TrimPluginPortsDialog(_rack, unusedPorts);
            dlg.DoModal();
        }

        [Command("view.routingViewTable")]
        void onRoutingViewTable()
        {
            ActivateAndFocusTab(TabIndex.Routing);
            // Both routing-view handlers assume a current rack. The ViewAsRoutingDiagramChanged
            // subscription made in SetCurrentRack updates the toolbar buttons.
            _rack.ViewAsRoutingDiagram = false;
        }

        // Switch between wiring diagram and table view
        [Command("view.routingViewWiring")]
        void OnRoutingViewDiagram()
        {
            ActivateAndFocusTab(TabIndex.Routing);
            _rack.ViewAsRoutingDiagram = true;
        }

        [CommandState("view.routingViewTable")]
        CommandState onRoutingViewTableState()
        {
            if (_rack == null)
                return default(CommandState);
            // Table is Checked while not in diagram mode and Enabled otherwise; no rack gives the
            // default state.
            return _rack.ViewAsRoutingDiagram ? CommandState.Enabled : CommandState.Checked;
        }

        [CommandState("view.routingViewWiring")]
        CommandState onRoutingViewDiagramState()
        {
            if (_rack == null)
                return default(CommandState);
            // Mirror of the table state.
            return !_rack.ViewAsRoutingDiagram ? CommandState.Enabled : CommandState.Checked;
        }


        // Switch between wiring diagram and table view
        [Command("view.toggleRoutingView")]
        void OnToggleRoutingView()
        {
            ActivateAndFocusTab(TabIndex.Routing);
            // Flips between table and wiring view on the Routing tab.
            _rack.ViewAsRoutingDiagram = !_rack.ViewAsRoutingDiagram;
        }

        public void SelectRoute(Route r)
        {
            // Routing is activated first so the selection lands in the panel being shown;
            // SelectObject does the same.
            ActivateAndFocusTab(TabIndex.Routing);
            RoutingPanel.SelectRoute(r);
        }

        public void SelectObject(Racks.RoutableObject ro)
        {
            ActivateAndFocusTab(TabIndex.Routing);
            RoutingPanel.SelectObject(ro);
        }

        /// <summary>
        /// Non-plugin tabs rank by their current index, plugin tabs at 1000 plus the plugin's
        /// SortOrder. Example: Show Notes 0, Routing 1 and Bindings 2, then plugins with SortOrder
        /// 5 and 3 rank 1005 and 1003, so the second follows Bindings first. This assumes fewer
        /// than 1000 non-plugin tabs.
        /// </summary>
        int DisplayOrder(View view)
        {
            var plugin = _pluginViews.FirstOrDefault(x => x.Button == view);
            if (plugin == null)
                return TabBar.CenterContainer.SubViews.IndexOf(view);       // All non-plugin tabs first in initial order
            return 1000 + plugin.Plugin.SortOrder;                          // Order plugins after all non-plugin tabs in plugin sort order
        }

    }
}
