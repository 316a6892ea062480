/*
 * Base for the small learn prompts. Constructing one closes any popup still showing, so at most
 * one is active at a time. It shows a single line of text anchored at the bottom centre of the
 * main window's monitor, and closes itself when its timer fires. Each call to Open restarts that
 * timer, so every step of a learn sequence gets a fresh timeout. Subclasses set PopupText and call
 * Open.
 */
using Cantabile.Racks;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    public abstract class LearnPopup : PopupWindow
    {
        public LearnPopup()
            : base(false)
        {
            // The earlier popup is closed before this one becomes the current instance.
            if (Instance != null)
            {
                Instance.Close();
            }
            Instance = this;

            // Create content
            Transparent = true;

            // "X" is only initial text; subclasses replace it through PopupText before calling
            // Open.
            Content = new PopupBackgroundView()
            {
                ContentView = new LinearLayout(Orientation.Vertical)
                {
                    ThemeClass = "InfoPopup",
                    Width = AutoSize.WrapContent,
                    Height = AutoSize.WrapContent,
                    InitSubViews = new View[] 
                {
                    (_textLabel = new TextView()
                    {
                        ThemeClass = ".Text",
                        Text="X",
                        Padding = new EdgeInsets(5),
                        Width = AutoSize.WrapContent,
                        Height = AutoSize.WrapContent,
                        Gravity = Gravity.Center,
                        MinWidth = 180,
                    }),
                },
                },
            };

            // Position
            AnchorToMonitor(MainWindow.Instance, new EdgeInsets(75), Gravity.BottomCenter);
            PopupPoint = Gravity.BottomCenter;
        }

        /// <summary>
        /// Cleared in OnDidClose only if it still refers to the closing popup, because a newer
        /// popup may already have replaced it.
        /// </summary>
        static LearnPopup Instance;
        TextView _textLabel;
		Timer _timer;

        protected string PopupText
        {
            get { return _textLabel.Text; }
            set { _textLabel.Text = value; }
        }

		/// <summary>
		/// Stops and restarts the existing timer, or creates one on the first call. An open popup
		/// is repositioned instead of being opened again.
		/// </summary>
		public void Open()
		{
			if (_timer != null)
				_timer.Stop();
			else
			{
				_timer = new Timer(5, (t) =>
				{
					this.Close();
				});
			}

			_timer.Start();
            if (IsOpen)
                Reposition();
            else
                base.Open();
        }

        /// <summary>
        /// The timer is stopped and disposed before closing, and set to null so a later Open
        /// creates a new one.
        /// </summary>
        protected override void OnWillClose()
        {
            _timer.Stop();
            _timer.Dispose();
            _timer = null;
            base.OnWillClose();
        }

        protected override void OnDidClose()
        {
            base.OnDidClose();
            if (Instance == this)
                Instance = null;
        }
    }
}
