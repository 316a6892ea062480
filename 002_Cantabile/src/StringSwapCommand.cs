/// <summary>
/// Undoable action that swaps a target's source port string. The constructor captures the current
/// port as the old value, Redo applies the new value, and Undo restores the captured one.
/// </summary>
internal sealed class StringSwapCommand : UndoableAction<RackDocument>
{
    RoutableObject2 m_target;
    string m_newValue;
    string m_oldValue;

    public StringSwapCommand(RoutableObject2 target, string newValue)
    {
        SetName(Localizer.Translate(StringDecoder.GetString(1409935112), null));
        m_target = target;
        m_newValue = newValue;
        m_oldValue = target.GetSourcePort();
    }

    public override void Redo(RackDocument document)
    {
        m_target.SetSourcePort(m_newValue);
    }

    public override void Undo(RackDocument document)
    {
        m_target.SetSourcePort(m_oldValue);
    }
}
