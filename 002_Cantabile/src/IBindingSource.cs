/*
 * Declares a bindable audio source that reports its volume and default value, binds a volume
 * control, and resolves or releases binding points.
 */
using System;
using System.Linq;

public interface IBindingSource : IBindingPoint, IAudioHost
{
    double GetVolume();

    object GetDefaultValue();

    void Bind(IVolumeControl type, int edges);

    IWindowHandleHolder ResolveBinding(int bindingPoint, out long bindingPointBit);

    void Unbind(IWindowHandleHolder bindingPoint);

    Action GetCompletionAction();

    bool IsBindingValid();

    /// <summary>
    /// The first target child with this name and the Bindable flag, or the default when none
    /// matches.
    /// </summary>
    public ResourceEntry BindingPointInfo => GetTarget().GetChildren().FirstOrDefault(a => a.name == GetName() && (a.data & ItemKind.Bindable) == ItemKind.Bindable);
}
