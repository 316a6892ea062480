/*
 * Combo box listing the session's bindable objects that have at least one child whose data carries
 * the _kind flag, sorted by description in natural case-insensitive order, with the selection kept
 * matched by title to the slot's source or target bindable id.
 */
using System.Linq;
using Topten.GuiKit;

public sealed class TargetComboBox : ComboBox<IAliasable>, IOptionBound
{
	public TargetComboBox(BindingSlot slot, ItemKind kind)
	{
		_slot = slot;
		_kind = kind;
		Refresh();
	}

	public void Refresh()
	{
		// The flag stops the SelectedItem change made here from being written back to the slot by
		// OnSelectionChanged.
		if (!_refrehshing)
		{
			_refrehshing = true;
			string strRequiredSourceName = (_kind & ItemKind.Source) == ItemKind.Source ? _slot.GetSourceBindableId() : _slot.GetTargetBindableId();
			Items.ApplyDiff(_slot.GetSession().BindableObjects().Where(Has).OrderBy(x => x.Description(), NaturalStringComparer.CaseInsensitive).ToList());
			SelectedItem = Items.FirstOrDefault(x => x.Title() == strRequiredSourceName);
			_refrehshing = false;
		}
	}

	protected override void OnSelectionChanged()
	{
		if (!_refrehshing)
		{
			_refrehshing = true;
			if ((_kind & ItemKind.Source) == ItemKind.Source)
			{
				_slot.SetSourceBindableId(SelectedItem?.Title());
			}
			else
			{
				_slot.SetTargetBindableId(SelectedItem?.Title());
			}
			_refrehshing = false;
		}

		base.OnSelectionChanged();
	}

	protected override string OnFormatItem(IAliasable item)
	{
		return Localizer.Translate(item.Description(), null);
	}

	bool Has(IAliasable bindable)
	{
		return bindable.GetChildren().Any(x => x.data.HasFlag(_kind));
	}


	bool _refrehshing;
	BindingSlot _slot;
	ItemKind _kind;
}
