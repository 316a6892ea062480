/*
 * Implements an event whose handlers carry an integer priority and are called in ascending
 * priority order when raised. Subscribing, unsubscribing and changing a priority on one instance
 * are repeated on all its children, recursively. A child added later is given the parent's current
 * handlers, and a removed child has them unsubscribed. Sorting is deferred until the next Raise.
 */
using System;
using System.Collections.Generic;

// Event with prioritized handlers whose subscriptions propagate to child events
public sealed class IndexedWireChange<T1,T2,T3>
{
	List<IndexedWireChange<T1,T2,T3>> _children;
	List<Subscription>   _delegates;
	bool _sortRequired;

	public IndexedWireChange()
	{
	}

	/// <summary>
	/// One stateless comparer is shared by every instance for sorting.
	/// </summary>
	static PriorityComparer s_cmp = new PriorityComparer();

	public void AddChild(IndexedWireChange<T1,T2,T3> o)
	{
		if (o==null)
			throw new ArgumentNullException();

		if (_children==null)
			_children=new List<IndexedWireChange<T1,T2,T3>>();

		_children.Add(o);
		if (_delegates!=null)
		{
			// Replays subscriptions made before the child was attached; the child's own Subscribe
			// passes them on to its descendants.
			foreach (var t in _delegates)
			{
				o.Subscribe(t.Handler, t.Priority);
			}
		}

		if (_children.Count==0)
			_children=null;
	}

	public void RemoveChild(IndexedWireChange<T1,T2,T3> o)
	{
		if (_children==null)
			return;

		int index=_children.IndexOf(o);
		if (index<0)
			return;

		_children.Remove(o);

		if (_delegates!=null)
		{
			foreach (var t in _delegates)
			{
				o.Unsubscribe(t.Handler);
			}
		}
	}

	public void Subscribe(System.Action<T1,T2,T3> d, int order)
	{
		if (_delegates==null)
			_delegates=new List<Subscription>();

		var h=new Subscription();
		h.Handler=d;
		h.Priority=order;
		_delegates.Add(h);

		// A single subscription never needs sorting, so the flag is set only when there are at
		// least two.
		_sortRequired=_delegates.Count>1;

		if (_children!=null)
		{
			foreach (var o in _children)
				o.Subscribe(d,order);
		}
	}

	public void Unsubscribe(System.Action<T1,T2,T3> d)
	{
		var x=d;

		if (_children!=null)
		{
			foreach (var o in _children)
				o.Unsubscribe(x);
		}

		if (_delegates==null)
			return;

		// Only the first matching entry is removed, so a handler subscribed twice needs two calls.
		int index = EnumerableExtensions.FindIndex(_delegates, cc => cc.Handler==x);
		if (index<0)
			return;

		_delegates.RemoveAt(index);
		if (_delegates.Count==0)
			_delegates=null;
	}

	public void SetPriority(System.Action<T1,T2,T3> d, int order)
	{
		var x=d;

		if (_children!=null)
		{
			foreach (var o in _children)
			{
				o.SetPriority(x, order);
			}
		}

		if (_delegates==null)
			return;

		int index = EnumerableExtensions.FindIndex(_delegates, cc => cc.Handler==x);
		if (index<0)
			return;

		_delegates[index].Priority=order;
		_sortRequired=_delegates.Count>1;
	}

	sealed class Subscription
	{
		public System.Action<T1,T2,T3> Handler;
		public int Priority;
	}

	sealed class PriorityComparer : IComparer<Subscription>
	{
		public int Compare(Subscription a, Subscription b)
		{
			// Reversed comparison sorts the highest priority first; List.Sort is not stable, so
			// equal priorities have no fixed order.
			if (a.Priority < b.Priority)
				return 1;
			if (a.Priority > b.Priority)
				return -1;
			return 0;
		}
	}

	public void Raise(T1 a, T2 b, T3 c)
	{
		// Nothing to do?
		if (_delegates==null)
			return;

		// Sort?
		if (_sortRequired)
		{
			_delegates.Sort(s_cmp);
			_sortRequired=false;
		}

		PrioritizedEvent.EnterInvocation();
		try
		{
			int i;
			// Walking backwards calls the lowest priority first: priorities 5 and 1 sort to [5,1],
			// so 1 runs before 5.
			for (i = _delegates.Count - 1; i >= 0; i--)
			{
				_delegates[i].Handler(a, b, c);
			}
		}
		finally
		{
			// Runs even when a handler throws, so each EnterInvocation is matched by an exit.
			PrioritizedEvent.ExitInvocation();
		}
	}
}
