/*
 * Shows a two-column list that pairs each source path with its replacement, and lets the user pick
 * a replacement file by double-clicking a row. ResolvedPaths runs parallel to SourcePaths, with
 * null meaning not yet resolved. The list box items are simply indices into both lists. When the
 * chosen file has the same name as the old one but sits in a different folder, the other
 * unresolved entries are looked up by name in that new folder and filled in if the file exists.
 * Paths are displayed relative to RootDirectory.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Topten.GuiKit;

internal sealed class FileRemapDialog : Dialog
{
    public string RootDirectory;
    public List<string> SourcePaths;
    /// <summary>
    /// Read by the caller after the dialog closes. An entry is still null when that row was never
    /// relinked.
    /// </summary>
    public List<string?> ResolvedPaths;

    ListBox<int> m_lb=null!;

    // One row per missing file, all unresolved at first; a double click on a row relinks it. The
    // column titles are left blank (their texts are not known here).
    public FileRemapDialog(IEnumerable<string> sourcePaths, string rootDirectory)
    {
        SourcePaths = sourcePaths.ToList();
        RootDirectory = rootDirectory;
        // One null per source path, so both lists stay the same length and index-aligned with the
        // list box items.
        ResolvedPaths = SourcePaths.Select(x => (string?)null).ToList();
        Resizeable = true;

        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10),
            Spacing = 8,
            InitSubViews =
            [
                m_lb = new ListBox<int>()
                {
                    Width = AutoSize.FillParent,
                    Height = AutoSize.FillParent,
                    MinHeight = 120,
                    MinWidth = 510,
                    Columns =
                    [
                        new ColumnHeaders.Column() { Width = 250 },
                        new ColumnHeaders.Column() { Width = 250 },
                    ],
                    FormatSubItem = GetItemText,
                    DoubleClick = DoRelink,
                    LoadItems = Enumerable.Range(0, SourcePaths.Count),
                },
                new OKCancelButtons(Orientation.Horizontal),
            ],
        };
    }

    void DoRelink()
    {
        // Returns when no row is selected (a negative index) or the index is out of range.
        int n = m_lb.SelectedIndex;
        if (n < 0 || n >= SourcePaths.Count)
            return;

        FileDialog fd = new FileDialog
        {
            LoadFileTypes = [
                Localizer.Translate(StringDecoder.GetString(1410008892), null),
                StringDecoder.GetString(1410059537) + Path.GetExtension(SourcePaths[n]),
                Localizer.Translate(StringDecoder.GetString(1410049624), null),
                StringDecoder.GetString(1410049640),
                ]
        };

        // The file dialog starts at the old path.
        fd.FileName = SourcePaths[n];
        if (!DialogHelpers.PromptForFile(fd))
            return;

        ResolvedPaths[n] = fd.FileName;
        // Redraws only the changed row.
        m_lb.UpdateItemAt(n);

        // If there are other unrelinked files with the same name as the user selected, but are found in the same
        // folder at the old location and this one, let's relink them too
        if (string.Compare(Path.GetDirectoryName(fd.FileName), Path.GetDirectoryName(SourcePaths[n]), true) != 0 &&
            string.Compare(Path.GetFileName(fd.FileName), Path.GetFileName(SourcePaths[n]), true) == 0)
        {
            // Checks every other unresolved entry, whatever its original folder. Example: old
            // C:\A\x.wav was relinked to D:\B\x.wav, and an unresolved C:\A\y.wav becomes
            // D:\B\y.wav only if that file exists. Both the folder and name comparisons above
            // ignore case.
            for (int i = 0; i < ResolvedPaths.Count; i++)
            {
                if (i != n && ResolvedPaths[i] == null)
                {
                    string new_path = Path.Combine(Path.GetDirectoryName(fd.FileName), Path.GetFileName(SourcePaths[i]));
                    if (SafeIo.FileExists(new_path))
                    {
                        ResolvedPaths[i] = new_path;
                        m_lb.UpdateItemAt(i);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Column 0 shows the original path. Column 1 shows the resolved path, or a translated
    /// placeholder while the entry is still null.
    /// </summary>
    string GetItemText(int index, int column)
    {
        if (column == 0)
            return PathUtil.GetRelativePath(RootDirectory, SourcePaths[index]);

        if (ResolvedPaths[index] != null)
            return PathUtil.GetRelativePath(RootDirectory, ResolvedPaths[index]);

        return Localizer.Translate(StringDecoder.GetString(1410008919), null);
    }
}
