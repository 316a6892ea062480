using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Topten.GuiKit;
using Topten.JsonKit;

/// <summary>
/// Represents the list of notes (<see cref="ShowNote"/>) belonging to a document.
/// </summary>
public sealed class INoteList : ObservableList<ShowNote>
{
    public INoteList(RackDocument document)
    {
        // The document is set first, so it is available before any note is added.
        SetDocument(document);

        onItemAdding = (index, item) =>
        {
            // Ensure unique ID
            IndexAllocator.FindNextFreeIndex(ref item.UniqueId, ref NextUniqueId, this.Select(x => x.UniqueId));
        };

        onItemAdded = (index, item) =>
        {
            // The owner is set before the handlers run, so a handler already sees the note as
            // belonging to this list.
            item.SetOwner(this);
            onItemAddedHandlers?.Invoke(index, item);
        };

        onItemRemoved = (index, item) =>
        {
            // The handlers run while the note still has this list as owner, and the owner is only
            // cleared afterwards.
            onItemRemovedHandlers?.Invoke(index, item);
            item.SetOwner(null);
        };

        onItemMoved = (oldIndex, newIndex) =>
        {
            onItemMovedHandlers?.Invoke(oldIndex, newIndex);
        };
    }

    RackDocument document;
    UndoManager<RackDocument> commandHistory;

    /// <summary>
    /// Gets the <see cref="RackDocument"/> this list is a part of.
    /// </summary>
    public RackDocument Document()
    {
        return document;
    }

    internal void SetDocument(RackDocument value)
    {
        document = value;
    }

    /// <summary>
    /// Gets the command history this list belongs to.
    /// </summary>
    public UndoManager<RackDocument> CommandHistory()
    {
        return commandHistory;
    }

    /// <summary>
    /// Sets the command history this list belongs to.
    /// </summary>
    public void SetCommandHistory(UndoManager<RackDocument> value)
    {
        commandHistory = value;
    }

    int batchCount = 0;

    /// <summary>
    /// Returns true if a batch is currently in progress.
    /// </summary>
    /// <returns></returns>
    public bool IsBatching()
    {
        return batchCount > 0;
    }

    /// <summary>
    /// Begins a batch of operations
    /// </summary>
    public void BeginBatch()
    {
        this.batchCount++;
        // Only the outermost BeginBatch does this pass. Nested calls just raise the count, so
        // every Begin needs a matching EndBatch.
        if (this.batchCount == 1)
        {
            foreach (var s in this)
            {
                s.NotifyLineChanged();
            }
        }
    }

    /// <summary>
    /// Ends a batch of operations
    /// </summary>
    public void EndBatch()
    {
        this.batchCount--;
        // The pass runs again only when the outermost batch closes, that is, when the count drops
        // back to zero.
        if (this.batchCount == 0)
        {
            foreach (var s in this)
            {
                s.NotifyLineChanged();
            }
        }
    }

    #region Events
    Action<int, ShowNote> onItemAddedHandlers;
    Action<int, ShowNote> onItemRemovedHandlers;
    Action<int, int> onItemMovedHandlers;
    Action<int, ShowNote, bool> onVisibilityChangedHandlers;
    Action<int, ShowNote> onItemChangedHandlers;

