/*
 * Edits a note-mapping filter through a list box of entries that ends in a null placeholder row.
 * The text field, channel combo and stop box show the selected entry. Editing any of them while
 * the placeholder is selected first creates a real entry just above the placeholder. UpdateView
 * loads a Json.Clone of the filter's entries and appends the placeholder. ApplyChanges clones back
 * only the non-null rows, so the placeholder never reaches the filter. The _blockEvents flag stops
 * the handlers from acting while code itself sets the controls.
 */
using System;
using System.Linq;
using Topten.GuiKit;
using Topten.JsonKit;

/// <summary>
/// Editor page for a list of note mapping entries
/// </summary>
public sealed class NoteMappingPage : ViewUpdater
{
    public NoteMappingPage(FilterItemBase filter)
        : base(filter)
    {
        // Throws an InvalidCastException unless the filter is a NoteMapFilter2.
        _filter = (NoteMapFilter2)filter;
    }

    /// <summary>
    /// Set while code fills or reselects controls, so the change handlers return early and don't
    /// write back into an entry or create a new one.
    /// </summary>
    bool _blockEvents;
    NoteMapFilter2 _filter;
    ListBox<NoteMapFilter2.NoteMapEntry> _list;
    CheckBox _suppressMapped;
    CheckBox _suppressUnmapped;
    TextField _notes;
    /// <summary>
    /// Its items come from Enumerable.Range(-1, 17), giving -1 through 15. The value -1 shows a
    /// translated label and the others show one-based numbers, so 0 appears as "1" and 15 as "16".
    /// </summary>
    ComboBox<int> _channel;
    CheckBox _stop;

