/*
 * Edits a property whose value is a ParameterSnapshot2 with two controls: a combo box for the
 * snapshot's Value and a numeric field for its Timestamp. The combo box lists keyed items and
 * labels each one with its key. Refresh copies the property into the controls. A change in either
 * control makes PushValueToProperty write a new snapshot back, and the updating flag stops the two
 * from triggering each other.
 */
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
    /// <summary>
    /// Set while either direction is copying, so control events raised by Refresh don't write back
    /// and a write doesn't re-enter.
    /// </summary>
    private bool updating;

    public PropertyComboBox(object target, PropertyInfo property, SourceLineAttribute attribute) : base(Orientation.Horizontal)
    {
        Target = target;
        this.property = property;
        sourceLine = attribute;
        // The choices are looked up on the target under the property's key.
        keyedItems = JsonPropertyReader.ReadJsonObject<IKeyedItems>(target, property, attribute);
        Spacing = 5;
        InitSubViews = new View[]
        {
            ClassNameCombo = new ComboBox<object>()
            {
                LoadItems = keyedItems.GetItems(),
                FormatItem = FormatItem,
                SelectionChanged = PushValueToProperty,
            },
            valueField = new NumericSpinTextField()
            {
                Width = AutoSize.FillParent,
                TextChanged = PushValueToProperty,
            },
        };
        Refresh();
    }

    public void Refresh()
    {
        if (!updating)
        {
            updating = true;
            var snapshot = (ParameterSnapshot2)property.GetValue(Target);
            ClassNameCombo.SelectedItem = snapshot.Value;
            valueField.SetValue(snapshot.Timestamp);
            updating = false;
        }
    }

    protected void PushValueToProperty()
    {
        if (!updating)
        {
            updating = true;
            // Each write builds a new snapshot from both controls, so changing one control also
            // rewrites the other's current value.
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
