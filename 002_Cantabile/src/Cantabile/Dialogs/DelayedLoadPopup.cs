/*
 * Shows one transient message popup, centred on the main window's monitor with 100-unit insets,
 * and runs a callback when it closes. Show reuses the single static Instance: it replaces the text
 * and callback and then opens the popup again. Each Open restarts a timer whose tick closes the
 * popup. Closing stops and disposes the timer, clears Instance so the next Show builds a new
 * popup, and then invokes the callback.
 */
using System;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    public class DelayedLoadPopup : PopupWindow
    {
        public DelayedLoadPopup()
            : base(false)
        {
            Transparent = true;

            Content = new PopupBackgroundView
            {
                ContentView = new LinearLayout
                {
                    ThemeClass = "InfoPopup",
                    Width = -2,
                    Height = -2,

                    InitSubViews = new View[]
                    {
                        _textLabel = new TextView
                        {
                            ThemeClass=".Text",
                            Text = "X",
                            Width = -2,
                            Height = -2,
                            MinWidth = 180,
                        },
                    }
                }
            };

            AnchorToMonitor(MainWindow.Instance, new EdgeInsets(100), Gravity.Center);
            PopupPoint = Gravity.Center;
        }

        static DelayedLoadPopup Instance;

        TextView _textLabel;
        Timer _timer;


        string PopupText
        {
            get
            {
                return _textLabel.Text;
            }
            set
            {
                _textLabel.Text = value;
            }
        }

        Action Callback
        {
            get;
            set;
        }

        public void Open()
        {
            // The timer is restarted rather than recreated when it already exists, so a repeated
            // Show extends the time the popup stays up.
            if (_timer!=null)
                _timer.Stop();
            else
                _timer = new Timer(1, (t) => { Close(); });
            _timer.Start();

            // An open popup is only repositioned instead of being opened again.
            if (IsOpen)
                Reposition();
            else
                base.Open();
        }

        protected override void OnWillOpen()
        {
            base.OnWillOpen();
        }

        /// <summary>
        /// Timer and Instance are cleared before the callback runs, so a callback that calls Show
        /// gets a fresh popup rather than the one now closing.
        /// </summary>
        protected override void OnWillClose()
        {
            _timer.Stop();
            _timer.Dispose();
            _timer = null;
            Instance = null;

            base.OnWillClose();

            if (Callback!=null)
                Callback();
        }

        public static void Show(string text, Action callback)
        {
            if (Instance==null)
                Instance = new DelayedLoadPopup();
            Instance.PopupText = text;
            // A second Show before the popup closes replaces the earlier callback, so only the
            // latest one runs.
            Instance.Callback = callback;
            Instance.Open();
        }

        public static void Cancel()
        {
            if (Instance!=null)
            {
                // The callback is cleared first, so if disposing closes the popup, OnWillClose has
                // nothing to invoke.
                Instance.Callback = null;
                Instance.Dispose();
            }
        }
    }
}
