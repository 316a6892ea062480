/*
 * Lets the user enter a measurement interval in seconds. SetInterval fills both the field and a
 * cached value, OnOK copies the field back into that cache, and GetInterval returns the cache.
 */
using Topten.GuiKit;

public sealed class IntervalDialog : Dialog
{
    public IntervalDialog()
    {
        Title = "Specify PE interval";
        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = 10,
            Spacing = 10,
            InitSubViews = new View[]
            {
                new LinearLayout(Orientation.Horizontal)
                {
                    // The field row holds a label and an input limited to 5 to 300 seconds.
                    Spacing = 5,
                    Gravity = Gravity.Left | Gravity.CenterVertical,
                    InitSubViews = new View[]
                    {
                        new Label("Measurement interval (seconds):"),
                        _interval = new FormattedDoubleField()
                        {
                            Width = 120,
                            MinValue = 5,
                            MaxValue = 300,
                        }
                    }
                },
                new OKCancelButtons(Orientation.Horizontal)
            }
        };
    }

    public double GetInterval()
    {
        return _value;
    }

    public void SetInterval(double seconds)
    {
        _value = seconds;
        _interval.Value = seconds;
    }

    protected override void OnOK()
    {
        _value = _interval.Value;
        // A zero keeps the dialog open because base.OnOK is skipped, but _value has already been
        // overwritten, so GetInterval then returns 0.
        if (_value == 0)
            return;
        base.OnOK();
    }

    DoubleField _interval;
    double _value;
}
