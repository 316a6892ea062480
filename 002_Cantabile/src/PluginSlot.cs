/*
 * Ties a named output device to a registered list item. Load looks the name up in the session and,
 * if it is found, builds the item through the supplied factory and registers it. Unload
 * unregisters the item, passes it to the optional release callback and clears both fields.
 */
using System;

sealed class PluginSlot
{
    readonly PerformanceSession _session;
    readonly Func<SlotBinding, RegisteredListItem> _createItem;
    readonly Action<RegisteredListItem> _releaseItem;
    SlotBinding _binding;
    RegisteredListItem _item;
    readonly string _name;

    public PluginSlot(PerformanceSession session, string name, Func<SlotBinding, RegisteredListItem> createItem, Action<RegisteredListItem> releaseItem)
    {
        _session = session;
        _name = name;
        _createItem = createItem;
        _releaseItem = releaseItem;
    }

    public string GetName()
    {
        return _name;
    }

    public bool IsLoaded()
    {
        // A slot counts as loaded only when the device lookup returned a binding.
        return _binding != null;
    }

    public void Load()
    {
        _binding = _session.FindAudioOutputDeviceByName(GetName());
        if (_binding != null)
        {
            _item = _createItem(_binding);
            _item.Register();
        }
    }

    public void Unload()
    {
        if (_item != null)
        {
            _item.Unregister();
            _releaseItem?.Invoke(_item);
        }
        _item = null;
        _binding = null;
    }
}
