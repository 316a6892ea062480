/*
 * Undoable note edit that swaps the note between two JSON states, so Undo simply runs Redo and
 * each call saves the current state before restoring the stored one.
 */
using System;
using Topten.JsonKit;

internal sealed class JsonSnapshotCommand : UndoableAction<RackDocument>
{
	private INoteList noteList;

	private ShowNote note;

	private string snapshot;

	private bool wasHidden;

	private Action revertAction;

	public JsonSnapshotCommand(INoteList m, ShowNote t, Action revert)
	{
		SetName(Localizer.Translate(StringDecoder.GetString(1409993115), null));
		noteList = m;
		note = t;
		snapshot = Json.Format(note);
		wasHidden = note.Hidden;
		revertAction = revert;
	}

	/// <summary>
	/// The first call runs the revert delegate and then drops it. Every later call parses the
	/// stored snapshot back into the note.
	/// </summary>
	public override void Redo(RackDocument self)
	{
		string text = Json.Format(note);
		bool hidden = note.Hidden;
		if (revertAction != null)
		{
			revertAction();
			revertAction = null;
		}
		else
		{
			Json.ParseInto(snapshot, note);
		}
		snapshot = text;
		noteList.NotifyVisibilityChanged(note, hidden);
	}

	public override void Undo(RackDocument self)
	{
		Redo(self);
	}
}
