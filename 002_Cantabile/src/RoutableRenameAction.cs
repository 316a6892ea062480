/*
 * Undoable change of a routable object's target. The constructor records the new kind, name and
 * port next to the target's current ones, and Redo and Undo pass one set or the other to
 * SetTarget; the document argument is unused.
 */
using System.Text;
using Topten.GuiKit;

internal sealed class RoutableRenameAction : UndoableAction<RackDocument>
{
    RoutableObject2 _target;
    string _newName;
    Cantabile.Racks.RoutableObjectKind _newKind;
    string _newPort;
    string _oldName;
    Cantabile.Racks.RoutableObjectKind _oldKind;
    string _oldPort;

    public RoutableRenameAction(RoutableObject2 target, RoutableObject obj, string newPort)
    {
        SetName(Localizer.Translate(StringDecoder.GetString(1409935112), null));
        _target = target;
        // A null obj records a null name and kind 0, so Redo sets a target with no name.
        _newName = obj != null ? obj.GetName() : null;
        _newKind = obj != null ? obj.GetObjectKind() : 0;
        _newPort = newPort;

        // The old values are read at construction, so the action must be built before the target
        // is changed.
        _oldName = target.GetTargetName();
        _oldKind = target.GetTargetKind();
        _oldPort = target.GetTargetPort();
    }

    public override void Redo(RackDocument document)
    {
        _target.SetTarget(_newKind, _newName, _newPort);
    }

    public override void Undo(RackDocument document)
    {
        _target.SetTarget(_oldKind, _oldName, _oldPort);
    }
}
