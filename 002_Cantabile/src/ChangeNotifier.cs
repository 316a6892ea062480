/*
 * Keeps one shared integer and calls a list of parameterless handlers after every SetValue.
 * Handlers are added and removed with a compare-and-swap loop, so concurrent registrations don't
 * overwrite each other.
 */
using System;
using System.Threading;

public sealed class ChangeNotifier
{
    // Private instance constructor
    private ChangeNotifier()
    {
    }

    // Access to the one-and-only instance
    public static ChangeNotifier Instance = new ChangeNotifier();

    public int GetValue()
    {
        return m_nValue;
    }

    public void SetValue(int value)
    {
        m_nValue = value;
        if (Changed != null)
            Changed();
    }

    public int GetCurrentValue()
    {
        return m_nValue;
    }

    public void AddChangedHandler(Action handler)
    {
        // The loop retries if another thread replaced Changed between the read and the exchange.
        // CompareExchange returns the value it found, so a match with oldHandler means the new
        // list was stored.
        Action oldHandler;
        Action newHandler;
        do
        {
            oldHandler = Changed;
            newHandler = oldHandler + handler;
        }
        while(Interlocked.CompareExchange<Action>(ref Changed, newHandler, oldHandler) != oldHandler);
    }

    public void RemoveChangedHandler(Action handler)
    {
        Action oldHandler;
        Action newHandler;
        do 
        {
            oldHandler = Changed;
            // Delegate subtraction removes the last matching entry. An emptied list becomes null,
            // and SetValue checks for null before calling it.
            newHandler = oldHandler - handler;
        }
        while(Interlocked.CompareExchange<Action>(ref Changed, newHandler, oldHandler) != oldHandler);
    }

    private int m_nValue;
    private Action Changed;
}
