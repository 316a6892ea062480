/*
 * Shows a boolean property of an object, read and written through reflection, as a two-item combo
 * box and writes the chosen item back to the property. The constructor sets the items and loads
 * the current value. Refresh reads the property again. The _updating flag stops a write from
 * causing a reload, and a reload from causing a write.
 */
using System.Reflection;
using Topten.GuiKit;

public sealed class BooleanComboBox : ComboBox<bool>, IOptionBound
{
    private object _target;
    private PropertyInfo _property;
    private SourceLineAttribute _attribute;
    private bool _updating;

    public BooleanComboBox(object target, PropertyInfo property, SourceLineAttribute attribute)
    {
        _target = target;
        _property = property;
        _attribute = attribute;
        LoadItems = new bool[] { true, false };
        Refresh();
    }

    public void Refresh()
    {
        if (!_updating)
        {
            _updating = true;
            // The cast to bool throws if the property returns null or a value that is not a bool.
            SelectedItem = (bool)_property.GetValue(_target);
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

    protected override string OnFormatItem(bool value)
    {
        if (!value)
        {
            return Localizer.Translate(StringDecoder.GetString(1410065207), null);
        }
        return Localizer.Translate(StringDecoder.GetString(1410008691), null);
    }
}
