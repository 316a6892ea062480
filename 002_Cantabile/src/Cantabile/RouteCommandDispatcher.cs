/*
 * Sends menu and keyboard commands for one audio or MIDI route to handlers that act on the route
 * it holds, and reports whether each command is allowed or hidden. MIDI-only commands cast the
 * route to MidiRoute and either return early or report Hidden when the cast fails. The dispatcher
 * adds itself as its own target in the constructor, and the Route setter can point it at another
 * route without rebuilding it. Context menus are built once for each route kind and cached in
 * static fields shared by every instance. Binding creation makes sure the route has a name, then
 * hands off to the main window view returned by the supplied delegate.
 */
using Cantabile.Racks;
using System;
using System.Linq;
using Cantabile.Dialogs;
using Topten.GuiKit;

namespace Cantabile
{
	/// <summary>
	/// A command dispatcher associated with a route
	/// </summary>
	class RouteCommandDispatcher : RoutableObjectCommandDispatcher
	{
		/// <summary>
		/// The view provider is kept as a delegate and is only called when a binding is created.
		/// The route may be null here and set later through Route.
		/// </summary>
		public RouteCommandDispatcher(Func<MainWindowView> provideMainWindowvView, Route route = null)
		{
			_provideMainWindowView = provideMainWindowvView;
			_route = route;
			AddTarget(this);
		}

		public Route Route
		{
			get { return _route; }
			set { _route = value; }
		}

		[Command("edit.midiRouteSettings")]
		public void OnMidiSettings()
		{
			var midiRoute = _route as MidiRoute;
			if (midiRoute != null)
				MidiRouteSettingsDialog.Show(midiRoute);
		}

		[CommandState("edit.midiRouteSettings")]
		CommandState onCommandStateMidiSettings()
		{
			// Allowed is always set, and Hidden is added for non-MIDI routes, so an audio route
			// gets Allowed|Hidden rather than plain Hidden.
			return CommandState.Allowed | (_route is MidiRoute ? 0 : CommandState.Hidden);
		}

		[Command("edit.rename")]
		private void onRename()
		{
			var dlg = new RenameDialog("Rename Route", _route.Name, x =>
			{
				if (string.IsNullOrEmpty(x))
					return;

				// Every route of every object under the route owner's owner is checked. A name
				// that matches any other route, compared case-sensitively, throws ValidationError
				// to reject it. Empty input returns before this check.
				if (_route.Owner.Owner.Objects.SelectMany(y => y.Routes).Any(y => y != _route && y.Name == x))
					throw new ValidationError(string.Format("Another route already has the name '{0}'", x));
			});
			// A blank name is accepted, which leaves the route unnamed.
			dlg.AllowBlank = true;
			// When the dialog is confirmed, the rename goes through the owning rack, cast to
			// RackBase, rather than being set on the route directly.
			if (dlg.DoModal())
			{
				((RackBase)_route.Owner.Owner).RenameRoute(_route, dlg.NewName);
			}
		}

		[Command("edit.SetKeyRange")]
		private void onSetKeyRange()
		{
			// Get the route
			var route = _route as MidiRoute;
			if (route == null)
				return;

			// Ensure key range is showing on the name item
			route.ShowKeyRange = true;

			// Invoke keyboard to sumon the keyboard for editing
			MainWindow.Instance.KeyboardPanel.EditKeyRange(route);
		}

		[CommandState("edit.SetKeyRange")]
		private CommandState onSetKeyRangeState()
		{
			// Get the route
			var route = _route as MidiRoute;
			// Set Key Range is hidden for disabled MIDI routes as well as for non-MIDI routes.
			if (route == null)
				return CommandState.Hidden;

			// Is route enabled
			if (!route.Enabled)
				return CommandState.Hidden;

			return CommandState.Allowed;
		}

		[Command("edit.ClearKeyRange")]
		private void onClearKeyRange()
		{
			var route = _route as MidiRoute;
			if (route == null)
				return;

			// 0 to 127 spans the whole MIDI note range. onClearKeyRangeState treats this same pair
			// as the default and hides the command for it.
			route.KeyRangeMin = 0;
			route.KeyRangeMax = 127;
		}

		[CommandState("edit.ClearKeyRange")]
		private CommandState onClearKeyRangeState()
		{
			// Get the route
			var route = _route as MidiRoute;
			if (route == null)
				return CommandState.Hidden;

			// Default key range?
			if (route.KeyRangeMin == 0 && route.KeyRangeMax == 127)
				return CommandState.Hidden;

			return CommandState.Allowed;
		}

		[CommandState("edit.incrementFine")]
		[CommandState("edit.decrementFine")]
		[CommandState("edit.incrementCoarse")]
		[CommandState("edit.decrementCoarse")]
		private CommandState OnIncDecState()
		{
			return _route is MidiRoute ? CommandState.Allowed : CommandState.Hidden;
		}

		[CommandText("edit.incrementFine")]
		private string OnIncrementFineText()
		{
			return "Increment Transpose".T();
		}

		[CommandText("edit.decrementFine")]
		private string OnDecrementFineText()
		{
			return "Decrement Transpose".T();
		}

		[Command("edit.incrementFine")]
		[Command("edit.decrementFine")]
		[Command("edit.incrementCoarse")]
		[Command("edit.decrementCoarse")]
		private void OnIncDecTranspose(string command)
		{
			var route = _route as MidiRoute;
			if (route == null)
				return;

			// Fine steps move one semitone and coarse steps move twelve. For example, a Transpose
			// of 3 followed by decrementCoarse gives -9. A command that matches no case leaves
			// step at 0, so Transpose is reassigned unchanged.
			int step = 0;
			switch (command)
			{
				case cmd.edit.incrementFine: step = 1; break;
				case cmd.edit.decrementFine: step = -1; break;
				case cmd.edit.incrementCoarse: step = 12; break;
				case cmd.edit.decrementCoarse: step = -12; break;
			}

			route.Transpose += step;
		}

