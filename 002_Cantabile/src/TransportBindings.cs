/*
 * Exposes the transport as named binding points: play and pause commands, loop mode values and
 * switches, state, tempo and time signature readouts, beat flashers, and triggers that fire on
 * state changes or song positions. Each factory tagged with ActionAttribute builds a BindingPoint
 * or subclass and wires delegates: ValueSetter handles incoming values, ValueGetter reads the
 * current value, and IndexSetter and ResetHandler add and remove PublishIfChanged on a transport
 * event. Most delegates look up the controller or current clip each time they run, so they follow
 * whatever transport or clip is current rather than the one present when the point was built.
 * TransportTrigger compares each new transport state with the last one it saw, while the position
 * triggers build a SequenceSettings on the current item and rebuild it whenever the transport's
 * item changes. Subscribing on index change and unsubscribing on reset must stay paired for every
 * point.
 */
using System;
using Cantabile.Core;
using Topten.JsonKit;

/// <summary>
/// Holds the host so the getter and setter delegates can reach the transport when they run. Every
/// binding point is created by a private or public factory method that carries an ActionAttribute
/// with an identifier and display text.
/// </summary>
internal sealed class TransportBindings : ValueBinding
{
    /// <summary>
    /// Read by GetController, GetBeat, IsFlashLit and the tempo, time signature and flasher
    /// subscriptions. The loop and state points reach the transport through AppHost.GetInstance()
    /// instead.
    /// </summary>
    private AppHost appHost;

    /// <summary>
    /// The base receives a name and a localized display text, both produced from StringDecoder
    /// keys.
    /// </summary>
    public TransportBindings(AppHost appHost)
        : base(StringDecoder.GetString(1410067150), Localizer.Translate(StringDecoder.GetString(1410044280), null))
    {
        this.appHost = appHost;
    }

    /// <summary>
    /// Returns the transport controller or throws ConfigurationException2. Callers can therefore
    /// chain calls without null checks, and a missing transport makes the getter or setter that
    /// called it throw.
    /// </summary>
    private TransportController GetController()
    {
        var controller = appHost.GetTransport();
        if (controller == null)
            throw new ConfigurationException2();
        return controller;
    }

    private TransportClip GetCurrentClip()
    {
        // A current item that exists but is not a TransportClip fails the cast and counts as
        // missing, just like no item at all.
        var clip = GetController()?.GetCurrentItem() as TransportClip;
        if (clip == null)
            throw new ConfigurationException2();
        return clip;
    }

    // --- Transport binding point factories ---

