/*
 * Finds every object of type T inside a tree of IChildProvider objects and, when there is more
 * than one, lets the user choose one from a modal list that shows each item's name.
 */
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

public sealed class GenericPickerDialog<T> : Dialog where T : class, INamedItem
{
    private ListBox<T> _listBox;
    private List<T> _items;
    public T Selected;

    public GenericPickerDialog(List<T> items)
    {
        _items = items;
        Title = Localizer.Translate(StringDecoder.GetString(1410007433), null);
        Resizeable = true;

        var layout = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10),
            Spacing = 5,
        };
        layout.InitSubViews = new View[]
        {
            _listBox = new ListBox<T>()
            {
                Width = AutoSize.FillParent,
                Height = 80,
                MinWidth = 300,
                FormatItem = x => x.GetName(),
                LoadItems = _items,
                DoubleClick = OnDoubleClick,
            },
            new OKCancelButtons(Orientation.Horizontal),
        };
        Content = layout;
    }

    protected override void OnOK()
    {
        Selected = _listBox.SelectedItem;
        // With nothing selected the dialog stays open; double-click goes through this same check.
        if (Selected == null)
            return;
        base.OnOK();
    }

    public static IEnumerable<T> Enumerate(object source)
    {
        if (source == null)
            yield break;

        // Pre-order and depth-first: the source comes before its descendants, and a match that is
        // not an IChildProvider ends that branch.
        if (source is T)
            yield return source as T;

        var parent = source as IChildProvider;
        if (parent == null)
            yield break;

        foreach (var child in parent.GetChildren())
        {
            foreach (var item in Enumerate(child))
            {
                yield return item;
            }
        }
    }

    public static bool Exists(object source)
    {
        // Enumerate is lazy, so Any stops at the first match without walking the rest of the tree.
        return Enumerate(source).Any();
    }

    public static T PickOne(object source)
    {
        var items = Enumerate(source).ToList();
        // No match gives null and a single match is returned without showing the dialog; Cancel
        // also gives null.
        if (items.Count == 0)
            return default(T);
        if (items.Count == 1)
            return items[0];

        var dialog = new GenericPickerDialog<T>(items);
        if (dialog.DoModal())
            return dialog.Selected;

        return default(T);
    }

    private void OnDoubleClick()
    {
        OnOK();
    }
}
