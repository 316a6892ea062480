/*
 * Options page that lists the shortcut keys of authorized commands, sorted by command display
 * name, and lets the user add, edit, delete or reset them to a scheme's defaults. All edits stay
 * in the page's list until ApplyChanges, which checks for duplicate sequences and then writes the
 * scheme and the keys back to the main window and refreshes its menu. The nested editor dialog
 * changes one ShortcutKey in place on OK and warns when its sequence clashes with another entry.
 */
using Cantabile;
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;
using Topten.GuiKit.Primitives;

internal sealed class ShortcutKeysPage : OptionsPage
{
	public ShortcutKeysPage() : base(Localizer.Translate("Shortcuts", null))
	{
	}

	public override void OnDidLoad()
	{
		base.OnDidLoad();
		_currentScheme = MainWindow2.Instance.GetShortcutScheme();
		// Holds the default keys; GetItemBold in CreateLayout shows in bold any list entry this
		// set does not contain.
		_systemKeys = new HashSet<ShortcutKey>(new MainWindowShortcutKeys());
		// Commands that fail CommandAuth are left out of the list, and edits go to new ShortcutKey
		// objects built from each entry, so the main window's keys stay as they were until
		// ApplyChanges.
		ShortcutKeysList.Items.AddRange(MainWindow2.Instance.ShortcutKeys.Where(x => CommandAuth.IsCommandAuthorized(x.id)).Select(x => new ShortcutKey(x)).OrderBy(FormatName));
		ShortcutKeysList.SelectedIndex = 0;
		UpdateButtons();
	}

	/// <summary>
	/// Compares every pair once, since j starts after i. Two entries clash only when they share a
	/// Context and have equal token sequences, so the same keys in different contexts are allowed.
	/// Throws with both command names for the first clash found.
	/// </summary>
	void VerifyNoDuplicates()
	{
		for (int i=0; i<ShortcutKeysList.Items.Count; i++)
		{
			for (int j=i+1; j<ShortcutKeysList.Items.Count; j++)
			{
				var outerKeys = ShortcutKeysList.Items[i];
				var innerKeys = ShortcutKeysList.Items[j];
				if (outerKeys.Context != innerKeys.Context)
					continue;

				if (outerKeys.Tokens.SequenceEqual(innerKeys.Tokens))
				{
					throw new InvalidOperationException(string.Format(Localizer.Translate("Duplicate shortcut: {0} (for {1} and {2})", null), outerKeys.DisplayKey, _commandNames.GetDisplayName(outerKeys.id), _commandNames.GetDisplayName(innerKeys.id)));
				}
			}
		}
	}

	// Called to apply any changes
	public override void ApplyChanges()
	{
		// Runs first so that a duplicate throws before the scheme or the key list is changed.
		VerifyNoDuplicates();

		// Update commands
		MainWindow2.Instance.SetShortcutScheme(_currentScheme);

		var ck = MainWindow2.Instance.ShortcutKeys;
		// The list holds only authorized commands, so commands that fail CommandAuth get their
		// keys back from a fresh default set; clearing and re-adding replaces the whole key list.
		var authorized = new MainWindowShortcutKeys().Where(x => !CommandAuth.IsCommandAuthorized(x.id)).ToList();
		ck.Clear();
		ck.AddRange(ShortcutKeysList.Items);
		ck.AddRange(authorized);

		// Save and update the menu item key bindings
		ck.UpdateMenu(MainWindow2.Instance.GetMenu(), false);
	}

	void EnableControls(bool bEnable)
	{
	}

	void UpdateButtons()
	{
		var sk = ShortcutKeysList.SelectedItem;
		_currentShortcutKey = sk;
		EnableControls(sk != null);
	}
	void ShortcutKeysList_SelectionChanged()
	{
		UpdateButtons();
	}

	// Called when a command is added
	void AddShortcut()
	{
		// The new key reaches the list only if the editor returns true; its place follows the
		// chosen command's display name.
		var newKey = new ShortcutKey();
		var dlg = new ShortcutKeyEditor(this, newKey);
		if (!dlg.DoModal())
			return;

		// Add it
		var pos = FindNewSortOrder(newKey);
		ShortcutKeysList.Items.Insert(pos, newKey);

		// Select it
		ShortcutKeysList.SelectedIndex = pos;
		ShortcutKeysList.EnsureIndexVisible(pos);
	}

	// Called to edit the shortcut key for the selected command
	void EditShortcutKey()
	{
		// Get selected command
		var sk = ShortcutKeysList.SelectedItem;
		if (sk == null)
			return;

		// Edit it
		var dlg = new ShortcutKeyEditor(this, sk);
		if (!dlg.DoModal())
			return;

		// Remove and re-insert
		ShortcutKeysList.Items.Remove(sk);
		// Removal comes first so the edited entry is not compared with itself; the command may
		// have changed, which can move it elsewhere in the name order.
		var pos = FindNewSortOrder(sk);
		ShortcutKeysList.Items.Insert(pos, sk);
		ShortcutKeysList.SelectedIndex = pos;
		ShortcutKeysList.EnsureIndexVisible(pos);
	}

