/*
 * Edits a media player's play list on JSON-cloned copies of its files, so the player sees changes
 * only when OK assigns the list back. Buttons, the key handler, double-click and a lazily built
 * context menu all call the same handlers, and each handler changes _list.Items directly. Cut,
 * copy and paste move selected items through the clipboard as JSON text under a private format
 * name, and paste parses that text back into new objects. Window placement and column widths are
 * read from the main window when the dialog is built and written back when it closes.
 */
using System;
using System.IO;
using Topten.GuiKit;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit.DataTransfer;
using Topten.JsonKit;
using Cantabile.Racks;

namespace Cantabile.Dialogs
{
    class MediaPlayerDialog : Dialog
    {
        /// <summary>
        /// Holds the working copies; every handler below edits these items, never the player's own
        /// list.
        /// </summary>
        ListBox<MediaFile> _list;
        MediaPlayer _player;
        /// <summary>
        /// Copy writes under this name, while paste and the Paste menu item check for it, so all
        /// three must use the same string.
        /// </summary>
        const string ClipboardFormat = "Cantabile.MediaPlayerItems";

        /// <summary>
        /// Takes the player whose play list is edited; the player's Files are only read here and
        /// replaced in OnOK.
        /// </summary>
        public MediaPlayerDialog(MediaPlayer player)
        {
            _player = player;

            // Clone the media files
            var clonedFiles = Json.Clone(player.Files);

            // Save the original names
            clonedFiles.ForEach(x => x.OriginalName = x.Name);

            // Setup the dialog
            Title = Translation.T("Edit Play List");
            Resizeable = true;
            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(10),
                Spacing = 8,
                InitSubViews = new View[]
                {
                        new Label(Translation.T("&Play list:")),
                        _list = new ListBox<MediaFile>
                        {
                            Id = "listMediaFiles",
                            Width = -1,
                            Height = -1,
                            MinHeight = 200,
                            MultiSelect = true,
                            Columns = new ColumnHeaders.Column[]
                            {
                                new ColumnHeaders.Column(Translation.T("Name"), 200),
                                new ColumnHeaders.Column(Translation.T("File"), 280),
                            },
                            FormatSubItem = (mf, col) =>
                            {
                                // Column 0 shows the entry name, column 1 only the file part of
                                // the path, e.g. "C:\Media\song.mp3" shows as "song.mp3".
                                switch (col)
                                {
                                    case 0:
                                        return mf.Name;
                                    case 1:
                                        return Path.GetFileName(mf.FileName);
                                    default:
                                        return "";
                                }
                            },
                            LoadItems = clonedFiles,
                            ProvideContextMenu = () => GetContextMenu(),
                            KeyHandler = key =>
                            {
                                // Ignore key ups
                                if (!key.IsPress)
                                    return false;

                                // The modifiers are compared with ==, so Control must be held
                                // alone; Ctrl+Shift+X, for example, matches nothing here.
                                if (Keyboard.CurrentModifiers == KeyModifier.Control)
                                {
                                    switch (key.CharCode)
                                    {
                                        case 'X':
                                            OnCut();
                                            return true;

                                        case 'C':
                                            OnCopy();
                                            return true;

                                        case 'V':
                                            OnPaste();
                                            return true;

                                        case 'D':
                                            OnDuplicate();
                                            return true;
                                    }
                                }
                                if (Keyboard.CurrentModifiers == KeyModifier.Alt)
                                {
                                    switch (key.CharCode)
                                    {
                                        case '\uF726':    // Up
                                            OnMove(-1);
                                            return true;

                                        case '\uF728':    // Down
                                            OnMove(1);
                                            return true;
                                    }
                                }

                                // Delete
                                if (key.KeyCode == 46 && Keyboard.CurrentModifiers == KeyModifier.None)
                                {
                                    OnRemove();
                                    return true;
                                }

                                // Returning false marks the key as not handled by this list.
                                return false;
                            },
                            DoubleClick = OnEdit,
                            SelectedIndex = player.SelectedFileIndex,
                        },
                        new LinearLayout(Orientation.Horizontal)
                        {
                            Spacing = 8,
                            Width = -1,
                            Height = -2,
                            Gravity = Gravity.Right,
                            InitSubViews = new View[]
                            {
                                new Button(Translation.T("&Add...")) { Id = "buttonAdd", Click = OnAdd },
                                new Button(Translation.T("&Edit...")) { Id = "buttonEdit", Click = OnEdit },
                                new Button(Translation.T("&Remove")) { Id = "buttonRemove", Click = OnRemove },
                                new Button("▲") { Id = "buttonMoveUp", Click = () => OnMove(-1) },
                                new Button("▼") { Id = "buttonMoveDown", Click = () => OnMove(1) },
                                new Button(Translation.T("OK")) { Id = "buttonOK", IsDefault = true },
                                new Button(Translation.T("Cancel")) { Id = "buttonCancel", IsCancel = true }
                            },
                        },
                },
            };

