/*
 * Keeps a set of editable items, one of them active, and mirrors them into the application
 * transport while attached. Each registered item holds a TrackedEntry with its editor handle and
 * dirty flag. The active or dirty items are placed in the transport's item list, and the others
 * get their own TransportController. Each change follows detach, update, attach. AttachAll and
 * DetachAll set and clear the transport; without one, attach and detach do nothing. A name
 * override can hold a name without changing the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public sealed class MappingSelection
{
	Song _song;
	event Action Changed;
	IEditableItem _activeItem;
	IEditableItem _defaultItem;
	bool _nameOverrideEnabled;
	string _overrideName;
	TransportController _transport;
	Dictionary<IEditableItem, TrackedEntry> _entries = new Dictionary<IEditableItem, TrackedEntry>();

	public MappingSelection(Song song)
	{
		_song = song;
	}

	public void AddChangeHandler(Action handler)
	{
		Changed += handler;
	}

	public void RemoveChangeHandler(Action handler)
	{
		Changed -= handler;
	}

	public IEditableItem GetActiveItem()
	{
		return _activeItem;
	}

	public void SetActiveItem(IEditableItem item)
	{
		// Selecting the current non-null item again does nothing. A null request falls through and
		// is replaced by the default item.
		if (_activeItem == item && item != null)
			return;

		var previous = _activeItem;
		if (item == null)
			item = GetDefaultItem();
		// Checked again after the substitution: if D is active and D is the default,
		// SetActiveItem(null) resolves to D and returns with no event.
		if (_activeItem == item && item != null)
			return;

		// Both items are detached while _activeItem still holds the old value, because DetachEntry
		// picks its branch from _activeItem. Detaching after the assignment would take the wrong
		// branch for both items.
		DetachEntry(_activeItem);
		DetachEntry(item);

		_activeItem = item;

		// Dirty flags are refreshed between detach and attach so that AttachEntry places each item
		// by its current state.
		RefreshDirtyState(previous);
		RefreshDirtyState(_activeItem);

		if (_transport != null)
		{
			if (previous != null)
				previous.Revert();
			_activeItem?.Save();
		}

		AttachEntry(previous);
		AttachEntry(_activeItem);

		Changed?.Invoke();
		// Every effective change raises Changed and marks the song modified.
		_song.MarkModified(false, Cantabile.Racks.ModifySource.MainTransport);
	}

	public IEditableItem GetDefaultItem()
	{
		return _defaultItem;
	}

	public void SetDefaultItem(IEditableItem item)
	{
		_defaultItem = item;
	}

	void RefreshDirtyState(IEditableItem item)
	{
		TrackedEntry entry;
		if (item == null || !_entries.TryGetValue(item, out entry))
			return;

		entry.IsDirty = item.IsDirty();
		// TrackedEntry is a struct, so the copy from TryGetValue has to be stored back.
		_entries[item] = entry;
	}

	void AttachEntry(IEditableItem item)
	{
		if (item == null)
			return;
		if (_transport == null)
			return;

		TrackedEntry entry;
		if (!_entries.TryGetValue(item, out entry))
			return;
		if (entry.Handle == null)
			return;

		// The active item and dirty items join the shared transport list, and only the active one
		// becomes the current item. Any other item gets a fresh standalone transport.
		if (_activeItem == item || entry.IsDirty)
		{
			_transport.GetItems().Add(entry.Handle);
			if (item == _activeItem)
				_transport.SetCurrentItem(entry.Handle);
		}
		else
		{
			entry.Handle.SetTransport(new TransportController(), true);
		}

		// Register runs after either branch. DetachEntry undoes both branches and ends with
		// Unregister.
		entry.Handle.Register();
	}

	void DetachEntry(IEditableItem item)
	{
		if (item == null)
			return;
		if (_transport == null)
			return;

		TrackedEntry entry;
		if (!_entries.TryGetValue(item, out entry))
			return;
		if (entry.Handle == null)
			return;

		if (_activeItem == item || entry.IsDirty)
		{
			// The current item is cleared before the handle is removed from the list.
			if (item == _activeItem)
				_transport.SetCurrentItem(null);
			_transport.GetItems().Remove(entry.Handle);
		}
		else
		{
			entry.Handle.SetTransport(null, false);
		}

		entry.Handle.Unregister();
	}

	public void RegisterItem(IEditableItem item)
	{
		// Dictionary.Add throws if the same item is registered twice.
		_entries.Add(item, new TrackedEntry() { Handle = item.GetEditor(), IsDirty = item.IsDirty() });
		AttachEntry(item);
	}

	public void UnregisterItem(IEditableItem item)
	{
		DetachEntry(item);
		_entries.Remove(item);
		// Unregistering the active item falls back to the default item.
		if (_activeItem == item)
			SetActiveItem(null);
	}

	internal void UpdateItem(IEditableItem item)
	{
		var handle = item.GetEditor();
		bool dirty = item.IsDirty();

		TrackedEntry entry;
		if (!_entries.TryGetValue(item, out entry))
			return;

		// When neither the handle nor the dirty flag changed, the transport is left as it is.
		// Otherwise the old entry is detached, replaced, and reattached.
		if (handle == entry.Handle && dirty == entry.IsDirty)
			return;

		DetachEntry(item);
		_entries[item] = new TrackedEntry() { Handle = handle, IsDirty = dirty };
		AttachEntry(item);
	}

	public bool IsNameOverrideEnabled()
	{
		return _nameOverrideEnabled;
	}

	public void SetNameOverrideEnabled(bool value)
	{
		_nameOverrideEnabled = value;
		// Turning the override off selects the item whose name matches the held name. Turning it
		// on changes nothing.
		if (!_nameOverrideEnabled)
			SelectByName(_overrideName);
	}

	public string GetCurrentName()
	{
		if (_nameOverrideEnabled)
			return _overrideName;

		if (_activeItem != null)
			return _activeItem.GetName();

		return null;
	}

	public void SelectByName(string name)
	{
		if (IsNameOverrideEnabled())
		{
			_overrideName = name;
			return;
		}

		// If no name matches, FirstOrDefault yields null, which SetActiveItem turns into the
		// default item.
		SetActiveItem(_entries.Keys.FirstOrDefault(x => x.GetName() == name));
	}

	void ApplyItemStates(bool attached)
	{
		foreach (var item in _entries.Keys)
		{
			// When attaching, the active item is saved and all others are reverted. When
			// detaching, every item is reverted.
			if (attached && item == _activeItem)
				item.Save();
			else
				item.Revert();
		}
	}

	internal void AttachAll()
	{
		// The transport must be set before attaching, because AttachEntry returns early while it
		// is null.
		_transport = AppHost.GetInstance().GetTransport();
		ApplyItemStates(true);
		EnumerableExtensions2.ForEachItem<IEditableItem>(_entries.Keys, AttachEntry);
	}

	internal void DetachAll()
	{
		EnumerableExtensions2.ForEachItem<IEditableItem>(_entries.Keys, DetachEntry);
		ApplyItemStates(false);
		// It is cleared only after all entries are detached, for the same reason.
		_transport = null;
	}

	public bool HasSpecialActiveItem()
	{
		// True only when the active item is a TimeSignatureSync.
		return GetActiveItem() is TimeSignatureSync;
	}

	struct TrackedEntry
	{
		public ActivatableHandle Handle;
		public bool IsDirty;
	}
}
