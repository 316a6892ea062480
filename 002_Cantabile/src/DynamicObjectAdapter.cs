/// <summary>
/// Exposes a ScopeStack as an IScriptHost at a fixed depth. Name lookups and method calls are
/// forwarded with that depth, and TryInvoke reports success every time, whatever the call returns.
/// </summary>
sealed class DynamicObjectAdapter : IScriptHost
{
    ScopeStack m_scope;
    int m_depth;

    public DynamicObjectAdapter(ScopeStack scope, int depth)
    {
        m_scope = scope;
        m_depth = depth;
    }

    public bool TryInvoke(string name, object[] args, out object result)
    {
        result = m_scope.InvokeMethod(name, args, m_depth);
        return true;
    }

    public bool TryGetValue(string name, out object value)
    {
        return m_scope.TryGetValue(name, out value, m_depth);
    }
}
