/*
 * Single-instance window that shows and edits the main-input transpose of the host's current song.
 * ShowInstance creates the window once and activates it on every call. Opening subscribes to song
 * changes, and SetSong moves a transposeChanged subscription to each new song. Two flags stop the
 * field and the song from echoing each other's updates. The window placement is written to the
 * main window on close and whenever a save is requested.
 */
using System;
using Topten.GuiKit;

/// <summary>
/// Class representing the realtime transpose window
/// </summary>
public sealed class TransposeDialog : Dialog
{
    private NumericField _transposeEditor;
    /// <summary>
    /// True while this dialog writes the transpose, so the song's change event does not reset the
    /// field.
    /// </summary>
    private bool _ignoreChanges;
    /// <summary>
    /// Starts true so text events before the first sync are not written to a song. The first
    /// OnTransposeChanged clears it.
    /// </summary>
    private bool _ignoreUIChanges = true;
    private Song _currentSong;
    /// <summary>
    /// The open instance. It is null while closed, and OnDidClose resets it to null.
    /// </summary>
    private static TransposeDialog _transposeDialog;

    public TransposeDialog()
    {
        Title = Localizer.Translate("{fe88e2e4-eb19-405d-b349-5d7be5d9c450}", null);

        Content = new LinearLayout(Orientation.Vertical)
        {
            Spacing = 5,
            Padding = new EdgeInsets(10),
            InitSubViews =
            [
                new Label(Localizer.Translate("{d1abfc5f-ce77-4f0d-8ed2-ce56fd8f69bd}", null)),
                (_transposeEditor = new NumericField
                {
                    Id = "transpose",
                    TextChanged = TextChanged,
                }),
                new LinearLayout(Orientation.Horizontal)
                {
                    Gravity = Gravity.Bottom,
                    Spacing = 10,
                    InitSubViews =
                    [
                        new Button(Localizer.Translate("{3ddd1a77-eacd-4d3f-b19e-fd14a8ef5b76}", null))
                        {
                            Id = "learn",
                            Click = () => new NoteTriggerWindow(),
                        },
                        new Button(Localizer.Translate("{98eb5e54-2fcc-4efc-94c6-cb3f8f420822}", null))
                        {
                            Id = "close",
                            IsDefault = true,
                            IsCancel = true,
                        },
                    ]
                },
            ],
        };
    }
    /// <summary>
    /// Runs once per process and registers the placement saver for every later save request.
    /// </summary>
    static TransposeDialog()
    {
        MainWindow2.Instance.SaveRequested.AddAction(() =>
        {
            if (_transposeDialog != null)
                MainWindow2.Instance.TransposeDialogPlacement = _transposeDialog.Placement;
        }, 0);
    }

    protected override void OnOK()
    {
        // Can't click OK because we removed it
        OnClose();
    }

    void TextChanged()
    {
        // With no song attached there is nothing to write, and the field is disabled anyway.
        if (_currentSong == null)
            return;

        if (_ignoreUIChanges)
            return;

        // Wraps the write so the transposeChanged event raised by SetTranspose returns early.
        _ignoreChanges = true;
        _currentSong.GetMainInput().SetTranspose(_transposeEditor.GetValue());
        _ignoreChanges = false;
    }

    void OnTransposeChanged()
    {
        if (_ignoreChanges)
            return;

        // Setting the field value may fire TextChanged, and this flag stops that value being
        // written back.
        _ignoreUIChanges = true;
        if (_currentSong != null)
        {
            _transposeEditor.Enabled = true;
            _transposeEditor.SetValue(_currentSong.GetMainInput().GetTranspose());
        }
        else
        {
            // With no song the field is disabled and shows 0.
            _transposeEditor.Enabled = false;
            _transposeEditor.SetValue(0);
        }
        _ignoreUIChanges = false;
    }

    void SetSong(Song song)
    {
        // Unsubscribes the old song first, so a replaced song no longer drives this dialog.
        if (_currentSong != null)
            _currentSong.GetMainInput().transposeChanged.RemoveAction(OnTransposeChanged);

        _currentSong = song;

        if (_currentSong != null)
            _currentSong.GetMainInput().transposeChanged.AddAction(OnTransposeChanged, 0);

        // Syncs the field right away, since no event fires for the song just attached.
        OnTransposeChanged();
    }
    void OnSongChanged(Song song)
    {
        // The argument is ignored; the host's current song is read again instead.
        SetSong(AppHost.GetInstance().GetCurrentSong());
    }
    protected override void OnWillOpen()
    {
        base.OnWillOpen();
        // Subscribes before the first SetSong, so a song change made after this point is not
        // missed.
        AppHost.GetInstance().songChangedHandler.AddHandler(OnSongChanged, 0);
        SetSong(AppHost.GetInstance().GetCurrentSong());
    }
    protected override void OnWillClose()
    {
        // Records where the window sits before base closing runs.
        MainWindow2.Instance.TransposeDialogPlacement = _transposeDialog.Placement;
        base.OnWillClose();
    }

    protected override void OnDidClose()
    {
        base.OnDidClose();
        // Unsubscribes and detaches the song before clearing the instance, so the next
        // ShowInstance builds a fresh window.
        AppHost.GetInstance().songChangedHandler.RemoveHandler(OnSongChanged);
        SetSong(null);
        _transposeDialog = null;
    }

    public static void CloseInstance()
    {
        // Does nothing when no window is open.
        _transposeDialog?.Close();
    }

    public static void ShowInstance()
    {
        if (_transposeDialog == null)
        {
            _transposeDialog = new TransposeDialog();
            _transposeDialog.Owner = MainWindow2.Instance;
            // Placement is restored before Open, so the window appears at its saved position.
            _transposeDialog.Placement = MainWindow2.Instance.TransposeDialogPlacement;
            _transposeDialog.Open();
        }
        _transposeDialog.Activate();
    }
}
