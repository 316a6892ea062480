/*
 * Edits the ordered list of MIDI filter items that belongs to an object. Show keeps one shared
 * dialog instance and retargets it through SetObject, which wires the object's events and calls
 * SetFilter to load the items into a list box. That list box mirrors the filter's Items list, with
 * a null end marker appended. Selecting a single item lazily builds and caches a settings panel
 * for it. Add, paste, import, duplicate, delete and move all run as undo units that change the
 * filter's list and the list box at the same index. While the engine runs, learn mode sends
 * incoming MIDI to the selected item's panel.
 */
using Cantabile.Core;
using Cantabile.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Topten.GuiKit;
using Topten.GuiKit.DataTransfer;
using Topten.GuiKit.Primitives;
using static Cantabile.Translation;

namespace Cantabile
{
	/// <summary>
	/// Keeps two lists in step: _filter.Items and _list.Items, which holds the same items followed
	/// by one null entry. As a result, index i in one list names the same item as index i in the
	/// other, and _filter.Items.Count is the index of the end marker.
	/// </summary>
	public class MidiFilterDialog : Dialog
	{
        /// <summary>
        /// Does nothing unless the edition has the MIDI filter feature. Otherwise it creates the
        /// shared editor on first use, then points it at obj and brings it to the front.
        /// </summary>
        public static void Show(IObjectWithMidiFilter obj)
        {
            if (!Edition.Has(Feature.MidiFilter))
            {
                return;
            }

            // Only the first call builds and opens the window. Later calls reuse it, so the
            // SongChanged handler is attached exactly once.
            if (_sharedEditor == null)
            {
                _sharedEditor = new MidiFilterDialog(obj);
                _sharedEditor.Owner = MainWindow.Instance;
                _sharedEditor.Open();
                // On a song change, OnClose on this non-modal dialog detaches the object, which
                // hides the window without destroying the shared instance.
                CantabileApp.Instance.SongChanged += (oldSong) =>
                {
                    _sharedEditor.OnClose();
                };
            }

            // On the first call the constructor has already set obj, so SetObject returns early
            // here because _object already equals obj.
            _sharedEditor.SetObject(obj);
            _sharedEditor.Activate();
        }

