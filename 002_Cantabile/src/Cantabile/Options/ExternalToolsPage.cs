/*
 * Lets the user edit a list of external tools on a working copy, committing it to the main window
 * only on apply. OnDidLoad fills the list box with clones of the main window's tools. The text
 * fields and check boxes show one tool at a time: the one held in _displayedItem. Each selection
 * change first writes the controls back into that tool, then loads the newly selected one.
 * ApplyChanges flushes the last edits and swaps the main window's list for the edited copies.
 */
using Cantabile.Gui.Controls;
using Cantabile.Tools;
using System.Linq;
using Topten.GuiKit;
using Topten.GuiKit.Controls;
using Topten.GuiKit.Gtk;
using Topten.JsonKit;

namespace Cantabile.Options
{
	class ExternalToolsPage : OptionsPage
	{
		Button _addButton;
		/// <summary>
		/// Holds clones rather than the main window's own objects, so edits that are never applied
		/// leave the live tools untouched.
		/// </summary>
		ListBox<ExternalTool> _list;
		TextField _menuText;
		TextField _command;
		TextField _initialDir;
		CheckBox _showInToolsMenu;
		CheckBox _showOnMidiFiles;
		CheckBox _showOnAudioFiles;
		CheckBox _promptBeforeExecuting;
		CheckBox _runOnStartup;
		Button _moveUp;
		Button _moveDown;

		public ExternalToolsPage() : base(T("External Tools"))
		{
		}

		public override void OnDidLoad()
		{
			base.OnDidLoad();

			// Initialize list, making a copy of the current items
			_list.Items.AddRange(MainWindow.Instance.ExternalTools.Select(x => x.Clone()));

			// Select first item
			_list.SelectedIndex = 0;
			showSelectedItem();
		}

		/// <summary>
		/// The order matters: without updateItem first, edits to the tool still on screen would be
		/// lost, because they only reach the item on a selection change.
		/// </summary>
		public override void ApplyChanges()
		{
			// Update the current item
			updateItem();

			// Assign to main window
			MainWindow.Instance.ExternalTools.Clear();
			MainWindow.Instance.ExternalTools.AddRange(_list.Items);
		}

		void EnableControls(bool enable)
		{
			// Disables every control except the list, the Add button, the title and the layout
			// containers, so an empty selection still allows adding a tool. The move buttons are
			// caught here too; showSelectedItem re-evaluates them afterwards.
			RootView.AllSubViews().Where(x => !_list.IsSubviewOrSame(x) && x != _addButton && !(x is OutsetTitleLabel) && !(x is LayoutContainer)).ForEach(x => x.Enabled = enable);
			if (!enable)
			{
				// Clears the fields so no values from the previously shown tool linger while
				// nothing is selected.
				RootView.AllSubViews().OfType<TextField>().ForEach(x => x.Text = "");
			}
		}

		/// <summary>
		/// Tracks the tool whose values are in the controls, separately from the list selection. By
		/// the time SelectionChanged runs, the selection already points at the new item, and
		/// updateItem still needs the old one.
		/// </summary>
		ExternalTool _displayedItem;

		void showSelectedItem()
		{
			var item = _list.SelectedItem;
			_displayedItem = item;

			// Enable/disable controls
			EnableControls(item != null);
			if (item == null)
				return;

			// Update controls
			_menuText.Text = item.MenuText;
			_command.Text = item.Command;
			_initialDir.Text = item.InitialDirectory;
			_showInToolsMenu.Checked = item.ShowInToolsMenu;
			_showOnMidiFiles.Checked = item.ShowOnMidiFiles;
			_showOnAudioFiles.Checked = item.ShowOnAudioFiles;
			_promptBeforeExecuting.Checked = item.PromptBeforeExecuting;
			_runOnStartup.Checked = item.RunOnStartup;

			// Must come after EnableControls(true), which would otherwise leave both move buttons
			// enabled at the ends of the list.
			UpdateMoveButtons();
		}

		/// <summary>
		/// Copies the control values into the displayed tool; with nothing displayed it does
		/// nothing.
		/// </summary>
		void updateItem()
		{
			var item = _displayedItem;
			if (item == null)
				return;

			item.MenuText = _menuText.Text;
			item.Command = _command.Text;
			item.InitialDirectory = _initialDir.Text;
			item.ShowInToolsMenu = _showInToolsMenu.Checked;
			item.ShowOnMidiFiles = _showOnMidiFiles.Checked;
			item.ShowOnAudioFiles = _showOnAudioFiles.Checked;
			item.PromptBeforeExecuting = _promptBeforeExecuting.Checked;
			item.RunOnStartup = _runOnStartup.Checked;
		}

		void onAdd()
		{
			_list.Items.Add(new ExternalTool { MenuText = T("[New Tool]") });
			_list.SelectedIndex = _list.Items.Count - 1;
			// Invokes the selection handler directly, so the previous tool is saved and the new
			// one is loaded into the controls.
			_list.SelectionChanged();
		}

