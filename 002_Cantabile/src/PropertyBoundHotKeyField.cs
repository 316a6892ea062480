/*
 * Keeps a hot-key field and a string property on a target object in sync through reflection:
 * Refresh copies property to field, and OnChanged copies field to property. The ignoreChanged flag
 * stops each copy from triggering the other.
 */
using System.Reflection;
using Topten.GuiKit;

public sealed class PropertyBoundHotKeyField : HotKeyField, IOptionBound
{
    public PropertyBoundHotKeyField(object target, PropertyInfo property)
    {
        bindingObject = target;
        bindingProperty = property;
        Refresh();
    }

    public void Refresh()
    {
        if (!ignoreChanged)
        {
            ignoreChanged = true;
            Key = (string)bindingProperty.GetValue(bindingObject);
            ignoreChanged = false;
        }
    }

    protected override void OnChanged()
    {
        if (!ignoreChanged)
        {
            ignoreChanged = true;
            bindingProperty.SetValue(bindingObject, Key);
            ignoreChanged = false;
        }
    }

    readonly object bindingObject;
    readonly PropertyInfo bindingProperty;
    bool ignoreChanged;
}
