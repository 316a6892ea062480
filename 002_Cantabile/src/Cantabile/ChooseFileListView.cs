/*
 * A three-column list of files matching FileSpec, found in Folder and all of its subfolders,
 * showing name, location relative to Folder, and modification date. Setting Folder rescans into
 * _entries and clears the filter. LoadList then shows the result of GetEntries, which applies
 * ExcludeFiles first. Without a filter it sorts by the chosen column; with one it ranks entries by
 * StringScore. Column clicks change the sort only while no filter is set, and SortOrder keeps the
 * header indicators in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;
using Cantabile.Utils;
using System.IO;

namespace Cantabile
{
	public class ChooseFileListView : ListBox<ChooseFileListView.Entry>
	{
		/// <summary>
		/// An optional callback that removes entries before they are sorted or scored.
		/// </summary>
		Func<IEnumerable<Entry>, IEnumerable<Entry>> _excludeFiles; 

		public enum SortOrderModes
		{
			NameAscending,
			NameDescending,
			FolderAscending,
			FolderDescending,
			DateAscending,
			DateDescending,
		}

		public ChooseFileListView()
		{
			ColumnClicked = ColumnClickHandler;

			Columns = new[] {
				new Column(Translation.T("File"), 200) { Clickable = true },
				new Column(Translation.T("Location"), 100) { Clickable = true },
				new Column(Translation.T("Date"), 160) { Clickable = true },
			};

			FormatSubItem = (item, pos) =>
			{
				switch (pos)
				{
					case 0: return item.Name;
					case 1: return item.Location;
					case 2: return item.Modified.ToString();
				}
				return "??";
			};
		}

		public string FileSpec { get; set; }

		string _folder;
		/// <summary>
		/// Setting this scans at once, so FileSpec should be set first; with a null FileSpec the
		/// scan throws and the list comes out empty.
		/// </summary>
		public string Folder
		{
			get
			{
				return _folder;
			}
			set
			{
				_folder = value;
				LoadFolder();
			}
		}

		public Func<IEnumerable<Entry>, IEnumerable<Entry>> ExcludeFiles
		{
			get
			{
				return _excludeFiles;
			}
			set
			{
				_excludeFiles = value;
			}
		}


		public class Entry
		{
			string _filename;
			ChooseFileListView _owner;
			double _score;
			DateTime _modified;

			/// <summary>
			/// The modification time is read once; if reading fails it keeps DateTime's default.
			/// </summary>
			public Entry(ChooseFileListView owner, string filename)
			{
				_filename = filename;
				_owner = owner;
				try
				{
					_modified = File.GetLastWriteTimeUtc(_filename);
				}
				catch
				{
				}
			}

			public string FileName
			{
				get { return _filename; }
			}

			public string Name
			{
				get
				{
					return Path.GetFileNameWithoutExtension(_filename);
				}
			}

			public string Location
			{
				get
				{
					var loc = RelativePath.FindToFolder(_owner.Folder, Path.GetDirectoryName(_filename));
					// Files directly in Folder show an empty location instead of ".".
					return loc == "." ? "" : loc;
				}
			}

			public DateTime Modified
			{
				get
				{
					return _modified;
				}
			}

			public void CalculateScore(string filter)
			{
				_score = StringScore.Score(Name, filter);
			}

			public double Score
			{
				get
				{
					return _score;
				}
			}

		}

		string _filter;
		public string Filter
		{
			get => _filter;
			// Reassigning SortOrder only refreshes the header indicators; callers must still call
			// LoadList.
			set
			{
				_filter = value;
				SortOrder = _sortOrder;
			}
		}

		/// <summary>
		/// Any failure during the scan leaves an empty list rather than throwing. The filter is
		/// cleared after every scan.
		/// </summary>
		public void LoadFolder()
		{
			try
			{
				var entries = Directory.EnumerateFiles(_folder, FileSpec, SearchOption.AllDirectories).Select(x => new Entry(this, x));
				_entries = entries.ToList();
			}
			catch
			{
				_entries = new List<Entry>();
			}
			_filter = null;
			LoadList();
		}

		public void LoadList()
		{
			LoadItems = GetEntries(_filter, SortOrder);
			if (Items.Count > 0)
				SelectedIndex = 0;
		}

		/// <summary>
		/// With a filter, scores are recomputed for every loaded entry, and only entries scoring
		/// above 0 are returned, best first, whatever sortOrder is. Without a filter, each mode
		/// sorts by its column with a secondary key.
		/// </summary>
		public IEnumerable<Entry> GetEntries(string filter, SortOrderModes sortOrder)
		{
			IEnumerable<Entry> entries = _entries;
			if (_excludeFiles != null)
				entries = _excludeFiles(entries);

			if (string.IsNullOrEmpty(filter))
			{
				switch (sortOrder)
				{
					case SortOrderModes.NameAscending:
						return entries.OrderBy(x => x.Name).ThenBy(x => x.Location);

					case SortOrderModes.NameDescending:
						return entries.OrderByDescending(x => x.Name).ThenByDescending(x => x.Location);

					case SortOrderModes.FolderAscending:
						return entries.OrderBy(x => x.Location).ThenBy(x=>x.Name);

					case SortOrderModes.FolderDescending:
						return entries.OrderByDescending(x => x.Location).ThenByDescending(x => x.Name);

					case SortOrderModes.DateAscending:
						return entries.OrderBy(x => x.Modified).ThenBy(x => x.Name);

					case SortOrderModes.DateDescending:
						return entries.OrderByDescending(x => x.Modified).ThenByDescending(x => x.Name);
				}
			}

			foreach (var i in _entries)
			{
				i.CalculateScore(filter);
			}
			return entries.Where(x => x.Score > 0).OrderByDescending(x => x.Score);
		}

		/// <summary>
		/// Every file from the last scan, before exclusion and filtering.
		/// </summary>
		public List<Entry> _entries;
		SortOrderModes _sortOrder;
		public SortOrderModes SortOrder
		{
			get
			{
				return _sortOrder;
			}
			set
			{
				_sortOrder = value;
				int column = 0;
				var indicator = SortIndicator.Up;
				if (string.IsNullOrEmpty(_filter))
				{
					switch (value)
					{
						case SortOrderModes.NameAscending:
							column = 0;
							indicator = SortIndicator.Up;
							break;

						case SortOrderModes.NameDescending:
							column = 0;
							indicator = SortIndicator.Down;
							break;

						case SortOrderModes.FolderAscending:
							column = 1;
							indicator = SortIndicator.Up;
							break;

						case SortOrderModes.FolderDescending:
							column = 1;
							indicator = SortIndicator.Down;
							break;

						case SortOrderModes.DateAscending:
							column = 2;
							indicator = SortIndicator.Up;
							break;

						case SortOrderModes.DateDescending:
							column = 2;
							indicator = SortIndicator.Down;
							break;
					}
				}
				else
				{
					// Column -1 matches no header, so all indicators are cleared while filtering.
					column = -1;
				}

				var cols = Columns as IListEx<Column>;
				for (int i = 0; i < cols.Count; i++)
				{
					if (i == column)
						cols[i].SortIndicator = indicator;
					else
						cols[i].SortIndicator = SortIndicator.None;
				}

			}
		}

		/// <summary>
		/// Clicks are ignored while filtering. Name and Location start ascending, Date starts
		/// descending (newest first), and a repeated click reverses the order.
		/// </summary>
		public void ColumnClickHandler(int column)
		{
			if (!string.IsNullOrEmpty(_filter))
				return;

			switch (column)
			{
				case 0:
					SortOrder = SortOrder == SortOrderModes.NameAscending ? SortOrderModes.NameDescending : SortOrderModes.NameAscending;
					break;

				case 1:
					SortOrder = SortOrder == SortOrderModes.FolderAscending ? SortOrderModes.FolderDescending : SortOrderModes.FolderAscending;
					break;

				case 2:
					SortOrder = SortOrder == SortOrderModes.DateDescending ? SortOrderModes.DateAscending : SortOrderModes.DateDescending;
					break;
			}

			LoadList();
		}
	}
}
