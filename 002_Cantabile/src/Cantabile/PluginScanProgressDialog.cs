using Topten.GuiKit;
using Cantabile.Plugins;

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
                InitSubViews =
                {
                    _filename = new TextView(" ")
                    {
                        Width = 400,
                    },

                    _progressBar = new ProgressBar()
                    {
                        Width = -1,
                    },

                    _counter = new TextView(" ")
                    {
                        Width = -1,
                    },

                    _cancelButton = new Button(Translation.T("Cancel"))
                    {
                        GravityOverride = Gravity.Right,
                        IsCancel = true,
                        Click = () =>
                        {
                            EndModal(false);
                            _cancelButton.Enabled = false;
                        }
                    },
                }
            };
        }

        public void Update(Cantabile.Plugins.PluginScanner.ScanProgress progress)
        {
            _filename.Text = progress.CurrentPlugin;
            if (progress.ShellCount == 0)
            {
                _counter.Text = string.Format(Translation.T("{0} of {1}"), progress.Current, progress.Total);
            }
            else
            {
                // ShellCurrent is zero-based, so one is added for display; with ShellCurrent 0 and
                // ShellCount 3 it reads "Shell 1 of 3".
                _counter.Text = string.Format(Translation.T("{0} of {1} (Shell {2} of {3})"), progress.Current, progress.Total, progress.ShellCurrent + 1, progress.ShellCount);
            }
            // With Total zero this divides by zero as a float, giving NaN or infinity rather than
            // an exception.
            _progressBar.Position = ((float)progress.Current) / ((float)progress.Total);
        }

        public void Complete()
        {
            _filename.Text = Translation.T("Finished");
            _counter.Text = "";
            _progressBar.Position = 1.0;
        }

        public static void Init(PluginDatabase db)
        {
            // Create and manage a modal progress window
            PluginScanProgressDialog dlg = null;
            ModalSession modalSession = null;
            db.OnScanProgress = (progress) =>
            {
                // The dialog is created lazily on the first progress report, so a scan that
                // reports nothing never shows a window.
                if (dlg == null)
                {
                    dlg = new PluginScanProgressDialog();
                    modalSession = new ModalSession(dlg);
                }

                dlg.Update(progress);
                // Returning false tells the database to stop scanning; this is what carries a
                // Cancel click back to the scanner.
                return !modalSession.IsCancelled;
            };
            db.OnScanComplete = () =>
            {
                // Guards against a completion that arrives with no progress before it, when no
                // dialog was ever created.
                if (dlg != null)
                {
                    dlg.Complete();
                    // Holds "Finished" on screen for half a second before the window closes.
                    modalSession.Sleep(0.5);
                    modalSession.Dispose();
                    dlg.Dispose();
                    // Clearing both lets a later scan on the same database open a fresh dialog.
                    modalSession = null;
                    dlg = null;
                }
            };
        }
    }
}
