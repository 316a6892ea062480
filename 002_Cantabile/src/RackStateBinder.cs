/*
 * Exposes a rack document's states, gains and lifecycle events as binding targets and sources.
 * Each [Action] method builds a binding object whose lambdas look up the rack through host() only
 * when they run. A binding can therefore be created before any rack is attached, but invoking it
 * without one throws. SetHost relays the rack's events into the private PrioritizedEvent fields.
 * Source bindings subscribe to those relays with a priority and unsubscribe through their reset
 * handler, so their subscriptions survive a change of rack.
 */
using Cantabile;
using Cantabile.Bindings;
using Cantabile.Racks;
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.JsonKit;

internal abstract class RackStateBinder : ValueBinding
{
	/// <summary>
	/// Null until SetHost is given a rack. Apart from SetHost, only the selectedStateName getter
	/// reads it directly, so it can return null instead of throwing.
	/// </summary>
	protected RackDocument _host;

	/// <summary>
	/// Each relay is created once and never replaced. SetHost relinks it to the matching event of
	/// whichever rack is current, and bindings attach their actions to the relay itself, so those
	/// actions stay registered across rack changes.
	/// </summary>
	private PrioritizedEvent _evtOutputGainChanged = new PrioritizedEvent();
	private PrioritizedEvent _evtInputGainChanged = new PrioritizedEvent();
	private PrioritizedEvent _evtInputSendBalanceChanged = new PrioritizedEvent();
	private PrioritizedEvent _evtPlaybackChanged = new PrioritizedEvent();
	private PrioritizedEvent _evtWiringCleared = new PrioritizedEvent();
	private PrioritizedEvent _evtStateChanged = new PrioritizedEvent();
	private PrioritizedEvent _evtStateChangeStarting = new PrioritizedEvent();
	private PrioritizedEvent _evtStateListChanged = new PrioritizedEvent();

	public RackStateBinder(string id, string name) : base(id, name)
	{
	}

	protected virtual void SetHost(RackDocument host)
	{
		// Returning early on the same rack keeps the relays from being linked twice and stops the
		// refresh below from firing needlessly.
		if (_host == host)
			return;

		// The old rack's events are only reachable through _host, so unlinking must happen before
		// the field is reassigned. Passing null leaves every relay detached.
		if (_host != null)
		{
			// Unhook events
			_evtStateListChanged.Unlink(_host.stateListChanged);
			_evtPlaybackChanged.Unlink(_host.playbackChanged);
			_evtWiringCleared.Unlink(_host.wiringCleared);
			_evtStateChanged.Unlink(_host.stateChanged);
			_evtStateChangeStarting.Unlink(_host.stateChangeStarting);
			_evtInputGainChanged.Unlink(_host.GetMainInput().gainChanged);
			_evtInputSendBalanceChanged.Unlink(_host.GetMainInput().Changed);
			_evtOutputGainChanged.Unlink(_host.GetMainOutput().levelMeter);
		}

		_host = host;

		if (_host != null)
		{
			// Hook events
			_evtStateListChanged.Link(_host.stateListChanged);
			_evtPlaybackChanged.Link(_host.playbackChanged);
			_evtWiringCleared.Link(_host.wiringCleared);
			_evtStateChanged.Link(_host.stateChanged);
			_evtStateChangeStarting.Link(_host.stateChangeStarting);
			_evtInputGainChanged.Link(_host.GetMainInput().gainChanged);
			_evtInputSendBalanceChanged.Link(_host.GetMainInput().Changed);
			_evtOutputGainChanged.Link(_host.GetMainOutput().levelMeter);
		}

		// Fires the gain, send balance and state list relays so value sources republish for the
		// new rack at once. The playback, wiring and state change relays are not fired here.
		_evtOutputGainChanged.Invoke();
		_evtInputGainChanged.Invoke();
		_evtInputSendBalanceChanged.Invoke();
		_evtStateListChanged.Invoke();
	}

	RackDocument host()
	{
		// Every binding lambda except the selectedStateName getter goes through here. Running one
		// of them while no rack is attached throws ConfigurationException2.
		if (_host == null)
			throw new ConfigurationException2();

		return _host;
	}