        /// <summary>
        /// Builds the whole layout: the item list, the settings group box that hosts the selected
        /// item's panel, and the button row. The Edit menu is created twice, once as the list's
        /// context menu and once for the Edit button, so each has its own Menu instance.
        /// </summary>
        MidiFilterDialog() : base()
        {
            Title = T("Edit MIDI Filter");
            Resizeable = false;
            _contextMenu = CreateEditMenu();
            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(10),
                Spacing = 5,
                IsLocalFocusContainer = true,
                InitSubViews = new View[]
                {
                    new Label(T("Filter &Items:")),

                    _list = new ListBox<MidiFilterItem>()
                    {
                        Id = "listFilterItems",
                        Width = -1,
                        Height = -1,
                        MinHeight = 130,
                        SelectionChanged = SelectionChanged,
                        MultiSelect = true,

                        GetItemCheckVisibility = (item) =>
                        {
                            // The trailing null entry is the end marker, so it gets no enable
                            // check box.
                            return item == null ? Visibility.Gone : Visibility.Visible;
                        },

                        GetItemCheck = (item) =>
                        {
                            return item.Enabled;
                        },

                        SetItemCheck = (item, Checked) =>
                        {
                            OnItemEnableClick(item, Checked);
                        },

                        FormatSubItem = (item, col) =>
                        {
                            if (item == null)
                                return T("(end)");
                            // The end marker shows as "(end)". Disabled items keep their
                            // description behind a prefix, so they stay identifiable in the list.
                            return item.Enabled ? item.Description : T("[disabled] ") + item.Description;
                        },

                        ProvideContextMenu = () => _contextMenu,
                        KeyHandler = (key) =>
                        {
                            if (key.IsPress)
                            {
                                // Cmd shortcuts mirror the Edit menu: Z undo, Y redo, X cut, C
                                // copy, D duplicate, V paste. Cmd with Up or Down moves the
                                // selected item. Returning true marks the key as handled.
                                if (Keyboard.CurrentModifiers == KeyModifier.Cmd)
                                {
                                    switch (key.CharCode)
                                    {
                                        case 'Z':
                                            _undoManager.Undo(this);
                                            return true;

                                        case 'Y':
                                            _undoManager.Redo(this);
                                            return true;

                                        case 'X':
                                            OnCut();
                                            return true;

                                        case 'C':
                                            OnCopy();
                                            return true;

                                        case 'D':
                                            OnDuplicate();
                                            return true;

                                        case 'V':
                                            OnPaste();
                                            return true;

                                        case KeyChar.Up:
                                            OnMoveUp();
                                            return true;

                                        case KeyChar.Down:
                                            OnMoveDown();
                                            return true;
                                    }
                                }

                                // Alt with Up or Down gives a second binding for moving an item.
                                if (Keyboard.CurrentModifiers == KeyModifier.Alt)
                                {
                                    switch (key.CharCode)
                                    {
                                        case KeyChar.Up:
                                            OnMoveUp();
                                            return true;

                                        case KeyChar.Down:
                                            OnMoveDown();
                                            return true;
                                    }
                                }

                                // Key code 46 with no modifiers deletes the selection. Any other
                                // key returns false and is left to the list box.
                                if (key.KeyCode == 46 && Keyboard.CurrentModifiers == KeyModifier.None)
                                {
                                    OnDelete();
                                    return true;
                                }
                            }

                            return false;
                        },
                    },

                    _itemGroup = new GroupBox(T("(no selection)"))
                    {
                        Id="groupFilterSettings",
                        Height=250,
                        Width=-1,
                    },

                    new LinearLayout(Orientation.Horizontal)
                    {
                        Gravity=Gravity.BottomCenter,
                        Spacing=5,
                        Height=Length.SizeToFit,
                        InitSubViews = new View[]
                        {
                            _learnMode = new CheckBox(T("&Learn Mode"))
                            {
                                Id="checkLearnMode",
                                Checked=false, 
                                Click=()=>
                                {
                                    // Toggling the box attaches or detaches the learn monitor to
                                    // the current filter right away. SetFilter also reads this box
                                    // to decide whether to reattach when the filter changes.
                                    if (_learnMode.Checked)
                                        ConnectLearnHook();
                                    else
                                        DisconnectLearnHook();
                                },
                                Visible=CantabileApp.Instance.Environment.IsStarted,
                            },
                            new View{ Width=-1 },

                            new Button(T("&File"))
                            {
                                Id="buttonFile",
                                HasDropArrow=true,
                                PopupMenu=CreateFileMenu(),
                            },


                            new Button(T("&Add"))
                            {
                                Id="buttonAdd",
                                HasDropArrow=true,
                                PopupMenu=new Menu()
                                {
                                    InitItems = new MenuItem[]
                                    {
                                        new MenuItemAdd(MidiFilterItemType.ChannelMap),
                                        new MenuItemAdd(MidiFilterItemType.ChannelSelect),
                                        new MenuItemAdd(MidiFilterItemType.CC),
                                        new MenuItemAdd(MidiFilterItemType.CCLatch),
                                        new MenuItemAdd(MidiFilterItemType.CCToProgram),
                                        new MenuItemAdd(MidiFilterItemType.Transpose),
                                        new MenuItemAdd(MidiFilterItemType.VelocityCurve),
                                        new MenuItemAdd(MidiFilterItemType.VelocityGate),
                                        new MenuItemAdd(MidiFilterItemType.VelocityRamp),
                                        new MenuItemAdd(MidiFilterItemType.KeyRange),
                                        new MenuItemAdd(MidiFilterItemType.KeyRangeToNote),
                                        new MenuItemAdd(MidiFilterItemType.NoteAsController),
                                        new MenuItemAdd(MidiFilterItemType.CCToNote),
                                        new MenuItemAdd(MidiFilterItemType.SuppressEvents),
                                        new MenuItemAdd(MidiFilterItemType.ButtonBank),
                                        new MenuItemAdd(MidiFilterItemType.Split),
                                        new MenuItemAdd(MidiFilterItemType.AfterTouchToController),
                                        new MenuItemAdd(MidiFilterItemType.ParameterAutomation),
                                        new MenuItemAdd(MidiFilterItemType.HuiSwitchDecoder),
                                        new MenuItemAdd(MidiFilterItemType.ProgramMap),
                                        new MenuItemAdd(MidiFilterItemType.Sostenuto),
                                        new MenuItemAdd(MidiFilterItemType.SysexEncoder),
                                        new MenuItemAdd(MidiFilterItemType.SysexDecoder),
                                        new MenuItemAdd(MidiFilterItemType.StickyNote),
                                        new MenuItemAdd(MidiFilterItemType.SysexPatcher),
                                        new MenuItemAdd(MidiFilterItemType.VoiceAllocator),
                                        new MenuItemAdd(MidiFilterItemType.NoteMap),
                                    }.OrderBy(x => x.Title.Replace("&", "")), // Because some lack the initial &
                                    MenuOpening=(menu) =>
                                    {
                                        // Can't add automation without an automation target
                                        menu.Items.OfType<MenuItemAdd>().First(x => x.ItemType == MidiFilterItemType.ParameterAutomation).Enabled = _filter.AutomationTarget != null;
                                    },
                                    ContainedItemClicked=OnAddItem,
                                }
                            },

                            new Button(T("&Edit"))
                            {
                                Id="buttonEdit",
                                HasDropArrow=true,
                                PopupMenu=CreateEditMenu(),
                            },


                            _okButton=new Button(T("OK"))
                            {
                                Id="buttonOK",
                                IsDefault=true,
                            },

                            _cancelButton=new Button(T("Cancel"))
                            {
                                Id="buttonCancel",
                                IsCancel=true,
                            },
                        },
                    },
                }
            };

            // The monitor exists for the dialog's lifetime. Its Group is set only while the engine
            // runs (EngineDidStart and EngineWillStop), and its MidiSource only while learn mode
            // is connected.
            _learnMonitor = new MidiMonitor();
            _learnMonitor.DebugName = "Midi Filter Learn Monitor";
            _learnMonitor.Callback = OnMidiData;
        }

        /// <summary>
        /// Creates a dialog for a bare filter with no owning object, so there are no detach or
        /// description events and the title stays the default.
        /// </summary>
        public MidiFilterDialog(MidiFilter filter) : this()
        {
            SetFilter(filter);
        }

