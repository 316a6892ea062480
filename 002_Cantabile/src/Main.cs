using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Topten.GuiKit;
using Topten.JsonKit;

/// <summary>
/// Console harness that drives one PerformanceSession over a shared-mode WASAPI output device and
/// serves as that session's device handle and as the native host and clock listener.
/// </summary>
internal sealed class WasapiLoopbackRecorder : ConsoleLoop, IDisposable, PerformanceSession.IAudioDeviceHandle, NativeHost.INativeListener, Clock.IEngineListener
{
	PerformanceSession _AudioEngine;

	/// <summary>
	/// The caller's source path is captured at compile time and handed to the base loop, so each
	/// harness is tied to the file that constructs it.
	/// </summary>
	public WasapiLoopbackRecorder([CallerFilePath] string pathThisFile = null) : base(pathThisFile)
	{
		// Create audio engine
		_AudioEngine = new PerformanceSession(new SessionOptions { DeviceHandle = this });

		// Start with the first shared mode WASAPI output device
		var driver = AudioDevice.GetInstalledDevices().First(d => d.GetDeviceType() == AudioBackendKind.WASAPIOut && d.GetName().Contains("WASAPI Shared Mode"));
		if (driver == null)
			throw new InvalidOperationException("No suitable ASIO driver found");

		// Select it
		_AudioEngine.SelectInputDevice(driver);
		// The same device is selected for both input and output, and the output is opened in
		// shared mode.
		_AudioEngine.SelectOutputDevice(driver, new AudioSettings { SharedMode = true });

		_AudioEngine.StartAudioEngine();

		// Create a dummy routing for input and output
		_AudioEngine.SetRouting(true, PerformanceSession.PhysicalAudioSource, PerformanceSession.ChannelLeft, 0);
		_AudioEngine.SetRouting(true, PerformanceSession.PhysicalAudioSource, PerformanceSession.ChannelRight, 1);
		_AudioEngine.SetRouting(false, PerformanceSession.PhysicalAudioSink, PerformanceSession.ChannelLeft, 0);
		_AudioEngine.SetRouting(false, PerformanceSession.PhysicalAudioSink, PerformanceSession.ChannelRight, 1);

		// Create the loopback routing
		_AudioEngine.SetLoopbackRouting(true, PerformanceSession.LoopbackSource, PerformanceSession.LoopbackSourceChannels, 65535);
		_AudioEngine.SetLoopbackRouting(false, PerformanceSession.LoopbackSink, PerformanceSession.LoopbackSinkChannels, 65535);

		// Enable loopback
		_AudioEngine.GetInputs().FirstOrDefault(x => x.GetName() == PerformanceSession.PhysicalAudioSource).EnableLoopback = true;
		_AudioEngine.GetOutputs().FirstOrDefault(x => x.GetName() == PerformanceSession.LoopbackSource).EnableLoopback = true;
	}

	public PerformanceSession GetEngine()
	{
		return _AudioEngine;
	}

	public void Dispose()
	{
		_AudioEngine?.Dispose();
	}

	/// <summary>
	/// The engine stays stopped while the console loop runs and is resumed only after Run returns.
	/// </summary>
	public void Restart()
	{
		_AudioEngine.StopAudioEngine();
		Run();
		_AudioEngine.ResumeAudioEngine();
	}

	protected override void OnKeyPressed(ConsoleKeyInfo key)
	{
		// Only the G key with a built graph is handled here; every other key, and G with no graph,
		// goes to KeyPressed subscribers.
		if (key.Key == ConsoleKey.G && _AudioEngine.GetGraph() != null)
		{
			string text = _AudioEngine.GetGraph().Dump();
			string path = Path.ChangeExtension(GetFilePath(), ".txt");
			File.WriteAllText(path, text);
			AppLogger.Log("Saved " + path);
			Clock.ShowFile(path);
			return;
		}

		KeyPressed?.Invoke(key);
	}

	IntPtr PerformanceSession.IAudioDeviceHandle.GetPluginWindowHandle()
	{
		// There is no plugin window in a console harness, so a zero handle is returned.
		return IntPtr.Zero;
	}

	void NativeHost.INativeListener.PluginLoaded()
	{
		// The engine callback is posted to the loop rather than run inline on the native callback.
		Post(_AudioEngine.PluginHostDidInitializePlugin);
	}

	void NativeHost.INativeListener.PluginChooserCancelled()
	{
		// A cancelled plugin chooser only advances the loop by one tick.
		Tick(false);
	}

	void Clock.IEngineListener.AddPluginFallback()
	{
		Post(_AudioEngine.ApplyPluginFallback);
	}

	void Clock.IEngineListener.RemovePluginFallback()
	{
		AppLogger.Log("RemovePluginFallback() called");
	}
}

public sealed class DropdownRow : LinearLayout
{
	readonly Button _TitleBarText;
	readonly Button _ButtonShowWindow;

