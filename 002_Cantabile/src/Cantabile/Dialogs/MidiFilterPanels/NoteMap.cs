/*
 * Edits a per-note remapping table for a MIDI filter item, held as a 128-entry byte array indexed
 * by incoming note number. A list shows every note with its destination, and the field beside it
 * edits the selected row. Those edits, and the Actions menu that loads fixed maps, copies and
 * pastes through the clipboard, or imports and exports JSON files, write to the item's map at
 * once; only the channel mask waits for OnApplyEdits. After any whole-map replacement the list is
 * redrawn and OnSelectionChanged refreshes the editor. A destination byte with bit 0x80 set marks
 * the note as suppressed.
 */
using Topten.GuiKit;
using Cantabile.Core;
using System.Linq;
using System.Collections.Generic;
using Cantabile.Utils;
using System;
using Topten.JsonKit;
using Topten.GuiKit.DataTransfer;

namespace Cantabile.Dialogs.MidiFilterPanels
{
    /// <summary>
    /// UI Dialog for editing <see cref="MidiFilterItemNoteMap"/> items.
    /// </summary>
    public class NoteMap : MidiFilterPanel
    {
        /// <summary>
        /// Typed view of the item given to the base constructor. Its NoteMap array is read and
        /// changed directly by this panel.
        /// </summary>
        MidiFilterItemNoteMap _item;

        public NoteMap(MidiFilterItem item)
            : base(item)
        {
            _item = (MidiFilterItemNoteMap)item;
        }

        MidiChannelBar _channelMask;
        TextView _label;
        NoteField _note;
        ListBox<int> _list;
        /// <summary>
        /// Format name shared by Copy and Paste, so Paste is only offered when data was put on the
        /// clipboard under this name.
        /// </summary>
        const string ClipboardFormat = "Cantabile.ByteMapping";