	[Action("loadStateByProgram", "Load State by Program")]
	IBindingTarget loadStateByProgram()
	{
		var binding = new MidiLoadBehavior();
		binding.SetPointKind(BindingPointKind.Value);
		binding.SetParameterKind(ParameterValueType.BankedProgramNumber);
		// The value is a banked program number passed to FindStateById. A miss loads nothing, and
		// the third argument is a callback whose result is handed to LoadState.
		binding.ActionRequested = (mode, value, o) =>
		{
			var state = host().FindStateById((int)value);
			if (state != null)
				host().LoadState(state, mode, o());
		};
		binding.DurationProvider = (mode) =>
		{
			var state = host().GetStateForMode(mode);
			// Reports 2097151 when the mode has no state, the same value selectedStateProgram
			// reports when there is no current state.
			if (state == null)
				return 2097151;

			return state.GetBankedProgramNumber();
		};
		return binding;
	}

	[Action("loadStateByIndex", "Load State by Index")]
	IBindingTarget loadStateByIndex()
	{
		var binding = new MidiLoadBehavior();
		binding.SetPointKind(BindingPointKind.Value);
		binding.SetParameterKind(ParameterValueType.Index);
		binding.ActionRequested = (mode, value, o) =>
		{
			// The cast truncates, so 2.7 becomes 2. Out-of-range indexes are dropped rather than
			// clamped: with three states only 0, 1 and 2 load anything.
			int index = (int)value;

			// Range check
			if (index < 0 || index >= host().GetStateList().Count)
				return;

			// Load it
			host().LoadState(host().GetStateList()[index], mode, o());
		};
		binding.DurationProvider = (mode) =>
		{
			return host().GetStateList().IndexOf(host().GetStateForMode(mode));
		};
		return binding;
	}

	bool doWrap(bool? reverse)
	{
		// An explicit value wins. When it is null, the app-wide wrap setting for songs or for
		// racks applies; for example, null on a song returns WrapAtEndOfSongStates.
		if (reverse.HasValue)
			return reverse.Value;

		if (host().IsSong())
			return AppHost.GetInstance().WrapAtEndOfSongStates;
		else
			return AppHost.GetInstance().WrapAtEndOfRackStates;
	}

	// Next state 
	[Action("nextState", "Next State")]
	IBindingTarget loadNextState()
	{
		// Steps one state forward. The wrap flag comes from doWrap, and the bracket callback's
		// result goes straight to LoadAdjacentState.
		return new WrapOption
		{
			Triggered = (mode, reverse, setValueBracketOpen) => host().LoadAdjacentState(1, mode, doWrap(reverse), setValueBracketOpen())
		};
	}

	// Previous state 
	[Action("previousState", "Previous State")]
	IBindingTarget loadPreviousState()
	{
		// Same as nextState, but with a step of -1.
		return new WrapOption
		{
			Triggered = (mode, reverse, setValueBracketOpen) => host().LoadAdjacentState(-1, mode, doWrap(reverse), setValueBracketOpen())
		};
	}

	[Action("firstState", "First State")]
	IBindingTarget loadFirstState()
	{
		var binding = new MidiLoadBehavior();
		// A command point: the incoming value is ignored and the first state is loaded.
		binding.SetPointKind(BindingPointKind.Command);
		binding.ActionRequested = (mode, value, o) =>
		{
			host().LoadFirstState(mode, o());
		};
		return binding;
	}

	[Action("lastState", "Last State")]
	IBindingTarget loadLastState()
	{
		var binding = new MidiLoadBehavior();
		binding.SetPointKind(BindingPointKind.Command);
		binding.ActionRequested = (mode, value, o) =>
		{
			host().LoadLastState(mode, o());
		};
		return binding;
	}

	[Action("updateState", "Update State")]
	IBindingTarget updateState()
	{
		var binding = new BindingPoint();
		binding.SetPointKind(BindingPointKind.Command);
		binding.ValueSetter = (value) =>
		{
			// When there is no current state, the null-conditional call skips the capture.
			host().GetCurrentState()?.Capture();
		};
		return binding;
	}

