/*
 * Opens and closes a ParameterNode bound between a binding source and a target. OpenPort either
 * returns a fully wired node or, on any exception, undoes what it did, disposes the node and
 * rethrows. ClosePort takes things down in reverse order and disposes the node even if an earlier
 * step throws.
 */
using System;

static class PortLifetime
{
    public static ParameterNode OpenPort(string name, IBindingSource source, IBindingTarget target, int index, Action<ParameterNode> configure)
    {
        var node = new ParameterNode();
        node.SetName(name);
        bool bound = false;
        try
        {
            configure(node);
            long offset;
            node.SetListener(source.ResolveBinding(index, out offset));
            // Records that a listener now exists, so the failure path unbinds only what was
            // actually bound.
            bound = true;
            node.SetOffset(offset);
            node.SetHost(target.GetBindingSource());
            return node;
        }
        catch
        {
            try
            {
                node.SetCallback(null);
                if (bound)
                {
                    source.Unbind(node.GetListener());
                    node.SetListener(null);
                }
            }
            finally
            {
                node.Dispose();
            }
            throw;
        }
    }

    public static void ClosePort(ParameterNode node, IBindingSource source, IBindingTarget target)
    {
        if (node == null)
            return;

        node.SetCallback(null);
        try
        {
            if (target != null)
                target.SetBindingSource(node.GetHost());
            node.SetHost(null);
        }
        finally
        {
            try
            {
                if (source != null)
                    source.Unbind(node.GetListener());
                node.SetListener(null);
            }
            finally
            {
                node.Dispose();
            }
        }
    }
}