    public override View CreateView()
    {
        var view = new LinearLayout(Orientation.Vertical)
        {
            Spacing = 5,
            InitSubViews = new View[]
            {
                (_list = new ListBox<NoteMapFilter2.NoteMapEntry>()
                {
                    Width = AutoSize.FillParent,
                    Height = 110,
                    FormatItem = (a) => FormatEntry(a),
                    LoadItems = new SingleItemList<NoteMapFilter2.NoteMapEntry>(null),
                    SelectionChanged = () => OnSelectionChanged(),
                    ProvideContextMenu = () => BuildContextMenu(),
                    KeyHandler = (key) => OnKey(key),
                }),

                new LinearLayout(Orientation.Horizontal)
                {
                    Spacing = 5,
                    Gravity = Gravity.CenterV,
                    InitSubViews = new View[]
                    {
                        new Label(Localizer.Translate(StringDecoder.GetString(1410018171), null)),
                        (_notes = new TextField()
                        {
                            Width = AutoSize.FillParent,
                            TextChanged = () => OnNotesChanged(),
                            PlaceholderText = Localizer.Translate(StringDecoder.GetString(1410018182), null),
                        }),

                        new Label(Localizer.Translate(StringDecoder.GetString(1410018229), null)),
                        (_channel = new ComboBox<int>()
                        {
                            Width = 60,
                            FormatItem = (a) => a == -1 ? Localizer.Translate(StringDecoder.GetString(1410044615), null) : (a + 1).ToString(),
                            LoadItems = Enumerable.Range(-1, 17),
                            SelectionChanged = () => OnChannelChanged(),
                        }),

                        (_stop = new CheckBox(StringDecoder.GetString(1410018246))
                        {
                            Click = () => OnStopChanged(),
                        }),
                    }
                },

                new LinearLayout(Orientation.Horizontal)
                {
                    Spacing = 5,
                    InitSubViews = new View[]
                    {
                        (_suppressMapped = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410018258), null))
                        {
                            Click = () => SafeApply(),
                        }),
                        (_suppressUnmapped = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410018285), null))
                        {
                            Click = () => SafeApply(),
                        }),
                    }
                },
            }
        };

        // Before UpdateView runs, the list holds only a single null, so this selects the
        // placeholder and clears the edit fields.
        _list.SelectedIndex = 0;
        OnSelectionChanged();
        return view;
    }

    static string FormatEntry(NoteMapFilter2.NoteMapEntry entry)
    {
        // A null entry is the placeholder row and gets its own translated label.
        if (entry == null)
            return Localizer.Translate(StringDecoder.GetString(1410018111), null);

        string notes = entry.Notes.Format();
        string separator = StringDecoder.GetString(1410018125);
        string channel;
        // The channel is shown one-based, so a TargetChannel of 9 displays as 10, while -1 uses
        // the same label as the combo's -1 item.
        if (entry.TargetChannel != -1)
            channel = StringDecoder.GetString(1410018136) + (entry.TargetChannel + 1).ToString();
        else
            channel = StringDecoder.GetString(1410044615);

        return notes + separator + channel + (entry.StopFlag ? StringDecoder.GetString(1410018149) : string.Empty);
    }

    void OnSelectionChanged()
    {
        if (_blockEvents)
            return;

        // Without the block, setting _notes.Text would fire OnNotesChanged and write the displayed
        // text back, or create an entry when the placeholder is selected.
        _blockEvents = true;
        var entry = _list.SelectedItem;
        if (entry == null)
        {
            _notes.Text = string.Empty;
            _channel.SelectedItem = -1;
            _stop.Checked = false;
        }
        else
        {
            _notes.Text = entry.Notes.Format();
            _channel.SelectedItem = entry.TargetChannel;
            _stop.Checked = entry.StopFlag;
        }
        _blockEvents = false;
    }

    // Make sure there's a real entry selected, creating one if the placeholder row is selected
    void EnsureSelectedEntry()
    {
        var entry = _list.SelectedItem;
        if (entry == null)
        {
            entry = new NoteMapFilter2.NoteMapEntry();
            // Inserting at Count - 1 keeps the placeholder last. For example, [A, null] becomes
            // [A, new, null]. The selection change is blocked so OnSelectionChanged doesn't
            // overwrite the fields the user is editing.
            _list.Items.Insert(_list.Items.Count - 1, entry);
            _blockEvents = true;
            _list.SelectedItem = entry;
            _blockEvents = false;
        }
    }

    void OnNotesChanged()
    {
        if (_blockEvents)
            return;

        EnsureSelectedEntry();
        // A parse exception is swallowed, and the row is still refreshed and SafeApply still runs.
        try
        {
            _list.SelectedItem.Notes.Parse(_notes.Text);
        }
        catch
        {
        }
        _list.UpdateItem(_list.SelectedItem);
        SafeApply();
    }

    void OnChannelChanged()
    {
        if (_blockEvents)
            return;

        EnsureSelectedEntry();
        _list.SelectedItem.TargetChannel = _channel.SelectedItem;
        _list.UpdateItem(_list.SelectedItem);
        SafeApply();
    }

    void OnStopChanged()
    {
        if (_blockEvents)
            return;

        EnsureSelectedEntry();
        _list.SelectedItem.StopFlag = _stop.Checked;
        _list.UpdateItem(_list.SelectedItem);
        SafeApply();
    }

    Menu BuildContextMenu()
    {
        if (_list.SelectedItem == null)
            return null;

        // Move Down is enabled only when the next row is a real entry and not the placeholder.
        // With [A, B, null], index 1 gives 2 < 2, which is false.
        int index = _list.SelectedIndex;
        int count = _list.Items.Count;

        return new Menu(null)
        {
            InitItems = new MenuBase[]
            {
                new MenuItem(StringDecoder.GetString(1410017806), null)
                {
                    Enabled = index > 0,
                    Clicked = (item) => MoveUp(),
                },
                new MenuItem(StringDecoder.GetString(1410017831), null)
                {
                    Enabled = index + 1 < count - 1,
                    Clicked = (item) => MoveDown(),
                },
                new MenuSeparator(),
                new MenuItem(StringDecoder.GetString(1410017852), null)
                {
                    Clicked = (item) => DeleteSelected(),
                },
            }
        };
    }

    void MoveUp()
    {
        int index = _list.SelectedIndex;
        // The upper bound stops the placeholder row from being moved. SafeApply runs whether or
        // not a move happened.
        if (index > 0 && index < _list.Items.Count - 1)
            _list.Items.Move(index, index - 1);
        SafeApply();
    }

    void MoveDown()
    {
        int index = _list.SelectedIndex;
        // The row below must not be the placeholder, so the last real entry stays where it is.
        if (index + 1 < _list.Items.Count - 1)
            _list.Items.Move(index, index + 1);
        SafeApply();
    }

    void DeleteSelected()
    {
        int index = _list.SelectedIndex;
        // The placeholder can't be deleted. After a removal the same index selects the row that
        // followed, which may be the placeholder.
        if (index < _list.Items.Count - 1)
        {
            _list.Items.RemoveAt(index);
            _list.SelectedIndex = index;
        }
        SafeApply();
    }

    bool OnKey(Key key)
    {
        // Returns false for keys this handler acted on and true otherwise. Ctrl with Up or Down
        // moves the selected entry; Delete with no modifiers deletes it.
        if (!key.IsPress)
            return true;

        if (Keyboard.CurrentModifiers == KeyModifier.Control)
        {
            switch (key.CharCode)
            {
                case CharCode.Up:
                    MoveUp();
                    return false;

                case CharCode.Down:
                    MoveDown();
                    return false;
            }
        }

        if (key.KeyCode == KeyCode.Delete && Keyboard.CurrentModifiers == KeyModifier.None)
        {
            DeleteSelected();
            return false;
        }

        return true;
    }

    protected override void UpdateView()
    {
        // Reloading the list rebuilds the placeholder, reselects the first row and refreshes the
        // edit fields before the checkboxes are set.
        _list.LoadItems = Json.Clone(_filter.Entries);
        _list.Items.Add(null);
        _list.SelectedIndex = 0;
        OnSelectionChanged();
        _suppressMapped.Checked = _filter.SuppressMappedNotes;
        _suppressUnmapped.Checked = _filter.SuppressUnmappedNotes;
    }

    protected override void ApplyChanges()
    {
        _filter.Entries = Json.Clone(_list.Items.Where(x => x != null).ToList());
        _filter.SuppressMappedNotes = _suppressMapped.Checked;
        _filter.SuppressUnmappedNotes = _suppressUnmapped.Checked;
    }

    /// <summary>
    /// A note-on played while the notes field or the list is the sender adds the message's channel
    /// and note number to the parsed ranges, then writes the reformatted text back to the field.
    /// </summary>
    public override void ApplyViewState(View sender, MidiMessage message)
    {
        if (sender == _notes || sender == _list)
        {
            // Add played notes to the note ranges
            if (message.IsNoteOn())
            {
                var notes = new ChannelRangeSet();
                notes.Parse(_notes.Text);
                notes.Add(message.GetChannel(), message.GetData1Value());
                _notes.Text = notes.Format();
            }
        }

        base.ApplyViewState(sender, message);
    }
}
