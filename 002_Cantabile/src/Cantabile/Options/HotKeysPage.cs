/*
 * Holds the Hot Keys options page, which edits the main window's shortcut bindings through a
 * working list sorted by command name. OnDidLoad fills the list with new ShortcutKey objects built
 * from the authorized bindings; Add, Edit, Delete and Reset change only that list. ApplyChanges
 * refuses duplicate keys in the same context, then replaces the live bindings with the list plus
 * any bindings the current user is not authorized to see, and refreshes the menu. Bindings that
 * are not in the default map are drawn in bold.
 */
using Cantabile.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using static Topten.GuiKit.ColumnHeaders;
using Topten.GuiKit;

namespace Cantabile.Options
{
    partial class HotKeysPage : OptionsPage
	{
		HashSet<ShortcutKey> _defaultKeyMap;

		public HotKeysPage() : base(Translation.T("Hot Keys"))
		{
			// Default bindings kept for comparison, so the list can bold any binding that differs
			// from them.
			_defaultKeyMap = new HashSet<ShortcutKey>(new MainWindowShortcutKeys());
		}

		CommandList _commandList = CommandList.Instance;


		Button _addButton;
		Button _editButton;
		Button _deleteButton;
		ListBox<ShortcutKey> _list;

		public override void OnDidLoad()
		{
			base.OnDidLoad();

			// Flatten key binding list
			_list.Items.AddRange(
				MainWindow.Instance.ShortcutKeys
				.Where(x => CommandAuth.IsCommandAuthorized(x.id))
				.Select(x => new ShortcutKey(x))
				.OrderBy(x => _commandList.NameOfCommand(x.id))
			);

			_list.SelectedIndex = 0;
			showSelectedItem();
		}

		/// <summary>
		/// Compares every pair once; two entries clash only when both context and token match, and
		/// the first clash throws with both command names.
		/// </summary>
		void CheckDuplicates()
		{
			for (int i=0; i<_list.Items.Count; i++)
			{
				for (int j=i+1; j<_list.Items.Count; j++)
				{
					var itemI = _list.Items[i];
					var itemJ = _list.Items[j];

					if (itemI.Context != itemJ.Context)
						continue;

					if (itemI.Token == itemJ.Token)
					{
						throw new InvalidOperationException(string.Format(Translation.T("The key {0} is bound to both {1} and {2}"), itemI.DisplayKey, _commandList.NameOfCommand(itemI.id), _commandList.NameOfCommand(itemJ.id)));
					}
				}
			}

		}

		public override void ApplyChanges()
		{
			// Runs before anything is cleared, so a duplicate leaves the live bindings unchanged.
			CheckDuplicates();

			var keys = MainWindow.Instance.ShortcutKeys;

			// Preserve key bindings that the currently active user doesn't have permissions to
			var unuseableBindings = keys.Where(x => !CommandAuth.IsCommandAuthorized(x.id)).ToList();

			// Update bindings
			keys.Clear();
			keys.AddRange(_list.Items);
			keys.AddRange(unuseableBindings);

			// Update menu
			keys.UpdateMenu(MainWindow.Instance.Menu);
		}

		void EnableControls(bool enable)
		{
		}

		ShortcutKey _displayedItem;

		void showSelectedItem()
		{
			var key = _list.SelectedItem;
			_displayedItem = key;

			EnableControls(key != null);
		}



		void onAdd()
		{
			var key = new ShortcutKey();
			var dlg = new HotKeyDialog(this, key);
			if (!dlg.DoModal())
				return;

			// New keys go in by command name so the list stays sorted.
			int insertPos = FindInsertPos(key);
			_list.Items.Insert(insertPos, key);
			_list.SelectedIndex = insertPos;
			_list.EnsureIndexVisible(insertPos);
		}


		void onEdit()
		{
			var key = _list.SelectedItem;
			if (key == null)
				return;

			var dlg = new HotKeyDialog(this, key);
			if (!dlg.DoModal())
				return;

			// Removed and reinserted because the edit may have changed the command, and with it
			// the sort position.
			_list.Items.Remove(key);
			int insertPos = FindInsertPos(key);
			_list.Items.Insert(insertPos, key);
			_list.SelectedIndex = insertPos;
			_list.EnsureIndexVisible(insertPos);
		}

		/// <summary>
		/// Returns the first index whose command name compares greater than the new one, so equal
		/// names go after existing ones; for example, with names Copy and Paste, a new Cut returns
		/// 1, and an empty list returns 0.
		/// </summary>
		int FindInsertPos(ShortcutKey key)
		{
			var newName = _commandList.NameOfCommand(key.id);
			for (int i = 0; i < _list.Items.Count; i++)
			{
				if (string.Compare(_commandList.NameOfCommand(_list.Items[i].id), newName)>0)
				{
					return i;
				}
			}
			return _list.Items.Count;
		}

		void onRemove()
		{
			int sel = _list.SelectedIndex;

			if (sel >= 0)
			{
				_list.Items.RemoveAt(sel);
			}

			// Keeps the same index so the entry that moved up into the deleted row becomes
			// selected, then raises SelectionChanged so the displayed item is refreshed.
			_list.SelectedIndex = sel;
			_list.SelectionChanged();
		}

		void onReset()
		{
			if (!MessageBox.PromptYesNo(Translation.T("Are you sure you want to reset to the default set of key bindings")))
				return;

			_list.Items.Clear();
			// The default set is filtered by authorization, like the list built in
			// OnDidLoad.
			_list.Items.AddRange(new MainWindowShortcutKeys().Where(x => CommandAuth.IsCommandAuthorized(x.id)));
		}


		public override View CreateLayout()
		{
			return new LinearLayout(Orientation.Vertical)
			{
				Padding = new EdgeInsets(20, -5, 10, 10),
				Spacing = 7,

				InitSubViews = new View[]
				{
					new OutsetTitleLabel(Translation.T("Hot Keys")),

					_list = new ListBox<ShortcutKey>
					{
						Width = -1,
						Height = -1,
						Weight = 1,
						Columns = new Column[]
						{
							new Column(Translation.T("Command"), 280),
							new Column(Translation.T("Hot Key"), 150),
						},
						FormatSubItem = (item, pos)=>
						{
							if (pos == 0)
								return _commandList.NameOfCommand(item.id);

							return item.DisplayKey;
						},
						SelectionChanged = () => showSelectedItem(),
						DoubleClick = () => onEdit(),
						GetItemBold = (item)=>
						{
							// Bold marks a binding that is not in the default map.
							return !_defaultKeyMap.Contains(item);
						}
					},

					new LinearLayout(Orientation.Horizontal)
					{
						Gravity = Gravity.Right,
						Width = -1,
						Height = Size.Content,
						Spacing = 5,

						InitSubViews = new View[]
						{
							_addButton = new Button(Translation.T("&Add...")){Click = onAdd},
							_editButton = new Button(Translation.T("&Edit...")){Click = onEdit},
							_deleteButton = new Button(Translation.T("&Delete")){Click = onRemove},
							new Button(Translation.T("&Reset Defaults...")){Click = onReset},
						}
					}
				}
			};
		}
	}
}
