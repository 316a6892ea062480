/*
 * Shows one shared message popup, centred on the main window's monitor. ShowMessage reuses or
 * creates the static instance, sets its text and cancel callback, and calls Show. Show opens the
 * popup, or repositions it if already open, and restarts a timer whose callback calls Close.
 * Closing stops and disposes that timer, clears the shared instance, and then invokes the cancel
 * callback. HideMessage clears the callback before disposing the popup.
 */
using System;
using Topten.GuiKit;

/// <summary>
/// A quick and simple "Please Wait" popup
/// </summary>
public sealed class MessagePopup : Topten.GuiKit.PopupWindow
{
    /// <summary>
    /// The currently shown popup, or null if none
    /// </summary>
    static MessagePopup _currentWaitBox;

    /// <summary>
    /// A text view for the message
    /// </summary>
    TextView _text;

    public MessagePopup()
        : base(false)
    {
        Transparent = true;

        Content = new PopupBackgroundView()
        {
            // Content
            ContentView = new LinearLayout(Orientation.Vertical)
            {
                ThemeClass = "popuppanel",
                Width = AutoSize.WrapContent,
                Height = AutoSize.WrapContent,

                InitSubViews = new View[]
                {
                    // Body
                    _text = new TextView()
                    {
                        ThemeClass = "popuppanel_content",
                        Text = Resources.Strings.WaitWindow_DefaultText,
                        Width = AutoSize.WrapContent,
                        Height = AutoSize.WrapContent,
                        MinWidth = 180,
                    }
                }
            }
        };

        // Align to monitor
        AnchorToMonitor(MainWindow2.Instance, new EdgeInsets(100), Topten.GuiKit.Gravity.Center);

        // Popup origin
        PopupPoint = Topten.GuiKit.Gravity.Center;
    }

    /// <summary>
    /// Forwards to the TextView, so setting it on a reused popup updates the displayed message.
    /// </summary>
    string Text
    { 
        get => _text.Text;
        set => _text.Text = value;
    }


    Action onCancel;
    Action OnCancel
    {
        get => onCancel;
        set => onCancel = value;
    }

    Timer _repositionTimer;
    /// <summary>
    /// An existing timer is stopped and started again rather than replaced, so repeated Show calls
    /// keep a single timer.
    /// </summary>
    public void Show()
    {
        if (_repositionTimer != null)
        {
            _repositionTimer.Stop();
        }
        else
        {
            _repositionTimer = new Timer(1, t => Close());
        }
        _repositionTimer.Start();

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
    /// Clearing _currentWaitBox makes the next ShowMessage build a new popup instead of reusing a
    /// closed one; the cancel callback runs only after the base close.
    /// </summary>
    protected override void OnWillClose()
    {
        _repositionTimer.Stop();
        _repositionTimer.Dispose();
        _repositionTimer = null;
        _currentWaitBox = null;

        base.OnWillClose();

        onCancel?.Invoke();
    }

    /// <summary>
    /// Open the please wait popup
    /// </summary>
    public static void ShowMessage(string text, Action cancelAction)
    {
        // Repeated calls reuse the open popup and overwrite both its text and its cancel action.
        if (_currentWaitBox == null)
            _currentWaitBox = new MessagePopup();
        _currentWaitBox.Text = text;
        _currentWaitBox.OnCancel = cancelAction;
        _currentWaitBox.Show();
    }

    /// <summary>
    /// Close the please wait popup
    /// </summary>
    public static void HideMessage()
    {
        if (_currentWaitBox != null)
        {
            // With OnCancel cleared first, OnWillClose has no callback to invoke if it runs during
            // this hide.
            _currentWaitBox.OnCancel = null;
            _currentWaitBox.Dispose();
        }
    }


}
