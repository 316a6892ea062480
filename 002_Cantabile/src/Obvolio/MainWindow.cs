/*
 * Runs the application's main window: it builds the views and menu, ties application events to the
 * title bar and recent-file lists, and routes keyboard input and commands to the panels and the
 * audio engine. The constructor only wires handlers and defaults; OnStart must run next, because
 * it loads the saved settings, opens the window, starts the engine and picks the first set list
 * and song. Commands travel through a bubbling target: the focused view, then each superview, then
 * this window, whose GetCommandTarget(id) table hands known ids to panels and the rest to a
 * dispatcher, and last UnroutedCommandTarget. Most public properties are JSON settings that read
 * and write live panel state. The static Instance field shares this window with the rest of the
 * program.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Topten.GuiKit;
using Topten.GuiKit.Primitives;
using Obvolio.SetLists;
using Obvolio.Utils;
using Obvolio.Racks;
using System.ComponentModel;
using Topten.JsonKit;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Obvolio.Core;
using Obvolio.Dialogs;
using Obvolio.Options;
using Obvolio.Support;
using SkiaSharp;
using System.IO;
using Obvolio.Ports;
using System.Runtime.CompilerServices;
using Timer = Topten.GuiKit.Timer;
using Application = Topten.GuiKit.Application;
using FileDialog = Topten.GuiKit.FileDialog;

namespace Obvolio
{
	/// <summary>
	/// Main window, reached through the static Instance. As the drop handler it opens one dragged
	/// file, and before settings are written it raises SettingsWillSave. Its explicit
	/// command-target method routes command ids to panels, and its [Command] methods serve as the
	/// catch-all handlers.
	/// </summary>
	public class MainWindow : Window, DataTransfer.IDropHandler, IJsonWriting, IProvideCommandTarget
	{
		/// <summary>
		/// Fires once a second to refresh the environment's time-based variables. It is started in
		/// the constructor and stopped in OnDidClose.
		/// </summary>
		Timer _timer;
		/// <summary>
		/// Holds the suspend-prevention flags behind PreventPowerSuspend and PreventMonitorSuspend,
		/// and raises the suspend and resume events that stop and restart the engine.
		/// </summary>
		PowerControl _powerControl;
		/// <summary>
		/// Exists only while a delayed engine start is pending. It is disposed and nulled by its
		/// own tick, by UpdateNotifyIcon once the engine reports started, or by OnDidClose, so null
		/// means no start is waiting.
		/// </summary>
		Timer _engineStartTimer;


		/// <summary>
		/// Last link of the bubbling chain, after the window itself. It sends the four plain save
		/// commands to the racks container whatever has focus, so saving works even when no focused
		/// view handles it. Any other id yields null, which ends the chain.
		/// </summary>
		class UnroutedCommandTarget : IProvideCommandTarget
        {
            /// <summary>
            /// Reads the window through the static Instance because this nested class holds no
            /// reference to its owner.
            /// </summary>
            public ICommandTarget GetCommandTarget(string id)
            {
                switch (id)
                {
					case "file.save":
					case "file.saveAs":
					case "file.saveCopyAs":
					case "file.saveAsTemplate":
						return MainWindow.Instance.RacksContainer.GetCommandTarget(id);
                }
                return null;
            }
        }
        /// <summary>
        /// One shared instance, compared by reference in GetOuterContext to detect the end of the
        /// chain.
        /// </summary>
        UnroutedCommandTarget _unroutedCommandTarget = new UnroutedCommandTarget();

		/// <summary>
		/// Set in the constructor. The unrouted target and other code reach the window through it,
		/// so nothing may use it before a MainWindow has been built.
		/// </summary>
		public static MainWindow Instance;

		/// <summary>
		/// Wiring only: settings are not loaded here. Defaults set in this constructor, such as
		/// StartupSong and AutoSaveSongsFromMidi, can be overwritten when OnStart loads the
		/// settings into the object registered as "mainWindow". The view must be created before any
		/// property that dereferences _mainWindowView, such as the on-screen keyboard range, is
		/// set.
		/// </summary>
		public MainWindow()
		{
			// Icon
			if (Edition.Branding?.IconFile != null)
			{
				// A branding icon path is relative to the branding base directory, so it is joined
				// to that directory before it is loaded.
				SetIcon(Path.Combine(Edition.Branding.BaseDir, Edition.Branding.IconFile));
			}
			else
			{
				SetIcon(new Image("ObvolioIcon.png"));
			}

			// Starts as false so the saved setting decides. OnStart shows its one-time warning
			// only if the value is null after loading.
			AutoSaveSongsFromMidi = false;

			// Font
			if (!FontMapper.LoadPrivateFont(typeof(MainWindow).Assembly.GetManifestResourceStream("Obvolio.Resources.fontawesome.ttf")))
			{
				// The Win32 last-error code is logged as the only diagnostic for a failed font
				// load; startup continues without the font.
				Log.WriteError("Failed to load private font: {0}", Marshal.GetLastWin32Error());
			}

            // Window state from shell?
            if (Topten.GuiKit.Application.ShellRequestedWindowsState != null)
            {
				// A window state requested by the shell is applied first, so the command-line
				// switches below override it.
				WindowState = Topten.GuiKit.Application.ShellRequestedWindowsState.Value;
            }

			// Force maxmimized via command line
			if (CommandLine.Instance.ShowMaximized)
			{
                // Maximized is checked before minimized, so when both switches are given the
                // window ends up minimized.
                WindowState = WindowState.Maximized;
			}

			// Force minimized via command line
			if (CommandLine.Instance.ShowMinimized)
			{
				WindowState = WindowState.Minimized;
			}

			// Force theme
			ThemeName = "Dark";

			// Global instance
			Instance = this;

			// Register for settings
			ObvolioApp.Instance.RegisterSettingsRoot("mainWindow", this);

			// Quick Controller
			QuickController = new QuickController(ObvolioApp.Instance.Environment.VariableScope);

			// Capture keyboard initially just for bindings
			_keyboardBindingHook = new KeyboardHook();
			// System-wide hook that only fires PC keyboard bindings. It does not skip text fields,
			// so global bindings still fire while typing.
			_keyboardBindingHook.Filter = KeyboardBindingCaptureCallback;
			_keyboardBindingHook.Kind = KeyboardHookKind.System;
			_keyboardBindingHook.DisableInTextFields = false;
			// The hook stays disabled until the binding set reports, through
			// HasSystemKeyBindingsChanged, that at least one system-level binding exists.
			_keyboardBindingHook.Enabled = false;
			ObvolioApp.Instance.PCKeyboardBindings.HasSystemKeyBindingsChanged += delegate(bool any) { _keyboardBindingHook.Enabled = any; };
			_keyboardBindingHook.Enabled = false;

			// Capture keyboard for mouse input
			_keyboardCapture = new KeyboardHook();
			// Second hook, used to play the on-screen keyboard from the PC keyboard. It ignores
			// keys typed into text fields. Its Kind and Enabled state are later driven by the
			// KeyboardCaptureMode and KeyboardCaptured setters.
			_keyboardCapture.Filter = KeyboardCaptureCallback;
			_keyboardCapture.Kind = KeyboardHookKind.Application;
			_keyboardCapture.DisableInTextFields = true;

			// Resizeable
			Resizeable = true;
			CanMinimize = true;
			// The window can't shrink below 200 by 150. The 1000 by 600 start size holds only
			// until RestoreViewState applies a saved placement.
			MinimumSize = new Topten.GuiKit.Size(200, 150);
			Size = new Topten.GuiKit.Size(1000, 600);

			// Create the view
			Content = _mainWindowView = new MainWindowView();

			// Main menu
			_menuBarView = new MenuBarView {
				Menu = MainMenu.Create(),
			};
			((ViewHost)Client).MenuBarView = _menuBarView;

			// Global shortcut keys
			ShortcutKeys = new MainWindowShortcutKeys();

			// Init stuff
			ExternalTools = new List<ExternalTool>();
			// Default only; ResolveStartupSong later reads the loaded value.
			StartupSong = StartupSongKind.LastSong;

			// Update title
			UpdateTitle();

			// Setup OpenGL mode
			SetupOpenGLMode();


			// These setters write straight into the on-screen keyboard control, so they must run
			// after the view exists. Saved settings may replace them later.
			OnscreenKeyboardRangeMin = 0x15;
            OnscreenKeyboardRangeMax = 0x6C;


			// Handle managing shortcut keys in quick controller mode
			// Quick controller has multi-key input and so we have to intercept it all going into the shortcut key system.
			ShortcutKeys saveShortCutKeys = null;
			// The quick controller takes multi-key input, so while it is active the shortcut-key
			// set is parked in the captured local and ShortcutKeys is set to null. The null checks
			// stop a move between two active modes, such as Active to TextFilter, from overwriting
			// the parked set with null, and stop a move between two inactive modes from restoring
			// twice.
			QuickController.ModeChanged += delegate() 
			{
				switch (QuickController.CurrentMode)
				{
					case QuickController.Mode.Active:
					case QuickController.Mode.ActiveStep:
					case QuickController.Mode.TextFilter:
						// Disable short cut keys
						if (saveShortCutKeys  == null)
						{
							saveShortCutKeys = ShortcutKeys;
							ShortcutKeys = null;
						}
						break;

					default:
						// Restore shortcut keys
						if (saveShortCutKeys != null)
						{
							ShortcutKeys = saveShortCutKeys;
							saveShortCutKeys = null;
						}
						break;
				}
			};

			// Setup drop handler
			_mainWindowView.DropHandler = this;
			// Only file lists are accepted; OnDragEnter narrows this further to one openable file.
			_mainWindowView.DropFormats = new string[]{
				DataTransfer.DataFormats.FileList,
			};



			// Interaction helper
			_commandDispatcher = new CommandDispatcher(this);

			// Setup callback for when the editing set list changes
			ObvolioApp.Instance.SetListNameChanged += delegate() {

				// Changing the set list name refreshes the title and puts the file at the head of
				// the recent set lists, using the file name the set list now has.
				UpdateTitle();

				// Add to MRU
				if (ObvolioApp.Instance.SetList != null)
					RecentSetLists.AddMRU(ObvolioApp.Instance.SetList.FileName);
			};

			// Setup callback for when a song changes
			ObvolioApp.Instance.SongNameChanged += delegate() {

				UpdateTitle();

				// Add to MRU
				if (ObvolioApp.Instance.Song != null)
					RecentSongs.AddMRU(ObvolioApp.Instance.Song.FileName);
			};

			// Setup callback for when the current recording set name changes
			ObvolioApp.Instance.RecordingSetNameChanged += delegate() {

				// Recording sets go into the recent list only when a single global recording set
				// is in use and the set is not an automatically created one. OnStart reopens the
				// first entry of this list.
				UpdateTitle();

				// Add to MRU
				if (!UsePerSongRecordingSet && ObvolioApp.Instance.RecordingSet != null && !ObvolioApp.Instance.RecordingSet.IsAutoRecSet)
				{
					RecentRecordingSets.AddMRU(ObvolioApp.Instance.RecordingSet.FileName);
				}
			};


			// Setup callback for when a song changes
			ObvolioApp.Instance.SongChanged += delegate(Song oldSong) 
			{
				// Update active object
				ActiveObject = null;

				// Unhook from song state change notifications
				if (oldSong != null)
				{
					// The old song is unhooked before the new one is hooked, so the title never
					// reacts to a song that has been replaced.
					oldSong.CurrentStateChanged -= OnCurrentSongStateChanged;
					oldSong.ModifiedChanged -= UpdateTitle;
				}

				// Hook into any new song
				if (ObvolioApp.Instance.Song != null)
				{
					ObvolioApp.Instance.Song.CurrentStateChanged += OnCurrentSongStateChanged;
					ObvolioApp.Instance.Song.ModifiedChanged += UpdateTitle;
				}

				// Let the rack view know about the change
				_mainWindowView.RacksContainer.ShowSong(ObvolioApp.Instance.Song);

				// Let the metronome panel know about the change
				_mainWindowView.MetronomePanel.Song = ObvolioApp.Instance.Song;

				// Let the keyboard know about the change
				_mainWindowView.KeyboardPanel.Song = ObvolioApp.Instance.Song;

				// Hide the transpose window
				TransposeDialog.HideDialog();
			};

			// Setup callback for when the current set list changes
			ObvolioApp.Instance.SetListChanged += delegate(SetList oldSetList) 
			{
				// Unhook
				if (oldSetList != null)
				{
					// Same unhook-then-hook pattern as for songs. OnLoadSong is the hook through
					// which a set list asks the window to load a song, so the window's save prompt
					// runs on every set-list driven switch.
					oldSetList.CurrentSongChanged -= OnCurrentSongChanged;
					oldSetList.LoadSong -= OnLoadSong;
					oldSetList.ModifiedChanged -= UpdateTitle;
				}

				// Hook
				if (ObvolioApp.Instance.SetList != null)
				{
					ObvolioApp.Instance.SetList.CurrentSongChanged += OnCurrentSongChanged;
					ObvolioApp.Instance.SetList.LoadSong += OnLoadSong;
					ObvolioApp.Instance.SetList.ModifiedChanged += UpdateTitle;
				}

				// Update title
				UpdateTitle();
			};


			// To proper links with various parts of the app

			// Provide the selected raw UI object
			ObvolioApp.Instance.ProvideSelectedObject = () =>
			{
				// The preset navigation commands and other selection-based features read the
				// active object through this provider.
				return ActiveObject;
			};

            // Provide list of available commands
            ObvolioApp.Instance.ProvideCommandList = CommandList.Instance.ProvideCommandList;


            // Bubbling order: the focused view as the context, then each Superview until the main
            // view or null is reached, then this window, then the unrouted target, then stop. For
            // example, a focused rack panel passes to its container and so on up to
            // _mainWindowView, then to the window's GetCommandTarget(id) table, and finally to the
            // file-save fallbacks.
            _bubbleTarget = new BubblingCommandTarget<object>()
            {
                // Given a context object, find the next view in the view hierarchy
                GetContext = () =>
                {
                    return _mainWindowView.InactiveFocusedView;
                },

                // Bubble to containing views, then the window, then the unrouted target
                GetOuterContext = (v) =>
                {
                    if (v == _unroutedCommandTarget)
                        return null;

                    if (v == this)
                        return _unroutedCommandTarget;

                    if (v == _mainWindowView || v == null)
                        return this;

                    return ((View)v).Superview;
                }
            };

			// Setup shell command handlers
			ObvolioApp.Instance.ShellServer.OnActivateInstance = () =>{
                // A second launch asks this instance to come to the front or to open a document
                // instead of starting another copy.
                Activate();
			};
			ObvolioApp.Instance.ShellServer.OnOpenDocument = (filename) => {
				OpenFile(filename);
			};


			// Delayed load popup and posted callbacks
			bool pendingPostedCallback = false;
			// Delayed loads show a popup whose completion calls back into the application to
			// finish the delayed load.
			ObvolioApp.Instance.ShowLoadPopup = text => DelayedLoadPopup.Show(text, ObvolioApp.Instance.CompleteDelayLoad);
			// Each post sets the flag and queues a UI callback that runs the application's pending
			// posted callbacks while the flag is set.
			ObvolioApp.Instance.PostCallback = () =>
			{
				pendingPostedCallback = true;
				PostedCallback.Invoke(() =>
				{
					if (pendingPostedCallback)
					{
						ObvolioApp.Instance.CompletePostedCallbacks();
					}
				});

			};

			// Show plugin editor handler
			ObvolioApp.Instance.OpenPluginEditorHandler = (plugin, paramEditor, docked, activate) =>
			{
				// Get the plugin host
				var ph = plugin.PluginHost;
				// A plugin without a host cannot show either editor, so the request is ignored.
				if (ph == null)
					return;

				// Force param editor if no GUI available
				if (!plugin.PluginHost.HasEditor)
					paramEditor = true;

				// Open param editor?
				if (paramEditor && ph.ParameterEditor != null)
				{
					// An open parameter editor is reused: it is brought forward only when
					// activation is asked for, and no second editor is ever made here.
					if (activate)
						ph.ParameterEditor.Activate();
					return;
				}

				// Open GUI editor
				else if (!paramEditor && ph.GuiEditor!=null)
				{
					// Different docked mode requested, close it to force it to be reopened in the new mode
					if (docked != plugin.GuiEditorDocked)
					{
						// The open GUI editor is in the other docked mode, so it is closed and the
						// code below reopens it in the requested mode.
						ph.GuiEditor.Close();
					}
					else
					{
						// Same mode with activation brings the existing editor forward. Same mode
						// without activation falls through and opens the editor again, docked or
						// as a popup.
						if (activate)
						{
							ph.GuiEditor.Activate();
							return;
						}
					}
				}


				// Got docked open request?
				if (!paramEditor && docked)
				{
					// A docked GUI editor lives as a view in the song panel, not as a separate
					// window.
					SongPanel.AddPluginView(plugin, activate);
					return;
				}

				// Create the popup...
				PluginEditorDialog.Create(plugin, paramEditor);
			};


			// Setup MIDI Assignment handlers
			Obvolio.Racks.MidiRoute.LearnKeyRange = (MidiRoute route) =>
			{
				// The learn popups get the route or song to adjust; no further wiring is done
				// here.
				new LearnKeyRangePopup(route);
			};

			Obvolio.Racks.MidiRoute.LearnTranspose = (MidiRoute route) =>
			{
				new LearnTransposePopup(route);
			};

			Obvolio.Racks.Song.LearnTranspose = () =>
			{
				new LearnGlobalTransposePopup();
			};

			// Update time based variables once a second
			_timer = new Timer(1, t =>
			{
				ObvolioApp.Instance.Environment.UpdateTimeBasedVariables();
			});
			_timer.Start();

			// Quick controller text entry
			QuickController.AssignValue = AssignQuickControllerText;

			// External binding targets
			ObvolioApp.Instance.ExternalBindingTargets = new List<IBindingClass>()
			{
				new ViewBindingClass(),
				new NavigationBindingClass(),
			};

			// Tempo indicator
			ObvolioApp.Instance.TempoIndicator = TempoIndicator;

			// Default tooltips mode
			TooltipsMode = TooltipsMode.FullDescription;

			// Power control
			_powerControl = new PowerControl(Translation.T("Obvolio is configured to prevent power suspend"));
			// Suspend stops a running engine, and resume restarts it only if suspend stopped it
			// (see OnPowerSuspend and OnPowerResume).
			_powerControl.OnPowerResume += OnPowerResume;
			_powerControl.OnPowerSuspend += OnPowerSuspend;

			// Invoke GUI commands from bindings
			Binding.InvokeGuiCommand = (cmd) =>
			{
				// Bindings may invoke GUI commands only while the window is enabled. The command
				// is checked with IsCommandEnabled and run through the same bubbling chain as menu
				// commands, after the window is activated. A disabled command, a disabled window
				// or any exception gives false, so the binding system sees the command as not run.
				try
				{
					if (!Enabled)
						return false;

					if (BubbleTarget.IsCommandEnabled(cmd))
					{
						Activate();
						BubbleTarget.ExecuteCommand(cmd);
						return true;
					}

					return false;
				}
				catch (Exception)
				{
					return false;
				}
			};

			// Update the notify icon when busy
			BusyState.Changed += (bool busy) =>
			{
				// The tray icon has busy variants of its images, so it is refreshed whenever the
				// busy state flips.
				UpdateNotifyIcon();
			};

			// Update the notify icon when the engine starts/stops
			ObvolioApp.Instance.Environment.StartedStateChange += UpdateNotifyIcon;
		}


		// Respond to current song state change notifications
		void OnCurrentSongStateChanged(State s)
		{
			// The title includes the current state's name, so every state change rebuilds it.
			UpdateTitle();
		}

		// Respond to a set list switching to a different song
		bool OnLoadSong(SwitchSongReason reason, SetListSong s, string state)
		{
			try
			{
				// Prompt to save current song changes
				if (Song!=null && Song.FileName != s.SongFile && !PromptSaveSongChanges(reason))
					return false;

				// Load the song
				return ObvolioApp.Instance.OpenSong(s.SongFile, state);
			}
			catch (Exception x)
			{
				MessageBox.Error(x.Message);
				return false;
			}
		}

		// Respond to set list current song changing
		void OnCurrentSongChanged(int index, SetListEntry s)
		{
			// Update title
			UpdateTitle();
		}

		/// <summary>
		/// Every command lookup on the window starts at the bubbling target, never directly at the
		/// window's own table.
		/// </summary>
		public override ICommandTarget GetCommandTarget()
		{
			// Default to the client target
			return _bubbleTarget;
		}

		// Keyboard capture callback
		protected override bool OnPreviewGlobalKeyEvent(Key key)
		{
			// Try to fire key bindings
			if (key.Token != 0 && key.EventKind != KeyEventKind.Char)
            {
				if (ObvolioApp.Instance.PCKeyboardBindings.Fire(
						key.EventKind == KeyEventKind.Down ? PCKeyboardBinding.KeyKind.TypingCaptureKeyDown : PCKeyboardBinding.KeyKind.TypingCaptureKeyUp,
						key.Token))
				{
					return true;
				}
            }

			return base.OnPreviewGlobalKeyEvent(key);
		}

		/// <summary>
		/// Ordered chain: normal key bindings, then on-screen keyboard capture in MainWindow mode,
		/// then the quick controller, then the on-screen keyboard when it has focus, then default
		/// handling. Moving a step changes who wins a key; for example, a bound key never reaches
		/// the quick controller.
		/// </summary>
		protected override bool OnPreviewKeyEvent(Key key)
		{
			// Try to fire key bindings
			if (key.Token != 0 && key.EventKind != KeyEventKind.Char)
			{
				if (ObvolioApp.Instance.PCKeyboardBindings.Fire(
						key.EventKind == KeyEventKind.Down ? PCKeyboardBinding.KeyKind.KeyDown : PCKeyboardBinding.KeyKind.KeyUp,
						key.Token))
				{
					return true;
				}
			}

			// Capturing keyboard?
			if (KeyboardCaptured && _keyboardCaptureMode == KeyboardCaptureMode.MainWindow && _mainWindowView.KeyboardPanel.Keyboard.HandleKeyEvent(key, true))
			{
				return true;
			}

			// Let quick controller see it
			QuickController.OnKeyEvent(key);

			// If quick controller handled it, we're done
			if (key.IsCancelled)
				return true;

			// Has the on-screen keyboard got focus?
			if (KeyboardPanel.Keyboard.ActiveFocusPresence!=Presence.Absent && _mainWindowView.KeyboardPanel.Keyboard.HandleKeyEvent(key, false))
			{
				return true;
			}

			// Wasn't consumed
			return base.OnPreviewKeyEvent(key);
		}

		/// <summary>
		/// Walks from the focused view outward and returns the first non-null context a view
		/// provides. The shortcut table is matched against it, so the same key can mean different
		/// commands in different panels. With no provider the base context is used.
		/// </summary>
		public override String GetShortcutKeyContext()
		{
			for (View view = _mainWindowView.ActiveFocusedView; view != null; view = view.Superview)
			{
				IProvideCommandContext provider = view as IProvideCommandContext;
				if (provider != null)
				{
					string context = provider.GetCommandContext();
					if (context != null)
						return context;
				}
			}
			return base.GetShortcutKeyContext();
		}


		/// <summary>
		/// Editing and navigation keys stay with normal UI handling; both keyboard hooks return
		/// false for them, so they are never captured or swallowed by system bindings.
		/// </summary>
		static bool IsUncapturableKey(int keycode)
		{
            switch (keycode)
            {
				case 8:		// Backspace
				case 9:		// Tab
				case 13:	// Enter
				case 27:	// Escape
				case 32:	// Space
				case 33:	// Page Up
				case 34:	// Page Down
				case 35:	// End
				case 36:	// Home
                case 37:	// Left
                case 38:	// Up
                case 39:	// Right
                case 40:	// Down
					return true;
            }
			return false;
		}

        /// <summary>
        /// Filter for the system-wide binding hook. It returns true, consuming the key, only when a
        /// binding actually fired. SuppressKeyBindings turns it off without unhooking.
        /// </summary>
        bool KeyboardBindingCaptureCallback(Key key)
		{
			// Key bindings suppressed?
			if (SuppressKeyBindings)
				return false;

			// Ignore uncapturable keys
			if (IsUncapturableKey(key.KeyCode))
				return false;

			// Try to fire key bindings
			if (key.Token != 0 && key.EventKind != KeyEventKind.Char)
			{
				if (ObvolioApp.Instance.PCKeyboardBindings.Fire(
						key.EventKind == KeyEventKind.Down ? PCKeyboardBinding.KeyKind.SystemKeyDown : PCKeyboardBinding.KeyKind.SystemKeyUp,
						key.Token))
				{
					return true;
				}
			}

			// Done
			return false;
		}


		// Quick controller
        [JsonAttribute("quickController", KeepInstance = true)]
		public QuickController QuickController { get; private set; }

		// Keyboard capture mode
		[JsonAttribute("keyboardCaptureMode")]
        public KeyboardCaptureMode KeyboardCaptureMode
		{
			get { return _keyboardCaptureMode; }
			// Each mode sets the hook kind and, except MainWindow, also its Enabled state.
			// Application and SystemCapturable are always enabled, System follows
			// KeyboardCaptured, and MainWindow keeps the existing Enabled value because
			// OnPreviewKeyEvent handles that mode. The setter runs even when the value is
			// unchanged.
			set
			{
                _keyboardCaptureMode = value;
				switch (_keyboardCaptureMode)
				{
					case KeyboardCaptureMode.MainWindow:
						_keyboardCapture.Kind = KeyboardHookKind.SingleWindow;
						break;

					case KeyboardCaptureMode.Application:
						_keyboardCapture.Kind = KeyboardHookKind.Application;
						_keyboardCapture.Enabled = true;
						break;

					case KeyboardCaptureMode.System:
						_keyboardCapture.Kind = KeyboardHookKind.System;
						_keyboardCapture.Enabled = _keyboardCaptured;
						break;

					case KeyboardCaptureMode.SystemCapturable:
						_keyboardCapture.Kind = KeyboardHookKind.System;
						_keyboardCapture.Enabled = true;
						break;
				}
			}
		}
		KeyboardCaptureMode _keyboardCaptureMode;

		// On/off switch
		public bool KeyboardCaptured
		{
			get { return _keyboardCaptured; }
			set
			{
				// Acts only on a real change. Only System mode ties the hook to this flag; the
				// other modes leave the hook as the mode setter left it. Listeners such as the
				// toolbar hear about it through KeyboardCapturedChanged.
				if (_keyboardCaptured != value)
				{
					_keyboardCaptured = value;

					// Update system keyboard hook based on mode
					if (_keyboardCaptureMode == KeyboardCaptureMode.System)
						_keyboardCapture.Enabled = value;

					if (KeyboardCapturedChanged != null)
						KeyboardCapturedChanged();
				}
			}
		}
		bool _keyboardCaptured;
		public event Action KeyboardCapturedChanged;

		KeyboardHook _keyboardCapture;
		KeyboardHook _keyboardBindingHook;

		// Main window view instance
		MainWindowView _mainWindowView;

		// Main menu
		MenuBarView _menuBarView;

		/// <summary>
		/// Explicit routing table reached when bubbling arrives at the window. Known ids go to the
		/// panel that owns them. Song-or-rack commands get null while the set list grid covers the
		/// racks. State commands are routed only in editions with the Layout feature; otherwise
		/// they fall through to the dispatcher. Ids starting with "timeline|" open the timeline
		/// first, and anything else goes to the dispatcher.
		/// </summary>
		ICommandTarget IProvideCommandTarget.GetCommandTarget(string id)
		{

			switch (id)
			{
				case "insert.LearnBinding":
				case "insert.Binding":
				case "insert.mediaPlayer":
				case "insert.embeddedRack":
				case "insert.existingRack":
				case "insert.newRack":
				case "insert.plugin":
				case "insert.showNote":
				case "file.saveSongOrRack":
				case "file.saveSongOrRackAs":
				case "file.saveSongOrRackCopyAs":
				case "file.songOrRackOptions":
				case "file.revertSongOrRack":
					// With the set list grid visible the window offers no target for these rack
					// editing and saving commands, so they don't act on a hidden rack view.
					if (_mainWindowView.SetListGridVisible)
						return null;
					return _mainWindowView.RacksContainer.GetCommandTarget(id);

				case "file.openRecordingSet":
				case "file.newRecordingSet":
				case "file.saveRecordingSetAs":
				case "file.recordingSetSettings":
					return _mainWindowView.SidePanel.RecordingsPanel.GetCommandTarget(id);


				case "control.nextStateInstant":
				case "control.previousStateInstant":
				case "control.firstStateInstant":
				case "control.lastStateInstant":
				case "control.nextState":
				case "control.previousState":
				case "control.firstState":
				case "control.lastState":
				case "view.showNotes":
				case "view.Main":
				case "view.Bindings":
				case "view.routingViewWiring":
				case "view.routingViewTable":
				case "view.toggleRoutingView":
					return _mainWindowView.RacksContainer.GetCommandTarget(id);

				case "state.new":
				case "state.newLinkedClone":
				case "state.unlinkClone":
				case "state.edit":
				case "state.update":
				case "state.delete":
				case "state.reset":
				case "state.locked":
				case "state.lockAll":
				case "state.unlockAll":
					if (Edition.Has(Feature.Layout))
						return _mainWindowView.SidePanel.StatesPanel.GetCommandTarget(id);
					break;

				case "file.saveSetList":
				case "file.saveSetListAs":
				case "file.saveSetListCopyAs":
				case "file.saveSetListAsTemplate":
				case "file.revertSetList":
				case "file.addCurrentSongToSetList":
				case "file.addSongsToSetList":
				case "file.addSongsToSetListBrowse":
				case "file.addBreakToSetList":
				case "file.addBreakToEndOfSetList":
				case "file.importSongsFromSetList":
				case "file.newSetList":
				case "tools.verifySetList":
				case "tools.printableSetList":
				case "tools.preloadSetList":
					return _mainWindowView.SidePanel.SetListPanel.GetCommandTarget(id);

				case "edit.KeyRanges":
				case "view.onscreenKeyboard":
				case "view.hideOnscreenKeyboard":
				case "view.toggleOnscreenKeyboard":
				case "view.compactOnscreenKeyboard":
				case "view.onscreenKeyboardShowMidiNoteNumber":
					return _mainWindowView.KeyboardPanel.GetCommandTarget(id);
			}

			// Route timeline attribute settings command stuff to the timeline
			if (id.StartsWith("timeline|"))
			{
				// The timeline panel is shown before it is asked for a target, so its attribute
				// commands act on a visible panel.
				onShowTimeline();
				return ((IProvideCommandTarget)_mainWindowView.TimelinePanel).GetCommandTarget(id);
			}

			// The dispatcher was built over this window, so unmatched ids end at the window's own
			// [Command] and [CommandState] methods.
			return _commandDispatcher;
		}

		BubblingCommandTarget<object> _bubbleTarget;

		public ICommandTarget BubbleTarget { get { return _bubbleTarget; } }

		CommandDispatcher _commandDispatcher;
        /// <summary>
        /// Read only by KeyboardBindingCaptureCallback, so it silences system-wide bindings but not
        /// the key bindings in the preview handlers.
        /// </summary>
        public bool SuppressKeyBindings;

        public bool RestartNeeded { get; set; }

        /// <summary>
        /// Startup sequence, run once after construction. The order matters: settings load before
        /// defaults are checked and hotkeys upgraded, the window opens before plugins get its
        /// handle, the engine starts before the set list and song load, and a song is guaranteed
        /// before the recording set and startup tools run. Crash-recovery flags can skip settings,
        /// engine start, plugin rescans and song reloads.
        /// </summary>
        public void OnStart()
		{
            // Load settings for plugins
            if (!CrashCheckDialog.DontReloadSettings)
            {
                // Load settings from previous session
                ObvolioApp.Instance.LoadSettings();

                // Update settings
                ControllerBar.UpgradeSettings();

                // Was live mode set on the command line
                if (CommandLine.Instance.LiveMode)
                    _liveMode = true;

                // Restore view state
                RestoreViewState();

                // Let toolbar know about live mode state
                _mainWindowView.Toolbar.LiveModeChanged(_liveMode);
                // The toolbar shows pointer lock as three states (off, off once, on), read from
                // PointerLockState.
                _mainWindowView.Toolbar.PointerLockChanged(PointerLockState);

                // Slider settings
                Slider.MouseWheelMode = ObvolioApp.Instance.MouseWheelMode;
                // The mouse-wheel mode is global on the slider and knob classes, so it is copied
                // from the loaded settings once at startup.
                Knob.MouseWheelMode = ObvolioApp.Instance.MouseWheelMode;
            }

            // If none received from settings, check out the environment
            if (ObvolioApp.Instance.LastRunVersion == null || ObvolioApp.Instance.Environment.AudioDriverSpec == null || ObvolioApp.Instance.Environment.AudioDriverSpec.Key == null)
            {
                // Initialize some defaults
                ObvolioApp.Instance.Environment.CreateDefaults();

                // Show the options dialog
                OptionsDialog.Show(null, true);
            }

            // Upgrade hotkeys
            UpgradeHotKeys();

            // Show performance warning
            ShowPerformanceWarnings();

            // Show a warning if the user hasn't set the Audio Engine behaviour mode
            if (AutoSaveSongsFromMidi == null)
            {
                // Set before the warning so the next settings save stores false and the warning
                // shows only once.
                AutoSaveSongsFromMidi = false;

                MessageBox.Warning(Translation.T("Obvolio no longer prompts to save song files when switching via MIDI or via the Network API.\n\nThe default option of NOT SAVING has been selected, however if you prefer songs to be saved in this situation adjust this setting:\n\nSave Songs when switching via MIDI/Network -> Yes/No\n\non the General Page in Options."));
            }

            // Need to open before showing plugin editors
            Open();

			// Setup plugins
			ObvolioApp.Instance.Environment.Engine.AsioSysRef = Handle;

            // Calculate delay before starting engine
            int delay = CommandLine.Instance.EngineStartDelay;

            // Disable engine start following crash
            if (CrashCheckDialog.DontStartAudioEngine)
                delay = -1;

            // Load and start everything
            ObvolioApp.Instance.Start(delay == 0, CrashCheckDialog.DontRescanPlugins);

            // Start the audio engine after a delay?
            if (delay > 0)
            {
    			// The tick starts the engine, then disposes the timer and clears the field so
    			// UpdateNotifyIcon and OnDidClose see nothing pending.
    			_engineStartTimer = new Timer(delay / 1000.0, t =>
	    		{
				    ObvolioApp.Instance.StartEngine();
				    if (_engineStartTimer != null)
				    {
					    _engineStartTimer.Dispose();
					    _engineStartTimer = null;
				    }
			    });
			    _engineStartTimer.Start();
            }

            // Get the name of the file to open on start-up
            string set_list = ResolveStartupSetList();
			// A set list that fails to open is replaced by a new empty one before the error shows,
			// so a set list always exists after this block.
			if (!String.IsNullOrEmpty(set_list))
			{
				try
				{
					ObvolioApp.Instance.OpenSetList(set_list);
				}
				catch (Exception x)
				{
                    // Failed to open set list so create a new one
					ObvolioApp.Instance.NewSetList(null);

					MessageBox.Error(x.Message);
				}
			}
			else
			{
				// No set list to reload: start with an empty one.
				ObvolioApp.Instance.NewSetList(null);
			}

            // If opening a set-list, ignore last-song state
            if (!String.IsNullOrEmpty(CommandLine.Instance.SetListFile) && String.IsNullOrEmpty(CommandLine.Instance.SongFile) && ObvolioApp.Instance.SetList != null)
            {
                // Load first song in the set-list
                ObvolioApp.Instance.SetList.LoadFirstSong(SwitchSongReason.ManualSwitch, DelayLoadMode.Smart);
            }
            else
            {
                // Get the name of the file to open on start-up
                string state = null;
                // Song resolution is skipped after a crash so a song that may have caused the
                // crash is not reloaded.
                string song = null;
                if (!CrashCheckDialog.DontReloadSong)
                {
                    song = ResolveStartupSong(out state);
                }



                // Open the song
                if (!String.IsNullOrEmpty(song))
                {
                    // OpenFile runs the save prompt and type dispatch. Passing the resolved state
                    // lets a command-line state select the song's state.
                    OpenFile(song, state);
                }
                else if (ObvolioApp.Instance.SetList != null)
                {
                    SetListSong setListSong;
                    // Reached only when no song file was resolved. FirstInSetList loads the first
                    // entry. CurrentInSetList looks up the entry by the saved name and loads it in
                    // its "(first)" state; when the name is no longer in the list nothing loads
                    // and the new-song fallback below applies.
                    switch (StartupSong)
                    {
                        case StartupSongKind.FirstInSetList:
                            ObvolioApp.Instance.SetList.LoadFirstSong(SwitchSongReason.ManualSwitch, DelayLoadMode.Smart);
                            break;

                        case StartupSongKind.CurrentInSetList:
                            setListSong = ObvolioApp.Instance.SetList.JustSongs.FirstOrDefault(x => x.Name == _lastSetListSong);
                            if (setListSong != null)
                            {
                                ObvolioApp.Instance.SetList.LoadSongDirect(SwitchSongReason.ManualSwitch, setListSong, "(first)");
                            }
                            break;
                    }
                }
            }

			// Must have a song
			if (ObvolioApp.Instance.Song == null)
			{
				// Whatever failed or was skipped above, startup ends with some song loaded.
				ObvolioApp.Instance.NewSong(null);
			}

            // Open last used recording set
            if (!UsePerSongRecordingSet && ObvolioApp.Instance.RecordingSet == null && _recentRecordingSets.Count > 0)
            {
				// Uses the first stored entry, read from the field without the missing-file
				// pruning that RecentRecordingSets performs.
				ObvolioApp.Instance.OpenRecordingSet(_recentRecordingSets[0], false);
            }

			// Run startup
			ExternalTools
				.Where(x => x.RunOnStartup)
				.ForEach(x => x.Invoke());

            // Check for updates
            UpdateService.Instance.DoAutomaticUpdateCheck();
		}

		/// <summary>
		/// Renames shortcut ids from older command names in one pass over the current set, then
		/// removes shortcuts bound to obsolete commands. For example, a key bound to
		/// "file.saveSong" ends up bound to "file.saveSongOrRack". Each lookup is a single step, so
		/// a renamed id is never renamed again. It runs at startup and after saved shortcuts are
		/// merged in.
		/// </summary>
		void UpgradeHotKeys()
		{
			// Move and rename hotkeys
			var replacements = new Dictionary<string, string>
			{
				{ "edit.pluginParameters", "edit.parameters" },
				{ "edit.pluginEditor", "edit.showEditor" },
				{ "edit.pluginAudioPorts", "edit.audioPorts" },
				{ "view.MidiAssignments", "view.Bindings" },
				{ "insert.MidiAssignment", "insert.Binding" },
				{ "insert.LearnMidiAssignment", "insert.LearnBinding" },
				{ "file.saveSong", "file.saveSongOrRack" },
				{ "file.openSong", "file.open" },
				{ "edit.incrementProgramNumber", "edit.incrementFine" },
				{ "edit.decrementProgramNumber", "edit.decrementFine" },
				{ "tools.invokeTrigger", "tools.invokeBinding" },
				{ "edit.updateState", "state.update" },
				{ "edit.createLinkedClone", "state.newLinkedClone" },
				{ "insert.State", "state.new" },
				{ "state.revert", "state.reset" },
				{ "global|control.play", "control.play" },
				{ "global|control.pause", "control.pause" },
				{ "global|control.stop", "control.stop" },
				{ "global|control.togglePlayStop", "control.togglePlayStop" },
				{ "global|control.togglePlayPause", "control.togglePlayPause" },
                { "global|view.togglePopups", "view.togglePopups" },
                { "global|view.closePopups", "view.closePopups" },
			};

			var obsolete = new HashSet<string>()
			{
				"view.triggers"
			};

			ShortcutKeys.ForEach(x =>
			{
				if (replacements.ContainsKey(x.id))
				{
					x.id = replacements[x.id];
				}
			}
			);

			// Remove any hot-keys that point to anything obsolete
			ShortcutKeys.RemoveAll(x => obsolete.Contains(x.id));
		}

        /// <summary>
        /// Warns when any listed debug flag is set or the profiler level is above 1. Headless runs
        /// never show it. For example, flags with only LogMidiIn set yield the header plus the
        /// single "Log MIDI In Events" line.
        /// </summary>
        void ShowPerformanceWarnings()
        {
            if (CommandLine.Instance.HeadlessMode)
                return;

            // Diagnostic flags were enabled
			bool profiler = ObvolioApp.Instance.Environment.ProfilerLevel > 1;
			var flags = ObvolioApp.Instance.DebugFlags;
			var debug_flags_enable = DebugFlags.VerboseLogging | DebugFlags.ConsoleLog | DebugFlags.LogVstTimeInfo | DebugFlags.LogVstMidiOut |
				DebugFlags.LogMidiIn | DebugFlags.LogMidiOut | DebugFlags.LogMidiDeviceScan | DebugFlags.LogMappings | DebugFlags.MidiInRecord;
			// Debug flags outside this mask don't trigger the warning.
			if ((flags & debug_flags_enable) == 0 && !profiler)
				return;

			// Build message
			var sb = new StringBuilder();
            sb.Append("The following diagnostic options can adversely affect performance and should be turned off when no longer needed\n\n");
			if (flags.HasFlag(DebugFlags.VerboseLogging))
				sb.Append("   • Verbose Logging\n");
			if (flags.HasFlag(DebugFlags.ConsoleLog))
				sb.Append("   • Console Logger\n");
			if (flags.HasFlag(DebugFlags.LogVstTimeInfo))
				sb.Append("   • Log VST Time Info\n");
			if (flags.HasFlag(DebugFlags.LogVstMidiOut))
				sb.Append("   • Log VST MIDI Events\n");
			if (flags.HasFlag(DebugFlags.LogMidiIn))
				sb.Append("   • Log MIDI In Events\n");
			if (flags.HasFlag(DebugFlags.LogMidiOut))
				sb.Append("   • Log MIDI Out Events\n");
			if (flags.HasFlag(DebugFlags.LogMidiDeviceScan))
				sb.Append("   • Log MIDI Device Scans\n");
			if (flags.HasFlag(DebugFlags.LogMappings))
				sb.Append("   • Log Bindings\n");
			if (flags.HasFlag(DebugFlags.MidiInRecord))
				sb.Append("   • MIDI In Port Recorder\n");
			if (profiler)
				sb.Append("   • Profiler Detail Level\n");

			MessageBox.Warning(sb.ToString());
		}


		// Resolve the song file to open
		string ResolveStartupSong(out string songState)
		{
			// On the command-line?
			string strFile = CommandLine.Instance.SongFile;
			if (!String.IsNullOrEmpty(strFile))
			{
				songState = CommandLine.Instance.SongState;
				return strFile;
			}

			songState = null;

			// Use start-up song settings
			switch (StartupSong)
			{
				case StartupSongKind.LastSong:
					return _lastSong;

				case StartupSongKind.SpecifiedSong:
					if (!String.IsNullOrEmpty(StartupSongFile))
						return StartupSongFile;
					break;

				case StartupSongKind.PromptLastSong:
					// Reads the stored recent list directly, so a file that has since gone missing
					// can still be offered.
					if (_recentSongs.Count > 0)
					{
						if (CommandLine.Instance.HeadlessMode)
							return _recentSongs[0];
						else if (MessageBox.PromptYesNo(String.Format(Translation.T("{0}\n\nDo you want to open this song?"), _recentSongs[0])))
							return _recentSongs[0];
					}
					break;
			}

			return null;
		}

		/// <summary>
		/// Returns null to make OnStart create a new set list. A crash-recovery "don't reload" also
		/// blocks the set list; a command-line set list overrides DontReloadSetList; and with
		/// PromptReloadSetList set, declining the prompt blocks the saved set list.
		/// </summary>
		string ResolveStartupSetList()
		{
            if (CrashCheckDialog.DontReloadSong)
                return null;

            // On the command line?
            string strFile = CommandLine.Instance.SetListFile;
			if (!String.IsNullOrEmpty(strFile))
				return strFile;

            // Don't reload set lists?
            if (DontReloadSetList)
                return null;

			if (_lastSetList != null && PromptReloadSetList && !MessageBox.PromptYesNo(string.Format("Do you want to reload this set list?\n\n{0}", _lastSetList)))
				return null;

			return _lastSetList;
		}


		/// <summary>
		/// The restart flag is taken at entry and put back only if every check passes, so a
		/// cancelled close also cancels a pending restart. A restart skips the "exit?" prompt, but
		/// unsaved song and set-list changes are still checked in that order.
		/// </summary>
		public override bool CanClose()
		{
			bool restart = _restart;
			_restart = false;

			// Confirm...
			if (!restart && PromptBeforeExit && !CommandLine.Instance.HeadlessMode && !MessageBox.PromptYesNo(Translation.T("Are you sure you want to exit?")))
				return false;

			// Check for changes
			if (!PromptSaveSongChanges(SwitchSongReason.ManualSwitch))
				return false;

			// Check set list
			if (Edition.Has(Feature.SetLists) && !_mainWindowView.SidePanel.SetListPanel.CommandHandler.PromptSaveSetListChanges())
				return false;

			_restart = restart;

			return base.CanClose();
		}

		/// <summary>
		/// Builds the title as edition and bitness, optional licensee and config in parentheses,
		/// then " - set list", " - song title" and " - state", with " •" after any modified item.
		/// For example, a modified set list "Gig" with song "Intro" in state "Verse" gives "... -
		/// Gig • - Intro - Verse". In full screen the menu bar shows the same tail without its
		/// leading " - ", and the tray tooltip copies the whole title.
		/// </summary>
		void UpdateTitle()
		{
			string md;

			// Construct title
			md = String.Format("{0} ({1})", Edition.ApplicationEditionName, System.Environment.Is64BitProcess ? "x64" : "x86");
			if (!String.IsNullOrEmpty(Program.LicenseeSecuredCheck))
				md += String.Format(" ({0})", Program.LicenseeSecuredCheck);
			if (!String.IsNullOrEmpty(ObvolioApp.Instance.Config))
				md += String.Format(" ({0})", ObvolioApp.Instance.Config);

			// SetList / title / state
			string strTitle = "";

			// A set list that was never saved has no file name and is left out of the title.
			if (SetList!=null && !String.IsNullOrEmpty(SetList.FileName))
			{
				strTitle += " - ";
				strTitle += Path.GetFileNameWithoutExtension(SetList.FileName);
				if (SetList.Modified)
					strTitle += " •";
			}

			Song song = ObvolioApp.Instance.Song;
			if (song != null)
			{
				strTitle += " - ";
				strTitle += song.Title;
				if (song.Modified)
					strTitle += " •";

				if (song.CurrentState!=null)
				{
					strTitle += " - ";
					strTitle += song.CurrentState.Name;
				}
			}

            Title = md + strTitle;

            // Update the title in the menu bar used in full screen
            if (FullScreen)
            {
                // A tail longer than three characters holds more than the leading separator, which
                // Substring(3) removes.
                if (strTitle.Length > 3)
                {
                    _menuBarView.Title = strTitle.Substring(3);
                }
                else
                {
                    _menuBarView.Title = null;
                }
            }
            else
            {
                _menuBarView.Title = null;
            }


			// Update notify icon tooltip
			if (_notifyIcon!=null)
				_notifyIcon.Tooltip = Title;
		}

        /// <summary>
        /// Apart from the icon, this also cancels a pending delayed engine start once the engine is
        /// running, such as after a manual start during the delay. The icon exists only while
        /// ShowTrayIcon is on and theme data has loaded; it is created on first need and picks one
        /// of four images from engine running and busy.
        /// </summary>
        void UpdateNotifyIcon()
        {
            // Stop the engine start timer?
            if (ObvolioApp.Instance.Environment.IsStarted && _engineStartTimer != null)
            {
                _engineStartTimer.Dispose();
                _engineStartTimer = null;
            }

            // Remove it
            if (!ShowTrayIcon || _notifyIconThemeData == null)
            {
                if (_notifyIcon != null)
                {
                    _notifyIcon.Dispose();
                    _notifyIcon = null;
                }
                return;
            }

            // Create it
            if (_notifyIcon == null)
            {
                _notifyIcon = new NotifyIcon();
                _notifyIcon.Interact = OnNotifyIconEvent;
            }

            // Engine running?
            if (ObvolioApp.Instance.Environment.IsStarted)
            {
                _notifyIcon.Icon = BusyState.IsBusy ? _notifyIconThemeData.IconBusy : _notifyIconThemeData.IconRunning;
            }
            else
            {
                _notifyIcon.Icon = BusyState.IsBusy ? _notifyIconThemeData.IconStoppedBusy : _notifyIconThemeData.IconStopped;
            }
        }

        /// <summary>
        /// Colours are finalized before the base open so the first paint uses them; focus goes to
        /// the content area afterwards.
        /// </summary>
        protected override void OnWillOpen()
        {
			// Color setup
			BasicColors.FinalizeColors();

            // Default behaviour
            base.OnWillOpen();

            // Set initial focus to content area
            _mainWindowView.ContentTakeFocus(false);
        }

        /// <summary>
        /// Runs while busy. Modeless windows close first, then the view state is captured and
        /// settings are saved while the song, set list and recording set are still open, because
        /// the LastSong and LastSetList getters read the live objects and would save null after the
        /// closes. The engine stops last.
        /// </summary>
        protected override void OnWillClose()
        {
            // Show busy
            using (BusyState.EnterSection())
            {
                // Close everything
                CloseModelessWindows();

                // Capture view state
                CaptureViewState();

                // Save settings
                ObvolioApp.Instance.SaveSettings();

                // Close song stuff
                ObvolioApp.Instance.CloseSong();
                ObvolioApp.Instance.CloseSetList();
                ObvolioApp.Instance.CloseRecordingSet();

                // Stop the engine and plugins
                ObvolioApp.Instance.Stop();
            }

            // Default behaviour
            base.OnWillClose();
        }

		/// <summary>
		/// Tears down what outlives the window: the pending engine start, the profiler window, both
		/// timers, both keyboard hooks, global cleanup and the tray icon.
		/// </summary>
		protected override void OnDidClose()
		{
            // Stop the engine start timer
            if (_engineStartTimer != null)
            {
                _engineStartTimer.Dispose();
                _engineStartTimer = null;
            }


            ProfilerWindow.Unpresent();

			// Stop various timers
			_timer.Stop();
			AnimationTimer.Stop();

			// Release
			_keyboardCapture.Dispose();
			_keyboardBindingHook.Dispose();

            // Do cleanup
            Program.DoFinalCleanup();

            // Get rid of taskbar icon
            if (_notifyIcon!=null)
            {
                _notifyIcon.Dispose();
                _notifyIcon = null;
            }

			// Base implementation
			base.OnDidClose();
		}


		// Respond to theme changes
		protected override void OnLoadTheme()
		{
			// The notify icon images come from the theme, so each theme load refreshes the icon;
			// before the first load UpdateNotifyIcon shows no icon.
			_notifyIconThemeData = Theme.GetClass<ThemeDataNotifyIcon>("NotifyIcon");

            UpdateNotifyIcon();

			// Base implementation
			base.OnLoadTheme();
		}


		// Taskbar Notification Icon
        class ThemeDataNotifyIcon
        {
			/// <summary>
			/// The four tray images, chosen by engine running or stopped and by busy or idle.
			/// </summary>
			public Image IconBusy;
			public Image IconRunning;
			public Image IconStopped;
			public Image IconStoppedBusy;
		}
		ThemeDataNotifyIcon _notifyIconThemeData;
		NotifyIcon _notifyIcon;
        /// <summary>
        /// Set only when suspend stopped a running engine, so resume restarts exactly what suspend
        /// stopped and not an engine the user had stopped.
        /// </summary>
        bool _engineStoppedOnPowerSuspend;

		/// <summary>
		/// A primary click restores and activates the window. A secondary click builds a context
		/// menu whose items carry command ids; clicking one runs that id through the bubbling
		/// target, so the menu obeys the same routing as the main menu.
		/// </summary>
		void OnNotifyIconEvent(PointerEvent ev, ScreenCoord position)
		{
			switch (ev)
			{
                // Double click notify icon to un-minimize the window
				case PointerEvent.PrimaryClick:
					WindowState = WindowState.Normal;
					Activate();
					break;

                // Right-click menu
				case PointerEvent.SecondaryClick:
					var m = new Menu(null)
					{
						InitItems = new MenuBase[]
						{
							new MenuItem(Translation.T("Open Obvolio")){
								Clicked = (mi) => {
                                    WindowState = WindowState.Normal;
                                    Activate();
								}
							},
							new MenuSeparator(),
							new MenuItem(Translation.T("&Run Audio Engine"), "tools.startStopEngine"),
							new MenuItem(Translation.T("&All Sounds Off"), "tools.allSoundsOff"),
							new MenuSeparator(),
							new MenuItem(Translation.T("E&xit"), "file.exit"),
						}
					};
					m.ContainedItemClicked = (mi) =>
					{
						BubbleTarget.ExecuteCommand(mi.Id);
					};
					_notifyIcon.TrackPopupMenu(m, position, PointerKind.Mouse);
					break;
			}
		}


        // Respond to power suspend
        protected void OnPowerSuspend()
        {
            // An engine that isn't running is left alone and the flag stays clear, so resume does
            // nothing.
            if (ObvolioApp.Instance.Environment.IsStarted)
            {
                Log.WriteLine("Power suspend - stopping engine");
                _engineStoppedOnPowerSuspend = true;
                ObvolioApp.Instance.StopEngine();
            }
        }

        // Respond to power resume
        protected void OnPowerResume()
        {
            // The restart waits the configured resume delay, in milliseconds converted to seconds
            // for the timer. The flag is cleared at once so a second resume before the timer fires
            // won't schedule another start.
            if (_engineStoppedOnPowerSuspend)
            {
                Log.WriteLine("Power resume - restarting engine");

                // Do a delayed start just to make sure everything is ready
                Timer.OneShot(ObvolioApp.Instance.DelayOnResume / 1000.0, () =>
                    ObvolioApp.Instance.StartEngine());

                _engineStoppedOnPowerSuspend = false;
            }
        }

		#region Open Files

		/// <summary>
		/// Decides what drag-and-drop accepts: songs always, racks and set lists only in editions
		/// with the matching feature. Recording sets and unknown types return false, even though
		/// OpenFile can open recording sets.
		/// </summary>
		public bool CanOpenFile(string filename)
		{
			// No file
			if (filename == null)
				return false;

			// Check file kind
			switch (Edition.ExtensionKind(filename))
			{
				case "obvoliosong":
					return true;

				case "obvoliorack":
					return Edition.Has(Feature.StandaloneRacks);

				case "obvoliosetlist":
					return Edition.Has(Feature.SetLists);
			}

			return false;
		}

		/// <summary>
		/// First settles unsaved work for the kind being opened (the song prompt for songs and
		/// racks, the set list prompt for set lists), then opens it. A refused prompt returns false
		/// before anything loads. Recording sets need no prompt. Types that are unknown or lacking
		/// the edition feature get an information message, and exceptions become an error box; both
		/// return false.
		/// </summary>
		public bool OpenFile(string filename, string state=null)
		{
			// No file
			if (filename == null)
				return false;

            var ext = Edition.ExtensionKind(filename);

			// If attempting to open a song or rack, ensure all edits are dealt with first
			switch (ext)
			{
				case "obvoliosong":
				case "obvoliorack":
					if (!PromptSaveSongChanges(SwitchSongReason.ManualSwitch))
						return false;
					break;

				case "obvoliosetlist":
					if (Edition.Has(Feature.SetLists) && !_mainWindowView.SidePanel.SetListPanel.CommandHandler.PromptSaveSetListChanges())
						return false;
					break;
			}

			try
			{
				switch (ext)
				{
					case "obvoliosong":
						// Load the song
                        return ObvolioApp.Instance.OpenSong(filename, state);

                    case "obvoliorack":
						if (Edition.Has(Feature.StandaloneRacks))
						{
							// Create a song
							return ObvolioApp.Instance.OpenRackAsNewSong(filename);
						}
						break;

                    case "obvoliorecset":
						// Load recording set
						return ObvolioApp.Instance.OpenRecordingSet(filename, false);

					case "obvoliosetlist":
						if (Edition.Has(Feature.SetLists))
						{
							// Open the set list
							ObvolioApp.Instance.OpenSetList(filename);

							// Load the first song
							if (ObvolioApp.Instance.SetList != null)
							{
								// A set list opened from a file starts at its first song, loaded
								// through the set list's own song-switch path.
								ObvolioApp.Instance.SetList.LoadFirstSong(SwitchSongReason.ManualSwitch, DelayLoadMode.Smart);
							}
							return true;
						}
						break;

					// A file named exactly "ObvolioRecordingInfo.json" is also treated as a
					// recording set; the whole file name is compared, not just the extension.
					default:
						// Load recording set
						if (filename == "ObvolioRecordingInfo.json")
							return ObvolioApp.Instance.OpenRecordingSet(filename, false);
						break;
				}

				MessageBox.Information(String.Format(Translation.T("Don't know how to open files of type '{0}'."), Path.GetExtension(filename)));
				return false;
			}
			catch (Exception x)
			{
				MessageBox.Error(x.Message);
				return false;
			}
		}


		// Prompt if song needs saving
		public bool PromptSaveSongChanges(SwitchSongReason reason)
		{
			// Anything to do?
			if (ObvolioApp.Instance.Song == null)
				return true;

			// Modified?
			if (!ObvolioApp.Instance.Song.Modified)
				return true;

			// Loaded multiple times?
			if (!ObvolioApp.Instance.RackManager.IsLastReference(ObvolioApp.Instance.Song))
				return true;

			// Auto save?
			bool? autoSave = AutoSaveSongs;
			// Manual switches use AutoSaveSongs; MIDI and set-list switches each have their own
			// setting.
			switch (reason)
			{
				case SwitchSongReason.MidiCommand:
					autoSave = AutoSaveSongsFromMidi;
					break;
				case SwitchSongReason.SetListSwitch:
					autoSave = AutoSaveSongsFromSetList;
					break;
			}
			if (autoSave == null && CommandLine.Instance.HeadlessMode)
				autoSave = false;
			if (autoSave != null)
			{
				// Save disabled?
				if (autoSave == false)
					return true;

				// Save song...
				return SongSaveActions.SaveSong(ObvolioApp.Instance.Song);
			}

			switch (MessageBox.PromptYesNoCancel(String.Format(Translation.T("Do you want to save changes?\n\n{0}"), ObvolioApp.Instance.Song.Title)))
			{
				case MessageBox.Result.Yes:
					// Save song...
					return SongSaveActions.SaveSong(ObvolioApp.Instance.Song);

				case MessageBox.Result.No:
					// Clear modified, proceed
					ObvolioApp.Instance.Song.ClearModified();
					return true;

				default:
				case MessageBox.Result.Cancel:
					// User cancelled
                    ObvolioApp.Instance.SetListSongVariablesChanged();
                    ObvolioApp.Instance.StateVariablesChanged();
					return false;
			}
		}

		// Save all
		[Command("file.saveAll")]
		public void OnFileSaveAll()
		{
			try
			{
				// Save the current song
				if (!SongSaveActions.SaveSong(ObvolioApp.Instance.Song))
					return;

				// Save current set list
				var sl = ObvolioApp.Instance.SetList;
				if (sl != null && sl.Entries.Count > 0 && !_mainWindowView.SidePanel.SetListPanel.CommandHandler.SaveSetList())
					return;

				// Save background rack
				var br = ObvolioApp.Instance.BackgroundRack;
				if (br != null && !String.IsNullOrEmpty(br.FileName))
				{
					br.Save(br.FileName, true);
				}

                // Save inactive settings
                ObvolioApp.Instance.RackManager.SaveInactiveItems();
			}
			catch (Exception x)
			{
				Log.Exception("Error during save all", x);
				MessageBox.Error(x.Message);
			}
		}


		// Respond to drag'n'drop
		DataTransfer.DragAction DataTransfer.IDropHandler.OnDragEnter(DataTransfer.IDragOperation op)
		{
			// Check if can handle the data
			if (op.DataBundle.QueryFormat(DataTransfer.DataFormats.FileList))
			{
				// Save away the file name
				var filenames = op.DataBundle.GetData<DataTransfer.FileList>(DataTransfer.DataFormats.FileList);
				// Only a single file that CanOpenFile accepts is taken. Its name is kept because
				// OnDrop opens that stored name instead of reading the data again.
				if (filenames.Count == 1 && CanOpenFile(filenames[0]))
				{
					_dropFile = filenames[0];
					return DataTransfer.DragAction.Copy;
				}
			}

			return DataTransfer.DragAction.None;
		}

		// Just return copy action to acknowledge
		DataTransfer.DragAction DataTransfer.IDropHandler.OnDragOver(DataTransfer.IDragOperation op)
		{
			// Accepting is decided in OnDragEnter; this always answers Copy.
			return DataTransfer.DragAction.Copy;
		}

		void DataTransfer.IDropHandler.OnDragLeave()
		{
		}

		// Actually do the work
		bool DataTransfer.IDropHandler.OnDrop(DataTransfer.IDragOperation op)
		{
			// Opens the name remembered by OnDragEnter through the normal path, so unsaved-work
			// prompts still apply. The drop reports handled even if opening fails.
			OpenFile(_dropFile);
			return true;
		}


		string _dropFile;

		#endregion

		#region Settings Setters and Getters (for JSON)

        [JsonAttribute("lastSelectedOptionsPage")]
		public string LastSelectedOptionsPage { get; set; }

        [JsonAttribute("lockNewStates")]
		public bool LockNewStates { get; set; }

        [JsonAttribute("theme")]
		public string ThemeName { get; set; }

        [JsonAttribute("resourceFolder")]
        public string ResourceFolder { get; set; }

        /// <summary>
        /// Startup behaviour stored in settings. An unrecognized stored value loads as LastSong.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
        [JsonUnknown(StartupSongKind.LastSong)]
        public enum StartupSongKind
        {
            SpecifiedSong,
            NewSong,
            LastSong,
            PromptLastSong,
            FirstInSetList,
            CurrentInSetList,
        }

		/// <summary>
		/// The live and normal layouts are kept as two separate view states, and this flag picks
		/// which one is captured and restored.
		/// </summary>
		[JsonAttribute("liveMode")]
		bool _liveMode;

		[JsonAttribute("pointerLock")]
		bool _pointerLock;

        /// <summary>
        /// One-shot pass that lets the next pointer-lock check through. It is not saved and is
        /// cleared by that check or by any PointerLock change.
        /// </summary>
        bool _pointerUnlockOne;

		/// <summary>
		/// Saves the layout of the mode being left, flips the flag, then restores the layout of the
		/// mode entered, so each mode keeps its own window placement and panel setup. Entering live
		/// mode with no saved live placement maximizes the window. Listeners are told and a global
		/// view trigger is broadcast with a different code for each direction.
		/// </summary>
		public bool LiveMode
		{
			get { return _liveMode; }
			set
			{
				// Different?
				if (_liveMode == value)
					return;

				// Capture the current window state
				CaptureViewState();

				// Change state
				_liveMode = value;

				// Restore everything
				RestoreViewState();

				// If into live mode and live-mode size defaulted, start as maximized
				if (_liveMode && _liveModeViewState.WindowPlacement == null)
				{
					WindowState = Topten.GuiKit.WindowState.Maximized;
				}

				// Fire update handler
                if (LiveModeChanged != null)
				    LiveModeChanged(_liveMode);

                // Send trigger
                if (_liveMode)
                    ObvolioApp.Instance.BroadcastTrigger("global.view", 27, false, 0);
                else
                    ObvolioApp.Instance.BroadcastTrigger("global.view", 28, false, 0);
			}
		}

		public event Action<bool> LiveModeChanged;

        /// <summary>
        /// Three states from two flags: Disabled when the lock is off, DisabledOne when the lock is
        /// on with the one-shot pass set, otherwise Enabled.
        /// </summary>
        public PointerLockState PointerLockState
        {
            get
            {
                if (!_pointerLock)
                    return PointerLockState.Disabled;

                if (_pointerUnlockOne)
                    return PointerLockState.DisabledOne;

                return PointerLockState.Enabled;
            }
        }

		public event Action<PointerLockState> PointerLockChanged;

        /// <summary>
        /// Sets the one-shot pass only while the lock is on, and raises PointerLockChanged only
        /// when the derived state really changed, so calling it with the lock off does nothing.
        /// </summary>
        [Command("view.pointerLockOffOnce")]
        public void PointerUnlockOne()
        {
            var state = PointerLockState;

            if (_pointerLock)
            {
                _pointerUnlockOne = true;
            }

            if (PointerLockState != state)
            {
                if (PointerLockChanged != null)
                    PointerLockChanged(PointerLockState);
            }

        }

        // Pointer lock

		public bool PointerLock
		{
			// Any real change also drops the one-shot pass.
			get { return _pointerLock; }
			set
			{
                if (_pointerLock == value)
                    return;

				_pointerLock = value;
                _pointerUnlockOne = false;

                // Fire update handler
				if (PointerLockChanged != null)
					PointerLockChanged(PointerLockState);
			}
		}

		public event Action PointerLockError;

        /// <summary>
        /// Asked before a pointer action. A pending one-shot pass is used up: it is cleared,
        /// listeners are told, and false is returned for this one call. Otherwise, while the lock
        /// is on, PointerLockError is raised so the UI can report why the action was blocked, and
        /// true is returned.
        /// </summary>
        public bool IsPointerLocked()
        {
            // Pointer locking suspended once?
            if (_pointerUnlockOne)
            {
                _pointerUnlockOne = false;
                if (PointerLockChanged != null)
                    PointerLockChanged(PointerLockState);
                return false;
            }

            // If pointer lock active, notify error handler
            if (_pointerLock)
			{
				if (PointerLockError!=null)
					PointerLockError();
			}

            return _pointerLock;
        }

		/// <summary>
		/// Capture and restore both act on the state object of the current mode, so LiveMode must
		/// change the flag between the two calls.
		/// </summary>
		void CaptureViewState()
		{
			if (_liveMode)
				_liveModeViewState.CaptureState(this);
			else
				_normalViewState.CaptureState(this);
		}

		void RestoreViewState()
		{
			if (_liveMode)
				_liveModeViewState.RestoreState(this);
			else
				_normalViewState.RestoreState(this);
		}

        /// <summary>
        /// KeepInstance loads the saved data into the existing object instead of replacing it.
        /// </summary>
        [JsonAttribute("normalViewState", KeepInstance=true)]
        MainWindowViewState _normalViewState;

        [JsonAttribute("liveModeViewState", KeepInstance = true)]
        MainWindowViewState _liveModeViewState;

        [JsonAttribute("profilerWindowPlacement")]
        public string ProfilerWindowPlacement { get; set; }

        [JsonAttribute("profilerWindowColumnLayout")]
        public Dictionary<string, double> ProfilerWindowColumnLayout { get; set; }

        [JsonAttribute("profilerSidePanelWidth")]
        public double ProfilerSidePanelWidth { get; set; } = 230;

        [JsonAttribute("showNotesEditorWindowPlacement")]
        public string ShowNotesEditorWindowPlacement { get; set; }
        

        /// <summary>
        /// Placement can switch full screen, which changes the menu bar style and title, so the
        /// menu appearance is refreshed after every set.
        /// </summary>
        public string WindowPlacement
		{
			get { return Placement; }
			set { Placement = value; UpdateMenuAppearance(); }
		}

        /// <summary>
        /// Older settings format holding the full shortcut list. Loading replaces the whole current
        /// set and refreshes the menu's shortcut labels.
        /// </summary>
        [JsonAttribute("HotKeys", Deprecated = true)]
        public List<ShortcutKey> HotKeys
        {
            get
            {
                return ShortcutKeys.ToList();
            }

            set
            {
				ShortcutKeys.Clear();
                ShortcutKeys.AddRange(value);
                ShortcutKeys.UpdateMenu(_menuBarView.Menu);
            }
        }

        /// <summary>
        /// JSON form of a shortcut: key text, command id and a deleted marker. The marker lets a
        /// removed default survive a save.
        /// </summary>
        public class ShortcutKeySerial
        {
            [JsonAttribute("key")]
            public string Key;

            [Json("id")]
            public string id;

            [Json("deleted")]
            public bool deleted;

            public ShortcutKey Convert()
            {
                return new ShortcutKey()
                {
                    Key=Key,
                    id=id,
                    deleted=deleted
                };
            }

            public static ShortcutKeySerial Convert(ShortcutKey shortcut)
            {
                return new ShortcutKeySerial()
                {
                    Key = shortcut.Key,
                    id = shortcut.id,
                    deleted = shortcut.deleted
                };
            }
        }


        /// <summary>
        /// Only differences from a fresh default shortcut set are saved. Loading rebuilds the
        /// defaults and merges the saved differences in, so new default shortcuts appear for
        /// existing users. Old command ids are then upgraded and the menu labels refreshed.
        /// </summary>
        [JsonAttribute("UserShortcutKeys")]
        public List<ShortcutKeySerial> UserHotKeys
        {
            get
            {
                return ShortcutKey.FindDifferences(
                        new MainWindowShortcutKeys(),
                        ShortcutKeys)
                    .Select(x => ShortcutKeySerial.Convert(x))
                    .ToList();
            }

            set
            {
				// Clear out current hot keys
				ShortcutKeys.Clear();

                // Start with default hotkeys,
                // then merge in the list of serialized hotkeys
				ShortcutKeys.AddRange(ShortcutKey.MergeDifferences(
                        new MainWindowShortcutKeys(),
                        value.Select(x=>x.Convert()).ToList()
                    ));

                // Handle any upgrades required since the hotkeys were edited
                UpgradeHotKeys();

                // Update the menu bar
                ShortcutKeys.UpdateMenu(_menuBarView.Menu);
            }
        }

        [JsonAttribute("promptBeforeExit")]
        public bool PromptBeforeExit { get; set; }

        [JsonAttribute("escapeKeyExits")]
        public bool EscapeKeyExits { get; set; }

		/// <summary>
		/// Both power settings are the inverse of the power control's Allow flags.
		/// </summary>
		[JsonAttribute("preventPowerSuspend")]
		public bool PreventPowerSuspend
		{
			get { return !_powerControl.AllowPowerSuspend; }
			set { _powerControl.AllowPowerSuspend = !value; }
		}

        [JsonAttribute("preventMonitorSuspend")]
        public bool PreventMonitorSuspend
        {
            get { return !_powerControl.AllowDisplaySuspend; }
            set { _powerControl.AllowDisplaySuspend = !value; }
        }

        [JsonAttribute("externalTools")]
        public List<ExternalTool> ExternalTools { get; set; }

        /// <summary>
        /// Hiding uses Gone, so the menu bar takes no space when hidden.
        /// </summary>
        public bool MenuBarVisible
        {
            get { return !_menuBarView.Gone; }
            set { _menuBarView.Gone = !value; }
        }

        public Menu Menu
        {
            get { return _menuBarView.Menu; }
        }
        

        [JsonAttribute("recentSongs")]
        List<string> _recentSongs;
        public List<string> RecentSongs
        {
            get
            {
                // Every read drops entries whose file no longer exists, so the returned list may
                // be shorter than the saved one and the stored field changes too.
                _recentSongs.RemoveAll(x => !SafeFileSystem.FileExists(x));
                return _recentSongs;
            }
        }

        [JsonAttribute("recentSetLists")]
        List<string> _recentSetLists;
        public List<string> RecentSetLists
        {
            get
            {
                _recentSetLists.RemoveAll(x => !SafeFileSystem.FileExists(x));
                return _recentSetLists;
            }
        }

        [JsonAttribute("setListPickerRecentMode")]
        public bool SetListPickerRecentMode { get; set; }


        /// <summary>
        /// These auto-save settings use three values: null means ask, false means continue without
        /// saving, true means save. PromptSaveSongChanges picks the song setting by switch reason.
        /// </summary>
        [JsonAttribute("autoSaveSongs")]
        public bool? AutoSaveSongs { get; set; }

        [JsonAttribute("autoSaveSongsFromMidi")]
		public bool? AutoSaveSongsFromMidi { get; set; }

        [JsonAttribute("autoSaveSongsFromSetList")]
		public bool? AutoSaveSongsFromSetList { get; set; }

		[JsonAttribute("autoSaveSetLists")]
		public bool? AutoSaveSetLists { get; set; }


		[JsonAttribute("startupSong")]
        public StartupSongKind StartupSong { get; set; }

        [JsonAttribute("dontReloadSetList")]
		public bool DontReloadSetList { get; set; }

        [JsonAttribute("promptReloadSetList")]
        public bool PromptReloadSetList { get; set; }

        /// <summary>
        /// Write and read sides differ on purpose: saving writes the song open at that moment,
        /// while loading stores the value in _lastSong for ResolveStartupSong. Saving with no song
        /// open writes null.
        /// </summary>
        string _lastSong;
        [JsonAttribute("lastSong")]
        public string LastSong
        {
            get { return ObvolioApp.Instance.Song == null ? null : ObvolioApp.Instance.Song.FileName; }
            set { _lastSong = value; }
        }

        [JsonAttribute("startupSongFile")]
        public string StartupSongFile { get; set; }

        /// <summary>
        /// Same split as LastSong: the saved value is the set list open now, the loaded value feeds
        /// ResolveStartupSetList.
        /// </summary>
        string _lastSetList;
        [JsonAttribute("lastSetList")]
        public string LastSetList
        {
            get { return ObvolioApp.Instance.SetList == null ? null : ObvolioApp.Instance.SetList.FileName; }
            set { _lastSetList = value; }
        }

        /// <summary>
        /// Saves the name of the current set-list entry; OnStart uses the loaded name to find the
        /// entry again for CurrentInSetList.
        /// </summary>
        string _lastSetListSong;
        [JsonAttribute("lastSetListSong")]
        public string LastSetListSong
        {
            get { return ObvolioApp.Instance.SetList == null || ObvolioApp.Instance.SetList.CurrentSong==null ? null : ObvolioApp.Instance.SetList.CurrentSong.Name; }
            set { _lastSetListSong = value; }
        }


        [JsonAttribute("language")]
        public string Language { get; set; }


		/// <summary>
		/// The UI scale is global to the GUI toolkit, so this setting reads and writes the
		/// application-wide value.
		/// </summary>
		[JsonAttribute("uiScale")]
		public double UIScale { get { return Topten.GuiKit.Application.UIScale; } set { Topten.GuiKit.Application.UIScale = value; } }


        // Currently open dialogs
        [JsonAttribute("midiRouteSettingsDialogPlacement")]
        public string MidiRouteSettingsDialogPlacement { get; set; }

        [JsonAttribute("learnBindingDialogPlacement")]
        public string LearnBindingDialogPlacement { get; set; }

        [JsonAttribute("transposeDialogPlacement")]
        public string TransposeDialogPlacement { get; set; }

        [JsonAttribute("mediaPlayerDialogPlacement")]
        public string MediaPlayerDialogPlacement { get; set; }

        [JsonAttribute("mediaPlayerColumnLayout")]
        public Dictionary<int, double> MediaPlayerColumnLayout { get; set; }

        [JsonAttribute("pluginSelectorDialogPlacement")]
        public string PluginSelectorDialogPlacement { get; set; }

        [JsonAttribute("pluginSelectorColumnLayout")]
        public Dictionary<int, double> PluginSelectorColumnLayout { get; set; }


        /// <summary>
        /// These panel properties exist only so settings can load into the live panels in place,
        /// which KeepInstance does. Assigning a new object throws.
        /// </summary>
        [Json("rackPanel", KeepInstance = true, Deprecated = true)]
        public RackPanel RackPanel
        {
            get
            {
                return _mainWindowView.RacksContainer.SongPanel;
            }

            set
            {
                throw new InvalidOperationException("Illegal attempt to set RackPanel reference");
            }
        }

        [Json("songPanel", KeepInstance = true)]
        public RackPanel SongPanel
        {
            get
            {
                return _mainWindowView.RacksContainer.SongPanel;
            }

            set
            {
                throw new InvalidOperationException("Illegal attempt to set RackPanel reference");
            }
        }

        [Json("racksPanel", KeepInstance = true)]
        public RackPanel RacksPanel
        {
            get
            {
                return _mainWindowView.RacksContainer.RacksPanel;
            }

            set
            {
                throw new InvalidOperationException("Illegal attempt to set RackPanel reference");
            }
        }

        [Json("controllerBar", KeepInstance = true, Deprecated = true)]
        public ControllerBar.LayoutSerializer _deprecated_ControllerBars
        {
            get
            {
                return _mainWindowView.ControllerBar.LayoutJson;
            }

            set
            {
                throw new InvalidOperationException("Illegal attempt to set ControllerBar reference");
            }
        }

        [Json("controllerBarNew", KeepInstance = true)]
        public ControllerBar ControllerBar
        {
            get
            {
                return _mainWindowView.ControllerBar;
            }

            set
            {
                throw new InvalidOperationException("Illegal attempt to set ControllerBar reference");
            }
        }

		[Json("tickerBar", KeepInstance = true)]
		public TickerBar TickerBar
		{
			get
			{
				return _mainWindowView.TickerBar;
			}

			set
			{
				throw new InvalidOperationException("Illegal attempt to set ControllerBar reference");
			}
		}




        public RacksContainer RacksContainer { get { return _mainWindowView.RacksContainer; } }

        public bool SidePanelVisible
        {
            get { return !_mainWindowView.SidePanel.Gone; }
            set { _mainWindowView.SidePanel.Gone = !value; }
        }

        public double SidePanelSize
        {
            get {
                return _mainWindowView.SidePanel.Width;
            }

            set {
                // Saved widths below the panel minimum are raised to it, so a saved value can't
                // make the panel unusable.
                if (value < _mainWindowView.SidePanel.MinWidth.Value)
                    value = _mainWindowView.SidePanel.MinWidth.Value;
                _mainWindowView.SidePanel.Width = value;
            }
        }

        public SidePanel SidePanel { get { return _mainWindowView.SidePanel; } }

        public int RacksPanelActiveTab
        {
            get { return _mainWindowView.RacksContainer.RacksPanel.SelectedTab; }
            set { _mainWindowView.RacksContainer.RacksPanel.SelectedTab = value; }
        }

        public double RacksPanelSize
        {
            get { return _mainWindowView.RacksContainer.SplitPosition; }
            set {
                    _mainWindowView.RacksContainer.SplitPosition = value;
                }
        }

        public bool RacksPanelZoomed
        {
            get { return _mainWindowView.RacksContainer.RacksZoomed; }
            set { _mainWindowView.RacksContainer.RacksZoomed = value; }
        }

        public int SongPanelActiveTab
        {
            get { return _mainWindowView.RacksContainer.SongPanel.SelectedTab; }
            set { _mainWindowView.RacksContainer.SongPanel.SelectedTab = value; }
        }

        public SidePanelTab SidePanelActiveTab
        {
            get { return _mainWindowView.SidePanel.ActiveTab; }
            set { _mainWindowView.SidePanel.ActiveTab = value; }
        }

		double _stateBehaviorPanelSize;
        public double StateBehaviorPanelSize
        {
			// Editions without the Layout feature have no such panel, so the value lives in a
			// plain field; a saved size survives the round trip unchanged.
			get { return Edition.Has(Feature.Layout) ? _mainWindowView.SidePanel.StateBehaviourPanel.Height : _stateBehaviorPanelSize; }
            set
            {
                if (Edition.Has(Feature.Layout))
                    _mainWindowView.SidePanel.StateBehaviourPanel.Height = value;
                else
                    _stateBehaviorPanelSize = value;
            }
        }

		bool _stateBehaviourPanelVisible;
        public bool StateBehaviorPanelVisible
        {
			get { return Edition.Has(Feature.Layout) ? !_mainWindowView.SidePanel.StateBehaviourPanel.Gone : _stateBehaviourPanelVisible; }
            set {
				if (Edition.Has(Feature.Layout))
                    _mainWindowView.SidePanel.StateBehaviourPanel.Gone = !value;
				else
					_stateBehaviourPanelVisible = value;
			}
        }

		double _SongStatesPanelSize;
        public double SongStatesPanelSize
        {
			get { return Edition.Has(Feature.Layout) ? _mainWindowView.SidePanel.SongStatesPanel.Height : _SongStatesPanelSize; }
            set
            {
                if (Edition.Has(Feature.Layout))
                    _mainWindowView.SidePanel.SongStatesPanel.Height = value;
                else
                    _SongStatesPanelSize = value;
            }
        }

		bool _SongStatesPanelVisible;
        public bool SongStatesPanelVisible
        {
			get { return Edition.Has(Feature.Layout) ? !_mainWindowView.SidePanel.SongStatesPanel.Gone : _SongStatesPanelVisible; }
            set
            {
				if (Edition.Has(Feature.Layout))
                    _mainWindowView.SidePanel.SongStatesPanel.Gone = !value;
				else
					_SongStatesPanelVisible = value;
			}
        }

        public KeyboardPanel KeyboardPanel { get { return _mainWindowView.KeyboardPanel; } }

        public ShowNotesPanel ShowNotesPanel { get { return _mainWindowView.RacksContainer.ShowNotesPanel; } }

        public bool KeyboardVisible
        {
            get { return !_mainWindowView.KeyboardPanel.Gone; }
            set { _mainWindowView.KeyboardPanel.Gone = !value; }
        }

        public double KeyboardNormalSize
        {
            get
            {
                return _mainWindowView.KeyboardPanel.NormalSize;
            }

            set {
                if (value < _mainWindowView.KeyboardPanel.MinNormalSize)
                    value = _mainWindowView.KeyboardPanel.MinNormalSize;
                _mainWindowView.KeyboardPanel.NormalSize = value;
            }
        }

        public double KeyboardCompactSize
        {
            get
            {
                return _mainWindowView.KeyboardPanel.CompactSize;
            }

            set {
                if (value < _mainWindowView.KeyboardPanel.MinCompactSize)
                    value = _mainWindowView.KeyboardPanel.MinCompactSize;
                _mainWindowView.KeyboardPanel.CompactSize = value;
            }
        }

        public bool KeyboardCompactMode
        {
            get { return _mainWindowView.KeyboardPanel.CompactMode; }
            set { _mainWindowView.KeyboardPanel.CompactMode = value; }
        }

		bool _timelineVisible;
        public bool TimelineVisible
        {
			get { return Edition.Has(Feature.Timelines) ? !_mainWindowView.TimelinePanel.Gone : _timelineVisible; }
            set {
				if (Edition.Has(Feature.Timelines))
                    _mainWindowView.TimelinePanel.Gone = !value;
				else
					_timelineVisible = value;
			}
        }

        public double TimelineSize
        {
            get
            {
                return _mainWindowView.TimelinePanel.Height;
            }

            set
            {
                if (value < _mainWindowView.TimelinePanel.MinHeight.Value)
                    value = _mainWindowView.TimelinePanel.MinHeight.Value;
                _mainWindowView.TimelinePanel.Height = value;
            }
        }

        public bool ToolbarVisible
        {
            get { return !_mainWindowView.Toolbar.Gone; }
            set { _mainWindowView.Toolbar.Gone = !value; }
        }

        public bool TabBarVisible
        {
            get { return !_mainWindowView.RacksContainer.SongPanel.TabBar.Gone; }
            set { _mainWindowView.RacksContainer.SongPanel.TabBar.Gone = !value; }
        }

		bool _controllerBarVisible;
        public bool ControllerBarVisible
        {
			// Counted as visible only when not gone and taller than zero. Showing a bar whose
			// height is below the minimum sets it to the minimum, or 100 when no minimum is set.
			get { return Edition.Has(Feature.SongControllerLayout) ? !_mainWindowView.ControllerBar.Gone && _mainWindowView.ControllerBar.Height>0 : _controllerBarVisible; }
            set
            {
				if (Edition.Has(Feature.SongControllerLayout))
				{
					// Make it visible
					_mainWindowView.ControllerBar.Gone = !value;

					// Make sure it's visible
					if (value && _mainWindowView.ControllerBar.Height < _mainWindowView.ControllerBar.MinHeight)
						_mainWindowView.ControllerBar.Height = _mainWindowView.ControllerBar.MinHeight ?? 100;
				}
				else
				{
					_controllerBarVisible = value;
				}
			}
        }

		bool _tickerBarVisible;
        public bool TickerBarVisible
        {
			get { return Edition.Has(Feature.SongControllerLayout) ? !_mainWindowView.TickerBar.Gone : _tickerBarVisible; }
            set
            {
				if (Edition.Has(Feature.SongControllerLayout))
					_mainWindowView.TickerBar.Gone = !value;
				else
					_tickerBarVisible = value;
			}
        }


		bool _tickerBarSongStates;
        public bool TickerBarSongStates
        {
			get { return Edition.Has(Feature.SongControllerLayout) ? _mainWindowView.TickerBar.ShowSongStates : _tickerBarSongStates; }
            set
            {
				if (Edition.Has(Feature.SongControllerLayout))
					_mainWindowView.TickerBar.ShowSongStates = value;
				else
					_tickerBarSongStates = value;
			}
        }

        public bool MetronomeVisible
        {
            get { return !_mainWindowView.MetronomePanel.Gone; }
            set { _mainWindowView.MetronomePanel.Gone = !value; }
        }

        public bool ShowHiddenShowNotes
        {
            get { return _mainWindowView.RacksContainer.ShowNotesPanel.ShowHiddenItems; }
            set { _mainWindowView.RacksContainer.ShowNotesPanel.ShowHiddenItems = value; }
        }

		double _controllerBarSize;
        public double ControllerBarSize
        {
            get {
				return Edition.Has(Feature.SongControllerLayout) ? _mainWindowView.ControllerBar.Height : _controllerBarSize; 
			}

            set {
				if (Edition.Has(Feature.SongControllerLayout))
                    _mainWindowView.ControllerBar.Height = value;
				else
					_controllerBarSize = value;
			}
        }
		#endregion


		/// <summary>
		/// Raised before the settings are written, so listeners can push state into the serialized
		/// objects first.
		/// </summary>
		void IJsonWriting.OnJsonWriting(IJsonWriter w)
        {
            if (SettingsWillSave!=null)
                SettingsWillSave();
        }

        public event Action SettingsWillSave;

		#region Commands (for Shortcut Keys)

		/// <summary>
		/// Full screen uses a low-contrast menu bar style and shows the title in the menu bar (see
		/// UpdateTitle), so both are refreshed together.
		/// </summary>
		void UpdateMenuAppearance()
		{
			_menuBarView.ThemeClass = FullScreen ? "MenuBarNoContrast" : "MenuBar";
			UpdateTitle();
		}

		// Formatting settings
		[JsonAttribute("formatting", KeepInstance = true)]
		public FormatSettings Formatting;

		// Tempo indicator
        [Json("tempoIndicator", KeepInstance = true)]
        public TempoIndicator TempoIndicator;

		// Full Screen
		public new bool FullScreen
		{
			// Hides the base property so that every full-screen change also goes through
			// UpdateMenuAppearance.
			get
			{
				return base.FullScreen;
			}

			set
			{
				base.FullScreen = value;
				UpdateMenuAppearance();
			}
		}

		[Command("view.fullScreen")]
		void onViewFullScreen()
		{
			FullScreen = !FullScreen;
		}

		[CommandState("view.fullScreen")]
		CommandState onViewFullScreenCommandState()
		{
			if (FullScreen)
				return CommandState.Checked;
			else
				return CommandState.Normal;
		}


        // Restart the application
		bool _restart;
        /// <summary>
        /// Flags a restart and asks the window to close. CanClose keeps the flag only if the close
        /// goes ahead; DoRestart then launches a new copy of the program.
        /// </summary>
        public void Restart()
        {
            _restart = true;
            OnClose();
        }

        /// <summary>
        /// Does nothing unless a restart was requested. The new command line quotes the running
        /// executable's path and adds a quoted /config: argument when a named config is in use,
        /// such as "...exe" /config:"Studio".
        /// </summary>
        public void DoRestart()
        {
            if (_restart)
            {
                var sb = new StringBuilder();
                sb.AppendFormat("\"{0}\"", System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);

				if (ObvolioApp.Instance.Config!=null)
					sb.AppendFormat(" /config:\"{0}\"", ObvolioApp.Instance.Config);

				Platform.Exec(sb.ToString());
            }
        }

        /// <summary>
        /// The newest post is marked as read whether or not a link was available to open.
        /// </summary>
        [Command("help.blog")]
        public void ShowBlogPost()
        {
            if (UpdateService.Instance.MostRecentBlogUrl != null)
            {
                Platform.OpenURL(UpdateService.Instance.MostRecentBlogUrl);
            }
            UpdateService.Instance.AcknowledgeBlogArcticle();
        }

        public void ShowUpdateInfo()
        {
            if (UpdateService.Instance.UpdateInfo == null)
            {
                MessageBox.Information(Translation.T("Update information not available"));
            }
            else
            {
                if (UpdateService.Instance.IsUpdateAvailable)
                {
                    var dlg = new UpdateAvailableDialog(UpdateService.Instance);
                    dlg.DoModal();
                }
                else
                {
                    MessageBox.Information(Translation.T("Obvolio is up to date!"));
                }
            }
        }

		/// <summary>
		/// Runs the song save prompt first; cancelling it leaves the current song loaded. The
		/// template dialog either opens the template file itself for editing or creates a new song
		/// from it.
		/// </summary>
		[Command("file.newSong")]
		void onNewSong()
		{
			try
			{
				if (PromptSaveSongChanges(SwitchSongReason.ManualSwitch))
				{
                    // Prompt for template
                    var dlg = new ChooseTemplateDialog(Translation.T("New Song"), "*." + Edition.SongExtension);
					if (dlg.DoModal())
                    {
                        if (dlg.OpenFileForEditing)
                        {
    						// Open the template itself for editing
                            ObvolioApp.Instance.OpenSong(dlg.TemplateFile);
                        }
                        else
                        {
    						// Use new song from template
                            ObvolioApp.Instance.NewSong(dlg.TemplateFile);
                        }
                    }
                }
			}
			catch (Exception x)
			{
				MessageBox.Error(x.Message);
			}
		}

		/// <summary>
		/// A picked file goes through OpenFile, so the save prompt and type checks apply as for a
		/// dropped file.
		/// </summary>
		[Command("file.open")]
		void onOpenSong()
		{
			try
			{
				// Let the user pick a song
				string[] filetypes = {
					Translation.T("Song Files"), "*." + Edition.SongExtension,
				};
				var dlg = new FileDialog
				{
					LoadFileTypes = filetypes,
                    Directory = ObvolioApp.Instance.SongsFolder,
				};

				if (!dlg.PromptOpen())
					return;

				// Open it
				OpenFile(dlg.FileName);
			}
			catch (Exception x)
			{
				MessageBox.Error(x.Message);
			}
		}

		[Command("file.openSetList")]
		void onOpenSetList()
		{
			try
			{
				// Let the user pick a set list
				string[] filetypes = {
					Translation.T("Set List Files"), "*." + Edition.SetListExtension,
				};
				var dlg = new FileDialog
				{
					LoadFileTypes = filetypes,
					Directory = ObvolioApp.Instance.SetListsFolder
				};

				if (!dlg.PromptOpen())
					return;

				// Open it
				OpenFile(dlg.FileName);
			}
			catch (Exception x)
			{
				MessageBox.Error(x.Message);
			}
		}

		[Command("file.exit")]
		void onExit()
		{
			// Goes through the normal close path, so CanClose's prompts still apply.
			OnClose();
		}

        [Command("help.about")]
		void onAbout()
		{
			// About is a page in the options dialog, opened directly.
			OptionsDialog.Show(typeof(AboutPage));
		}

        [Command("help.guides")]
        void onUserGuides()
        {
            Platform.OpenURL("http://www.vendor.example/guides");
        }

        [Command("help.community")]
        void onCommunity()
        {
            Platform.OpenURL("http://community.vendor.example");
        }

        [Command("help.support")]
        void onSupport()
        {
            Platform.OpenURL("http://www.vendor.example/support");
        }


        [Command("help.videos")]
        void onVideos()
        {
            Platform.OpenURL("http://www.vendor.example/videos");
        }

        [Command("tools.options")]
		void onOptions()
		{
			OptionsDialog.Show();
		}

		public void FireOptionsChanged()
		{
			if (OptionsChanged != null)
				OptionsChanged();
		}

        public event Action OptionsChanged;

		// DPI 


		[Json("dpiMode")]
		public DpiMode AppDpiMode { get; set; } = SystemMetrics.DpiMode;

		// Various hardware acceleration things

        bool _enableOpenGLRendering;
        [Json("enableOpenGLRendering")]
        public bool EnableOpenGLRendering
        {
            get { return _enableOpenGLRendering; }
            // Real changes only; the renderer is swapped at once through SetupOpenGLMode.
            set
            {
                if (_enableOpenGLRendering == value)
                    return;

                _enableOpenGLRendering = value;

                SetupOpenGLMode();
            }
        }
        [Json("processRelatedSongFiles")]
        public bool ProcessRelatedSongFiles { get; set; } = true;

        /// <summary>
        /// The crash-recovery flag forces OpenGL off once and is then cleared, so the saved setting
        /// becomes false. Each call installs a new renderer on the view host to match
        /// EnableOpenGLRendering.
        /// </summary>
        void SetupOpenGLMode()
        {
            // Force to be off (one shot)
            if (CrashCheckDialog.DisableOpenGLRendering)
            {
                EnableOpenGLRendering = false;
                CrashCheckDialog.DisableOpenGLRendering = false;
            }

            if (EnableOpenGLRendering)
            {
                Log.WriteLine("Enabling OpenGL rendering");
                (Client as ViewHost).Renderer = new OpenGLClientRenderer();
            }
            else
            {
                Log.WriteLine("OpenGL rendering disabled");
                (Client as ViewHost).Renderer = new SkiaClientRenderer();
            }
        }

        /// <summary>
        /// Acts as a toggle. A running engine, or one whose last start failed, is stopped, which
        /// also resets the failed state. Otherwise a start is tried and any start error is shown.
        /// </summary>
        [Command("tools.startStopEngine")]
        void onStartStopEngine()
        {
            // Stop the engine if running (or if it failed to start)
            if (ObvolioApp.Instance.Environment.IsStarted || ObvolioApp.Instance.EngineStartError != null)
            {
                ObvolioApp.Instance.StopEngine();
                return;
            }

            // Start it
            ObvolioApp.Instance.StartEngine();
            if (ObvolioApp.Instance.EngineStartError != null)
            {
                MessageBox.Error(ObvolioApp.Instance.EngineStartError);
            }
        }

        [Command("tools.scanPluginsQuick")]
        void onScanPluginsQuick()
        {
            ObvolioApp.Instance.PluginDatabase.Scan(true);
        }

        [Command("tools.scanPluginsFull")]
        void onScanPluginsFull()
        {
            ObvolioApp.Instance.PluginDatabase.Scan(false);
        }

        /// <summary>
        /// Checked only while the engine reports started; a failed start shows unchecked.
        /// </summary>
        [CommandState("tools.startStopEngine")]
        CommandState onCommandStateStartStopEngine()
        {
            return ObvolioApp.Instance.Environment.IsStarted ? CommandState.Checked : default(CommandState);
        }


        [Json("recorderPortSets2", KeepInstance=true)]
        Dictionary<string, Obvolio.Recordings.RecorderPortSet> _recorderPortSets;

        [Json("recorderPortSets", Deprecated = true)]
        public Dictionary<string, string> _deprecatedRecorderPortSets { get; set; }

        /// <summary>
        /// One-time upgrade of the older format: when only old data exists and the new dictionary
        /// is empty, each semicolon-separated port key list becomes a preset. All keys are kept as
        /// record ports, and only keys matching an enabled input port become auto-record ports. For
        /// example, "in1;out1" with in1 an enabled input gives RecordPorts [in1, out1] and
        /// AutoRecordPorts [in1].
        /// </summary>
        public Dictionary<string, Obvolio.Recordings.RecorderPortSet> RecorderPortSets
        {
            get
            {
                // Upgrade from old style
                if (_deprecatedRecorderPortSets!=null && _recorderPortSets.Count==0)
                {
                    foreach (var de in _deprecatedRecorderPortSets)
                    {
                        var keys = de.Value.Split(';');

                        // Work out the list of ports that can be auto-recorded
                        var auto_record_name = keys.Where(portKey =>
                        {
                            var port = ObvolioApp.Instance.Environment.AllPorts.FirstOrDefault(p => p.Enabled && p.Key == portKey);
                            if (port == null)
                                return false;

                            return port.IsInput;
                        }).ToArray();

                        // Save the new preset
                        _recorderPortSets.Add(de.Key, new Obvolio.Recordings.RecorderPortSet() { 
                            RecordPorts = keys,
                            AutoRecordPorts = auto_record_name,

                        });
                    }
                }

                return _recorderPortSets;
            }
        }


        // Get state behaviour sets
        [JsonAttribute("stateBehaviourSets", KeepInstance=true)]
        public Dictionary<string, Dictionary<string, string>> StateBehaviourSets { get; set; } = new Dictionary<string, Dictionary<string, string>>();

        [JsonAttribute("autoScrollSetList")]
        public AutoScrollBehaviour AutoScrollSetList { get; set; }


        [JsonAttribute("autoScrollSongParts")]
        public AutoScrollBehaviour AutoScrollSongParts { get; set; }

        [JsonAttribute("autoScrollRackStates")]
        public AutoScrollBehaviour AutoScrollRackStates { get; set; } = AutoScrollBehaviour.Visible;

        [JsonAttribute("midiMonitorSettings")]
        public MidiMonitorSettings MidiMonitorSettings { get; set; } = new MidiMonitorSettings();


		[Command("view.profiler")]
		void onViewProfiler()
		{
			ProfilerWindow.Present();
		}

		#endregion

		#region Commands

		[Command("view.setList")]
		void onViewSetList()
		{
			// Each view command switches the side panel tab, makes the side panel visible and
			// moves focus into the chosen panel.
			_mainWindowView.SidePanel.ActiveTab = SidePanelTab.SetList;
			_mainWindowView.SidePanel.Gone = false;
			_mainWindowView.SidePanel.SetListPanel.TakeFocus(false);
		}

		[Command("view.songParts")]
		void onViewSongParts()
		{
			// Song parts are shown on the set list tab, and the panel is also given its minimum
			// height when it has shrunk to the minimum or below.
			var panel = _mainWindowView.SidePanel.SongPartsPanel;
			panel.Gone = false;

			// Switch to set list panel
			_mainWindowView.SidePanel.ActiveTab = SidePanelTab.SetList;
			_mainWindowView.SidePanel.Gone = false;

			// If song panel is small because of switching from *only* song parts, maximize it
			if (panel.Height <= panel.MinHeight.Value)
			{
				panel.Height = panel.MinHeight.Value;
			}

			// Take focus
			panel.TakeFocus(false);
		}

		[Command("view.states")]
		void onViewStates()
		{
			_mainWindowView.SidePanel.ActiveTab = SidePanelTab.States;
			_mainWindowView.SidePanel.Gone = false;
			_mainWindowView.SidePanel.StatesPanel.TakeFocus(false);
		}

		[Command("view.stateBehaviours")]
		void onViewStateBehaviours()
		{
			_mainWindowView.SidePanel.StateBehaviourPanel.Gone = false;
			_mainWindowView.SidePanel.ActiveTab = SidePanelTab.States;
			_mainWindowView.SidePanel.Gone = false;
			_mainWindowView.SidePanel.StateBehaviourPanel.TakeFocus(false);
		}

		[Command("view.recordings")]
		void onViewRecordings()
		{
			_mainWindowView.SidePanel.ActiveTab = SidePanelTab.Recordings;
			_mainWindowView.SidePanel.Gone = false;
			_mainWindowView.SidePanel.RecordingsPanel.TakeFocus(false);
		}

		[Command("view.recorderPorts")]
		void onViewRecorderPorts()
		{
			_mainWindowView.SidePanel.RecorderPortsPanel.Gone = false;
			_mainWindowView.SidePanel.ActiveTab = SidePanelTab.Recordings;
			_mainWindowView.SidePanel.Gone = false;
			_mainWindowView.SidePanel.RecorderPortsPanel.TakeFocus(false);
		}

		[Command("view.monitorPanel")]
        void onViewMonitor()
        {
            _mainWindowView.SidePanel.ActiveTab = SidePanelTab.Monitor;
            _mainWindowView.SidePanel.Gone = false;
            _mainWindowView.SidePanel.PortsMonitorPanel.TakeFocus(false);
        }

		[Command("view.timeline")]
		void onShowTimeline()
		{
			_mainWindowView.TimelinePanel.Gone = false;
			_mainWindowView.TimelinePanel.TakeFocus(false);
		}

		/// <summary>
		/// Hiding a visible panel moves focus back to the racks container so keys don't go to a
		/// view that is gone.
		/// </summary>
		[Command("view.hideTimeline")]
		void onHideTimeline()
		{
			if (!_mainWindowView.TimelinePanel.Gone)
			{
				_mainWindowView.TimelinePanel.Gone = true;
				CancelPanelFocus();
			}
		}

        [Command("view.toggleTimeline")]
        void onToggleTimeline()
        {
            if (_mainWindowView.TimelinePanel.Gone)
            {
                onShowTimeline();
            }
            else
            {
                onHideTimeline();
            }
        }

		[Command("view.metronome")]
		void onShowMetronome()
		{
			_mainWindowView.MetronomePanel.Gone = false;
			_mainWindowView.MetronomePanel.TakeFocus(false);
		}

		[Command("view.hideMetronome")]
		void onHideMetronome()
		{
			if (!_mainWindowView.MetronomePanel.Gone)
			{
				_mainWindowView.MetronomePanel.Gone = true;
				CancelPanelFocus();
			}
		}

        [Command("view.toggleMetronome")]
        void onToggleMetronome()
        {
            if (_mainWindowView.MetronomePanel.Gone)
            {
                onShowMetronome();
            }
            else
            {
                onHideMetronome();
            }
        }

        /// <summary>
        /// The hint about reaching the hidden menu with Alt is shown once; a warning flag in the
        /// application settings records that it was seen.
        /// </summary>
        void ShowHiddenMenuBarWarning()
        {
            // Check if user showing main menu bar for first time
            if (!MenuBarVisible && !ObvolioApp.Instance.ShownUserWarnings.HasFlag(UserWarnings.MainMenuBarHidden))
            {
                MessageBox.Warning(Translation.T("You've selected to hide the menu bar. To access the hidden menu, press the Alt key.\n\nThis warning won't be shown again."));
                ObvolioApp.Instance.ShownUserWarnings |= UserWarnings.MainMenuBarHidden;
            }
        }


		[Command("view.menuBar")]
		void onShowMenuBar()
		{
			MenuBarVisible = true;
		}

		[Command("view.hideMenuBar")]
		void onHideMenuBar()
		{
			MenuBarVisible = false;
			ShowHiddenMenuBarWarning();
		}

		[Command("view.toggleMenuBar")]
		void onToggleMenuBar()
		{
			MenuBarVisible = !MenuBarVisible;
			ShowHiddenMenuBarWarning();
		}

		[CommandState("view.toggleMenuBar")]
		CommandState onMenuBarState()
		{
			return MenuBarVisible ? CommandState.Checked : CommandState.Normal;
		}

		[Command("view.tabBar")]
		void onShowTabBar()
		{
			TabBarVisible = true;
		}

		[Command("view.hideTabBar")]
		void onHideTabBar()
		{
			TabBarVisible = false;
		}

        [Command("view.toggleTabBar")]
        void onToggleTabBar()
        {
            TabBarVisible = !TabBarVisible;
        }

		[CommandState("view.toggleTabBar")]
		CommandState onTabBarState()
		{
			// Reads the tab bar directly and inverts it: checked while the bar is shown.
			return _mainWindowView.RacksContainer.SongPanel.TabBar.Gone ? CommandState.Normal : CommandState.Checked;
		}



		[Command("view.toolBar")]
		void onShowToolbar()
		{
			_mainWindowView.Toolbar.Gone = false;
		}

		[Command("view.hideToolbar")]
		void onHideToolbar()
		{
			_mainWindowView.Toolbar.Gone = true;
		}

        [Command("view.toggleToolbar")]
        void onToggleToolbar()
        {
            _mainWindowView.Toolbar.Gone = !_mainWindowView.Toolbar.Gone;
        }

		[CommandState("view.toggleToolbar")]
		CommandState onToolbarState()
		{
			return _mainWindowView.Toolbar.Gone ? CommandState.Normal : CommandState.Checked;
		}



		[Command("view.liveMode")]
		void onShowLiveMode()
		{
			LiveMode = true;
		}

		[Command("view.hideLiveMode")]
		void onHideLiveMode()
		{
			LiveMode = false;
		}

        [Command("view.toggleLiveMode")]
        void onToggleLiveMode()
        {
            LiveMode = !LiveMode;
        }

		[CommandState("view.toggleLiveMode")]
		CommandState onLiveModeState()
		{
            return LiveMode ? CommandState.Checked : CommandState.Normal;
		}



		[Command("view.pointerLockOn")]
		void onPointerLockOn()
		{
			PointerLock = true;
		}

		[Command("view.pointerLockOff")]
		void onPointerLockOff()
		{
			PointerLock = false;
		}

        [Command("view.togglePointerLock")]
        void onTogglePointerLock()
        {
            PointerLock = !PointerLock;
        }

		[CommandState("view.togglePointerLock")]
		CommandState onPointerLockState()
		{
			return PointerLock ? CommandState.Checked : CommandState.Normal;
		}



		[Command("view.controllerBar")]
		void onShowControllerBar()
		{
			ControllerBarVisible = true;
		}

		[Command("view.hideControllerBar")]
		void onHideControllerBar()
		{
			ControllerBarVisible = false;
		}

        [Command("view.toggleControllerBar")]
        void onToggleControllerBar()
        {
            ControllerBarVisible = !ControllerBarVisible;
        }

		[CommandState("view.toggleControllerBar")]
		CommandState onControllerBarState()
		{
			return ControllerBarVisible ? CommandState.Checked : CommandState.Normal;
		}



		[Command("view.tickerBar")]
		void onShowTickerBar()
		{
			_mainWindowView.TickerBar.Gone = false;
			_mainWindowView.TickerBar.TakeFocus(false);
		}

		[Command("view.hideTickerBar")]
		void onHideTickerBar()
		{
			if (!_mainWindowView.TickerBar.Gone)
			{
				_mainWindowView.TickerBar.Gone = true;
				CancelPanelFocus();
			}
		}

		public bool SetListGridVisible 
		{ 
			get { return _mainWindowView.SetListGridVisible; }
			set { _mainWindowView.SetListGridVisible = value; }
		}

		public SetListGrid SetListGrid
		{
			get { return _mainWindowView.SetListGrid; }
		}

		[Command("view.toggleSetListGrid")]
		void onToggleSetListGrid()
		{
			SetListGridVisible = !SetListGridVisible;
		}

		[Command("view.setListGrid")]
		void onShowSetListGrid()
		{
			SetListGridVisible = true;
		}

		[Command("view.hideSetListGrid")]
		void onHideSetListGrid()
		{
			SetListGridVisible = false;
		}

		[CommandState("view.toggleSetListGrid")]
		CommandState onSetListGridState()
		{
			return SetListGridVisible ? CommandState.Checked : CommandState.Normal;
		}


		[Command("view.sidePanel")]
		void onShowSidePanel()
		{
			_mainWindowView.SidePanel.Gone = false;
			_mainWindowView.SidePanel.TakeFocus(false);
		}

		[Command("view.hideSidePanel")]
		void onHideSidePanel()
		{
			if (!_mainWindowView.SidePanel.Gone)
			{
				_mainWindowView.SidePanel.Gone = true;
				CancelPanelFocus();
			}
		}

        [Command("view.toggleSidePanel")]
        void onToggleSidePanel()
        {
            if (_mainWindowView.SidePanel.Gone)
            {
                onShowSidePanel();
            }
            else
            {
                onHideSidePanel();
            }
        }

        /// <summary>
        /// Transport commands are not context sensitive, so they reach the master transport
        /// whatever view has focus. With no master transport they do nothing.
        /// </summary>
        [Command("control.play", ContextSensitive=false)]
		void onPlay()
		{
			var master_transport = ObvolioApp.Instance.Environment.MasterTransport;
			if (master_transport != null)
				master_transport.Play();
		}

		[Command("control.pause", ContextSensitive=false)]
		void onPause()
		{
			var master_transport = ObvolioApp.Instance.Environment.MasterTransport;
			if (master_transport != null)
				master_transport.Pause();
		}

		[Command("control.stop", ContextSensitive=false)]
		void onStop()
		{
			var master_transport = ObvolioApp.Instance.Environment.MasterTransport;
			if (master_transport != null)
				master_transport.StopPlay();
		}

		[Command("control.togglePlayStop", ContextSensitive=false)]
		void onTogglePlayStop()
		{
			var master_transport = ObvolioApp.Instance.Environment.MasterTransport;
			if (master_transport != null)
			{
				// Stopped starts playback; playing or paused stops.
				if (master_transport.State == TransportState.Stopped)
					master_transport.Play();
				else
					master_transport.StopPlay();
			}
		}

		[Command("control.togglePlayPause", ContextSensitive=false)]
		void onTogglePlayPause()
		{
			var master_transport = ObvolioApp.Instance.Environment.MasterTransport;
			if (master_transport != null)
			{
				// Playing pauses; stopped or paused plays.
				if (master_transport.State == TransportState.Playing)
					master_transport.Pause();
				else
					master_transport.Play();
			}
		}

		/// <summary>
		/// Disabled when there is no transport or it can't be controlled. Play is checked while
		/// playing, pause while paused.
		/// </summary>
		[CommandState("control.play")]
		CommandState onUpdatePlay()
		{
			var master_transport = ObvolioApp.Instance.Environment.MasterTransport;
			if (master_transport == null || !master_transport.CanControl)
				return CommandState.Normal | CommandState.Disabled;

			if (master_transport.State == TransportState.Playing)
				return CommandState.Normal | CommandState.Checked;

			return CommandState.Normal;
		}

		[CommandState("control.pause")]
		CommandState onUpdatePause()
		{
			var master_transport = ObvolioApp.Instance.Environment.MasterTransport;
			if (master_transport == null || !master_transport.CanControl)
				return CommandState.Normal | CommandState.Disabled;

			if (master_transport.State == TransportState.Paused)
				return CommandState.Normal | CommandState.Checked;

			return CommandState.Normal;
		}

		[CommandState("control.stop")]
		CommandState onUpdateStop()
		{
			var master_transport = ObvolioApp.Instance.Environment.MasterTransport;
			if (master_transport == null || !master_transport.CanControl)
				return CommandState.Normal | CommandState.Disabled;

			return CommandState.Normal;
		}

		[CommandState("control.togglePlayStop")]
		[CommandState("control.togglePlayPause")]
		CommandState onUpdateTransportCommand()
		{
			var master_transport = ObvolioApp.Instance.Environment.MasterTransport;
			// Both toggles share one state: disabled under the same rule as above and never
			// checked.
			return CommandState.Normal | (master_transport == null || !master_transport.CanControl ? CommandState.Disabled : default(CommandState));
		}


		public Song Song
		{
			get
			{
				return ObvolioApp.Instance.Song;
			}
		}

		public SetList SetList
		{
			get
			{
				return ObvolioApp.Instance.SetList;
			}
		}

		/// <summary>
		/// Real changes only; listeners are told and the media-player variables that depend on the
		/// selected object are refreshed.
		/// </summary>
		public object ActiveObject
		{
			get
			{
				return _activeObject;
			}

			set
			{
				if (_activeObject == value)
					return;
				_activeObject = value;

				// Fire update handler
				if (ActiveObjectChanged != null)
					ActiveObjectChanged();

                // Raw object variables (setlist song, state, preset) may need updating
                ObvolioApp.Instance.MediaPlayerVariablesChanged();
			}
		}

		public event Action ActiveObjectChanged;
		object _activeObject;


        /// <summary>
        /// Commands ending in "Instant" switch without delayed loading; others use smart delayed
        /// loading. For example, "control.nextSongInstant" gives Off and "control.nextSong" gives
        /// Smart.
        /// </summary>
        static DelayLoadMode IsDelayedCommand(string id)
        {
            if (id.EndsWith("Instant"))
                return DelayLoadMode.Off;
            else
                return DelayLoadMode.Smart;
        }

        /// <summary>
        /// Each handler is bound to an instant and a normal id and gets the invoking id, so
        /// IsDelayedCommand can choose the load mode.
        /// </summary>
        [Command("control.nextSongOrPartInstant")]
        [Command("control.nextSongOrPart")]
        void onNextSongPart(string id)
        {
            // Steps through the set list across songs and their parts, one position forward.
            SetList.LoadNextSongPart(SwitchSongReason.ManualSwitch, 1, IsDelayedCommand(id));
        }

        [Command("control.previousSongOrPartInstant")]
        [Command("control.previousSongOrPart")]
        void onPreviousSongPart(string id)
        {
            SetList.LoadNextSongPart(SwitchSongReason.ManualSwitch, -1, IsDelayedCommand(id));
        }

        [Command("control.nextSongPartInstant")]
        [Command("control.nextSongPart")]
        void onNextPart(string id)
        {
            if (Song != null)
            {
                // Moves one state; whether the end wraps around is the song's own setting.
                Song.NextState(1, IsDelayedCommand(id), Song.WrapAtAndOfStates);
            }
        }

        [Command("control.previousSongPartInstant")]
        [Command("control.previousSongPart")]
        void onPreviousPart(string id)
        {
            if (Song != null)
            {
                Song.NextState(-1, IsDelayedCommand(id), Song.WrapAtAndOfStates);
            }
        }

        [Command("control.firstSongPartInstant")]
        [Command("control.firstSongPart")]
        void onFirstSongPart(string id)
        {
            if (Song != null)
            {
                Song.LoadFirstState(IsDelayedCommand(id));
            }
        }

        [Command("control.lastSongPartInstant")]
        [Command("control.lastSongPart")]
        void onLastSongPart(string id)
        {
            if (Song != null)
            {
                Song.LoadLastState(IsDelayedCommand(id));
            }
        }

        [Command("control.nextSongInstant")]
        [Command("control.nextSong")]
        void onNextSong(string id)
        {
            if (SetList == null)
                return;

            // Uses the SetListSwitch reason, so the save decision comes from
            // AutoSaveSongsFromSetList when OnLoadSong prompts. Wrapping follows the application
            // setting, and the new song opens in its "(first)" state.
            SetList.LoadNextSong(SwitchSongReason.SetListSwitch, 1, IsDelayedCommand(id), ObvolioApp.Instance.WrapAtEndOfSetList, "(first)");
        }

        [Command("control.previousSongInstant")]
        [Command("control.previousSong")]
        void onPreviousSong(string id)
        {
            if (SetList == null)
                return;

            SetList.LoadNextSong(SwitchSongReason.SetListSwitch, -1, IsDelayedCommand(id), ObvolioApp.Instance.WrapAtEndOfSetList, "(first)");
        }

        [Command("control.firstSongInstant")]
        [Command("control.firstSong")]
        void onFirstSong(string id)
        {
            if (SetList == null)
                return;

            SetList.LoadFirstSong(SwitchSongReason.SetListSwitch, IsDelayedCommand(id));
        }

        [Command("control.lastSongInstant")]
        [Command("control.lastSong")]
        void onLastSong(string id)
        {
            if (SetList == null)
                return;

            SetList.LoadLastSong(SwitchSongReason.SetListSwitch, IsDelayedCommand(id));
        }

        [Command("control.nextPreset")]
        void onNextPreset()
        {
            // Works on whatever the selection provider returns, when it supports presets. Next
            // stops at the last preset without wrapping: with 5 presets and preset 4 selected,
            // nothing changes.
            var o = ObvolioApp.Instance.ProvideSelectedObject() as IObjectWithPresets;
            if (o == null)
                return;

            if (o.SelectedPreset + 1 < o.PresetCount)
                o.SelectedPreset++;
        }

        [Command("control.previousPreset")]
        void onPreviousPreset()
        {
            var o = ObvolioApp.Instance.ProvideSelectedObject() as IObjectWithPresets;
            if (o == null)
                return;

            // Stops at 0 without wrapping.
            if (o.SelectedPreset > 0)
                o.SelectedPreset--;
        }

        [Command("control.firstPreset")]
        void onFirstPreset()
        {
            var o = ObvolioApp.Instance.ProvideSelectedObject() as IObjectWithPresets;
            if (o == null)
                return;

            o.SelectedPreset = 0;
        }

        [Command("control.lastPreset")]
        void onLastPreset()
        {
            var o = ObvolioApp.Instance.ProvideSelectedObject() as IObjectWithPresets;
            if (o == null)
                return;

            o.SelectedPreset = o.PresetCount - 1;
        }

        
        [Command("tools.allSoundsOff")]
        void OnAllSoundsOff()
        {
            ObvolioApp.Instance.FireAllSoundsOff();
        }


        [Command("tools.resetAll")]
        void OnResetAll()
        {
            ObvolioApp.Instance.FireResetAll();
        }

        [Command("tools.showHeldNotes")]
        void onShowHeldNotes()
        {
            // Build a list of all held notes and controllers
            var sb = new StringBuilder();
            // Collects held notes and controllers from every active MIDI device into one message;
            // notes are formatted as note names, controllers by number.
            foreach (var md in ObvolioApp.Instance.Environment.ActiveMidiDevices)
            {
                md.EnumHeldEvents((channel, noteOrController, isController) =>
                {
                    if (isController)
                        sb.Append(String.Format("{0} - Channel {1} Controller {2}\n", md.Name, channel, noteOrController));
                    else
                        sb.Append(String.Format("{0} - Channel {1} Note {2}\n", md.Name, channel, MusicalNote.FormatFull(noteOrController)));
                });
            }

            if (sb.Length == 0)
            {
                MessageBox.Information("No currently held notes");
                return;
            }

            MessageBox.Information(sb.ToString());
        }

		#endregion


		#region Misc Commands

		[Command("edit.globalFind")]
		public void OnGlobalFind()
		{
			var dlg = new GlobalFindDialog();
			dlg.DoModal();
		}

		[JsonAttribute("globalFindPlacement")]
		public string GlobalFindPlacement { get; set; }

		[JsonAttribute("globalFindColumnLayout")]
		public Dictionary<int, double> GlobalFindColumnLayout { get; set; }

		[Command("edit.setTranspose")]
		void OnShowTranspose()
		{
			TransposeDialog.ShowDialog();
		}


        [Command("view.quickController")]
        void OnShowQuickController()
        {
            QuickController.CurrentMode = Obvolio.QuickController.Mode.Active;
            if (!QuickController.ShowMenu)
            {
                _mainWindowView.Toolbar.StatusPanel.ShowQuickController();
            }
        }

        /// <summary>
        /// Walks out from the focused view and gives the text to the first quick-entry provider
        /// that accepts it. Returns false when nothing in the focus chain accepted it.
        /// </summary>
        bool AssignQuickControllerText(string str)
        {
            for (View view = _mainWindowView.ActiveFocusedView; view != null; view = view.Superview)
            {
                IQuickEntry provider = view as IQuickEntry;
                if (provider != null)
                {
                    if (provider.OnQuickEntry(str))
                        return true;
                }
            }

            return false;
        }
		#endregion

		#region Transport Commands

		[Command("control.selectMasterTransport")]
		void onSelectMasterTransport()
		{
			_mainWindowView.Toolbar.ChooseMasterTransport();
		}
		#endregion


		#region Countdown Timer

		[Command("control.countdown.show")]
        void onShowCountdownTimer()
        {
			_mainWindowView.Toolbar.ShowCountdownTimer();
        }

        [Command("control.countdown.start")]
        void onStartCountdownTimer()
        {
            ObvolioApp.Instance.CountdownTimer.Start();
        }

        [Command("control.countdown.restart")]
        void onRestartCountdownTimer()
        {
            // Restart is a stop followed by a start, so the countdown begins again from its start
            // value.
            ObvolioApp.Instance.CountdownTimer.Stop();
            ObvolioApp.Instance.CountdownTimer.Start();
        }

        [Command("control.countdown.pause")]
        void onPauseCountdownTimer()
        {
            ObvolioApp.Instance.CountdownTimer.Pause();
        }

        [Command("control.countdown.stop")]
        void onStopCountdownTimer()
        {
            ObvolioApp.Instance.CountdownTimer.Stop();
        }
		#endregion

		#region Timeline
		/// <summary>
		/// The setter ignores assignment; KeepInstance makes settings load into the live timeline
		/// panel instead.
		/// </summary>
		[Json("timelinePanel", KeepInstance = true)]
		public TimelinePanel TimelinePanel
		{
			get
			{
				return _mainWindowView.TimelinePanel;
			}

			set
			{
				// nop
			}
		}
		#endregion

		#region Monitoring Panel
		[Json("statusPanel", KeepInstance=true)]
		public StatusPanel StatusPanel
		{
			get
			{
				return _mainWindowView.Toolbar.StatusPanel;
			}

			set
			{
				// nop
			}
		}
        #endregion

        #region Recording

		[Command("control.startRecording")]
		void onStartRecording()
		{
			// Starting a recording is gated by CheckCanRecord; stopping never is.
			if (RecordingsPanel.CheckCanRecord())
				ObvolioApp.Instance.Recorder.StartRecording();
		}

		[Command("control.stopRecording")]
		void onStopRecording()
		{
			ObvolioApp.Instance.Recorder.StopRecording();
		}

        [Command("control.toggleRecord")]
        void onToggleRecording()
        {
            var recorder = ObvolioApp.Instance.Recorder;
			if (recorder.IsRecording)
			{
				recorder.StopRecording();
			}
			else
			{
				if (RecordingsPanel.CheckCanRecord())
					recorder.StartRecording();
			}
        }

		[CommandState("control.toggleRecord")]
		CommandState onRecordingState()
		{
			return ObvolioApp.Instance.Recorder.IsRecording ? CommandState.Normal | CommandState.Checked : CommandState.Normal;
		}

		[Command("control.enableAutoRecord")]
		void onEnableAutoRecord()
		{
			if (!RecordingsPanel.CheckCanRecord())
				return;

			ObvolioApp.Instance.Recorder.EnableAutoRecord = true;
		}

		[Command("control.disableAutoRecord")]
		void onDisableAutoRecord()
		{
			ObvolioApp.Instance.Recorder.EnableAutoRecord = false;
		}

		[Command("control.toggleAutoRecord")]
		void onToggleAutoRecord()
		{
			// The recording check applies only when turning auto-record on; turning it off always
			// works.
			if (!ObvolioApp.Instance.Recorder.EnableAutoRecord && !RecordingsPanel.CheckCanRecord())
				return;

			ObvolioApp.Instance.Recorder.EnableAutoRecord = !ObvolioApp.Instance.Recorder.EnableAutoRecord;
		}

		[CommandState("control.toggleAutoRecord")]
		CommandState onAutoRecordState()
		{
			return ObvolioApp.Instance.Recorder.EnableAutoRecord ? CommandState.Normal | CommandState.Checked : CommandState.Normal;
		}

		[JsonAttribute("usePerSongRecordingSet")]
		public bool UsePerSongRecordingSet { get; set; }

		[JsonAttribute("recentRecordingSets")]
		List<string> _recentRecordingSets;
		public List<string> RecentRecordingSets
		{
			get
			{
				// Reading prunes missing files, as with the other recent lists.
				_recentRecordingSets.RemoveAll(x => !SafeFileSystem.FileExists(x));
				return _recentRecordingSets;
			}
		}

		#endregion

        #region Metronome

        [Command("control.toggleMetronomeMeasureSound")]
        void onToggleMetronomeMeasureSounds()
        {
            var song = ObvolioApp.Instance.Song;
            if (song!=null)
            {
                // Does nothing without a song; the state handler reports the command disabled in
                // that case.
                song.Metronome.MeasureSoundsEnabled = !song.Metronome.MeasureSoundsEnabled;
            }
        }

        [CommandState("control.toggleMetronomeMeasureSound")]
        CommandState onToggleMetronomeMeasureSources()
        {
            var song = ObvolioApp.Instance.Song;
            if (song == null)
                return CommandState.Disabled;

            return song.Metronome.MeasureSoundsEnabled ? CommandState.Normal | CommandState.Checked : CommandState.Normal;
        }

        #endregion

        #region Background Rack

        [Command("view.backgroundRack")]
        void onViewBackgroundRack()
        {
            if (ObvolioApp.Instance.BackgroundRack != null)
            {
                _mainWindowView.RacksContainer.PushRackBase(ObvolioApp.Instance.BackgroundRack);
            }
        }

        #endregion


        #region Transposer

        [Command("control.transposeUp")]
        void onTransposeUp()
        {
            var song = ObvolioApp.Instance.Song;
            if (song != null)
            {
                // Steps the song's input transpose by one for each command.
                song.InputPorts.Transpose++;
            }
        }

        [Command("control.transposeDown")]
        void onTransposeDown()
        {
            var song = ObvolioApp.Instance.Song;
            if (song != null)
            {
                song.InputPorts.Transpose--;
            }
        }

		#endregion

		#region HideActivePanel

		[Command("view.hideActivePanel")]
		void onHideActivePanel()
		{
			_mainWindowView.onHideActivePanel();
		}

		[CommandState("view.hideActivePanel")]
		CommandState onHideActivePanelState()
		{
			return _mainWindowView.onHideActivePanelState();
		}
        #endregion

        #region license

        [Command("help.changeLicense")]
        void onChangeLicense()
        {
			// The activation is compared before and after the dialog, and a restart is offered
			// only when it changed.
			var last_activation = Edition.LicenseActivation;
            var dlg = new Obvolio.Licensing.LicensingDialog();
            dlg.DoModal();

			// If activation changed, ask to restart
			if (last_activation!=Edition.LicenseActivation)
			{
				if (MessageBox.PromptYesNo(Translation.T("Obvolio needs to restart for these changes to take effect.  Restart now?")))
				{
					Restart();
				}
			}
        }

        [Command("help.userPortal")]
        void onUserPortal()
        {
            Obvolio.Licensing.LicenseManager.Instance.OpenPortal();
        }

        [Command("tools.autoRenewSubscription")]
        void AutoRenewSubscription()
        {
            var dlg = new AutoRenewSubscriptionDialog(Edition.LicenseActivation);
            dlg.DoModal();
        }

        [Command("tools.promptPlatform")]
        void PromptPlatform()
        {
            var dlg = new PromptPlatformDialog();
            dlg.DoModal();
        }

        /// <summary>
        /// Shows the update dialog filled from a new UpdateService with fixed sample data, not the
        /// real update service, so the dialog can be viewed on demand.
        /// </summary>
        [Command("tools.updateAvailable")]
        void UpdateAvailable()
        {
            // Show the update available dialog with sample information
            var dlg = new UpdateAvailableDialog(new UpdateService()
            {
                UpdateInfo = new UpdateInfo()
                {
                    DownloadUrl = "https://www.vendor.example/download",
                    Message = "Update Info Message",
                    MoreInfoUrl = "https://www.vendor.example/support/releaseNotes4000",
                    Builds = new List<UpdateInfo.BuildInfo>()
                    {
                        new UpdateInfo.BuildInfo()
                        {
                            Build = "4999",
                            Experimental = false,
                            ReleaseDate = "31 December, 2022",
                            Points = new List<string>()
                            {
                                "New - something exciting",
                                "Fixed - something annoying",
                                "Enhanced - something uncool",
                            },
                        },
                    },
                },
            });
            dlg.DoModal();
        }
        #endregion

        #region Tools

        [Command("tools.openSettingsFolder")]
        void onOpenSettingsFolder()
        {
            Platform.OpenFolderInShell(ObvolioApp.Instance.SettingsFolder);
        }

        #endregion


        #region Help enable/disable settings

		/// <summary>
		/// The hidden help panels are a bitmask kept by TipPanel; the setting is that mask cast
		/// between TipFlag and UInt32.
		/// </summary>
		[JsonAttribute("hiddenTips")]
		public TipFlag HiddenTips { 
            get
            {
                return (TipFlag)TipPanel.GetHiddenPanels();
            }
            set
            {
                TipPanel.SetHiddenPanels((UInt32)value);
            }
        }

        /// <summary>
        /// Older on/off setting: true loads as full tooltips and false as values only. It always
        /// writes false, so it carries no information into new saves.
        /// </summary>
        [Json("enableTooltips", Deprecated=true)]
        public bool _deprecated_enableTooltips
        {
            get
            {
                // Doesn't matter
                return false;
            }
            set
            {
                TooltipsMode = value ? TooltipsMode.FullDescription : TooltipsMode.ValuesOnly;
            }
        }

        [JsonAttribute("tooltipsMode")]
        public TooltipsMode TooltipsMode
        {
            get { return ObvolioTooltipInfo.Mode; }
            // Tooltips are turned off entirely only for NoTips; both other modes keep them on.
            set
            {
                ObvolioTooltipInfo.Mode = value;
                EnableTooltips = value != TooltipsMode.NoTips;
            }
        }

		[Command("help.tooltipsFull")]
		public void onToolTipsFull()
		{
            TooltipsMode = TooltipsMode.FullDescription;
		}

		[Command("help.tooltipsValues")]
		public void onToolTipsValues()
		{
            TooltipsMode = TooltipsMode.ValuesOnly;
		}

        [Command("help.tooltipsNone")]
        public void onToolTipsNone()
        {
            TooltipsMode = TooltipsMode.NoTips;
        }

		[CommandState("help.tooltipsFull")]
		public CommandState onToolTipsFullState()
		{
			return ObvolioTooltipInfo.Mode == TooltipsMode.FullDescription ? CommandState.Checked : CommandState.Normal;
		}

		[CommandState("help.tooltipsValues")]
		public CommandState onToolTipsValuesState()
		{
			return ObvolioTooltipInfo.Mode == TooltipsMode.ValuesOnly ? CommandState.Checked : CommandState.Normal;
		}

		[CommandState("help.tooltipsNone")]
		public CommandState onToolTipsNoneState()
		{
			return ObvolioTooltipInfo.Mode == TooltipsMode.NoTips ? CommandState.Checked : CommandState.Normal;
		}

		[Command("help.inAppTips")]
		public void onToggleInAppTips()
		{
			// Hides every help panel unless the mask already equals the all-hidden value; only an
			// exact match shows them all again. A partly hidden set is therefore hidden fully
			// first.
			if (TipPanel.GetHiddenPanels() != 0x7B)
				TipPanel.SetHiddenPanels(0x7B);
			else
				TipPanel.SetHiddenPanels(0);
		}


		[CommandText("help.inAppTips")]
		public string onToggleInAppTipsState()
		{
			// The menu text follows the same exact-match test as the toggle.
			if (TipPanel.GetHiddenPanels() != 0x7B)
				return Translation.T("Hide Help &Panels");
			else
				return Translation.T("Show Help &Panels");
		}

		#endregion


		#region Progress Dialog
		public static Window ProgressDialog { get; set; }
		#endregion

		#region Custom Colors

		[JsonAttribute("customColors")]
		BasicColors.ColorSpec[] CustomColors
		{
			get { return BasicColors.ColorSpecs; }
			set { BasicColors.ColorSpecs = value; }
		}

		[JsonAttribute("customColorBackgroundOpacity")]
		float CustomColorBackgroundOpacity
		{
			get { return BasicColors.BackgroundColorOpacity; }
			set { BasicColors.BackgroundColorOpacity = value; }
		}

		#endregion

		#region Keyboard Capture
		[JsonAttribute("onscreenKeyboardRangeMin")]
		public int OnscreenKeyboardRangeMin
		{
			get
			{
				// Write-through to the on-screen keyboard control, which stores the range.
				return KeyboardPanel.Keyboard.KeyMin;
			}

			set
			{
				KeyboardPanel.Keyboard.KeyMin = value;
			}
		}

		[JsonAttribute("onscreenKeyboardRangeMax")]
		public int OnscreenKeyboardRangeMax
		{
			get
			{
				return KeyboardPanel.Keyboard.KeyMax;
			}

			set
			{
				KeyboardPanel.Keyboard.KeyMax = value;
			}
		}

		[JsonAttribute("onscreenKeyboardShowMidiNoteNumbers")]
		public bool OnscreenKeyboardShowMidiNoteNumbers
		{
			get { return KeyboardPanel.Keyboard.ShowMidiNoteNumbers; }
			set { KeyboardPanel.Keyboard.ShowMidiNoteNumbers = value; }
		}


		[CommandState("tools.keyboardCapture")]
		CommandState onCommandStateKeyboardCapture()
		{
			// Checked while capture is on, in every capture mode.
			return _keyboardCaptured ? CommandState.Checked : default(CommandState);
		}

		[Command("tools.keyboardCapture")]
		void onKeyboardCapture()
		{
			KeyboardCaptured = !KeyboardCaptured;
		}



		/// <summary>
		/// Filter for the capture hook. It acts only when the quick controller is off and skips
		/// navigation keys. On key-down the toggle shortcut is recognised here so it still works
		/// while keys are captured. In System mode it may only turn capture off, since turning it
		/// on there is left to the command. Other keys go to the on-screen keyboard only while
		/// capture is on.
		/// </summary>
		bool KeyboardCaptureCallback(Key key)
		{
			// Only respond to typing mode
			if (QuickController.CurrentMode != QuickController.Mode.Off)
				return false;

			// Ignore uncapturable keys
			if (IsUncapturableKey(key.KeyCode))
				return false;

			// Check for toggle key, but only in key-down 
			if (key.EventKind==KeyEventKind.Down)
			{
				// Matched in the current shortcut context, like normal shortcut dispatch.
				var match = ShortcutKeys.FindMatch(key, GetShortcutKeyContext());
				if (match != null && match.id == "tools.keyboardCapture")
				{
					if (KeyboardCaptured || this.KeyboardCaptureMode != KeyboardCaptureMode.System)
					{
						KeyboardCaptured = !KeyboardCaptured;
						return true;
					}
				}

			}


			if (!KeyboardCaptured)
				return false;


			// Ok, let the keyboard handle it
			return _mainWindowView.KeyboardPanel.Keyboard.HandleKeyEvent(key, true);
		}
		#endregion

		#region Pedals

        [Command("control.flashTempo")]
		void onFlashTempo()
		{
			// Flashing is stored on the tempo indicator, which is also saved as a setting.
			TempoIndicator.EnableFlashing = !TempoIndicator.EnableFlashing;
		}

        [Command("control.tapTempoSettings")]
        void onTapTempoSettings()
        {
            new TempoDetectorSettingsDialog().DoModal();
        }


		[CommandState("control.flashTempo")]
		CommandState onFlashTempoState()
		{
			return TempoIndicator.EnableFlashing ? CommandState.Checked : CommandState.Normal;
		}

		[Command("control.flashTempoWhenStopped")]
		void onFlashTempoWhenStopped()
		{
			TempoIndicator.FlashTempoWhenStopped = !TempoIndicator.FlashTempoWhenStopped;
		}

		[CommandState("control.flashTempoWhenStopped")]
		CommandState onFlashTempoWhenStoppedState()
		{
			return TempoIndicator.FlashTempoWhenStopped ? CommandState.Checked : CommandState.Normal;
		}

        #endregion


        #region Popups

        [Command("view.togglePopups", ContextSensitive = false)]
        void onTogglePopups()
        {
            // Both popup commands are not context sensitive, so they work from any focused view.
            ToggleModelessWindows();
        }

        [Command("view.closePopups", ContextSensitive = false)]
        void onClosePopups()
        {
            OnCloseModelessWindows();
        }
        #endregion

        #region Misc Panel Focus

		public void CancelPanelFocus()
		{
			// Focus goes to the racks container, the main content area.
			_mainWindowView.RacksContainer.TakeFocus(false);
		}

		#endregion

		#region Set List Grid

		[Command("edit.find")]
		void onFind()
		{
			// Does nothing in editions without set lists. Otherwise find shows the grid and opens
			// its filter.
			if (!Edition.Has(Feature.SetLists))
				return;

            SetListGridVisible = true;
            _mainWindowView.SetListGrid.OnFilter(true);
        }

		#endregion

        #region Tap Tempo

        [Command("control.tapTempo")]
        void onTapTemp()
        {
            // Each tap goes to the tempo indicator, which derives the tempo from the taps.
            TempoIndicator.OnTapTempo();
        }


        #endregion

        #region Tray Icon

        bool _showTrayIcon;
        [JsonAttribute("showTrayIcon")]
        public bool ShowTrayIcon
        {
            get { return _showTrayIcon; }
            set
            {
                // Real changes only; the icon is created or removed at once.
                if (_showTrayIcon == value)
                    return;

                _showTrayIcon = value;
                UpdateNotifyIcon();
            }
        }

        [JsonAttribute("minimizeToTray")]
        public bool MinimizeToTray
        {
            // Minimizing to the tray uses the window's HideWhenMinimized behaviour.
            get { return HideWhenMinimized; }
            set { HideWhenMinimized = value; }
        }

        #endregion

        #region Theme

        [Command("tools.reloadTheme")]
        public void ReloadTheme()
        {
            Theme.Reload();
        }

        Timer _themeLoadtimer;

        /// <summary>
        /// Merges bursts of reload requests. The work runs on the UI thread, where a pending timer
        /// is restarted, otherwise a 0.1 second timer is created that clears itself and reloads.
        /// For example, three requests within 50 ms cause a single reload 0.1 seconds after the
        /// last one.
        /// </summary>
        public void ReloadThemeDelayed()
        {
            UIThread.Callback(() =>
            {
                // Restart the timer if already pending
                if (_themeLoadtimer != null)
                {
                    _themeLoadtimer.Restart();
                    return;
                }

                _themeLoadtimer = new Timer(0.1, () =>
                {
                    _themeLoadtimer.Dispose();
                    _themeLoadtimer = null;
                    ReloadTheme();
                }, true);
            });
        }

        #endregion

        #region Formatting

        /// <summary>
        /// Display formats for notes and program numbers. They are stored here but take effect only
        /// through Apply, which loading calls and which copies them into the global formatters.
        /// Changed compares these values with the globals.
        /// </summary>
        public class FormatSettings : IJsonLoaded
        {
            public FormatSettings()
            {
                BaseProgramNumber = 1;
                ProgramNumberFormat = ProgramNumberFormat.Combined;
                RpnFormat = default(RpnFormat);
                OctaveOffset = 1;
            }

            [JsonAttribute("baseProgramNumber")]
            public int BaseProgramNumber { get; set; }

            /// <summary>
            /// Older setting: true loads as the combined program number format, false as separate.
            /// It always writes false.
            /// </summary>
            [JsonAttribute("combinedProgramBanks", Deprecated = true)]
            public bool _CombinedProgramBanks
            {
                get
                {
                    return false;
                }
                set
                {
                    ProgramNumberFormat = value ? ProgramNumberFormat.Combined : ProgramNumberFormat.Separate;
                }
            }

            [JsonAttribute("programNumberFormat")]
            public ProgramNumberFormat ProgramNumberFormat { get; set; }

            [JsonAttribute("rpnFormat")]
            public RpnFormat RpnFormat { get; set; }

            [JsonAttribute("octaveOffset")]
            public int OctaveOffset { get; set; }

            public bool Changed
            {
                get
                {
                    return OctaveOffset != MusicalNote.OctaveOffset ||
                        ProgramNumberFormat != ProgramNumber.DisplayFormat ||
                        BaseProgramNumber != ProgramNumber.BaseProgram ||
                        RpnFormat != RpnNumber.DisplayFormat;
                }
            }

            public void Apply()
            {
                MusicalNote.OctaveOffset = OctaveOffset;
                ProgramNumber.DisplayFormat = ProgramNumberFormat;
                ProgramNumber.BaseProgram = BaseProgramNumber;
                RpnNumber.DisplayFormat = RpnFormat;
            }

            void IJsonLoaded.OnJsonLoaded(IJsonReader r)
            {
                Apply();
            }
        }

        #endregion
    }
}