	/// <summary>
	/// Linear scan that returns the index of the first entry whose display name sorts after the
	/// key's, or the count to append. With names Copy, Paste and Undo, a key for Delete gets 1; a
	/// key whose name equals an existing one goes after it.
	/// </summary>
	int FindNewSortOrder(ShortcutKey key)
	{
		var nameToSearch = _commandNames.GetDisplayName(key.id);
		for (int i=0; i< ShortcutKeysList.Items.Count; i++)
		{
			if (string.Compare(_commandNames.GetDisplayName(ShortcutKeysList.Items[i].id), nameToSearch) > 0)
			{
				return i;
			}
		}

		return ShortcutKeysList.Items.Count;
	}

	void UsingScheme(ShortcutKeyScheme scheme)
	{
		// Declining leaves the list and scheme untouched; on yes the list is replaced by the
		// authorized default keys, while the scheme is only handed to the main window in
		// ApplyChanges.
		if (!MessageBox.PromptYesNo(Localizer.Translate("This will delete the existing shortcut keys, are you sure you want to continue?", null)))
			return;

		_currentScheme = scheme;
		_systemKeys = new HashSet<ShortcutKey>(new MainWindowShortcutKeys());
		ShortcutKeysList.Items.Clear();
		ShortcutKeysList.Items.AddRange(new MainWindowShortcutKeys().Where(x => CommandAuth.IsCommandAuthorized(x.id)));
	}


	
	// Called to delete a shortcut key
	void DeleteShortcutKey()
	{
		// Delete it
		int nSel = ShortcutKeysList.SelectedIndex;
		if (nSel >= 0)
			ShortcutKeysList.Items.RemoveAt(nSel);

		// Select the new item at the same position
		ShortcutKeysList.SelectedIndex = nSel;
		// Keeping the index selects the entry that moved up into the deleted row; the handler is
		// invoked directly so UpdateButtons picks up the new selection.
		ShortcutKeysList.SelectionChanged.Invoke();
	}

	string FormatName(ShortcutKey key)
	{
		return _commandNames.GetDisplayName(key.id);
	}

	ShortcutKey _currentShortcutKey;
	HashSet<ShortcutKey> _systemKeys;
	ShortcutKeyScheme _currentScheme;
	ListBox<ShortcutKey> ShortcutKeysList;
	Button AddShortcutKeyButton;
	Button EditShortcutKeyButton;
	Button DeleteShortcutKeyButton;
	CommandNames _commandNames = CommandNames.GetInstance();

	public override View CreateLayout()
	{
		return new LinearLayout()
		{
			Padding = new EdgeInsets(20, -5, 10, 10),
			Spacing = 7,

			InitSubViews = new View[]
			{
				new OffsetLabel(Localizer.Translate("Shortcuts", null)),
				ShortcutKeysList = new ListBox<ShortcutKey>()
				{
					Width = AutoSize.FillParent,
					Height = AutoSize.FillParent,
					Weight = 1,
					Columns = new Column[]
					{
						new Column(Localizer.Translate("Command", null), 280),
						new Column(Localizer.Translate("Shortcut Key", null), 150),
					},
					FormatSubItem = (a, subItemIndex) =>
					{
						// Column 0 shows the command's display name, column 1 the key sequence
						// text.
						if (subItemIndex == 0)
						{
							return _commandNames.GetDisplayName(a.id);
						}
						else
						{
							return a.DisplayKey;
						}
					},

					SelectionChanged = ShortcutKeysList_SelectionChanged,
					DoubleClick = EditShortcutKey,
					GetItemBold = (a) => !_systemKeys.Contains(a),
				},
				new LinearLayout(Orientation.Horizontal)
				{
					Gravity = Gravity.Right,
					Width = AutoSize.FillParent,
					Height = AutoSize.WrapContent,
					Spacing = 5,
					InitSubViews = new []
					{
						AddShortcutKeyButton = new Button(Localizer.Translate("Add", null)) { Click = AddShortcut },
						EditShortcutKeyButton = new Button(Localizer.Translate("Edit", null)) { Click = EditShortcutKey },
						DeleteShortcutKeyButton = new Button(Localizer.Translate("Delete", null)) { Click = DeleteShortcutKey },
						new Button(Localizer.Translate("Reset", null))
						{
							HasDropArrow=true,
							PopupMenu = new Menu()
							{
								InitItems = new MenuBase[]
								{
									new MenuItem(Localizer.Translate("Modern", null)) { Clicked = a => UsingScheme(ShortcutKeyScheme.Modern) },
									new MenuItem(Localizer.Translate("Classic", null)) { Clicked = a => UsingScheme(ShortcutKeyScheme.Classic) },
								},
							},
						},
					},
				},
			},
		};
	}

