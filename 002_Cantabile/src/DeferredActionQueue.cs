using System;
using System.Collections.Generic;

/// <summary>
/// Holds back calls to wrapped actions while a batch is open and replays them in order once the
/// outermost batch ends. Batches may nest.
/// </summary>
internal sealed class DeferredActionQueue
{
    int depth = 0;
    List<(InvokerBase invoker, object arg)> queue = new List<(InvokerBase, object)>();

    public DeferredActionQueue()     
    {
    }


    /// <summary>
    /// Increment the batch depth (prevents calls on wrapped actions from invoking the handler)
    /// </summary>
    public void BeginBatch()
    {
        depth++;
    }

    /// <summary>
    /// Decrement the batch depth.  Calls made to wrapped actions while batching 
    /// are saved and dispatched once decremented back to zero. 
    /// </summary>
    public void EndBatch()
    {
        // We're fully unwinding the application's 'stack' now; it's ok to run handlers now.
        depth--;
        // The queue drains only at depth zero. Each dispatch raises the depth, so calls made by a
        // running handler are queued and run later in this same loop, in arrival order.
        while (depth == 0 && queue.Count > 0)
        {
            var call = queue[0];
            queue.RemoveAt(0);
            DispatchCall(call.invoker, call.arg);
        }
    }

    void DispatchCall(InvokerBase invoker, object arg)
    {
        try
        {
            // Raising the depth makes any wrapped call made from inside the handler queue up
            // instead of re-entering it.
            depth++;
            invoker.Invoke(arg);
        }
        finally
        {
            depth--;
        }
    }

    /// <summary>
    /// Wrap the given action to be deferred while batching.
    /// </summary>
    public Action Wrap(Action action)
    {
        return new Action(new ActionInvoker(this, action).Run);
    }

    /// <summary>
    /// Wrap the given action to be deferred while batching.
    /// </summary>
    public Action<T0> Wrap<T0>(Action<T0> action)
    {
        return new Action<T0>(new ActionInvoker1<T0>(this, action).Run);
    }

    /// <summary>
    /// Wrap the given action to be deferred while batching.
    /// </summary>
    public Action<T0, T1> Wrap<T0, T1>(Action<T0, T1> action)
    {
        return new Action<T0, T1>(new ActionInvoker2<T0, T1>(this, action).Run);
    }

    /// <summary>
    /// Returns true if calls are currently being deferred.
    /// </summary>
    public bool IsBatching()
    {
        return depth > 0;
    }

    void DispatchLater(InvokerBase invoker, object arg)
    {
        if (depth > 0)
        {
            // Arguments are boxed as objects. The two-argument form stores a tuple, which Invoke
            // unpacks again.
            queue.Add((invoker, arg));
        }
        else
        {
            DispatchCall(invoker, arg);
        }
    }

    abstract class InvokerBase
    {
        public DeferredActionQueue queue;
        public abstract void Invoke(object arg);

        public InvokerBase(DeferredActionQueue owner)
        {
            queue = owner;
        }
    }

    sealed class ActionInvoker : InvokerBase
    {
        Action action;

        public ActionInvoker(DeferredActionQueue d, Action a) : base(d) 
        {
            action = a;
        }

        public void Run()
        {
            queue.DispatchLater(this, null);
        }

        public override void Invoke(object arg)
        {
            action();
        }
    }

    sealed class ActionInvoker1<T0> : InvokerBase
    {
        Action<T0> action;

        public ActionInvoker1(DeferredActionQueue d, Action<T0> a) : base(d) 
        {
            action = a;
        }

        public void Run(T0 p1)
        {
            queue.DispatchLater(this, p1);
        }

        public override void Invoke(object arg)
        {
            action((T0)arg);
        }
    }

    sealed class ActionInvoker2<T0, T1> : InvokerBase
    {
        Action<T0, T1> action;

        public ActionInvoker2(DeferredActionQueue d, Action<T0, T1> a) : base(d) 
        {
            action = a;
        }

        public void Run(T0 p1, T1 p2)
        {
            queue.DispatchLater(this, (p1, p2));
        }

        public override void Invoke(object arg)
        {
            var (p1, p2) = ((T0, T1))arg;
            action(p1, p2);
        }
    }
}
