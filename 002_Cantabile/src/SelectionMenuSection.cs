/*
 * Themed bar holding a pass-through view and a drop-down button. Clicking the button asks for text
 * in a modal dialog and, if the dialog is confirmed, inserts a ConfigurableNode built from that
 * text into the binding manager of the enclosing BindingsView.
 */
using System.Text;
using Topten.GuiKit;

internal sealed class SelectionMenuSection : ThemedControl
{
	private DropDownButton button;
	/// <summary>
	/// Static, so one context menu is built on first use and shared by every instance.
	/// </summary>
	private static Menu menu;

	public SelectionMenuSection() : base(StringDecoder.GetString(1410059423))
	{
		InitSubViews = new View[]
		{
			new LinearLayout(Orientation.Horizontal)
			{
				Gravity = Topten.GuiKit.Gravity.LeftOrFill,
				InitSubViews = new View[]
				{
					new PassThroughView(),
				},
			},
			button = new DropDownButton(Localizer.Translate(StringDecoder.GetString(1410059449), null))
			{
				InternalId = 8,
				Click = OnClick,
				ContextMenu = GetMenu,
				TooltipInfo = new ValueTooltipInfo(
					Localizer.Translate(StringDecoder.GetString(1410059449), null),
					Localizer.Translate(StringDecoder.GetString(1410059465), null)),
				PointerLock = MainWindow2.Instance.TryReleasePointerLock,
			},
		};
	}

	public override string OnGetClassName()
	{
		return StringDecoder.GetString(1410059497);
	}

	private void OnClick()
	{
		var item = PickItem();
		if (item == null)
			return;

		// Add the new item
		SuperviewOfType<BindingsView>().GetDocument().GetBindingManager().InsertTrack(-1, item);
	}

	public static ConfigurableNode PickItem()
	{
		var dlg = new TextInputDialog4(Localizer.Translate(StringDecoder.GetString(1410059518), null), string.Empty, text => { });
		dlg.SetConfirmed(false);

		// Returns null when the dialog is dismissed without confirming, which OnClick treats as
		// nothing to add.
		if (!dlg.DoModal())
			return null;

		return new ConfigurableNode(dlg.GetResultText());
	}

	private static Menu GetMenu()
	{
		if (menu == null)
		{
			menu = new Menu(null)
			{
				InitItems = new MenuBase[]
				{
					new MenuItem(Localizer.Translate(StringDecoder.GetString(1410059389), null), StringDecoder.GetString(1410059400)),
				},
			};
		}
		return menu;
	}
}
