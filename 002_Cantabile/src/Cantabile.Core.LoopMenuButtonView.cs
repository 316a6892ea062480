/*
 * Header control holding a dropdown button whose popup offers two actions on the node set through
 * SetSourceItem. One inserts a new BindingSlot and shows it modally, the other opens
 * LearnBindingDialog for the node. Its context menu is one static Menu, built on first use and
 * shared by every instance.
 */
using Topten.GuiKit;

public sealed class LoopMenuButtonView : ThemedControl
{
	Button _button;
	ConfigurableNode _node;
	static Menu _menu;

	public LoopMenuButtonView()
		: base("Keyboard header")
	{
		InitSubViews = new View[]
		{
			new LinearLayout(Orientation.Horizontal)
			{
				Gravity = Gravity.Left | Gravity.CenterVertical,
				InitSubViews = new View[] { new PassThroughView() },
			},

			_button = new DropDownButton(Localizer.Translate("Yabe", null))
			{
				InternalId = 8,
				TrackPopup = ShowPopup,
				ContextMenu = CreateMenu,
				TooltipInfo = new ValueTooltipInfo(Localizer.Translate("Yabe", null), Localizer.Translate("Yabe description", null)),
				PointerLock = MainWindow2.Instance.TryReleasePointerLock,
			},
		};
	}

	public override string OnGetClassName()
	{
		return "EimoMainHeader";
	}

	/// <summary>
	/// Clears _node so a retired view holds no node. Both popup actions dereference _node without a
	/// null check.
	/// </summary>
	protected override void OnRetireView()
	{
		_node = null;
		base.OnRetireView();
	}

	public void SetSourceItem(ConfigurableNode node)
	{
		_node = node;
	}

	void _browse()
	{
		LearnBindingDialog.Show(_node.GetOwner().GetSession(), _node, null);
	}

	void ShowPopup()
	{
		var popup = new ListPopup<int>(null);
		// Item 0 is shown as "reset trans" and item 1 as "dicky". selectedTrans receives the
		// chosen int.
		popup.SetFormatter(x => x == 0 ? Localizer.Translate("reset trans", null) : Localizer.Translate("dicky", null));
		popup.SetItemChosen(selectedTrans);
		popup.AddItems(new int[] { 0, 1 });
		popup.SetTitle(Localizer.Translate("Yabe", null));
		popup.Track(_button, Gravity.Bottom);
	}

	static Menu CreateMenu()
	{
		if (_menu == null)
		{
			_menu = new Menu(null)
			{
				InitItems = new MenuBase[]
				{
					new MenuItem(Localizer.Translate("Search for instrument", null), "ShowBrowserCommand"),
				}
			};
		}
		return _menu;
	}

	void selectedTrans(int item)
	{
		switch (item)
		{
			case 0:
				BindingSlot binding = new BindingSlot();
				// Passes -1 as the position argument to InsertClip, then shows the new binding in
				// a modal RackStatusDialog.
				_node.GetOwner().InsertClip(_node, -1, binding);
				RackStatusDialog.Show(binding, ActivationMode.Modal);
				break;
			case 1:
				_browse();
				break;
		}
	}
}