	// Reset state
	[Action("resetState", "Reset State")]
	IBindingTarget resetState()
	{
		var binding = new BindingPoint();
		binding.SetPointKind(BindingPointKind.Command);
		binding.ValueSetter = (value) =>
		{
			// Makes the same call as the reset action further down. The two differ only in their
			// name and feature group.
			host().ReapplyCurrentState();
		};
		return binding;
	}

	[Action("loadStateWithIndex", "Load State with Index")]
	IBindingTarget loadStateWithIndex()
	{
		return new IndexedActionBinding()
		{
			Invoked = (mode, index, o) =>
			{
				var host = this.host();
				// Indexes outside the list are ignored. The list is read again when loading.
				if (index >= 0 && index < host.GetStateList().Count)
				{
					host.LoadState(this.host().GetStateList()[index], mode, o());
				}
			},

			ItemsProvider = () =>
			{
				// host() runs when ItemsProvider is invoked, so a missing rack throws at that
				// point. The local iterator then reads the list lazily, so Count and names reflect
				// the rack at enumeration time. Each key is the zero-based index, while the shown
				// number adds OneBasedValueFormatter.DisplayOffset.
				var rack = host();
				return EnumerateStateNames();

				IEnumerable<(object, string)> EnumerateStateNames()
				{
					for (int i = 0; i < rack.GetStateList().Count; i++)
					{
						yield return (i, string.Format(StringDecoder.GetString(1410047190), i + OneBasedValueFormatter.DisplayOffset, rack.GetStateList()[i].GetName()));
					}
				}
			}
		};
	}

	[Action("loadStateWithProgram", "Load State with Program")]
	IBindingTarget loadStateWithProgram()
	{
		return new ProgramCommand()
		{
			ProgramSelected = (mode, value) =>
			{
				var host = this.host();
				var state = host.FindStateById(value);
				if (state != null)
				{
					// ProgramSelected supplies no bracket callback, so LoadState gets null here,
					// unlike in the other load actions.
					host.LoadState(state, mode, null);
				}
			},
			ProgramChoices = () => EnumerateStatePrograms()
		};
	}

	/// <summary>
	/// Being an iterator, this body first runs when the choices are enumerated, so host() throws at
	/// that point and not when ProgramChoices is assigned. Each item is keyed by the state's program
	/// number, which ProgramSelected looks the state up by.
	/// </summary>
	private IEnumerable<(object, string)> EnumerateStatePrograms()
	{
		var rack = host();
		for (int i = 0; i < host().GetStateList().Count; i++)
		{
			var state = rack.GetStateList()[i];
			yield return (state.GetBankedProgramNumber(), string.Format(StringDecoder.GetString(1410047190), ProgramNumbers.Format(state.GetBankedProgramNumber()), state.GetName()));
		}
	}

	[Action("loadStateScaled", "Load State Scaled")]
	IBindingTarget loadStateScaled()
	{
		var binding = new MidiLoadBehavior();
		binding.SetPointKind(BindingPointKind.Value);
		binding.SetParameterKind(ParameterValueType.Float);
		binding.RangeProvider = () => new Range2(0d, 1d);
		binding.ActionRequested = (mode, value, setValueBracketOpen) =>
		{
			// Maps 0 to 1 onto the list with a 0.49 bias. With 5 states, 0.5 gives
			// 4*0.5+0.49=2.49, so index 2, and 1.0 gives 4.49, so index 4. With no states, 0 gives
			// 0.49, which casts to 0, and the bounds check then rejects it.
			int i = (int)((host().GetStateList().Count - 1) * value + 0.49f);
			if (i >= 0 && i < host().GetStateList().Count)
			{
				host().LoadState(host().GetStateList()[i], mode, setValueBracketOpen());
			}
		};
		return binding;
	}

	[Action("onLoad", "On Load")]
	IBindingSource onSongLoad()
	{
		var b = new BindingPoint();
		b.SetPointKind(BindingPointKind.Command);
		// IndexSetter registers the publish action on the playback relay at the given priority,
		// and ResetHandler removes it. Every source below uses this same pair on its own relay.
		b.IndexSetter = (priority) => _evtPlaybackChanged.AddAction(b.PublishOne, priority);
		b.ResetHandler = () => _evtPlaybackChanged.RemoveAction(b.PublishOne);
		return b;
	}