		void onRemove()
		{
			var current = _list.SelectedIndex;
			if (current >= 0)
				_list.Items.RemoveAt(current);
			// Keeps the same position, or the new last item when the last one was removed. For
			// example, removing index 2 of 3 leaves 2 items, and since 2 is not below 2, index 1
			// is selected. Removing the only item selects -1, which disables the editors.
			_list.SelectedIndex = current < _list.Items.Count ? current : _list.Items.Count - 1;
			// The removed tool is still _displayedItem here, so updateItem writes into an object
			// that is no longer in the list before the new selection is shown.
			_list.SelectionChanged();
		}

		void onMoveUp()
		{
			if (_list.SelectedIndex > 0)
			{
				_list.Items.Move(_list.SelectedIndex, _list.SelectedIndex - 1);
				UpdateMoveButtons();
			}
		}

		void onMoveDown()
		{
			if (_list.SelectedIndex + 1 < _list.Items.Count)
			{
				_list.Items.Move(_list.SelectedIndex, _list.SelectedIndex + 1);
				UpdateMoveButtons();
			}
		}

		void UpdateMoveButtons()
		{
			// Up needs an item above and down needs one below. With 3 items and index 2 selected,
			// up is enabled and down is disabled.
			_moveUp.Enabled = _list.SelectedIndex > 0;
			_moveDown.Enabled = _list.SelectedIndex + 1 < _list.Items.Count;
		}

		public override View CreateLayout()
		{
			return new LinearLayout(Orientation.Vertical)
			{
				Padding = new EdgeInsets(20, -5, 10, 10),
				Spacing = 7,
				InitSubViews = new View[]
				{
					new OutsetTitleLabel(T("External Tools")),
					new LinearLayout(Orientation.Horizontal)
					{
						Height = -1,
						Weight = 1,
						Spacing = 10,
						InitSubViews = new View[]
						{
							// Left column
							_list = new ListBox<ExternalTool>()
							{
								Width = -1,
								Height = -1,
								Weight = 1,
								FormatItem = x => x.MenuText,
								SelectionChanged = () =>
								{
									// Save the old tool, then show the new one; reversing these
									// would overwrite the new tool with the old tool's values.
									updateItem();
									showSelectedItem();
								}
							},

							// Right column
							new LinearLayout(Orientation.Vertical)
							{
								Gravity = Gravity.Top | Gravity.Right,
								Width = -2,
								Spacing = 5,
								InitSubViews = new View[]
								{
									_addButton = new Button(T("&Add")) { Click = onAdd },
									new Button(T("&Delete")) { Click = onRemove },
									new LinearLayout(Orientation.Horizontal)
									{
										Spacing = 5,
										InitSubViews = new View[]
										{
											_moveUp = new Button("▲") { Width = -1, Click = onMoveUp },
											_moveDown = new Button("▼") { Width = -1, Click = onMoveDown },
										}
									}
								},
							}
						}
					},

					// Menu text text
					new LinearLayout(Orientation.Horizontal)
					{
						Height = -2,
						Spacing = 5,
						MarginTop = 10,
						InitSubViews = new View[]
						{
							new Label(T("&Menu Text:")) { Width = 90 },
							_menuText = new TextField() { Width = -1, TextChanged = () => { if (_displayedItem!=null) { _displayedItem.MenuText = _menuText.Text; _list.UpdateItemAt(_list.SelectedIndex); } } },
						},
					},

					// Command 
					new LinearLayout(Orientation.Horizontal)
					{
						Height = -2,
						Spacing = 5,
						InitSubViews = new View[]
						{
							new Label(T("&Command:")) { Width = 90 },
							_command  = new TextField() { Width = -1 },
							new Button("▶") 
							{ 
								MinHeight = 22,
                                Height = -1, 
								PopupMenu = VariableMenu.CreateWithBrowseFile(true, ()=>_command),
								PopupMenuAlignment = Gravity.Right,
							}
						}
					},

					// Initial Dir
					new LinearLayout(Orientation.Horizontal)
					{
						Height = -2,
						Spacing = 5,
						InitSubViews = new View[]
						{
							new Label(T("I&nitial Dir:")) { Width = 90 },
							_initialDir  = new TextField() { Width = -1 },
							new Button("▶")
							{
								MinHeight = 22,
                                Height = -1,
								PopupMenu = VariableMenu.CreateWithBrowseFolder(()=>_initialDir),
								PopupMenuAlignment = Gravity.Right,
							}
						}
					},

					// Options
					new LinearLayout(Orientation.Vertical)
					{
						Height = -2,
						InitSubViews = new View[]
						{
							new LinearLayout(Orientation.Horizontal)
							{
								Height = -2,
								Spacing = 5,
								InitSubViews = new View[]
								{
									new TextView(T("Menus:")) { Width = 90 },
									_showInToolsMenu = new CheckBox(T("&Tools")),
									_showOnMidiFiles = new CheckBox(T("M&IDI Files")),
									_showOnAudioFiles = new CheckBox(T("Audio &Files")),
								}
							},
							_promptBeforeExecuting = new CheckBox(T("Pr&ompt for confirmation before executing"))
							{
								MarginLeft = 95,
							},
							_runOnStartup = new CheckBox(T("A&utomatically run on startup"))
							{
								MarginLeft = 95,
							}
						}
					}
				}
			};
		}
	}
}
