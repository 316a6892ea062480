/*
 * Shows search paths as a checklist, with reserved names left out. On OK, SelectedPaths is rebuilt
 * from the checked rows plus any earlier selections that were not shown, so reserved or unlisted
 * selections are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Topten.GuiKit;

internal class SearchPathDialog : Dialog
{
	public SearchPathDialog(List<string> paths, List<string> selected)
	{
		Title = Localizer.Translate(StringDecoder.GetString(1410019411), null);
		// At first this refers to the caller's list. OnOK swaps in a new list, so the caller's
		// original list is never changed.
		SelectedPaths = selected;

		Content = new LinearLayout(Orientation.Vertical)
		{
			Padding = new EdgeInsets(10),
			Spacing = 8,
			InitSubViews =
			[
				new Label(Localizer.Translate(StringDecoder.GetString(1410019432), null)),
				_list = new ListBox<PathEntry>() { Width = 400, Height=200 },
				new TextView(StringDecoder.GetString(1410019480)) { Width = AutoSize.FillParent },
				new OKCancelButtons(Orientation.Horizontal)
			]
		};

		// Setup list
		_list.FormatItem = (x) => x.Path;
		// The list box check state mirrors IsChecked, so a ticked row means the path is kept;
		// both delegates must agree.
		_list.GetItemCheck = (x) => x.IsChecked;
		_list.SetItemCheck = (x, state) => x.IsChecked = state;
		// Reserved names are dropped, each row starts checked if it was already selected, and rows
		// are sorted by path.
		_list.Items.AddRange(paths.Where(x => !MidiClockOptionsPage.IsReservedName(x)).Select(x => new PathEntry(x, SelectedPaths.Contains(x))).OrderBy(x => x.Path));
	}

	protected override void OnOK()
	{
		// Build new list
		SelectedPaths = _list.Items.Where(x => x.IsChecked).Select(x => x.Path).Concat(SelectedPaths.Where(x => !_list.Items.Any(y => y.Path == x))).ToList();
		
		// Done
		base.OnOK();
	}

	class PathEntry
	{
		public PathEntry(string path, bool isChecked)
		{
			Path = path;
			IsChecked = isChecked;
		}

		public string Path;
		public bool IsChecked;
	}

	public List<string> SelectedPaths;
	ListBox<PathEntry> _list;
}
