/*
 * A two-argument event whose handlers carry an integer priority and can be copied to child events.
 * Adding, removing or re-prioritising a handler passes the same change to every child. Raising the
 * event sorts the handlers only when their order may have changed, then calls them from lowest to
 * highest priority.
 */
using System;
using System.Collections.Generic;


sealed class ApplicationFault : Exception
{
}

public sealed class PrioritizedEvent2<T1, T2>
{
    /// <summary>
    /// Child events that mirror this event's own registrations.
    /// </summary>
    List<PrioritizedEvent2<T1, T2>> _children;
	List<HandlerEntry> _registrations;
	bool _needsSorting;

	public PrioritizedEvent2()
	{
	}

    class HandlerEntry
    {
        public Action<T1, T2> handler;
        public int priority;
    }

    static IComparer<HandlerEntry> _compare = new EntryComparer();

	/// <summary>
	/// The child immediately receives copies of all handlers already registered here.
	/// </summary>
	public void AddChild(PrioritizedEvent2<T1, T2> child)
	{
		if (child == null)
			throw new ArgumentNullException("child");

		if (_children == null)
			_children = new List<PrioritizedEvent2<T1, T2>>();
		_children.Add(child);

		// Copy existing handlers
		if (_registrations != null)
			foreach (var r in _registrations)
				child.AddHandler(r.handler, r.priority);

		// Purge empty lists
		if (_children.Count == 0)
			_children = null;
	}
	/// <summary>
	/// Children that aren't attached are ignored; otherwise this event's handlers are removed from
	/// the child.
	/// </summary>
	public void RemoveChild(PrioritizedEvent2<T1, T2> child)
	{
		if (_children == null)
			return;
		if (_children.IndexOf(child) < 0)
			return;
		_children.Remove(child);

		// Undo copying of existing handlers
		if (_registrations != null)
			foreach (var r in _registrations)
				child.RemoveHandler(r.handler);
	}

	public void AddHandler(Action<T1, T2> handler, int priority)
	{
		if (_registrations == null)
		{
            _registrations = new List<HandlerEntry>();
		}
        _registrations.Add(new HandlerEntry() { handler = handler, priority = priority });
		// A single entry is already in order, so sorting is flagged only from two entries up.
		_needsSorting = _registrations.Count > 1;

		// Add all children
		if (_children != null)
			foreach (var child in _children)
				child.AddHandler(handler, priority);
	}

	public void RemoveHandler(Action<T1, T2> handler)
	{
		// Remove child handlers
		if (_children != null)
			foreach (var child in _children)
				child.RemoveHandler(handler);

		if (_registrations == null)
			return;

		// Only the first matching entry is removed when a handler was added more than once.
		int index=_registrations.FindIndex(cc => cc.handler == handler);
		if (index < 0)
			return;

		_registrations.RemoveAt(index);
		if (_registrations.Count == 0)
			_registrations = null;
	}

	public void SetHandlerPriority(Action<T1, T2> handler, int priority)
	{
		var localHandler = handler;

		// Update child handlers
		if (_children != null)
			foreach (var child in _children)
				child.SetHandlerPriority(localHandler, priority);

		if (_registrations == null)
			return;

		int index = _registrations.FindIndex(cc => cc.handler == localHandler);
		if (index < 0)
			return;

		_registrations[index].priority = priority;
		// Resorting is deferred to the next Raise.
		_needsSorting = _registrations.Count > 1;
	}

	public void Raise(T1 op1, T2 op2)
	{
		if (_registrations == null)
			return;

		// Sort by priority - do lazy so only has to sort when order change;
		if (_needsSorting)
		{
			_registrations.Sort(_compare);
			_needsSorting = false;
		}

		// Exit is paired in finally, so it runs even when a handler throws.
		PrioritizedEvent.EnterInvocation();
		try
		{
			// The list is sorted highest first, so this reverse walk calls the lowest first:
			// priorities 5, 1, 3 sort to [5, 3, 1] and run as 1, 3, 5.
			for (int i = _registrations.Count - 1; i >= 0; i--)
			{
				_registrations[i].handler(op1, op2);
			}
		}
		finally
		{
			PrioritizedEvent.ExitInvocation();
		}
	}

	class EntryComparer : IComparer<HandlerEntry>
	{
		public int Compare(HandlerEntry a, HandlerEntry b)
		{
			// Reversed comparison gives descending order; List.Sort is unstable, so equal
			// priorities keep no guaranteed order.
			if (a.priority < b.priority) return 1;
			if (a.priority > b.priority) return -1;
			return 0;
		}
	}
}