        public MidiFilterDialog(IObjectWithMidiFilter obj) : this()
        {
            SetObject(obj);
        }



        /// <summary>
        /// Attaches the learn monitor to the engine's output execution group. OnWillOpen calls this
        /// directly if the engine is already running when the dialog opens.
        /// </summary>
        void EngineDidStart()
        {
            _learnMonitor.Group = CantabileApp.Instance.Environment.OutputExecutionGroup;
        }

        void EngineWillStop()
        {
            _learnMonitor.Group = null;
        }


        /// <summary>
        /// Hides learn mode while the engine is stopped and unchecks the box whenever the started
        /// state changes, so learning has to be turned on again by the user.
        /// </summary>
        void EngineStateChange()
        {
            _learnMode.Visible = CantabileApp.Instance.Environment.IsStarted;
            _learnMode.Checked = false;
        }

        /// <summary>
        /// Switches the dialog to another filter, or to none when filter is null. The learn hook is
        /// removed first because DisconnectLearnHook clears LearnItem on the current _filter. Doing
        /// it after the assignment would leave the old filter's LearnItem set.
        /// </summary>
        void SetFilter(MidiFilter filter)
        {
            if (_filter != null)
            {
                DisconnectLearnHook();
            }

            _filter = filter;
            if (_filter != null)
            {
                // The undo manager is stored in the filter's ClientData. Undo history therefore
                // belongs to the filter and survives the dialog being retargeted to another object
                // and back.
                var cd = _filter.ClientData as ClientData;
                if (cd == null)
                {
                    cd = new ClientData();
                    cd.UndoManager = new UndoManager<MidiFilterDialog>();
                    _filter.ClientData = cd;
                }

                _undoManager = cd.UndoManager;

                // _learnConnected is false after the disconnect above, so this reconnect actually
                // attaches the monitor to the new filter's source.
                if (_learnMode.Checked)
                    ConnectLearnHook();

                _list.Items.Clear();
                _list.Items.AddRange(_filter.Items);
                // Appends the null end marker. AllItems and SelectedItems filter it out, and
                // OnDelete and CanMoveDown keep it in last place.
                _list.Items.Add(null);
                // Index 0 is the first item, or the end marker when the filter is empty, which
                // leaves no real selection.
                _list.SelectedIndex = 0;
            }
            else
            {
                _list.Items.Clear();
                _list.SelectedIndex = -1;
            }

            // Called explicitly so the group box and LearnItem match the new list contents even
            // when the selection event does not fire.
            SelectionChanged();
        }

        void OnObjectDetached()
        {
            SetObject(null);
        }

        void OnObjectDescriptionChanged()
        {
            Title = string.Format(T("MIDI Filter - {0}"), _object.Description);
        }

        /// <summary>
        /// Returns early for the same object. Otherwise it moves the Detached and
        /// DescriptionChanged subscriptions to the new object and loads its filter. Passing null
        /// empties the dialog and hides it, which is how the shared editor is dismissed.
        /// </summary>
        void SetObject(IObjectWithMidiFilter obj)
        {
            if (_object == obj)
                return;

            // Cached panels are built for items of the previous filter, so they are thrown away
            // before any new selection can look them up.
            _panelMap.Clear();

            if (_object != null)
            {
                _object.Detached -= OnObjectDetached;
                _object.DescriptionChanged -= OnObjectDescriptionChanged;
            }

            _object = obj;

            if (obj!=null)
            {
                _object.Detached += OnObjectDetached;
                _object.DescriptionChanged += OnObjectDescriptionChanged;
            }

            if (obj != null)
            {
                SetFilter(obj == null ? null : obj.MidiFilter);
                OnObjectDescriptionChanged();
            }
            else
            {
                SetFilter(null);
                Hidden = true;
            }
        }

        /// <summary>
        /// Applies the check box state straight to the item and refreshes its row. No undo unit is
        /// created for this toggle.
        /// </summary>
        void OnItemEnableClick(MidiFilterItem item, bool Checked)
        {
            ItemWillBeEdited(item);

            item.Enabled = Checked;

            ItemWasEdited(item);
        }

        /// <summary>
        /// A non-modal dialog gets only a Close button. The engine events are subscribed here and
        /// removed in OnWillClose.
        /// </summary>
        protected override void OnWillOpen()
        {
            if (!IsModal)
            {
                _okButton.Gone = true;
                _cancelButton.Text = T("Close");
            }

            CantabileApp.Instance.Environment.DidStart += EngineDidStart;
            CantabileApp.Instance.Environment.WillStop += EngineWillStop;
            CantabileApp.Instance.Environment.StartedStateChange += EngineStateChange;

            // DidStart will not fire for an engine that is already running, so the monitor group
            // is set up here instead.
            if (CantabileApp.Instance.Environment.IsStarted)
                EngineDidStart();

            base.OnWillOpen();
        }

