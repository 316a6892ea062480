/*
 * Undoable action that captures a rack's current color at construction, so Redo applies the new
 * color and Undo puts the captured one back.
 */
using Cantabile;

internal sealed class ColorRestoreAction : UndoableAction<RackDocument>
{
    RackState _rack;
    BasicColor _newColor;
    BasicColor _oldColor;

    public ColorRestoreAction(RackState rack, BasicColor color)
    {
        SetName(StringDecoder.GetString(1409916031));
        _rack = rack;
        _newColor = color;
        _oldColor = _rack.GetColor();
    }

    public override void Redo(RackDocument document)
    {
        _rack.SetColor(_newColor);
    }

    public override void Undo(RackDocument document)
    {
        _rack.SetColor(_oldColor);
    }
}
