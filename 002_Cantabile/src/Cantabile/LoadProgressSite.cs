/*
 * Reports plugin-loading progress to the user. A modal progress dialog opens only when a load that
 * has plugins is still reporting progress more than a second after it started. OnStartLoad records
 * the start time. OnContinueLoad creates the dialog lazily, pushes progress into it, and returns
 * false once the user has cancelled. OnFinishLoad marks the dialog complete and disposes the modal
 * session and the dialog. SongLoadProgressDialog shows a counter, a progress bar and a Cancel
 * button whose click ends the modal session.
 */
using System;
using Cantabile.Racks;

using Topten.GuiKit;

namespace Cantabile
{
    public class LoadProgressSite : ILoadProgressSite
    {
        public LoadProgressSite(CantabileApp application)
        {
            _application = application;
        }

        public void OnStartLoad(ILoadProgress progress)
        {
            // Remember start time so we can decide whether to open
            // a progress window later on if the load is quick
            _startTime = DateTime.UtcNow;
        }

        public void OnFinishLoad(ILoadProgress progress)
        {
            // Quick loads never open a dialog, so in that case there is nothing to tear down here.
            if (_dlg != null)
            {
                _dlg.Complete();
                // The fields are reset to null so that the next load's OnContinueLoad can open a
                // fresh dialog.
                _modalSession.Dispose();
                _modalSession = null;

                _dlg.Dispose();
                _dlg = null;

                // Clears the reference that was published to the main window when the dialog was
                // created.
                MainWindow.ProgressDialog = null;
            }
        }

        public bool OnContinueLoad(ILoadProgress progress)
        {
            if (_dlg == null)
            {
                if (progress.TotalPlugins > 0)
                {
                    // Example: a load still reporting 0.4 s after OnStartLoad shows nothing, while
                    // one still reporting at 1.2 s opens the dialog. A load with zero total
                    // plugins never gets one.
                    if (DateTime.UtcNow.Subtract(_startTime) > TimeSpan.FromSeconds(1.0))
                    {
                        _dlg = new SongLoadProgressDialog();
                        _modalSession = new ModalSession(_dlg);
                        MainWindow.ProgressDialog = _dlg;
                    }
                }
            }

            if (_dlg != null)
            {
                _dlg.Update(progress);

                // Returns false after the user cancels, asking the loader to stop. Without a
                // dialog, the method always lets the load continue.
                return !_modalSession.IsCancelled;
            }

            return true;
        }


        CantabileApp _application;
        SongLoadProgressDialog _dlg;
        DateTime _startTime;
        ModalSession _modalSession;
    }

    public class SongLoadProgressDialog : Dialog
    {
        public SongLoadProgressDialog()
        {
            Title = Translation.T("Loading");

            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(10),
                Spacing = 10,
                InitSubViews = new View[]
                {
                    _filename = new TextView(" ") { Width = 400 },
                    _progressBar = new ProgressBar() { Width = -1 },
                    _counter = new TextView(" ") { Width = -1 },
                    _cancelButton = new Button(Translation.T("Cancel"))
                    {
                        GravityOverride = Gravity.Centre,
                        IsCancel = true,
                        Click = () =>
                        {
                            // Ends the modal session with true, then disables the button so that a
                            // second click can't repeat the cancel.
                            EndModal(true);
                            _cancelButton.Enabled = false;
                        },
                    },
                }
            };
        }

        public void Update(ILoadProgress progress)
        {
            _counter.Text = String.Format("Loading plugin {0} of {1} ({2})", progress.CurrentPluginIndex, progress.TotalPlugins, progress.CurrentPlugin==null ? "-" : progress.CurrentPlugin.Name);
            // The bar position is the fraction of plugins opened. For example, 3 opened of 12
            // total gives 0.25.
            _progressBar.Position = (float)progress.OpenedPlugins / (float)progress.TotalPlugins;
        }

        public void Complete()
        {
            // Complete puts the label into its final state and fills the bar to 1 before the
            // dialog is disposed.
            _filename.Text = Translation.T("Finished");
            _counter.Text = "";
            _progressBar.Position = 1;

        }

        TextView _filename;
        ProgressBar _progressBar;
        TextView _counter;
        Button _cancelButton;
    }
}
