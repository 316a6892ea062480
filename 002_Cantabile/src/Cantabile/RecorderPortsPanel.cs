/*
 * Shows every enabled port in a scrolling list and lets the user choose, per port, whether it is
 * recorded and whether it is watched to start auto-recordings. The port list is built from the
 * environment's enabled ports and rebuilt when settings change. Each row is a PortView bound to
 * one port by index, which reads and writes the recorder's flags directly. The Enter and
 * Ctrl+Enter keys apply the same changes to every selected row at once. The title menu saves the
 * current recorder choices as a named set or as the default, and loads or deletes those sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Cantabile.Gui;
using Cantabile.Ports;
using Cantabile.Gui.Themes;
using Cantabile.Recordings;
using Cantabile.Dialogs;

namespace Cantabile
{
    public class RecorderPortsPanel	: LinearLayout, IVirtualListProvider, IProvideCommandTarget
	{
        CommandDispatcher _commandDispatcher;
        PanelTitle _title;
        VirtualList _list;
        List<Port> _ports = new List<Port>();
        /// <summary>
        /// Name of the set most recently loaded or saved. It is offered as the starting name in the
        /// Save dialog and is null until a set has been loaded or saved.
        /// </summary>
        private string _lastLoadedSet;

        public RecorderPortsPanel() : base(Orientation.Vertical)
        {
            Id = "RecorderPortsPanel";
            ThemeClass = "RecorderPortsPanel";
            Width = -1;
            Height = 220;
            MinHeight = 20;
            MaxHeight = 400;

            InitSubViews = new View[2]
            {
                new PanelTitle()
                {
                    StateAlternate = true,
                    Text = Translation.T("Ports to Record"),
                    MenuClick = OnFileMenu,
                    TooltipInfo = new CantabileTooltipInfo(
                            Translation.T("Recorder Ports Menu"),
                            Translation.T("Commands for saving and loading recorder port sets"))
                }.Set(out _title),

                new ScrollView()
                {
                    ThemeClass = null,
                    ContentView = new VirtualList()
                    {
                        Width = -1,
                        Height = -1,
                        MultiSelect = true,
                        ListLayout = new VirtualListVerticalLayout()
                        {
                            FixedItemHeight = 28,
                        },
                    }.Set(out _list),
                }
            };

            _list.Provider = this;

            // Only enabled ports are listed, so list row indexes refer to this filtered list, not
            // to AllPorts.
            _ports = CantabileApp.Instance.Environment.AllPorts.Where(x => x.Enabled).ToList();
            CantabileApp.Instance.SettingsChanged += () =>
            {
                // A settings change can enable or disable ports, so the filtered list is rebuilt
                // before the rows are reloaded.
                _ports = CantabileApp.Instance.Environment.AllPorts.Where(x => x.Enabled).ToList();
                _list.ReloadData();
            };

            CantabileApp.Instance.Recorder.PortsChanged += () =>
            {
                // Only the recorder's flags changed here, not which ports exist, so the current
                // list is kept and just redrawn.
                _list.ReloadData();
            };

            _commandDispatcher = new CommandDispatcher(this);
        }

        public ICommandTarget GetCommandTarget(string id)
        {
            // The same dispatcher is returned for every id. It is built over this panel, so
            // command-attributed methods such as onPanelMenu receive the commands.
            return _commandDispatcher;
        }

        void LoadPortSet(string name)
        {
            try
            {
                var set = MainWindow.Instance.RecorderPortSets[name];
                if (set != null)
                {
                    CantabileApp.Instance.Recorder.RecordPorts = set.RecordPorts;
                    CantabileApp.Instance.Recorder.AutoRecordPorts = set.AutoRecordPorts;
                }
                // The name is recorded even when the lookup gives null. Any exception from the
                // lookup or the assignments is shown as an error box and not passed to the caller.
                _lastLoadedSet = name;
            }
            catch (Exception x)
            {
                MessageBox.Error(x.Message);
            }
        }
        
        void SaveDefault()
        {
            // ToArray stores a new array, so later toggles in the recorder do not change the saved
            // default.
            CantabileApp.Instance.DefaultRecordingSet.RecordPorts = CantabileApp.Instance.Recorder.RecordPorts.ToArray();
            CantabileApp.Instance.DefaultRecordingSet.AutoRecordPorts = CantabileApp.Instance.Recorder.AutoRecordPorts.ToArray();
        }

        void LoadDefault()
        {
            CantabileApp.Instance.Recorder.RecordPorts = CantabileApp.Instance.DefaultRecordingSet.RecordPorts;
            CantabileApp.Instance.Recorder.AutoRecordPorts = CantabileApp.Instance.DefaultRecordingSet.AutoRecordPorts;
        }

        void SavePortSet()
        {
            try
            {
                // The callback runs with the name the user chose. If a set with that name already
                // exists and the user declines to overwrite it, the callback throws instead of
                // returning, and the save does not go ahead.
                var dlg = new RenameDialog(Translation.T("Save Port Set"), _lastLoadedSet, (newName) =>
                    {
                        // Check already exists
                        if (MainWindow.Instance.RecorderPortSets.ContainsKey(newName))
                        {
                            if (!MessageBox.PromptYesNo($"Are you sure you want to overwrite existing port set named '{newName}'"))
                            {
                                throw new OperationCanceledException();
                            }
                        }
                    });
                dlg.CancelIfRedundant = false;

                if (!dlg.DoModal())
                    return;

                // The new set holds array snapshots of the recorder's current choices, taken only
                // after the dialog was accepted.
                var set = new RecorderPortSet()
                {
                    RecordPorts = CantabileApp.Instance.Recorder.RecordPorts.ToArray(),
                    AutoRecordPorts = CantabileApp.Instance.Recorder.AutoRecordPorts.ToArray(),
                };

                // Assigning by name adds a new set or replaces the existing one that the user
                // agreed to overwrite.
                MainWindow.Instance.RecorderPortSets[dlg.NewName] = set;
                _lastLoadedSet = dlg.NewName;
            }
            catch (Exception x)
            {
                MessageBox.Error(x.Message);
            }
        }

		[Command("view.panelMenu")]
		void onPanelMenu()
		{
			OnFileMenu();
		}

		void OnFileMenu()
		{
            Menu menu = new Menu()
            {
                InitItems = new MenuBase[]
				{
					new MenuItem(Translation.T("Set as Default")) { Clicked = (mi) => SaveDefault() },
					new MenuItem(Translation.T("Load Default")) { Clicked = (mi) => LoadDefault(), },
					new MenuSeparator(),
					new MenuItem(Translation.T("&Save...")) { Clicked = (mi) => SavePortSet() },
				}
            };

            // Add port sets
            var portSets = MainWindow.Instance.RecorderPortSets;
            Menu deleteMenu = null;
            // The Delete submenu and the separators around it are added only when at least one
            // named set exists, so an empty menu ends after Save.
            if (portSets.Count > 0)
            {
                menu.Items.Add(new MenuSeparator());
                deleteMenu = new Menu("&Delete");
                menu.Items.Add(deleteMenu);
                menu.Items.Add(new MenuSeparator());
            }

            // Sets are listed in name order. Each one gets a load item, and a matching delete item
            // when the submenu exists.
            foreach (var portSet in portSets.Keys.OrderBy(x => x))
            {
                menu.Items.Add(new MenuItem(portSet)
                {
                    Clicked = (mi) =>
                    {
                        LoadPortSet(portSet);
                    }
                });

                if (deleteMenu != null)
                {
                    deleteMenu.Items.Add(new MenuItem(portSet)
                    {
                        Clicked = (mi) =>
                        {
                            // Deleting happens straight away, with no confirmation prompt.
                            MainWindow.Instance.RecorderPortSets.Remove(portSet);
                        }
                    });
                }
            }

            // The menu opens from the title's menu button, whether it was reached by clicking the
            // title or through the view.panelMenu command.
            _title.MenuButton.TrackPopupMenu(menu);
		}

        public static bool CheckCanEditPorts()
        {
            if (CantabileApp.Instance.RecordingSet == null)
            {
                MessageBox.Show("No recording set loaded.");
                return false;
            }

            // While recording, this returns false without any message, so edits are ignored
            // silently. With no recording set loaded, the user is told why.
            return !CantabileApp.Instance.Recorder.IsRecording;
        }

        protected override void OnPreviewKey(Key key)
        {
            if (key.IsPress)
            {
                // Toggle selected ports
                if (key.KeyCode == KeyCodes.Enter)
                {
                    if (!CheckCanEditPorts())
                        return;

                    // Handle toggle
                    var selected = _list.SelectedItems.ToList();
                    if (selected.Count > 0)
                    {
                        if (Keyboard.IsKeyPressed(KeyCodes.Ctrl))
                        {
                            // Ctrl+Enter flips auto-record only on selected ports that are being
                            // recorded. The new value is the inverse of the first such port's
                            // current value, and every such port is set to it. For example, with A
                            // recorded and monitored, B not recorded and C recorded but not
                            // monitored, the value becomes false: A is turned off, B is skipped
                            // and C stays off.
                            bool? toggleTo = null;
                            for (int i = 0; i < selected.Count; i++)
                            {
                                var port = _ports[selected[i]];

                                if (CantabileApp.Instance.Recorder.GetRecordPort(port))
                                {
                                    if (!toggleTo.HasValue)
                                        toggleTo = !CantabileApp.Instance.Recorder.GetAutoRecordPort(port);
                                    CantabileApp.Instance.Recorder.SetAutoRecordPort(port, toggleTo.Value);
                                }
                            }
                        }
                        else
                        {
                            // Plain Enter sets every selected port to the inverse of the first
                            // selected port's record flag, so a mixed selection ends up uniform.
                            bool toggleTo = !CantabileApp.Instance.Recorder.GetRecordPort(_ports[selected[0]]);
                            for (int i = 0; i < selected.Count; i++)
                            {
                                CantabileApp.Instance.Recorder.SetRecordPort(_ports[selected[i]], toggleTo);
                                if (!toggleTo)
                                {
                                    // A port that is no longer recorded cannot stay monitored, so
                                    // its auto-record flag is cleared with it.
                                    CantabileApp.Instance.Recorder.SetAutoRecordPort(_ports[selected[i]], false);
                                }
                                else
                                {
                                    // Newly recorded ports are monitored only if they are inputs,
                                    // which matches what the row's own button does.
                                    CantabileApp.Instance.Recorder.SetAutoRecordPort(_ports[selected[i]], _ports[selected[i]].IsInput);
                                }
                            }
                        }
                        // Row views show cached states, so visible rows are reloaded to match the
                        // recorder.
                        _list.ReloadItems();
                        return;
                    }
                }

                // Select all
                if (key.CharCode == 'A' && Keyboard.IsKeyPressed(KeyCodes.Ctrl) && _ports.Count > 0)
                {
                    // Selects from the first row and extends to the last. The Count check above
                    // keeps the end index from becoming -1.
                    _list.MoveCurrentItem(0, SelectMode.New, true, true);
                    _list.MoveCurrentItem(_ports.Count - 1, SelectMode.Extend, true, true);
                    _list.EnsureItemVisible(0, 0);
                    return;
                }
            }

            base.OnPreviewKey(key);
        }

        #region VirtualList Provider
        void IVirtualListProvider.SetList(VirtualList list)
        {
        }

        int IVirtualListProvider.GetItemCount()
        {
            // Before the port list is built this reports zero rows instead of failing.
            return _ports?.Count ?? 0;
        }

        bool IVirtualListProvider.IsHeaderItem(int index)
        {
            return false;
        }

        View IVirtualListProvider.GetItemView(int row)
        {
            // The view may be reused from an earlier row, so Init has to reset its label and every
            // button state.
            var view = _list.CreateReusableView<PortView>();
            view.Init(_ports[row]);
            return view;
        }

        Size IVirtualListProvider.GetItemSize(int row)
        {
            // Rows use the fixed item height of 28 set on the list layout in the constructor, so
            // no per-row size is given here.
            throw new NotSupportedException();
        }

        string IVirtualListProvider.GetItemAutomationText(int item)
        {
            return null;
        }
        #endregion

        /// <summary>
        /// One list row: an auto-record toggle, a record toggle and the port's name. Its button
        /// states mirror the recorder flags for the bound port.
        /// </summary>
        class PortView : LinearLayout
        {
            Port _port;
            TextView _labelName;
            Button _enabledButton;
            Button _autoRecordButton;

            public PortView() : base(Orientation.Horizontal)
            {
                ThemeClass = ".Item";
                Gravity = Topten.GuiKit.Gravity.Left | Topten.GuiKit.Gravity.CenterVertical;

                InitSubViews = new View[3]
                {
                    new Button("")
                    {
                        ThemeClass = ".AutoRecordButton",
                        Width = 24,
                        Height = -1,
                        TakesFocus =  false,
                        Click = OnAutoRecordClick,
                        TooltipInfo = new CantabileTooltipInfo(
                            Translation.T("Auto Record Monitor"),
                            Translation.T("Should this port be monitored for activity to start auto-recordings."))
                    }.Set(out _autoRecordButton),

                    new Button("")
                    {
                        ThemeClass = ".EnableButton",
                        Width = 24,
                        Height = -1,
                        TakesFocus = false,
                        Click = OnRadioClick,
                        TooltipInfo = new CantabileTooltipInfo(
                            Translation.T("Record Port"),
                            Translation.T("Selects whether this port will be included in recordings."))
                    }.Set(out _enabledButton),

                    new TextView()
                    {
                        ThemeClass = ".Text",
                        Text = "",
                        Width = -1,
                        Height = -2,
                        MaxLines = 1,
                    }.Set(out _labelName),
                };
            }

            /// <summary>
            /// When recording is switched on, the auto-record button is shown, enabled and preset
            /// to on for inputs. When it is switched off, that button is hidden, disabled and
            /// cleared. The recorder is then updated to match both buttons.
            /// </summary>
            public void OnRadioClick()
            {
                if (!CheckCanEditPorts())
                    return;

                _enabledButton.StateChecked = !_enabledButton.StateChecked;
                _autoRecordButton.StateDisabled = !_enabledButton.StateChecked;

                bool autoRecord = _enabledButton.StateChecked && _port.IsInput;
                _autoRecordButton.StateChecked = autoRecord;
                _autoRecordButton.Visible = _enabledButton.StateChecked;

                CantabileApp.Instance.Recorder.SetRecordPort(_port, _enabledButton.StateChecked);
                CantabileApp.Instance.Recorder.SetAutoRecordPort(_port, autoRecord);
            }

            /// <summary>
            /// Only reachable while the button is visible, which is when the port is being
            /// recorded.
            /// </summary>
            public void OnAutoRecordClick()
            {
                if (!CheckCanEditPorts())
                    return;

                _autoRecordButton.StateChecked = !_autoRecordButton.StateChecked;
                CantabileApp.Instance.Recorder.SetAutoRecordPort(_port, _autoRecordButton.StateChecked);
            }

            public void Init(Port port)
            {
                _port = port;

                // In English, a MIDI input named Keys shows as "Keys (MIDI Input)".
                var name = string.Format("{0} ({1} {2})", port.Name, port.IsMidi ? Translation.T("MIDI") : Translation.T("Audio"), port.IsInput ? Translation.T("Input") : Translation.T("Output"));
                _labelName.Text = name;

                _enabledButton.StateChecked = CantabileApp.Instance.Recorder.GetRecordPort(_port);
                // The auto-record checked state is read from the recorder as it is, but it can
                // only be used while the port is being recorded.
                _autoRecordButton.StateDisabled = !_enabledButton.StateChecked;
                _autoRecordButton.StateChecked = CantabileApp.Instance.Recorder.GetAutoRecordPort(_port);
                _autoRecordButton.Visible = _enabledButton.StateChecked;
            }
        }
    }
}
