/*
 * Floating window that hosts a plugin's editor view, which is either its own GUI editor or a
 * parameter editor. Create builds and opens it under a busy cursor, and the constructor restores
 * the saved placement, sets the shortcut keys and wires up command routing. The open and close
 * hooks set the plugin's matching open flag and save placement and detached state under the view's
 * settings key and that key plus "Detached". User resizes are passed down to the view, while
 * resizes the view requests through ResizeFrame are flagged so they are not fed back into it.
 */
using System.Linq;
using Topten.GuiKit;
using Cantabile.Racks;

namespace Cantabile
{
	public class PluginEditorDialog : Dialog, IPluginEditorViewSite
	{
		public static PluginEditorDialog Create(Plugin plugin, bool useParameterEditor)
		{
			using (new HourGlassCursor())
			{
				var dlg = new PluginEditorDialog(plugin, useParameterEditor);
				dlg.Open();
				return dlg;
			}
		}

		private PluginEditorDialog(Plugin plugin, bool useParameterEditor)
		{
			_plugin = plugin;

			// Set the windows title
			this.Title = _plugin.Name;

			// Default to child of main window
			this.Owner = MainWindow.Instance;

			// Set up layout
			Content = _view = new PluginEditorView(this, plugin, useParameterEditor);

			// Don't nudge window size
			ShouldConstrainToClientMeasure = false;

			// Set parameter editor size constraints
			if (_view.ParameterEditor)
			{
				// This constructor minimum is later replaced in OnWillOpen by a 450-wide minimum
				// with a measured height.
				MinimumSize = new Size(320, 160);
			}

			// Can the window be resized
			Resizeable = _view.Resizeable;

			// Deafult to non-scrolling (sometimes we need it)
			_view.Scrollable = false;

			// Restore saved position
			if (_plugin.UISettings.ContainsKey(_view.SettingsKey))
			{
				// Restores the placement string that SaveLayout or OnWillClose stored under the
				// same key.
				string placement = _plugin.UISettings[_view.SettingsKey] as string;
				Placement = placement;
			}

			// Setup shortcut keys
			ShortcutKeys = new ShortcutKeys(new ShortcutKey[]
			{
				new ShortcutKey("Alt+-",			"view.panelMenu"),
				new ShortcutKey("Alt+Left",			"pluginEditor.previousProgram"),
				new ShortcutKey("Alt+Right",		"pluginEditor.nextProgram"),
				new ShortcutKey("Alt+P",			"pluginEditor.chooseProgram"),
				new ShortcutKey("Alt+F",			"pluginEditor.showMenu"),
				new ShortcutKey("Alt+G",			"pluginEditor.gainControl"),
				new ShortcutKey("Alt+B",			"insert.createPluginParameterBinding"),
				new ShortcutKey("Escape",			"pluginEditor.close"),
				new ShortcutKey("Alt+R",            "pluginEditor.randomize"),
				new ShortcutKey("Ctrl+Shift+X",     "pluginEditor.toggleEditor"),
				new ShortcutKey("Ctrl+C",           "edit.copy"),
				new ShortcutKey("Ctrl+V",           "edit.paste"),
			});

			ShortcutKeys.UpdateMenu(_view.FileMenu);

			// Create the command dispatcher
			_commandDispatcher = new CommandDispatcher(this);

			// Create the command bubbler
			_bubbleTarget = new BubblingCommandTarget<object>()
			{
				GetContext = () => _view.InactiveFocusedView,
				GetOuterContext = (v) =>
				{
					// Command context walks from the focused view up through its superviews; the
					// editor view or a null context hands off to the dialog itself, and the dialog
					// ends the chain with null.
					if (v == this)
						return null;

					if (v == _view || v == null)
						return this;

					return ((View)v).Superview;
				}
			};

			// Seeded so OnPositionChanged reacts only when the size actually differs from this
			// value.
			_lastSize = Size;
		}

		public override void OnClose()
		{
			if (_plugin != null)
			{
				// Clears the flag matching the editor kind, mirroring what OnWillOpen set.
				if (_view.ParameterEditor)
				{
					_plugin.ParameterEditorOpen = false;
				}
				else
				{
					_plugin.GuiEditorOpen = false;
				}
			}
			base.OnClose();
		}

		protected override bool OnUnhandledPreviewKeyEvent(Topten.GuiKit.Key key)
		{
			// Alt+F4
			if (key.EventKind == KeyEventKind.Down && key.KeyCode == (int)Keycode.F4 && Keyboard.IsKeyPressed((int)Keycode.Alt))
				return false;

			// If the plugin view and one of its subview have focus, don't close for Esc
			if (_view != null)
			{
				if (_view.PluginNativeView?.DoesContentContainFocus ?? false)
				{
					return false;
				}
			}

			// Otherwise close on escape
			return true;
		}

