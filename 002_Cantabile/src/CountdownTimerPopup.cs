/*
 * Builds a transparent popup for the app-wide countdown timer, plus two small view helpers. While
 * the timer is stopped, the popup edits its period in three spinner fields; otherwise it shows a
 * status label. Every field edit writes the total seconds back to the timer, and the Start and
 * Cancel buttons drive the timer's states. Start and Cancel do not refresh the view themselves:
 * the state-changed handler added in OnWillOpen and removed in OnWillClose calls UpdateState.
 * IndexedItemList numbers a batch of routable items from a given start, and ColumnLayoutView sizes
 * its children to the column widths of the nearest column source above it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Cantabile;

internal sealed class CountdownTimerPopup : PopupWindow
{
    public CountdownTimerPopup() : base(false)
    {
        Transparent = true;

        // The editor grid and the status label share one centered FrameLayout. UpdateState sets
        // their Hidden flags to opposite values, so exactly one of them shows.
        Content = new PopupBackgroundView()
        {
            ContentView = new LinearLayout(Orientation.Vertical)
            {
                Width = AutoSize.WrapContent,
                Height = AutoSize.WrapContent,
                Padding = new EdgeInsets(10),
                Spacing = 10,
                InitSubViews = 
                { 
                    new FrameLayout()
                    {
                        Width = AutoSize.FillParent,
                        Height = AutoSize.WrapContent,
                        Gravity = Gravity.CenterBoth,
                        InitSubViews = 
                        { 
                            new GridLayout()
                            {
                                // Starts hidden; the UpdateState call at the end of the
                                // constructor unhides it when the timer is stopped. The six
                                // children come in hour, minute, second order, fields first and
                                // captions after, to match the three 45-wide columns.
                                Hidden = true,
                                GravityOverride = Gravity.CenterBoth,
                                Width = AutoSize.WrapContent,
                                ColumnSpacing = 10,
                                RowSpacing = 0,
                                Columns = new GridMetrics[]
                                {
                                    new GridMetrics() { size = 45, alignment = Gravity.CenterBoth },
                                    new GridMetrics() { size = 45, alignment = Gravity.CenterBoth },
                                    new GridMetrics() { size = 45, alignment = Gravity.CenterBoth },
                                },
                                InitSubViews = 
                                { 
                                    (_hour = new TextField() { Text = "0", HasSpinner=true, Width = 45, SpinnerFunction = Spin0, Gravity = Gravity.Right }.Set(_ =>  _.TextChanged = CoundownTimerChanged)),
                                    (_minute = new TextField() { Text = "0", HasSpinner=true, Width = 45, SpinnerFunction = Spin1, Gravity = Gravity.Right }.Set(_ =>  _.TextChanged = CoundownTimerChanged)),
                                    (_second = new TextField() { Text = "0", HasSpinner=true, Width = 45, SpinnerFunction = Spin2, Gravity = Gravity.Right }.Set(_ =>  _.TextChanged = CoundownTimerChanged)),
                                    new TextView(Localizer.Translate("Hour", null)) { Width = AutoSize.WrapContent, ThemeClass = "PopupText"},
                                    new TextView(Localizer.Translate("Min", null)) { Width = AutoSize.WrapContent, ThemeClass = "PopupText"},
                                    new TextView(Localizer.Translate("Sec", null)) { Width = AutoSize.WrapContent, ThemeClass = "PopupText"},
                                }
                            }.Set(out _editor),
                            (_label = new BoundTextView(null) { ThemeClass = "PopupText", Gravity = Gravity.CenterBoth, Width = AutoSize.FillParent, Height = AutoSize.FillParent }.Set(_ => _.SetText("Counting..."))),
                        }
                    },

                    new LinearLayout(Orientation.Horizontal)
                    {
                        Spacing = 10,
                        InitSubViews=
                        {
                            new Button(Localizer.Translate(Strings.Controls.Start, null)) { IsDefault = true, Click = Start }.Set(out _startButton),
                            new Button(Localizer.Translate(Strings.General.Cancel, null)) { Click = Cancel, IsCancel = true }.Set(out _cancelButton),
                        }
                    }
                }
            }
        };

        // Must run after Content is built, because UpdateState writes to _editor, _label and
        // _startButton, which the initializer above assigns.
        UpdateState();
    }

    /// <summary>
    /// These are assigned inside the Content initializer by plain assignment or Set(out ...), so
    /// they stay null until that initializer has run.
    /// </summary>
    TextField _hour;
    TextField _minute;
    TextField _second;
    View _editor;
    BoundTextView _label;
    Button _startButton;
    Button _cancelButton;

    /// <summary>
    /// Runs on every text change in any of the three fields, so the timer's Period in seconds
    /// follows each keystroke or spinner step. Text that does not parse counts as 0.
    /// </summary>
    void CoundownTimerChanged()
    {
        // Apply the new period
        AppHost.GetInstance().CountdownTimer.Period = GetEditorValue();
    }

    /// <summary>
    /// Acts as one toggle button: Stopped and Paused start the timer, Running pauses it, and
    /// Expired stops it. The label matching each state is set in UpdateState, which reruns through
    /// the state-changed handler rather than here.
    /// </summary>
    void Start()
    {
        // Get countdown timer
        var timer = AppHost.GetInstance().CountdownTimer;

        // Check its running
        switch (timer.GetState())
        {
            case CountdownState.Stopped:
            {
                timer.Start();
                break;
            }

            case CountdownState.Paused:
            {
                timer.Start();
                break;
            }

            case CountdownState.Running:
            {
                timer.Pause();
                break;
            }

            case CountdownState.Expired:
            {
                timer.Stop();
                break;
            }
        }        
    }

    /// <summary>
    /// Maps the timer state onto the view. Only Stopped shows the editor, refreshed from
    /// timer.Period. Paused, Running and Expired show the label with a button text of Continue,
    /// Pause or Restart.
    /// </summary>
    void UpdateState()
    {
        var timer = AppHost.GetInstance().CountdownTimer;
        switch (timer.GetState())
        {
            case CountdownState.Stopped:
                {
                    _editor.Hidden = false;
                    _label.Hidden = true;
                    UpdateEditorTo(timer.Period);
                    _startButton.Text = Localizer.Translate(Strings.Controls.Start, null);
                    break;
                }

            case CountdownState.Paused:
                {
                    _editor.Hidden = true;
                    _label.Hidden = false;
                    _startButton.Text = Localizer.Translate(Strings.Controls.Continue, null);
                    break;
                }

            case CountdownState.Running:
                {
                    _editor.Hidden = true;
                    _label.Hidden = false;
                    _startButton.Text = Localizer.Translate(Strings.Controls.Pause, null);
                    break;
                }

            case CountdownState.Expired:
                {
                    _editor.Hidden = true;
                    _label.Hidden = false;
                    _startButton.Text = Localizer.Translate(Strings.Controls.Restart, null);
                    break;
                }

            // An unlisted state shows the editor but leaves the field texts and the button text as
            // they were.
            default:
                {
                    _editor.Hidden = false;
                    _label.Hidden = true;
                    break;
                }
       }
    }

    /// <summary>
    /// Splits a period in seconds across the fields. For example, 3725 gives seconds 3725 % 60 = 5,
    /// shown as "05"; minutes (3725 / 60) % 60 = 2, shown as "02"; and hours 3725 / 3600 = 1, shown
    /// as "1". Hours are neither padded nor wrapped, so 36000 shows "10".
    /// </summary>
    void UpdateEditorTo(int value)
    {
        // Apply value to the editor
        _second.Text = (value % 60).ToString("00");
        _minute.Text = ((value / 60) % 60).ToString("00");
        int hour = value / 3600;
        _hour.Text = hour.ToString();
    }


    /// <summary>
    /// Inverse of UpdateEditorTo: fields 1, 02 and 05 give 1*3600 + 2*60 + 5 = 3725. A field that
    /// fails to parse leaves its out value at 0, so it adds nothing instead of throwing.
    /// </summary>
    int GetEditorValue()
    {
        int h, m, s;
        int.TryParse(_hour.Text, out h);
        int.TryParse(_minute.Text, out m);
        int.TryParse(_second.Text, out s);
        return h * 3600 + m * 60 + s;
    }

    /// <summary>
    /// Applies one spinner step to another field and reports whether that field's text actually
    /// changed. The seconds and minutes spinners use the result to tell whether a carry into the
    /// next field went through or hit its limit.
    /// </summary>
    bool TickSpin(TextField field, int value, Func<string, int, string> pfnSpinner)
    {
        string previous = field.Text;
        field.Text = pfnSpinner(field.Text, value);
        return previous != field.Text;
    }

    /// <summary>
    /// Seconds spinner: stepping past 59 or below 0 carries into the minutes field. For example, 59
    /// + 1 = 60: if the minutes move, the seconds become 0; if the minutes cannot move, the seconds
    /// are clamped to 59.
    /// </summary>
    string Spin2(string value, int direction)
    {
        // Update value
        int current;
        int.TryParse(value, out current);
        current += direction;
        if (current > 59)
        {
            if (TickSpin(_minute, 1, Spin1))
            {
                current -= 60;
            }
            else
            {
                current = 59;                    
            }
        }
        else if (current < 0)
        {
            // Going down, -1 borrows a minute and becomes 59; when the minutes cannot move, the
            // seconds are clamped to 0.
            if (TickSpin(_minute, -1, Spin1))
            {
                current += 60;
            }
            else
            {
                current = 0;                 
            }
        }

        return current.ToString("00");
    }

    /// <summary>
    /// Minutes spinner with the same carry rule as Spin2, but into the hours field. For example, 00
    /// - 1 borrows an hour and gives 59 when the hour text changes.
    /// </summary>
    string Spin1(string value, int direction)
    {    
        // Update value
        int current;
        int.TryParse(value, out current);
        current += direction;
        if (current > 59)
        {
            if (TickSpin(_hour, 1, Spin0))
            {
                current -= 60;
            }
            else
            {
                current = 59;
            }
        }
        else if (current < 0)
        {
            if (TickSpin(_hour, -1, Spin0))
            {
                current += 60;
            }
            else
            {
                current = 0;                
            }
        }

        return current.ToString("00");
    }

    /// <summary>
    /// Hours spinner, the end of the carry chain. It clamps to 0..9 and never carries, so an
    /// unchanged result tells the calling spinner that the carry failed. Unlike the other two
    /// fields, its output is not zero-padded.
    /// </summary>
    string Spin0(string value, int direction)
    {
        // Update value
        int current;
        int.TryParse(value, out current);
        current += direction;
        if (current > 9)
            current = 9;
        else if (current < 0)
            current = 0;
        return current.ToString();
    }

    /// <summary>
    /// Subscribes only while the popup is open, so every timer transition, including those caused
    /// by Start and Cancel, updates the view. OnWillClose removes the handler.
    /// </summary>
    protected override void OnWillOpen()
    {
        // Register countdown timer state change handler
        AppHost.GetInstance().CountdownTimer.AddStateChangedHandler(UpdateState);

        _minute.TakeFocus(false);
        base.OnWillOpen();
    }

    protected override void OnWillClose()
    {
        // Unregister countdown timer state change handler
        AppHost.GetInstance().CountdownTimer.RemoveStateChangedHandler(UpdateState);

        base.OnWillClose();
    }

    /// <summary>
    /// Calls EndTrack only when the timer is already stopped; in any other state this press only
    /// stops the timer.
    /// </summary>
    void Cancel()
    {
        var timer = AppHost.GetInstance().CountdownTimer;

        // Check it's running
        if (timer.GetState() == CountdownState.Stopped)
        {
            EndTrack();
        }
        else
        {
            timer.Stop();
        }
    }
}

/// <summary>
/// Seeds the sync base with the items numbered consecutively from firstEntry and with a list of the
/// routes. A null argument leaves that part unset by this constructor.
/// </summary>
internal sealed class IndexedItemList : RouteListSync
{
    public IndexedItemList(RackDocument document, int firstEntry, IEnumerable<RoutableObject> items, IEnumerable<RouteInfo> routes) : base(true)
    {
        // Pairs each item with firstEntry plus its position; for example, firstEntry 5 and three
        // items give the keys 5, 6 and 7.
        if (items != null)
            routeEntries = Enumerable.Range(0, items.Count()).Zip(items, (i, _) => new KeyValuePair<int, RoutableObject>(firstEntry + i, _)).ToList();
        if (routes != null)
            pendingRoutes = routes.ToList();
    }
}


public class ColumnLayoutView : View
{
    public ColumnLayoutView()
    {
        Width = 0;
        Height = 0;
    }

    /// <summary>
    /// Column source found up the superview chain; layout is skipped while it is null.
    /// </summary>
    IColumnIndexed _countdownTimer;

    /// <summary>
    /// Finds the column source again whenever the view moves in the hierarchy, and moves the
    /// layout-changed subscription from the old source to the new one. The comparison is by
    /// reference, so finding the same source again does not subscribe twice.
    /// </summary>
    protected override void OnSuperviewChainChanged()
    {
        base.OnSuperviewChainChanged();

        // Get the new countdown timer source object
        var source = SuperviewOfType<ICounterSource>();
        var newTimer = source == null ? null : source.GetBlock();

        // Changed?
        if (!object.ReferenceEquals(newTimer, _countdownTimer))
        {
            // Unregister from the old timer
            if (_countdownTimer != null)
            {
                _countdownTimer.RemoveOnColumnLayoutChanged(CountdownTimerStateChanged);
            }

            // Remember new timer
            _countdownTimer = newTimer;

            // Register change handler with the new timer
            if (_countdownTimer != null)
            {
                _countdownTimer.OnColumnLayoutChanged(CountdownTimerStateChanged);
                // Layout is invalidated only when a new source is attached; losing the source
                // leaves the existing frames in place.
                InvalidateLayout();
            }
        }
    }

    /// <summary>
    /// Places the visible children left to right. Each child gets ColumnSpan consecutive column
    /// widths, converted to pixels, and the full visible height minus its margins.
    /// </summary>
    protected override void OnLayoutSubviews()
    {
        if (_countdownTimer == null)
            return;

        // Work out column sizes
        int cyVisible = VisibleBoundsPixels.Height;
        int x = 0;
        int col = 0;
        for (int i = 0; i < SubViews.Count; i++)
        {
            var t = SubViews[i];
            if (t.Gone)
                continue;

            // A child that would run past the last column is skipped without using up any columns,
            // so a later, narrower child can still take the remaining ones.
            var colspan = t.ColumnSpan;

            // Too many columns?
            if (col + colspan > _countdownTimer.GetColumns().Count)
                continue;

            // Work out column size
            int cx = 0;
            // Advances col while summing, so the next child starts after this child's span. For
            // example, a span of 2 over widths of 80 and 120 pixels gives cx = 200.
            for (int j = 0; j < colspan; j++)
            {
                cx += DpiContent.ToPixels(_countdownTimer.GetColumns()[col++].Width);
            }

            var bounds = new RectangleI(x, 0, cx, cyVisible).ApplyInsets(DpiContent.ToPixels(t.Margins));

            // A positive Height centers the child vertically instead of filling the row. With 100
            // visible pixels and a 40-pixel child, the top moves down by (100 - 40) / 2 = 30.
            if (t.Height > 0)
            {
                int yChild = DpiContent.ToPixels(t.Height);
                bounds.Top += (cyVisible - yChild) / 2;
                bounds.Height = yChild;
            }

            t.FramePixels = bounds;
            // x advances by the full column width with margins included, so the columns stay
            // aligned whatever each child's margins are.
            x += cx;
        }
    }

    /// <summary>
    /// Any column layout change in the source just requests a new layout pass.
    /// </summary>
    void CountdownTimerStateChanged()
    {
        InvalidateLayout();
    }
}