        public override View CreateLayout()
        {
            // The list's items are the note numbers 0 to 127, so an item and its index are the
            // same number, which OnSelectionChanged and OnMidiData rely on. The first column
            // formats the source note and the second its destination.
            return new LinearLayout()
            {
                Orientation = Orientation.Vertical,
                Spacing = 5,
                InitSubViews =
                {
                    new Label(T("A&pply to Channels:")),
                    _channelMask = new MidiChannelBar()
                    {
                        Changed = OnChanged,
                    },
                    new LinearLayout()
                    {
                        Orientation = Orientation.Horizontal,
                        Spacing=10,
                        InitSubViews=
                        {
                            _list = new ListBox<int>()
                            {
                                Width = 250,
                                Height = Star.One,
                                MarginBottom = 10,

                                Columns = new List<ColumnHeaders.Column>()
                                {
                                    new ColumnHeaders.Column(T("Remap"), 90),
                                    new ColumnHeaders.Column(T("To"), 90),
                                },
                                FormatSubItem = (item, pos) => 
                                {
                                    // pos is the column index. For example, with map[60] == 60 the
                                    // second column reads (same), with 0xFF it reads (suppressed),
                                    // and with 64 it shows the formatted note 64.
                                    switch (pos)
                                    {
                                        case 0:
                                            return MusicalNote.FormatFull(item);
                                        case 1:
                                            // The suppressed test comes first, so any value from
                                            // 0x80 to 0xFF is reported as suppressed whatever its
                                            // lower bits are.
                                            if ((_item.NoteMap[item] & 0x80) != 0)
                                                return T("(suppressed)");
                                            if (_item.NoteMap[item] == item)
                                                return T("(same)");
                                            return MusicalNote.FormatFull(_item.NoteMap[item]);
                                    }
                                    // Any column beyond the two defined ones gets a placeholder.
                                    return "?";
                                },
                                LoadItems = Enumerable.Range(0, 128),
                                SelectionChanged = OnSelectionChanged,
                                SelectedIndex = 0,
                            },
                            new LinearLayout()
                            {
                                Orientation = Orientation.Vertical,
                                Spacing = 5,
                                Width = Star.One,
                                InitSubViews=
                                {
                                    _label = new Label(T("Remap XXXXXXXX to:"))
                                    {
                                        Width = Star.One
                                    },
                                    _note = new NoteField()
                                    {
                                        TextChanged=OnNoteChanged,
                                        HasNone=true,
                                    },

                                    new Button(T("Actions"))
                                    {
                                        MarginTop=20,
                                        PopupMenuAlignment = Gravity.BottomRight,
                                        HasDropArrow=true,
                                        PopupMenu = new Menu()
                                        {
                                            InitItems=
                                            {
                                                new MenuItem(T("Load One-to-One Map"))
                                                {
                                                    // Replaces the whole array so every note maps to
                                                    // itself and every row shows (same). The list redraw
                                                    // and editor refresh follow because the array
                                                    // changed underneath both of them.
                                                    Clicked = mi =>
                                                    {
                                                        _item.NoteMap = Enumerable.Range(0, 128).Select(x => (byte)x).ToArray();
                                                        _list.UpdateAllItems();
                                                        OnSelectionChanged();
                                                    },
                                                },

                                                new MenuItem(T("Load Suppres All Map"))
                                                {
                                                    Clicked = mi =>
                                                    {
                                                        // Every entry becomes 0xFF, which has bit 0x80 set,
                                                        // so every row shows (suppressed).
                                                        _item.NoteMap = Enumerable.Repeat((byte)0xFF, 128).ToArray();
                                                        _list.UpdateAllItems();
                                                        OnSelectionChanged();
                                                    },
                                                },
                                                
                                                new MenuSeparator(),
                                                
                                                new MenuItem(T("Copy Map"))
                                                {
                                                    Clicked = (mi) =>
                                                    {
                                                        // Stores the map as JSON text under the panel's own
                                                        // format name, so other clipboard contents are not
                                                        // mistaken for a map.
                                                        var db = new DataBundle();
                                                        db.Add(ClipboardFormat, Json.Format(_item.NoteMap));
                                                        db.SetClipboard();
                                                    }
                                                },
                                                
                                                new MenuItem(T("Paste Map"))
                                                {
                                                    MenuOpening = (mi) =>
                                                    {
                                                        // Checked each time the menu opens, so the item is
                                                        // enabled only while the clipboard holds data in
                                                        // this format.
                                                        var db = DataBundle.FromClipboard();
                                                        mi.Enabled = db.QueryFormat(ClipboardFormat);
                                                    },
                                                    Clicked = (mi) =>
                                                    {
                                                        // The format is checked again on click because the
                                                        // clipboard can change between opening the menu and
                                                        // choosing the item.
                                                        var db = DataBundle.FromClipboard();
                                                        if (!db.QueryFormat(ClipboardFormat))
                                                            return;

                                                        // If parsing gives null or fewer than 128 entries,
                                                        // the current map is left unchanged, because the list
                                                        // and editor index up to 127.
                                                        var items = Json.Parse<byte[]>(db.GetData<string>(ClipboardFormat));
                                                        if (items == null || items.Length < 128)
                                                            return;

                                                        _item.NoteMap = items;
                                                        _list.UpdateAllItems();
                                                        OnSelectionChanged();
                                                    }
                                                },

                                                new MenuSeparator(),

                                                new MenuItem(T("Import..."))
                                                {
                                                    Clicked = (mi) =>
                                                    {
                                                        // Errors from the dialog, the file read or the JSON
                                                        // parse are caught and shown as a message instead of
                                                        // escaping the menu handler.
                                                        try
                                                        {
                                                            var dlg = new FileDialog();
                                                            dlg.LoadFileTypes = new string[]
                                                            {
                                                            T("Cantabile Mapping"), "*.cantabileMapping",
                                                            T("All Files"), "*.*",
                                                            };
                                                            // Cancelling the dialog leaves the map as it was.
                                                            if (!dlg.PromptOpen())
                                                                return;

                                                            // A null or short parse result leaves the map
                                                            // untouched, just as Paste does.
                                                            var items = Json.ParseFile<byte[]>(dlg.FileName);
                                                            if (items == null || items.Length < 128)
                                                                return;

                                                            _item.NoteMap = items;
                                                            _list.UpdateAllItems();
                                                            OnSelectionChanged();
                                                        }
                                                        catch (Exception x)
                                                        {
                                                            MessageBox.Error(x.Message);
                                                        }
                                                    }
                                                },
                                                new MenuItem(T("Export..."))
                                                {
                                                    Clicked = (mi) =>
                                                    {
                                                        try
                                                        {
                                                            var dlg = new FileDialog();
                                                            dlg.LoadFileTypes = new string[]
                                                            {
                                                            T("Cantabile Mapping"), "*.cantabileMapping",
                                                            T("All Files"), "*.*",
                                                            };
                                                            if (!dlg.PromptSave())
                                                                return;

                                                            // Writes the in-memory map, which already holds
                                                            // every edit, because map edits do not wait for
                                                            // OnApplyEdits.
                                                            Json.WriteFile(dlg.FileName, _item.NoteMap);
                                                        }
                                                        catch (Exception x)
                                                        {
                                                            MessageBox.Error(x.Message);
                                                        }
                                                    }
                                                },
                                            },
                                        },
                                    },
                                },
                            },
                        },
                    }

                },
            };
        }

