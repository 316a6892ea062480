/*
 * A popup that edits and controls the application's shared countdown timer. While the timer is
 * stopped it shows three spinner fields for hours, minutes and seconds, and every edit converts
 * them to a total number of seconds and writes it to the timer's Period. In the other states it
 * hides the editor, shows a label bound to the remaining time, and relabels the start button.
 * ApplyState runs once at construction and again on each StateChanged event, which is subscribed
 * only while the popup is open. The seconds and minutes spinners carry into the next field up, and
 * hours are clamped to 0 to 9.
 */
using DarkView;
using System;
using Topten.GuiKit;

namespace Cantabile
{
    class CountdownTimerPopup : PopupWindow
    {
        /// <summary>
        /// The three fields hold plain text; GetPeriod parses them and SetPeriod writes them back,
        /// so their contents are the only record of the edited period.
        /// </summary>
        TextField _hours;
        TextField _minutes;
        TextField _seconds;
        /// <summary>
        /// _editor and _value share the same FrameLayout, and each branch of ApplyState shows
        /// exactly one of them.
        /// </summary>
        View _editor;
        DynamicLabel _value;
        Button _startButton;
        Button _cancelButton;

        public CountdownTimerPopup()
            : base()
        {
            Transparent = true;
            Content = new PopupBackgroundView()
            {
                ContentView = new LinearLayout(Orientation.Vertical)
                {
                    Width = -2,
                    Height = -2,
                    Padding = new EdgeInsets(10),
                    Spacing = 10,
                    InitSubViews = new View[]
                    {
                        new FrameLayout()
                        {
                            Width=-1,
                            Height=-2,
                            Gravity = Gravity.CenterBoth,
                            InitSubViews = new View[] 
                            {
                                (_editor = new GridLayout()
                                {
                                    Hidden = true,
                                    GravityOverride = Gravity.CenterBoth,
                                    Width = -2,
                                    Columns = new GridMetrics[]{
                                        new GridMetrics(){size = 45, alignment = Gravity.CenterBoth},
                                        new GridMetrics(){size = 45, alignment = Gravity.CenterBoth},
                                        new GridMetrics(){size = 45, alignment = Gravity.CenterBoth},
                                    },
                                    ColumnSpacing = 10,
                                    RowSpacing = 0,
                                    InitSubViews = new View[] 
                                    { 
                                        (_hours = new TextField() 
                                        { 
                                            Text = "0" , 
                                            HasSpinner = true , 
                                            Width = 45, 
                                            TextChanged = OnTextChanged, 
                                            SpinnerFunction = HourSpinner, 
                                            Gravity = Gravity.Right 
                                        }), 
                                        (_minutes = new TextField() 
                                        { 
                                            Text = "00" , 
                                            HasSpinner = true , 
                                            Width = 45, 
                                            TextChanged = OnTextChanged, 
                                            SpinnerFunction = MinuteSpinner, 
                                            Gravity = Gravity.Right 
                                        }),
                                        (_seconds = new TextField() 
                                        { 
                                            Text = "00" , 
                                            HasSpinner = true , 
                                            Width = 45, 
                                            TextChanged = OnTextChanged, 
                                            SpinnerFunction = SecondSpinner, 
                                            Gravity = Gravity.Right 
                                        }),
                                        new TextView(TR("hours"))
                                        {
                                            Width = -2,
                                            ThemeClass = "TextViewSmall",
                                        },
                                        new TextView(TR("mins"))
                                        {
                                            Width = -2,
                                            ThemeClass = "TextViewSmall",
                                        },
                                        new TextView(TR("secs"))
                                        {
                                            Width = -2,
                                            ThemeClass = "TextViewSmall",
                                        },
                                    }
                                }),
                                (_value = new DynamicLabel()
                                {
                                    FormatString = "$(CountdownRemaining)",
                                    ThemeClass = "TextViewLarge",
                                    Gravity = Gravity.CenterBoth,
                                    Width = -1,
                                    Height = -1,
                                }),
                            }
                        },
                        new LinearLayout(Orientation.Horizontal)
                        {
                            Spacing = 10,
                            InitSubViews = new View[] 
                            { 
                                (_startButton = new Button(TR("Start")) { IsDefault = true ,  Click = OnStartButton,}), 
                                (_cancelButton = new Button(TR("Cancel")) { IsCancel = true ,  Click = () =>
                                {
                                    // Cancel closes the popup only when the timer is already
                                    // stopped; otherwise this press just stops the timer and the
                                    // popup stays open.
                                    if (CantabileApp.Instance.CountdownTimer.State == CountdownTimerState.Stopped)
                                        EndTrack();
                                    else
                                        CantabileApp.Instance.CountdownTimer.Stop();
                                }
                                }), 
                            }
                        }
                    }
                },
            };

            // Sets the initial visibility and, when the timer is stopped, fills the fields from
            // its current Period.
            ApplyState();
        }

        void OnTextChanged()
        {
            // Each edit pushes the new total straight to the shared timer, so Start uses whatever
            // the fields currently show.
            CantabileApp.Instance.CountdownTimer.Period = GetPeriod();
        }

        void OnStartButton()
        {
            var ct = CantabileApp.Instance.CountdownTimer;
            // The start button acts by state: Stopped and Paused start the timer, Playing pauses
            // it, and Finished stops it.
            switch (ct.State)
            {
                case CountdownTimerState.Stopped:
                    ct.Start();
                    break;

                case CountdownTimerState.Paused:
                    ct.Start();
                    break;
                    
                case CountdownTimerState.Playing:
                    ct.Pause();
                    break;

                case CountdownTimerState.Finished:
                    ct.Stop();
                    break;
            }
        }


