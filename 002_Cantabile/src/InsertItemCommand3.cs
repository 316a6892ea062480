/// <summary>
/// Undoable insertion of a patch point into the rig's route list at one fixed index (-1 becomes
/// append at construction); redo also adds state bindings.
/// </summary>
sealed class InsertItemCommand3 : UndoableAction<RackDocument>
{
	public InsertItemCommand3(RoutableObject rig, RoutableObject2 pp, int index)
	{
		if (index == -1)
			index = rig.GetRoutes().Count;

		SetName(Localizer.Translate("Add Patch Point", null));

		_rig = rig;
		_pp = pp;
		_index = index;
	}

	public override void Redo(RackDocument doc)
	{
		_rig.GetRoutes().Insert(_index, _pp);
		doc.AddStateBindings(_pp);
	}

	public override void Undo(RackDocument doc)
	{
		_rig.GetRoutes().RemoveAt(_index);
	}

	int _index;
	RoutableObject2 _pp;
	RoutableObject _rig;
}