    /// <summary>
    /// Registers an action to be called when a note is added to the list
    /// </summary>
    /// <param name="action">The action to be taken when a note is added (params are index and item)</param>
    public void AddItemAddedHandler(Action<int, ShowNote> action)
    {
        // Delegates cannot be changed in place, so Combine builds a new one. CompareExchange only
        // stores it if the field still holds the value read at the start of the pass. If another
        // thread swapped the field in between, the loop retries with the fresh value, so neither
        // registration is lost. Every Add/Remove handler method below follows this pattern.
        while (true)
        {
            var oldValue = onItemAddedHandlers;
            var newValue = (Action<int, ShowNote>)Delegate.Combine(oldValue, action);
            var setValue = System.Threading.Interlocked.CompareExchange(ref onItemAddedHandlers, newValue, oldValue);
            if (setValue == oldValue)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Removes an item added notification action previously registered with <see cref="AddItemAddedHandler"/>
    /// </summary>
    /// <param name="action">The action to remove</param>
    public void RemoveItemAddedHandler(Action<int, ShowNote> action)
    {
        // Delegate.Remove takes out the last matching registration, and leaves the list unchanged
        // if the action was never added. Removing the only handler leaves the field null, which
        // the ?.Invoke calls allow for.
        while (true)
        {
            var oldValue = onItemAddedHandlers;
            var newValue = (Action<int, ShowNote>)Delegate.Remove(oldValue, action);
            var setValue = System.Threading.Interlocked.CompareExchange(ref onItemAddedHandlers, newValue, oldValue);
            if (setValue == oldValue)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Registers an action to be called when a note is removed from the list
    /// </summary>
    /// <param name="action">The action to be taken when a note is removed</param>
    public void AddItemRemovedHandler(Action<int, ShowNote> action)
    {
        while (true)
        {
            var oldValue = onItemRemovedHandlers;
            var newValue = (Action<int, ShowNote>)Delegate.Combine(oldValue, action);
            var setValue = System.Threading.Interlocked.CompareExchange(ref onItemRemovedHandlers, newValue, oldValue);
            if (setValue == oldValue)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Removes an item removed notification action previously registered with <see cref="AddItemRemovedHandler"/>
    /// </summary>
    /// <param name="action">The action to remove</param>
    public void RemoveItemRemovedHandler(Action<int, ShowNote> action)
    {
        while (true)
        {
            var oldValue = onItemRemovedHandlers;
            var newValue = (Action<int, ShowNote>)Delegate.Remove(oldValue, action);
            var setValue = System.Threading.Interlocked.CompareExchange(ref onItemRemovedHandlers, newValue, oldValue);
            if (setValue == oldValue)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Registers an action to be called when a note is moved
    /// </summary>
    /// <param name="action">The action to be taken when a note is moved in the list</param>
    public void AddItemMovedHandler(Action<int, int> action)
    {
        while (true)
        {
            var oldValue = onItemMovedHandlers;
            var newValue = (Action<int, int>)Delegate.Combine(oldValue, action);
            var setValue = System.Threading.Interlocked.CompareExchange(ref onItemMovedHandlers, newValue, oldValue);
            if (setValue == oldValue)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Removes an item moved notification action previously registered with <see cref="AddItemMovedHandler"/>
    /// </summary>
    /// <param name="action">The action to remove</param>
    public void RemoveItemMovedHandler(Action<int, int> action)
    {
        while (true)
        {
            var oldValue = onItemMovedHandlers;
            var newValue = (Action<int, int>)Delegate.Remove(oldValue, action);
            var setValue = System.Threading.Interlocked.CompareExchange(ref onItemMovedHandlers, newValue, oldValue);
            if (setValue == oldValue)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Registers an action to be called when a note is hidden/unhidden
    /// </summary>
    /// <param name="action">The action to be taken when a note is hidden/unhidden in the list</param>
    public void AddItemVisibilityChangedHandler(Action<int, ShowNote, bool> action)
    {
        while (true)
        {
            var oldValue = onVisibilityChangedHandlers;
            var newValue = (Action<int, ShowNote, bool>)Delegate.Combine(oldValue, action);
            var setValue = System.Threading.Interlocked.CompareExchange(ref onVisibilityChangedHandlers, newValue, oldValue);
            if (setValue == oldValue)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Removes an item hidden/unhidden notification action previously registered with <see cref="AddItemVisibilityChangedHandler"/>
    /// </summary>
    /// <param name="action">The action to remove</param>
    public void RemoveItemVisibilityChangedHandler(Action<int, ShowNote, bool> action)
    {
        while (true)
        {
            var oldValue = onVisibilityChangedHandlers;
            var newValue = (Action<int, ShowNote, bool>)Delegate.Remove(oldValue, action);
            var setValue = System.Threading.Interlocked.CompareExchange(ref onVisibilityChangedHandlers, newValue, oldValue);
            if (setValue == oldValue)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Registers an action to be called when a note is changed
    /// </summary>
    /// <param name="action">The action to be taken when a note is changed</param>
    public void AddItemChangedHandler(Action<int, ShowNote> action)
    {
        while (true)
        {
            var oldValue = onItemChangedHandlers;
            var newValue = (Action<int, ShowNote>)Delegate.Combine(oldValue, action);
            var setValue = System.Threading.Interlocked.CompareExchange(ref onItemChangedHandlers, newValue, oldValue);
            if (setValue == oldValue)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Removes an item changed notification action previously registered with <see cref="AddItemChangedHandler"/>
    /// </summary>
    /// <param name="action">The action to remove</param>
    public void RemoveItemChangedHandler(Action<int, ShowNote> action)
    {
        while (true)
        {
            var oldValue = onItemChangedHandlers;
            var newValue = (Action<int, ShowNote>)Delegate.Remove(oldValue, action);
            var setValue = System.Threading.Interlocked.CompareExchange(ref onItemChangedHandlers, newValue, oldValue);
            if (setValue == oldValue)
            {
                break;
            }
        }
    }
    #endregion

    /// <summary>
    /// Gets the index (excluding hidden items) of the given item or -1 if the
    /// item is hidden.
    /// </summary>
    /// <param name="item">The item whose index to retrieve</param>
    /// <returns>The visible index of the item</returns>
    public int VisibleIndexOf(ShowNote item)
    {
        // A hidden note has no visible position, so it returns -1 straight away.
        if (item.Hidden)
            return -1;

        int i = 0;
        foreach (var j in this)
        {
            // The match is tested before the hidden check, so the count covers only the visible
            // items ahead of it. For example, with [A shown, B hidden, C shown], C gets 1.
            if (j == item)
                return i;
            if (j.Hidden)
                continue;
            i++;
        }

        // The note is not in this list.
        return -1;
    }

    /// <summary>
    /// Persisted unique index allocation
    /// </summary>
    [Json("nextUniqueID")]
    public int NextUniqueId = 1;

    /// <summary>
    /// Adds a new note
    /// </summary>
    /// <param name="index">The index at which to insert the note</param>
    /// <param name="item">The item to insert</param>
    public void InsertItem(int index, ShowNote item)
    {
        // Any negative index means append. With 3 notes, -1 becomes 3.
        if (index < 0)
        {
            index = this.Count;
        }

        // Inserts, removals, moves and edits all go through the command history. SetCommandHistory
        // must be called before any of them, or CommandHistory() returns null and the call throws.
        CommandHistory().Execute(new InsertItemCommand2(this, index, item));
    }


    /// <summary>
    /// Removes a note
    /// </summary>
    /// <param name="item">The item to remove</param>
    public void RemoveItem(ShowNote item)
    {
        CommandHistory().Execute(new RemoveListItemAction(this, IndexOf(item)));
    }

    /// <summary>
    /// Moves a note from one index to another
    /// </summary>
    /// <param name="oldIndex">The index of the item to be moved</param>
    /// <param name="newIndex">The new index of the item</param>
    public void MoveItem(int oldIndex, int newIndex)
    {
        CommandHistory().Execute(new MoveItemCommand(this, oldIndex, newIndex));
    }

    internal void NotifyVisibilityChanged(ShowNote item, bool hidden)
    {
        // IndexOf gives the position in the full list, hidden notes included, not the visible
        // index from VisibleIndexOf.
        onVisibilityChangedHandlers?.Invoke(IndexOf(item), item, hidden);
    }

    internal void NotifyItemChanged(ShowNote item)
    {
        onItemChangedHandlers?.Invoke(IndexOf(item), item);
    }

    /// <summary>
    /// Performs an undoable modification of a note
    /// </summary>
    /// <param name="item">The note to modify</param>
    /// <param name="action">The action that makes the modification</param>
    public void ModifyItem(ShowNote item, Action action)
    {
        CommandHistory().Execute(new JsonSnapshotCommand(this, item, action));
    }

    /// <summary>
    /// Makes the image paths of all notes relative.
    /// </summary>
    internal void ShowAllItems()
    {
        EnumerableExtensions2.ForEachItem(this, x => x.MakeImagePathsRelative());
    }

    /// <summary>
    /// Restores the image files of all notes.
    /// </summary>
    internal void HideAllItems()
    {
        EnumerableExtensions2.ForEachItem(this, x => x.RestoreImageFiles());
    }

    /// <summary>
    /// Resolves the image paths of all notes against the document's directory.
    /// </summary>
    public void ApplyDocumentDirectory()
    {
        // When the document has never been saved and has no file path, null is passed through as
        // the directory to resolve against.
        string listDir = Document().GetFilePath() != null ? Path.GetDirectoryName(Document().GetFilePath()) : null;
        EnumerableExtensions2.ForEachItem(this, x => x.ResolveImagePaths(listDir));
    }
}