        /// <summary>
        /// Detaches the object and learn monitor before unsubscribing from the engine events. This
        /// leaves no handlers pointing at a closed dialog.
        /// </summary>
        protected override void OnWillClose()
        {
            SetObject(null);
            EngineWillStop();
            CantabileApp.Instance.Environment.DidStart -= EngineDidStart;
            CantabileApp.Instance.Environment.WillStop -= EngineWillStop;
            CantabileApp.Instance.Environment.StartedStateChange -= EngineStateChange;
            base.OnWillClose();
        }

        /// <summary>
        /// A modal dialog really closes. A non-modal one only detaches its object, which hides it
        /// so the shared instance can be shown again later.
        /// </summary>
        public override void OnClose()
        {
            if (IsModal)
                base.OnClose();
            else
                SetObject(null);
        }

        /// <summary>
        /// Runs for each event the learn monitor delivers. It acts only while learn mode is checked
        /// and only when the selected item already has a cached panel.
        /// </summary>
        void OnMidiData(MidiEvent e)
        {
            // Handle learning
            if (_learnMode.Checked)
            {
                // Find target control
                var ctl = (Content as View).LocalFocus;
                // Walks up from the focused view to the nearest tab-stop control, so a panel
                // receives the editable control rather than an inner child view.
                while (ctl != null && !ctl.TabStop)
                    ctl = ctl.Superview;

                // Send to the panel
                MidiFilterPanel panel;
                if (ctl != null && _selectedItem != null &&_panelMap.TryGetValue(_selectedItem, out panel))
                {
                    panel.OnMidiData(ctl, e);
                }
            }
        }

        /// <summary>
        /// Attaches the learn monitor to the filter's learn source and marks the selected item as
        /// the learn target. The flag makes repeat calls harmless. It needs a non-null _filter.
        /// </summary>
        void ConnectLearnHook()
        {
            if (_learnConnected)
                return;

            _learnMonitor.MidiSource = _filter.LearnMonitorSource;
            _filter.LearnItem = _selectedItem;

            _learnConnected = true;
        }

        /// <summary>
        /// Undoes ConnectLearnHook. The flag means calling it without a connection does nothing.
        /// </summary>
        void DisconnectLearnHook()
        {
            if (!_learnConnected)
                return;

            _filter.LearnItem = null;
            _learnMonitor.MidiSource = null;

            _learnConnected = false;
        }


        /// <summary>
        /// One instance shared by every Show call. It is assigned only in Show.
        /// </summary>
        static MidiFilterDialog _sharedEditor;
        CheckBox _learnMode;
        Button _okButton;
        Button _cancelButton;
        ListBox<MidiFilterItem> _list;
        GroupBox _itemGroup;
        /// <summary>
        /// Settings panels keyed by item, built on first selection and cleared whenever the object
        /// changes.
        /// </summary>
        Dictionary<MidiFilterItem, MidiFilterPanel> _panelMap = new Dictionary<MidiFilterItem, MidiFilterPanel>();
        /// <summary>
        /// The single selected item whose panel is on display, or null for no selection or a
        /// multiple selection.
        /// </summary>
        MidiFilterItem _selectedItem;
        Menu _contextMenu;
        UndoManager<MidiFilterDialog> _undoManager;


        bool _learnConnected;
        MidiMonitor _learnMonitor;

        /// <summary>
        /// Attached to MidiFilter.ClientData so each filter carries its own undo history.
        /// </summary>
        class ClientData
        {
            public UndoManager<MidiFilterDialog> UndoManager;
        }

        /// <summary>
        /// An Add-menu entry that carries its item type. OnAddItem uses the type to create the
        /// item, and the Add menu's MenuOpening uses it to find the automation entry.
        /// </summary>
        class MenuItemAdd : MenuItem
        {
            public MenuItemAdd(MidiFilterItemType itemType) : base(MidiFilterItem.NameFromEnum(itemType))
            {
                ItemType = itemType;
            }

            public MidiFilterItemType ItemType { get; private set; }
        }




        MidiFilter _filter;
        IObjectWithMidiFilter _object;


        /// <summary>
        /// The filter's items as the list shows them, without the null end marker.
        /// </summary>
        private IEnumerable<MidiFilterItem> AllItems
        {
            get
            {
                return _list.Items.Where(x => x != null);
            }
        }

        /// <summary>
        /// The selected items without the end marker, so selecting only "(end)" counts as no
        /// selection.
        /// </summary>
        private IEnumerable<MidiFilterItem> SelectedItems
        {
            get
            {
                return _list.SelectedItems.Where(x => x != null);
            }
        }

        private bool HaveSelection
        {
            get
            {
                return SelectedItems.Any();
            }
        }

        private bool SingleSelection
        {
            get
            {
                // Counts only real items, so an item selected together with the end marker still
                // counts as a single selection.
                return SelectedItems.Count() == 1;
            }
        }


