using System;
using System.Collections.Generic;

// A prioritized list of callbacks that can be linked to other events
// so their callbacks are also registered with the linked events.
public sealed class PrioritizedEvent
{
	/// <summary>
	/// Per-thread stack of invocation ids; index 0 is the outermost invocation on this thread.
	/// </summary>
	List<PrioritizedEvent> m_ChildTrees;
	[ThreadStatic]
	static List<uint> s_TaskTreeStack;

	List<PriorityEntry> m_Callbacks;
	bool m_Unsorted;

	static PriorityEntryComparer s_Comparer = new PriorityEntryComparer();

	public PrioritizedEvent()
	{
	}

	// Link a child event to this event
	// All callbacks already registered with this event are also
	// added to the linked child event.
	public void Link(PrioritizedEvent child)
	{
		if (child == null)
		{
			throw new ArgumentNullException(nameof(child));
		}

		// Add the child tree
		if (m_ChildTrees == null)
			m_ChildTrees = new List<PrioritizedEvent>();
		m_ChildTrees.Add(child);

		// Add all callbacks to the child
		if (m_Callbacks != null)
		{
			foreach (var cb in m_Callbacks)
			{
				// Existing callbacks are copied into the child at link time; later additions reach
				// it through the add path.
				child.AddAction(cb.Callback, cb.priority);
			}
		}

		// Never true here, since a child was just added.
		if (m_ChildTrees.Count == 0)
			m_ChildTrees = null;
	}

	// Remove a previously linked child event
	public void Unlink(PrioritizedEvent child)
	{
		if (m_ChildTrees == null)
			return;

		if (m_ChildTrees.IndexOf(child)<0)
			return;

		m_ChildTrees.Remove(child);

		// Remove any callbacks added
		if (m_Callbacks != null)
		{
			foreach (var cb in m_Callbacks)
			{
				child.RemoveAction(cb.Callback);
			}
		}
	}

	// Add a callback to this event and all linked child events
	public void AddAction(Action callback, int priority)
	{
		if (m_Callbacks == null)
			m_Callbacks = new List<PriorityEntry>();

		m_Callbacks.Add(new PriorityEntry()
		{
			Callback = callback,
			priority = priority,
		});

		// A single entry needs no sort, so the flag is only set when there are two or more.
		m_Unsorted = m_Callbacks.Count > 1;

		if (m_ChildTrees != null)
		{
			foreach (var cc in m_ChildTrees)
			{
				cc.AddAction(callback, priority);
			}
		}
	}

	// Remove/unregister a previously added callback
	public void RemoveAction(Action callback)
	{
		if (m_ChildTrees != null)
		{
			foreach (var cc in m_ChildTrees)
			{
				cc.RemoveAction(callback);
			}
		}


		if (m_Callbacks == null)
			return;

		// Only the first matching entry is removed, so a callback added twice needs two removals.
		var index = m_Callbacks.FindIndex(x => x.Callback == callback);
		if (index < 0)
			return;
		m_Callbacks.RemoveAt(index);
		if (m_Callbacks.Count == 0)
			m_Callbacks = null;
	}

	// Update the priority of a callback
	public void SetActionPriority(Action callback, int priority)
	{
		if (m_ChildTrees != null)
		{
			foreach (var cc in m_ChildTrees)
			{
				cc.SetActionPriority(callback, priority);
			}
		}

		if (m_Callbacks == null)
			return;

		var index = m_Callbacks.FindIndex(x => x.Callback == callback);
		if (index < 0)
			return;

		m_Callbacks[index].priority = priority;
		m_Unsorted = m_Callbacks.Count > 1;
	}

	public void Invoke()
	{
		if (m_Callbacks == null)
			return;

		if (m_Unsorted)
		{
			m_Callbacks.Sort(s_Comparer);
			m_Unsorted = false;
		}


		EnterInvocation();
		try
		{
			// Runs from the end because the list is sorted descending by priority, so lower
			// priorities run first; iterating by index tolerates callbacks that add entries, but
			// not ones removing the last entries.
			for (int i = m_Callbacks.Count - 1; i >= 0; i--)
			{
				m_Callbacks[i].Callback();
			}
		}
		finally
		{
			ExitInvocation();
		}
	}

	// Invocation ids
	static uint s_NextToken = 0;

	public static void EnterInvocation()
	{
		uint gen;
		do
		{
			// Zero is skipped on wrap-around because 0 means no active invocation to the id
			// getters.
			gen = System.Threading.Interlocked.Increment(ref s_NextToken);
		} while (gen == 0);

		GetInvocationStack().Add(gen);
	}

	public static void ExitInvocation()
	{
		// Must pair with a preceding enter on the same thread; an unbalanced call on an empty
		// stack throws.
		GetInvocationStack().RemoveAt(GetInvocationStack().Count - 1);
	}

	public static uint GetRootInvocationId()
	{
		if (GetInvocationStack().Count == 0)
			return 0;
		return GetInvocationStack()[0];
	}

	public static uint GetCurrentInvocationId()
	{
		if (GetInvocationStack().Count == 0)
			return 0;
		return GetInvocationStack()[GetInvocationStack().Count - 1];
	}


	public static List<uint> GetInvocationStack()
	{
		return s_TaskTreeStack ?? (s_TaskTreeStack = new List<uint>());
	}

	sealed class PriorityEntry
	{
		public Action Callback;
		public int priority;
	}

	sealed class PriorityEntryComparer : IComparer<PriorityEntry>
	{
		public int Compare(PriorityEntry x, PriorityEntry y)
		{
			if (x.priority < y.priority)
			{
				return 1;
			}
			else if (x.priority > y.priority)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}
	}
}