	[Action("onUnload", "On Unload")]
	IBindingSource onSongUnload()
	{
		var b = new BindingPoint();
		b.SetPointKind(BindingPointKind.Command);
		b.IndexSetter = (priority) => _evtWiringCleared.AddAction(b.PublishOne, priority);
		b.ResetHandler = () => _evtWiringCleared.RemoveAction(b.PublishOne);
		return b;
	}

	[Action("onLoadState", "On State Load")]
	IBindingSource onStateLoad()
	{
		var b = new BindingPoint();
		b.SetPointKind(BindingPointKind.Command);
		b.IndexSetter = (priority) => _evtStateChanged.AddAction(b.PublishOne, priority);
		b.ResetHandler = () => _evtStateChanged.RemoveAction(b.PublishOne);
		return b;
	}

	[Action("onUnloadState", "On State Unload")]
	IBindingSource onStateUnload()
	{
		var b = new BindingPoint();
		b.SetPointKind(BindingPointKind.Command);
		// Driven by the stateChangeStarting relay, whereas onLoadState uses stateChanged.
		b.IndexSetter = (priority) => _evtStateChangeStarting.AddAction(b.PublishOne, priority);
		b.ResetHandler = () => _evtStateChangeStarting.RemoveAction(b.PublishOne);
		return b;
	}

	// Selected state index
	[Action("selectedStateIndex", "Selected State Index")]
	IBindingSource selectedStateIndex()
	{
		var b = new BindingPoint();
		b.SetPointKind(BindingPointKind.Value);
		b.SetParameterKind(ParameterValueType.Index);
		// All four selected-state sources hang off the state list relay, so they republish only
		// when that relay fires, including from SetHost. PublishIfChanged keeps a firing with no
		// selection change from publishing.
		b.ValueGetter = () => host().GetStateList().IndexOf(host().GetCurrentState());
		b.IndexSetter = (priority) => _evtStateListChanged.AddAction(b.PublishIfChanged, priority);
		b.ResetHandler = () => _evtStateListChanged.RemoveAction(b.PublishIfChanged);
		return b;
	}

	[Action("selectedStateScaled", "Selected State Scaled")]
	IBindingSource selectedStateScaled()
	{
		var b = new BindingPoint();
		b.SetPointKind(BindingPointKind.Value);
		b.SetParameterKind(ParameterValueType.Float);
		b.RangeProvider = () => new Range2(0d, 1d);
		// The declared range is 0 to 1. The current index and the state count are handed to
		// ValueBinding.ComputeFraction.
		b.ValueGetter = () => ValueBinding.ComputeFraction(host().GetStateList().IndexOf(host().GetCurrentState()), host().GetStateList().Count);
		b.IndexSetter = (priority) => _evtStateListChanged.AddAction(b.PublishIfChanged, priority);
		b.ResetHandler = () => _evtStateListChanged.RemoveAction(b.PublishIfChanged);
		return b;
	}

	// Selected state program
	[Action("selectedStateProgram", "Selected State Program")]
	IBindingSource selectedStateProgram()
	{
		var b = new BindingPoint();
		b.SetPointKind(BindingPointKind.Value);
		b.SetParameterKind(ParameterValueType.BankedProgramNumber);
		b.ValueGetter = () =>
		{
			var currentState = host().GetCurrentState();
			return currentState == null ? 2097151 : currentState.GetBankedProgramNumber();
		};
		b.IndexSetter = (priority) => _evtStateListChanged.AddAction(b.PublishIfChanged, priority);
		b.ResetHandler = () => _evtStateListChanged.RemoveAction(b.PublishIfChanged);
		return b;
	}

