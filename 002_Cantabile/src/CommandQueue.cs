/*
 * Collects playback targets and processes them in batches on one asynchronous flush loop, then
 * runs deferred actions once nothing is pending. Enqueue and Defer start the loop, which yields
 * first so that several calls in a row share one batch; while it runs, RunOrDefer queues work
 * instead of running it. Each batch calls BeginCycle and the before-flush hook, then calls
 * NativeHost.Run with a check that the engine is not busy. It then awaits every target's
 * processing and finally calls EndCycle, the host notification, the after-flush hook and
 * CompleteCycle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

sealed class CommandQueue
{
    Action beforeFlush;
    Action afterFlush;
    List<Action> deferred;
    bool flushing;
    List<IPlaybackTarget> pending = new List<IPlaybackTarget>();

    public static CommandQueue Instance = new CommandQueue();

    public void Enqueue(IPlaybackTarget item)
    {
        pending.Add(item);
        Sync();
    }

    public void RunOrDefer(Action action)
    {
        if (CanRunImmediately())
        {
            action();
        }
        else
        {
            Defer(action);
        }
    }

    public void Defer(Action action)
    {
        if (deferred == null)
            deferred = new List<Action>();

        deferred.Add(action);
        Sync();
    }

    public void WaitForFlush()
    {
        NativeHost.Current.RunTask(FlushAsync());
    }

    public Task FlushAsync()
    {
        // With nothing pending this completes at once, even if a flush is still running deferred
        // actions.
        if (pending.Count == 0)
            return Task.CompletedTask;

        var tcs = new TaskCompletionSource();
        // The task completes when this deferred completion runs, after the pending batches have
        // been processed.
        RunOrDefer(tcs.SetResult);
        return tcs.Task;
    }

    async void Sync()
    {
        // A re-entrant call is ignored; the finally block restarts the loop if work arrived
        // meanwhile.
        if (flushing)
            return;

        flushing = true;
        using (BusyIndicator.BeginBusy())
        {
            try
            {
                try
                {
                    await Task.Yield();

                    while (pending.Count > 0)
                    {
                        // If the host is gone, all queued targets, deferred actions and hooks are
                        // dropped and the loop ends.
                        if (AppHost.GetInstance() == null || NativeHost.Current == null)
                        {
                            Reset();
                            return;
                        }

                        // Swapping in a new list makes targets enqueued during processing form the
                        // next batch instead of altering this one.
                        var items = pending;
                        pending = new List<IPlaybackTarget>();

                        items.ForEach(x => x.BeginCycle());
                        beforeFlush?.Invoke();
                        NativeHost.Current.Run(() => !AppHost.GetInstance().GetEngine().IsBusy());
                        await Task.WhenAll(items.Select(x => x.ProcessAsync()));
                        items.ForEach(x => x.EndCycle());
                        AppHost.GetInstance().OnQueueFlushed();
                        afterFlush?.Invoke();
                        items.ForEach(x => x.CompleteCycle());
                    }

                    if (deferred != null)
                    {
                        // The list is cleared before running, so actions that call Defer start a
                        // new list, which the restart in finally then handles.
                        var actions = deferred;
                        deferred = null;
                        foreach (var action in actions)
                        {
                            action();
                        }
                    }
                }
                catch (Exception ex)
                {
                    AppLogger.LogErrorMessage($"Exception flushing command queue: {ex}");
                    // After rethrowing, the finally block still clears the flag and restarts the
                    // loop for any remaining work.
                    throw;
                }
            }
            finally
            {
                flushing = false;
                if (pending.Count > 0 || deferred != null)
                    Sync();
            }
        }
    }

    public Action GetBeforeFlush()
    {
        return beforeFlush;
    }

    public void SetBeforeFlush(Action value)
    {
        beforeFlush = value;
    }

    public Action GetAfterFlush()
    {
        return afterFlush;
    }

    public void SetAfterFlush(Action value)
    {
        afterFlush = value;
    }

    public bool CanRunImmediately()
    {
        return !flushing && pending.Count == 0;
    }

    internal void Reset()
    {
        pending.Clear();
        deferred = null;
        beforeFlush = null;
        afterFlush = null;
    }
}
