/*
 * Counts nested busy sections in one shared static counter. BeginBusy and Suspend raise the
 * counter, and disposing the returned scope or calling Resume lowers it. Listeners hear true only
 * when the count goes from 0 to 1 and hear false only when it returns to 0.
 */
using System;

/// <summary>
/// Tracks nested busy states and notifies listeners when the busy state changes
/// </summary>
internal static class BusyIndicator
{
    static int _busyCount;
    static event Action<bool> BusyChanged;

    public static IDisposable BeginBusy()
    {
        Enter();
        return new BusyScope();
    }

    static void Enter()
    {
        _busyCount++;
        // With three nested BeginBusy calls, listeners get one true and then a single false when
        // the third scope is disposed.
        if (_busyCount == 1)
            BusyChanged?.Invoke(true);
    }

    static void Leave()
    {
        _busyCount--;
        if (_busyCount == 0)
            BusyChanged?.Invoke(false);
    }

    public static void Suspend()
    {
        Enter();
    }

    public static void Resume()
    {
        Leave();
    }

    public static bool IsBusy()
    {
        return _busyCount > 0;
    }

    public static void AddBusyListener(Action<bool> listener)
    {
        BusyChanged += listener;
    }

    public static void RemoveBusyListener(Action<bool> listener)
    {
        BusyChanged -= listener;
    }

    sealed class BusyScope : IDisposable
    {
        public void Dispose()
        {
            Leave();
        }
    }
}
