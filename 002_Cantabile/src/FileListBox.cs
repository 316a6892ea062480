/*
 * Lists the files under a base folder, searched recursively with a file pattern, in three columns:
 * name, folder relative to the base, and local last-modified time. Setting the folder rescans disk
 * into Files and clears the quick search. UpdateItems then rebuilds the shown rows from Files,
 * passing them through the optional custom filter and then either the current sort mode or, while
 * search text is set, a fuzzy score on the name. Column clicks switch that column between two
 * directions, and ApplySortMode keeps the header arrows in step. Set the search pattern before the
 * folder, because SetFolderPath scans at once.
 */
using System;

using System.Collections.Generic;

using System.Linq;

using Topten.GuiKit;

using static Topten.GuiKit.ColumnHeaders;



public sealed class FileListBox : ListBox<FileListBox.FileItem>
{
    public FileListBox()
    {
	    ColumnClicked = OnColumnClicked;
	    Columns = new Column[]
	    {
		    new Column(Localizer.Localize(@"List_Heading_Name", null), 200) {Clickable = true},
		    new Column(Localizer.Localize(@"List_Heading_Folder", null), 100) {Clickable = true},
		    new Column(Localizer.Localize(@"List_Heading_Modified", null), 160) {Clickable = true},
	    };

	    // Column indexes here must match the order of the Columns array above; any index past the
	    // third shows "???".
	    FormatSubItem = (item, subItem) =>
	    {
		    switch (subItem)
		    {
		    case 0: return item.GetName(); // Name
		    case 1: return item.GetRelativeFolder(); // Directory
		    // Times are stored in UTC by FileItem and converted to local time only for display.
		    case 2: return item.GetLastWriteTime().ToLocalTime().ToString();
		    }
		    return "???";
	    };
    }



    // File pattern
    string filter;

    // Get the file pattern filter
    public string GetSearchPattern() => filter;

    // Set the file pattern filter
    public void SetSearchPattern(string value) => filter = value;

    // Base directory to search for files
    string baseDirectory;

    // Get the base directory
    public string GetFolderPath() => baseDirectory;

    // Set the base directory
    public void SetFolderPath(string value)
    {
	    baseDirectory = value;
	    // Rescanning here also resets the quick search text, so a folder change always starts
	    // unfiltered.
	    RefreshFiles();
    }

    // Custom filter function
    Func<IEnumerable<FileItem>, IEnumerable<FileItem>> customFilter;

    // Get the custom filter function
    public Func<IEnumerable<FileItem>, IEnumerable<FileItem>> GetFilter() => customFilter;

    // Set the custom filter function
    public void SetFilter(Func<IEnumerable<FileItem>, IEnumerable<FileItem>> value) => customFilter = value;

    // Search text
    private string quickSearchText;

    // Get the search text
    public string GetSearchText() => quickSearchText;

    // Set the search text
    public void SetSearchText(string value)
    {
	    quickSearchText = value;
	    // Reapplying the current mode only refreshes the header arrows, which are hidden while
	    // search text is set; it does not rebuild the rows.
	    ApplySortMode(_sortMode);
    }

    // All files found
    public List<FileItem> Files;

    // Current sort mode
    SortMode _sortMode;

    public void RefreshFiles()
    {
	    try
	    {
		    // Get files
		    var allFiles = System.IO.Directory.EnumerateFiles(baseDirectory, GetSearchPattern(), System.IO.SearchOption.AllDirectories);

		    // Convert to file item collection
		    var allFileItems = allFiles.Select(f => new FileItem(this, f));

		    // Store in collection
		    Files = allFileItems.ToList();
	    }
	    catch
	    {
		    Files = new List<FileItem>();
	    }

	    // Reset the quick search
	    quickSearchText = null;

	    // Reload the list
	    UpdateItems();
    }

    // Reload the list view
    public void UpdateItems()
    {
	    // Rows come from the current search text and sort mode; with text set, the sort mode is
	    // ignored.
	    LoadItems = BuildItems(quickSearchText, GetSortMode());

	    if (Items.Count > 0)
	    {
		    SelectedIndex = 0;
	    }
    }

    // Get the items that should be displayed in the current list view
    public IEnumerable<FileItem> BuildItems(string searchText, SortMode sortMode)
    {
	    // Start with all files
	    IEnumerable<FileItem> itemList = Files;

	    // Apply custom filter
	    if (customFilter != null)
	    {
		    itemList = customFilter(itemList);
	    }

	    // Quick search?
	    if (string.IsNullOrEmpty(searchText))
	    {
		    switch (sortMode)
		    {
		    case SortMode.BaseDirFirst:
			    // Each mode sorts by one key and breaks ties with another, and the descending
			    // modes reverse both keys.
			    return itemList.OrderBy(x=> x.GetRelativeFolder()).ThenBy(x=>x.GetName());

		    case SortMode.BaseDirLast:
			    return itemList.OrderByDescending(x=>x.GetRelativeFolder()).ThenByDescending(x=>x.GetName());

		    case SortMode.NameFirst:
			    return itemList.OrderBy(x=>x.GetName()).ThenBy(x=>x.GetRelativeFolder());

		    case SortMode.NameLast:
			    return itemList.OrderByDescending(x=>x.GetName()).ThenByDescending(x=>x.GetRelativeFolder());

		    case SortMode.ModFirst:
			    return itemList.OrderBy(x=>x.GetLastWriteTime()).ThenBy(x=>x.GetName());

		    case SortMode.ModLast:
			    return itemList.OrderByDescending(x=>x.GetLastWriteTime()).ThenByDescending(x=>x.GetName());
		    }
	    }

	    // Measure each item
	    foreach (var i in Files)
	    {
		    // Scores are stored on each FileItem, so they stay until the next search recomputes
		    // them.
		    i.ComputeScore(searchText);
	    }


	    // Only files with a positive score are kept, best match first.
	    return itemList.Where(ch => ch.Score() > 0).OrderByDescending(x=>x.Score());
    }

