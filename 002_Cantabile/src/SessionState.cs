/*
 * Mutable field bag for one session. The window is held weakly, and only Sources starts non-null.
 */
using System;
using System.Collections.Generic;
using Topten.GuiKit;

public sealed class SessionState
{
    public IAliasable ProjectContext;
    public KeyedValues RoutingTable;
    public BindingSlot PatchStore;
    public ConfigurableNode Model;
    public WeakReference<Window> WindowRef;
    public List<RackDocument> Sources = new List<RackDocument>();
}
