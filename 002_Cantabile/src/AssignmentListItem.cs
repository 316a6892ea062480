/*
 * Exposes a node's name and its children, each wrapped as a SongSession, under the JSON keys
 * "name" and "assignments".
 */
using System.Collections.Generic;
using System.Linq;
using Topten.JsonKit;

sealed class AssignmentListItem
{
	PresetPanel.IPresetHost _host;
	INamedNode _node;

	public AssignmentListItem(PresetPanel.IPresetHost host, INamedNode node)
	{
		_host = host;
		_node = node;
	}

	[JsonAttribute("name")]
	public string Name { get { return _node.Name; } }

	[JsonAttribute("assignments")]
	public IEnumerable<SongSession> Assignments { get { return _node.GetChildren(null).Select((AssignmentRecord x) => new SongSession(_host, x));} }
}
