/*
 * Exposes a countdown timer service as named binding points: commands that start, stop or pause
 * it; switches and values that report its state; and an editable total and a read-only remaining
 * count of seconds. The constructor routes the timer's state-changed handler to _stateChanged and
 * its period-changed handler to _tick. A point that publishes values joins one of these events at
 * its priority when its index is set, and leaves it on reset. State points follow _stateChanged
 * and the two seconds points follow _tick.
 */
using System;
using Cantabile.Bindings;

internal sealed class CountdownBindings : ValueBinding
{
    private AppHost _app;
    private PrioritizedEvent _stateChanged = new PrioritizedEvent();
    private PrioritizedEvent _tick = new PrioritizedEvent();

    public CountdownBindings(AppHost app)
        : base(StringDecoder.GetString(1410065484), Localizer.Translate(StringDecoder.GetString(1410065511), null))
    {
        _app = app;
        _app.CountdownTimer.AddStateChangedHandler(OnStateChanged);
        _app.CountdownTimer.AddPeriodChangedHandler(OnTick);
    }

    /// <summary>
    /// Reads _app.CountdownTimer on every call, so each lambda below acts on whatever timer the app
    /// holds at that moment.
    /// </summary>
    private CountdownTimerService GetTimer()
    {
        return _app.CountdownTimer;
    }

    [Action("start", "Start or Resume")]
    private IBindingTarget StartBinding()
    {
        var point = new BindingPoint();
        point.SetPointKind(BindingPointKind.Command);
        // The incoming value is ignored, so any write to this command point starts the timer.
        point.ValueSetter = value => GetTimer().Start();
        return point;
    }

    [Action("stop", "Stop")]
    private IBindingTarget StopBinding()
    {
        var point = new BindingPoint();
        point.SetPointKind(BindingPointKind.Command);
        point.ValueSetter = value => GetTimer().Stop();
        return point;
    }

    [Action("pause", "Pause")]
    private IBindingTarget PauseBinding()
    {
        var point = new BindingPoint();
        point.SetPointKind(BindingPointKind.Command);
        point.ValueSetter = value => GetTimer().Pause();
        return point;
    }

    [Action("startPause", "Start/Pause")]
    private IBindingTarget StartPauseBinding()
    {
        var point = new BindingPoint();
        point.SetPointKind(BindingPointKind.Switch);
        // Reads 1 only while Running, so a paused, stopped or expired timer reads 0.
        point.ValueGetter = () => GetTimer().GetState() == CountdownState.Running ? 1d : 0d;
        point.ValueSetter = value =>
        {
            // A value above one half starts or resumes the timer, and anything else pauses it. The
            // start/stop switch below stops it instead.
            if (ValueBinding.IsAboveHalf(value))
            {
                GetTimer().Start();
                return;
            }
            GetTimer().Pause();
        };
        return point;
    }

    [Action("startStop", "Start/Stop")]
    private IBindingTarget StartStopBinding()
    {
        var point = new BindingPoint();
        point.SetPointKind(BindingPointKind.Switch);
        point.ValueGetter = () => GetTimer().GetState() == CountdownState.Running ? 1d : 0d;
        point.ValueSetter = value =>
        {
            if (ValueBinding.IsAboveHalf(value))
            {
                GetTimer().Start();
                return;
            }
            GetTimer().Stop();
        };
        return point;
    }

    [Action("isStopped", "Is Stopped")]
    private IBindingSource IsStoppedBinding()
    {
        var point = new ValuePoint(this);
        point.SetPointKind(BindingPointKind.Switch);
        // Each of these state switches reads 1 or 0 and publishes through ValuePoint, so it
        // updates only when the state-changed event fires.
        point.ValueGetter = () => GetTimer().GetState() == CountdownState.Stopped ? 1 : 0;
        return point;
    }

    [Action("isRunning", "Is Running")]
    private IBindingSource IsRunningBinding()
    {
        var point = new ValuePoint(this);
        point.SetPointKind(BindingPointKind.Switch);
        point.ValueGetter = () => GetTimer().GetState() == CountdownState.Running ? 1 : 0;
        return point;
    }

