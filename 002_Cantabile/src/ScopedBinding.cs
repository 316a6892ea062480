/// <summary>
/// Renames a routable object as an undoable step. Redo records the block title before and after the
/// rename and, only if the new name is non-empty, stores the clip matches found for those two
/// titles. Undo restores the old name and reapplies that stored state.
/// </summary>
sealed class ScopedBinding : UndoableAction<RackDocument>
{
	private readonly RoutableObject2 _target;
	private readonly string _newName;
	private readonly string _oldName;
	private object _bindingState;

	public ScopedBinding(RoutableObject2 target, string newName)
	{
		_target = target;
		_oldName = target.GetName();
		_newName = newName;
	}
	private string GetBlockName() => ((IBlockProvider)_target)?.GetBlock()?.Title();

	public override void Redo(RackDocument document)
	{
		var v = GetBlockName();
		_target.SetName(_newName);
		if (!string.IsNullOrEmpty(_target.GetName()))
		{
			_bindingState = document.GetBindingManager().FindClipMatches(v, GetBlockName());
		}
	}

	public override void Undo(RackDocument document)
	{
		_target.SetName(_oldName);
		document.GetBindingManager().ApplyClipMatches(_bindingState);
	}
}
