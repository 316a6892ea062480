/*
 * A footer row for the bindings table that adds binding groups. It shows a gripper and an "Add
 * Group" slot button. Clicking the button asks for a group name in a modal dialog, and if
 * confirmed inserts the new group into the enclosing BindingsPanel's rack bindings. Right-clicking
 * offers a paste menu that all footer rows share.
 */
using Cantabile.Dialogs;
using Topten.GuiKit;

namespace Cantabile
{
	class AddGroupFooterSlot : TableRow
	{
		public AddGroupFooterSlot()
		    : base("TableRow_TopLevelFooter")
		{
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
					},
				},

				// Slot
				_button = new SlotButton(T("Add Group"))
				{
					InternalId = (int)BindingSlotInternalId.NewItem,
					Click = OnInsertClick,
					GetContextMenu = GetContextMenu,
					TooltipInfo = new CantabileTooltipInfo(T("Add Group"), T("Adds a new binding group.")),
					PointerLock = MainWindow.Instance.IsPointerLocked,
				},
			};
		}

		public override string OnGetClassName()
		{
			return "AddGroupSlot";
		}

		SlotButton _button;

		void OnInsertClick()
		{
			var group = CreateNewGroup();
			// A null group means the dialog was not confirmed, so nothing is inserted.
			if (group == null)
				return;
			SuperviewOfType<BindingsPanel>().RackBase.Bindings.InsertGroup(-1, group);
		}

		/// <summary>
		/// Returns null when DoModal reports the dialog was not confirmed, otherwise a new group
		/// named from the dialog's NewName.
		/// </summary>
		public static BindingGroup CreateNewGroup()
		{
			// The no-op callback ignores edits while the dialog is open, and only the final
			// NewName is used.
			var dlg = new RenameDialog(
				T("Binding Group Name"),
				"",
				(x) => { });

			dlg.AllowBlank = false;
			if (!dlg.DoModal())
				return null;

			return new BindingGroup(dlg.NewName);
		}

		/// <summary>
		/// Built on first request and then reused by every footer row, because its single item does
		/// not depend on any row.
		/// </summary>
		static Menu _contextMenu = null;

		static Menu GetContextMenu()
		{
			if (_contextMenu == null)
			{
				_contextMenu = new Menu()
				{
					InitItems = new MenuBase[]
					{
						new MenuItem(T("&Paste"), "edit.paste"),
					}
				};
			}

			return _contextMenu;
		}
	}


}
