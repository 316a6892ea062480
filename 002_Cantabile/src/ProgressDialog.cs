/*
 * Shows a modal progress dialog during a PluginCatalog scan. AttachTo creates the dialog and its
 * modal session on the first ScanFilter callback. Each callback forwards the progress and returns
 * false once the session is cancelled. ScanFinished resets the text, calls Sleep(0.5), disposes
 * both objects and clears them, so a later scan builds fresh ones.
 */
using Cantabile;
using Topten.GuiKit;

public sealed partial class ProgressDialog : Dialog
{
    TextView _infoText1;
    ProgressBar _progress;
    TextView _infoText2;
    Button _cancelButton;

    public ProgressDialog()
    {
        Title = "Export Rig";

        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = 10,
            Spacing = 10,
            InitSubViews = new View[]
            {
                _infoText1 = new TextView() { Width = 400 },
                _progress = new ProgressBar() { Width = -1 },
                (_infoText2 = new TextView() { Width = -1 }),
                (_cancelButton = new Button(ResourceStrings.Cancel) 
                    { 
                        GravityOverride = Gravity.Right, 
                        IsCancel = true,
                        Click = () =>
                        {
                            // After ending the modal with false, the button is disabled so it
                            // cannot be pressed again.
                            EndModal(false);
                            _cancelButton.Enabled = false;
                        }
                    })
            }
        };
    }

    public void ResetStatus()
    {
        _infoText1.Text = ResourceStrings.ProgressDialogDefaultText;
        _infoText2.Text = string.Empty;
        _progress.Position = 1;
    }

    public static void AttachTo(PluginCatalog catalog)
    {
        // These locals are captured by both callbacks and are the state shared between them.
        ProgressDialog dialog = null;
        ModalSession session = null;

        catalog.ScanFilter = (progress) =>
        {
            if (dialog == null)
            {
                dialog = new ProgressDialog();
                session = new ModalSession(dialog);
            }
            dialog.SetProgress(progress);
            return !session.IsCancelled;
        };

        catalog.ScanFinished = () =>
        {
            // The null check makes ScanFinished a no-op for a scan that never reported progress.
            if (dialog != null)
            {
                dialog.ResetStatus();
                session.Sleep(0.5);
                session.Dispose();
                dialog.Dispose();
                session = null;
                dialog = null;
            }
        };
    }
}
