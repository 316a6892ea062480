/*
 * Records where a node sits in its owner's track list, so the entry can be removed and put back at
 * that same index.
 */
using System;

internal sealed class ListInsertUndo : UndoableAction<RackDocument>
{
	TrackCollection _tracks;
	ConfigurableNode _node;
	int _index;

	public ListInsertUndo(ConfigurableNode node)
	{
		SetName(Localizer.Translate("Create", null));
		_tracks = node.GetOwner();
		_node = node;
		// IndexOf gives -1 if the node is not in the list.
		_index = _tracks.GetTracks().IndexOf(node);
	}


	public override void Redo(RackDocument document)
	{
		_tracks.GetTracks().RemoveAt(_index);
	}

	public override void Undo(RackDocument document)
	{
		_tracks.GetTracks().Insert(_index, _node);
		_tracks.RaiseChannelStateChanged(_index, true);
	}
}
