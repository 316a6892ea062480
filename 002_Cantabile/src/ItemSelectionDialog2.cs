/*
 * Modal picker listing a playlist's entries for multi-selection, optionally hiding songs whose
 * file is already loaded as a track in the current rack. The two checkbox states carry over
 * between dialogs through static fields, which are updated only when OK is pressed. Callers then
 * read the chosen items and the remember flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

public sealed class ItemSelectionDialog2 : Dialog

{
	private Playlist playlist;

	private ListBox<ColoredItem> listBox;

	private CheckBox excludeUsedCheckBox;

	private CheckBox rememberCheckBox;

	/// <summary>
	/// Shared by all instances, so each new dialog starts with the choices from the last OK.
	/// </summary>
	private static bool lastExcludeUsed = true;

	private static bool lastRemember = true;

	public ItemSelectionDialog2(Playlist source)
	{
		base.Title = Localizer.Translate(StringDecoder.GetString(1410002924));
		playlist = source;
		LinearLayout content = new LinearLayout(Orientation.Vertical)
		{
			Spacing = 2.0,
			Padding = new EdgeInsets(10.0)
		};
		View[] array = new View[4];
		array[0] = (listBox = new ListBox<ColoredItem>
		{
			MinWidth = 400.0,
			MinHeight = 300.0,
			MultiSelect = true,
			FormatItem = delegate (ColoredItem n) {
				// Songs show their formatted banked program number and song name, titles their
				// title; any other item type throws.
				if (n is SongPerformance t)
				{
					return string.Format(StringDecoder.GetString(1410046516), ProgramNumbers.Format(t.GetBankedProgramNumber()), t.GetSongName());
				}
				if (n is TitleModel title)
				{
					return string.Format(StringDecoder.GetString(1410002910), title.Title);
                }

                throw new NotImplementedException();
            }
		});
        array[1] = (excludeUsedCheckBox = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410002438)))
        {
            Checked = lastExcludeUsed,
            Click = new Action(PopulateList)
        });
        array[2] = (rememberCheckBox = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410002486)))
        {
            Checked = lastRemember
        });
		OKCancelButtons buttons;
		array[3] = (buttons = new OKCancelButtons
		{
			MarginTop = 9.0
		});
		content.InitSubViews = array;
		base.Content = content;
		// Placed at index 0, ahead of the OK and Cancel buttons.
		buttons.SubViews.Insert(0, new Button(Localizer.Translate(StringDecoder.GetString(1409996055)))
		{
			Click = new Action(SelectAllItems)
		});
		// The list opens with every shown item selected.
		PopulateList();
		listBox.SelectAll(true);
        listBox.TakeFocus(true);
	}

	private void PopulateList()
	{
        listBox.Items.Clear();
		if (excludeUsedCheckBox.Checked)
		{
			// File paths already in the rack; title entries are always kept, while every other
			// entry is cast to SongPerformance and dropped when its path is in this set.
			HashSet<string> excludedKeys = new HashSet<string>(from n in AppHost.GetInstance().GetCurrentRack().GetTracks()
				select n.GetSongFilePath());
			listBox.Items.AddRange(from n in playlist.GetSongs()
				where n is TitleModel || !excludedKeys.Contains(((SongPerformance)n).GetSongFilePath())
				select n);
		}
		else
		{
			listBox.Items.AddRange(playlist.GetSongs());
		}
	}

	protected override void OnOK()
	{
		lastExcludeUsed = excludeUsedCheckBox.Checked;
		lastRemember = rememberCheckBox.Checked;
		base.OnOK();
	}

	public IEnumerable<ColoredItem> GetSelectedItems()
	{
		return listBox.SelectedItems;
	}

	public bool IsRemembered()
	{
		return rememberCheckBox.Checked;
	}

	private void SelectAllItems()
	{
		listBox.SelectAll(true);
        listBox.TakeFocus(true);
	}
}
