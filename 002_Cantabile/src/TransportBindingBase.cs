/*
 * Exposes a media player rack's transport, loop, solo, level, file, play-range, marker and
 * metadata controls as named binding points, each built on demand by a factory method tagged with
 * an Action attribute. SetEngine swaps the current rack: it unlinks four prioritized events from
 * the old rack's signals, links them to the new one, and fires the property and state events so
 * bound points republish. Points that publish values subscribe a callback to one of these events
 * at the priority they are given, and remove it on reset. Commands and getters find the rack
 * through GetEngine at call time, which throws while no rack is set. Nested classes add commands
 * that carry a stored parameter (marker, file index, play mode), along with the choice lists used
 * to edit it.
 */
using System;
using System.Collections.Generic;
using Topten.JsonKit;
using Cantabile;
using Cantabile.Bindings;
using Cantabile.Core;

/// <summary>
/// This class is used internally to expose music file transport functions
/// as bindings.  It is not exposed externally.
/// </summary>
internal abstract class TransportBindingBase : PrefixedLookupProvider
{
	/// <summary>
	/// Current rack, null until SetEngine assigns one. GetAudioSource and TransportStateTrigger
	/// read it directly and tolerate null; everything else goes through GetEngine, which throws.
	/// </summary>
	protected MediaPlayerRack Engine;
	/// <summary>
	/// Created once in the constructor and shared by every audio-level control. It pulls its source
	/// through a delegate, so it follows engine swaps once RefreshAudioLevel updates it.
	/// </summary>
	private readonly GainLevelBinding _audioLevelBinding;
	/// <summary>
	/// Fan-out event for every ControlBinding; SetEngine links it to the object returned by
	/// Engine.GetIcon() and invokes it after each swap.
	/// </summary>
	private PrioritizedEvent _propertyChanged = new PrioritizedEvent();
	/// <summary>
	/// Drives only the onEndOfTrack point, which publishes one pulse per firing; it is linked in
	/// SetEngine but never invoked there.
	/// </summary>
	private PrioritizedEvent _endOfTrack = new PrioritizedEvent();
	/// <summary>
	/// Shared by the is-playing, is-paused, is-stopped and state points and by every
	/// TransportStateTrigger; SetEngine invokes it after a swap so they re-read the new rack's
	/// state.
	/// </summary>
	private PrioritizedEvent _stateChanged = new PrioritizedEvent();
	/// <summary>
	/// Subscribed to by the loop-mode points; it fires only when its linked signal does, because
	/// SetEngine does not invoke it.
	/// </summary>
	private PrioritizedEvent _loopChanged = new PrioritizedEvent();
	/// <summary>
	/// Raised by the select command with the engine to be selected.
	/// </summary>
	public event Action<MediaPlayerRack> SelectRequested;

	public TransportBindingBase(string ns, string name) : base(ns, name)
	{
		// The level binding gets a delegate rather than an audio source, so it can be built before
		// any engine exists and later resolves whatever Engine holds.
		_audioLevelBinding = new GainLevelBinding(GetAudioSource);
	}

	/// <summary>
	/// Order matters: unlink from the old rack before replacing the reference, so the events no
	/// longer follow it; assign and refresh the level binding; hand the rack to the base; then link
	/// and notify. Passing null is allowed: it only unlinks, and the final invokes still run.
	/// </summary>
	protected void SetEngine(MediaPlayerRack engine)
	{
		// Returning on the same reference also skips the two invokes, so re-assigning the current
		// rack causes no republishing.
		if (ReferenceEquals(Engine, engine))
			return;

		if (Engine != null)
		{
			_propertyChanged.Unlink(Engine.GetIcon());
			_stateChanged.Unlink(Engine.positionSignal);
			_loopChanged.Unlink(Engine.levelSignal);
			_endOfTrack.Unlink(Engine.stateSignal);
		}

		Engine = engine;
		RefreshAudioLevel();
		SetSource(Engine);

		if (Engine != null)
		{
			_propertyChanged.Link(Engine.GetIcon());
			_stateChanged.Link(Engine.positionSignal);
			_loopChanged.Link(Engine.levelSignal);
			_endOfTrack.Link(Engine.stateSignal);
		}

		// Both events fire even when the new engine is null; TransportStateTrigger reads a missing
		// engine as Stopped, so a swap to null can fire the stop triggers.
		_propertyChanged.Invoke();
		_stateChanged.Invoke();
	}

	/// <summary>
	/// Returns the single shared level binding; CreateObject_AudioLevel makes its controls from
	/// this one instance.
	/// </summary>
	internal GainLevelBinding GetBindingSet()
	{
		return _audioLevelBinding;
	}

	private void RefreshAudioLevel()
	{
		GetBindingSet().UpdateTarget();
	}

	/// <summary>
	/// Every command and getter built on this throws ConfigurationException2 while no rack is set,
	/// instead of acting on null.
	/// </summary>
	private MediaPlayerRack GetEngine()
	{
		if (Engine == null)
			throw new ConfigurationException2();
		return Engine;
	}

	private IAudioBuffer GetAudioSource()
	{
		// The null-conditional call yields null when no rack is set, so the level binding gets no
		// source instead of throwing.
		return Engine?.GetPluginLinks();
	}

