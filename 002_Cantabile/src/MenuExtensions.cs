using Topten.GuiKit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public static class MenuExtensions
{
    /// <summary>
    /// Merges the files in the list with the current menu, inserting them
    /// just above the passed menu item
    /// </summary>
    /// <param name="files">A list of full paths for each file</param>
    /// <param name="menu">The menu to merge with</param>
    /// <param name="insertBefore">The menu base to insert items before</param>
    /// <param name="callback">Invoked with the file path when an item is clicked</param>
    public static void AddRecentFileItems(this List<string> files, Menu menu, MenuBase insertBefore, Action<string> callback)
    {
        // Remove all file items
        menu.Items.RemoveAll(bc=>bc is RecentFileMenuItem);

        // What index to add it
        int index = insertBefore==null ? menu.Items.Count : menu.Items.IndexOf(insertBefore);

        // An empty list still leaves one disabled placeholder item so the menu never shows a gap.
        if (files.Count == 0)
        {
            menu.Items.Insert(index, new RecentFileMenuItem());
            return;
        }

        // Work out which files have a duplicate name
        var duplicateNames = files.Select(cc => Path.GetFileNameWithoutExtension(cc)).GroupBy(x => x, StringComparer.CurrentCultureIgnoreCase).Where(x=>x.Count()>1).Select(x=>x.Key);

        // Counter captured by the lambda, so each item gets the next number as the sequence is
        // enumerated once.
        int nextIndex=0;
        ListExtensions.InsertItems<MenuBase>(menu.Items, index, files.Select(file => new RecentFileMenuItem(nextIndex++, file, callback, duplicateNames.Contains(Path.GetFileNameWithoutExtension(file), StringComparer.CurrentCultureIgnoreCase))));
    }

    class RecentFileMenuItem : MenuItem
    {
        string _path;
        Action<string> _callback;

        /// <summary>
        /// A disabled None item shown when there are no files
        /// </summary>
        public RecentFileMenuItem() : base(Localizer.Translate(StringDecoder.GetString(1409916117), null), null)
        {
            _path = null;
            Enabled = false;
        }

        public RecentFileMenuItem(int index, string path, Action<string> callback, bool showFolder) : 
            base(null, null)
        {
            if (showFolder)
            {
                // (index+1)%10 numbers items 1 to 9 then 0, so the tenth file shows 0 and the
                // eleventh wraps back to 1.
                Title = string.Format(StringDecoder.GetString(1409916143), (index+1)%10, Path.GetFileNameWithoutExtension(path), Path.GetDirectoryName(path));
            }
            else
            {
                Title = string.Format(StringDecoder.GetString(1409916674), (index+1)%10, Path.GetFileNameWithoutExtension(path));
            }
            _path = path;
            _callback = callback;
        }

        /// <summary>
        /// Passes the stored path to the callback; the placeholder is disabled, so its null
        /// callback is not reached by a click.
        /// </summary>
        protected override void OnClicked()
        {
            _callback.Invoke(_path);
        }
    }
}
