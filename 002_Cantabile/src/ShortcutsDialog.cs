/*
 * Shows a list of WindowLayoutSettings entries in a three-column list box: name, the key bound to
 * the matching MegaModeSet shortcut, and whether window placement is captured. Edit and
 * double-click open a SlotEditDialog on the selected entry and then refresh its row, and Remove
 * deletes the selected row. OK first checks that no two entries with a non-negative Index share a
 * number. GetItems returns the list box contents as they stand after these edits.
 */
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

internal sealed class ShortcutsDialog : Dialog
{
    public List<WindowLayoutSettings> GetItems()
    {
        // This returns a new List built from the list box items, so it reflects edits and removals
        // but not the caller's original list.
        return listBox.Items.ToList();
    }

    ListBox<WindowLayoutSettings> listBox;

    public ShortcutsDialog(List<WindowLayoutSettings> list)
    {
        Title = Localizer.Translate("Mega Mode", null);
        var shortcuts = MainWindow2.Instance.ShortcutKeys.BuildDictionary();
        // An entry with Index -1 sorts under key 1000, placing it after numbered entries, and ties
        // are broken by Name; indexes 2, -1, 0 come out as 0, 2, -1. The sorted result is a new
        // list, so the caller's list keeps its order.
        list = list.OrderBy(x => x.Index == -1 ? 1000 : x.Index).ThenBy(x => x.Name).ToList();
        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10),
            Spacing = 8,
            InitSubViews = new View[]
            {
                new Label(Localizer.Translate("The settings below are expanded", null)),
                listBox = new ListBox<WindowLayoutSettings>
                {
                    Width = 480,
                    Height = 200,
                    MarginTop = -2,
                    Columns = new[]
                    {
                        new ColumnHeaders.Column(Localizer.Translate("Name", null), 160),
                        new ColumnHeaders.Column(Localizer.Translate("Number", null), 100),
                        new ColumnHeaders.Column(Localizer.Translate("Window", null), 160),
                    },
                    FormatSubItem = (a, b) =>
                    {
                        if (b == 0)
                            return a.Name;
                        if (b == 1)
                        {
                            // The shortcut name is one above the zero-based Index, so Index 0
                            // looks up "MegaModeSet1". If no such shortcut exists, the column
                            // shows "None".
                            if (shortcuts.TryGetValue($"MegaModeSet{a.Index+1}", out var sc))
                                return sc.DisplayKey;
                            return "None";
                        }
                        if (b == 2)
                        {
                            if (!a.IncludeWindowPlacement)
                                return Localizer.Translate("Shared / Not Captured", null);
                            return Localizer.Translate("Custom", null);
                        }
                        return string.Empty;
                    },
                    LoadItems = list,
                    DoubleClick = EditSelectedItem
                },
                new LinearLayout(Orientation.Horizontal)
                {
                    Gravity = Gravity.Bottom|Gravity.Right,
                    Height = AutoSize.WrapContent,
                    Spacing = 5,
                    InitSubViews = new View[]
                    {
                        new Button(Localizer.Translate("Edit...", null)) { Id = "bExpand", Click = EditSelectedItem },
                        new Button(Localizer.Translate("Remove", null)) { Id = "bRemove", Click = RemoveSelectedItem },

                        new Button(Localizer.Translate("OK", null)) { Id = "IDOK", IsDefault = true },
                        new Button(Localizer.Translate("Cancel", null)) { Id = "IDCANCEL", IsCancel = true }
                    }
                }
            }
        };
    }

    protected override void OnOK()
    {
        // Entries with a negative Index are left out before grouping, so several -1 entries pass
        // while indexes 0, 3, 3 fail. The thrown ValidationError points at the list box and stops
        // base.OnOK from running.
        if (listBox.Items.Where(x => x.Index >= 0).GroupBy(x => x.Index).Where(x => x.Count() > 1).Select(x => x.Key).ToList().Count > 0)
            throw new ValidationError(Localizer.Translate("Some mega mode scenes share the same number, please correct this before trying to save", null), listBox);

        base.OnOK();
    }

    void EditSelectedItem()
    {
        var item = listBox.SelectedItem;
        if (listBox.SelectedItem == null)
            return;

        var dlg = new SlotEditDialog(item, false);
        // If the edit dialog is cancelled, nothing is refreshed.
        if (!dlg.DoModal())
            return;

        // Refresh
        listBox.UpdateItem(item);
    }

    void RemoveSelectedItem()
    {
        // SelectedIndex is negative when nothing is selected, and in that case nothing is removed.
        if (listBox.SelectedIndex >= 0)
            listBox.Items.RemoveAt(listBox.SelectedIndex);
    }
}
