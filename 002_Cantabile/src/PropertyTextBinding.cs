/*
 * Binds an integer spinner to an int property of an object through reflection. Refresh copies the
 * property into the field, and each text change copies the field back into the property. The
 * _updating flag stops either direction from triggering the other.
 */
using System.Reflection;

public sealed class PropertyTextBinding : IntegerSpinnerField, IOptionBound
{
    object _target;
    PropertyInfo _property;
    bool _updating = false;
    SourceLineAttribute _validator;

    // Constructor
    public PropertyTextBinding(object target, PropertyInfo prop, SourceLineAttribute Validator)
    {
        _target = target;
        _property = prop;
        _validator = Validator;

        // Editor host?
        var host = target as IEditorHost;
        if (host != null)
        {
            // An IEditorHost target offers an auto value when ready and an off value when not.
            SetHasAutoValue(host.IsReady());
            SetHasOffValue(!host.IsReady());
        }

        // Bind data
        Refresh();
    }

    public void Refresh()
    {
        if (!_updating)
        {
            _updating = true;
            // The unboxing cast throws unless the property returns an int.
            SetIntValue((int)_property.GetValue(_target));
            _updating = false;
        }
    }

    protected override void OnTextChanged()
    {
        if (!_updating)
        {
            _updating = true;
            _property.SetValue(_target, GetIntValue());
            _updating = false;
        }

        // The base handler runs even when the write-back was skipped.
        base.OnTextChanged();
    }
}
