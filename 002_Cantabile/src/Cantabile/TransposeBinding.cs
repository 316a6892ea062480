/*
 * Exposes a route configuration's transpose and key range to the binding system. Each
 * ActionAttribute method builds a binding target. Transpose is an integer value point limited to
 * -64..63. The other points are commands that reset the key range to 0–127 or the transpose to 0,
 * or raise RouteConfig's static InstanceAdded or InstanceRemoved events. IIntegerValue lets
 * PitchAdjuster read and write the same transpose.
 */
using System;

namespace Cantabile;

internal sealed class TransposeBinding : RoutableObjectViewModel, IIntegerValue
{
    public TransposeBinding(RoutableObject2 target) : base(target) { }

    /// <summary>
    /// The cast through object throws InvalidCastException if Item is not a RouteConfig.
    /// </summary>
    private RouteConfig GetRouteConfig() => (RouteConfig)(object)Item;

    public override string Title => "\n                    " + Item.GetName();

    [ActionAttribute("transpose", "Transpose")]
    private BindingHandle CreateTransposePoint()
    {
        BindingPoint point = new();
        point.SetPointKind(Bindings.BindingPointKind.Value);
        point.SetParameterKind(ParameterValueType.Integer);
        point.RangeProvider = () => new Range2(-64, 63);
        // Incoming doubles are rounded to the nearest integer with ties going to the even value,
        // so 3.7 becomes 4 and 2.5 becomes 2.
        point.ValueSetter = value => GetRouteConfig().Transpose = (int)Math.Round(value);
        point.ValueGetter = () => GetRouteConfig().Transpose;
        // Registers PublishIfChanged with the change tracker so transpose changes are pushed to
        // the binding. ResetHandler removes the same method delegate, which compares equal and is
        // therefore found.
        point.IndexSetter = index => GetRouteConfig().ChangeTracker.AddAction(point.PublishIfChanged, index);
        point.ResetHandler = () => GetRouteConfig().ChangeTracker.RemoveAction(point.PublishIfChanged);
        return point;
    }

    int IIntegerValue.GetValue() => GetRouteConfig().Transpose;

    void IIntegerValue.SetValue(int value) => GetRouteConfig().Transpose = value;

    [ActionAttribute("adjustTranspose", "Adjust Transpose")]
    private IBindingTarget CreateAdjustTransposePoint() => new PitchAdjuster(this);

    [ActionAttribute("learnKeyRange", "Learn Key Range")]
    private IBindingTarget CreateLearnKeyRangePoint()
    {
        BindingPoint point = new();
        point.SetPointKind(Bindings.BindingPointKind.Command);
        // The bound value is ignored; any trigger raises the event.
        point.ValueSetter = value => RouteConfig.InstanceAdded?.Invoke(GetRouteConfig());
        return point;
    }

    [ActionAttribute("clearKeyRange", "Clear Key Range")]
    private IBindingTarget CreateClearKeyRangePoint()
    {
        BindingPoint point = new();
        point.SetPointKind(Bindings.BindingPointKind.Command);
        point.ValueSetter = value =>
        {
            GetRouteConfig().KeyRangeMin = 0;
            GetRouteConfig().KeyRangeMax = 127;
        };
        return point;
    }

    [ActionAttribute("learnTranspose", "Learn Transpose")]
    private IBindingTarget CreateLearnTransposePoint()
    {
        BindingPoint point = new();
        point.SetPointKind(Bindings.BindingPointKind.Command);
        point.ValueSetter = OnLearnTranspose;
        return point;
    }

    [ActionAttribute("clearTranspose", "Clear Transpose")]
    private IBindingTarget CreateClearTransposePoint()
    {
        BindingPoint point = new();
        point.SetPointKind(Bindings.BindingPointKind.Command);
        point.ValueSetter = value => GetRouteConfig().Transpose = 0;
        return point;
    }

    /// <summary>
    /// The bound value is ignored and InstanceRemoved is raised with this route configuration.
    /// </summary>
    private void OnLearnTranspose(double value) => RouteConfig.InstanceRemoved?.Invoke(GetRouteConfig());
}
