/*
 * A modeless dialog with a single shared instance that edits the global transpose of the current
 * song. It stays open across song changes, following whichever song the app switches to. User
 * edits are written to the song's input ports, and changes made elsewhere are read back into the
 * field. Two flags keep these two directions from feeding into each other. ShowDialog and
 * HideDialog manage the one instance, and its placement is saved on close and whenever settings
 * are saved.
 */
using Cantabile.Racks;
using Topten.GuiKit;
using Topten.GuiKit.Layouts;

namespace Cantabile.Dialogs
{
    using static Translation;

    public class TransposeDialog : Dialog
    {
        public TransposeDialog()
        {
            // This starts true so that text changes while the view is built don't reach Apply. The
            // first ShowSong call clears it.
            _updatingDisplay = true;
            Title = T("Transpose");

            this.Content = new LinearLayout(Orientation.Vertical)
            {
                Spacing = 5,
                Padding = 10,
                InitSubViews = new View[]
                {
                    new Label(T("&Global Transpose:")),
                    _globalTranspose = new IntervalField() { Id = "textTranspose", TextChanged = Apply },
                    
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Gravity = Gravity.Right,
                        Spacing = 10,
                        InitSubViews=new View[]
                        {
                            new Button(T("&Learn")) { Id ="buttonLearn", Click = () => { new LearnGlobalTransposePopup(); }},
                            new Button(T("Close")) { Id="buttonClose", IsDefault = true, IsCancel = true },
                        }
                    },
                }
            };
        }

        /// <summary>
        /// OK just closes the dialog, because edits have already been applied as they were typed.
        /// </summary>
        protected override void OnOK()
        {
            OnClose();
        }

        IntervalField _globalTranspose;
        bool _inApply;

        /// <summary>
        /// This runs on every text change and writes the value straight to the song. It is skipped
        /// when no song is attached, or when ShowSong is the one changing the field.
        /// </summary>
        void Apply()
        {
            if (_song == null)
                return;

            if (_updatingDisplay)
                return;

            // Setting Transpose raises TransposeChanged. _inApply makes ShowSong ignore that
            // event, so the field isn't rewritten while the user is typing in it.
            _inApply = true;
            _song.InputPorts.Transpose = _globalTranspose.Value;
            _inApply = false;
        }


        bool _updatingDisplay;
        Song _song;

        /// <summary>
        /// Copies the song's transpose into the field. With no song, the field is disabled and
        /// shows 0. _updatingDisplay stops the resulting text change from being written back
        /// through Apply.
        /// </summary>
        void ShowSong()
        {
            if (_inApply)
                return;

            _updatingDisplay = true;
            if (_song != null)
            {
                _globalTranspose.Enabled = true;
                _globalTranspose.Value = _song.InputPorts.Transpose;
            }
            else
            {
                _globalTranspose.Enabled = false;
                _globalTranspose.Value = 0;
            }
            _updatingDisplay = false;
        }

        /// <summary>
        /// Moves the TransposeChanged handler from the old song to the new one, so only the
        /// attached song updates the field. Passing null just detaches.
        /// </summary>
        void AttachSong(Song song)
        {
            if (_song != null)
            {
                _song.InputPorts.TransposeChanged -= ShowSong;
            }
            _song = song;
            if (_song != null)
            {
                _song.InputPorts.TransposeChanged += ShowSong;
            }
            ShowSong();
        }

        void OnSongChanged(Song oldSong)
        {
            AttachSong(CantabileApp.Instance.Song);
        }

        protected override void OnWillOpen()
        {
            base.OnWillOpen();
            // The app's SongChanged event re-targets the dialog while it is open. OnDidClose
            // removes this handler again.
            CantabileApp.Instance.SongChanged += OnSongChanged;
            AttachSong(CantabileApp.Instance.Song);
        }

        protected override void OnWillClose()
        {
            // The placement is saved before closing, so the next shared instance reopens in the
            // same place.
            MainWindow.Instance.TransposeDialogPlacement = _sharedDialog.Placement;
            base.OnWillClose();
        }

        /// <summary>
        /// After closing, the dialog drops its event handlers and its song, and clears the shared
        /// instance so the next ShowDialog creates a fresh one.
        /// </summary>
        protected override void OnDidClose()
        {
            base.OnDidClose();
            CantabileApp.Instance.SongChanged -= OnSongChanged;
            AttachSong(null);
            _sharedDialog = null;
        }

        static TransposeDialog _sharedDialog;
        /// <summary>
        /// The static constructor runs once, so the placement is also captured on each settings
        /// save while the dialog is open, not only when it closes.
        /// </summary>
        static TransposeDialog()
        {
            MainWindow.Instance.SettingsWillSave += () =>
            {
                if (_sharedDialog != null)
                {
                    MainWindow.Instance.TransposeDialogPlacement = _sharedDialog.Placement;
                }
            };
        }

        /// <summary>
        /// Creates, places and opens the dialog only when no instance exists. Every call then
        /// brings the instance to the front.
        /// </summary>
        public static void ShowDialog()
        {
            if (_sharedDialog == null)
            {
                _sharedDialog = new TransposeDialog();
                _sharedDialog.Owner = MainWindow.Instance;
                _sharedDialog.Placement = MainWindow.Instance.TransposeDialogPlacement;
                _sharedDialog.Open();
            }

            _sharedDialog.Activate();
        }

        /// <summary>
        /// Does nothing when no dialog is open. Closing clears the shared instance through
        /// OnDidClose.
        /// </summary>
        public static void HideDialog()
        {
            if (_sharedDialog != null)
                _sharedDialog.Close();
        }
    }
}