	// Selected state name
	[Action("selectedStateName", "Selected State Name")]
	IBindingSource selectedStateName()
	{
		var b = new BindingPoint();
		b.SetPointKind(BindingPointKind.Object);
		// Gives null when no rack is attached, and an empty string when the rack has neither a
		// pending nor a current state. The pending state is preferred over the current one, and
		// because this is an Object point it publishes through PublishObjectIfChanged.
		b.ObjectGetter = () => { return _host == null ? null : host().GetPendingOrCurrentState()?.GetName() ?? string.Empty; };
		b.IndexSetter = (priority) => _evtStateListChanged.AddAction(b.PublishObjectIfChanged, priority);
		b.ResetHandler = () => _evtStateListChanged.RemoveAction(b.PublishObjectIfChanged);
		return b;
	}

	// Output gain
	[Action("outputGain", "Output Gain")]
	BindingHandle outputGain()
	{
		var b = new BindingPoint();
		b.SetPointKind(BindingPointKind.Value);
		b.SetParameterKind(ParameterValueType.GainLevel);
		// Both the getter and the setter use the first OutputPorts object, and First throws
		// InvalidOperationException when there is none.
		b.ValueGetter = () => host().GetObjects().OfType<OutputPorts>().First().GetGain();
		b.ValueSetter = (value) => host().GetObjects().OfType<OutputPorts>().First().SetGain((float)value);
		b.IndexSetter = (priority) => _evtOutputGainChanged.AddAction(b.PublishIfChanged, priority);
		b.ResetHandler = () => _evtOutputGainChanged.RemoveAction(b.PublishIfChanged);
		return b;
	}

	// Input gain
	[Action("inputGain", "Input Gain")]
	BindingHandle inputGain()
	{
		var b = new BindingPoint();
		b.SetPointKind(BindingPointKind.Value);
		b.SetParameterKind(ParameterValueType.GainLevel);
		b.ValueGetter = () => host().GetObjects().OfType<RackInputPorts>().First().GetGain();
		// The double value is narrowed to float before it reaches SetGain.
		b.ValueSetter = (value) => host().GetObjects().OfType<RackInputPorts>().First().SetGain((float)value);
		b.IndexSetter = (priority) => _evtInputGainChanged.AddAction(b.PublishIfChanged, priority);
		b.ResetHandler = () => _evtInputGainChanged.RemoveAction(b.PublishIfChanged);
		return b;
	}

	// Input Send Balance
	[Action("inputSendBalance", "Input Send Balance")]
	BindingHandle inputSendBalance()
	{
		var b = new BindingPoint();
		b.SetPointKind(BindingPointKind.Value);
		b.SetParameterKind(ParameterValueType.Float);
		b.RangeProvider = () => new Range2(0d, 1d);
		// Declared with a 0 to 1 range and narrowed to float on set, like the gains.
		b.ValueGetter = () => host().GetObjects().OfType<RackInputPorts>().First().GetSendBalance();
		b.ValueSetter = (value) => host().GetObjects().OfType<RackInputPorts>().First().SetSendBalance((float)value);
		b.IndexSetter = (priority) => _evtInputSendBalanceChanged.AddAction(b.PublishIfChanged, priority);
		b.ResetHandler = () => _evtInputSendBalanceChanged.RemoveAction(b.PublishIfChanged);
		return b;
	}

	// Reset
	[Action("reset", "Reset", Group = FeatureFlag.Unload)]
	IBindingTarget ResetFilterState()
	{
		// Sits in the Unload feature group but makes the same reapply call as resetState.
		var binding = new BindingPoint();
		binding.SetPointKind(BindingPointKind.Command);
		binding.ValueSetter = (value) =>
		{
			host().ReapplyCurrentState();
		};
		return binding;
	}

	[Action("resendAll", "Re-send Bound Values", Group = FeatureFlag.Resend)]
	IBindingTarget ResendAll()
	{
		var binding = new BindingPoint();
		binding.SetPointKind(BindingPointKind.Command);
		binding.ValueSetter = (value) =>
		{
			// Asks the rack's binding manager to refresh its clips. The value is ignored.
			host().GetBindingManager().RefreshClips();
		};
		return binding;
	}

