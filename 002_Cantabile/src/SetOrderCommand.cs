/*
 * Undoable action that reorders a rack document's state list. The first Redo saves a copy of the
 * current order. Undo restores that copy, and later Redo calls apply the new order again without
 * replacing the saved copy.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Topten.RichTextKit;
using Topten.GuiKit;
using Topten.JsonKit;
using Microsoft.Win32;
using Topten.GuiKit.Primitives;
using System.Security.Cryptography;

internal sealed class SetOrderCommand : UndoableAction<RackDocument>
{
	public SetOrderCommand(System.Collections.Generic.List<RackState> order)
	{
		SetName(StringDecoder.GetString(1409916082));
		_newOrder = order;
	}
	public override void Redo(RackDocument target)
	{
		if (_originalOrder == null)
		{
			// ToList takes a separate copy, so later calls to SetOrder on the live list don't
			// alter the saved order.
			_originalOrder = target.GetStateList().ToList();
		}

		target.GetStateList().SetOrder(_newOrder);
	}

	public override void Undo(RackDocument target)
	{
		target.GetStateList().SetOrder(_originalOrder);
	}

	private System.Collections.Generic.List<RackState> _newOrder;
	private System.Collections.Generic.List<RackState> _originalOrder;
}
