/*
 * Describes a named binding point with a kind, a target and read/write ability; IsCalculated
 * defaults to false.
 */
using Cantabile.Bindings;

public interface IBindingPoint {
    string GetName();
    bool CanRead();
    BindingPointKind GetKind();
    IAliasable GetTarget();
    bool CanWrite();
    void Refresh();
    public bool IsCalculated() {
        return false;
    }
}
