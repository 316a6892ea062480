/// <summary>
/// Draws a header row with a pass-through area and a filter drop-down button. Clicking the button
/// builds a fresh popup of filter commands, via BuildPageCommands, for the document of the nearest
/// IRackAware ancestor and shows it aligned right. Choosing an entry runs its command string on the
/// main command target. The button's context menu is one static menu shared by every instance and
/// built on first use.
/// </summary>
internal sealed class PagesMenuView : ThemedControl {
	private DropDownButton filterButton;

	/// <summary>
	/// Static, so every instance shares it; GetFilterMenu creates it on the first request.
	/// </summary>
	private static Topten.GuiKit.Menu filterMenu;

	public PagesMenuView() : base("component.TrackManagerHeader")
	{
		Topten.GuiKit.View[] subViews = new Topten.GuiKit.View[2];
		Topten.GuiKit.LinearLayout linearLayout = new Topten.GuiKit.LinearLayout(Topten.GuiKit.Orientation.Horizontal);
		linearLayout.Gravity = Topten.GuiKit.Gravity.LeftOrFill;
		linearLayout.InitSubViews = new Topten.GuiKit.View[1] { new PassThroughView() };
		subViews[0] = linearLayout;
		DropDownButton button = new DropDownButton(Localizer.Translate("Browse Filter", null))
		{
			InternalId = 6,
			TrackPopup = ShowFilterPopup
		};
		// The context menu is the lazily built shared menu rather than a fresh one per button.
		button.ContextMenu = GetFilterMenu;
		button.TooltipInfo = new ValueTooltipInfo(Localizer.Translate("Browse Filter", null), Localizer.Translate("Click to open menu of filter options", null));
		button.PointerLock = MainWindow2.Instance.TryReleasePointerLock;
		filterButton = button;
		subViews[1] = button;
		InitSubViews = subViews;
	}

	public override string OnGetClassName()
	{
		return "TrackManagerHeaderContainer";
	}

	/// <summary>
	/// The list always starts with the show-all entry, and later entries are appended in order as
	/// feature flags allow; the range is passed unchanged to each executed command, and
	/// ShowFilterPopup passes null.
	/// </summary>
	public static ListPopup<MenuCommand> BuildPageCommands(RackDocument rack, System.Nullable<ValueRange> range)
	{
		System.Collections.Generic.List<MenuCommand> commands = new System.Collections.Generic.List<MenuCommand>
		{
			new MenuCommand
			{
				Command = "SetTrackManagerFilter:",
				Label = Localizer.Translate("Show All System Items", null)
			}
		};
		if (AppEnvironment.IsFormatEnabled((FeatureFlag)2048))
		{
			commands.Add(new MenuCommand
			{
				Command = "ToggleTrackManagerFavourite",
				Label = Localizer.Translate("Favourites Only", null)
			});
			commands.Add(new MenuCommand
			{
				Command = "SetTrackManagerHide:",
				Label = Localizer.Translate("Hide Items", null)
			});
		}
		// These two entries need the flag and a Song document; any other rack document gets
		// neither.
		if (AppEnvironment.IsFormatEnabled((FeatureFlag)65536) && rack is Song)
		{
			commands.Add(new MenuCommand
			{
				Command = "ToggleTrackManagerMatchingSets",
				Label = Localizer.Translate("Matching Sets (Current Preset)", null)
			});
			commands.Add(new MenuCommand
			{
				Command = "ToggleTrackManagerMatchingInstruments",
				Label = Localizer.Translate("Matching Instruments (Current Set)", null)
			});
		}
		if (AppEnvironment.IsFormatEnabled((FeatureFlag)4))
		{
			commands.Add(new MenuCommand
			{
				Command = "ToggleTracksFolderRelative",
				Label = Localizer.Translate("Located in Project Folder", null)
			});
		}
		ListPopup<MenuCommand> popup = new ListPopup<MenuCommand>(null);
		popup.SetFormatter(command => command.Label);
		// The command runs when an item is chosen, on whatever main command target exists at that
		// moment.
		popup.SetItemChosen(command => MainWindow2.Instance.GetMainCommandTarget().ExecuteCommand(command.Command, range));
		popup.AddItems(commands);
		popup.SetTitle(Localizer.Translate("Search Options:", null));
		return popup;
	}

	private void ShowFilterPopup()
	{
		// Needs this view to sit inside an IRackAware ancestor to find the document.
		BuildPageCommands(SuperviewOfType<IRackAware>().GetDocument(), null).Track(filterButton, Topten.GuiKit.Gravity.Right);
	}

	/// <summary>
	/// Built once; every later call returns the same instance.
	/// </summary>
	private static Topten.GuiKit.Menu GetFilterMenu()
	{
		if (filterMenu == null)
		{
			Topten.GuiKit.Menu menu = new Topten.GuiKit.Menu(null);
			menu.InitItems = new Topten.GuiKit.MenuBase[]
			{
				new Topten.GuiKit.MenuItem(Localizer.Translate(StringDecoder.GetString(1410059389), null), StringDecoder.GetString(1410059400))
			};
			filterMenu = menu;
		}
		return filterMenu;
	}

	/// <summary>
	/// Pairs the command string that is executed with the label the popup's formatter shows.
	/// </summary>
	public sealed class MenuCommand
	{
		public string Command;

		public string Label;
	}
}