        /// <summary>
        /// Shows the settings for a single selected item. For zero or several items it clears the
        /// group box and the learn target. Panels are created at most once per item and reused from
        /// _panelMap afterwards.
        /// </summary>
        void SelectionChanged()
        {
            var filters = SelectedItems.ToList();
            if (filters.Count == 0)
            {
                _itemGroup.Title = T("(no selection)");
                _itemGroup.ContentView = null;
                _selectedItem = null;
                if (_filter != null)
                {
                    _filter.LearnItem = null;
                }
                return;
            }

            if (filters.Count > 1)
            {
                _itemGroup.Title = T("(multiple selection)");
                _itemGroup.ContentView = null;
                _selectedItem = null;
                if (_filter != null)
                {
                    _filter.LearnItem = null;
                }
                return;
            }

            var newSelectedItem = filters[0];
            // Reselecting the item already on display keeps its panel and learn target as they
            // are. A zero or multiple selection resets _selectedItem to null, so the next single
            // selection always passes this check.
            if (_selectedItem==filters[0])
                return;
            _selectedItem = newSelectedItem;

            // Keeps the filter's learn target in step with the one displayed item, whether or not
            // learn mode is connected.
            _filter.LearnItem = newSelectedItem;

            // Menu names carry an ampersand accelerator, which is removed for the group title.
            _itemGroup.Title = MidiFilterItem.NameFromEnum(newSelectedItem.ItemType).Replace("&", "");

            MidiFilterPanel panel;
            if (!_panelMap.TryGetValue(newSelectedItem, out panel))
            {
                panel = CreatePanel(newSelectedItem);
                // If the item type has no panel, the method returns before ContentView is
                // replaced. The title and _selectedItem are already updated at this point.
                if (panel == null)
                    return;

                panel.Owner = this;
                var view = panel.CreateLayout();
                {
                    var layout = new LinearLayout(Orientation.Vertical);
                    layout.Width = -1;
                    layout.Height = -1;
                    layout.SubViews.Add(view);
                    {
                        // The comment box writes to the item the panel was built for. Capturing it
                        // here keeps later changes to _selectedItem from redirecting the writes.
                        var wrappedItem = _selectedItem;
                        // Declared before it is assigned so that the TextChanged lambda can refer
                        // to the text area it belongs to.
                        TextArea userNotes = null;
                        userNotes = new TextArea()
                        {
                            Width = -1,
                            Height = 40,
                            MarginTop = 5,
                            MarginBottom = 10,
                            PlaceholderText = T("Comments"),
                            Text = _selectedItem.UserNotes,
                            TextChanged = () =>
                            {
                                wrappedItem.UserNotes = userNotes.Text;
                            }
                        };

                        layout.SubViews.Add(userNotes);
                    }

                    // The cached view is the panel's own layout plus the comments box. Every later
                    // selection of this item reuses it from _panelMap.
                    panel._view = layout;
                }
                panel.UpdateDisplay();
                _panelMap.Add(newSelectedItem, panel);
            }
            _itemGroup.ContentView = panel._view;
        }


        public void ItemWillBeEdited(MidiFilterItem item)
        {
        }

        /// <summary>
        /// Refreshes the item's row so a changed description or enabled state shows up in the list.
        /// </summary>
        public void ItemWasEdited(MidiFilterItem item)
        {
            _list.UpdateItem(item);
        }

        /// <summary>
        /// Maps each item type to its settings panel. Every type offered by the Add menu has a
        /// case. A type without a case returns null, and SelectionChanged then shows no panel, so a
        /// new type needs entries both here and in the Add menu.
        /// </summary>
        static MidiFilterPanel CreatePanel(MidiFilterItem item)
        {
            switch (item.ItemType)
            {
                case MidiFilterItemType.ChannelMap:     return new Dialogs.MidiFilterPanels.ChannelMap(item);
                case MidiFilterItemType.CC:             return new Dialogs.MidiFilterPanels.CCMap(item);
                case MidiFilterItemType.ChannelSelect:  return new Dialogs.MidiFilterPanels.ChannelSelect(item);
                case MidiFilterItemType.Transpose:      return new Dialogs.MidiFilterPanels.Transpose(item);
                case MidiFilterItemType.CCLatch:        return new Dialogs.MidiFilterPanels.CCLatch(item);
                case MidiFilterItemType.CCToProgram:    return new Dialogs.MidiFilterPanels.CCToProgramMap(item);
                case MidiFilterItemType.VelocityCurve:  return new Dialogs.MidiFilterPanels.VelocityCurve(item);
                case MidiFilterItemType.VelocityGate:   return new Dialogs.MidiFilterPanels.VelocityGate(item);
                case MidiFilterItemType.Split:          return new Dialogs.MidiFilterPanels.Split(item);
                case MidiFilterItemType.KeyRange:       return new Dialogs.MidiFilterPanels.KeyRange(item);
                case MidiFilterItemType.VelocityRamp:   return new Dialogs.MidiFilterPanels.PitchedVelocityRamp(item);
                case MidiFilterItemType.NoteAsController: return new Dialogs.MidiFilterPanels.NoteAsController(item);
                case MidiFilterItemType.CCToNote:       return new Dialogs.MidiFilterPanels.CCToNote(item);
                case MidiFilterItemType.SuppressEvents: return new Dialogs.MidiFilterPanels.SuppressEvents(item);
                case MidiFilterItemType.ButtonBank:     return new Dialogs.MidiFilterPanels.ButtonBank(item);
                case MidiFilterItemType.AfterTouchToController: return new Dialogs.MidiFilterPanels.AfterTouchToController(item);
                case MidiFilterItemType.ParameterAutomation: return new Dialogs.MidiFilterPanels.ParameterAutomation(item);
                case MidiFilterItemType.HuiSwitchDecoder:    return new Dialogs.MidiFilterPanels.HuiSwitchDecoder(item);
                case MidiFilterItemType.ProgramMap:    return new Dialogs.MidiFilterPanels.ProgramMap(item);
                case MidiFilterItemType.Sostenuto:     return new Dialogs.MidiFilterPanels.Sostenuto(item);
                case MidiFilterItemType.SysexEncoder:     return new Dialogs.MidiFilterPanels.SysexEncoder(item);
                case MidiFilterItemType.SysexDecoder:     return new Dialogs.MidiFilterPanels.SysexDecoder(item);
                case MidiFilterItemType.KeyRangeToNote:     return new Dialogs.MidiFilterPanels.KeyRangeToNote(item);
                case MidiFilterItemType.StickyNote:     return new Dialogs.MidiFilterPanels.StickyNote(item);
                case MidiFilterItemType.SysexPatcher:     return new Dialogs.MidiFilterPanels.SysexPatcher(item);
                case MidiFilterItemType.VoiceAllocator:     return new Dialogs.MidiFilterPanels.VoiceAllocator(item);
                case MidiFilterItemType.NoteMap:     return new Dialogs.MidiFilterPanels.NoteMap(item);
                default: return null;
            }
        }

