/*
 * Edits a rack document's comments in a text area and, for an AudioMidiRack, whether they are
 * shown automatically; Apply writes both back through SetComments.
 */
using Topten.GuiKit;

public sealed class SettingsEditPage : PagedDialog.DialogPage
{
    private RackDocument m_Document;
    private TextArea m_TextArea;
    private CheckBox m_CheckBox;

    public SettingsEditPage(RackDocument document) : base(null, null)
    {
        m_Document = document;
        SetName(Localizer.Translate(StringDecoder.GetString(1410057224), null));
        // as yields null for any other document type, which hides the checkbox below and leaves it
        // unchecked.
        var rack = document as AudioMidiRack;
        SetView(new FrameLayout()
        {
            ContentView = new LinearLayout(Orientation.Vertical)
            {
                Width = AutoSize.FillParent,
                Height = AutoSize.FillParent,
                MinHeight = 300,
                Spacing = 8,
                InitSubViews = new View[] {
                    (m_TextArea = new TextArea()
                    { 
                        Width = AutoSize.FillParent,
                        Height = AutoSize.FillParent,
                        Text = m_Document.GetComments(),
                    }),
                    (m_CheckBox = new CheckBox(Localizer.Translate(StringDecoder.GetString(1409994794), null))
                    {
                        Checked = (rack != null) ? rack.GetAutoShowComments() : false,
                        Gone = rack == null,
                    }),
                }
            }
        });
    }

    /// <summary>
    /// Runs the base Apply first, then stores the text and checkbox state; for a non-rack document
    /// the hidden checkbox passes its initial false.
    /// </summary>
    public override void Apply()
    {
        base.Apply();

        // Store the comments
        m_Document.SetComments(m_TextArea.Text, m_CheckBox.Checked);
    }
}
