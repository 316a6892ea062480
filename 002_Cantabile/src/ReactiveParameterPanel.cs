/*
 * Turns a rack setting and an object setting into one gain-control target in the current song, and
 * exposes bindings that read and write that target. Setting RackIndex or ObjectIndex notifies the
 * editor, then ResolveTarget finds the rack through GetRack and picks the object. UpdateTarget
 * then moves the subscription to the new target's change event and fires _changed. Each
 * ParameterBinding subscribed through RaiseIndexChanged then republishes its value or object.
 * Every getter and setter goes through GetTarget, which throws while no target is resolved. The
 * editor constructor also hooks the song-loaded event, and Refresh unhooks it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile;
using Cantabile.Bindings;
using Cantabile.Core;
using Topten.JsonKit;

sealed partial class ReactiveParameterPanel : ValueBinding, IValueLookup
{
	IPluginEditor _editor;
	protected IGainControl _target;
	PrioritizedEvent _changed = new PrioritizedEvent();
	/// <summary>
	/// Both settings hold either an int position or a string name. The default 0 means the current
	/// document as the rack and the first gain control as the object.
	/// </summary>
	object _rackIndex = 0;
	object _objectIndex = 0;

	public ReactiveParameterPanel() : base(StringDecoder.GetString(1410068257), Localizer.Translate(StringDecoder.GetString(1410065997), null))
	{
	}

	/// <summary>
	/// Subscribes ResolveTarget to the host event and runs it once now, so the target is resolved without
	/// waiting for the first host notification.
	/// </summary>
	public ReactiveParameterPanel(IPluginEditor editor) : this()
	{
		_editor = editor;
		AppHost.GetInstance().songLoadedEvent.AddAction(ResolveTarget, 0);
		ResolveTarget();
	}

	/// <summary>
	/// The early return prevents a second subscription to the same target. Unsubscribing before
	/// reassigning keeps the old target from calling OnTargetChanged later. The change is raised
	/// even when the new target is null, so bindings republish after the target is lost.
	/// </summary>
	protected void UpdateTarget(IGainControl target)
	{
		if (_target == target)
			return;

		if (_target != null)
			_target.GetIcon().RemoveAction(OnTargetChanged);

		_target = target;

		if (_target != null)
			_target.GetIcon().AddAction(OnTargetChanged, 0);
		OnTargetChanged();
	}

	void OnTargetChanged()
	{
		_changed.Invoke();
	}

	/// <summary>
	/// Each call builds a fresh panel for the given editor; the options flag is not used.
	/// </summary>
	public override IAliasable WithOptions(IPluginEditor editor, bool options)
	{
		return new ReactiveParameterPanel(editor);
	}

	/// <summary>
	/// This undoes the song-loaded subscription that the editor constructor makes, before the base
	/// class does its own refresh.
	/// </summary>
	public override void Refresh()
	{
		AppHost.GetInstance().songLoadedEvent.RemoveAction(ResolveTarget);
		base.Refresh();
	}

	[Json("rackIndex")]
	[SourceLine("Rack", 98, Scope = ParameterEditorKind.SpecialString)]
	public object RackIndex
	{
		get => _rackIndex;
		set
		{
			// Non-string values, such as a long read from JSON, become int, so the `is int` checks
			// in GetRack and ResolveTarget match them. For example, 2L is stored as 2.
			if (value != null && value is not string)
				value = System.Convert.ChangeType(value, typeof(int));
			_rackIndex = value;

			// The editor is told about the new setting before the target is resolved again from
			// it.
			_editor?.SetValue(this, true);

			ResolveTarget();
		}
	}

	[Json("objectIndex")]
	[SourceLine("Object", 117, Scope = ParameterEditorKind.SpecialString)]
	public object ObjectIndex
	{
		get => _objectIndex;
		set
		{
			if (value != null && value is not string)
				value = System.Convert.ChangeType(value, typeof(int));

			_objectIndex = value;

			_editor?.SetValue(this, true);

			ResolveTarget();
		}
	}

	public override string DisplayValue
	{
		get
		{
			// With an editor, both settings are formatted for display; without one, the base text
			// is used.
			if (_editor != null)
				return LabelFormatter.Format(Localizer.Translate(StringDecoder.GetString(1410065984), null), _rackIndex, Localizer.Translate(StringDecoder.GetString(1410065979), null), 0, false)
					+ StringDecoder.GetString(1410068699)
					+ LabelFormatter.Format(Localizer.Translate(StringDecoder.GetString(1410065960), null), _objectIndex, 1, false);

			return base.DisplayValue;
		}
	}

	// IValueLookup ------------------------------------------------------------------
	object IValueLookup.LookupValue(string name)
	{
		// Only two names give value lists, one for the rack setting and one for the object
		// setting; any other name gives null.
		if (name == StringDecoder.GetString(1410068286))
			return new RackNameValue(this);
		if (name == StringDecoder.GetString(1410068302))
			return new ObjectNameValue(this);
		return null;
	}

	IGainControl GetTarget()
	{
		// Because every getter and setter below calls this, an unresolved target makes a binding
		// throw rather than act on null.
		if (_target == null)
			throw new ConfigurationException2();
		return _target;
	}

	[ActionAttribute("gain", "Gain")]
	BindingHandle BindGain()
	{
		// Value bindings use ParameterBinding so that they republish when the target changes. The
		// range provider, where one is set, declares the value span to the binding system.
		var binding = new ParameterBinding(this);
		binding.SetPointKind(BindingPointKind.Value);
		binding.SetParameterKind(ParameterValueType.GainLevel);
		binding.ValueGetter = GetGain;
		binding.ValueSetter = SetGain;
		return binding;
	}

	[ActionAttribute("wetDry", "Wet/Dry")]
	BindingHandle BindWetDry()
	{
		var binding = new ParameterBinding(this);
		binding.SetPointKind(BindingPointKind.Value);
		binding.SetParameterKind(ParameterValueType.Float);
		binding.RangeProvider = () => new Range2(0, 1);
		binding.ValueGetter = GetWetDry;
		binding.ValueSetter = SetWetDry;
		return binding;
	}

	[ActionAttribute("pan", "Pan")]
	BindingHandle BindPan()
	{
		var binding = new ParameterBinding(this);
		binding.SetPointKind(BindingPointKind.Value);
		binding.SetParameterKind(ParameterValueType.Float);
		binding.RangeProvider = () => new Range2(-1, 1);
		binding.ValueGetter = GetPan;
		binding.ValueSetter = SetPan;
		return binding;
	}

	[ActionAttribute("fade", "Fade")]
	BindingHandle BindFade()
	{
		var binding = new ParameterBinding(this);
		binding.SetPointKind(BindingPointKind.Value);
		binding.SetParameterKind(ParameterValueType.Float);
		binding.RangeProvider = () => new Range2(-1, 1);
		binding.ValueGetter = GetFade;
		binding.ValueSetter = SetFade;
		return binding;
	}

	[ActionAttribute("speed", "Speed")]
	BindingHandle BindSpeed()
	{
		var binding = new ParameterBinding(this);
		binding.SetPointKind(BindingPointKind.Value);
		binding.SetParameterKind(ParameterValueType.Float);
		binding.RangeProvider = () => new Range2(0.1, 5);
		binding.ValueGetter = GetSpeed;
		binding.ValueSetter = SetSpeed;
		return binding;
	}

	[ActionAttribute("nextPreset", "Next Preset")]
	IBindingTarget BindNextPreset()
	{
		// Commands are plain BindingPoint objects, so target changes do not republish them.
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		point.ValueSetter = NextPreset;
		return point;
	}

	[ActionAttribute("previousPreset", "Previous Preset")]
	IBindingTarget BindPreviousPreset()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		point.ValueSetter = PreviousPreset;
		return point;
	}

	[ActionAttribute("selectPresetScaled", "Select Preset Scaled")]
	BindingHandle BindSelectPresetScaled()
	{
		var binding = new ParameterBinding(this);
		binding.SetPointKind(BindingPointKind.Value);
		binding.SetParameterKind(ParameterValueType.Float);
		binding.RangeProvider = () => new Range2(0, 1);
		binding.ValueGetter = GetPresetScaled;
		binding.ValueSetter = SetPresetScaled;
		return binding;
	}

	[ActionAttribute("selectPresetByProgram", "Select Preset Indexed")]
	BindingHandle BindSelectPresetByProgram()
	{
		var binding = new ParameterBinding(this);
		binding.SetPointKind(BindingPointKind.Value);
		binding.SetParameterKind(ParameterValueType.BankedProgramNumber);
		binding.ValueGetter = GetPresetIndex;
		// The incoming value is truncated to an int before it is passed to the target.
		binding.ValueSetter = value => GetTarget().SetCurrentIndex((int)value);
		return binding;
	}

	[ActionAttribute("selectedPresetName", "Selected Preset Name")]
	IBindingSource BindSelectedPresetName()
	{
		var binding = new ParameterBinding(this);
		binding.SetPointKind(BindingPointKind.Object);
		binding.ObjectGetter = () => GetTarget().GetLabel();
		return binding;
	}

	[ActionAttribute("name", "Name")]
	IBindingSource BindName()
	{
		var binding = new ParameterBinding(this);
		binding.SetPointKind(BindingPointKind.Object);
		binding.ObjectGetter = GetName;
		return binding;
	}

	[ActionAttribute("notes", "Comments")]
	IBindingSource BindNotes()
	{
		var binding = new ParameterBinding(this);
		binding.SetPointKind(BindingPointKind.Object);
		binding.ObjectGetter = GetNotes;
		return binding;
	}

	[ActionAttribute("play", "Play")]
	IBindingTarget BindPlay()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		point.ValueSetter = Play;
		return point;
	}

	[ActionAttribute("pause", "Pause")]
	IBindingTarget BindPause()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		point.ValueSetter = Pause;
		return point;
	}

	[ActionAttribute("stop", "Stop")]
	IBindingTarget BindStop()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		point.ValueSetter = Stop;
		point.ValueGetter = GetStopState;
		return point;
	}

	[ActionAttribute("playPause", "Play/Pause")]
	IBindingTarget BindPlayPause()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Switch);
		point.ValueGetter = GetPlayPauseState;
		point.ValueSetter = value =>
		{
			// When the target is not a MediaPlayerRack, the switch does nothing. Otherwise a value
			// above half plays and anything else pauses.
			var player = GetTarget() as MediaPlayerRack;
			if (player != null)
			{
				if (ValueBinding.IsAboveHalf(value))
				{
					player.PlayTransport();
					return;
				}
				player.PauseTransport();
			}
		};
		return point;
	}

	[ActionAttribute("playStop", "Play/Stop")]
	IBindingTarget BindPlayStop()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Switch);
		point.ValueGetter = GetPlayStopState;
		point.ValueSetter = value =>
		{
			// This works like Play/Pause, except that a value at or below half stops the
			// transport.
			var player = GetTarget() as MediaPlayerRack;
			if (player != null)
			{
				if (ValueBinding.IsAboveHalf(value))
				{
					player.PlayTransport();
					return;
				}
				player.StopTransport();
			}
		};
		return point;
	}

	[ActionAttribute("color", "Color")]
	BindingHandle BindColor()
	{
		var binding = new ParameterBinding(this);
		binding.SetPointKind(BindingPointKind.Value);
		binding.SetParameterKind(ParameterValueType.Integer);
		binding.RangeProvider = () => new Range2(0, 14);
		binding.ValueGetter = GetColor;
		binding.ValueSetter = SetColor;
		return binding;
	}

	/// <summary>
	/// The rack the panel's objects come from, as the rack list offers them: 0 is the current
	/// document itself, a name picks the rack of the rack host with that name in it, and a number
	/// from 1 picks the rack hosts in their order. Null when nothing matches.
	/// </summary>
	internal RackDocument GetRack()
	{
		// For example, with rack hosts A and B, index 2 gives B's hosted rack and index 3 gives
		// null. A name that matches no host also gives null.
		RackDocument current = AppHost.GetInstance().GetCurrentSong();
		if (current == null)
			return null;

		var hosts = current.GetObjects().OfType<RackHost2>().ToList();
		if (_rackIndex is string name)
			return hosts.FirstOrDefault(x => x.GetName() == name)?.GetHostedRack();

		if (_rackIndex is int index)
		{
			if (index == 0)
				return current;
			if (index <= hosts.Count)
				return hosts[index - 1].GetHostedRack();
		}
		return null;
	}

	/// <summary>
	/// Resolves the target again from the rack and object settings: a name picks the object of that
	/// name, a number the object at that position among the rack's gain controls.
	/// </summary>
	void ResolveTarget()
	{
		IGainControl target = null;
		var rack = GetRack();
		if (rack != null)
		{
			// A string setting picks the first gain control with that name. An int setting outside
			// 0 to Count-1 leaves the target null.
			var objects = rack.GetObjects().OfType<IGainControl>().ToList();
			if (_objectIndex is string)
				target = objects.FirstOrDefault(x => IsSelectedObject((RoutableObject)(object)x));
			else if (_objectIndex is int index && index >= 0 && index < objects.Count)
				target = objects[index];
		}
		UpdateTarget(target);
	}

	bool IsSelectedObject(RoutableObject obj)
	{
		// Compared as strings so an index stored either as an int or as a name matches the
		// object's name. A null _objectIndex compares against null.
		return obj.GetName() == _objectIndex?.ToString();
	}

	double GetGain()
	{
		return GetTarget().Gain;
	}

	void SetGain(double value)
	{
		GetTarget().Gain = (float)value;
	}

	double GetWetDry()
	{
		return GetTarget().GetMinGain();
	}

	void SetWetDry(double value)
	{
		GetTarget().SetMinGain((float)value);
	}

	double GetPan()
	{
		return GetTarget().GetMaxGain();
	}

	void SetPan(double value)
	{
		GetTarget().SetMaxGain((float)value);
	}

	double GetFade()
	{
		return GetTarget().GetDefaultGain2();
	}

	void SetFade(double value)
	{
		GetTarget().SetDefaultGain((float)value);
	}

	double GetSpeed()
	{
		return GetTarget().GetStepGain();
	}

	void SetSpeed(double value)
	{
		GetTarget().SetStepGain((float)value);
	}

	void NextPreset(double value)
	{
		if (GetTarget().GetItemCount() + 1 < GetTarget().GetCurrentIndex())
		{
			var target = GetTarget();
			target.SetCurrentIndex(target.GetItemCount() + 1);
		}
	}

	void PreviousPreset(double value)
	{
		if (GetTarget().GetItemCount() > 0)
		{
			var target = GetTarget();
			target.SetCurrentIndex(target.GetItemCount() - 1);
		}
	}

	double GetPresetScaled()
	{
		return ValueBinding.ComputeFraction(GetTarget().GetItemCount(), GetTarget().GetCurrentIndex());
	}

	void SetPresetScaled(double value)
	{
		GetTarget().SetCurrentIndex((int)((GetTarget().GetCurrentIndex() - 1) * value + 0.49));
	}

	double GetPresetIndex()
	{
		return GetTarget().GetItemCount();
	}

	object GetName()
	{
		return GetTarget().GetName();
	}

	object GetNotes()
	{
		return GetTarget().GetUnit();
	}

	void Play(double value)
	{
		(GetTarget() as MediaPlayerRack)?.PlayTransport();
	}

	void Pause(double value)
	{
		(GetTarget() as MediaPlayerRack)?.PauseTransport();
	}

	void Stop(double value)
	{
		(GetTarget() as MediaPlayerRack)?.StopTransport();
	}

	double GetStopState()
	{
		// A target that is not a media player counts as stopped, so this gives 0 instead of
		// throwing as the two switch getters do.
		if (((GetTarget() as MediaPlayerRack)?.GetTransportState() ?? TransportState.Stopped) == TransportState.Playing)
			return 1;
		return 0;
	}

	double GetPlayPauseState()
	{
		var player = GetTarget() as MediaPlayerRack;
		if (player != null)
			return player.GetTransportState() == TransportState.Playing ? 1 : 0;
		// A resolved target that is not a media player makes this state getter throw.
		throw new ConfigurationException2();
	}

	double GetPlayStopState()
	{
		var player = GetTarget() as MediaPlayerRack;
		if (player != null)
			return player.GetTransportState() == TransportState.Playing ? 1 : 0;
		throw new ConfigurationException2();
	}

	double GetColor()
	{
		return (int)GetTarget().Color;
	}

	void SetColor(double value)
	{
		// Values outside 0 to 15 are ignored, and fractions are truncated, so 3.7 sets color 3.
		if (value >= 0 && value <= 15)
			GetTarget().Color = (BasicColor)(int)value;
	}

	sealed class ObjectNameValue : IKeyValueStore
	{
		ReactiveParameterPanel _owner;

		public ObjectNameValue(ReactiveParameterPanel owner)
		{
			_owner = owner;
		}

		public string GetKeyName()
		{
			// The object setting is shown with the last flag set to true. SetKeyName parses the
			// text back with the same base of 1.
			return LabelFormatter.Format(Localizer.Translate(StringDecoder.GetString(1410065960), null), _owner.ObjectIndex, 1, true);
		}

		public void SetKeyName(string value)
		{
			_owner.ObjectIndex = LabelFormatter.Parse(value, 1);
		}

		/// <summary>
		/// Object names from the resolved rack come first, followed by one fixed entry only when at
		/// least one name was listed. Sixteen numbered entries for positions 0 to 15 always follow,
		/// even when no rack resolves.
		/// </summary>
		public IEnumerable<(string, string)> GetEntries()
		{
			var rack = _owner.GetRack();
			if (rack != null)
			{
				bool any = false;
				foreach (var obj in rack.GetObjects().OfType<IGainControl>())
				{
					var name = ((RoutableObject)(object)obj).GetName();
					yield return (name, name);
					any = true;
				}

				if (any)
					yield return (StringDecoder.GetString(1410057326), StringDecoder.GetString(1410057326));
			}

			for (int i = 0; i < 16; i++)
			{
				var label = Localizer.Translate(StringDecoder.GetString(1410065960), null);
				yield return (LabelFormatter.Format(label, i, 1, true), LabelFormatter.Format(label, i, 1, false));
			}
		}
	}

	sealed class RackNameValue : IKeyValueStore
	{
		ReactiveParameterPanel _owner;

		public RackNameValue(ReactiveParameterPanel owner)
		{
			_owner = owner;
		}

		public string GetKeyName()
		{
			return LabelFormatter.Format(Localizer.Translate(StringDecoder.GetString(1410065984), null), _owner.RackIndex, Localizer.Translate(StringDecoder.GetString(1410065979), null), 0, true);
		}

		public void SetKeyName(string value)
		{
			_owner.RackIndex = LabelFormatter.Parse(value, Localizer.Translate(StringDecoder.GetString(1410065979), null), 0);
		}

		public IEnumerable<(string, string)> GetEntries()
		{
			// The current-document entry and a fixed entry always lead the list, whether or not a
			// song is loaded.
			var current = Localizer.Translate(StringDecoder.GetString(1410065979), null);
			yield return (current, current);
			yield return (StringDecoder.GetString(1410057326), StringDecoder.GetString(1410057326));

			// The rack list is skipped entirely when GetCurrentSong() returns null. A second separator is
			// added only when at least one rack was listed.
			if (AppHost.GetInstance().GetCurrentSong() != null)
			{
				bool any = false;
				foreach (var rack in AppHost.GetInstance().GetCurrentSong().GetObjects().OfType<RackHost2>())
				{
					yield return (rack.GetName(), rack.GetName());
					any = true;
				}

				if (any)
					yield return (StringDecoder.GetString(1410057326), StringDecoder.GetString(1410057326));
			}

			// Fifteen numbered entries cover positions 1 to 15. Position 0 is not among them and
			// is reached through the first entry.
			for (int i = 1; i < 16; i++)
			{
				var label = Localizer.Translate(StringDecoder.GetString(1410065984), null);
				yield return (LabelFormatter.Format(label, i, 0, true), LabelFormatter.Format(label, i, 0, false));
			}
		}
	}

	sealed class ParameterBinding : BindingPoint
	{
		ReactiveParameterPanel _owner;

		public ParameterBinding(ReactiveParameterPanel owner)
		{
			_owner = owner;
		}

		/// <summary>
		/// Subscribing to the owner's _changed event at the given priority makes this binding
		/// republish whenever UpdateTarget raises a change. RaiseReset removes the subscription
		/// again.
		/// </summary>
		public override void RaiseIndexChanged(int priority)
		{
			_owner._changed.AddAction(OnChanged, priority);
		}

		public override void RaiseReset()
		{
			_owner._changed.RemoveAction(OnChanged);
		}

		/// <summary>
		/// Only the parts that have a getter are published, so value bindings publish values and
		/// object bindings publish objects.
		/// </summary>
		void OnChanged()
		{
			if (ValueGetter != null)
				PublishIfChanged();
			if (ObjectGetter != null)
				PublishObjectIfChanged();
		}
	}
}
