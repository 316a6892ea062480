using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Topten.GuiKit;
using Topten.JsonKit;

public sealed class AppMenu : EditorMenu
{
	public AppMenu(Func<TextEditor> passwordDialogParent) : base(passwordDialogParent)
	{
		// The item tree is built anew for each AppMenu, so two instances share no item objects.
		InitItems = MenuItems();
	}

	protected override string GetItemText(TemplateMenuItem item)
	{
		// Every template item's text is passed through FormatFunctionCalls before it is shown.
		return FormatFunctionCalls(base.GetItemText(item));
	}

	/// <summary>
	/// Top-level items pass the result of Localizer.Translate as their second argument, while the
	/// Settings submenu passes the raw keys. An item moved between the two levels must switch form.
	/// </summary>
	static MenuBase[] MenuItems()
	{
		// Array order is display order. Separators are entries in the same array, so adding or
		// removing an item shifts the grouping. Only the last item has a Clicked handler here, and
		// the help submenu comes from EditorMenu2.CreateTitledMenu with a null first argument.
		return new MenuBase[]
		{
			new TemplateMenuItem("Edit Preset...", Localizer.Translate("shortcut.edit-preset", null), true),
			new MenuSeparator(),
			new TemplateMenuItem("New Setlist From Rack...", Localizer.Translate("shortcut.new-setlist-from-rack", null), true),
			new TemplateMenuItem("New Setlist...", Localizer.Translate("shortcut.new-setlist", null), true),
			new MenuSeparator(),

			new Menu("Settings")
			{
				InitItems = new MenuBase[]
				{
					new TemplateMenuItem("Enable Plugin Process Watchdog", "ui.global.items.enable-process-watchdog", true),
					new TemplateMenuItem("Enable Process Isolation", "ui.global.items.enable-process-isolation", true),
					new TemplateMenuItem("Enable Process Isolation for VST2 Plugins", "ui.global.items.enable-vst2-process-isolation", true),
					new TemplateMenuItem("Enable Process Isolation for VST3 Plugins", "ui.global.items.enable-vst3-process-isolation", true),
					new TemplateMenuItem("Enable Process Isolation for AU Plugins", "ui.global.items.enable-au-process-isolation", true),
					new TemplateMenuItem("Enable Process Isolation for CLAP Plugins", "ui.global.items.enable-clap-process-isolation", true),
					new TemplateMenuItem("Enable BitBridge for 32-bit VST2 Plugins", "ui.global.items.enable-bitbridge", true),
					new TemplateMenuItem("Enable Cantabile Web Server", "ui.global.items.enable-web-server", true),
					new TemplateMenuItem("Open QR Code for Companion App", "ui.global.items.open-qr-code", true),
					new TemplateMenuItem("Setting 10", "ui.global.items.setting-10", true),
					new TemplateMenuItem("Setting 11", "ui.global.items.setting-11", true),
					new TemplateMenuItem("Setting 12", "ui.global.items.setting-12", true),
					new MenuSeparator(),
					new TemplateMenuItem("Restart Stopped Plugins...", "ui.global.items.restart-stopped-plugins", true),
				},
			},

			new MenuSeparator(),

			new TemplateMenuItem("Panic", Localizer.Translate("shortcut.panic", null), true),

			new MenuSeparator(),

			new TemplateMenuItem("Panic On All Channels", Localizer.Translate("shortcut.panic-all-channels", null), true),
			new TemplateMenuItem("Panic On All Devices", Localizer.Translate("shortcut.panic-all-devices", null), true),
			new TemplateMenuItem("Undo", Localizer.Translate("shortcut.undo", null), true),
			new TemplateMenuItem("Redo", Localizer.Translate("shortcut.redo", null), true),
			new TemplateMenuItem("Website...", Localizer.Translate("ui.global.items.online-help-overview", null), true),
			new TemplateMenuItem("Command 6", Localizer.Translate("shortcut.command-6", null), true),
			new TemplateMenuItem("Command 7", Localizer.Translate("shortcut.command-7", null), true),
			new TemplateMenuItem("Command 8", Localizer.Translate("shortcut.command-8", null), true),
			new TemplateMenuItem("Command 9", Localizer.Translate("shortcut.command-9", null), true),
			new TemplateMenuItem("Command 10", Localizer.Translate("shortcut.command-10", null), true),
			new TemplateMenuItem("Command 11", Localizer.Translate("shortcut.command-11", null), true),
			new TemplateMenuItem("Command 12", Localizer.Translate("shortcut.command-12", null), true),
			new TemplateMenuItem("Command 13", Localizer.Translate("shortcut.command-13", null), true),
			new TemplateMenuItem("Command 14", Localizer.Translate("shortcut.command-14", null), true),

			new MenuSeparator(),
			EditorMenu2.CreateTitledMenu(null, Localizer.Translate("ui.global.items.help", null)),
			new MenuSeparator(),

			new MenuItem("Check For Updates...", null)
			{
				Clicked = (args) =>
				{
					// This menu item opens the downloads page in the platform browser and performs
					// no check of its own.
					Platform.OpenURL("https://www.cantabile.com/downloads.php");
				}
			}
		};
	}
}
