/*
 * Chains script runners: both lookups ask each runner in the order it was added and return the
 * first success, so an earlier runner shadows later ones. When no runner matches, the out value is
 * null.
 */
using System.Collections.Generic;

internal sealed class CompositeResolver : IScriptRunner
{
    List<IScriptRunner> _runners = new List<IScriptRunner>();

    public void AddHandler(IScriptRunner runner)
    {
        _runners.Add(runner);
    }

    public bool TryInvoke(string name, object[] args, out object result)
    {
        foreach (var runner in _runners)
        {
            if (runner.TryInvoke(name, args, out result))
                return true;
        }
        result = null;
        return false;
    }

    public bool TryGetValue(string name, out object value)
    {
        foreach (var runner in _runners)
        {
            if (runner.TryGetValue(name, out value))
                return true;
        }
        value = null;
        return false;
    }
}