    // Get the current sort mode
    public SortMode GetSortMode() => _sortMode;

    // Set the current sort mode
    public void ApplySortMode(SortMode value)
    {
		_sortMode = value;

	    // Update sort indicators
	    int nColumn = 0;
	    Topten.GuiKit.SortIndicator indicator = Topten.GuiKit.SortIndicator.Ascending;

	    if (string.IsNullOrEmpty(quickSearchText))
	    {
		    switch (value)
		    {
			    case SortMode.NameFirst:
				    nColumn = 0;
				    indicator = Topten.GuiKit.SortIndicator.Ascending;
				    break;
			    case SortMode.NameLast:
				    nColumn = 0;
				    indicator = Topten.GuiKit.SortIndicator.Descending;
				    break;
			    case SortMode.BaseDirFirst:
				    nColumn = 1;
				    indicator = Topten.GuiKit.SortIndicator.Ascending;
				    break;
			    case SortMode.BaseDirLast:
				    nColumn = 1;
				    indicator = Topten.GuiKit.SortIndicator.Descending;
				    break;
			    case SortMode.ModFirst:
				    nColumn = 2;
				    indicator = Topten.GuiKit.SortIndicator.Ascending;
				    break;
			    case SortMode.ModLast:
				    nColumn = 2;
				    indicator = Topten.GuiKit.SortIndicator.Descending;
				    break;
		    }
	    }
	    else
	    {
		    // Minus one matches no column, so the loop below clears every arrow while searching.
		    nColumn = -1;
	    }

	    // Update 
	    var colHeaders = (Columns as IListEx<Column>);
	    // Exactly one column gets the arrow and every other column is reset to none.
	    for (int i = 0; i < colHeaders.Count; i++)
	    {
		    if (i == nColumn)
		    {
			    colHeaders[i].SortIndicator = indicator;
		    }
		    else
		    {
			    colHeaders[i].SortIndicator = SortIndicator.None;
		    }
	    }
    }

    // Handle column click to sort by column
    public void OnColumnClicked(int col)
    {
	    // No sorting while searching
	    if (!string.IsNullOrEmpty(quickSearchText))
		    return;
		
		switch (col)
	    {
	    case 0: // Name
		    // Clicking the active column flips its direction; clicking another column starts at
		    // ascending for name and folder. For example, from NameFirst, clicking column 0 gives
		    // NameLast and clicking it again gives NameFirst.
		    ApplySortMode(GetSortMode() == SortMode.NameFirst ? SortMode.NameLast : SortMode.NameFirst);
		    break;

	    case 1: // Folder
		    ApplySortMode(GetSortMode() == SortMode.BaseDirFirst ? SortMode.BaseDirLast : SortMode.BaseDirFirst);
		    break;

	    case 2: // Last modified
		    // Modified starts descending, newest first: from any other mode, the first click gives
		    // ModLast and the next gives ModFirst.
		    ApplySortMode(GetSortMode() == SortMode.ModLast ? SortMode.ModFirst : SortMode.ModLast);
		    break;
	    }

	    // ApplySortMode only sets state and arrows, so the rows are rebuilt here.
	    UpdateItems();
    }

    public enum SortMode
    {
	    NameFirst,
	    NameLast,
	    BaseDirFirst,
	    BaseDirLast,
	    ModFirst,
	    ModLast,
    }

    public sealed class FileItem
    {
	    string file;
	    FileListBox owner;
	    double score;
	    DateTime lastModifiedDate;

	    public FileItem(FileListBox owner, string file)
	    {
		    this.file = file;
		    this.owner = owner;

		    // Get last modified time
		    try
		    {
			    // If the time can't be read, the date stays at DateTime's default, so such files
			    // sort as oldest.
			    lastModifiedDate = System.IO.File.GetLastWriteTimeUtc(this.file);
		    }
		    catch
		    {

		    }
	    }

	    public string GetPath() => file;

	    public string GetName() => System.IO.Path.GetFileNameWithoutExtension(file);

	    public string GetRelativeFolder()
	    {
		    string folder = PathUtil.GetRelativePath(owner.GetFolderPath(), System.IO.Path.GetDirectoryName(file));
		    // A relative path equal to this StringDecoder value is shown and sorted as an empty
		    // folder.
		    if (folder != StringDecoder.GetString(1410061836))
			    return folder;
		    return string.Empty;
	    }

	    public DateTime GetLastWriteTime() => lastModifiedDate;

	    public void ComputeScore(string toMatch)
	    {
		    score = FuzzyScorer.ComputeSimilarity(GetName(), toMatch);
	    }

	    public double Score() => score;
    }
}