        /// <summary>
        /// Reads a JSON list of items from the chosen file and appends it to the filter as one
        /// undoable group. A parse or read failure is logged and reported, and the filter is left
        /// unchanged.
        /// </summary>
        void Import()
        {
            var dlg = new FileDialog()
                {
                    LoadFileTypes = new string[] {
                        T("MIDI Filter Files"), "*.cantabileMidiFilter",
                        T("All Files"), "*.*"
                    },
                };
            if (dlg.PromptOpen())
            {
                try
                {
                    var list=Topten.JsonKit.Json.ParseFile<List<MidiFilterItem>>(dlg.FileName);
                    _undoManager.StartGroup(T("Import Filter Items"));
                    // _filter.Items.Count is also the end marker's index in the list box, so
                    // imported items land just before "(end)".
                    _undoManager.Do(this, new UndoInsert(list, _filter.Items.Count));
                    _undoManager.EndGroup();
                }
                catch (Exception x)
                {
                    Log.Exception("Error importing midi filters", x);
                    MessageBox.Error(x.Message);
                }
            }
        }

        /// <summary>
        /// Writes the given items as JSON. WriteFileAtomic is used so that a failed write does not
        /// leave a partial file. Errors are logged and shown to the user.
        /// </summary>
        void Export(IEnumerable<MidiFilterItem> items)
        {
            var dlg = new FileDialog()
                {
                    LoadFileTypes = new string[] {
                        T("MIDI Filter Files"), "*.cantabileMidiFilter",
                        T("All Files"), "*.*"
                    },
                };
            if (dlg.PromptSave())
            {
                try
                {
                    Topten.JsonKit.Json.WriteFileAtomic(dlg.FileName, items);
                }
                catch (Exception x)
                {
                    Log.Exception("Error exporting midi filters", x);
                    MessageBox.Error(x.Message);
                }
            }
        }

        /// <summary>
        /// Export entries are enabled or disabled each time the menu opens, from the current items
        /// and selection.
        /// </summary>
        Menu CreateFileMenu()
        {
            return new Menu()
            {
                InitItems = new MenuBase[]
                {
                    new MenuItem(T("&Import...")) { Clicked=(mi)=>Import() },
                    new MenuSeparator(),

                    new MenuItem(T("E&xport All...")) 
                    { 
                        MenuOpening=(mi)=>mi.Enabled=AllItems.Any(),
                        Clicked=(mi)=>Export(AllItems) 
                    },

                    new MenuItem(T("Export &Selected...")) 
                    { 
                        MenuOpening=(mi)=>mi.Enabled=HaveSelection,
                        Clicked=(mi)=>Export(SelectedItems) 
                    },
                }
            };
        }