    [Action("isPaused", "Is Paused")]
    private IBindingSource IsPausedBinding()
    {
        var point = new ValuePoint(this);
        point.SetPointKind(BindingPointKind.Switch);
        point.ValueGetter = () => GetTimer().GetState() == CountdownState.Paused ? 1 : 0;
        return point;
    }

    [Action("isExpired", "Is Expired")]
    private IBindingSource IsExpiredBinding()
    {
        var point = new ValuePoint(this);
        point.SetPointKind(BindingPointKind.Switch);
        point.ValueGetter = () => GetTimer().GetState() == CountdownState.Expired ? 1 : 0;
        return point;
    }

    [Action("onExpired", "On Expired")]
    private IBindingSource OnExpiredBinding()
    {
        var point = new BindingPoint();
        point.SetPointKind(BindingPointKind.Command);

        // Sends one value each time a state change leaves the timer Expired, instead of publishing
        // whenever a read value differs.
        void NotifyIfExpired()
        {
            if (GetTimer().GetState() == CountdownState.Expired)
            {
                point.PublishOne();
            }
        }

        // Setting the index registers the check at that priority. Reset removes the same local
        // function, which matches because both delegates share the one closure and method.
        point.IndexSetter = priority => _stateChanged.AddAction(NotifyIfExpired, priority);
        point.ResetHandler = () => _stateChanged.RemoveAction(NotifyIfExpired);
        return point;
    }

    [Action("state", "State")]
    private IBindingSource StateBinding()
    {
        var point = new ValuePoint(this);
        point.SetPointKind(BindingPointKind.Value);
        point.SetParameterKind(ParameterValueType.Integer);
        point.RangeProvider = () => new Range2(0d, 3d);
        point.ValueGetter = () => (int)GetTimer().GetState();
        return point;
    }

    [Action("secondsTotal", "Seconds Total")]
    private BindingHandle SecondsTotalBinding()
    {
        var point = new SecondsPoint(this);
        point.SetPointKind(BindingPointKind.Value);
        point.SetParameterKind(ParameterValueType.Integer);
        // The period range is 1 to 43200 seconds, which is 12 hours. The setter truncates the
        // incoming double, so 90.7 becomes 90.
        point.RangeProvider = () => new Range2(1d, 43200d);
        point.ValueGetter = () => GetTimer().Period;
        point.ValueSetter = value => GetTimer().Period = (int)value;
        return point;
    }

    [Action("secondsRemaining", "Seconds Remaining")]
    private IBindingSource SecondsRemainingBinding()
    {
        var point = new SecondsPoint(this);
        point.SetPointKind(BindingPointKind.Value);
        point.SetParameterKind(ParameterValueType.Integer);
        point.RangeProvider = () => new Range2(1d, 43200d);
        // This point has no setter, and it publishes through SecondsPoint, so it updates on the
        // tick (period-changed) event rather than on state changes.
        point.ValueGetter = () => GetTimer().GetRemainingSeconds();
        return point;
    }

    private void OnStateChanged()
    {
        _stateChanged.Invoke();
    }

    private void OnTick()
    {
        _tick.Invoke();
    }

    private sealed class SecondsPoint : BindingPoint
    {
        private CountdownBindings _owner;

        public SecondsPoint(CountdownBindings owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// The handler is added when the binding sets its priority. RaiseReset must run to take
        /// PublishIfChanged off _tick again.
        /// </summary>
        public override void RaiseIndexChanged(int priority)
        {
            _owner._tick.AddAction(PublishIfChanged, priority);
        }

        public override void RaiseReset()
        {
            _owner._tick.RemoveAction(PublishIfChanged);
        }
    }

    private sealed class ValuePoint : BindingPoint
    {
        private CountdownBindings _owner;

        public ValuePoint(CountdownBindings owner)
        {
            _owner = owner;
        }

        public override void RaiseIndexChanged(int priority)
        {
            _owner._stateChanged.AddAction(PublishIfChanged, priority);
        }

        public override void RaiseReset()
        {
            _owner._stateChanged.RemoveAction(PublishIfChanged);
        }
    }
}
