/*
 * Composite undo step that runs its children as a single action. Each pass is wrapped in before
 * and after hooks that subclasses can override, and the flag tells the hooks which direction is
 * running.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class UndoableGroup<T> : UndoableAction<T>
{
    List<UndoableAction<T>> Children = new List<UndoableAction<T>>();

    public UndoableGroup(string label) : base(label)
    {
    }

    public void AddChild(UndoableAction<T> item)
    {
        Children.Add(item);
    }

    public List<UndoableAction<T>> GetChildren()
    {
        return Children;
    }

    public UndoableAction<T> GetLastChild()
    {
        if (Children.Count > 0)
        {
            return Children[Children.Count - 1];
        }
        return null;
    }

    public virtual bool IsEmpty()
    {
        return Children.Count == 0;
    }

    public virtual void OnBeforeTraversal(T context, bool undo)
    {
    }

    public virtual void OnAfterTraversal(T context, bool undo)
    {
    }

    public override void Redo(T context)
    {
        // Notify
        OnBeforeTraversal(context, false);

        // Forward to children
        Children.ForEach(x => x.Redo(context));

        // Notify
        OnAfterTraversal(context, false);
    }

    /// <summary>
    /// Children are undone last to first. With A then B added, Redo runs A, B and Undo runs B, A,
    /// so each child is undone against the state its own Redo left.
    /// </summary>
    public override void Undo(T context)
    {
        // Notify
        OnBeforeTraversal(context, true);

        // Forward to children (in reverse order)
        EnumerableExtensions2.ForEachItem(Enumerable.Reverse(Children), x => x.Undo(context));

        // Notify
        OnAfterTraversal(context, true);
    }

    /// <summary>
    /// A group counts as persistent if any child is; an empty group is not.
    /// </summary>
    public override bool IsPersistant() => Children.Any(x => x.IsPersistant());

    /// <summary>
    /// Flattens the tree depth-first, adding each group before its children.
    /// </summary>
    internal override void CollectInto(List<UndoableAction<T>> items)
    {
        items.Add(this);
        foreach (UndoableAction<T> o in Children)
        {
            o.CollectInto(items);
        }
    }
}
