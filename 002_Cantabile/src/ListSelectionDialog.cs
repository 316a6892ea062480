/*
 * A dialog for picking one string from a list box; it won't confirm until an item is selected, and
 * it shows each item by its command display name.
 */
using Topten.GuiKit;

public sealed class ListSelectionDialog : Dialog
{
    private ListBox<string> _list;
    private CommandNames _commandNames;

    protected override void OnOK()
    {
        if (_list.SelectedItem == null)
            return;

        base.OnOK();
    }

    public string? GetSelectedItem()
    {
        return _list.SelectedItem;
    }

    private string FormatItem(string item, int index)
    {
        return _commandNames.GetDisplayName(item);
    }
}
