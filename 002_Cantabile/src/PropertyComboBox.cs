using System.Reflection;
using Topten.GuiKit;

public sealed class PropertyComboBox : LinearLayout, IOptionBound
{
    private ComboBox<object> ClassNameCombo;
    private NumericSpinTextField valueField;
    private object Target;
    private PropertyInfo property;
    private SourceLineAttribute sourceLine;
    private IKeyedItems keyedItems;
    private bool updating;

    protected void PushValueToProperty()
    {
        // The updating flag blocks re-entry while setting the property raises change notifications
        // that call back in here.
        if (!updating)
        {
            updating = true;
            // The combo's selected item and the spin field's value are written together as one
            // snapshot.
            property.SetValue(Target, new ParameterSnapshot2()
            {
                Value = ClassNameCombo.SelectedItem,
                Timestamp = valueField.GetValue()
            });
            updating = false;
        }
    }

    protected string FormatItem(object item)
    {
        return keyedItems.GetItemKey(item);
    }
}
