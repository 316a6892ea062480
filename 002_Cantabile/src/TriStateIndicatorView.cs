/*
 * Draws a 20×20 indicator that lights briefly after an event. Each animation tick polls
 * StateProvider and stamps the time of a Touched or Triggered report. The shown state is then
 * derived from how recent each stamp is: Touched wins while both are recent, and Idle follows once
 * the threshold, 0.2 by default, has passed. The state is shown through the view's checked and
 * indeterminate flags.
 */
using System;
using Topten.GuiKit;

sealed class TriStateIndicatorView : View
{
    public TriStateIndicatorView()
    {
        SetThreshold(0.2);
        RenderMode = RenderMode.Direct;
        WantsAnimationTimer = true;
        ThemeClass = "PanelUtilityIndicator";
    }

    /// <summary>
    /// Optional; when null, only direct calls to RecordStateChange stamp times.
    /// </summary>
    public Func<IndicatorState> StateProvider;

    IndicatorState state;
    double timeTouched;
    double timeTriggered;

    public void RecordStateChange(IndicatorState newState)
    {
        // Any other report changes no stamp, so the indicator just ages out to Idle.
        if (newState == IndicatorState.Touched)
        {
            timeTouched = AnimationTimer.CurrentTime;
        }
        else if (newState == IndicatorState.Triggered)
        {
            timeTriggered = AnimationTimer.CurrentTime;
        }
    }

    public double GetThreshold()
    {
        return threshold;
    }

    public void SetThreshold(double value)
    {
        threshold = value;
    }

    double threshold;

    protected override void OnAnimationTimer()
    {
        if (StateProvider != null)
        {
            RecordStateChange(StateProvider());
        }

        SetState();
    }

    protected override void OnLoadTheme()
    {
        base.OnLoadTheme();
        themeData = GetThemeClass<ThemeData>();
        Background = themeData.Indicator;
    }

    protected override SizeI OnMeasureContent(ScaleFactor scale, MeasureKind kind, int width, int height)
    {
        return scale.ToPixels(new Size(20, 20));
    }

    ThemeData themeData;

    class ThemeData
    {
        public IDrawable Indicator = Color.Black;
    }

    IndicatorState GetState()
    {
        var now = AnimationTimer.CurrentTime;

        // Example with threshold 0.2, touched at 10.0 and triggered at 10.1: it is Touched at
        // 10.15, Triggered at 10.25 and Idle at 10.35.
        if (now - timeTouched < GetThreshold())
        {
            return IndicatorState.Touched;
        }
        else if (now - timeTriggered < GetThreshold())
        {
            return IndicatorState.Triggered;
        }
        else
        {
            return IndicatorState.Idle;
        }
    }

    void SetState()
    {
        var curr = GetState();
        // The flags are only written when the derived state changes, so steady ticks leave the
        // view untouched.
        if (curr != state)
        {
            state = curr;

            switch (state)
            {
                case IndicatorState.Idle:
                    {
                        StateIndeterminate = false;
                        StateChecked = false;
                        break;
                    }

                case IndicatorState.Touched:
                    {
                        StateChecked = true;
                        StateIndeterminate = false;
                        break;
                    }

                case IndicatorState.Triggered:
                    {
                        StateChecked = false;
                        StateIndeterminate = true;
                        break;
                    }
            }
        }
    }
}
