/*
 * A combo box that edits one property of a target object: choices and labels come from a keyed
 * item list, selecting an item writes the property, and Refresh reads it back.
 */
using System.Reflection;
using Topten.GuiKit;

public sealed class PopupView : ComboBox<object>, IOptionBound
{
    private object _target;
    private PropertyInfo _property;
    private SourceLineAttribute _attribute;
    private IKeyedItems _items;
    /// <summary>
    /// Blocks feedback: while Refresh sets the selection, OnSelectionChanged must not write the
    /// property back.
    /// </summary>
    private bool _updating;

    public PopupView(object target, PropertyInfo property, SourceLineAttribute attribute)
    {
        _target = target;
        _property = property;
        _attribute = attribute;
        // The choices are looked up on the target under the property's key.
        _items = JsonPropertyReader.ReadJsonObject<IKeyedItems>(target, property, attribute);
        LoadItems = _items.GetItems();
        Refresh();
    }

    public void Refresh()
    {
        if (!_updating)
        {
            _updating = true;
            SelectedItem = _property.GetValue(_target);
            _updating = false;
        }
    }

    protected override void OnSelectionChanged()
    {
        if (!_updating)
        {
            _updating = true;
            _property.SetValue(_target, SelectedItem);
            _updating = false;
        }
        base.OnSelectionChanged();
    }

    protected override string OnFormatItem(object item)
    {
        return _items.GetItemKey(item);
    }
}
