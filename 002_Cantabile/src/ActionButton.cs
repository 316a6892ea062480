using System.Text;
using Topten.GuiKit;

/// <summary>
/// A button that opens the learn binding dialog for a binding slot
/// </summary>
public sealed class ActionButton : Topten.GuiKit.Button
{
	/// <summary>
	/// The caption is translated once, when the button is built.
	/// </summary>
	public ActionButton(BindingSlot owner) : base(Localizer.Translate(StringDecoder.GetString(1409939940), null))
	{
		_slot = owner;
	}

	private BindingSlot _slot;

	/// <summary>
	/// Called when clicked
	/// </summary>
	public override void OnClick()
	{
		// Passes a null node, so the dialog works from the slot's rack session alone.
		LearnBindingDialog.Show(_slot.GetRackSession(), null, _slot);
	}
}
