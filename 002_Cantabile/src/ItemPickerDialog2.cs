/*
 * Shows a resizable modal list of RoutableObject2 items by name and refuses OK, from the button or
 * a double-click, until one is selected.
 */
using System.Collections.Generic;
using Topten.GuiKit;

public sealed class ItemPickerDialog2 : Dialog
{
    private ListBox<RoutableObject2> _listBox;

    public ItemPickerDialog2(List<RoutableObject2> items)
    {
        Title = Localizer.Translate(StringDecoder.GetString(1410007472), null);
        Resizeable = true;

        var layout = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10),
            Spacing = 5,
        };
        layout.InitSubViews = new View[]
        {
            _listBox = new ListBox<RoutableObject2>()
            {
                Width = AutoSize.FillParent,
                Height = 80,
                MinWidth = 350,
                FormatItem = x => x.GetName(),
                LoadItems = items,
                DoubleClick = OnDoubleClick,
            },
            new OKCancelButtons(Orientation.Horizontal),
        };
        Content = layout;
    }

    protected override void OnOK()
    {
        if (_listBox.SelectedItem == null)
            return;
        base.OnOK();
    }

    public RoutableObject2 GetSelected()
    {
        // Reads the list box directly, so it reflects whatever is selected at the time of the
        // call.
        return _listBox.SelectedItem;
    }

    private void OnDoubleClick()
    {
        OnOK();
    }
}
