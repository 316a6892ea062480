/*
 * Exposes one routable object to the binding system through named binding points. Each point is
 * built on request by a method tagged with ActionAttribute. The enabled, notes and name points
 * republish when the object's Changed event fires. The select command passes the object to the
 * static ObjectSelected.
 */
using System;
using Cantabile.Bindings;

internal class RoutableObjectViewModel : ValueBinding
{
    protected RoutableObject2 Item;
    public static Action<RoutableObject2> ObjectSelected;

    // Construction
    public RoutableObjectViewModel(RoutableObject2 item) : base(null, null)
    {
        Item = item;
    }

    public override string DisplayValue => string.Format(StringDecoder.GetString(1409916363), Item.GetName());

    [ActionAttribute("enabled", "Enabled")]
    BindingHandle CreateEnabledBinding()
    {
        var point = new BindingPoint();
        point.SetPointKind(BindingPointKind.Switch);
        // Any incoming value is reduced to on or off through IsAboveHalf, and the getter reports
        // only 1 or 0.
        point.ValueSetter = value => Item.SetEnabled(ValueBinding.IsAboveHalf(value));
        point.ValueGetter = () => Item.IsEnabled() ? 1 : 0;
        // The value passed to IndexSetter becomes the priority of the Changed subscription.
        // ResetHandler removes the same publish method.
        point.IndexSetter = priority => Item.Changed.AddAction(point.PublishIfChanged, priority);
        point.ResetHandler = () => Item.Changed.RemoveAction(point.PublishIfChanged);
        return point;
    }

    [ActionAttribute("notes", "Comments")]
    IBindingSource CreateNotesBinding()
    {
        var point = new BindingPoint();
        point.SetPointKind(BindingPointKind.Object);
        point.ObjectGetter = () => Item.UserNotes;
        point.IndexSetter = priority => Item.Changed.AddAction(point.PublishObjectIfChanged, priority);
        point.ResetHandler = () => Item.Changed.RemoveAction(point.PublishObjectIfChanged);
        return point;
    }

    [ActionAttribute("name", "Name")]
    IBindingSource CreateNameBinding()
    {
        var point = new BindingPoint();
        point.SetPointKind(BindingPointKind.Object);
        point.ObjectGetter = () => Item.GetName();
        point.IndexSetter = priority => Item.Changed.AddAction(point.PublishObjectIfChanged, priority);
        point.ResetHandler = () => Item.Changed.RemoveAction(point.PublishObjectIfChanged);
        return point;
    }

    [ActionAttribute("select", "Select")]
    IBindingTarget CreateSelectBinding()
    {
        var point = new BindingPoint();
        point.SetPointKind(BindingPointKind.Command);
        point.ValueSetter = OnSelect;
        return point;
    }

    void OnSelect(double value)
    {
        // The command value is ignored. ObjectSelected is static, so one subscriber receives
        // selections from every view model, and nothing happens when none is attached.
        ObjectSelected?.Invoke(Item);
    }
}