		#region IPluginEditorViewSite Members

		bool IPluginEditorViewSite.IsDocked()
		{
			return false;
		}

		void IPluginEditorViewSite.Close()
		{
			OnClose();
		}

		void IPluginEditorViewSite.Activate()
		{
			Activate();
		}

		void IPluginEditorViewSite.UpdateTitle(string name)
		{
			Title = name;
		}

		void IPluginEditorViewSite.SaveLayout()
		{
			// Uses the same keys that OnWillClose writes and that the constructor and OnWillOpen
			// read back.
			_plugin.UISettings[_view.SettingsKey] = Placement;
			_plugin.UISettings[_view.SettingsKey + "Detached"] = Owner == null;
		}

		void IPluginEditorViewSite.ResizeFrame()
		{
			if (_view != null)
			{
				if (_view.PluginNativeView != null)
				{
					// The flag stops OnPositionChanged from pushing the size back into the view
					// while the frame is sized to fit it.
					_sizingFrameToContent = true;
					SizeToContent();
					_sizingFrameToContent = false;
				}
			}
		}

		protected override Size OnConstrainSize(Size size)
		{
			return _view.ConstrainSize(size);
		}

		Size _lastSize;
		bool _sizingFrameToContent;
		protected override void OnPositionChanged()
		{
			if (!IsOpen)
				return;

			// Moves that leave the size unchanged stop here; _lastSize is updated even during
			// content sizing so that size is not seen as new later.
			if (_lastSize == Size)
				return;

			_lastSize = Size;
			if (!_sizingFrameToContent)
			{
				_view.SizeToFrame(Size);
			}
			base.OnPositionChanged();
		}

		void IPluginEditorViewSite.AdjustFrameSize(double dx, double dy)
		{
			// Adjusts by deltas: a 400x300 frame with dx 20 and dy -10 becomes 420x290.
			Size = new Size(Size.Width + dx, Size.Height + dy);
		}

		protected override void OnDidOpen()
		{
			base.OnDidOpen();
			if (_view != null)
				_view.TakeFocus(true);
		}

		protected override void OnWillOpen()
		{
			// A parameter editor gets a 450-wide minimum with the client's minimum measured height
			// at the current DPI scale.
			if (_view.ParameterEditor)
			{
				// Ensure minimum size set for the top of the current screen
				MinimumSize = new Size(450, Client.MeasureSize(DpiScale, MeasureKind.Minimum).Value.Height);
			}

			// Set detached
			if (_plugin.UISettings.ContainsKey(_view.SettingsKey + "Detached"))
			{
				// A saved detached state opens the window without an owner and allows minimizing,
				// the same state onDetached switches to.
				if ((bool)_plugin.UISettings[_view.SettingsKey + "Detached"])
				{
					Owner = null;
					CanMinimize = true;
				}
			}

			// Mark as being open
			if (_view.ParameterEditor)
			{
				_plugin.ParameterEditorOpen = true;
			}
			else
			{
				_plugin.GuiEditorOpen = true;
			}

			// A dialog-hosted editor is never docked, matching IsDocked returning false.
			_plugin.GuiEditorDocked = false;


			base.OnWillOpen();
		}

		protected override void OnWillClose()
		{
			if (_plugin != null)
			{
				// Save final position
				_plugin.UISettings[_view.SettingsKey] = Placement;
				// A null Owner means detached; it is stored so the next open restores it.
				_plugin.UISettings[_view.SettingsKey + "Detached"] = Owner == null;
			}

			base.OnWillClose();
		}

		protected override void OnDidClose()
		{
			_view.DisconnectPlugin();
			base.OnDidClose();
		}

		#endregion

		#region Commands

		// Notifications from menu
		[Command("pluginEditor.detached")]
		void onDetached()
		{
			// Toggles between owned by the main window (not minimizable) and detached
			// (minimizable).
			if (Owner == null)
			{
				Owner = MainWindow.Instance;
				CanMinimize = false;
			}
			else
			{
				Owner = null;
				CanMinimize = true;
			}
		}
		[CommandState("pluginEditor.detached")]
		CommandState onDetachedState()
		{
			// The menu item is checked while the window is detached.
			return Owner == null ? CommandState.On : CommandState.Available;
		}

		#endregion

		PluginEditorView _view;
		Plugin _plugin;

		CommandDispatcher _commandDispatcher;
		BubblingCommandTarget<object> _bubbleTarget;

		public override ICommandTarget GetCommandTarget()
		{
			return _bubbleTarget;
		}

		// Dispatch commands to this dialog and push back into the plugin view
		public override ICommandTarget GetCommandTarget(string id)
		{
			// Every command id is routed to the dispatcher, while the id-less overload returns the
			// bubbling target.
			return _commandDispatcher;
		}
	}
}
