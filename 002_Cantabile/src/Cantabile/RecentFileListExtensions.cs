/*
 * Keeps a most-recently-used list of at most ten file paths and rebuilds its entries in a menu.
 * Each entry is numbered with an accelerator and calls a handler with its path when clicked.
 */
using System;
using System.Collections.Generic;
using Topten.GuiKit;
using System.Linq;
using Topten.JsonKit;
using Cantabile.Core;
using Cantabile.Gui;
using System.IO;
using Cantabile.HotKeys;
using SkiaSharp;

namespace Cantabile
{
	public static class RecentFileListExtensions
	{
		class MruMenuItem : MenuItem
		{
			public MruMenuItem() : base(Translation.T("No recent files")) {
				_filename = null;
				Enabled = false;
			}

			public MruMenuItem(int index, string filename, Action<string> handler, bool showPath) : base(null)
			{
				if (showPath)
					Title = string.Format("&{0} {1} ({2})", (index + 1) % 10, System.IO.Path.GetFileNameWithoutExtension(filename), System.IO.Path.GetDirectoryName(filename));
				else
					Title = string.Format("&{0} {1}", (index + 1) % 10, System.IO.Path.GetFileNameWithoutExtension(filename));
				_filename = filename;
				_handler = handler;
			}

			protected override  void OnClicked()
			{
				_handler(_filename);
			}

			string _filename;
			Action<string> _handler;
		}

		public static void AddMRU(this List<string> This, string file)
		{
			if (file == null)
				return;

			// An exact, case-sensitive match removes an earlier copy, so re-adding a file moves it
			// to the front; beyond ten entries the oldest are dropped.
			This.RemoveAll(x => x == file);
			This.Insert(0, file);
			while (This.Count > 10)
				This.RemoveAt(10);
		}

		public static void UpdateMenu(this List<string> This, Menu menu, MenuBase before, Action<string> handler)
		{
			// Old entries are removed first, so repeated calls don't pile up items. New entries go
			// where before sits, or at the end when before is null.
			menu.Items.RemoveAll(x => x is MruMenuItem);

			var insertAt = before == null ? menu.Items.Count : menu.Items.IndexOf(before);
			if (This.Count==0)
			{
				// An empty list shows one disabled placeholder item.
				menu.Items.Insert(insertAt,
					new MruMenuItem()
				);
			}
			else
			{
				// Names shared by two entries, ignoring case, show their folder to tell them
				// apart. For example, Song.x and song.y in different folders both become "song".
				var duplicateTitles = This
									   .Select(p => System.IO.Path.GetFileNameWithoutExtension(p))
									   .GroupBy(t => t, StringComparer.CurrentCultureIgnoreCase)
									   .Where(g => g.Count() > 1)
									   .Select(g => g.Key).ToList();

				int itemNumber = 0;
				menu.Items.InsertRange(insertAt,
					from p in This
					select new MruMenuItem(itemNumber++, p, handler, duplicateTitles.Contains(System.IO.Path.GetFileNameWithoutExtension(p),StringComparer.CurrentCultureIgnoreCase))
				);
			}
		}
	}
}
