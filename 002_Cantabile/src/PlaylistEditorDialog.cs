/*
 * Runs a modal editor for the track list of a MediaPlayerRack. The constructor fills the list box
 * from Json.Clone of the rack's files, and every edit (import, delete, move, cut, copy, paste,
 * duplicate) works on the list box's Items; the rack receives that list only in OnOK through
 * ReplaceFiles, after a duplicate-name check. Buttons, the context menu and HandleKey all route to
 * the same small helpers. Window placement and column widths are read from MainWindow2.Instance on
 * open and written back in OnWillClose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Cantabile.Core;
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;
using Topten.JsonKit;
using Topten.GuiKit.DataTransfer;


    // MIDI File Library dialog

internal sealed class PlaylistEditorDialog : Dialog
    {
        /// <summary>
        /// Working copy of the tracks; its Items collection is what OnOK hands back to the rack.
        /// </summary>
        ListBox<MediaTrack> _itemList;
        /// <summary>
        /// Rack being edited; used for importing, for PortEditorDialog and for the final
        /// ReplaceFiles.
        /// </summary>
        MediaPlayerRack _library;
        /// <summary>
        /// Built on first request by CreateContextMenu3 and reused after that.
        /// </summary>
        Menu _itemListContextMenu;

        /// <summary>
        /// Lays out the list and a button row: Add imports files, Config opens PortEditorDialog,
        /// the next three buttons call DeleteSelection, MoveItem(-1) and MoveItem(1), and OK/Cancel
        /// are the default and cancel buttons.
        /// </summary>
        public PlaylistEditorDialog(MediaPlayerRack liLibrary)
        {
            _library = liLibrary;
            var c = Json.Clone<List<MediaTrack>>(liLibrary.GetFiles());
            // Each cloned track gets its Label set from GetName before the list is shown.
            c.ForEach(x => x.Label = x.GetName());


            Title = Localizer.Translate("LibraryDlg_Title", null);
            Resizeable = true;

            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(10),
                Spacing = 8,
                InitSubViews = new View[]
                {
                    new Label(Localizer.Translate("LibraryDlg_ItemHeader", null)),
                    (_itemList = new ListBox<MediaTrack>()
                    {
                        Id = "ItemList",
                        Width = AutoSize.FillParent, Height = AutoSize.FillParent,
                        MinHeight = 200,
                        MultiSelect = true,
                        Columns = new Column[]
                        {
                            new Column(Localizer.Translate("Name", null), 200),
                            new Column(Localizer.Translate("Location", null), 280),
                        },
                        FormatSubItem = (x, n) =>
                        {
                            // Column 0 shows the track name and column 1 only the file name with
                            // its directory stripped; any other column index yields an empty
                            // string.
                            switch (n)
                            {
                                case 0:
                                    return x.GetName();

                                case 1:
                                    return Path.GetFileName(x.GetFileName());
                            }
                            return string.Empty;
                        },
                        LoadItems = c,

                        ProvideContextMenu = CreateContextMenu3,
                        KeyHandler = HandleKey,

                        DoubleClick = () =>
                        {
                            // Double-clicking a row does the same as the Config button.
                            ShowConfigDlg();
                        },

                        SelectedIndex = liLibrary.GetSelectedFileIndex(),
                    }),

                    new LinearLayout(Orientation.Horizontal)
                    {
                        Spacing = 8,
                        Width = AutoSize.FillParent,
                        Height = AutoSize.WrapContent,
                        Gravity = Gravity.Right,
                        InitSubViews = new View[]
                        {
                            new Button(Localizer.Translate("AddEllipsis", null))
                            {
                                // Prompts for one or more files starting in the media files
                                // folder; filters go in as label/pattern pairs, each pattern being
                                // the extensions written as *.ext and joined with ';'.
                                Id = "Library_AddButton",
                                Click = () => 
                                {
                                    FileDialog dlg = new FileDialog()
                                    {
                                        Directory = AppHost.Instance.GetMediaFilesFolder(),
                                        LoadFileTypes = new string[]
                                        {
                                            Localizer.Translate("AllMidiFiles", null), string.Join(";", MediaPlayerRack.AllFileExtensions.Select(x => "*" + x)),
                                            Localizer.Translate("MidiFiles", null), string.Join(";", MediaPlayerRack.MidiFileExtensions.Select(x => "*" + x)),
                                            Localizer.Translate("MusicXmlFiles", null), string.Join(";", MediaPlayerRack.MidiFileExtensions.Select(x => "*" + x)),
                                            Localizer.Translate("AllFiles", null), "*.*",
                                        },
                                        MultiSelect = true,
                                    };

                                    // Leaves the list untouched when the prompt is dismissed.
                                    if (!DialogHelpers.PromptForFile(dlg))
                                        return;

                                    // Count before and after the import so that only the newly
                                    // added entries end up selected. If ImportFiles returns
                                    // nothing, countAfter - countBefore is zero and the selection is cleared.
                                    int countBefore = _itemList.Items.Count;
                                    // ImportFiles receives the current items as well as the chosen
                                    // paths, and whatever it returns is appended at the end.
                                    _itemList.Items.AddRange(MediaPlayerRack.ImportFiles(_library, _itemList.Items, dlg.FileNames));
                                    int countAfter = _itemList.Items.Count;
                                    _itemList.SelectedIndices = Enumerable.Range(countBefore, countAfter - countBefore).ToArray();
                                    // Scrolls to the last row, where the newly imported items sit.
                                    _itemList.EnsureIndexVisible(_itemList.Items.Count - 1);
                                }
                            },
                            new Button(Localizer.Translate("Config", null))
                             {
                                Id = "Librayr_ConfigButton",
                                Click = () => ShowConfigDlg()
                             },
                            new Button(Localizer.Translate("ConfigExplore", null))
                            {
                                Id = "Library_ConfigExploreButton",
                                Click = () => DeleteSelection()
                            },
                            new Button("Search")
                            {
                                Id = "Library_ConfigUpButton",
                                Click = () => MoveItem(-1)
                            },
                            new Button("License")
                            {
                                Id = "Library_ConfigDownButton",
                                Click = () => MoveItem(1)
                            },
                            new Button(Localizer.Translate("OK", null)) {Id="Library_OKButton", IsDefault = true},
                            new Button(Localizer.Translate("Cancel", null)) {Id="Library_CancelButton", IsCancel = true},
                        },
                    },
                },
            };

            // Placed after Content is built because _itemList only exists once the initializer has
            // run; it brings the rack's selected track into view.
            _itemList.EnsureIndexVisible(_itemList.SelectedIndex);

            // Restores what OnWillClose saved when the dialog last closed.
            Placement = MainWindow2.Instance.MediaPlayerDialogPlacement;
            _itemList.ColumnWidthsByPosition = MainWindow2.Instance.MediaPlayerColumnLayout;
        }

        void ShowConfigDlg()
        {
            // Works on SelectedIndex alone; a negative index means no selection and the method
            // does nothing.
            int i = _itemList.SelectedIndex;
            if (i < 0)
                return;

            var item = _itemList.Items[i];
            var dlg = new PortEditorDialog(_library, item);
            if (dlg.DoModal())
            {
                // The row is redrawn only when the config dialog returns true.
                _itemList.UpdateItemAt(i);
            }
        }

        void DeleteSelection()
        {
            var si = _itemList.SelectedIndices;
            // Removes from the last selected index to the first so that, with ascending indices,
            // each removal leaves the ones still to go unchanged: for selection {1, 3}, index 3
            // goes first, whereas removing 1 first would shift the old 3 to 2.
            for (int i = si.Length - 1; i >= 0; i--)
                _itemList.Items.RemoveAt(si[i]);
            // Selects whatever item now sits where the first removed one was.
            if (si.Length > 0)
                _itemList.SelectedIndex = si[0];
        }

        void MoveItem(int direction)
        {
            // -1 moves the selected rows up one place and +1 moves them down; the context menu
            // gates this with CanMoveBy, but the buttons and Alt+arrow call it directly.
            _itemList.Items.MoveBy(_itemList.SelectedIndices, direction);
        }

        bool HaveSelection()
        {
            return _itemList.SelectedCount > 0;
        }

        void Cut()
        {
            // With nothing selected Cut does nothing at all, so the clipboard keeps its contents.
            if (!HaveSelection())
                return;
            Copy();
            DeleteSelection();
        }

        void Copy()
        {
            DataBundle dataBundle = new DataBundle();
            // Selected items go out as JSON text under the MidiFileLibraryItems format, which
            // Paste parses back into a track list.
            dataBundle.Add(DataFormats.MidiFileLibraryItems, Json.Format(_itemList.SelectedItems));
            dataBundle.SetClipboard();
        }

        void Paste()
        {
            var clip = DataBundle.FromClipboard();
            // Returns quietly when the clipboard holds no library items, and again below when the
            // JSON parses to null.
            if (!clip.QueryFormat(DataFormats.MidiFileLibraryItems))
                return;

            var paste = Json.Parse<List<MediaTrack>>(clip.GetData<string>(DataFormats.MidiFileLibraryItems));
            if (paste == null)
                return;

            int index;		// Paste position - paste at end if no selection
            if (!HaveSelection())
                index = _itemList.Items.Count;
            else
                index = _itemList.SelectedIndices[0];

            // Inserts before the first selected row; pasted tracks whose names already exist make
            // OnOK reject the list.
            ListExtensions.InsertItems(_itemList.Items, index, paste);
        }

        void Duplicate()
        {
            // Acts only with exactly one selected row, the same rule that enables the Duplicate
            // menu item.
            if (HaveSelection() != true || _itemList.SelectedCount != 1)
                return;

            var index = _itemList.SelectedIndices[0];
            var paste = Json.Clone(_itemList.Items[index]);
            // The clone goes directly below its source; if its name matches the original, OnOK
            // refuses the list until one of them is changed or removed.
            _itemList.Items.Insert(index + 1, paste);
        }

        protected override void OnWillClose()
        {
            // Persists the layout that the constructor reads the next time the dialog opens.
            MainWindow2.Instance.MediaPlayerDialogPlacement = Placement;
            MainWindow2.Instance.MediaPlayerColumnLayout = _itemList.ColumnWidthsByPosition;
            base.OnWillClose();
        }

        protected override void OnOK()
        {
            // Groups tracks by GetName and takes the first name with more than one entry; the
            // ValidationError thrown here leaves OnOK before ReplaceFiles, so the rack is
            // unchanged.
            var dupe = _itemList.Items.GroupBy(x => x.GetName()).Where(x => x.Count() > 1).FirstOrDefault();
            if (dupe!=null)
                throw new ValidationError(string.Format(Localizer.Translate("LibraryDlg_DuplicateItemNames", null), dupe.Key));

            // The rack's current index becomes the first selected row, else 0 for a non-empty
            // list, else -1 for an empty one; for example rows {2, 5} selected gives 2.
            int currentIndex = -1;
            if (ArrayUtilities.HasElements(_itemList.SelectedIndices))
                currentIndex = _itemList.SelectedIndices.First();

            if (currentIndex<0 && _itemList.Items.Count>0)
                currentIndex = 0;

            _library.ReplaceFiles(_itemList.Items.ToList(), currentIndex);
            base.OnOK();
        }
      

        // ContextMenu
        // ***********
        Menu CreateContextMenu3()
        {
            // Returns the cached menu; the MenuOpening handlers below set each item's Enabled when
            // the menu opens, so one instance serves every opening.
            if (_itemListContextMenu != null)
                return _itemListContextMenu;

            _itemListContextMenu = new Menu(null)
            {
                InitItems = new MenuBase[]
                {
                    new MenuItem(Localizer.Translate("Cut", null))
                    {
                        MenuOpening = m => m.Enabled = HaveSelection(),
                        Clicked = m => Cut(),
                    },
                    new MenuItem(Localizer.Translate("Copy", null))
                    {
                        MenuOpening = m =>  m.Enabled = HaveSelection(),
                        Clicked = m => Copy(),
                    },
                    new MenuItem(Localizer.Translate("Paste", null))
                    {
                        MenuOpening = m => m.Enabled = DataBundle.QueryClipboardFormat(DataFormats.MidiFileLibraryItems),
                        Clicked = m => Paste(),
                    },
                    new MenuItem(Localizer.Translate("Delete", null))
                    {
                        MenuOpening = m => m.Enabled = HaveSelection(),
                        Clicked = m => DeleteSelection(),
                    },
                    new MenuSeparator(),
                    new MenuItem(Localizer.Translate("Duplicate", null))
                    {
                        MenuOpening = m => m.Enabled = _itemList.SelectedCount==1,
                        Clicked = m => Duplicate(),
                    },
                    new MenuSeparator(),
                    new MenuItem(Localizer.Translate("MoveUp", null))
                    {
                        MenuOpening = m => m.Enabled = _itemList.Items.CanMoveBy(_itemList.SelectedIndices, -1),
                        Clicked = m => MoveItem(-1),
                    },
                    new MenuItem(Localizer.Translate("MoveDown", null))
                    {
                        MenuOpening = m => m.Enabled = _itemList.Items.CanMoveBy(_itemList.SelectedIndices, 1),
                        Clicked = m => MoveItem(1),
                    },
                },
            };
            return _itemListContextMenu;
        }

        /// <summary>
        /// Returns false once a key is handled and true otherwise, including for key releases.
        /// Modifiers are compared for exact equality, so Ctrl+Shift+C or Alt+Shift+Up match nothing
        /// here.
        /// </summary>
        bool HandleKey(Key key)
        {
            if (!key.IsPress)
                return true;

            if (Keyboard.CurrentModifiers == KeyModifier.Control)
            {
                switch (key.CharCode)
                {
                    case 'X':
                        Cut();
                        return false;
                    case 'C':
                        Copy();
                        return false;
                    case 'V':
                        Paste();
                        return false;
                    case 'D':
                        Duplicate();
                        return false;
                }
            }

            if (Keyboard.CurrentModifiers == KeyModifier.Alt)
            {
                switch (key.CharCode)
                {
                    case CharCode.Up:
                        MoveItem(-1);
                        return false;
                    case CharCode.Down:
                        MoveItem(1);
                        return false;
                }
            }

            // Delete removes the selection only when no modifier is held.
            if (key.KeyCode == KeyCode.Delete && Keyboard.CurrentModifiers == KeyModifier.None)
            {
                DeleteSelection();
                return false;
            }

            return true;
        }
    }
