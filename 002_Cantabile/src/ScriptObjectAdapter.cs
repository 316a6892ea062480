/// <summary>
/// Exposes the target's script object to the script host
/// </summary>
internal sealed class ScriptObjectAdapter : IScriptHost
{
    private ErrorReporter m_target;

    public ScriptObjectAdapter(ErrorReporter target)
    {
        m_target = target;
    }

    public ErrorReporter GetTarget()
    {
        return m_target;
    }

    /// <summary>
    /// Each call asks the target for its script object again rather than caching it, then looks up
    /// the named member on it through ValueHelpers.
    /// </summary>
    bool IScriptHost.TryInvoke(string name, object[] args, out object result)
    {
        return ValueHelpers.TryInvokeMethod(GetTarget().GetScriptObject(), name, null, args, out result);
    }

    bool IScriptHost.TryGetValue(string name, out object value)
    {
        return ValueHelpers.TryGetProperty(GetTarget().GetScriptObject(), name, out value);
    }
}
