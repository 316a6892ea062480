using Cantabile.Bindings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

sealed class ScopeStack
{
    public ScopeStack(FormatContext context)
    {
        this.context = context;
        // The MarkupFactory always sits at the bottom, so it is the last scope searched.
        PushScope(new MarkupFactory(this));
    }

    public ScopeStack(FormatContext context, object root)
    {
        this.context = context;
        PushScope(new MarkupFactory(this));
        PushScope(root);
    }

    // Context reference
    public FormatContext GetContext()
    {
        return context;
    }

    // Accessors
    public void PushScope(object o)
    {
        m_stack.Add(o);
    }

    public void PopScope()
    {
        // Throws on an empty stack. Pops must pair with pushes, and popping the bottom factory
        // leaves later lookups with nothing to search.
        m_stack.RemoveAt(m_stack.Count - 1);
    }

    public void Reset()
    {
        GetContext().GetOwner().Dump(0);
    }

    public string RenderToString()
    {
        var sw = new System.IO.StringWriter();
        Render(sw);
        return sw.ToString();
    }

    public void Render(TextWriter output)
    {
        try
        {
            // The writer is only available through GetWriter while Dump runs. It is cleared even
            // when Dump throws.
            m_output = output;
            GetContext().GetOwner().Accept(this);
        }
        finally
        {
            m_output = null;
        }
    }

    public object InvokeMethod(string name, object[] parameters, int dropFrames)
    {
        // Scans from the innermost scope outward, skipping the top dropFrames scopes. With 3
        // scopes and dropFrames 1, index 1 is tried first, then index 0.
        for (int i = m_stack.Count - 1 - dropFrames; i >= 0; i--)
        {
            try
            {
                object ret;
                // A scope that implements IScriptHost gets first chance. If TryInvoke reports
                // false, reflection is still tried on that same object.
                if (m_stack[i] is IScriptHost isc && isc.TryInvoke(name, parameters, out ret))
                    return ret;
                // Any exception other than a TargetInvocationException, such as a missing member
                // or a parameter mismatch, falls through to the next outer scope. The first scope
                // that accepts the call wins.
                return m_stack[i].GetType().InvokeMember(name, BindingFlags.InvokeMethod, System.Type.DefaultBinder, m_stack[i], parameters);

            }
            catch (TargetInvocationException tie)
            {
                // Unwrap exception
                throw tie.InnerException;
            }
            catch (Exception)
            {
                // Ignore it!
                continue;
            }
        }

        // Reached when no scope accepts the call, or when dropFrames is at least the stack depth.
        throw new Exception("Failed to find binding context");
    }

    public bool TryGetValue(string identifier, out object value, int dropFrames)
    {
        // Same outward search as InvokeMethod. value stays null when every scope declines the
        // identifier.
        for (int i = m_stack.Count - 1 - dropFrames; i >= 0; i--)
        {
            if (ValueHelpers.TryGetProperty(m_stack[i], identifier, out value))
                return true;
        }

        value = null;
        return false;
    }

    public object PeekScope(int offset)
    {
        // An offset of 0 is the innermost scope. Offsets past the bottom of the stack throw, but a
        // negative offset is not checked here.
        int index = m_stack.Count - 1 - offset;
        if (index < 0)
            throw new Exception("Failed to find scope");

        return m_stack[index];
    }

    internal TextWriter GetWriter()
    {
        return m_output;
    }

    TextWriter m_output;
    FormatContext context;
    List<object> m_stack = new List<object>();

}
