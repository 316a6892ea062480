/*
 * Shows a modal list of split-layout states with their hotkeys, lets the user edit or remove
 * entries, and validates the list on OK. The caller passes the states in, and the constructor
 * sorts them and builds the list box. Each row is formatted from its state and from the main
 * window's shortcut dictionary, which is built once at construction. Editing opens a further
 * dialog on the selected item, then leaves the live-mode flag set on no item but the edited one.
 * After the dialog closes, GetItems returns the entries still in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

class ShortcutDialog : Dialog
{
    ListBox<SplitRackView.SplitLayoutState> _lbDevices;

    public ShortcutDialog(List<SplitRackView.SplitLayoutState> devices)
    {
        Title = Localizer.Translate("Configure Monitors", null);

        // FormatSubItem looks up each row's Hot Key column in this dictionary.
        var hotkeys = MainWindow2.Instance.ShortcutKeys.BuildDictionary();

        // States with Index -1 sort last under key 1000, the rest by Index, with ties broken by
        // Name; for example, indexes 2, -1, 0 come out as 0, 2, -1.
        devices = devices.OrderBy(x => x.Index == -1 ? 1000 : x.Index).ThenBy(x => x.Name).ToList();

        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10),
            Spacing = 8,
            InitSubViews =
            [
                new Label(Localizer.Translate("Select the monitors to use for performance view:", null)),
                (_lbDevices = new ListBox<SplitRackView.SplitLayoutState>
                {
                    Width = 480,
                    Height = 200,
                    MarginTop = -2,
                    Columns = new[]
                    {
                        new ColumnHeaders.Column(Localizer.Translate("Monitor Name", null), 240),
                        new ColumnHeaders.Column(Localizer.Translate("Hot Key", null), 100)
                    },

                    FormatSubItem = (a, b) =>
                    {
                        // b is the column: 0 is the name column and 1 the hotkey column, and any
                        // other column yields an empty string.
                        switch (b)
                        {
                            case 0:
                                if (a.LiveModeSet)
                                {
                                    return $"{a.Name} (Live Mode)";
                                }
                                return a.Name;

                            case 1:
                                ShortcutKey key;
                                // Hotkey names are one-based: Index 0 looks up PerfMonitors1 and
                                // Index 3 looks up PerfMonitors4.
                                if (hotkeys.TryGetValue($"PerfMonitors{a.Index + 1}", out key))
                                {
                                    return key.DisplayKey;
                                }
                                return "None";
                        }
                        return String.Empty;
                    },

                    LoadItems = devices,
                    DoubleClick = () => EditMonitor(),
                }),

                new LinearLayout(Orientation.Horizontal)
                {
                    Gravity = Gravity.Center,
                    Height = AutoSize.WrapContent,
                    Spacing = 5,

                    InitSubViews =
                    [
                        new Button(Localizer.Translate("Edit", null))
                        {
                            Id = StringDecoder.GetString(1410009550),
                            Click = () => EditMonitor()
                        },
                        new Button(Localizer.Translate("Remove", null))
                        {
                            Id = StringDecoder.GetString(1410009565),
                            Click = () => RemoveMonitor()
                        },
                        new Button(Localizer.Translate(StringDecoder.GetString(1410052466), null))
                        {
                            // This button has no Click handler; it is marked as the default
                            // button, and the next one as the cancel button.
                            Id = StringDecoder.GetString(1410008586),
                            IsDefault = true,
                        },
                        new Button(Localizer.Translate(StringDecoder.GetString(1410052473), null))
                        {
                            Id = StringDecoder.GetString(1410008603),
                            IsCancel = true,
                        },
                    ]
                },
            ]
        };
    }

    public List<SplitRackView.SplitLayoutState> GetItems()
    {
        // Copies the current items into a new list, so the result reflects edits and removals made
        // in the dialog.
        return _lbDevices.Items.ToList();
    }

    void EditMonitor()
    {
        var item = _lbDevices.SelectedItem;
        // Does nothing when there is no selection.
        if (_lbDevices.SelectedItem == null)
            return;

        var dlg = new SlotEditDialog2(item, false);
        // If the edit dialog is not confirmed, no row is changed.
        if (!dlg.DoModal())
            return;

        // Clear live mode button from all but the current item
        foreach (var i in _lbDevices.Items)
        {
            // Clears the flag on every other item whether or not the edited item has it set, so at
            // most one item ends up in live mode.
            if (i.LiveModeSet && i != item)
            {
                i.LiveModeSet = false;
                // Redraws each cleared row so its name loses the (Live Mode) suffix.
                _lbDevices.UpdateItem(i);
            }
        }

        _lbDevices.UpdateItem(item);
    }

    void RemoveMonitor()
    {
        // A SelectedIndex below zero means nothing is selected, so there is nothing to remove.
        if (_lbDevices.SelectedIndex < 0)
            return;

        _lbDevices.Items.RemoveAt(_lbDevices.SelectedIndex);
    }

    protected override void OnOK()
    {
        // Check no duplicate shortcuts
        var duplicateShortcuts = _lbDevices.Items.Where(x => x.Index >= 0).GroupBy(x => x.Index).Where(x => x.Count() > 1).Select(x => x.Key).ToList();
        // Entries with Index -1 are left out before grouping, so several states without a hotkey
        // are allowed; for example, indexes 0, 0, -1, -1 report only 0.
        if (duplicateShortcuts.Count > 0)
        {
            // Throwing here skips base.OnOK; the error is tied to the list box.
            throw new ValidationError(Localizer.Translate("Two or more monitors have the same hotkey, please change the hotkey on one of them.", null), _lbDevices);
        }
        base.OnOK();
    }
}
