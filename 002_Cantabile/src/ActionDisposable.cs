using System;

// Invokes an action when disposed
internal sealed class ActionDisposable : IDisposable
{
    public ActionDisposable(Action fn)
    {
        _fn = fn;
    }

    public void Dispose()
    {
        _fn();
    }

    Action _fn;
}
