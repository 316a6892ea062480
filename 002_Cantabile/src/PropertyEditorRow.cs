using System.Reflection;
using Topten.GuiKit;

/// <summary>
/// Row holding a number field two-way bound to a double property, or to a double[] property as a
/// list of numbers, found by reflection.
/// </summary>
public sealed class PropertyEditorRow : LinearLayout, IOptionBound
{
    object _target;
    PropertyInfo _property;
    SourceLineAttribute _attribute;
    NumericSpinTextField _valueField;
    bool _updating;

    public PropertyEditorRow(object target, PropertyInfo property, SourceLineAttribute attribute)
        : base(Orientation.Horizontal)
    {
        _target = target;
        _property = property;
        _attribute = attribute;
        Width = AutoSize.FillParent;
        Height = AutoSize.WrapContent;
        InitSubViews = new View[]
        {
            _valueField = new NumericSpinTextField() { Width = AutoSize.FillParent, TextChanged = PushValue },
        };
        _valueField.SetMultiValued(property.PropertyType == typeof(double[]));
        // The value type and limits are looked up on the target under the property's key (a plain
        // number when it gives none); with no type the field would stay disabled.
        var host = JsonPropertyReader.ReadJsonObject<IAudioHost>(target, property, attribute);
        _valueField.ConfigureKind(host?.GetValueType() ?? ParameterValueType.Float);
        if (host != null)
        {
            var limits = host.GetRoute();
            _valueField.MinimumValue = limits.Min;
            _valueField.MaximumValue = limits.Max;
        }
        Refresh();
    }

    public void Refresh()
    {
        if (_updating)
            return;
        _updating = true;
        if (_valueField.IsMultiValued())
            _valueField.SetValues((double[])_property.GetValue(_target));
        else
            _valueField.SetValue((double)_property.GetValue(_target));
        _updating = false;
    }

    void PushValue()
    {
        if (_updating)
            return;
        _updating = true;
        if (_valueField.IsMultiValued())
            _property.SetValue(_target, _valueField.GetValues());
        else
            _property.SetValue(_target, _valueField.GetValue());
        _updating = false;
    }
}
