/*
 * Base for small notification popups anchored to the bottom-right of the main window's monitor. At
 * most one is open at a time, because each new instance closes the previous one through a shared
 * static field. Subclasses set the text with SetMessage and call ShowBriefly, which opens or
 * repositions the popup and closes it when a timer fires.
 */
using System.Diagnostics.CodeAnalysis;
using Topten.GuiKit;

public abstract class MessagePopup2 : PopupWindow
{
    // Currently open popup
    static MessagePopup2 _ownerOfProblem;
    TextView _message;
    Timer _timer;

    // Class constructor
    public MessagePopup2() : base(false)
    {
        if (_ownerOfProblem != null)
            _ownerOfProblem.Close();
        _ownerOfProblem = this;
        Transparent = true;
        var popupBackground = new PopupBackgroundView();
        popupBackground.ContentView = new LinearLayout(Orientation.Vertical)
        {
            ThemeClass = "tooltipdialog",
            Width = AutoSize.WrapContent,
            Height = AutoSize.WrapContent,
            InitSubViews = new[]
            {
                (_message = new TextView()
                {
                    ThemeClass = "tooltipdialog.message",
                    Text = "TEST",
                    Padding = new EdgeInsets(5),
                    Width = AutoSize.WrapContent,
                    Height = AutoSize.WrapContent,
                    Gravity = Gravity.Top | Gravity.Left,
                    MinWidth = 180,
                }),
            }
        };
        Content = popupBackground;
        AnchorToMonitor(MainWindow2.Instance, new EdgeInsets(75), Gravity.Bottom | Gravity.Right);
        PopupPoint = Gravity.Bottom | Gravity.Right;
    }

    // Get window message
    protected string GetMessage()
    {
        return _message.Text;
    }

    // Set window message
    protected void SetMessage(string message)
    {
        _message.Text = message;
    }

    // Open popup window for a few seconds
    public void ShowBriefly()
    {
        // Repeated calls restart the same timer, so the countdown always runs from the latest
        // call.
        if (_timer != null)
        {
            _timer.Stop();
        }
        else
        {
            _timer = new Timer(5.0, Timer_Elapsed);
        }
        _timer.Start();
        if (IsOpen)
        {
            Reposition();
        }
        else
        {
            Open();
        }
    }

    protected override void OnWillClose()
    {
        _timer.Stop();
        _timer.Dispose();
        // Nulling the disposed timer makes the next ShowBriefly create a fresh one.
        _timer = null;
        base.OnWillClose();
    }

    protected override void OnDidClose()
    {
        // The field is cleared only if it still points at this popup, so a newer popup that took
        // ownership in its constructor is not forgotten.
        base.OnDidClose();

        // Clear the current popup
        if (_ownerOfProblem == this)
            _ownerOfProblem = null;
    }

    void Timer_Elapsed(Timer obj)
    {
        Close();
    }
}
