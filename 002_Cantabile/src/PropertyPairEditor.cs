/*
 * Edits a two-number property of a target object through reflection, with one spin field for the
 * minimum and one for the maximum. Any text change writes both fields back as a new Range2, and
 * Refresh reads the property back into the fields.
 */
using Topten.GuiKit;

public sealed partial class PropertyPairEditor : LinearLayout, IOptionBound
{
    bool _inGetterSetter;

    public PropertyPairEditor(object target, System.Reflection.PropertyInfo prop, SourceLineAttribute attribute) 
        : base(Orientation.Horizontal)
    {
        _target = target;
        _prop = prop;
        _attribute = attribute;
        Spacing = 5;
        Gravity = Gravity.Top;
        InitSubViews = [
            _first = new NumericSpinTextField
            {
                Width = AutoSize.FillParent,
                TextChanged = PushValue
            },
            _second = new NumericSpinTextField
            {
                Width = AutoSize.FillParent,
                TextChanged = PushValue
            }
        ];
        // Loading the value here makes the fields start out in sync with the property.
        Refresh();
    }

    object _target;
    System.Reflection.PropertyInfo _prop;
    SourceLineAttribute _attribute;
    NumericSpinTextField _first;
    NumericSpinTextField _second;

    protected void PushValue()
    {
        // The flag blocks re-entry: setting the fields inside Refresh raises TextChanged, and
        // without this check a half-loaded pair would be written back to the property.
        if (_inGetterSetter)
            return;

        _inGetterSetter = true;
        _prop.SetValue(_target, new Range2(_first.GetValue(), _second.GetValue()));
        _inGetterSetter = false;
    }

    /// <summary>
    /// Loads the property's pair into the two fields without writing it back.
    /// </summary>
    public void Refresh()
    {
        if (_inGetterSetter)
            return;

        _inGetterSetter = true;
        // This cast fails if the property does not hold a Range2.
        var value = (Range2)_prop.GetValue(_target);
        _first.SetValue(value.Min);
        _second.SetValue(value.Max);
        _inGetterSetter = false;
    }
}
