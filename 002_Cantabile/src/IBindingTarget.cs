/*
 * Binding target contract that adds a binding source and a default lookup of this point's input
 * entry.
 */
using System.Linq;

public interface IBindingTarget : IBindingPoint, IVolumeControl, IAudioHost
{
    IWindowHost GetBindingSource();
    void SetBindingSource(IWindowHost source);
    bool HasBindingSource();

    ResourceEntry BindingPointInfo
    {
        get
        {
            // Null when no child has the same name with the Input flag.
            return GetTarget().GetChildren().FirstOrDefault(x => x.name == GetName() && (x.data & ItemKind.Input) == ItemKind.Input);
        }
    }
}