	[Action("refireOnLoad", "Re-invoke Load Bindings")]
	IBindingTarget refireOnLoad()
	{
		var binding = new BindingPoint();
		binding.SetPointKind(BindingPointKind.Command);
		binding.ValueSetter = (value) =>
		{
			// Asks the rack to notify a playback change. onLoad sources hear it only through the
			// playbackChanged relay that SetHost linked.
			host().NotifyPlaybackChanged();
		};
		return binding;
	}

	[Action("refireStateOnLoad", "Re-invoke State Load Bindings")]
	IBindingTarget refireStateOnLoad()
	{
		var binding = new BindingPoint();
		binding.SetPointKind(BindingPointKind.Command);
		binding.ValueSetter = (value) =>
		{
			host().NotifyStateChanged();
		};
		return binding;
	}

	[Action("openEditor", "Open Editor")]
	IBindingTarget openEditor()
	{
		return new OpenEditorCommand
		{
			RackProvider = () => host()
		};
	}

	/// <summary>
	/// A command target that stores a panel and view mode, serialized as "panel" and "viewMode" and
	/// edited in a popup. When triggered, it ignores the incoming value and asks the rack to change
	/// view using the stored pair.
	/// </summary>
	private sealed class OpenEditorCommand : BindingPoint, IValueLookup
	{
		public Func<RackDocument> RackProvider;
		/// <summary>
		/// Both settings default to Any, matching the first item each choices list yields.
		/// </summary>
		private SplitPanel _panel = SplitPanel.Any;
		private RackViewMode _viewMode = RackViewMode.Any;

		public OpenEditorCommand()
		{
			SetPointKind(BindingPointKind.Command);
		}

		public override void SetValue(double value)
		{
			// RackProvider calls host(), so with no rack this throws before the null-conditional
			// is reached. The ?. only covers a provider that returns null.
			RackProvider()?.RaiseViewModeChanged(_viewMode, _panel);
		}

		[Json("panel")]
		[SourceLine("Panel", 475, Scope = ParameterEditorKind.Popup)]
		public SplitPanel Panel
		{
			get { return _panel; }
			set
			{
				_panel = value;
				// Notifies on every set, even when the value is unchanged.
				NotifyChanged();
			}
		}

		[Json("viewMode")]
		[SourceLine("View", 488, Scope = ParameterEditorKind.Popup)]
		public RackViewMode ViewMode
		{
			get { return _viewMode; }
			set
			{
				_viewMode = value;
				NotifyChanged();
			}
		}

		object IValueLookup.LookupValue(string propertyName)
		{
			// Returns a new choices object for each of two property names and throws
			// NotImplementedException for any other name.
			if (propertyName == StringDecoder.GetString(1410047205))
				return new PanelChoices(this);
			if (propertyName == StringDecoder.GetString(1410047217))
				return new ViewModeChoices(this);

			throw new NotImplementedException();
		}

		internal sealed class ViewModeChoices : IKeyedItems
		{
			private OpenEditorCommand _owner;

			public ViewModeChoices(OpenEditorCommand owner)
			{
				_owner = owner;
			}

			IEnumerable<object> IKeyedItems.GetItems()
			{
				// Four fixed items in this order.
				yield return RackViewMode.Any;
				yield return RackViewMode.Table;
				yield return RackViewMode.Wiring;
				yield return RackViewMode.Bindings;
			}

			string IKeyedItems.GetItemKey(object item)
			{
				// The key is the display text, so the cast requires a RackViewMode item.
				return RackDocument.GetDisplayText((RackViewMode)item);
			}
		}

		internal sealed class PanelChoices : IKeyedItems
		{
			private OpenEditorCommand _owner;

			public PanelChoices(OpenEditorCommand owner)
			{
				_owner = owner;
			}

			IEnumerable<object> IKeyedItems.GetItems()
			{
				// Four fixed items in this order, starting with the default Any.
				yield return SplitPanel.Any;
				yield return SplitPanel.Active;
				yield return SplitPanel.Primary;
				yield return SplitPanel.Secondary;
			}

			string IKeyedItems.GetItemKey(object item)
			{
				// The key is the display text, so the cast requires a SplitPanel item.
				return RackDocument.GetDisplayText((SplitPanel)item);
			}
		}
	}
}
