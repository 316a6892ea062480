/*
 * Undoable playlist action that captures the item's colour when built, so it must be built before
 * the change. Redo applies the new colour, Undo restores the old one, and both notify the
 * playlist.
 */
using Cantabile;

internal sealed class ChangeColorCommand : UndoableAction<Playlist>
{
	private ColoredItem item;

	private BasicColor oldColor;

	private BasicColor newColor;

	public ChangeColorCommand(ColoredItem props, BasicColor newValue)
	{
		SetName(StringDecoder.GetString(1409916031));
		item = props;
		newColor = newValue;
		oldColor = item.GetColor();
	}

	public override void Redo(Playlist self)
	{
		item.SetColor(newColor);
		self.OnSongChanged(default(LoadTarget), item);
	}

	public override void Undo(Playlist self)
	{
		item.SetColor(oldColor);
		self.OnSongChanged(default(LoadTarget), item);
	}
}
