/*
 * Shows a list of MIDI ports and lets the user add, edit, duplicate, delete, copy, cut and paste
 * them, with a context menu for quick assignment. The ISite decides which features appear,
 * supplies and creates ports, and flips the in/out sense through IsInternal. CreateLayout must run
 * first because it stores the site and builds the list, and InitLayout then fills the list. Each
 * edit goes through the modal MidiPortDialog, which writes back to the port only on OK. EditPort
 * then keeps a single default per port type and reinserts the port in sorted order via
 * AddPortToList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DarkView;
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;
using Topten.JsonKit;
using Cantabile.Ports;
using Cantabile.Core;
using Topten.GuiKit.DataTransfer;
using Cantabile.Utils;

namespace Cantabile.Dialogs
{
	public class MidiPortsEditor
	{
		/// <summary>
		/// Callbacks that tell the editor which features to show and supply ports, assignable
		/// items, the clipboard format and the concrete port type used when pasting.
		/// </summary>
		public interface ISite
		{
			bool IsInternal { get; }
			bool HasSources { get; }
			bool HasTargets { get; }
			bool HasDefaults(bool source);
			bool HasAliases { get; }
			bool HasAssignments { get; }
			bool HasEnabled { get; }

			IEnumerable<IMidiPort> GetPorts();
			IMidiPort CreatePort(bool source);
			IEnumerable<string> GetAssignableItems(bool source);
			string GetAssignableItemName(bool source, string id);

			string ClipboardFormatName { get; }
			Type PortType { get; }
		}

		private ISite _site;
		/// <summary>
		/// Opaque object passed to every port assignment call; the editor never reads it itself.
		/// </summary>
		private object _config;
		private ListBox<IMidiPort> _listView;
		private Button _editButton;
		private Button _deleteButton;

		public  MidiPortsEditor()
		{
		}
		

		public IEnumerable<IMidiPort> GetPorts()
		{
			return _listView.Items;
		}

		/// <summary>
		/// Needs CreateLayout first, since _site and _listView are assigned there. The explicit
		/// SelectionChanged call sets the Edit/Delete buttons; with an empty list both end up
		/// disabled.
		/// </summary>
		public void InitLayout(object config)
		{
			_config = config;
			_listView.Items.AddRange(_site.GetPorts());
			if (_listView.Items.Count > 0)
			{
				_listView.SelectedIndex = 0;
			}
			_listView.SelectionChanged();
		}


		/// <summary>
		/// Re-adds the same items so each row is formatted again, because the Settings column reads
		/// assignments through _config. Before CreateLayout, only the config is stored.
		/// </summary>
		public void SetConfig(object config)
		{
 			_config = config;
			if (_listView != null)
			{
				var items = _listView.Items.ToArray();
				_listView.Items.Clear();
				_listView.Items.AddRange(items);
			}
		}

		public View CreateLayout(ISite site)
		{
			_site = site;

			return new LinearLayout(Orientation.Vertical)
			{
				Spacing = 5,
				InitSubViews = new View[]
				{
					(_listView = new ListBox<IMidiPort>
					{
						Width = -1,
						Height = -1,
						MultiSelect = true,

						Columns = new Column[] 
						{ 
							new Column(Translation.T("Name"), 170), 
							new Column(Translation.T("Settings"), 330)
						},

						FormatSubItem = (item, col) => 
						{ 
							// With IsInternal false, a source port reads "in: Name" and a target
							// reads "out: Name"; IsInternal true swaps the two. " (Default)" is
							// added only when the site supports defaults for that direction.
							if (col == 0)
								return $"{(item.IsSource ^ _site.IsInternal ? Translation.T("in") : Translation.T("out"))}: {item.Name}{(_site.HasDefaults(item.IsSource) && item.Default ? Translation.T(" (Default)") : "")}";

							if (!_site.HasAssignments)
								return "";

							// Settings column: the display names of the port's assignments, joined
							// with commas, or "(Not assigned)" when the result is empty.
							var ass = string.Join(", ", item.GetAssignments(_config).Select(x => _site.GetAssignableItemName(item.IsSource, x)));
							if (string.IsNullOrEmpty(ass))
								return Translation.T("(Not assigned)");

							// A mask of 0xFFFF (all 16 bits set) gets no suffix; any other mask is
							// appended in its formatted form when the edition has channel maps.
							if (item.ChannelMask != 0xFFFF && Edition.Has(Feature.MidiChannelMaps))
								ass = $"{ass} {ChannelMask.Format(item.ChannelMask)}";

							return ass;
						},
						GetItemCheck = item =>
						{
							return item.Enabled;
						},
						SetItemCheck = (item,value) =>
						{
							item.Enabled = value;
						},
						SelectionChanged = () => 
						{ 
							// Edit needs exactly one selected port; Delete works on any non-empty
							// selection.
							_editButton.Enabled = _listView.SelectedItem != null && _listView.SelectedCount == 1;
							_deleteButton.Enabled = _listView.SelectedItem != null;
						},
						DoubleClick = onEdit,
						ProvideContextMenu = GetContextMenu,
						KeyHandler = key => 
						{
							// Returning true leaves the key unhandled; false marks it consumed.
							// Key releases are always passed on.
							if (!key.IsPress)
								return true;

							// Uses an equality test, so Ctrl+Shift+C and similar combinations
							// don't trigger clipboard actions.
							if (Keyboard.CurrentModifiers == KeyModifier.Control)
							{
								switch (key.CharCode)
								{
									case 'C':
										onCopy();
										return false;
									case 'V':
										onPaste();
										return false;
									case 'X':
										onCut();
										return false;
								}

							}

							if (key.KeyCode == Keys.Delete && Keyboard.CurrentModifiers == 0)
							{
								onDelete();
								return false;
							}

							return true;
						
						}
					}),

					new LinearLayout(Orientation.Horizontal) 
					{
						Gravity = Gravity.Bottom | Gravity.Right,
						Height = -2,
						Spacing = 5,
						InitSubViews = new View[]
						{
							new Button(Translation.T("&Add"))
							{
								// Hidden uses the same IsInternal flip as the labels, so an
								// internal site offers input ports when it has targets.
								HasDropArrow = true,
								PopupMenu = new Menu(null)
								{
									InitItems = new MenuBase[]
									{
										new MenuItem(Translation.T("&Input Port..."), null)
										{
											Clicked = mi => onAddInputPort(),
											Hidden = _site.IsInternal ? !_site.HasTargets : !_site.HasSources,
										},
										new MenuItem(Translation.T("&Output Port..."), null)
										{
											Clicked = mi => onAddOutputPort(),
											Hidden = _site.IsInternal ? !_site.HasSources : !_site.HasTargets,
										},
										new MenuSeparator(),
										new MenuItem(Translation.T("&Duplicate..."), null)
										{
											Id = "duplicate",
											Clicked = mi => onDuplicate(),
										},
									},
									MenuOpening = m => 
									{
										// Checked each time the menu opens, so Duplicate follows
										// the current selection.
										m.ItemById("duplicate").Enabled = _listView.SelectedItem != null;
									}
								}
							},

							_editButton = new Button(Translation.T("&Edit"))
							{
								Click = onEdit,
							},

							_deleteButton = new Button(Translation.T("&Delete"))
							{
								Click = onDelete,
							},
						}
					},
				}

			};
		}

		/// <summary>
		/// Returns null when there is nothing to offer. Each menu item's Id is an assignable id,
		/// and "None" has a null Id. Only the first selected port is affected.
		/// </summary>
		Menu GetContextMenu()
		{
			// Only if site provides assignments
			if (!_site.HasAssignments)
				return null;

			// Get the selected item
			var index = _listView.SelectedIndex;
			if (index < 0)
				return null;
			var port = _listView.Items[index];

			// Get the available named targets
			var items =_site.GetAssignableItems(port.IsSource).ToList();
			if (items.Count == 0)
				return null;

			// Build the menu
			return new Menu(null)
			{
				InitItems = items.Select(x => new MenuItem(_site.GetAssignableItemName(port.IsSource, x), x)
				{
					Checked = port.GetSingleAssignment(_config) == x,
				}),
				
				Items = 
				{ 
					new MenuSeparator(),
					new MenuItem(Translation.T("&None"), null)
					{
						Checked = port.GetAssignments(_config) == null || port.GetAssignments(_config).Count == 0
					},
				},

				ContainedItemClicked = mi =>
				{
					// For the None entry, mi.Id is null.
					port.SetSingleAssignment(_config, mi.Id);
					_listView.UpdateItem(port);
				}
			};
		}

		// Edits a port (to edit a new one, just add it to the list first, then call this function)
		void EditPort(IMidiPort port, bool isNew)
		{
			// Do the dialog
			var dlg = new MidiPortDialog(_site, port, _config);
			// Nothing below runs on Cancel, and the port keeps whatever values the dialog left on
			// it.
			if (dlg.DoModal())
			{
				// A disabled port can't be the default
				if (_site.HasEnabled && _site.HasDefaults(port.IsSource) && !port.Enabled)
				{
					port.Default = false;
				}

				// Reset other default ports if required
				if (_site.HasDefaults(port.IsSource) && port.Default)
				{
					// Keeps one default per concrete port type. Other defaults of the same type
					// are cleared and redrawn. When a duplicate keeps its Default flag, this also
					// clears the original's.
					foreach (var i in _listView.Items.Where(x => x.GetType() == port.GetType() && x != port && x.Default))
					{
						i.Default = false;
						_listView.UpdateItem(i);
					}
				}

				// Remove it from the list (or we'll end up with two)
				if (!isNew)
					_listView.Items.Remove(port);

				// Find where to insert it in the list
				int index = AddPortToList(port);
				_listView.SelectedIndex = index;
			}
		}

		/// <summary>
		/// Inserts in two groups, by direction and then by case-insensitive name. Non-internal
		/// sites put sources first, and internal sites put targets first. A port goes after equal
		/// names. Example, non-internal, list [in A, in C, out B]: a new source "B" breaks at C,
		/// giving index 1; a new target "A" skips both sources and breaks at B, giving index 2.
		/// </summary>
		private int AddPortToList(IMidiPort port)
		{
			int index = 0;
			for (; index < _listView.Items.Count; index++)
			{
				var li = _listView.Items[index];

				if (_site.IsInternal)
				{
					if (!port.IsSource && li.IsSource)
						break;

					if (port.IsSource && !li.IsSource)
						continue;
				}
				else
				{
					if (!port.IsSource && li.IsSource)
						continue;

					if (port.IsSource && !li.IsSource)
						break;
				}

				// The third argument makes the comparison ignore case.
				if (string.Compare(port.Name, li.Name, true) < 0) 
					break;
			}

			// Insert it in the list
			_listView.Items.Insert(index, port);

			// Return it
			return index;
		}

		private void onAddInputPort()
		{
			// Source is true for non-internal sites, which matches the "in" label logic.
			EditPort(_site.CreatePort(!_site.IsInternal), true);
		}

		private void onAddOutputPort()
		{
			EditPort(_site.CreatePort(_site.IsInternal), true);
		}

		private void onDuplicate()
		{
			// Get selection
			var index = _listView.SelectedIndex;
			if (index < 0)
				return;
			var item = _listView.Items[index];

			// Do the edit
			var port = Json.Clone(item);
			EditPort(port, true);
		}


		private void onEdit()
		{
			// Get selection
			var index = _listView.SelectedIndex;
			if (index < 0)
				return;
			var item = _listView.Items[index];

			EditPort(item, false);
		}



		void onCut()
		{
			// Cut is copy followed by deleting the same selection.
			onCopy();
			onDelete();
		}

		void onCopy()
		{
			// Nothing?
			var items = _listView.SelectedItems;
			if (!items.Any())
				return;

			// Serialize to JSON
			var data = new DataBundle();
			// All selected ports are serialised together as a single JSON array.
			var json = Json.Format(items);
			data.Add(_site.ClipboardFormatName, json);
			data.SetClipboard();
		}

		void onPaste()
		{
			var dataFromClipboard = DataBundle.FromClipboard();
			if (!dataFromClipboard.QueryFormat(_site.ClipboardFormatName))
				return;

			// Builds a List of the site's concrete port type, so parsing creates real port objects
			// that an interface type alone couldn't supply.
			var dataTypeOfListOfT = typeof(List<>).MakeGenericType(_site.PortType);

			var bundles = (IEnumerable<IMidiPort>)Json.Parse(dataFromClipboard.GetData<string>(_site.ClipboardFormatName), dataTypeOfListOfT);
			foreach (var b in bundles)
			{
				if (_site.HasDefaults(b.IsSource))
				{
					// Pasted ports never become default, so the single-default rule holds without
					// touching existing ports.
					b.Default = false;
				}
				// Names are checked against the current list, which already holds earlier pasted
				// ports. Pasting the same port twice therefore yields two distinct names.
				b.Name = UniqueName.Find(b.Name, x => !_listView.Items.Any(y => y.Name == x));
				AddPortToList(b);
			}
			// Selects the pasted ports.
			_listView.SelectedItems = bundles;
		}

		private void onDelete()
		{
			// Takes a snapshot because removing items changes the live selection while it is being
			// enumerated.
			foreach (var i in _listView.SelectedItems.ToList())
			{
				_listView.Items.Remove(i);
			}
		}

		/// <summary>
		/// Modal editor for one port. The constructor loads the controls from the port, and OnOK
		/// alone writes them back. Controls the site or edition doesn't support are marked Gone.
		/// </summary>
		class MidiPortDialog : Dialog
		{
			ISite _site;
			object _config;
			IMidiPort _port;
			TextField _name;
			TextField _aliases;
			List<string> _assignableItems;
			List<string> _selectedAssignments;
			ListBox<string> _assignments;
			MidiChannelBar _channel;
			CheckBox _enabled;
			CheckBox _default;
			CheckBox _showInMonitor;
			CheckBox _includeInMaster;
			CheckBox _routeMidiClock;

			public MidiPortDialog(ISite site, IMidiPort port, object config)
			{
				_site = site;
				_config = config;

				// Same IsInternal flip as the list label, giving "Input" or "Output".
				Title = string.Format(Translation.T("MIDI {0} Port"), port.IsSource ^ _site.IsInternal ? Translation.T("Input") : Translation.T("Output"));
				Content = new LinearLayout(Orientation.Vertical)
				{
					MinWidth = 400,
					Padding = 10,
					Spacing = 5,
					InitSubViews = new View[]
					{
						new Label(Translation.T("&Name:")),

						_name = new TextField()
						{
							Width = -1,
						},

						new Label(Translation.T("&Aliases: (separate with commas)"))
						{
							Gone = !_site.HasAliases,
							MarginTop = 5,
						},

						_aliases = new TextField()
						{
							Width = -1,
							Gone = !_site.HasAliases,
						},

						new Label(Translation.T("A&ssignments:"))
						{
							Gone = !_site.HasAssignments,
							MarginTop = 5,
						},

						_assignments = new ListBox<string>()
						{
							Gone = !_site.HasAssignments,
							Width = -1,
							Height = 120,
							FormatSubItem = (item,pos) => 
							{
								// An assigned item that the site no longer lists as assignable is
								// still shown, marked "(disconnected)".
								return _assignableItems.Contains(item) ? _site.GetAssignableItemName(_port.IsSource, item) : string.Format("{0} (disconnected)", _site.GetAssignableItemName(_port.IsSource, item));
							},

							GetItemCheck = item =>
							{
								// Checks are backed by _selectedAssignments, a separate list, so
								// Cancel leaves the port's assignments unchanged.
								return _selectedAssignments.Contains(item);
							},

							SetItemCheck = (item,check) => 
							{
								if (check)
									_selectedAssignments.Add(item);
								else
									_selectedAssignments.Remove(item);
							}
						},


						new TextView(port.IsSource ? Translation.T("Listen on MIDI &Channels:") : Translation.T("Map all events to MIDI &Channel:"))
						{
							Gone = !_site.HasAssignments || !Edition.Has(Feature.MidiChannelMaps),
							MarginTop = 5,
						},

						_channel = new MidiChannelBar()
						{
							Gone = !_site.HasAssignments || !Edition.Has(Feature.MidiChannelMaps),
						},

						new LinearLayout(Orientation.Horizontal)
						{
							Gone = !Edition.Has(Feature.MidiChannelMaps),
							MarginTop = 15,
							MarginBottom = 15,
							Spacing = 20,
							InitSubViews = new View[]
							{
								new Button(Translation.T("MIDI &Filters..."))
								{
									Width  = 90,
									Click = OnMidiFilter,
								},

								new TextView(Translation.T("MIDI Filters provide more control over the MIDI events\npassing through this port"))
							}
						},

						_enabled = new CheckBox(Translation.T("&Enabled"))
						{
							Width = -1,
							Gone = !_site.HasEnabled,
							MarginTop = 10
						},

						_default = new CheckBox(Translation.T("Defa&ult Port"))
						{
							Width = -1,
							Gone = !_site.HasDefaults(port.IsSource),
							MarginTop = -2
						},

						_showInMonitor = new CheckBox(Translation.T("Show in M&onitor Panel"))
						{
							Width = -1,
							Gone = !(port is EnvironmentMidiPort),
							MarginTop = -2
						},

						_includeInMaster = new CheckBox(Translation.T("&Include in Master Indicator"))
						{
							Width = -1,
							Gone = !(port is EnvironmentMidiPort),
							MarginTop = -2
						},

						_routeMidiClock = new CheckBox(Translation.T("&Route MIDI Clock"))
						{
							Width = -1,
							Gone = !(port is EnvironmentMidiInputPort),
							MarginTop = -2
						},

						new OKCancelButtons(),
					},
				};

				// Store
				_port = port;

				// Get list of assignable ports
				if (_site.HasAssignments)
				{
					_assignableItems = _site.GetAssignableItems(_port.IsSource).ToList();
					_selectedAssignments = port.GetAssignments(_config).ToList();

					// The union of available items and current assignments, without duplicates and
					// sorted, so stale assignments stay visible and can be unchecked.
					var list = _assignableItems.Concat(port.GetAssignments(_config)).Distinct().OrderBy(x => x);
					_assignments.Items.AddRange(list);
				}

				// Set the config values
				_enabled.Checked = _site.HasEnabled && _port.Enabled;
				_default.Checked = _site.HasDefaults(_port.IsSource) && _port.Default;
				_showInMonitor.Checked = (port is EnvironmentMidiPort) ? ((EnvironmentMidiPort)port).ShowInMonitor : false;
				_includeInMaster.Checked = (port is EnvironmentMidiPort) ? ((EnvironmentMidiPort)port).IncludeInMasterIndicator : false;
				_routeMidiClock.Checked = (port is EnvironmentMidiInputPort) ? ((EnvironmentMidiInputPort)port).RouteMidiClock: false;

				_name.Text = _port.Name;
				if (_site.HasAliases)
				{
					_aliases.Text = _port.Aliases;
				}
				if (_port.IsSource)
				{
					// Sources may listen on several channels. Targets map to a single channel.
					_channel.MultiSelect = true;
				}
				else
				{
					_channel.MultiSelect = false;
					_channel.HasSameButton = true;
				}
				// Widened from the port's ushort mask; OnOK narrows it back.
				_channel.ChannelMask = (uint)_port.ChannelMask;

			}

			protected override void OnOK()
			{
				// Checks that the name is not blank before any port field is written.
				_name.Validate(!string.IsNullOrWhiteSpace(_name.Text), Translation.T("Please enter a name for the port"));

				_port.Name = _name.Text.Trim();
				if (_site.HasEnabled)
				{
					_port.Enabled = _enabled.Checked;
				}
				if (_site.HasDefaults(_port.IsSource))
				{
					_port.Default = _default.Checked;
				}
				if (_site.HasAliases)
				{
					_port.Aliases = _aliases.Text;
				}

				// Assignments and mask are written only for sites with assignments. When channel
				// maps are unavailable, the hidden bar still holds the port's own mask, so the
				// stored value stays the same.
				if (_site.HasAssignments)
				{
					// Store assignments
					_port.SetAssignments(_config, _selectedAssignments.ToList());

					// Store channel mask
					_port.ChannelMask = (ushort)_channel.ChannelMask;
				}

				if (_port is EnvironmentMidiPort)
				{
					var emp = _port as EnvironmentMidiPort;
					emp.ShowInMonitor = _showInMonitor.Checked;
					emp.IncludeInMasterIndicator = _includeInMaster.Checked;
				}

				if (_port is EnvironmentMidiInputPort)
				{
					var emp = _port as EnvironmentMidiInputPort;
					emp.RouteMidiClock = _routeMidiClock.Checked;
				}

				base.OnOK();
			}

            public void OnMidiFilter()
            {
                // Opens a separate modal dialog on the port's filter object, and its return value
                // is ignored.
                MidiFilterDialog dlg = new MidiFilterDialog(_port.MidiFilter);
                dlg.DoModal();
            }



		}
	}


}
