/*
 * Abstract module contract: create a context, resolve values by kind and name, reset, initialize
 * asynchronously and release, plus a set of tracked document children.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

abstract class ModuleBase
{
    public abstract RoutableObject CreateContext();
    public abstract object ResolveValue(NodeKind kind, string name);
    public abstract void Reset();
    public abstract Task InitializeAsync();
    public abstract void Release();

    public HashSet<DocumentChild> trackedItems = new HashSet<DocumentChild>();
}