            // Scrolls to the selection restored from player.SelectedFileIndex.
            _list.EnsureIndexVisible(_list.SelectedIndex);

            // Set saved positions
            Placement = MainWindow.Instance.MediaPlayerDialogPlacement;
            // Set after Content is built, because the columns must exist before their widths can
            // be applied.
            _list.ColumnWidthsByPosition = MainWindow.Instance.MediaPlayerColumnLayout;
        }

        void OnAdd()
        {
            // Get file name
            var dlg = new FileDialog()
            { 
                Directory = CantabileApp.Instance.MediaFilesFolder,
                LoadFileTypes = new string[]
                {
                    Translation.T("All Media Files"), string.Join(";", MediaPlayer.AllExtensions.Select(x => $"*.{x}")),
                    Translation.T("Audio Files"), string.Join(";", MediaPlayer.AudioExtensions.Select(x => $"*.{x}")),
                    Translation.T("MIDI Files"), string.Join(";", MediaPlayer.MidiExtensions.Select(x => $"*.{x}")),
                    Translation.T("All Files"), "*.*",
                },
                MultiSelect = true

            };

            // Cancelling the file prompt leaves the list unchanged.
            if (!dlg.PromptOpen())
                return;

            // Create the new files
            var prevCount = _list.Items.Count;
            // CreateFiles receives the current items along with the chosen file names.
            _list.Items.AddRange(MediaPlayer.CreateFiles(_player, _list.Items, dlg.FileNames));
            var newCount = _list.Items.Count;

            // Select the new files
            _list.SelectedIndices = Enumerable.Range(prevCount, newCount - prevCount).ToArray();
            _list.EnsureIndexVisible(_list.Items.Count - 1);

        }

        void OnEdit()
        {
            // Get file to edit
            var index = _list.SelectedIndex;
            // With several rows selected, only SelectedIndex is edited.
            if (index < 0)
                return;

            var file = _list.Items[index];

            // Show the dialog
            var dlg = new MediaFileDialog(_player, file);
            // The row is refreshed from the same object after OK, and the item in the list is not
            // replaced.
            if (dlg.DoModal())
                _list.UpdateItemAt(index);
        }

        void OnRemove()
        {
            var indices = _list.SelectedIndices;
            // Removing from the highest index down keeps lower indices valid; for {1, 3}, removing
            // 1 first would shift the item at 3 down to 2.
            foreach (var i in indices.Reverse())
            {
                _list.Items.RemoveAt(i);
            }
            // Selects the position of the first removed row, which now holds the item that
            // followed it.
            if (indices.Length != 0)
                _list.SelectedIndex = indices[0];
        }

        void OnMove(int delta)
        {
            // Moves every selected item by delta positions, -1 for up and +1 for down.
            _list.Items.MoveBy(_list.SelectedIndices, delta);
        }

        bool HaveSelection => _list.SelectedCount > 0;


        void OnCut()
        {
            // Without this check, a cut with nothing selected would still put an empty list on the
            // clipboard.
            if (!HaveSelection)
                return;

            OnCopy();
            OnRemove();
        }