    [ActionAttribute("play", "Play")]
    private IBindingTarget PlayBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Command);
        // A Command point ignores the incoming value, so any value that reaches it starts
        // playback.
        binding.ValueSetter = value => GetController().Play();
        return binding;
    }

    [ActionAttribute("pause", "Pause")]
    private IBindingTarget PauseBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Command);
        // The value is ignored here as well; every incoming value pauses.
        binding.ValueSetter = value => GetController().Pause();
        return binding;
    }

    [ActionAttribute("stop", "Stop")]
    private IBindingTarget StopBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Command);
        binding.ValueSetter = value => GetController().Next();
        return binding;
    }

    [ActionAttribute("playPause", "Play/Pause")]
    private IBindingTarget PlayPauseBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Switch);
        // Reads 1 only while Playing; Paused and Stopped both read 0, so this switch cannot tell
        // them apart.
        binding.ValueGetter = () => GetController().GetTransportState() == TransportState.Playing ? 1 : 0;
        binding.ValueSetter = value =>
        {
            // The incoming value is split by IsAboveHalf: values it accepts start playback and all
            // others pause.
            if (IsAboveHalf(value))
                GetController().Play();
            else
                GetController().Pause();
        };
        return binding;
    }

    [ActionAttribute("playStop", "Play/Stop")]
    private IBindingTarget PlayStopBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Switch);
        binding.ValueGetter = () => GetController().GetTransportState() == TransportState.Playing ? 1 : 0;
        binding.ValueSetter = value =>
        {
            if (IsAboveHalf(value))
                GetController().Play();
            else
                GetController().Next();
        };
        return binding;
    }

    // --- Loop mode binding points ---

    [ActionAttribute("loopMode", "Loop Mode")]
    private BindingHandle LoopModeBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Value);
        binding.SetParameterKind(ParameterValueType.Integer);
        // The range advertised to editors matches the bounds the setter accepts below.
        binding.RangeProvider = () => new Range2(0, 4);
        // Publishes the clip's LoopMode as its integer value.
        binding.ValueGetter = () => (int)GetCurrentClip().GetLoopMode();
        binding.ValueSetter = value =>
        {
            // Values are rounded before the range check. For example, 2.6 becomes 3 and sets
            // LoopMode 3. Math.Round uses banker's rounding, so 2.5 becomes 2. A value of 5 or
            // -0.6 (which rounds to -1) is dropped without error.
            var n = (int)Math.Round(value);
            if (n >= 0 && n <= 4)
                GetCurrentClip().SetLoopMode((LoopMode)n);
        };
        // When the point is indexed, it subscribes PublishIfChanged to the controller's loopModeChanged
        // event, so it republishes only when the read value differs. The reset handler removes the
        // same delegate, so the two calls must stay paired.
        binding.IndexSetter = index => AppHost.GetInstance().GetTransport().loopModeChanged.AddAction(binding.PublishIfChanged, index);
        binding.ResetHandler = () => AppHost.GetInstance().GetTransport().loopModeChanged.RemoveAction(binding.PublishIfChanged);
        return binding;
    }

    [ActionAttribute("loopCount", "Loop Count")]
    private IBindingSource LoopCountBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Value);
        binding.SetParameterKind(ParameterValueType.Integer);
        binding.ValueGetter = () => GetCurrentClip().GetSpeed();
        // Uses the same loopModeChanged subscription and reset pairing as the loop mode point.
        binding.IndexSetter = index => AppHost.GetInstance().GetTransport().loopModeChanged.AddAction(binding.PublishIfChanged, index);
        binding.ResetHandler = () => AppHost.GetInstance().GetTransport().loopModeChanged.RemoveAction(binding.PublishIfChanged);
        return binding;
    }

    [ActionAttribute("loopIteration", "Loop Iteration")]
    private IBindingSource LoopIterationBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Value);
        binding.SetParameterKind(ParameterValueType.Integer);
        // Has only a getter, so this point is a source that reports the current clip's loop
        // iteration. It republishes on loopModeChanged.
        binding.ValueGetter = () => GetCurrentClip().GetLoopIteration();
        binding.IndexSetter = index => AppHost.GetInstance().GetTransport().loopModeChanged.AddAction(binding.PublishIfChanged, index);
        binding.ResetHandler = () => AppHost.GetInstance().GetTransport().loopModeChanged.RemoveAction(binding.PublishIfChanged);
        return binding;
    }

    [ActionAttribute("cycleLoopMode", "Loop Mode - Cycle Modes")]
    private IBindingTarget CycleLoopModeBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Command);
        // Reads the current mode, passes it through LoopModeExtensions.Next and writes the result
        // back. Each call to GetCurrentClip can throw if the clip has gone.
        binding.ValueSetter = value => GetCurrentClip().SetLoopMode(LoopModeExtensions.Next(GetCurrentClip().GetLoopMode()));
        return binding;
    }

    [ActionAttribute("setLoopMode", "Loop Mode - Set")]
    private IBindingTarget SetLoopModeBinding()
    {
        // LoopModeCommandBinding receives a delegate that resolves the current clip only when a
        // mode is chosen. A clip change between creation and use is therefore picked up.
        return new LoopModeCommandBinding(mode => GetCurrentClip().SetLoopMode(mode));
    }

    [ActionAttribute("loopModeAutoBreak", "Loop Mode - Auto/Break")]
    private BindingHandle LoopModeAutoBreakBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Switch);
        // Reads 1 only for Break; Auto, Loop and LoopOnce all read 0.
        binding.ValueGetter = () => GetCurrentClip().GetLoopMode() == LoopMode.Break ? 1 : 0;
        binding.ValueSetter = value =>
        {
            // Switching off always writes Auto, whatever mode was set before Break.
            if (IsAboveHalf(value))
                GetCurrentClip().SetLoopMode(LoopMode.Break);
            else
                GetCurrentClip().SetLoopMode(LoopMode.Auto);
        };
        binding.IndexSetter = index => AppHost.GetInstance().GetTransport().loopModeChanged.AddAction(binding.PublishIfChanged, index);
        binding.ResetHandler = () => AppHost.GetInstance().GetTransport().loopModeChanged.RemoveAction(binding.PublishIfChanged);
        return binding;
    }

    [ActionAttribute("loopModeAutoLoopOnce", "Loop Mode - Auto/Loop Once")]
    private BindingHandle LoopModeAutoLoopOnceBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Switch);
        // Reads 1 only for LoopOnce; every other mode reads 0.
        binding.ValueGetter = () => GetCurrentClip().GetLoopMode() == LoopMode.LoopOnce ? 1 : 0;
        binding.ValueSetter = value =>
        {
            // Switching off writes Auto, even if the mode was Break or Loop before LoopOnce was
            // set.
            if (IsAboveHalf(value))
                GetCurrentClip().SetLoopMode(LoopMode.LoopOnce);
            else
                GetCurrentClip().SetLoopMode(LoopMode.Auto);
        };
        binding.IndexSetter = index => AppHost.GetInstance().GetTransport().loopModeChanged.AddAction(binding.PublishIfChanged, index);
        binding.ResetHandler = () => AppHost.GetInstance().GetTransport().loopModeChanged.RemoveAction(binding.PublishIfChanged);
        return binding;
    }

    [ActionAttribute("loopModeAutoLoop", "Loop Mode - Auto/Loop")]
    private BindingHandle LoopModeAutoLoopBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Switch);
        // Reads 1 only for Loop; every other mode, including Auto, reads 0.
        binding.ValueGetter = () => GetCurrentClip().GetLoopMode() == LoopMode.Loop ? 1 : 0;
        binding.ValueSetter = value =>
        {
            // On writes Loop and off writes Auto, so any value turns the clip into one of these
            // two modes.
            if (IsAboveHalf(value))
                GetCurrentClip().SetLoopMode(LoopMode.Loop);
            else
                GetCurrentClip().SetLoopMode(LoopMode.Auto);
        };
        binding.IndexSetter = index => AppHost.GetInstance().GetTransport().loopModeChanged.AddAction(binding.PublishIfChanged, index);
        binding.ResetHandler = () => AppHost.GetInstance().GetTransport().loopModeChanged.RemoveAction(binding.PublishIfChanged);
        return binding;
    }

    [ActionAttribute("loopModeBreakLoopOnce", "Loop Mode - Break/Loop Once")]
    private BindingHandle LoopModeBreakLoopOnceBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Switch);
        // Reads 1 for LoopOnce and 0 for everything else, so Break, Auto and Loop all look like
        // the off position.
        binding.ValueGetter = () => GetCurrentClip().GetLoopMode() == LoopMode.LoopOnce ? 1 : 0;
        binding.ValueSetter = value =>
        {
            // Unlike the Auto pairs, the off position here writes Break.
            if (IsAboveHalf(value))
                GetCurrentClip().SetLoopMode(LoopMode.LoopOnce);
            else
                GetCurrentClip().SetLoopMode(LoopMode.Break);
        };
        binding.IndexSetter = index => AppHost.GetInstance().GetTransport().loopModeChanged.AddAction(binding.PublishIfChanged, index);
        binding.ResetHandler = () => AppHost.GetInstance().GetTransport().loopModeChanged.RemoveAction(binding.PublishIfChanged);
        return binding;
    }

    [ActionAttribute("loopModeBreakLoop", "Loop Mode - Break/Loop")]
    private BindingHandle LoopModeBreakLoopBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Switch);
        // Reads 1 for Loop. Break reads 0, and so do Auto and LoopOnce.
        binding.ValueGetter = () => GetCurrentClip().GetLoopMode() == LoopMode.Loop ? 1 : 0;
        binding.ValueSetter = value =>
        {
            // On writes Loop and off writes Break.
            if (IsAboveHalf(value))
                GetCurrentClip().SetLoopMode(LoopMode.Loop);
            else
                GetCurrentClip().SetLoopMode(LoopMode.Break);
        };
        binding.IndexSetter = index => AppHost.GetInstance().GetTransport().loopModeChanged.AddAction(binding.PublishIfChanged, index);
        binding.ResetHandler = () => AppHost.GetInstance().GetTransport().loopModeChanged.RemoveAction(binding.PublishIfChanged);
        return binding;
    }

    // --- Trigger binding points ---

    [ActionAttribute("triggerPlay", "On Play")]
    private IBindingSource TriggerPlayBinding()
    {
        // Going from Stopped to Playing fires here. Going from Paused to Playing does not, because
        // that transition belongs to the resume trigger.
        return new TransportTrigger(this) { Condition = (previous, current) => previous != TransportState.Paused && current == TransportState.Playing };
    }

    [ActionAttribute("triggerPause", "On Pause")]
    private IBindingSource TriggerPauseBinding()
    {
        // Fires on any change into Paused, whatever the earlier state was.
        return new TransportTrigger(this) { Condition = (previous, current) => current == TransportState.Paused };
    }

    [ActionAttribute("triggerResume", "On Resume")]
    private IBindingSource TriggerResumeBinding()
    {
        // Only the Paused to Playing transition fires, which is exactly what the play trigger
        // excludes.
        return new TransportTrigger(this) { Condition = (previous, current) => previous == TransportState.Paused && current == TransportState.Playing };
    }

    [ActionAttribute("triggerStop", "On Stop")]
    private IBindingSource TriggerStopBinding()
    {
        // Fires whenever the transport lands in Stopped, including a stop straight from Paused.
        return new TransportTrigger(this) { Condition = (previous, current) => current == TransportState.Stopped };
    }

    [ActionAttribute("triggerPlayOrResume", "On Play or Resume")]
    private IBindingSource TriggerPlayOrResumeBinding()
    {
        // Covers both the play and resume cases, since the earlier state is ignored.
        return new TransportTrigger(this) { Condition = (previous, current) => current == TransportState.Playing };
    }

    [ActionAttribute("triggerStopOrPause", "On Stop or Pause")]
    private IBindingSource TriggerStopOrPauseBinding()
    {
        // Fires on any real change whose new state is not Playing, for example Playing to Paused
        // or Paused to Stopped. TransportTrigger drops notifications that repeat the same state,
        // so a repeated Stopped does not fire twice.
        return new TransportTrigger(this) { Condition = (previous, current) => current != TransportState.Playing };
    }

    // --- State binding points ---

    [ActionAttribute("playing", "Is Playing")]
    private IBindingSource PlayingBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Switch);
        // Publishes 1 while Playing and 0 otherwise.
        binding.ValueGetter = () => GetController().GetTransportState() == TransportState.Playing ? 1 : 0;
        // State points listen to the controller's stateChanged event, the same event TransportTrigger uses
        // to detect transitions.
        binding.IndexSetter = index => AppHost.GetInstance().GetTransport().stateChanged.AddAction(binding.PublishIfChanged, index);
        // Removes the same PublishIfChanged delegate that the index setter added to stateChanged.
        binding.ResetHandler = () => AppHost.GetInstance().GetTransport().stateChanged.RemoveAction(binding.PublishIfChanged);
        return binding;
    }

    [ActionAttribute("paused", "Is Paused")]
    private IBindingSource PausedBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Switch);
        // Publishes 1 only while Paused.
        binding.ValueGetter = () => GetController().GetTransportState() == TransportState.Paused ? 1 : 0;
        binding.IndexSetter = index => AppHost.GetInstance().GetTransport().stateChanged.AddAction(binding.PublishIfChanged, index);
        binding.ResetHandler = () => AppHost.GetInstance().GetTransport().stateChanged.RemoveAction(binding.PublishIfChanged);
        return binding;
    }

    [ActionAttribute("stopped", "Is Stopped")]
    private IBindingSource StoppedBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Switch);
        // Publishes 1 only while Stopped.
        binding.ValueGetter = () => GetController().GetTransportState() == TransportState.Stopped ? 1 : 0;
        binding.IndexSetter = index => AppHost.GetInstance().GetTransport().stateChanged.AddAction(binding.PublishIfChanged, index);
        binding.ResetHandler = () => AppHost.GetInstance().GetTransport().stateChanged.RemoveAction(binding.PublishIfChanged);
        return binding;
    }

    [ActionAttribute("state", "State")]
    private IBindingSource StateBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Value);
        binding.SetParameterKind(ParameterValueType.Integer);
        // Declares the range 0 to 2 for the integer value of TransportState.
        binding.RangeProvider = () => new Range2(0, 2);
        // Casts the state enum to int, so the published number is the enum's underlying value.
        binding.ValueGetter = () => (int)GetController().GetTransportState();
        binding.IndexSetter = index => AppHost.GetInstance().GetTransport().stateChanged.AddAction(binding.PublishIfChanged, index);
        binding.ResetHandler = () => AppHost.GetInstance().GetTransport().stateChanged.RemoveAction(binding.PublishIfChanged);
        return binding;
    }

    [ActionAttribute("tempo", "Tempo")]
    private IBindingSource TempoBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Value);
        binding.SetParameterKind(ParameterValueType.Integer);
        // Editors see tempo as an integer between 5 and 300.
        binding.RangeProvider = () => new Range2(5, 300);
        // Tempo comes from the song position. The point is refreshed only on beatChanged, so a
        // tempo change appears at the next beat.
        binding.ValueGetter = () => GetController().GetSongPosition().Tempo;
        binding.IndexSetter = index => appHost.GetTransport().beatChanged.AddAction(binding.PublishIfChanged, index);
        binding.ResetHandler = () => appHost.GetTransport().beatChanged.RemoveAction(binding.PublishIfChanged);
        return binding;
    }

    [ActionAttribute("timeSignatureNumerator", "Time Signature Numerator")]
    private IBindingSource TimeSignatureNumeratorBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Value);
        binding.SetParameterKind(ParameterValueType.Integer);
        binding.RangeProvider = () => new Range2(2, 12);
        // The numerator is read from BarsBeatsTicks.Level. The point refreshes on tempoChanged,
        // not on every beat.
        binding.ValueGetter = () => GetController().GetSongPosition().BarsBeatsTicks.Level;
        binding.IndexSetter = index => appHost.GetTransport().tempoChanged.AddAction(binding.PublishIfChanged, index);
        binding.ResetHandler = () => appHost.GetTransport().tempoChanged.RemoveAction(binding.PublishIfChanged);
        return binding;
    }

    [ActionAttribute("timeSignatureDenominator", "Time Signature Denominator")]
    private IBindingSource TimeSignatureDenominatorBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Value);
        binding.SetParameterKind(ParameterValueType.Integer);
        binding.RangeProvider = () => new Range2(1, 32);
        // The denominator is read from BarsBeatsTicks.Stride, within the advertised range 1 to 32.
        binding.ValueGetter = () => GetController().GetSongPosition().BarsBeatsTicks.Stride;
        binding.IndexSetter = index => appHost.GetTransport().tempoChanged.AddAction(binding.PublishIfChanged, index);
        binding.ResetHandler = () => appHost.GetTransport().tempoChanged.RemoveAction(binding.PublishIfChanged);
        return binding;
    }

    [ActionAttribute("timeSignatureDenominator2Power", "Time Signature Denominator (2^n)")]
    private IBindingSource TimeSignatureDenominator2PowerBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Value);
        binding.SetParameterKind(ParameterValueType.Integer);
        binding.RangeProvider = () => new Range2(0, 5);
        binding.ValueGetter = () =>
        {
            var position = GetController().GetSongPosition();
            // Publishes StrideLog2 of the same BarsBeatsTicks that the denominator point reads,
            // within the advertised range 0 to 5.
            return position.BarsBeatsTicks.StrideLog2();
        };
        binding.IndexSetter = index => appHost.GetTransport().tempoChanged.AddAction(binding.PublishIfChanged, index);
        binding.ResetHandler = () => appHost.GetTransport().tempoChanged.RemoveAction(binding.PublishIfChanged);
        return binding;
    }

    [ActionAttribute("tempoLeds", "Tempo LEDs", ShowInMenu = false)]
    private IBindingSource TempoLedsBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Value);
        binding.SetParameterKind(ParameterValueType.Integer);
        binding.RangeProvider = () => new Range2(1, 127);
        // Tempo LEDs and the current beat are both refreshed on the transport's beat event.
        binding.ValueGetter = () => GetBeat();
        binding.IndexSetter = index => appHost.GetTransport().beatChanged.AddAction(binding.PublishIfChanged, index);
        binding.ResetHandler = () => appHost.GetTransport().beatChanged.RemoveAction(binding.PublishIfChanged);
        return binding;
    }

    [ActionAttribute("currentBeat", "Current Beat", ShowInMenu = false)]
    private IBindingSource CurrentBeatBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Value);
        binding.SetParameterKind(ParameterValueType.Integer);
        binding.RangeProvider = () => new Range2(1, 127);
        // Keeps only the low four bits of the beat. For example, a Column of 17 gives 1, 16 gives
        // 0 and 35 gives 3.
        binding.ValueGetter = () => GetBeat() & 15;
        binding.IndexSetter = index => appHost.GetTransport().beatChanged.AddAction(binding.PublishIfChanged, index);
        binding.ResetHandler = () => appHost.GetTransport().beatChanged.RemoveAction(binding.PublishIfChanged);
        return binding;
    }

    /// <summary>
    /// The transport's beat within the bar, 0 on the downbeat.
    /// </summary>
    private int GetBeat()
    {
        // The song position's Column is cast to int, which drops any fractional part.
        return (int)appHost.GetTransport().GetSongPosition().position.Column;
    }

    /// <summary>
    /// Whether the tempo flash is lit; without a flash source (no main window) it never is.
    /// </summary>
    private bool IsFlashLit()
    {
        // The type pattern fails when flashSource is null or is not a FlashController. Either case
        // reads as unlit.
        return appHost.flashSource is FlashController flash && flash.GetState() != FlashController.FlashState.None;
    }

    // --- Beat flasher binding points ---

    [ActionAttribute("flasherBeat", "Beat Flasher", ShowInMenu = false)]
    private IBindingSource BeatFlasherBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Switch);
        // Lit only while the flash is lit and the low four bits are non-zero. The measure flasher
        // takes the zero case, so the two flashers are never lit at the same time.
        binding.ValueGetter = () => !IsFlashLit() || (GetBeat() & 15) == 0 ? 0 : 1;
        binding.IndexSetter = index =>
        {
            // Flashers follow both the beat and the flash state so they turn off as well as on. Reset must
            // remove both subscriptions.
            appHost.GetTransport().beatChanged.AddAction(binding.PublishIfChanged, index);
            // With no flash source, only beat events refresh the point.
            appHost.flashSource?.AddStateChanged(binding.PublishIfChanged);
        };
        binding.ResetHandler = () =>
        {
            appHost.GetTransport().beatChanged.RemoveAction(binding.PublishIfChanged);
            appHost.flashSource?.RemoveStateChanged(binding.PublishIfChanged);
        };
        return binding;
    }

    [ActionAttribute("flasherMeasure", "Measure Flasher", ShowInMenu = false)]
    private IBindingSource MeasureFlasherBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Switch);
        // The mirror of the beat flasher: 1 only when the flash is lit and the low four bits of
        // the beat are zero. For example, beat 16 or 32.
        binding.ValueGetter = () => !IsFlashLit() || (GetBeat() & 15) != 0 ? 0 : 1;
        binding.IndexSetter = index =>
        {
            appHost.GetTransport().beatChanged.AddAction(binding.PublishIfChanged, index);
            appHost.flashSource?.AddStateChanged(binding.PublishIfChanged);
        };
        binding.ResetHandler = () =>
        {
            appHost.GetTransport().beatChanged.RemoveAction(binding.PublishIfChanged);
            appHost.flashSource?.RemoveStateChanged(binding.PublishIfChanged);
        };
        return binding;
    }

    [ActionAttribute("flasherMeasureOrBeat", "Measure Or Beat Flasher", ShowInMenu = false)]
    private IBindingSource MeasureOrBeatFlasherBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Switch);
        // Ignores the beat value entirely and mirrors the flash state. It still subscribes to
        // beatChanged, so it refreshes on every beat as well as on flash changes.
        binding.ValueGetter = () => IsFlashLit() ? 1 : 0;
        binding.IndexSetter = index =>
        {
            appHost.GetTransport().beatChanged.AddAction(binding.PublishIfChanged, index);
            appHost.flashSource?.AddStateChanged(binding.PublishIfChanged);
        };
        binding.ResetHandler = () =>
        {
            appHost.GetTransport().beatChanged.RemoveAction(binding.PublishIfChanged);
            appHost.flashSource?.RemoveStateChanged(binding.PublishIfChanged);
        };
        return binding;
    }

    // --- Position trigger binding points ---

    [ActionAttribute("triggerPosition", "On Position", ShowInMenu = false)]
    public IBindingSource TriggerPositionBinding()
    {
        // PositionTrigger does the attaching in TriggerBase. This factory only chooses the output
        // mode applied on attach and what to publish when the position value changes.
        var trigger = new PositionTrigger();
        trigger.SetPointKind(BindingPointKind.Command);
        // Runs from OnTriggered during Attach, before the positions are applied and before value
        // changes are routed back.
        trigger.Triggered = settings => settings.SetMode(OutputMode.Position);
        // As a Command point, it sends one pulse for every value change that SequenceSettings
        // reports.
        trigger.Fired = () => trigger.PublishOne();
        return trigger;
    }

    [ActionAttribute("triggerCrossPosition", "On Cross Position", ShowInMenu = false)]
    private IBindingSource TriggerCrossPositionBinding()
    {
        var trigger = new PositionTrigger();
        trigger.SetPointKind(BindingPointKind.Command);
        trigger.Triggered = settings => settings.SetMode(OutputMode.CrossPosition);
        trigger.Fired = () => trigger.PublishOne();
        return trigger;
    }

    [ActionAttribute("triggerInSection", "On Section", ShowInMenu = false)]
    private IBindingSource TriggerInSectionBinding()
    {
        var trigger = new PositionTrigger();
        trigger.SetPointKind(BindingPointKind.Command);
        trigger.Triggered = settings => settings.SetMode(OutputMode.InSection);
        trigger.Fired = () => trigger.PublishOne();
        return trigger;
    }

    [ActionAttribute("triggerAfterPosition", "Is After Position", ShowInMenu = false)]
    private IBindingSource TriggerAfterPositionBinding()
    {
        var trigger = new PositionTrigger();
        trigger.SetPointKind(BindingPointKind.Switch);
        trigger.Triggered = settings => settings.SetMode(OutputMode.Relative);
        // Reports the last state received from SequenceSettings. This is -1 between attaching and
        // the first value change.
        trigger.ValueGetter = () => trigger.GetState();
        // Switch points publish only when the read value differs, so repeated identical states are
        // dropped.
        trigger.Fired = () => trigger.PublishIfChanged();
        return trigger;
    }

    [ActionAttribute("triggerBeforePosition", "Is Before Position", ShowInMenu = false)]
    private IBindingSource TriggerBeforePositionBinding()
    {
        var trigger = new PositionTrigger();
        trigger.SetPointKind(BindingPointKind.Switch);
        trigger.Triggered = settings => settings.SetMode(OutputMode.Relative);
        // Uses the same Relative mode as the after-position point but reads the inverted state: 1
        // becomes 0 and 0 becomes 1, while -1 stays -1.
        trigger.ValueGetter = () => trigger.GetInvertedValue();
        trigger.Fired = () => trigger.PublishIfChanged();
        return trigger;
    }

    [ActionAttribute("triggerInRange", "Is In Range", ShowInMenu = false)]
    private IBindingSource TriggerInRangeBinding()
    {
        var trigger = new RangeTrigger();
        trigger.SetPointKind(BindingPointKind.Switch);
        // RangeTrigger applies both a start offset and a length, so the InRange state depends on
        // both positions.
        trigger.Triggered = settings => settings.SetMode(OutputMode.InRange);
        trigger.ValueGetter = () => trigger.GetState();
        trigger.Fired = () => trigger.PublishIfChanged();
        return trigger;
    }

    /// <summary>
    /// Trigger that fires when the song position enters the range spanned by its start and end positions.
    /// </summary>
    private sealed class RangeTrigger : TriggerBase, INameHolder
    {
        /// <summary>
        /// Each position is either a number of seconds or a musical-time reference. ApplyPositions
        /// converts each of them on every change.
        /// </summary>
        private ObjectOrNumber startPosition;
        private ObjectOrNumber endPosition;

        /// <summary>
        /// Serialized under the key startPosition and edited with the transport position editor.
        /// </summary>
        [Json("startPosition")]
        [SourceLine("Start", 705, Scope = ParameterEditorKind.TransportPosition)]
        private ObjectOrNumber StartPosition
        {
            get
            {
                return startPosition;
            }
            set
            {
                // Stores the value, pushes it into the attached settings if there are any, and
                // then notifies. Before attaching, ApplyPositions does nothing and the stored
                // value is applied later by Attach.
                startPosition = value;
                ApplyPositions();
                NotifyChanged();
            }
        }

        [Json("endPosition")]
        [SourceLine("End", 719, Scope = ParameterEditorKind.TransportPosition)]
        private ObjectOrNumber EndPosition
        {
            get
            {
                return endPosition;
            }
            set
            {
                // Follows the same order as the start setter: store, reapply, notify.
                endPosition = value;
                ApplyPositions();
                NotifyChanged();
            }
        }

        string INameHolder.GetName()
        {
            // Joins two decoded fragments with the start position's FormatText and the end
            // position.
            return $"{StringDecoder.GetString(1410071374)}{startPosition.FormatText()}{StringDecoder.GetString(1410044274)}{endPosition}";
        }

        /// <summary>
        /// Converts both positions using the item handle passed in. It does nothing when no
        /// SequenceSettings exists.
        /// </summary>
        protected override void ApplyPositions(ActivatableHandle handle)
        {
            if (GetContext() != null)
            {
                // A number counts as seconds. For example, 1.5 becomes 1,500,000 microseconds
                // before MicrosecondsToPosition converts it. The cast to long drops anything below
                // one microsecond.
                if (startPosition.IsNumber)
                    GetContext().SetOffset(handle.MicrosecondsToPosition((long)(startPosition.Number * 1e+06)));
                else
                    GetContext().SetOffset(handle.MusicalTimeToPosition(startPosition.Reference));

                // The end value goes through the same conversion as the start and is passed to
                // SetLength.
                if (endPosition.IsNumber)
                    GetContext().SetLength(handle.MicrosecondsToPosition((long)(endPosition.Number * 1e+06)));
                else
                    GetContext().SetLength(handle.MusicalTimeToPosition(endPosition.Reference));
            }
        }
    }

    /// <summary>
    /// Trigger that reacts to the song position relative to a single target position.
    /// </summary>
    private sealed class PositionTrigger : TriggerBase, INameHolder
    {
        /// <summary>
        /// A single target position: either a number of seconds or a musical-time reference.
        /// </summary>
        private ObjectOrNumber position;

        [Json("position")]
        [SourceLine("Position", 664, Scope = ParameterEditorKind.TransportPosition)]
        private ObjectOrNumber Position
        {
            get
            {
                return position;
            }
            set
            {
                // Reapplies the position right away when attached, then raises NotifyChanged.
                position = value;
                ApplyPositions();
                NotifyChanged();
            }
        }

        string INameHolder.GetName()
        {
            // The name is a decoded prefix followed by the position's FormatText.
            return StringDecoder.GetString(1410071374) + position.FormatText();
        }

        protected override void ApplyPositions(ActivatableHandle handle)
        {
            if (GetContext() != null)
            {
                // Seconds are scaled by one million to microseconds and then converted. Otherwise
                // the reference is treated as musical time.
                if (position.IsNumber)
                    GetContext().SetOffset(handle.MicrosecondsToPosition((long)(position.Number * 1e+06)));
                else
                    GetContext().SetOffset(handle.MusicalTimeToPosition(position.Reference));
            }
        }
    }

    /// <summary>
    /// Trigger for reacting to transport state transitions (play, pause, stop, etc.).
    /// </summary>
    private sealed class TransportTrigger : BindingPoint
    {
        /// <summary>
        /// The last state seen, compared with each new state so that only real transitions reach
        /// Condition.
        /// </summary>
        private TransportState previousState;
        /// <summary>
        /// Receives the earlier state and the new state, and returns whether to publish a pulse.
        /// </summary>
        public Func<TransportState, TransportState, bool> Condition;
        private TransportBindings owner;

        public TransportTrigger(TransportBindings owner)
        {
            this.owner = owner;
            // Triggers are always Command points and publish single pulses.
            SetPointKind(BindingPointKind.Command);
        }

        public override void RaiseIndexChanged(int index)
        {
            // Seeded with the current state so that the first event compares against reality. If
            // there is no transport, Stopped is used.
            previousState = AppHost.GetInstance().GetTransport()?.GetTransportState() ?? TransportState.Stopped;
            // Subscribes before calling the base so that no state change is missed once the point
            // is indexed.
            AppHost.GetInstance().GetTransport().stateChanged.AddAction(OnTransportStateChanged, index);
            base.RaiseIndexChanged(index);
        }

        public override void RaiseReset()
        {
            // Removes the same handler that RaiseIndexChanged added.
            AppHost.GetInstance().GetTransport().stateChanged.RemoveAction(OnTransportStateChanged);
            base.RaiseReset();
        }

        private void OnTransportStateChanged()
        {
            // Reads the state again instead of trusting the event, and falls back to Stopped when
            // the transport is gone.
            var newState = AppHost.GetInstance().GetTransport()?.GetTransportState() ?? TransportState.Stopped;
            // A notification that repeats the previous state is ignored and previousState stays as
            // it was.
            if (newState == previousState)
                return;

            // previousState is updated whether or not Condition fired, so the next comparison uses
            // this state. For example, Paused to Playing fires the resume trigger and stores
            // Playing.
            if (Condition(previousState, newState))
                PublishOne();
            previousState = newState;
        }
    }

    /// <summary>
    /// Base for position triggers, tracking the sequence settings of the current item.
    /// </summary>
    private abstract class TriggerBase : BindingPoint
    {
        /// <summary>
        /// Null while detached. Attach creates a fresh instance for each current item and Detach
        /// disposes it.
        /// </summary>
        private SequenceSettings settings;
        /// <summary>
        /// Called on attach so that a subclass factory can set the output mode before positions are
        /// applied.
        /// </summary>
        public Action<SequenceSettings> Triggered;
        public Action Fired;
        /// <summary>
        /// -1 means no value has arrived since the last attach. Attach resets it to -1 each time.
        /// </summary>
        private int state = -1;

        protected abstract void ApplyPositions(ActivatableHandle handle);

        protected SequenceSettings GetContext()
        {
            return settings;
        }

        public int GetState()
        {
            return state;
        }

        /// <summary>
        /// Flips only 0 and 1. Any other state, including -1, passes through unchanged.
        /// </summary>
        public int GetInvertedValue()
        {
            if (state == 1)
                return 0;
            if (state == 0)
                return 1;
            return state;
        }

        /// <summary>
        /// Safe to call at any time: it does nothing until settings exist and have an effect.
        /// </summary>
        protected void ApplyPositions()
        {
            if (settings != null && settings.GetEffect() != null)
                ApplyPositions(settings.GetEffect());
        }

        protected virtual void OnTriggered()
        {
            Triggered?.Invoke(GetContext());
        }

        protected virtual void OnFired()
        {
            Fired?.Invoke();
        }

        /// <summary>
        /// The state is stored before OnFired, so a Fired delegate that reads GetState or calls
        /// PublishIfChanged sees the new value.
        /// </summary>
        private void OnValueChanged(int newState)
        {
            state = newState;
            OnFired();
        }

        /// <summary>
        /// With no current item, nothing is created, and settings stays null until the next item
        /// change.
        /// </summary>
        private void Attach(int index)
        {
            var item = AppHost.GetInstance().GetTransport().GetCurrentItem();
            if (item == null)
                return;

            settings = new SequenceSettings();
            settings.SetEffect(item);
            // Attach runs in this order: choose the mode, apply positions, route value changes,
            // watch the item for edits, and register last. Registering last means the settings are
            // complete before they start reporting.
            state = -1;
            OnTriggered();
            ApplyPositions(item);
            settings.ValueChanged = OnValueChanged;
            // Re-applies positions when the item reports a change, so edits to the item keep the
            // trigger aligned.
            item.Changed.AddAction(ApplyPositions, 0);
            settings.Register();
        }

        private void Detach()
        {
            if (settings != null)
            {
                // The effect stored in settings is the same item that Attach subscribed to, so the
                // same handler is removed from it.
                settings.GetEffect().Changed.RemoveAction(ApplyPositions);
                settings.ValueChanged = null;
                // Unregisters before disposing, the reverse of Attach's order. Clearing the field
                // lets a later Detach return early.
                settings.Unregister();
                settings.Dispose();
                settings = null;
            }
        }

        /// <summary>
        /// Runs on each itemChanged. It tears down the old item's settings and builds new ones on
        /// whatever item is now current, always passing index 0.
        /// </summary>
        private void Reattach()
        {
            Detach();
            Attach(0);
        }

        public override void RaiseIndexChanged(int index)
        {
            // Attaches to the current item first, then follows item changes so the trigger moves
            // with the transport.
            Attach(index);
            AppHost.GetInstance().GetTransport().itemChanged.AddAction(Reattach, index);
            base.RaiseIndexChanged(index);
        }

        public override void RaiseReset()
        {
            // Detaches before unsubscribing from itemChanged. Afterwards no settings and no item
            // subscription remain.
            Detach();
            AppHost.GetInstance().GetTransport().itemChanged.RemoveAction(Reattach);
            base.RaiseReset();
        }
    }
}
