using System;
using System.Collections.Generic;
using Topten.JsonKit;

/// <summary>
/// Base for an edit that can be reversed against a target of type T. Redo applies the edit and Undo
/// reverts it.
/// </summary>
public abstract class UndoableAction<T>
{
	private string title;

	public abstract void Undo(T _);

	public abstract void Redo(T _);

	public UndoableAction()
	{
	}

	public UndoableAction(string title)
	{
		this.title = title;
	}

	public virtual string GetName()
	{
		return title;
	}

	protected virtual void SetName(string title)
	{
		this.title = title;
	}

	public virtual void Prepare()
	{
	}

	public virtual bool IsPersistant() => true;

	internal virtual void CollectInto(List<UndoableAction<T>> list) => list.Add(this);

	/// <summary>
	/// Returns this action as a one-item list. A subclass that overrides CollectInto can add its
	/// own parts instead.
	/// </summary>
	public List<UndoableAction<T>> Flatten()
	{
		var list = new List<UndoableAction<T>>();
		CollectInto(list);
		return list;
	}
}