	[Action("play", "Play")]
	private IBindingTarget CreateCommand_Play()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		// Command points ignore the incoming value; any trigger calls Play.
		point.ValueSetter = (ignored) => GetEngine().PlayTransport();
		return point;
	}

	[Action("playFromStart", "Play from Start")]
	private IBindingTarget CreateCommand_PlayFromStart()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		point.ValueSetter = (ignored) =>
		{
			// Stop is issued before Play in this order; swapping them would leave the transport
			// stopped.
			GetEngine().StopTransport();
			GetEngine().PlayTransport();
		};
		return point;
	}

	[Action("pause", "Pause")]
	private IBindingTarget CreateCommand_Pause()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		point.ValueSetter = (ignored) => GetEngine().PauseTransport();
		return point;
	}

	[Action("stop", "Stop")]
	private IBindingTarget CreateCommand_Stop()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		point.ValueSetter = (ignored) => GetEngine().StopTransport();
		return point;
	}

	[Action("playPause", "Play/Pause")]
	private IBindingTarget CreateCommand_PlayPause()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Switch);
		// Reads 1 only when Playing; both Paused and Stopped read 0.
		point.ValueGetter = () => GetEngine().GetTransportState() == TransportState.Playing ? 1 : 0;
		point.ValueSetter = (v) =>
		{
			// Values that ValueBinding.IsAboveHalf accepts start playback; all others pause. The
			// Play/Stop point below differs only in stopping on the off branch.
			if (ValueBinding.IsAboveHalf(v))
				GetEngine().PlayTransport();
			else
				GetEngine().PauseTransport();
		};
		return point;
	}

	[Action("playStop", "Play/Stop")]
	private IBindingTarget CreateCommand_PlayStop()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Switch);
		point.ValueGetter = () => GetEngine().GetTransportState() == TransportState.Playing ? 1 : 0;
		point.ValueSetter = (v) =>
		{
			if (ValueBinding.IsAboveHalf(v))
				GetEngine().PlayTransport();
			else
				GetEngine().StopTransport();
		};
		return point;
	}

	[Action("playing", "Is Playing")]
	private IBindingSource CreateSwitch_IsPlaying()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Switch);
		point.ValueGetter = () => GetEngine().GetTransportState() == TransportState.Playing ? 1 : 0;
		// The priority comes from the binding system. point.PublishIfChanged makes a new delegate
		// each time, but delegates to the same method on the same object compare equal under
		// Delegate.Equals, which lets the reset remove what was added here.
		point.IndexSetter = (priority) => _stateChanged.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _stateChanged.RemoveAction(point.PublishIfChanged);
		return point;
	}

	[Action("paused", "Is Paused")]
	private IBindingSource CreateSwitch_IsPaused()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Switch);
		point.ValueGetter = () => GetEngine().GetTransportState() == TransportState.Paused ? 1 : 0;
		point.IndexSetter = (priority) => _stateChanged.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _stateChanged.RemoveAction(point.PublishIfChanged);
		return point;
	}

	[Action("stopped", "Is Stopped")]
	private IBindingSource CreateCommand_IsStopped()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Switch);
		point.ValueGetter = () => GetEngine().GetTransportState() == TransportState.Stopped ? 1 : 0;
		point.IndexSetter = (priority) => _stateChanged.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _stateChanged.RemoveAction(point.PublishIfChanged);
		return point;
	}

	[Action("state", "State")]
	private IBindingSource CreateValue_State()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Value);
		point.SetParameterKind(ParameterValueType.Integer);
		// The state is published as the TransportState cast to int, within a declared range of 0
		// to 2.
		point.RangeProvider = () => new Range2(0, 2);
		point.ValueGetter = () => (int)GetEngine().GetTransportState();
		point.IndexSetter = (priority) => _stateChanged.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _stateChanged.RemoveAction(point.PublishIfChanged);
		return point;
	}

	[Action("loopMode", "Loop Mode")]
	private BindingHandle CreateValue_LoopMode()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Value);
		point.SetParameterKind(ParameterValueType.Integer);
		point.RangeProvider = () => new Range2(0, 4);
		point.ValueGetter = () => (int)GetEngine().GetLoopMode();
		point.ValueSetter = (v) =>
		{
			// Math.Round uses round-half-to-even, so 2.6 gives 3 and 2.5 gives 2. Rounded values
			// outside 0 to 4, such as 5 or -1, are silently ignored.
			int mode = (int)Math.Round(v);
			if (mode >= 0 && mode <= 4)
				GetEngine().SetLoopMode((LoopMode)mode);
		};
		point.IndexSetter = (priority) => _loopChanged.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _loopChanged.RemoveAction(point.PublishIfChanged);
		return point;
	}

	[Action("loopCount", "Loop Count")]
	private IBindingSource CreateValue_LoopCount()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Value);
		point.SetParameterKind(ParameterValueType.Integer);
		// An integer value with no RangeProvider, republished when _loopChanged fires.
		point.ValueGetter = () => GetEngine().GetPlaybackPosition();
		point.IndexSetter = (priority) => _loopChanged.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _loopChanged.RemoveAction(point.PublishIfChanged);
		return point;
	}

	[Action("loopIteration", "Loop Iteration")]
	private IBindingSource CreateValue_LoopIteration()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Value);
		point.SetParameterKind(ParameterValueType.Integer);
		point.ValueGetter = () => GetEngine().GetFileLength();
		point.IndexSetter = (priority) => _loopChanged.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _loopChanged.RemoveAction(point.PublishIfChanged);
		return point;
	}

	[Action("setLoopMode", "Loop Mode - Set")]
	private IBindingTarget CreateCommand_SetLoopMode()
	{
		// The lambda resolves the engine only when the command runs, so the binding follows later
		// engine swaps.
		return new LoopModeCommandBinding((LoopMode lm) => GetEngine().SetLoopMode(lm));
	}

	[Action("cycleLoopMode", "Loop Mode - Cycle Modes")]
	private IBindingTarget CreateCommand_CycleLoopMode()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		// Reads the current mode, passes it through LoopModeExtensions.Next and writes the result
		// back; both steps throw when no rack is set.
		point.ValueSetter = (ignored) => GetEngine().SetLoopMode(LoopModeExtensions.Next(GetEngine().GetLoopMode()));
		return point;
	}

	[Action("loopModeAutoBreak", "Loop Mode - Auto/Break")]
	private BindingHandle CreateCommand_LoopModeAutoBreak()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Switch);
		// Reads 1 only in Break. Turning it off always sets Auto, even when the mode was something
		// else: for example, Loop and then off gives Auto. The four two-mode switches below follow
		// the same pattern with other pairs.
		point.ValueGetter = () => GetEngine().GetLoopMode() == LoopMode.Break ? 1 : 0;
		point.ValueSetter = (v) => GetEngine().SetLoopMode(ValueBinding.IsAboveHalf(v) ? LoopMode.Break : LoopMode.Auto);
		point.IndexSetter = (priority) => _loopChanged.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _loopChanged.RemoveAction(point.PublishIfChanged);
		return point;
	}

	[Action("loopModeAutoLoopOnce", "Loop Mode - Auto/Loop Once")]
	private BindingHandle CreateCommand_LoopModeAutoLoop()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Switch);
		point.ValueGetter = () => GetEngine().GetLoopMode() == LoopMode.LoopOnce ? 1 : 0;
		point.ValueSetter = (v) => GetEngine().SetLoopMode(ValueBinding.IsAboveHalf(v) ? LoopMode.LoopOnce : LoopMode.Auto);
		point.IndexSetter = (priority) => _loopChanged.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _loopChanged.RemoveAction(point.PublishIfChanged);
		return point;
	}

	[Action("loopModeAutoLoop", "Loop Mode - Auto/Loop")]
	private BindingHandle CreateCommand_LoopModeAutoLoop2()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Switch);
		point.ValueGetter = () => GetEngine().GetLoopMode() == LoopMode.Loop ? 1 : 0;
		point.ValueSetter = (v) => GetEngine().SetLoopMode(ValueBinding.IsAboveHalf(v) ? LoopMode.Loop : LoopMode.Auto);
		point.IndexSetter = (priority) => _loopChanged.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _loopChanged.RemoveAction(point.PublishIfChanged);
		return point;
	}

	[Action("loopModeBreakLoopOnce", "Loop Mode - Break/Loop Once")]
	private BindingHandle CreateCommand_LoopModeBreakLoop()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Switch);
		// A reading of 0 means any mode other than LoopOnce, not just Break; only the setter is
		// limited to the two named modes.
		point.ValueGetter = () => GetEngine().GetLoopMode() == LoopMode.LoopOnce ? 1 : 0;
		point.ValueSetter = (v) => GetEngine().SetLoopMode(ValueBinding.IsAboveHalf(v) ? LoopMode.LoopOnce : LoopMode.Break);
		point.IndexSetter = (priority) => _loopChanged.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _loopChanged.RemoveAction(point.PublishIfChanged);
		return point;
	}

	[Action("loopModeBreakLoop", "Loop Mode - Break/Loop")]
	private BindingHandle CreateCommand_LoopModeBreakLoop2()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Switch);
		point.ValueGetter = () => GetEngine().GetLoopMode() == LoopMode.Loop ? 1 : 0;
		point.ValueSetter = (v) => GetEngine().SetLoopMode(ValueBinding.IsAboveHalf(v) ? LoopMode.Loop : LoopMode.Break);
		point.IndexSetter = (priority) => _loopChanged.AddAction(point.PublishIfChanged, priority);
		point.ResetHandler = () => _loopChanged.RemoveAction(point.PublishIfChanged);
		return point;
	}

	[Action("onPlay", "On Play")]
	private IBindingSource CreateCommand_OnPlayChanged()
	{
		var trigger = new TransportStateTrigger(this);
		// Fires on entering Playing from any state except Paused. For example, Stopped to Playing
		// fires, while Paused to Playing is left to onResume.
		trigger.predicate = (TransportState os, TransportState st) => os != TransportState.Paused && st == TransportState.Playing;
		return trigger;
	}

	[Action("onPause", "On Pause")]
	private IBindingSource CreateCommand_OnPauseChanged()
	{
		var trigger = new TransportStateTrigger(this);
		// Fires on any change into Paused, whatever the previous state.
		trigger.predicate = (TransportState os, TransportState st) => st == TransportState.Paused;
		return trigger;
	}

	[Action("onResume", "On Resume")]
	private IBindingSource CreateCommand_OnResumeChanged()
	{
		var trigger = new TransportStateTrigger(this);
		trigger.predicate = (TransportState os, TransportState st) => os == TransportState.Paused && st == TransportState.Playing;
		return trigger;
	}

	[Action("onStop", "On Stop")]
	private IBindingSource CreateCommand_OnStopChanged()
	{
		var trigger = new TransportStateTrigger(this);
		// Fires on any change into Stopped, including Paused to Stopped.
		trigger.predicate = (TransportState os, TransportState st) => st == TransportState.Stopped;
		return trigger;
	}

	[Action("onPlayOrResume", "On Play or Resume")]
	private IBindingSource CreateCommand_OnPlayOrResumeChanged()
	{
		var trigger = new TransportStateTrigger(this);
		// Fires on every entry into Playing, so it covers both onPlay and onResume.
		trigger.predicate = (TransportState os, TransportState st) => st == TransportState.Playing;
		return trigger;
	}

	[Action("onStopOrPause", "On Stop or Pause")]
	private IBindingSource CreateCommand_OnStopOrPauseChanged()
	{
		var trigger = new TransportStateTrigger(this);
		// Fires on any change to a non-Playing state. Paused to Stopped also fires, because the
		// trigger compares the old and new states.
		trigger.predicate = (TransportState os, TransportState st) => st != TransportState.Playing;
		return trigger;
	}

	[Action("onEndOfTrack", "On End of Track/Range")]
	private IBindingSource CreateCommand_OnEndOfTrack()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		// No getter: each firing of _endOfTrack sends one PublishOne pulse to subscribers.
		point.IndexSetter = (priority) => _endOfTrack.AddAction(point.PublishOne, priority);
		point.ResetHandler = () => _endOfTrack.RemoveAction(point.PublishOne);
		return point;
	}

	[Action("solo", "Solo")]
	private BindingHandle CreateSwitch_Solo()
	{
		// ControlBinding points republish on _propertyChanged rather than on a transport signal,
		// so they refresh after engine swaps and icon-linked changes.
		var s = new ControlBinding(this);
		s.SetPointKind(BindingPointKind.Switch);
		s.ValueSetter = (v) => GetEngine().SetSelected(ValueBinding.IsAboveHalf(v));
		s.ValueGetter = () => GetEngine().IsSelected() ? 1 : 0;
		return s;
	}

	[Action("soloExclusive", "Solo Exclusive")]
	private IBindingTarget CreateSwitch_SoloExclusive()
	{
		var s = new ControlBinding(this);
		s.SetPointKind(BindingPointKind.Switch);
		// Exclusive solo is delegated to the rack's document, with the rack passed in; the getter
		// reads the same IsSelected flag as plain solo.
		s.ValueSetter = (v) => GetEngine().GetDocument().SetSoloExclusive(GetEngine(), ValueBinding.IsAboveHalf(v));
		s.ValueGetter = () => GetEngine().IsSelected() ? 1 : 0;
		return s;
	}

	[Action("soloControl", "Solo Control")]
	private BindingHandle CreateSwitch_SoloControl()
	{
		var s = new ControlBinding(this);
		s.SetPointKind(BindingPointKind.Switch);
		s.ValueSetter = (v) => GetEngine().SetSoloControlOn(ValueBinding.IsAboveHalf(v));
		s.ValueGetter = () => GetEngine().IsEnabled() ? 1 : 0;
		return s;
	}

	[Action("gain", "Gain")]
	private BindingHandle CreateValue_Gain()
	{
		var s = new ControlBinding(this);
		s.SetPointKind(BindingPointKind.Value);
		s.SetParameterKind(ParameterValueType.GainLevel);
		// No RangeProvider is set here; the GainLevel parameter kind describes the value, and it
		// is narrowed to float before it is stored.
		s.ValueSetter = (v) => GetEngine().Gain = (float)v;
		s.ValueGetter = () => GetEngine().Gain;
		return s;
	}

	[Action("sendBalance", "Send Balance")]
	private BindingHandle CreateValue_SendBalance()
	{
		var s = new ControlBinding(this);
		s.SetPointKind(BindingPointKind.Value);
		s.SetParameterKind(ParameterValueType.Float);
		s.RangeProvider = () => new Range2(0, 1);
		s.ValueSetter = (v) => GetEngine().SetSendBalance((float)v);
		s.ValueGetter = () => GetEngine().GetSendBalance();
		return s;
	}

	[Action("speed", "Speed")]
	private BindingHandle CreateValue_Speed()
	{
		var s = new ControlBinding(this);
		s.SetPointKind(BindingPointKind.Value);
		s.SetParameterKind(ParameterValueType.Float);
		// The 0.1 to 2.5 range only describes the control; the setter passes the value on without
		// clamping it.
		s.RangeProvider = () => new Range2(0.1, 2.5);
		s.ValueSetter = (v) => GetEngine().SetStepGain((float)v);
		s.ValueGetter = () => GetEngine().GetStepGain();
		return s;
	}

	[Action("pan", "Pan")]
	private BindingHandle CreateValue_Pan()
	{
		var s = new ControlBinding(this);
		s.SetPointKind(BindingPointKind.Value);
		s.SetParameterKind(ParameterValueType.Float);
		// Declared range -1 to 1; the value is cast to float and passed without clamping.
		s.RangeProvider = () => new Range2(-1, 1);
		s.ValueSetter = (v) => GetEngine().SetMaxGain((float)v);
		s.ValueGetter = () => GetEngine().GetMaxGain();
		return s;
	}

	[Action("fade", "Fade")]
	private BindingHandle CreateValue_Fade()
	{
		var s = new ControlBinding(this);
		s.SetPointKind(BindingPointKind.Value);
		s.SetParameterKind(ParameterValueType.Float);
		s.RangeProvider = () => new Range2(-1, 1);
		s.ValueSetter = (v) => GetEngine().SetDefaultGain((float)v);
		s.ValueGetter = () => GetEngine().GetDefaultGain2();
		return s;
	}

	[Action("nextFile", "Next File")]
	private IBindingTarget CreateCommand_NextFile()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		// Moves relative to the current selection; Previous File uses -1.
		point.ValueSetter = (ignored) => GetEngine().MoveSelectedFile(1);
		return point;
	}

	[Action("previousFile", "Previous File")]
	private IBindingTarget CreateCommand_PreviousFile()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		point.ValueSetter = (ignored) => GetEngine().MoveSelectedFile(-1);
		return point;
	}

	[Action("nextPlayRange", "Next Play Range")]
	private IBindingTarget CreateCommand_NextPlayRange()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		point.ValueSetter = (ignored) => GetEngine().MovePlayRange(1);
		return point;
	}

	[Action("previousPlayRange", "Previous Play Range")]
	private IBindingTarget CreateCommand_PreviousPlayRange()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		point.ValueSetter = (ignored) => GetEngine().MovePlayRange(-1);
		return point;
	}

	[Action("playNextFile", "Play Next File")]
	private IBindingTarget CreateCommand_PlayNextFile()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		point.ValueSetter = (ignored) =>
		{
			// When this comparison holds, the rack moves forward one file and plays. Otherwise the
			// selection returns to index 0 if it is not already there, and the transport stops.
			if (GetEngine().GetItemCount() + 1 < GetEngine().GetCurrentIndex())
			{
				GetEngine().MoveSelectedFile(1);
				GetEngine().PlayTransport();
				return;
			}
			if (GetEngine().GetCurrentIndex() > 0)
				GetEngine().SetSelectedFileIndex(0);
			GetEngine().StopTransport();
		};
		return point;
	}

	[Action("playPreviousFile", "Play Previous File")]
	private IBindingTarget CreateCommand_PlayPreviousFile()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		point.ValueSetter = (ignored) =>
		{
			// Any non-empty list moves back one file and plays; an empty list only stops.
			if (GetEngine().GetItemCount() > 0)
			{
				GetEngine().MoveSelectedFile(-1);
				GetEngine().PlayTransport();
				return;
			}
			GetEngine().StopTransport();
		};
		return point;
	}

	[Action("playNextPlayRange", "Play Next Play Range")]
	private IBindingTarget CreateCommand_PlayNextPlayRange()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		point.ValueSetter = (ignored) =>
		{
			// For example, at range index 1 of 3, 2 < 3 holds, so the rack moves to range 2 and
			// then stops and plays to restart there. At index 2 of 3, it instead reselects the
			// first range by name and leaves the transport as it was.
			if (GetEngine().GetPlayRangeIndex() + 1 < GetEngine().GetPlayRangeCount())
			{
				GetEngine().MovePlayRange(1);
				GetEngine().StopTransport();
				GetEngine().PlayTransport();
				return;
			}
			// Both checks guard the [0] index into GetPlayRanges so an empty or missing range list
			// does not throw.
			if (GetEngine().GetSelectedFile() != null && GetEngine().GetPlayRangeCount() > 0)
				GetEngine().SelectPlayRangeByName(GetEngine().GetSelectedFile().GetPlayRanges()[0].GetName());
		};
		return point;
	}

	[Action("playPreviousPlayRange", "Play Previous Play Range")]
	private IBindingTarget CreateCommand_PlayPreviousPlayRange()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		point.ValueSetter = (ignored) =>
		{
			// Above the first range it moves back and restarts. At the first range it reselects
			// that range and stops, unlike the next-range command, which leaves the transport
			// running.
			if (GetEngine().GetPlayRangeIndex() > 0)
			{
				GetEngine().MovePlayRange(-1);
				GetEngine().StopTransport();
				GetEngine().PlayTransport();
				return;
			}
			if (GetEngine().GetSelectedFile() != null && GetEngine().GetPlayRangeCount() > 0)
				GetEngine().SelectPlayRangeByName(GetEngine().GetSelectedFile().GetPlayRanges()[0].GetName());
			GetEngine().StopTransport();
		};
		return point;
	}

	[Action("clearPlayRange", "Clear Play Range")]
	private IBindingTarget CreateCommand_ClearPlayRange()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		point.ValueSetter = (ignored) =>
		{
			if (GetEngine().GetSelectedFile() != null)
				GetEngine().GetSelectedFile().SetCurrentPlayRange(null);
		};
		return point;
	}

	[Action("nextMarker", "Next Marker")]
	private IBindingTarget CreateCommand_NextMarker()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		point.ValueSetter = (ignored) => GetEngine().SeekToStart();
		return point;
	}

	[Action("previousMarker", "Previous Marker")]
	private IBindingTarget CreateCommand_PreviousMarker()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		point.ValueSetter = (ignored) => GetEngine().SeekToEnd();
		return point;
	}

	[Action("markerByNumber", "Marker By Number")]
	private IBindingTarget CreateCommand_MarkerByNumber()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Value);
		point.SetParameterKind(ParameterValueType.Integer);
		// The value is rounded to the nearest whole number (for example, 3.4 gives 3) and passed
		// as a marker number; there is no range check here.
		point.ValueSetter = (n) => GetEngine().SelectMarker((int)Math.Round(n));
		return point;
	}

	[Action("markerWithNumber", "Marker With Number")]
	private IBindingTarget CreateCommand_MarkerWithNumber()
	{
		return new MarkerWithNumberBinding(this);
	}

	[Action("selectSpecificFile", "Select Specific File")]
	private IBindingTarget CreateCommand_SelectSpecificFile()
	{
		return new FileIndexBinding(this);
	}

	[Action("selectedFileScaled", "Selected File Scaled")]
	private BindingHandle CreateValue_SelectedFileScaled()
	{
		var b = new ControlBinding(this);
		b.SetPointKind(BindingPointKind.Value);
		b.SetParameterKind(ParameterValueType.Float);
		b.RangeProvider = () => new Range2(0, 1);
		b.ValueGetter = () =>
		{
			IIndexedList list = GetEngine();
			// Reports 0 when no list is available; otherwise ValueBinding.ComputeFraction turns
			// the two counts into a 0 to 1 value.
			return list != null ? ValueBinding.ComputeFraction(list.GetItemCount(), list.GetCurrentIndex()) : 0;
		};
		b.ValueSetter = (v) =>
		{
			IIndexedList list = GetEngine();
			if (list != null)
				list.SetCurrentIndex((int)((list.GetCurrentIndex() - 1) * v + 0.49));
		};
		return b;
	}

	[Action("selectedFileIndex", "Selected File Index")]
	private BindingHandle CreateValue_SelectedFileIndex()
	{
		var b = new ControlBinding(this);
		b.SetPointKind(BindingPointKind.Value);
		b.SetParameterKind(ParameterValueType.Index);
		b.ValueGetter = () =>
		{
			IIndexedList list = GetEngine();
			return list != null ? list.GetItemCount() : 0;
		};
		b.ValueSetter = (v) =>
		{
			IIndexedList list = GetEngine();
			if (list != null)
				list.SetCurrentIndex((int)v);
		};
		return b;
	}

	[Action("selectedPlayRangeScaled", "Selected Play Range Scaled")]
	private BindingHandle CreateValue_SelectedPlayRangeScaled()
	{
		var b = new ControlBinding(this);
		b.SetPointKind(BindingPointKind.Value);
		b.SetParameterKind(ParameterValueType.Float);
		b.RangeProvider = () => new Range2(0, 1);
		b.ValueGetter = () =>
		{
			var ctx = GetEngine().GetSelectedFile();
			// Reports 0 when there is no selected file or no current range; otherwise
			// ComputeFraction takes the range's position and the range count.
			return (ctx != null && ctx.GetCurrentPlayRange() != null)
				? ValueBinding.ComputeFraction(ctx.GetPlayRanges().IndexOf(ctx.GetCurrentPlayRange()), ctx.GetPlayRanges().Count)
				: 0;
		};
		b.ValueSetter = (v) =>
		{
			var ctx = GetEngine().GetSelectedFile();
			if (ctx != null)
			{
				// An empty range list leaves the selection untouched, so this setter cannot clear
				// it.
				if (ctx.GetPlayRanges().Count < 1)
					return;

				// 0 means no range and 1 to Count map to ranges[i - 1]. For example, with 4
				// ranges, v = 0.5 gives 2.49, which truncates to 2 and selects ranges[1]; v = 0
				// clears; v = 1 gives 4.49, which selects ranges[3].
				int i = (int)(ctx.GetPlayRanges().Count * v + 0.49);
				if (i == 0)
				{
					ctx.SetCurrentPlayRange(null);
					return;
				}
				if (i >= 1 && i <= ctx.GetPlayRanges().Count)
					ctx.SetCurrentPlayRange(ctx.GetPlayRanges()[i - 1]);
			}
		};
		return b;
	}

	[Action("selectedPlayRangeIndexed", "Selected Play Range Indexed")]
	private BindingHandle CreateValue_SelectedPlayRangeIndexed()
	{
		var b = new ControlBinding(this);
		b.SetPointKind(BindingPointKind.Value);
		b.SetParameterKind(ParameterValueType.Index);
		b.ValueGetter = () =>
		{
			var ctx = GetEngine().GetSelectedFile();
			// The getter returns the zero-based position, or -1 when there is none; the setter
			// below uses 0 for none and 1 to Count for ranges.
			return (ctx != null && ctx.GetCurrentPlayRange() != null)
				? ctx.GetPlayRanges().IndexOf(ctx.GetCurrentPlayRange())
				: -1;
		};
		b.ValueSetter = (v) =>
		{
			var ctx = GetEngine().GetSelectedFile();
			if (ctx != null)
			{
				// Truncation toward zero means -0.5 becomes 0 and clears the range; values above
				// Count are ignored.
				int i = (int)v;
				if (i == 0)
				{
					ctx.SetCurrentPlayRange(null);
					return;
				}

				if (i >= 1 && i <= ctx.GetPlayRanges().Count)
					ctx.SetCurrentPlayRange(ctx.GetPlayRanges()[i - 1]);
			}
		};
		return b;
	}

	[Action("selectedFileName", "Selected File Name")]
	private IBindingSource CreateObject_SelectedFileName()
	{
		var b = new ControlBinding(this);
		b.SetPointKind(BindingPointKind.Object);
		// A missing file name is published as an empty string rather than null.
		b.ObjectGetter = () => GetEngine().SelectedFileName ?? string.Empty;
		return b;
	}

	[Action("audioLevel", "Audio Level", ShowInMenu = false)]
	private IBindingSource CreateObject_AudioLevel()
	{
		// ShowInMenu = false keeps this point out of menus; each call makes a new control from the
		// shared level binding.
		return GetBindingSet().CreateControl();
	}

	[Action("name", "Name")]
	private IBindingSource CreateObject_Name()
	{
		var b = new ControlBinding(this);
		b.SetPointKind(BindingPointKind.Object);
		b.ObjectGetter = () => GetEngine().GetTitle();
		return b;
	}

	[Action("notes", "Comments")]
	private IBindingSource CreateObject_Notes()
	{
		var b = new ControlBinding(this);
		b.SetPointKind(BindingPointKind.Object);
		b.ObjectGetter = () => GetEngine().GetUserNotes();
		return b;
	}

	[Action("color", "Color")]
	private BindingHandle CreateValue_Color()
	{
		var b = new ControlBinding(this);
		b.SetPointKind(BindingPointKind.Value);
		b.SetParameterKind(ParameterValueType.Integer);
		b.RangeProvider = () => new Range2(0, 14);
		// The getter casts the color to int. The setter accepts only 0 to 15 and truncates, so 3.7
		// stores color 3.
		b.ValueGetter = () => (int)GetEngine().Color;
		b.ValueSetter = (v) =>
		{
			if (v >= 0 && v <= 15)
			{
				GetEngine().Color = (BasicColor)(int)v;
			}
		};
		return b;
	}

	[Action("playMode", "Play Mode")]
	private BindingHandle CreateSwitch_PlayMode()
	{
		return new PlayModeBinding(this);
	}

	[Action("select", "Select")]
	private IBindingTarget CreateCommand_Select()
	{
		var point = new BindingPoint();
		point.SetPointKind(BindingPointKind.Command);
		// Because of ?.Invoke, the argument is evaluated only when there are subscribers, so with
		// none GetEngine is not called and nothing throws.
		point.ValueSetter = (v) => SelectRequested?.Invoke(GetEngine());
		return point;
	}

	/// <summary>
	/// A command that ignores its trigger value and jumps to the marker number stored in Marker,
	/// which is serialized under "marker" and edited through the options object returned by
	/// LookupValue.
	/// </summary>
	private sealed class MarkerWithNumberBinding : BindingPoint, IValueLookup, INameHolder
	{
		private TransportBindingBase _owner;
		private int _marker;

		public MarkerWithNumberBinding(TransportBindingBase owner)
		{
			_owner = owner;
			SetPointKind(BindingPointKind.Command);
		}

		[Json("marker")]
		[SourceLine("Marker", 959, Scope = ParameterEditorKind.IndexOrProgramNumber)]
		public int Marker
		{
			get { return _marker; }
			set
			{
				_marker = value;
				// NotifyChanged runs after the field is stored, so listeners see the new number.
				NotifyChanged();
			}
		}

		string INameHolder.GetName()
		{
			// The display name is a decoded prefix followed by the raw marker number.
			return $"{StringDecoder.GetString(1410066117)}{_marker}";
		}

		public override void SetValue(double value)
		{
			var engine = _owner.GetEngine();
			if (engine == null)
				return;
			engine.SelectMarker(_marker);
		}

		object IValueLookup.LookupValue(string key)
		{
			// Only this key is recognised; each call returns a new options object tied to this
			// binding, and every other key throws NotSupportedException.
			if (key == StringDecoder.GetString(1410067077))
				return new MarkerWithNumberOptions(this);
			throw new NotSupportedException();
		}

		/// <summary>
		/// Lets an editor read and write the binding's Marker through Value, and lists the selected
		/// file's markers as choices.
		/// </summary>
		internal sealed class MarkerWithNumberOptions : ChoiceItemBase, IAudioHost
		{
			private MarkerWithNumberBinding _binding;

			public MarkerWithNumberOptions(MarkerWithNumberBinding binding)
			{
				_binding = binding;
			}

			public object Value
			{
				get { return _binding.Marker; }
				// Unboxing with (int) requires a boxed int; a boxed long or double here throws
				// InvalidCastException.
				set { _binding.Marker = (int)value; }
			}

			public override object GetSelectedValue()
			{
				return Value;
			}

			public override IEnumerable<(object, string)> GetChoices()
			{
				var engine = _binding._owner.GetEngine();
				var file = engine?.GetSelectedFile();
				// With no selected file the choice list is simply empty, not an error.
				if (file == null)
					yield break;

				foreach (var marker in file.GetMarkers())
				{
					// The marker number is both the choice value and the first argument of the
					// formatted label.
					yield return (marker.GetNumber(), string.Format(StringDecoder.GetString(1410071865), marker.GetNumber(), marker.GetMarkerName()));
				}
			}

			ParameterValueType IAudioHost.GetValueType()
			{
				return ParameterValueType.Integer;
			}

			Range2 IAudioHost.GetRoute()
			{
				// Only the value type is supported here; route queries always throw.
				throw new NotSupportedException();
			}
		}
	}

	/// <summary>
	/// A switch that drives the transport controller's play mode. Turning it on sets the
	/// TransportPlayMode mapped from Mode, turning it off sets Stop, and it reads 1 while the
	/// controller's mode equals that mapping.
	/// </summary>
	private sealed class PlayModeBinding : BindingPoint, IValueLookup, INameHolder
	{
		private PlayMode _mode;
		private TransportBindingBase _owner;

		public PlayModeBinding(TransportBindingBase owner)
		{
			SetPointKind(BindingPointKind.Switch);
			_owner = owner;
		}

		private TransportPlayMode GetTransportPlayMode()
		{
			// The four generic modes pick Musical or Realtime from the selected file's time
			// format; the other eight map directly. For example, FastForwardSpeed1 becomes
			// MusicalFastForwardSpeed1 for a musical file, and RealtimeFastForwardSpeed1 when no
			// file is selected.
			switch (_mode)
			{
				case PlayMode.FastForwardSpeed1:
					return IsMusical() ? TransportPlayMode.MusicalFastForwardSpeed1 : TransportPlayMode.RealtimeFastForwardSpeed1;
				case PlayMode.FastForwardSpeed2:
					return IsMusical() ? TransportPlayMode.MusicalFastForwardSpeed2 : TransportPlayMode.RealtimeFastForwardSpeed2;
				case PlayMode.RewindSpeed1:
					return IsMusical() ? TransportPlayMode.MusicalRewindSpeed1 : TransportPlayMode.RealtimeRewindSpeed1;
				case PlayMode.RewindSpeed2:
					return IsMusical() ? TransportPlayMode.MusicalRewindSpeed2 : TransportPlayMode.RealtimeRewindSpeed2;
				case PlayMode.MusicalFastForwardSpeed1:
					return TransportPlayMode.MusicalFastForwardSpeed1;
				case PlayMode.MusicalFastForwardSpeed2:
					return TransportPlayMode.MusicalFastForwardSpeed2;
				case PlayMode.MusicalRewindSpeed1:
					return TransportPlayMode.MusicalRewindSpeed1;
				case PlayMode.MusicalRewindSpeed2:
					return TransportPlayMode.MusicalRewindSpeed2;
				case PlayMode.RealtimeFastForwardSpeed1:
					return TransportPlayMode.RealtimeFastForwardSpeed1;
				case PlayMode.RealtimeFastForwardSpeed2:
					return TransportPlayMode.RealtimeFastForwardSpeed2;
				case PlayMode.RealtimeRewindSpeed1:
					return TransportPlayMode.RealtimeRewindSpeed1;
				case PlayMode.RealtimeRewindSpeed2:
					return TransportPlayMode.RealtimeRewindSpeed2;
				default:
					throw new InvalidOperationException();
			}
		}

		private bool IsMusical()
		{
			// Goes through the owner's GetEngine, so it throws when no rack is set; only a missing
			// file falls back to Realtime.
			var file = GetEngine().GetSelectedFile();
			if (file == null)
				return false;
			return file.GetTimeFormat() == TimeFormat.Musical;
		}

		private TransportController GetController()
		{
			// Any null link in this chain, after the engine lookup, becomes
			// ConfigurationException2 rather than a NullReferenceException.
			var controller = GetEngine()?.GetActiveInstance()?.GetEngine()?.GetOwner();
			if (controller == null)
				throw new ConfigurationException2();
			return controller;
		}

		public override void SetValue(double value)
		{
			GetController().SetTransportPlayMode(ValueBinding.IsAboveHalf(value) ? GetTransportPlayMode() : TransportPlayMode.Stop);
		}

		/// <summary>
		/// For the generic modes the comparison depends on the current file's time format, so
		/// changing the selected file can change this reading without any change to the controller.
		/// </summary>
		public override double GetValue()
		{
			return GetController().GetTransportPlayMode() == GetTransportPlayMode() ? 1 : 0;
		}

		private MediaPlayerRack GetEngine()
		{
			return _owner.GetEngine();
		}

		[Json("mode")]
		[SourceLine("Mode", 1115, Scope = ParameterEditorKind.Popup)]
		public PlayMode Mode
		{
			get { return _mode; }
			set
			{
				_mode = value;
				NotifyChanged();
			}
		}

		string INameHolder.GetName()
		{
			// The display name is a decoded prefix plus the localized name of the stored mode.
			return StringDecoder.GetString(1410071374) + GetModeName(_mode);
		}

		private static string GetModeName(PlayMode mode)
		{
			// Each of the twelve modes maps to a localized label. Any other value, such as an
			// out-of-range integer deserialized into Mode, throws NotSupportedException.
			switch (mode)
			{
				case PlayMode.FastForwardSpeed1:
					return Localizer.Translate(StringDecoder.GetString(1410046419), null);
				case PlayMode.FastForwardSpeed2:
					return Localizer.Translate(StringDecoder.GetString(1410046441), null);
				case PlayMode.RewindSpeed1:
					return Localizer.Translate(StringDecoder.GetString(1410045959), null);
				case PlayMode.RewindSpeed2:
					return Localizer.Translate(StringDecoder.GetString(1410045978), null);
				case PlayMode.MusicalFastForwardSpeed1:
					return Localizer.Translate(StringDecoder.GetString(1410045997), null);
				case PlayMode.MusicalFastForwardSpeed2:
					return Localizer.Translate(StringDecoder.GetString(1410046034), null);
				case PlayMode.MusicalRewindSpeed1:
					return Localizer.Translate(StringDecoder.GetString(1410046071), null);
				case PlayMode.MusicalRewindSpeed2:
					return Localizer.Translate(StringDecoder.GetString(1410046098), null);
				case PlayMode.RealtimeFastForwardSpeed1:
					return Localizer.Translate(StringDecoder.GetString(1410046125), null);
				case PlayMode.RealtimeFastForwardSpeed2:
					return Localizer.Translate(StringDecoder.GetString(1410046160), null);
				case PlayMode.RealtimeRewindSpeed1:
					return Localizer.Translate(StringDecoder.GetString(1410046203), null);
				case PlayMode.RealtimeRewindSpeed2:
					return Localizer.Translate(StringDecoder.GetString(1410046740), null);
				default:
					throw new NotSupportedException();
			}
		}

		object IValueLookup.LookupValue(string key)
		{
			// Only this key returns the options object; every other key throws
			// NotSupportedException.
			if (key == StringDecoder.GetString(1410071091))
				return new PlayModeOptions(this);
			throw new NotSupportedException();
		}

		internal sealed class PlayModeOptions : IKeyedItems
		{
			private PlayModeBinding _binding;

			public PlayModeOptions(PlayModeBinding binding)
			{
				_binding = binding;
			}

			/// <summary>
			/// Lists all twelve modes in declaration order; the editor shows the keys GetModeName
			/// produces for them.
			/// </summary>
			IEnumerable<object> IKeyedItems.GetItems()
			{
				yield return PlayMode.FastForwardSpeed1;
				yield return PlayMode.FastForwardSpeed2;
				yield return PlayMode.RewindSpeed1;
				yield return PlayMode.RewindSpeed2;
				yield return PlayMode.MusicalFastForwardSpeed1;
				yield return PlayMode.MusicalFastForwardSpeed2;
				yield return PlayMode.MusicalRewindSpeed1;
				yield return PlayMode.MusicalRewindSpeed2;
				yield return PlayMode.RealtimeFastForwardSpeed1;
				yield return PlayMode.RealtimeFastForwardSpeed2;
				yield return PlayMode.RealtimeRewindSpeed1;
				yield return PlayMode.RealtimeRewindSpeed2;
			}

			string IKeyedItems.GetItemKey(object item)
			{
				return GetModeName((PlayMode)item);
			}
		}

		/// <summary>
		/// Values are the implicit integers 0 to 11 in this order, so reordering or inserting
		/// members changes the number behind each name.
		/// </summary>
		public enum PlayMode
		{
			FastForwardSpeed1,
			FastForwardSpeed2,
			RewindSpeed1,
			RewindSpeed2,
			MusicalFastForwardSpeed1,
			MusicalFastForwardSpeed2,
			MusicalRewindSpeed1,
			MusicalRewindSpeed2,
			RealtimeFastForwardSpeed1,
			RealtimeFastForwardSpeed2,
			RealtimeRewindSpeed1,
			RealtimeRewindSpeed2,
		}
	}

	/// <summary>
	/// The generic value or object point used by most factories. Its refresh hook is
	/// _propertyChanged, which it joins on RaiseIndexChanged and leaves on RaiseReset; unlike
	/// TransportStateTrigger, it does not call the base overrides.
	/// </summary>
	private sealed class ControlBinding : BindingPoint
	{
		private TransportBindingBase _owner;

		public ControlBinding(TransportBindingBase owner)
		{
			_owner = owner;
		}

		public override void RaiseIndexChanged(int priority)
		{
			_owner._propertyChanged.AddAction(OnChanged, priority);
		}

		public override void RaiseReset()
		{
			_owner._propertyChanged.RemoveAction(OnChanged);
		}

		private void OnChanged()
		{
			// A point may carry a numeric getter, an object getter or both; only the ones set are
			// republished.
			if (ValueGetter != null)
				PublishIfChanged();
			if (ObjectGetter != null)
				PublishObjectIfChanged();
		}
	}

	/// <summary>
	/// Turns continuous state changes into single pulses: on each _stateChanged firing it compares
	/// the new state with the last one seen and publishes when predicate(old, new) holds.
	/// _lastState starts as default(TransportState).
	/// </summary>
	private sealed class TransportStateTrigger : BindingPoint
	{
		private TransportState _lastState;
		public Func<TransportState, TransportState, bool> predicate;
		private TransportBindingBase _owner;

		public TransportStateTrigger(TransportBindingBase owner)
		{
			_owner = owner;
			SetPointKind(BindingPointKind.Command);
		}

		public override void RaiseIndexChanged(int priority)
		{
			_owner._stateChanged.AddAction(OnStateChanged, priority);
			base.RaiseIndexChanged(priority);
		}

		public override void RaiseReset()
		{
			_owner._stateChanged.RemoveAction(OnStateChanged);
			base.RaiseReset();
		}

		private void OnStateChanged()
		{
			// A missing engine is treated as Stopped, so swapping to null can fire the stop
			// triggers.
			var state = _owner.Engine?.GetTransportState() ?? TransportState.Stopped;
			if (state == _lastState)
				return;
			if (predicate(_lastState, state))
				PublishOne();
			// The state is recorded whether or not the predicate matched. For example, Playing to
			// Paused fires onPause; a later Paused to Playing then matches onResume and not
			// onPlay.
			_lastState = state;
		}
	}

	/// <summary>
	/// A command that ignores its trigger value and selects the zero-based file index stored in
	/// Index, which is serialized under "index" and shown with OneBasedValueFormatter.DisplayOffset
	/// added.
	/// </summary>
	private sealed class FileIndexBinding : BindingPoint, IValueLookup, INameHolder
	{
		private TransportBindingBase _owner;
		private int _index;

		public FileIndexBinding(TransportBindingBase owner)
		{
			_owner = owner;
			SetPointKind(BindingPointKind.Command);
		}

		[Json("index")]
		[SourceLine("File Index", 876, Scope = ParameterEditorKind.IndexOrProgramNumber)]
		public int Index
		{
			get { return _index; }
			set
			{
				_index = value;
				NotifyChanged();
			}
		}

		string INameHolder.GetName()
		{
			// The stored index stays zero-based; only the displayed number is shifted by
			// DisplayOffset.
			return $"{StringDecoder.GetString(1410066117)}{_index + OneBasedValueFormatter.DisplayOffset}";
		}

		public override void SetValue(double value)
		{
			var engine = _owner.GetEngine();
			if (engine == null)
				return;
			engine.SetSelectedFileIndex(Index);
		}

		object IValueLookup.LookupValue(string key)
		{
			// Only this key returns the options object; every other key throws
			// NotSupportedException.
			if (key == StringDecoder.GetString(1410067701))
				return new FileIndexOptions(this);
			throw new NotSupportedException();
		}

		/// <summary>
		/// Lets an editor read and write the binding's Index, and lists every file of the rack as a
		/// choice.
		/// </summary>
		internal sealed class FileIndexOptions : ChoiceItemBase, IAudioHost
		{
			private FileIndexBinding _binding;

			public FileIndexOptions(FileIndexBinding binding)
			{
				_binding = binding;
			}

			public object Value
			{
				get { return _binding.Index; }
				set { _binding.Index = (int)value; }
			}

			public override object GetSelectedValue()
			{
				return Value;
			}

			public override IEnumerable<(object, string)> GetChoices()
			{
				var engine = _binding._owner.GetEngine();
				if (engine == null)
					yield break;

				// The choice value is the raw zero-based index i, while the label shows i plus
				// DisplayOffset followed by the file name.
				for (int i = 0; i < engine.GetFiles().Count; i++)
				{
					yield return (i, string.Format(StringDecoder.GetString(1410071865), i + OneBasedValueFormatter.DisplayOffset, engine.GetFiles()[i].GetName()));
				}
			}

			ParameterValueType IAudioHost.GetValueType()
			{
				return ParameterValueType.Index;
			}

			Range2 IAudioHost.GetRoute()
			{
				// Only the value type is supported here; route queries always throw.
				throw new NotSupportedException();
			}
		}
	}
}
