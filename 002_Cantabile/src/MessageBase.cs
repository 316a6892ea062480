/*
 * Exposes a hosted rack channel's state as named binding points: run mode, send balance, solo,
 * name, notes, color, audio level, selection, and per-route key range and transpose commands.
 * SetChannel attaches a RackHost2, links the shared _changedEvent to that host's changed event,
 * and follows target attach and detach so the hosted rack and the level binding stay current. Each
 * value point adds its publish method to _changedEvent when given a priority and removes it on
 * reset, so host changes reach bound listeners. All getters and setters reach the host through
 * GetHost, which throws ConfigurationException2 while no channel is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cantabile;
using Cantabile.Bindings;
using Topten.JsonKit;

internal abstract class MessageBase : BindingPanelBase
{
	protected RackHost2 _host;
	/// <summary>
	/// Reads audio through GetAudioBuffer, which yields null while _host is null, so
	/// UpdateLevelTarget must run whenever the host or its target changes.
	/// </summary>
	private readonly GainLevelBinding _levelBinding;
	/// <summary>
	/// Shared by the value points below and linked to the current host's changed event, so one host
	/// notification republishes every registered point.
	/// </summary>
	private PrioritizedEvent _changedEvent = new PrioritizedEvent();

	public MessageBase(string name, string displayName) : base(name, displayName)
	{
		_levelBinding = new GainLevelBinding(GetAudioBuffer);
	}

	public void SetChannel(RackHost2 host)
	{
		// Returning early for the same host keeps the Link and AddAction calls below from
		// registering a second time.
		if (ReferenceEquals(_host, host))
			return;

		if (_host != null)
		{
			// Detach from the previous host first; otherwise its changes and target events would
			// keep reaching this panel after the switch.
			_changedEvent.Unlink(_host.GetChangedEvent());
			_host.TargetAttached.RemoveAction(OnTargetAttached);
			_host.TargetDetached.RemoveAction(OnTargetDetached);
		}

		_host = host;
		// _host is assigned before SetHost and UpdateLevelTarget because GetAudioBuffer reads the
		// field; a null host clears the hosted rack.
		SetHost(_host?.GetHostedRack());
		UpdateLevelTarget();

		if (_host != null)
		{
			_changedEvent.Link(_host.GetChangedEvent());
			_host.TargetAttached.AddAction(OnTargetAttached, 0);
			_host.TargetDetached.AddAction(OnTargetDetached, 0);
		}
	}

	private void OnTargetAttached()
	{
		SetHost(_host?.GetHostedRack());
		UpdateLevelTarget();
	}

	private void OnTargetDetached()
	{
		SetHost(null);
		UpdateLevelTarget();
	}

	public override IBindingSource FindBinding(string name)
	{
		if (name == null)
			return null;

		// A fixed Substring(9) strips the prefix. The port path is found once, but the route node
		// is resolved each time the getter runs, so the binding follows wiring changes.
		if (_host != null && name.StartsWith(StringDecoder.GetString(1410070352)))
		{
			string path = _host.FindMidiPortName(name.Substring(9));
			return new MidiHookBinding(() => (ObservableItemHost)_host?.GetWiringPath()?.ResolveValue(NodeKind.Route, path));
		}

		return base.FindBinding(name);
	}

	public override IBindingTarget FindTarget(string name)
	{
		if (name == null)
			return null;

		if (name.StartsWith(StringDecoder.GetString(1410070343)))
		{
			// This works without a host. The port name is resolved on every lookup, so the lookup
			// yields null until a host exists and finds the node once one is set.
			string port = name.Substring(8);
			return new MidiEventTrigger(null, () => _host?.GetWiringPath()?.ResolveValue(NodeKind.MidiOutput, _host?.ResolveMidiFolderName(port)) as MidiOutputNode);
		}

		return base.FindTarget(name);
	}

	private RackHost2 GetHost()
	{
		// Every binding lambda below reaches the host through here, so using a point with no
		// channel set raises ConfigurationException2 instead of a null dereference.
		if (_host == null)
			throw new ConfigurationException2();
		return _host;
	}

	internal GainLevelBinding GetNotifier()
	{
		return _levelBinding;
	}

	private void UpdateLevelTarget()
	{
		GetNotifier().UpdateTarget();
	}

	[Action("running", "Running")]
	private BindingHandle RunningBinding()
	{
		BindingPoint point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Switch);
		// A value above half runs the host and anything else suspends it; the getter reports 1
		// only for RunMode.Running.
		point.ValueSetter = value => GetHost().SetRunMode(ValueBinding.IsAboveHalf(value) ? RunMode.Running : RunMode.Suspended);
		point.ValueGetter = () => GetHost().GetRunMode() == RunMode.Running ? 1 : 0;
		point.IndexSetter = priority => _changedEvent.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _changedEvent.RemoveAction(point.PublishIfChanged);
		return point;
	}

	[Action("suspended", "Suspended")]
	private BindingHandle SuspendedBinding()
	{
		BindingPoint point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Switch);
		// This mirrors the running point, with above half suspending. Any mode other than Running,
		// not only Suspended, reads as 1.
		point.ValueSetter = value => GetHost().SetRunMode(ValueBinding.IsAboveHalf(value) ? RunMode.Suspended : RunMode.Running);
		point.ValueGetter = () => GetHost().GetRunMode() != RunMode.Running ? 1 : 0;
		point.IndexSetter = priority => _changedEvent.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _changedEvent.RemoveAction(point.PublishIfChanged);
		return point;
	}

	[Action("runMode", "Run Mode")]
	private BindingHandle RunModeBinding()
	{
		BindingPoint point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Value);
		point.SetParameterKind(ParameterValueType.Integer);
		point.RangeProvider = () => new Range2(0d, 2d);
		point.ValueSetter = value =>
		{
			// Math.Round rounds halves to even, so 0.5 gives 0 and 1.5 gives 2. A rounded value
			// that maps to neither Running nor Suspended is dropped.
			RunMode mode = (RunMode)(int)Math.Round(value);
			if (mode == RunMode.Running || mode == RunMode.Suspended)
				GetHost().SetRunMode(mode);
		};
		point.ValueGetter = () => (int)GetHost().GetRunMode();
		point.IndexSetter = priority => _changedEvent.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _changedEvent.RemoveAction(point.PublishIfChanged);
		return point;
	}

	[Action("sendBalance", "Send Balance")]
	private BindingHandle SendBalanceBinding()
	{
		BindingPoint point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Value);
		point.SetParameterKind(ParameterValueType.Float);
		point.RangeProvider = () => new Range2(0d, 1d);
		point.ValueGetter = () => GetHost().GetSendBalance();
		// The double is narrowed to float, and the 0 to 1 range is advertised but not clamped
		// here.
		point.ValueSetter = value => GetHost().SetSendBalance((float)value);
		point.IndexSetter = priority => _changedEvent.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _changedEvent.RemoveAction(point.PublishIfChanged);
		return point;
	}

	private RouteConfig GetRoute(int index)
	{
		// Only RouteConfig entries count toward the index, so index 0 is the first RouteConfig
		// even if other entries come before it.
		List<RouteConfig> routes = GetHost().GetRoutes().OfType<RouteConfig>().ToList();
		if (index < 0 || index >= routes.Count)
			throw new ConfigurationException2();

		RouteConfig route = routes[index];
		// An inactive route at a valid index fails the same way as an out-of-range index.
		if (!route.IsActive())
			throw new ConfigurationException2();
		return route;
	}

	[Action("learnKeyRange", "Learn Key Range")]
	private IBindingTarget LearnKeyRangeBinding()
	{
		RouteNumberBinding binding = new RouteNumberBinding(this);
		binding.SetPointKind(BindingPointKind.Command);
		binding.RouteHandler = LearnKeyRange;
		return binding;
	}

	[Action("clearKeyRange", "Clear Key Range")]
	private IBindingTarget ClearKeyRangeBinding()
	{
		RouteNumberBinding binding = new RouteNumberBinding(this);
		binding.SetPointKind(BindingPointKind.Command);
		binding.RouteHandler = (routeIndex, value) =>
		{
			RouteConfig route = GetRoute(routeIndex);
			// 0 to 127 spans the full MIDI note range, so clearing removes any key filtering on
			// the route.
			route.KeyRangeMin = 0;
			route.KeyRangeMax = 127;
		};
		return binding;
	}

	[Action("learnTranspose", "Learn Transpose")]
	private IBindingTarget LearnTransposeBinding()
	{
		RouteNumberBinding binding = new RouteNumberBinding(this);
		binding.SetPointKind(BindingPointKind.Command);
		binding.RouteHandler = (routeIndex, value) => RouteConfig.InstanceRemoved.Invoke(GetRoute(routeIndex));
		return binding;
	}

	[Action("clearTranspose", "Clear Transpose")]
	private IBindingTarget ClearTransposeBinding()
	{
		RouteNumberBinding binding = new RouteNumberBinding(this);
		binding.SetPointKind(BindingPointKind.Command);
		binding.RouteHandler = (routeIndex, value) => GetRoute(routeIndex).Transpose = 0;
		return binding;
	}

	[Action("solo", "Solo")]
	private BindingHandle SoloBinding()
	{
		BindingPoint point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Switch);
		point.ValueGetter = () => GetHost().GetSolo() ? 1 : 0;
		point.ValueSetter = value => GetHost().SetSolo(ValueBinding.IsAboveHalf(value));
		point.IndexSetter = priority => _changedEvent.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _changedEvent.RemoveAction(point.PublishIfChanged);
		return point;
	}

	[Action("soloControl", "Solo Control")]
	private BindingHandle SoloControlBinding()
	{
		BindingPoint point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Switch);
		point.ValueGetter = () => GetHost().GetSoloControl() ? 1 : 0;
		point.ValueSetter = value => GetHost().SetSoloControl(ValueBinding.IsAboveHalf(value));
		point.IndexSetter = priority => _changedEvent.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _changedEvent.RemoveAction(point.PublishIfChanged);
		return point;
	}

	[Action("soloExclusive", "Solo Exclusive")]
	private IBindingTarget SoloExclusiveBinding()
	{
		BindingPoint point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Switch);
		// Reads the host's plain solo state, while writes go through the rack with this host. No
		// IndexSetter is given, so this point is not republished on host changes.
		point.ValueGetter = GetSoloExclusive;
		point.ValueSetter = SetSoloExclusive;
		return point;
	}

	[Action("name", "Name")]
	private IBindingSource NameBinding()
	{
		BindingPoint point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Object);
		point.ObjectGetter = () => GetHost().GetName();
		// Object points publish through PublishObjectIfChanged instead of the numeric
		// PublishIfChanged.
		point.IndexSetter = priority => _changedEvent.AddAction(point.PublishObjectIfChanged, priority);
		point.ResetHandler = () => _changedEvent.RemoveAction(point.PublishObjectIfChanged);
		return point;
	}

	[Action("notes", "Comments")]
	private IBindingSource NotesBinding()
	{
		BindingPoint point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Object);
		point.ObjectGetter = () => GetHost().GetNotes();
		point.IndexSetter = priority => _changedEvent.AddAction(point.PublishObjectIfChanged, priority);
		point.ResetHandler = () => _changedEvent.RemoveAction(point.PublishObjectIfChanged);
		return point;
	}

	[Action("color", "Color")]
	private BindingHandle ColorBinding()
	{
		BindingPoint point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Value);
		point.SetParameterKind(ParameterValueType.Integer);
		point.RangeProvider = () => new Range2(0d, 14d);
		point.ValueGetter = () => (int)GetHost().Color;
		point.ValueSetter = value =>
		{
			// The value is rounded before the check, so 13.6 selects color 14, while 14.6 rounds
			// to 15 and is ignored.
			int index = (int)Math.Round(value);
			if (index >= 0 && index <= 14)
				GetHost().Color = (BasicColor)index;
		};
		point.IndexSetter = priority => _changedEvent.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _changedEvent.RemoveAction(point.PublishIfChanged);
		return point;
	}

	[Action("audioLevel", "Audio Level", ShowInMenu = false)]
	private IBindingSource AudioLevelBinding()
	{
		return GetNotifier().CreateControl();
	}

	[Action("select", "Select")]
	private IBindingTarget SelectBinding()
	{
		BindingPoint point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		// As a command, the incoming value is ignored and the host is handed to any
		// SourceRegistered subscriber; with no subscriber, nothing is called.
		point.ValueSetter = value => PrefixedLookupProvider.SourceRegistered?.Invoke(GetHost());
		return point;
	}

	private IAudioBuffer GetAudioBuffer()
	{
		return _host?.GetAudioBuffer();
	}

	private void LearnKeyRange(int routeIndex, double value)
	{
		RouteConfig.InstanceAdded.Invoke(GetRoute(routeIndex));
	}

	private double GetSoloExclusive()
	{
		return GetHost().GetSolo() ? 1 : 0;
	}

	private void SetSoloExclusive(double value)
	{
		GetHost().GetRack().SetSoloExclusive(GetHost(), ValueBinding.IsAboveHalf(value));
	}

	private sealed class RouteNumberBinding : BindingPoint, IValueLookup, INameHolder
	{
		/// <summary>
		/// Zero based: the value is stored as routeNumber and shown one higher.
		/// </summary>
		private int _routeNumber;
		public Action<int, double> RouteHandler;
		private MessageBase _owner;

		public RouteNumberBinding(MessageBase owner)
		{
			_owner = owner;
		}

		[Json("routeNumber")]
		[SourceLine("MIDI Route", 197, Scope = ParameterEditorKind.Popup)]
		public int RouteNumber
		{
			get
			{
				return _routeNumber;
			}
			set
			{
				_routeNumber = value;
				// NotifyChanged fires on every assignment, even when the number is unchanged.
				NotifyChanged();
			}
		}

		string INameHolder.GetName()
		{
			// Route index 0 yields the decoded prefix followed by 1, matching the one-based labels
			// from RouteNumberValue.
			return $"{StringDecoder.GetString(1410066117)}{_routeNumber + 1}";
		}

		public override void SetValue(double value)
		{
			// The handler comes from the creating factory method and gets the stored route number
			// with the incoming value; GetRoute then checks that number against the host's current
			// routes.
			RouteHandler(_routeNumber, value);
		}

		public object LookupValue(string key)
		{
			// Only one key is answered, and any other key throws NotSupportedException.
			if (key == StringDecoder.GetString(1410066662))
				return new RouteNumberValue(this);
			throw new NotSupportedException();
		}

		internal sealed class RouteNumberValue : IKeyedItems
		{
			private RouteNumberBinding _binding;

			public RouteNumberValue(RouteNumberBinding binding)
			{
				_binding = binding;
			}

			public object GetRouteNumber()
			{
				return _binding.RouteNumber;
			}

			public void SetRouteNumber(object value)
			{
				// The unboxing cast accepts only a boxed int, such as the items GetItems returns.
				_binding.RouteNumber = (int)value;
			}

			public string GetItemKey(object item)
			{
				// Formats the translated pattern with the one-based number, so item 2 is shown as
				// 3.
				return string.Format(Localizer.Translate(StringDecoder.GetString(1410047064), null), (int)item + 1);
			}

			public IEnumerable<object> GetItems()
			{
				// Offers route indexes 0 through 3 only, although GetRoute accepts any index
				// within the host's route count.
				return Enumerable.Range(0, 4).Select(i => (object)i);
			}
		}
	}
}
