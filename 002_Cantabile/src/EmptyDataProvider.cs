/*
 * Searchable item that reports no names and a count of zero. A query only returns a fresh token
 * object and parks the caller's MIDI callback on the forwarder until EndQuery clears it.
 */
using System;
using System.Collections.Generic;

internal sealed class EmptyDataProvider : PluginItemBase, ISearchable, INamedItem
{
    object m_query;
    internal ObservableItemHost changeFlag = new ObservableItemHost(false);
    internal MessageForwarder callbackHub = new MessageForwarder();

    public EmptyDataProvider()
    {
    }

    public override bool IsInput()
    {
        return false;
    }

    public IEnumerable<string> GetNames()
    {
        return null;
    }

    public int GetCount()
    {
        return 0;
    }

    public object BeginQuery(int index, Action<MidiMessage> callback)
    {
        m_query = new object();
        callbackHub.SetCallback(callback);
        return m_query;
    }

    public void EndQuery(object query)
    {
        // Clears the callback whichever token is passed, since only one query is tracked.
        callbackHub.SetCallback(null);
        m_query = null;
    }
}