	class ShortcutKeyEditor : Dialog
	{
		ComboBox<string> CommandsCombo;
		HotKeyField ShortcutKeyField;
		ShortcutKeysPage _parent;
		ShortcutKey _key;
		TextView KeyMeaning;

		/// <summary>
		/// Edits the given key in place: the command and key are written back only in OnOK, so
		/// Cancel leaves the key unchanged.
		/// </summary>
		public ShortcutKeyEditor(ShortcutKeysPage parent, ShortcutKey key)
		{
			Title = Localizer.Translate("Edit Shortcut Key", null);
			_parent = parent;
			_key = key;
			Content = new LinearLayout()
			{
				Padding = new EdgeInsets(10),
				Spacing = 8,

				InitSubViews = new View[]
				{
					new Label(Localizer.Translate("Command", null)),
					CommandsCombo = new ComboBox<string>()
					{
						FormatItem = FormatName,
						Width = AutoSize.FillParent,
						LoadItems = _parent._commandNames.GetCommandIds(),
						SelectedItem = _key.id,
						MinWidth = 300,
					},
					new Label(Localizer.Translate("Shortcut Key", null)),
					ShortcutKeyField = new HotKeyField()
					{
						Width = AutoSize.FillParent,
						Key = _key.Key,
						MaxSequenceLength = 3,
						Changed = Changed,
					},
					new LinearLayout(Orientation.Horizontal)
					{
						Gravity = Gravity.Right | Gravity.CenterY,
						InitSubViews = new []
						{
							new Button("Clear") { Click = ClearKey },
						},
					},
					KeyMeaning = new TextView("")
					{
						Width = AutoSize.FillParent,
						MeasurementText = "Script (Management) / Insert Blank Line"
					},
					new OKCancelButtons(Orientation.Horizontal),
				},
			};

			// Fills KeyMeaning for the starting key; it must run after Content is built because
			// Changed reads ShortcutKeyField and KeyMeaning.
			Changed();
		}

		// Called whenever the shortcut key field changes
		void Changed()
		{
			// A null key means the sequence is not complete yet (up to three steps are allowed),
			// so no conflict lookup is done.
			string strKey = ShortcutKeyField.Key;
			if (strKey == null)
			{
				KeyMeaning.Text = "Only completed sequences are checked for potential conflicts.";
				return;
			}
			else
			{
				var tokens = ShortcutKey.ParseKeyToTokens(strKey);

				// Look for existing key
				var sk = _parent.ShortcutKeysList.Items.FirstOrDefault(a => tokens.AsSpan().StartsWith(a.Tokens));
				// A match is any entry whose tokens form a leading part of the typed sequence, an
				// equal one included; finding the key being edited is not a conflict. Only the
				// first match is reported.
				if (sk == null || sk == _key)
				{
					KeyMeaning.Text = "Only completed sequences are checked for potential conflicts.";
					return;
				}

				KeyMeaning.Text = string.Format(Localizer.Translate("'{0}' uses the same key", null), _parent._commandNames.GetDisplayName(sk.id));
			}
		}

		// Called when OK button is clicked
		protected override void OnOK()
		{
			// Validity checks
			if (CommandsCombo.SelectedItem == null)
			{
				MessageBox.Error(Localizer.Translate("Please select a command", null));
				return;
			}

			// Both checks return without closing the dialog, so the key is not touched until a
			// command and a key are both set.
			if (ShortcutKeyField.Key == null)
			{
				MessageBox.Error(Localizer.Translate("Please enter a shortcut key", null));
				return;
			}

			// Update key
			_key.id = CommandsCombo.SelectedItem;
			_key.Key = ShortcutKeyField.Key;

			// Done
			base.OnOK();
		}

		string FormatName(string id)
		{
			return _parent._commandNames.GetDisplayName(id);
		}

		void ClearKey()
		{
			ShortcutKeyField.Key = "";
		}
	}

	class CommandSelector : ComboBox<QuickController.CommandBinding>
	{
		public CommandSelector()
		{
			Width = 200;
			FormatItem = a => a.Label;
			LoadItems = QuickController.GetCommandTable();
		}

		public QuickController.Command GetSelectedCommand()
		{
			// With nothing selected, RepeatLastCommand is returned.
			return SelectedItem?.Action ?? QuickController.Command.RepeatLastCommand;
		}

		public void SetSelectedCommand(QuickController.Command command)
		{
			// Selects nothing when no table entry has this command.
			SelectedItem = Items.FirstOrDefault(x => x.Action == command);
		}
	}
}
