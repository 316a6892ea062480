/*
 * Holds a JSON-mapped channel route record and a dialog that lists rack definition files in a
 * folder, filtered by typed text. OK is enabled only while the list has a selection. The chosen
 * path, whether from the list or from Browse, is read through GetSelectedFolder. Static fields
 * keep the window placement, column widths and sort order from one dialog to the next; they are
 * saved on close and restored in the constructor.
 */
using System.Collections.Generic;
using Cantabile;
using Topten.GuiKit;
using Topten.JsonKit;

/// <summary>
/// Each property is stored under the JSON key in its attribute. MixLevel starts at 1, not 0.
/// </summary>
public sealed class ChannelRoute
{
	[Json("portName")]
	public string PortName { get; set; }

	[Json("portChannel")]
	public string PortChannel { get; set; }

	[Json("sourceChannel")]
	public int SourceChannel { get; set; }

	[Json("mixLevel")]
	public float MixLevel { get; set; } = 1;

	[Json("panPlacement")]
	public PanPlacement PanPlacement { get; set; }

	[Json("fadePlacement")]
	public FadePlacement FadePlacement { get; set; }
}

public sealed class FolderChooserDialog : Dialog
{
	string _folder;
	Label _textLabel;
	Button _okbutton;
	FileListBox _list;
	TextField _filterEditor;
	string _selection;

	public static string SavedPlacement;
	public static Dictionary<int, double> ColumnWidths;
	public static FileListBox.SortMode SavedSelection;

	/// <summary>
	/// The rack files of the racks folder (the folder named above the list), filtered by the text
	/// typed, with OK, Cancel, a browse button and a folder button (default folder, choose folder),
	/// in the last placement, column widths and sort order. Texts whose ids no file holds are the
	/// string stand-in's placeholders.
	/// </summary>
	public FolderChooserDialog()
	{
		// Each dialog opens in the racks folder, whatever folder was chosen last time.
		_folder = AppHost.GetInstance().GetRacksFolder();
		Title = ResourceString.Placeholder("FolderChooserDialog.Title");
		Resizeable = true;
		OKCancelButtons buttons;
		Content = new LinearLayout(Orientation.Vertical)
		{
			MinWidth = 615,
			Padding = new EdgeInsets(10),
			Spacing = 5,
			InitSubViews = new View[]
			{
				_textLabel = new Label() { Width = AutoSize.FillParent },
				_filterEditor = new TextField
				{
					PlaceholderText = ResourceString.Placeholder("FolderChooserDialog.Filter"),
					TextChanged = OnFilterChanged,
					Width = AutoSize.FillParent,
				},
				_list = new FileListBox
				{
					Width = AutoSize.FillParent,
					Height = AutoSize.FillParent,
					MinHeight = 220,
					DoubleClick = InvokeOK,
					SelectionChanged = OnListSelChange,
				},
				new LinearLayout(Orientation.Horizontal)
				{
					Width = AutoSize.FillParent,
					Height = AutoSize.WrapContent,
					Spacing = 5,
					InitSubViews = new View[]
					{
						new Button(ResourceString.Placeholder("FolderChooserDialog.Browse")) { Click = HandleBrowse },
						new Button(ResourceString.Placeholder("FolderChooserDialog.Folder"))
						{
							HasDropArrow = true,
							PopupMenu = new Menu
							{
								InitItems = new MenuItem[]
								{
									new MenuItem(ResourceString.Placeholder("FolderChooserDialog.DefaultFolder")) { Clicked = HandleDefaultFolderClick },
									new MenuItem(ResourceString.Placeholder("FolderChooserDialog.ChooseFolder")) { Clicked = HandleChooseFolderClick },
								}
							}
						},
						buttons = new OKCancelButtons(Orientation.Horizontal) { Width = AutoSize.FillParent },
					}
				},
			},
		};
		_okbutton = buttons.OKButton;
		// Restricts the list to files ending in the rack definition extension.
		_list.SetSearchPattern("*" + AppEnvironment.RackDefExt);
		// The saved fields are null on the first open, so the default placement and widths remain.
		// The sort mode then falls back to its enum default.
		if (SavedPlacement != null)
			Placement = SavedPlacement;
		if (ColumnWidths != null)
			_list.ColumnWidthsByPosition = ColumnWidths;
		_list.ApplySortMode(SavedSelection);
		SetLabelText();
		UpdateList();
	}

	protected override void OnWillClose()
	{
		// Runs on both OK and Cancel, so the layout is kept either way.
		SavedPlacement = base.Placement;
		ColumnWidths = _list.ColumnWidthsByPosition;
		SavedSelection = _list.GetSortMode();

		base.OnWillClose();
	}

	void SetLabelText()
	{
		_textLabel.Text = string.Format(Cantabile.Locale.DiskFilePickerDlgIntro, _folder);
		_list.SetFolderPath(_folder);
	}

	void UpdateList()
	{
		_list.UpdateItems();
		OnListSelChange();
	}

	void HandleBrowse()
	{
		_selection = RackViewHost.BrowseRackFile();
		// A null path leaves the dialog open. Otherwise the dialog ends with true and the browsed
		// path as the result, without using the list.
		if (_selection == null)
			return;

		EndModal(true);
	}

	void HandleDefaultFolder()
	{
		_folder = AppHost.GetInstance().GetRacksFolder();
		// A new folder clears the filter both in the field and in the list, so files from the new
		// folder are not hidden by old text.
		_filterEditor.Text = string.Empty;
		_list.SetSearchText(string.Empty);
		SetLabelText();
		UpdateList();
	}

	void HandleChooseFolder()
	{
		var dlg = new FileDialog
		{
			Title = Cantabile.Locale.DiskFilePickerDlgChooseFolder,
			Folder = _folder,
		};

		if (!DialogHelpers.PromptFolderDialog(dlg))
			return;

		_folder = dlg.Folder;
		_filterEditor.Text = string.Empty;
		_list.SetSearchText(string.Empty);
		SetLabelText();
		UpdateList();
	}

	void OnListSelChange()
	{
		// OK stays disabled with nothing selected, and UpdateList calls this handler after each
		// relisting.
		_okbutton.Enabled = _list.SelectedCount > 0;
	}

	public string GetSelectedFolder()
	{
		// Returns the file path set by OK or Browse, or null if neither set one.
		return _selection;
	}

	protected override void OnOK()
	{
		_selection = _list.SelectedItem.GetPath();
		// A null path keeps the dialog open instead of ending it.
		if (_selection == null)
			return;

		base.OnOK();
	}

	void OnFilterChanged()
	{
		_list.SetSearchText(_filterEditor.Text);
		// Each edit re-lists the folder with the new search text.
		_list.UpdateItems();
	}

	void HandleDefaultFolderClick(MenuItem sender)
	{
		HandleDefaultFolder();
	}

	void HandleChooseFolderClick(MenuItem sender)
	{
		HandleChooseFolder();
	}
}