        void OnCopy()
        {
            var data = new DataBundle();
            // Stores the selected items as JSON text, so the clipboard holds no references to
            // these objects.
            data.Add(ClipboardFormat, Json.Format(_list.SelectedItems));
            data.SetClipboard();
        }


        void OnPaste()
        {
            var with = DataBundle.FromClipboard();
            if (!with.QueryFormat(ClipboardFormat))
                return;

            // Parsing gives new MediaFile objects, so repeated pastes never share an instance.
            var loaded = Json.Parse<List<MediaFile>>(with.GetData<string>(ClipboardFormat));
            if (loaded == null)
                return;

            int insertPoint;
            if (!HaveSelection)
            {
                insertPoint = _list.Items.Count;
            }
            else
            { 
                // Pasted items go before the first selected row, e.g. selection {2, 4} inserts at
                // 2; with no selection they are appended.
                insertPoint = _list.SelectedIndices[0];
            }
            _list.Items.InsertRange(insertPoint, loaded);
        }

        void OnDuplicate()
        {
            // Acts only when exactly one row is selected.
            if (_list.SelectedCount != 1)
                return;

            // Get the file to clone
            var iFile = _list.SelectedIndices[0];
            // The JSON clone is independent but keeps the same Name, so OnOK rejects the list
            // until one of the two is renamed.
            var file = Json.Clone(_list.Items[iFile]);

            _list.Items.Insert(iFile + 1, file);
        }


        /// <summary>
        /// Saves placement and column widths on every close, OK or Cancel.
        /// </summary>
        protected override void OnWillClose()
        {
            // Save dialog layout
            MainWindow.Instance.MediaPlayerDialogPlacement = Placement;
            MainWindow.Instance.MediaPlayerColumnLayout = _list.ColumnWidthsByPosition;
            base.OnWillClose();
        }

        protected override void OnOK()
        {
            // Check for any duplicate names
            var dup = _list.Items.GroupBy(x => x.Name).Where(x => x.Count() > 1).FirstOrDefault();
            if (dup != null)
            {
                // Throwing here happens before the assignment below, so the player's Files stay as
                // they were.
                throw new ValidationError(String.Format(Translation.T("The name '{0}' is used multiple times"), dup.Key));
            }

            // Assign the new play list
            _player.Files = _list.Items.ToList();
            base.OnOK();
        }

        Menu _contextMenu;

        /// <summary>
        /// Built once and then reused; each MenuOpening handler recomputes its item's enabled state
        /// every time the menu opens.
        /// </summary>
        Menu GetContextMenu()
        {
            if (_contextMenu == null)
            {
                _contextMenu = new Menu()
                {
                    InitItems = new MenuBase[]
                    {
                        new MenuItem(Translation.T("Cu&t")) { MenuOpening = mi => mi.Enabled = HaveSelection, Clicked = mi => OnCut() },
                        new MenuItem(Translation.T("&Copy")) { MenuOpening = mi => mi.Enabled = HaveSelection, Clicked = mi => OnCopy() },
                        new MenuItem(Translation.T("&Paste")) { MenuOpening = mi => mi.Enabled = DataBundle.QueryClipboardFormat(ClipboardFormat), Clicked = mi => OnPaste() },
                        new MenuItem(Translation.T("&Delete")) { MenuOpening = mi => mi.Enabled = HaveSelection, Clicked = mi => OnRemove() },
                        new MenuSeparator(),
                        new MenuItem(Translation.T("Dupl&icate")) { MenuOpening = mi => mi.Enabled = _list.SelectedCount == 1, Clicked = mi => OnDuplicate() },
                        new MenuSeparator(),
                        new MenuItem(Translation.T("Mo&ve Up")) { MenuOpening = mi => mi.Enabled = _list.Items.CanMoveBy(_list.SelectedIndices, -1), Clicked = mi => OnMove(-1) },
                        new MenuItem(Translation.T("Move Do&wn")) { MenuOpening = mi => mi.Enabled = _list.Items.CanMoveBy(_list.SelectedIndices, +1), Clicked = mi => OnMove(1) }
                    }
                };
            }
            return _contextMenu;
        }
    }
}