        /// <summary>
        /// The undo and redo entries show the pending action's description, or read "Can't Undo" or
        /// "Can't Redo" and are disabled. Paste is enabled only when the clipboard holds
        /// ClipboardFormat data.
        /// </summary>
        Menu CreateEditMenu()
        {
            return new Menu()
            {
                InitItems = new MenuBase[]
                {
                    new MenuItem(T("&Undo")) 
                    { 
                        // The lambdas read _undoManager when clicked, not when the menu is built,
                        // so they follow the current filter after SetFilter swaps managers.
                        Clicked=(mi)=>_undoManager.Undo(this),
                        MenuOpening=(mi)=>
                        {
                            if (_undoManager.CanUndo)
                            {
                                mi.Enabled=true;
                                mi.Title= T("&Undo ") + _undoManager.UndoDescription;
                            }
                            else
                            {
                                mi.Title = T("Can't Undo");
                                mi.Enabled = false;
                            }
                        }
                    },

                    new MenuItem(T("&Redo")) 
                    { 
                        Clicked=(mi)=>_undoManager.Redo(this),
                        MenuOpening=(mi)=>
                        {
                            if (_undoManager.CanRedo)
                            {
                                mi.Enabled=true;
                                mi.Title= T("&Redo ") + _undoManager.RedoDescription;
                            }
                            else
                            {
                                mi.Title = T("Can't Redo");
                                mi.Enabled = false;
                            }
                        }
                    },

                    new MenuSeparator(),

                    new MenuItem(T("Cu&t")) 
                    { 
                        MenuOpening=(mi)=>mi.Enabled=HaveSelection,
                        Clicked=(mi)=>OnCut()
                    },
                    new MenuItem(T("&Copy")) 
                    { 
                        MenuOpening=(mi)=>mi.Enabled=HaveSelection,
                        Clicked=(mi)=>OnCopy()
                    },
                    new MenuItem(T("&Paste"))
                    { 
                        MenuOpening=(mi)=>mi.Enabled=DataBundle.QueryClipboardFormat(ClipboardFormat),
                        Clicked=(mi)=>OnPaste()
                    },
                    new MenuItem(T("&Delete"))
                    { 
                        MenuOpening=(mi)=>mi.Enabled=HaveSelection,
                        Clicked=(mi)=>OnDelete()
                    },

                    new MenuSeparator(),
                    new MenuItem(T("Dupl&icate"))
                    { 
                        MenuOpening=(mi)=>mi.Enabled=SingleSelection,
                        Clicked=(mi)=>OnDuplicate()
                    },

                    new MenuSeparator(),
                    new MenuItem(T("Mo&ve Up"))
                    { 
                        MenuOpening=(mi)=>mi.Enabled=CanMoveUp(),
                        Clicked=(mi)=>OnMoveUp()
                    },
                    new MenuItem(T("Move Do&wn"))
                    { 
                        MenuOpening=(mi)=>mi.Enabled=CanMoveDown(),
                        Clicked=(mi)=>OnMoveDown()
                    },
                }
            };
        }

        /// <summary>
        /// A custom clipboard format whose payload is the selected items as a JSON string. OnCopy
        /// writes it and OnPaste reads it.
        /// </summary>
        const string ClipboardFormat = "Cantabile.MidiFilterItems";

        /// <summary>
        /// Copy followed by delete. The removal is recorded as its own Delete undo unit.
        /// </summary>
        void OnCut()
        {
            if (!HaveSelection)
                return;
            OnCopy();
            OnDelete();
        }

        void OnCopy()
        {
            if (!HaveSelection)
                return;
            var db = new DataBundle();
            db.Add(ClipboardFormat, Topten.JsonKit.Json.Format(SelectedItems));
            db.SetClipboard();
        }

        /// <summary>
        /// Pasted items go before the first selected index, or at the end when nothing real is
        /// selected. For example, with index 2 selected, two pasted items take indices 2 and 3, and
        /// the old item 2 moves to index 4.
        /// </summary>
        void OnPaste()
        {
            var db = DataBundle.FromClipboard();
            if (!db.QueryFormat(ClipboardFormat))
                return;
            var items = Topten.JsonKit.Json.Parse<List<MidiFilterItem>>(db.GetData<string>(ClipboardFormat));
            // A clipboard payload that parses to null is ignored.
            if (items == null)
                return;

            int insertPos;
            if (!HaveSelection)
                insertPos = _filter.Items.Count;
            else
                insertPos = _list.SelectedIndices[0];

            _undoManager.StartGroup(T("Paste"));
            _undoManager.Do(this, new UndoInsert(items, insertPos));
            _undoManager.EndGroup();
        }

        void OnDelete()
        {
            if (!HaveSelection)
                return;

            // Drops the end marker's index, which is always Count-1. With three items plus the
            // marker at index 3, a selection of {1, 3} deletes only index 1.
            _undoManager.Do(this, new UndoDelete(_list.SelectedIndices.Where(x => x != _list.Items.Count - 1)));
        }

        void OnDuplicate()
        {
            if (!SingleSelection)
                return;

            int pos = _list.SelectedIndices[0];
            // A JSON round trip makes a copy independent of the original. It is inserted right
            // after the original, at pos + 1.
            var newItem = Topten.JsonKit.Json.Clone(_list.Items[pos]);

            _undoManager.StartGroup(T("Duplicate"));
            _undoManager.Do(this, new UndoInsert(new MidiFilterItem[] { newItem }, pos + 1));
            _undoManager.EndGroup();
        }

        bool CanMoveDown()
        {
            // The last real item cannot move below the end marker. With three items, index 2 gives
            // 3 < 3, which is false.
            return SingleSelection && _list.SelectedIndices[0] + 1 < _filter.Items.Count;
        }

        bool CanMoveUp()
        {
            return SingleSelection && _list.SelectedIndices[0] > 0;
        }

        /// <summary>
        /// Swaps the single selected item with the one above it as an undoable move. CanMoveUp
        /// excludes index 0.
        /// </summary>
        void OnMoveUp()
        {
            if (!CanMoveUp())
                return;

            int pos = _list.SelectedIndices[0];
            _undoManager.Do(this, new UndoMove(pos, pos - 1));
        }

        void OnMoveDown()
        {
            if (!CanMoveDown())
                return;

            int pos = _list.SelectedIndices[0];
            _undoManager.Do(this, new UndoMove(pos, pos + 1));
        }

