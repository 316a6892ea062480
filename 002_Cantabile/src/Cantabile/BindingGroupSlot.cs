/*
 * A table row that shows one binding group: gripper, expander, MIDI activity indicator, enable
 * toggle, name with item count, and user notes. Init must be given the group before the row is
 * used. It subscribes to the group's UpdateDisplay and Activity events and refreshes the row, and
 * OnRetireView removes both handlers again. The name button's context menu issues command ids such
 * as "edit.rename", which reach this row through the CommandDispatcher that GetCommandTarget
 * returns.
 */
using Cantabile.Dialogs;
using System;
using Topten.GuiKit;

namespace Cantabile
{
	public class BindingGroupSlot : TableRow, IProvideCommandTarget, IViewWithActiveObject
	{
		public BindingGroupSlot()
			: base("TableRow_TopLevelItem")
		{
			_commandDispatcher = new CommandDispatcher(this);

			InitSubViews = new View[]
			{
				// Left
				new LinearLayout(Orientation.Horizontal)
				{
					Gravity = Gravity.Top | Gravity.Left,
					InitSubViews = new View[]
					{
						// Gripper
						new Gripper(),

						// Expander
						_expandButton = new ExpandButton(),

						// Activity indicator
						_activity = new MidiActivityIndicator(),

						// Enable button
						_enabledButton = new SymbolButton("SlotEnableButton")
						{
							Id = "buttonEnable",
							InternalId = (int)BindingSlotInternalId.Enable,
							Click = () =>
							{
								_group.Enabled = !_group.Enabled;
							},
							PointerLock = MainWindow.Instance.IsPointerLocked,
							TooltipInfo = new CantabileTooltipInfo(T("Enabled"), T("Enables or disables this binding group.")),
						},
					}
				},

				// Group name
				_name = new SlotButton("")
				{
					Id = "buttonGroupName",
					Width = -1,
					InternalId = (int)BindingSlotInternalId.Label,
					GetContextMenu = GetContextMenu
				},

				// Filler
				new View()
				{
					ColumnSpan = 9,
				},

				// User notes
				_userNotes = new SlotButton("")
				{
					Id = "buttonUserNotes",
					InternalId = (int)BindingSlotInternalId.UserNotes,
					Click = () =>
					{
						var dlg = new UserNotesDialog(_group.UserNotes);
						if (dlg.DoModal())
						{
							_group.UserNotes = dlg.UserNotes;
						}
					},
					TooltipInfo = new CantabileTooltipInfo(T("Comments"), T("Click to enter your own notes and reminders.")),
					PointerLock = MainWindow.Instance.IsPointerLocked,
				}
			};
		}

		public override string OnGetClassName()
		{
			return "BindingGroupSlot";
		}

		/// <summary>
		/// Returns false, yet ActiveObject still exposes the bound group, which is null until Init
		/// runs.
		/// </summary>
		public bool MonitorsActiveObject
		{
			get { return false; }
		}

		public object ActiveObject
		{
			get
			{
				return _group;
			}
		}

		ExpandButton _expandButton;
		SlotButton _name;
		SlotButton _userNotes;
		BindingGroup _group;
		MidiActivityIndicator _activity;
		SymbolButton _enabledButton;
		CommandDispatcher _commandDispatcher;

		/// <summary>
		/// The same dispatcher is returned whatever the id, so each command is resolved against
		/// this row's Command-attributed methods.
		/// </summary>
		ICommandTarget IProvideCommandTarget.GetCommandTarget(string id)
		{
			return _commandDispatcher;
		}

		/// <summary>
		/// Copies every displayed value from the group, so any change the group signals is shown by
		/// running this once.
		/// </summary>
		void OnUpdateDisplay()
		{
			SlotColor = _group.SlotColor;
			_expandButton.StateChecked = _group.Expanded;
			_enabledButton.StateChecked = _group.Enabled;
			// For example, a group named "Drums" holding 3 items shows "Drums (3)".
			_name.Text = _group.Name + string.Format(" ({0})", _group.Count);
			// Null or empty notes are shown as "-" so the button always has visible text.
			_userNotes.Text = string.IsNullOrEmpty(_group.UserNotes) ? "-" : _group.UserNotes;
		}

		public void Init(BindingGroup group)
		{
			_group = group;
			_group.UpdateDisplay += OnUpdateDisplay;
			_group.Activity += OnActivity;
			// Runs once straight away so the row shows the group's current state before any event
			// arrives.
			OnUpdateDisplay();
		}

		protected override void OnRetireView()
		{
			// The null check covers a row that is retired before Init was ever called.
			if (_group != null)
			{
				_group.UpdateDisplay -= OnUpdateDisplay;
				_group.Activity -= OnActivity;
			}

			base.OnRetireView();
		}

		void OnActivity(bool delivered)
		{
			// Every activity event sets the indicator to Active, whether or not the message was
			// delivered.
			_activity.SetActivity(Core.MidiActivityLevel.Active);
		}

		Menu GetContextMenu()
		{
			// Built anew on each request because ColorMenu is tied to this row's group, unlike the
			// footer's shared menu.
			var menu = new Menu()
			{
				InitItems = new MenuBase[]
				{
					new MenuItem(T("Re&name..."), "edit.rename"),
					new MenuSeparator(),
					new ColorMenu(_group),
					new MenuSeparator(),
					new MenuItem(T("Cu&t"), "edit.cut"),
					new MenuItem(T("&Copy"), "edit.copy"),
					new MenuItem(T("&Paste"), "edit.paste"),
					new MenuItem(T("&Delete"), "edit.delete"),
				}
			};

			return menu;
		}

		[Command("edit.rename")]
		void onRename()
		{
			var dlg = new RenameDialog(
				T("Rename Binding Group"),
				_group.Name,
				(x) => { });

			dlg.AllowBlank = false;
			if (!dlg.DoModal())
				return;

			// The new name is passed to the group's Owner instead of being set on the group
			// itself.
			_group.Owner.RenameGroup(_group, dlg.NewName);
		}

		void onToggleEnabled()
		{
			_group.Enabled = !_group.Enabled;
		}

		void onShowUserNotes()
		{
			var dlg = new UserNotesDialog(_group.UserNotes);
			if (dlg.DoModal())
			{
				_group.UserNotes = dlg.UserNotes;
			}
		}
	}
}
