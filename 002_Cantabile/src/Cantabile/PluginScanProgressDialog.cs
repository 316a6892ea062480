/*
 * Shows a modal progress window while a plugin catalog scans folders. Init installs two callbacks
 * on the catalog that share the dialog and its modal session as captured locals. The scan filter
 * creates both on the first progress report, refreshes the display and returns false once the
 * session reports cancellation. The finish callback shows a completed state briefly, then disposes
 * both.
 */
using Topten.GuiKit;

namespace Cantabile
{
    public class PluginScanProgressDialog : Dialog
    {
        TextView _filename;
        ProgressBar _progressBar;
        TextView _counter;
        Button _cancelButton;

        public PluginScanProgressDialog()
        {
            Title = Translation.T("Scanning VST Folders");

            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(10),
                Spacing = 10,
                InitSubViews = new View[]
                {
                    _filename = new TextView(" ")
                    {
                        Width = 400,
                    },

                    _progressBar = new ProgressBar()
                    {
                        Width = AutoSize.FillParent,
                    },

                    _counter = new TextView(" ")
                    {
                        Width = AutoSize.FillParent,
                    },

                    _cancelButton = new Button(Translation.T("Cancel"))
                    {
                        GravityOverride = Gravity.Right,
                        IsCancel = true,
                        Click = () =>
                        {
                            // Cancel ends the modal loop with false, and disabling the button
                            // keeps further clicks from running this handler again.
                            EndModal(false);
                            _cancelButton.Enabled = false;
                        }
                    },
                }
            };
        }

        public void Update(PluginScanner.ScanProgress progress)
        {
            _filename.Text = progress.currentPath;
            // A zero subCount gives the plain file counter; otherwise the shell position is
            // appended.
            if (progress.subCount == 0)
            {
                _counter.Text = string.Format(Translation.T("{0} of {1}"), progress.FileIndex, progress.TotalFiles);
            }
            else
            {
                // subIndex is zero-based, so one is added for display; with subIndex 0 and
                // subCount 3 it reads "Shell 1 of 3".
                _counter.Text = string.Format(Translation.T("{0} of {1} (Shell {2} of {3})"), progress.FileIndex, progress.TotalFiles, progress.subIndex + 1, progress.subCount);
            }
            // With TotalFiles zero this divides by zero as a float, giving NaN or infinity rather than
            // an exception.
            _progressBar.Position = progress.FileIndex / ((float)progress.TotalFiles);
        }

        public void Complete()
        {
            _filename.Text = Translation.T("Finished");
            _counter.Text = "";
            // Forces a full bar, because Update's last position is FileIndex/TotalFiles and can
            // stay below 1, such as 9 of 10 giving 0.9.
            _progressBar.Position = 1.0;
        }

        public static void Init(PluginCatalog db)
        {
            // Create and manage a modal progress window
            PluginScanProgressDialog dlg = null;
            ModalSession modalSession = null;
            db.ScanFilter = (progress) =>
            {
                // The window opens only on the first progress report, so a scan that reports
                // nothing shows no window, and ScanFinished skips teardown through its null check.
                if (dlg == null)
                {
                    dlg = new PluginScanProgressDialog();
                    modalSession = new ModalSession(dlg);
                }

                dlg.Update(progress);
                return !modalSession.IsCancelled;
            };
            db.ScanFinished = () =>
            {
                if (dlg != null)
                {
                    dlg.Complete();
                    // The half-second pause keeps "Finished" visible before disposal; nulling both
                    // afterwards lets a later scan through the same callbacks build a fresh
                    // dialog.
                    modalSession.Sleep(0.5);
                    modalSession.Dispose();
                    dlg.Dispose();
                    modalSession = null;
                    dlg = null;
                }
            };
        }
    }
}
