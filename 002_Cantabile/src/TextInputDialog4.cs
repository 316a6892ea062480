/*
 * Modal dialog that asks for a single line of text, pre-filled with a current value. On OK the
 * text is trimmed and passed to the handler, and the dialog closes only if the handler returns
 * normally. An OperationCanceledException from the handler keeps the dialog open with no message.
 * Any other exception is shown as an error and the dialog stays open.
 */
using System;
using Topten.GuiKit;

internal sealed class TextInputDialog4 : Dialog
{
    bool m_confirmed;
    Action<string> m_handler;
    TextField m_textField;
    string m_currentValue;
    string m_value = null!;
    bool m_allowEmpty;

    public TextInputDialog4(string title, string currentValue, Action<string> handler)
    {
        Title = title;
        // Allow-empty is on by default. OnOK reads this flag in its unchanged-text shortcut.
        SetAllowEmpty(true);

        Content=new LinearLayout(Orientation.Vertical)
        {
            Padding=new EdgeInsets(10),
            Spacing=8,
            InitSubViews = new View[]
            {
                new Label(Localizer.Translate(StringDecoder.GetString(1409995789), null)),
                m_textField = new TextField()
                {
                    Text=currentValue,
                    Width=300,
                    MarginTop=-3,
                },
                new OKCancelButtons(Orientation.Horizontal),
            },
        };

        m_currentValue=currentValue;
        m_handler=handler;
    }

    public bool IsConfirmed() => m_confirmed;
    public void SetConfirmed(bool value) => m_confirmed = value;
    public string GetResultText() => m_value;
    public bool GetAllowEmpty() => m_allowEmpty;
    public void SetAllowEmpty(bool value) => m_allowEmpty = value;

    protected override void OnOK()
    {
        // No change?
        if (GetAllowEmpty() && m_textField.Text == m_currentValue)
        {
            // Closes as cancelled without calling the handler. The comparison uses the untrimmed
            // text.
            EndModal(false);
            return;
        }

        // Trim and validate value is not empty
        try
        {
            m_value = m_textField.Text.Trim();
            // The empty check and the handler both use the trimmed value.
            if (!IsConfirmed() && string.IsNullOrEmpty(m_value))
                throw new InvalidOperationException(Localizer.Translate(StringDecoder.GetString(1410021658), null));

            m_handler(m_value);
        }
        catch (OperationCanceledException)
        {
            // The handler can throw this to keep the dialog open without showing an error.
            return;
        }
        catch (Exception x)
        {
            // Focus goes back to the field so the user can correct the value after the error
            // message.
            m_textField.TakeFocus(false);
            MessageBox.Error(Localizer.Translate(StringDecoder.GetString(1409995804), null), x);
            return;
        }

        // Done
        base.OnOK();
    }
}