        void OnAddItem(MenuItem mi)
        {
            // Creates the item's concrete class from its type by calling a parameterless
            // constructor. The new item is appended before the end marker as an undo group named
            // after the type.
            var newItem = Activator.CreateInstance(MidiFilterItem.TypeFromEnum((mi as MenuItemAdd).ItemType)) as MidiFilterItem;

            _undoManager.StartGroup(string.Format(T("New {0}"), MidiFilterItem.NameFromEnum(newItem.ItemType).Replace("&","")));
            _undoManager.Do(this, new UndoInsert(new MidiFilterItem[] { newItem }, _filter.Items.Count));
            _undoManager.EndGroup();
        }

        private void SelectItem(MidiFilterItem item)
        {
            _list.SelectedItem = item;
        }

        /// <summary>
        /// Only assigns when the index differs from the current selection.
        /// </summary>
        private void SelectIndex(int index)
        {
            if (_list.SelectedIndex != index)
                _list.SelectedIndex = index;
        }

        /// <summary>
        /// Refreshes an item's cached panel if it has one, then selects the item and redraws its
        /// row.
        /// </summary>
        void UpdateDisplay(MidiFilterItem item)
        {
            MidiFilterPanel panel;
            if (_panelMap.TryGetValue(item, out panel))
                panel.UpdateDisplay();

            SelectItem(item);

            _list.UpdateItem(item);
        }

        /// <summary>
        /// Inserts a run of items at one index in both the filter and the list box. Because the two
        /// lists share indices, the same position is right for both, and the end marker stays last.
        /// </summary>
        class UndoInsert : UndoUnit<MidiFilterDialog>
        {
            public UndoInsert(IEnumerable<MidiFilterItem> items, int position) : base(T("Insert"))
            {
                _items = items.ToList();
                _position = position;
            }

            public override void Do(MidiFilterDialog context)
            {
                context._filter.Items.InsertRange(_position, _items);
                context._list.Items.InsertRange(_position, _items);
                // Selects exactly the inserted run. For example, inserting 2 items at position 5
                // selects indices 5 and 6.
                context._list.SelectedIndices = Enumerable.Range(_position, _items.Count).ToArray();
            }

            /// <summary>
            /// Removes the inserted run by deleting at the same index Count times, since each
            /// removal shifts the next item down into that slot. The list box and the filter are
            /// removed in the same order.
            /// </summary>
            public override void Undo(MidiFilterDialog context)
            {
                for (int i = 0; i < _items.Count; i++)
                {
                    context._list.Items.RemoveAt(_position);
                    context._filter.Items.RemoveAt(_position);
                }

                // Afterwards the selection moves to whatever now sits at the insert position,
                // which can be the end marker.
                context.SelectIndex(_position);
            }

            List<MidiFilterItem> _items;
            int _position;
        }

        /// <summary>
        /// Removes items at arbitrary indices in both lists. Redo reinserts the same item objects,
        /// not copies.
        /// </summary>
        class UndoDelete : UndoUnit<MidiFilterDialog>
        {
            public UndoDelete(IEnumerable<int> indicies) : base(T("Delete"))
            {
                // Sorting in descending order means removing a higher index never shifts a lower
                // index that is still to be removed. For example, {1, 4} removes 4 first and then
                // 1.
                _indicies = indicies.OrderByDescending(x => x).ToList();
            }

            public override void Do(MidiFilterDialog context)
            {
                // The removed items are captured on the first Do only, in the same descending
                // order as _indicies, so later redos and undos reuse the same objects.
                if (_items == null)
                {
                    _items = _indicies.Select(x => context._filter.Items[x]).ToList();
                }
                _indicies.ForEach(x =>
                {
                    context._list.Items.RemoveAt(x);
                    context._filter.Items.RemoveAt(x);
                });

                // The last entry of the descending list is the smallest deleted index. Whatever
                // moved into that slot becomes the selection.
                context.SelectIndex(_indicies[_indicies.Count - 1]);
            }

            public override void Undo(MidiFilterDialog context)
            {
                // Reinserts from the smallest index upward, so each index is valid when it is
                // used. For example, deleting B at 1 and E at 4 is undone by putting B back at 1
                // and then E at 4.
                for (int i = _indicies.Count - 1; i >= 0; i--)
                {
                    context._list.Items.Insert(_indicies[i], _items[i]);
                    context._filter.Items.Insert(_indicies[i], _items[i]);
                }

                // Reselects every restored item. SelectionChanged is then called so the group box
                // reflects the restored selection.
                context._list.SelectedIndices = _indicies.ToArray();
                context.SelectionChanged();
            }

            List<int> _indicies;
            List<MidiFilterItem> _items;
        }


        /// <summary>
        /// Moves one item between two indices in both lists and selects it at its new position.
        /// Undo applies the reverse move.
        /// </summary>
        class UndoMove : UndoUnit<MidiFilterDialog>
        {
            public UndoMove(int from, int to) : base(T("Move"))
            {
                _from = from;
                _to = to;
            }

            public override void Do(MidiFilterDialog context)
            {
                context._list.Items.Move(_from, _to);
                context._filter.Items.Move(_from, _to);
                context.SelectIndex(_to);
            }

            public override void Undo(MidiFilterDialog context)
            {
                context._list.Items.Move(_to, _from);
                context._filter.Items.Move(_to, _from);
                context.SelectIndex(_from);
            }

            int _from;
            int _to;
        }
    }
}
