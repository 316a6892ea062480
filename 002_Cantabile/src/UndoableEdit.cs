/*
 * An undoable rename of a routable object within a rack document. Redo sets the new name and
 * retargets every document wire that named the old one, keeping those that changed. It also
 * notifies the object's own wires, records binding clip matches from the block title, and renames
 * the song metronome's transport id. Undo reverses these using the wires and binding state saved
 * by Redo, so Redo must run before Undo.
 */
using System.Collections.Generic;

internal sealed class UndoableEdit : UndoableAction<RackDocument>
{
    private RoutableObject _target;
    private string _newName;
    private string _oldName;
    private List<RoutableObject2> _retargeted;
    private object _bindingState;

    public UndoableEdit(RoutableObject target, string newName)
    {
        _target = target;
        // Captured at construction, so Undo restores the name the object had when the edit was
        // created.
        _oldName = target.GetName();
        _newName = newName;
    }

    private string GetBlockTitle()
    {
        return (_target as IBlockProvider)?.GetBlock()?.Title();
    }

    public override void Redo(RackDocument document)
    {
        string oldTitle = GetBlockTitle();
        string oldQualifiedName = null;
        var editable = _target as IEditableItem;
        if (editable != null)
        {
            // Read before SetName so the metronome rename gets the old id, while the read after
            // SetName gives the new one.
            oldQualifiedName = editable.GetName();
        }

        _target.SetName(_newName);

        _retargeted = new List<RoutableObject2>();
        foreach (RoutableObject2 wire in document.EnumerateAllWires())
        {
            if (wire.TryRetarget(_target.GetObjectKind(), _oldName, _newName))
            {
                _retargeted.Add(wire);
            }
        }

        foreach (RoutableObject2 routed in _target.GetWires())
        {
            routed.OnRouteNameChanged(_newName);
        }

        if (oldTitle != null)
        {
            // Compares the block titles from before and after the rename, and keeps the result for
            // Undo to pass to ApplyClipMatches.
            _bindingState = document.GetBindingManager().FindClipMatches(oldTitle, GetBlockTitle());
        }

        if (editable != null)
        {
            var song = document as Song;
            if (song != null)
            {
                song.Metronome.RenameTransportId(oldQualifiedName, editable.GetName());
            }
        }
    }

    public override void Undo(RackDocument document)
    {
        string oldQualifiedName = null;
        var editable = _target as IEditableItem;
        if (editable != null)
        {
            oldQualifiedName = editable.GetName();
        }

        _target.SetName(_oldName);

        // Only the wires that Redo actually retargeted are switched back, leaving the rest alone.
        foreach (RoutableObject2 wire in _retargeted)
        {
            wire.TryRetarget(_target.GetObjectKind(), _newName, _oldName);
        }

        foreach (RoutableObject2 routed in _target.GetWires())
        {
            routed.OnRouteNameChanged(_oldName);
        }

        document.GetBindingManager().ApplyClipMatches(_bindingState);

        if (editable != null)
        {
            var song = document as Song;
            if (song != null)
            {
                song.Metronome.RenameTransportId(oldQualifiedName, editable.GetName());
            }
        }
    }
}