        /// <summary>
        /// Shows the selected note's destination in the editor. The byte is cast to sbyte, so
        /// destinations of 0x80 and above appear as negative values; for example, 0xFF, the
        /// suppressed marker, becomes -1. With no selection the editor is disabled.
        /// </summary>
        void OnSelectionChanged()
        {
            if (_list.SelectedIndex >= 0)
            {
                _label.Text = string.Format(T("Remap {0} to:"), MusicalNote.Format(_list.SelectedIndex));
                _note.Value = (sbyte)_item.NoteMap[_list.SelectedIndex];
                _note.Enabled = true;
            }
            else
            {
                _note.Enabled = false;
            }
        }

        /// <summary>
        /// Stores the field's value for the selected note. The byte cast turns -1 back into 0xFF,
        /// so the value round-trips to the suppressed marker. Only the changed row is redrawn.
        /// </summary>
        void OnNoteChanged()
        {
            if (_list.SelectedIndex >= 0)
            {
                _item.SetMapping((byte)_list.SelectedIndex, (byte)_note.Value);
                _list.UpdateItemAt(_list.SelectedIndex);
            }
        }

        /// <summary>
        /// Only the selection editor and the channel mask need refreshing, because the list draws
        /// straight from the item's map.
        /// </summary>
        protected override void OnUpdateDisplay()
        {
            OnSelectionChanged();
            _channelMask.ChannelMask = _item.ChannelMask;
        }

        /// <summary>
        /// Only the channel mask is written here, because map edits already went to the item as
        /// they were made.
        /// </summary>
        protected override void OnApplyEdits()
        {
            _item.ChannelMask = _channelMask.ChannelMask;
        }

        /// <summary>
        /// When the channel bar has focus, MIDI is not passed on at all. A note-on while the list
        /// has focus selects that note's row and scrolls to it. A note-on while the note field has
        /// focus sets the destination, and OnNoteChanged is called explicitly to store it. In both
        /// cases the base handler then also receives the event.
        /// </summary>
        public override void OnMidiData(View focus, MidiEvent midi)
        {
            if (focus == _channelMask)
                return;

            if (midi.IsNoteOn)
            {
                if (focus == _list)
                {
                    _list.SelectedItem = midi.NoteNumber;
                    _list.EnsureIndexVisible(_list.SelectedItem);
                }

                if (focus == _note)
                {
                    _note.Value = midi.NoteNumber;
                    OnNoteChanged();
                }
            }

            base.OnMidiData(focus, midi);
        }
    }
}