        /// <summary>
        /// The default branch covers any state not listed and falls back to showing the editor,
        /// leaving the button text unchanged.
        /// </summary>
        void ApplyState()
        {
            var ct = CantabileApp.Instance.CountdownTimer;
            switch (ct.State)
            {
                case CountdownTimerState.Stopped:
                    _editor.Hidden = false;
                    _value.Hidden = true;
                    // Only the Stopped branch refreshes the fields from the timer, so the editor
                    // shows the stored period each time it reappears.
                    SetPeriod(ct.Period);
                    _startButton.Text = TR("Start");
                    break;

                case CountdownTimerState.Paused:
                    _editor.Hidden = true;
                    _value.Hidden = false;
                    _startButton.Text = TR("Resume");
                    break;

                case CountdownTimerState.Playing:
                    _editor.Hidden = true;
                    _value.Hidden = false;
                    _startButton.Text = TR("Pause");
                    break;

                case CountdownTimerState.Finished:
                    _editor.Hidden = true;
                    _value.Hidden = false;
                    _startButton.Text = TR("Restart");
                    break;

                default:
                    _editor.Hidden = false;
                    _value.Hidden = true;
                    break;
            }
        }

        /// <summary>
        /// Splits a total into fields, for example 3725 gives seconds 3725 % 60 = 05, minutes 62 %
        /// 60 = 02 and hours 1. Hours are not clamped here, so 36000 gives "10".
        /// </summary>
        void SetPeriod(int seconds)
        {
            _seconds.Text = (seconds % 60).ToString("D2");
            _minutes.Text = ((seconds / 60) % 60).ToString("D2");
            _hours.Text = (seconds / 3600).ToString();
        }

        /// <summary>
        /// TryParse leaves 0 when parsing fails, so an empty or non-numeric field counts as zero,
        /// and values are not range-checked. For example "1", "02", "05" give 3600 + 120 + 5 =
        /// 3725.
        /// </summary>
        int GetPeriod()
        {
            int h, m, s;
            int.TryParse(_hours.Text, out h);
            int.TryParse(_minutes.Text, out m);
            int.TryParse(_seconds.Text, out s);
            return h * 3600 + m * 60 + s;
        }

        /// <summary>
        /// Applies a spinner function to another field and reports whether its text changed; the
        /// caller treats an unchanged field as a carry that could not be absorbed.
        /// </summary>
        bool CarrySpinner(TextField field, int delta, Func<string, int, string> func)
        {
            var original = field.Text;
            field.Text = func(field.Text, delta);
            return original != field.Text;
        }

        string SecondSpinner(string str, int delta)
        {
            int v;
            int.TryParse(str, out v);
            v += delta;

            // Overflow carries one minute up, for example 0:05:59 plus one second becomes 0:06:00.
            // At 9:59:59 the hours spinner stays at 9, so minutes stay at 59 and report no change,
            // and seconds stay at 59 instead of wrapping.
            if (v > 59)
            {
                if (CarrySpinner(_minutes, 1, MinuteSpinner))
                {
                    v -= 60;
                }
                else
                {
                    v = 59;
                }
            }
            else if (v < 0)
            {
                // Underflow borrows a minute in the same way, for example 0:06:00 minus one second
                // gives 0:05:59; at 0:00:00 nothing can be borrowed and the seconds stay at 00.
                if (CarrySpinner(_minutes, -1, MinuteSpinner))
                {
                    v += 60;
                }
                else
                {
                    v = 0;
                }
            }
            // D2 keeps two digits, so 5 is shown as "05".
            return v.ToString("D2");
        }


        string MinuteSpinner(string str, int delta)
        {
            int v;
            int.TryParse(str, out v);
            v += delta;

            // Minutes carry into hours the same way seconds carry into minutes, for example 0:59
            // plus one minute gives 1:00.
            if (v > 59)
            {
                if (CarrySpinner(_hours, 1, HourSpinner))
                {
                    v -= 60;
                }
                else
                {
                    v = 59;
                }
            }
            else if (v < 0)
            {
                if (CarrySpinner(_hours, -1, HourSpinner))
                {
                    v += 60;
                }
                else
                {
                    v = 0;
                }
            }
            return v.ToString("D2");
        }


        /// <summary>
        /// Hours neither carry nor wrap, which ends the cascade. A value above 9, typed or written
        /// by SetPeriod, drops to 9 on the next spin in either direction.
        /// </summary>
        string HourSpinner(string str, int delta)
        {
            int v;
            int.TryParse(str, out v);
            v += delta;

            if (v > 9)
                v = 9;

            if (v < 0)
                v = 0;

            return v.ToString();
        }

        protected override void OnWillOpen()
        {
            // Subscribing here and unsubscribing in OnWillClose keeps the shared timer from
            // calling ApplyState on a closed popup; the two must stay paired.
            CantabileApp.Instance.CountdownTimer.StateChanged += ApplyState;
            _minutes.TakeFocus(false);

            base.OnWillOpen();
        }

        protected override void OnWillClose()
        {
            // Removes the handler added in OnWillOpen.
            CantabileApp.Instance.CountdownTimer.StateChanged -= ApplyState;
            base.OnWillClose();
        }
    }
}
