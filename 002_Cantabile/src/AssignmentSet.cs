/*
 * Holds a named, JSON-persisted list of channel mix settings and exposes it as a node tree.
 * SetChildren refills the same list in place, so a list obtained from GetAssignments stays
 * current.
 */
using System.Collections.Generic;
using System.Linq;
using Topten.JsonKit;

public sealed class AssignmentSet : INamedNode
{
    string m_name;

    [Json("assignments")]
    List<ChannelMixSettings> m_assignments = new List<ChannelMixSettings>();

    public AssignmentSet()
    {
    }

    [Json("name")]
    public string Name
    {
        get { return m_name; }
        set { m_name = value; }
    }

    public List<ChannelMixSettings> GetAssignments()
    {
        return m_assignments;
    }

    // INamedNode
    public IEnumerable<AssignmentRecord> GetChildren(object context)
    {
        return m_assignments;
    }

    public void SetChildren(object context, IEnumerable<AssignmentRecord> value)
    {
        m_assignments.Clear();
        // Cast throws InvalidCastException for any record that is not a ChannelMixSettings, and by
        // then Clear has already emptied the list.
        m_assignments.AddRange(value.Cast<ChannelMixSettings>());
    }

    public AssignmentRecord GetParent()
    {
        return new ChannelMixSettings();
    }
}