	public DropdownRow() : base(Orientation.Horizontal)
	{
		ThemeClass = "cantabile-webview-titlebar";
		Height = -2;
		MinHeight = 22;

		InitSubViews = new View[]
		{
			_TitleBarText = new Button(string.Empty)
			{
				ThemeClass = "cantabile-webview-title",
				Width = -1,
				Height = -1,
				MaxLines = 1,
				TakesFocus = false
			},
			_ButtonShowWindow = new Button(string.Empty)
			{
				ThemeClass = "cantabile-webview-expand-button",
				Width = 22,
				Height = 22,
				TakesFocus = false,
			},
		};
	}

	public Action GetDropdownAction() { return _ButtonShowWindow.TrackPopup; }
	public void SetDropdownAction(Action value) { _ButtonShowWindow.TrackPopup = value; }
	public TooltipInfo GetDropdownTooltip() { return _ButtonShowWindow.TooltipInfo; }
	public void SetDropdownTooltip(TooltipInfo value) { _ButtonShowWindow.TooltipInfo = value; }
	public string GetLabelText() { return _TitleBarText.Text; }
	public void SetLabelText(string value) { _TitleBarText.Text = value; }
	public Action GetLabelAction() { return _TitleBarText.TrackPopup; }
	public void SetLabelAction(Action value) { _TitleBarText.TrackPopup = value; }
	/// <summary>
	/// Visibility is the inverse of Gone, so a hidden button takes no layout space.
	/// </summary>
	public bool GetDropdownVisible() { return !_ButtonShowWindow.Gone; }
	public void SetDropdownVisible(bool value) { _ButtonShowWindow.Gone = !value; }
	public Button GetDropdownButton() { return _ButtonShowWindow; }
}

internal sealed class SessionInfo
{
	[Json("name")]
	public string Name;

	[Json("state")]
	public string State;

	[Json("rtg")]
	public bool Rtg;

	[Json("registered")]
	public bool Registered;

	/// <summary>
	/// Rtg is true whenever a wiring path exists. Registered also needs that path's parent to list
	/// it among its children, and any null along that chain yields false.
	/// </summary>
	public static SessionInfo FromSession(RoutableObject2 session)
	{
		return new SessionInfo
		{
			Name = BuildSessionKey(session),
			State = session.GetStatus().ToString(),
			Rtg = session.GetWiringPath() != null,
			Registered = session.GetWiringPath()?.GetParent()?.GetLinks().Contains(session.GetWiringPath()) == true,
		};
	}

	public static string BuildSessionKey(RoutableObject2 session)
	{
		// The name is used when GetName is not null. Otherwise the key is built from route, ports
		// and target, for example route "Main", source port 2, target "Synth", port 0 gives
		// "Main:2:Synth:0". Null parts become empty segments.
		return session?.GetName() ?? $"{session?.GetRoute()?.GetDisplayName()}:{session?.GetSourcePort()}:{session?.GetTargetName()}:{session?.GetTargetPort()}";
	}
}

public sealed class ItemReference
{
	public ItemSource Source;
	public int Index;
	public bool IsAlternate;

	/// <summary>
	/// Alternate items show the primary label, and other items show the secondary label.
	/// </summary>
	public string GetDisplayName()
	{
		if (IsAlternate)
			return Source.GetLabel(Index);
		else
			return Source.GetSecondaryLabel(Index);
	}

	public override string ToString()
	{
		var t = IsAlternate ? Source.GetCategory(Index) : Source.GetSecondaryCategory(Index);
		return $"{Source.GetDisplayName()}, {(IsAlternate ? "StageNote" : "Note")}, Line: {Index}, Text 10: {t}";
	}

	/// <summary>
	/// Two references are equal when source, index and alternate flag all match, and the source is
	/// compared by reference.
	/// </summary>
	public bool IsEqualTo(ItemReference other)
	{
		if (other == null)
			return false;

		return other.Source == Source && other.Index == Index && other.IsAlternate == IsAlternate;
	}

	public override bool Equals(object obj)
	{
		return IsEqualTo(obj as ItemReference);
	}

	/// <summary>
	/// This hash uses the same three fields as IsEqualTo, so equal references always hash alike.
	/// </summary>
	public override int GetHashCode()
	{
		return this.Source.GetHashCode() ^ this.Index.GetHashCode() ^ this.IsAlternate.GetHashCode();
	}

	public static bool operator ==(ItemReference lhs, ItemReference rhs)
	{
		// Two nulls compare equal. A null on only one side is unequal, because IsEqualTo rejects a
		// null argument.
		if (lhs is null)
		{
			return rhs is null;
		}

		return lhs.IsEqualTo(rhs);
	}

	public static bool operator !=(ItemReference lhs, ItemReference rhs)
	{
		return !(lhs == rhs);
	}
}

public sealed class AppMenu : EditorMenu
{
	public AppMenu(Func<TextEditor> passwordDialogParent) : base(passwordDialogParent)
	{
		InitItems = MenuItems();
	}

	protected override string GetItemText(TemplateMenuItem item)
	{
		// Every template item's text is passed through FormatFunctionCalls before it is shown.
		return FormatFunctionCalls(base.GetItemText(item));
	}

	static MenuBase[] MenuItems()
	{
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

