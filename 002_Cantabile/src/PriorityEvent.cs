/*
 * Handlers added to a PriorityEvent are copied into each of its child events, including handlers
 * that existed before the child was attached. Raising a child therefore also runs handlers copied
 * from its ancestors, while raising a parent runs only its own list. RemoveHandler and
 * SetHandlerPriority pass down to children the same way. Sorting is lazy: changes set _needsSort,
 * and Raise sorts once before invoking. Handlers are matched by delegate equality, and only the
 * first matching entry in each list is removed or changed.
 */
using System;
using System.Collections.Generic;

// An event whose handlers are invoked in priority order and forwarded to child events
public sealed class PriorityEvent<T>
{
    private List<PriorityEvent<T>> _children;
    private List<PrioritizedHandler> _handlers;
    private bool _needsSort;
    private static PriorityComparer _comparer = new PriorityComparer();

    public PriorityEvent()
    {
    }

    public void AddChild(PriorityEvent<T> child)
    {
        if (child == null)
            throw new ArgumentNullException(StringDecoder.GetString(1409882457));

        if (_children == null)
            _children = new List<PriorityEvent<T>>();

        _children.Add(child);

        // Pass existing handlers to the child
        if (_handlers != null)
        {
            foreach (var h in _handlers)
            {
                // Each existing handler keeps its priority in the child. A child that already
                // holds the same delegate ends up with two entries.
                child.AddHandler(h.handler, h.priority);
            }
        }
    }

    public void RemoveChild(PriorityEvent<T> child)
    {
        if (_children == null)
            return;

        if (_children.IndexOf(child) < 0)
            return;

        _children.Remove(child);

        // Remove our handlers from the child
        if (_handlers != null)
        {
            foreach (var h in _handlers)
            {
                // Only handlers held by this event are taken back; handlers the child got
                // elsewhere stay.
                child.RemoveHandler(h.handler);
            }
        }
    }

    public void AddHandler(Action<T> handler, int priority)
    {
        if (_handlers == null)
            _handlers = new List<PrioritizedHandler>();

        _handlers.Add(new PrioritizedHandler()
        {
            handler = handler,
            priority = priority,
        });
        // A single handler needs no sorting. With two or more, the new entry sits at the end
        // whatever its priority.
        _needsSort = _handlers.Count > 1;

        if (_children != null)
        {
            foreach (var child in _children)
            {
                child.AddHandler(handler, priority);
            }
        }
    }

    public void RemoveHandler(Action<T> handler)
    {
        if (_children != null)
        {
            foreach (var child in _children)
            {
                child.RemoveHandler(handler);
            }
        }

        if (_handlers == null)
            return;

        int index = EnumerableExtensions.FindIndex(_handlers, x => x.handler == handler);
        if (index < 0)
            return;

        _handlers.RemoveAt(index);
        if (_handlers.Count == 0)
            _handlers = null;
    }

    public void SetHandlerPriority(Action<T> handler, int priority)
    {
        if (_children != null)
        {
            foreach (var child in _children)
            {
                child.SetHandlerPriority(handler, priority);
            }
        }

        if (_handlers == null)
            return;

        int index = EnumerableExtensions.FindIndex(_handlers, x => x.handler == handler);
        if (index < 0)
            return;

        _handlers[index].priority = priority;
        _needsSort = _handlers.Count > 1;
    }

    public void Raise(T args)
    {
        if (_handlers == null)
            return;

        if (_needsSort)
        {
            // List.Sort is not stable, so handlers of equal priority may run in any relative
            // order.
            _handlers.Sort(_comparer);
            _needsSort = false;
        }

        PrioritizedEvent.EnterInvocation();
        try
        {
            // The comparer puts higher priorities first and the loop walks from the end, so the
            // lowest priority runs first. For example, priorities 10, 0 and -5 run in the order
            // -5, 0, 10.
            for (int i = _handlers.Count - 1; i >= 0; i--)
            {
                _handlers[i].handler(args);
            }
        }
        finally
        {
            // Placed in finally so each EnterInvocation is matched even when a handler throws.
            PrioritizedEvent.ExitInvocation();
        }
    }

    private sealed class PrioritizedHandler
    {
        public Action<T> handler;
        public int priority;
    }

    // Sorts higher priorities first
    private sealed class PriorityComparer : IComparer<PrioritizedHandler>
    {
        public int Compare(PrioritizedHandler a, PrioritizedHandler b)
        {
            if (a.priority < b.priority)
                return 1;
            if (a.priority > b.priority)
                return -1;
            return 0;
        }
    }
}
