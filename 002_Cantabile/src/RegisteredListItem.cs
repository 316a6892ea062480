/*
 * Native-backed item that adds itself to the item list of a shared static registry and can remove
 * itself again. It remembers the registry it joined so it cannot join twice.
 */
using System;

public class RegisteredListItem : NativeHandleObject
{
    public static Clock DefaultRegistry;
    Clock m_registry;

    protected RegisteredListItem(nint handle) : base(handle)
    {
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        RegisterCallback();
    }

    public void Register()
    {
        if (m_registry != null)
            throw new InvalidOperationException(StringDecoder.GetString(1410031294));

        // If DefaultRegistry is null, m_registry stays null after the throw, so a later Register
        // can still succeed.
        m_registry = DefaultRegistry;
        if (m_registry == null)
            throw new InvalidOperationException(StringDecoder.GetString(1410031342));

        m_registry.GetItems().Add(this);
    }

    public void Unregister()
    {
        if (m_registry != null)
        {
            m_registry.GetItems().Remove(this);
            m_registry = null;
        }
    }
}
