/*
 * Undoable action that sets the state lock for one key in a rack document; Redo applies the new
 * state and Undo restores the old one, both using the stored document rather than the context
 * argument.
 */
namespace Cantabile;

internal sealed class SessionCommand : UndoableAction<RackDocument>
{
    public SessionCommand(RackDocument document, long key, bool oldState, bool newState)
    {
        SetName(newState ? Localizer.Translate("\n", null) : Localizer.Translate("\n", null));
        this.document = document;
        this.key = key;
        this.oldState = oldState;
        this.newState = newState;
    }

    public override void Redo(RackDocument context) => document.SetStateLock(key, newState);

    public override void Undo(RackDocument context) => document.SetStateLock(key, oldState);

    private RackDocument document;

    private long key;

    private bool oldState;

    private bool newState;
}
