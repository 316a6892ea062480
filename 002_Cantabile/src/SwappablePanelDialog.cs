/*
 * Shows one swappable panel at a time inside a fixed 650 by 500 dialog. SetPanel detaches the old
 * panel and clears its content link before linking the new panel to this dialog, adding it to the
 * frame and focusing it. Closing the dialog clears the current panel's link. Without a panel
 * argument, a DialogResult built with true is shown.
 */
using Topten.GuiKit;

internal sealed class SwappablePanelDialog : Dialog
{
    public SwappablePanelDialog(ThemedLinearLayout panel = null)
    {
        Title = AppEnvironment.documentsFolderName;
        HasCloseButton = true;
        if (panel == null)
            panel = new DialogResult(true);

        Content = new LinearLayout(Orientation.Vertical)
        {
            Width = 650,
            Height = 500,
            Padding = new EdgeInsets(8),
            InitSubViews = new View[]
            {
                (_wrap = new FrameLayout()
                {
                    Width = AutoSize.FillParent,
                    Height = AutoSize.FillParent,
                })
            }
        };

        SetPanel(panel);
    }

    FrameLayout _wrap;
    ThemedLinearLayout _panel;

    protected override void OnDidClose()
    {
        _panel?.SetContent(null);
        base.OnDidClose();
    }

    public void SetPanel(ThemedLinearLayout panel)
    {
        if (_panel != null)
        {
            _panel.RemoveFromSuperview();
            _panel.SetContent(null);
        }

        // A null panel throws here, so the constructor substitutes a default one.
        panel.SetContent(this);
        if (_panel != null)
            _panel = null;

        _panel = panel;
        _wrap.SubViews.Add(_panel);
        _panel.TakeFocus(false);
    }
}
