/*
 * An undoable reordering of a playlist's songs. Redo records the current order, then applies the
 * new one, and Undo puts the recorded order back.
 */
using System.Collections.Generic;
using System.Linq;

sealed class ColumnOrderChange : UndoableAction<Playlist>
{
    List<ColoredItem> _newOrder;
    List<ColoredItem> _oldOrder;

    public ColumnOrderChange(List<ColoredItem> order)
    {
        SetName(StringDecoder.GetString(1409923900));
        _newOrder = order;
    }

    public override void Redo(Playlist playlist)
    {
        // The order is recorded only on the first Redo, so a Redo after an Undo keeps the order
        // from before the first change.
        if (_oldOrder == null)
        {
            _oldOrder = playlist.GetSongs().ToList();
        }
        playlist.GetSongs().SetOrder(_newOrder);
    }

    public override void Undo(Playlist playlist)
    {
        playlist.GetSongs().SetOrder(_oldOrder);
    }
}