		[Command("insert.createBinding")]
		public void OnCreateBinding()
		{
			// Route must have a name for bindings to work
			if (string.IsNullOrEmpty(_route.Name))
			{
				// The last clicked view is captured before the prompt and rename dialogs and put
				// back afterwards, so the binding step below sees the view that was current before
				// the prompt.
				var viewBeforePrompt = View.LastClickedView;

				if (!MessageBox.PromptYesNo("Before creating bindings to a route, you must give the route a name (via Edit menu -> Rename).\n\nDo you want to name this route now?".T()))
					return;
				onRename();
				// If the rename was cancelled or left blank, the route still has no name and
				// binding creation stops.
				if (string.IsNullOrEmpty(_route.Name))
					return;

				View.LastClickedView = viewBeforePrompt;
			}

			// Target route selected, defer it this main window view
			_provideMainWindowView().onCreateBinding();
		}

		[CommandState("edit.learnKeyRange")]
		[CommandState("edit.learnTranspose")]
		CommandState onLearnCommandState()
		{
			return (_route is MidiRoute) ? CommandState.Allowed : CommandState.Hidden;
		}


		[Command("edit.learnKeyRange")]
		void onLearnKeyRange()
		{
			var midiRoute = _route as MidiRoute;
			if (midiRoute != null)
			{
				// The popup is constructed and not stored. Constructing it is the only action
				// taken here.
				new LearnKeyRangePopup(midiRoute);
			}
		}

		[Command("edit.learnTranspose")]
		void onLearnTranspose()
		{
			var midiRoute = _route as MidiRoute;
			if (midiRoute != null)
			{
				new LearnTransposePopup(midiRoute);
			}
		}

		[CommandState("edit.ClearTranspose")]
		CommandState onClearTransposeCommandState()
		{
			var midiRoute = _route as MidiRoute;
			if (midiRoute != null)
			{
				// Clear Transpose only appears when there is a non-zero transpose to clear.
				if (midiRoute.Transpose != 0)
				{
					return CommandState.Allowed;
				}
			}
			return CommandState.Hidden;
		}

		[Command("edit.ClearTranspose")]
		void onClearTranspose()
		{
			var midiRoute = _route as MidiRoute;
			if (midiRoute != null)
			{
				midiRoute.Transpose = 0;
			}
		}


		/// <summary>
		/// These menus are static, so all dispatchers share one menu for each route kind.
		/// </summary>
		private static Menu _contextMenuAudio;
		private static Menu _contextMenuMidi;

		Func<MainWindowView> _provideMainWindowView;
		Route _route;

		public override Menu GetContextMenu()
		{
			if (_route is MidiRoute)
			{
				if (_contextMenuMidi == null)
				{
					// Items that depend on the MidiFilter or MidiKeyChord features are hidden
					// according to Edition. This is read only once, when the menu is first built.
					_contextMenuMidi = new Menu
					{
						InitItems = new MenuBase[] {
                        new MenuItem("MIDI &Filters...".T(), cmd.edit.midiFilters) { Hidden = !Edition.Has(Feature.MidiFilter) },
                        new MenuItem("MIDI &Route Settings...".T(), cmd.edit.midiRouteSettings),
                        new MenuItem("MIDI Mo&nitor".T(), cmd.view.midiMonitor),
						new MenuSeparator(),
						new MenuItem("Set Key Range...".T(), cmd.edit.SetKeyRange) {Hidden = !Edition.Has ( Feature.MidiKeyChord ) },
						new MenuItem("Learn Key Range...".T(), cmd.edit.learnKeyRange) {Hidden = !Edition.Has ( Feature.MidiKeyChord ) },
						new MenuItem("Clear Key Range".T(), cmd.edit.ClearKeyRange) {Hidden = !Edition.Has ( Feature.MidiKeyChord ) },
						new MenuSeparator(),
						new MenuItem("Learn Transpose...".T(), cmd.edit.learnTranspose) {Hidden = !Edition.Has ( Feature.MidiKeyChord ) },
						new MenuItem("Clear Transpose".T(), cmd.edit.ClearTranspose) {Hidden = !Edition.Has ( Feature.MidiKeyChord ) },
						new MenuSeparator() {Hidden = !Edition.Has ( Feature.MidiKeyChord ) },
						new MenuItem("C&ut".T(), cmd.edit.cut),
                        new MenuItem("&Copy".T(), cmd.edit.copy),
                        new MenuItem("&Paste".T(), cmd.edit.paste),
                        new MenuItem("&Delete".T(), cmd.edit.delete)
                    }
					};
				}

				// FilterMenu runs on every request for the MIDI menu. The audio menu is returned
				// without it.
				CommandAuth.FilterMenu(_contextMenuMidi);
				return _contextMenuMidi;
			}

			if (_contextMenuAudio == null)
			{
				_contextMenuAudio = new Menu
				{
					InitItems = new MenuBase[] {
                        new MenuItem("C&ut".T(), cmd.edit.cut),
                        new MenuItem("&Copy".T(), cmd.edit.copy),
                        new MenuItem("&Paste".T(), cmd.edit.paste),
                        new MenuItem("&Delete".T(), cmd.edit.delete)
                    }
				};
			}
			return _contextMenuAudio;
		}

		public override void InvokePrimaryAction()
		{
			// For MIDI routes the primary action opens the route settings. For audio routes it
			// does nothing.
			if (_route is MidiRoute)
			{
				OnMidiSettings();
			}
		}
	}
}
