/// <summary>
/// Undoable removal of one binding slot from a node. The constructor captures the slot at the index
/// while it is still present. Redo removes that index, and Undo reinserts the captured slot there.
/// </summary>
internal sealed class UndoSetEntry : UndoableAction<RackDocument>
{
    ConfigurableNode m_node;
    int m_index;
    BindingSlot m_slot;

    public UndoSetEntry(ConfigurableNode node, int index)
    {
        SetName(Localizer.Translate(StringDecoder.GetString(1410044296), null));
        m_node = node;
        m_index = index;
        m_slot = node[m_index];
    }

    public override void Redo(RackDocument document)
    {
        m_node.RemoveItemAt(m_index);
    }

    public override void Undo(RackDocument document)
    {
        m_node.InsertItem(m_index, m_slot);
    }
}
