/*
 * Presents a dialog that edits a playlist song's file, program number, tempo and transpose
 * overrides and preload flag, writing to the song only when OK passes validation. The constructor
 * seeds each control from the song. The file combo is filled by LoadSongFilenames, which merges
 * the song's own path, the host's current song, the playlist's tracks and the recent songs. OnOK
 * then either writes the values and appends a song that has no owner, or hands UpdateSongValues to
 * the playlist's ApplySongAction for a song that is already owned. The override checkboxes switch
 * their fields on and off, and an unchecked override is saved as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using System.IO;

/// <summary>
/// Dialog for adding / editing a song in a playlist
/// </summary>
public sealed class SongFileDialog : Dialog
{
    /// <summary>
    /// Create a new add / edit song dialog
    /// </summary>
    /// <param name="playlist">The playlist the song belongs to</param>
    /// <param name="song">The song instance to be edited</param>
    public SongFileDialog(Playlist playlist, SongPerformance song)
    {
        _playlist = playlist;
        _song = song;

        // Setup layout
        Title = _song.GetOwner() == null ? Localizer.Translate("title_playlist/new_title", null) : Localizer.Translate("title_playlist/edit_title", null);
        // The dialog can be resized but not below 490 by 50.
        Resizeable = true;
        MinimumSize = new Size(490, 50);

        _programPicker = new PathEditor();
        // The program picker accepts an empty value and starts from the song's banked program
        // number.
        _programPicker.SetAllowsEmpty(true);
        _programPicker.WriteValue(_song.GetBankedProgramNumber());

        // The transpose field, like the other override and preload controls, is hidden when its
        // feature flag is off.
        _transpose = new NumericField()
        {
            Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.PerformanceOverrides),
        };
        // With no transpose override, the field shows the type's default of 0 and stays disabled
        // until its checkbox is ticked.
        _transpose.SetValue(_song.GetTransposeOverride().GetValueOrDefault());
        _transpose.Enabled = _song.GetTransposeOverride().HasValue;

        // The tempo field starts at the song's override, or at 120 when none is set, with limits
        // of 5 and 300, and it is enabled only when an override exists.
        Content = new LinearLayout(Orientation.Vertical)
        {
            Spacing = 5,
            Padding = new EdgeInsets(10),
            InitSubViews = new View[]
            {
                new Label(Localizer.Translate("title_playlist/name_label", null)),

                new LinearLayout(Orientation.Horizontal)
                {
                    Width = AutoSize.FillParent,
                    Height = AutoSize.WrapContent,
                    Spacing = 10,
                    InitSubViews = new View[]
                    {
                        (_filename = new ComboBox<string>()
                        {
                            Width = AutoSize.FillParent,
                            FormatItem = (s) => s == null ? Localizer.Translate("title_playlist/file_format_new_item", null) : string.Format("{0} in {1}", Path.GetFileNameWithoutExtension(s), Path.GetDirectoryName(s)),
                            LoadItems = LoadSongFilenames(),
                            SelectedItem = _song.GetSongFilePath(),
                        }),

                        new Button(Localizer.Translate("title_playlist/browse_button", null))
                        {
                            Height = 23,
                            Click = () =>
                            {
                                var dlg = new FileDialog();
                                dlg.Directory = AppHost.GetInstance().GetSongsFolder();
                                // The filter pairs a translated description with a pattern formed
                                // from the default extension.
                                dlg.LoadFileTypes = new string[] { Localizer.Translate("title_playlist/playlist_file_types", null), "*." + AppEnvironment.GetDefaultExtension() };
                                // Cancelling leaves the combo's items and selection untouched.
                                if (!DialogHelpers.PromptForFile(dlg))
                                    return;

                                var fn = dlg.FileName;
                                // Items are rebuilt from the same sources before the chosen file
                                // is selected, so files deleted since the dialog opened drop out
                                // of the list.
                                _filename.Items.Clear();
                                _filename.Items.AddRange(LoadSongFilenames());
                                _filename.SelectedItem = fn;
                            }
                        },
                    },
                },

                new GridLayout()
                {
                    Columns = GridMetrics.Repeat(2, AutoSize.WrapContent),
                    ColumnSpacing = 5,
                    RowSpacing = 10,
                    Height = AutoSize.WrapContent,

                    InitSubViews = new View[]
                    {
                        new Label(Localizer.Translate("title_playlist/auto_advance_label", null)),
                        _programPicker,

                        (_tempoOverride = new CheckBox(Localizer.Translate("title_playlist/default_transition_label", null))
                        {
                            Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.PerformanceOverrides),
                            Checked = _song.GetTempoOverride().HasValue,
                            Click = OnTempoOverrideClicked,
                        }),
                        (_tempo = new DoubleField()
                        {
                            Width = 120,
                            MinValue = 5,
                            MaxValue = 300,
                            Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.PerformanceOverrides),
                            Value = _song.GetTempoOverride().GetValueOrDefault(120),
                            Enabled = _song.GetTempoOverride().HasValue,
                        }),

                        (_transposeOverride = new CheckBox(Localizer.Translate("title_playlist/half_tempo_label", null))
                        {
                            Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.PerformanceOverrides),
                            Checked = _song.GetTransposeOverride().HasValue,
                            Click = OnTransposeOverrideClicked,
                        }),
                        _transpose,

                        (_preload = new CheckBox(Localizer.Translate("title_playlist/half_tempo_checkbox", null))
                        {
                            Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.Preloading),
                            Checked = !_song.GetShouldPreload(),
                        }),
                    },
                },

                new OKCancelButtons(Orientation.Horizontal),
            },
        };
    }

    // Button handlers
    protected override void OnOK()
    {
        // Check the filename
        if (string.IsNullOrWhiteSpace(_filename.SelectedItem))
        {
            // Whitespace-only names are rejected too; focus moves to the combo and the dialog
            // stays open.
            _filename.TakeFocus(false);
            MessageBox.Error(Localizer.Translate("title_playlist/filename_required", null));
            return;
        }

        // A song with no owner is new, so its values are written first and it is then inserted at
        // index Count. With four songs, for example, it lands at index 4.
        if (_song.GetOwner() == null)
        {
            UpdateSongValues();
            _playlist.InsertSong(_playlist.GetSongs().Count, _song);
        }
        else
        {
            // For an owned song, the update runs as a callback through the playlist rather than
            // directly.
            _playlist.ApplySongAction(_song, UpdateSongValues);
        }

        EndModal(true);
    }

    void UpdateSongValues()
    {
        _song.SetBankedProgramNumber(_programPicker.ReadValue());
        _song.SetSongFile(_filename.SelectedItem);
        // An unchecked override stores null, clearing any earlier value even though the field may
        // still show one.
        _song.SetTempoOverride(_tempoOverride.Checked ? _tempo.Value : null);
        _song.SetTransposeOverride(_transposeOverride.Checked ? _transpose.GetValue() : null);

        // When preloading is disabled, the song's existing flag is kept. Otherwise the flag is set
        // to the inverse of the checkbox, matching how the checkbox was seeded.
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.Preloading))
            _song.SetShouldPreload(!_preload.Checked);
    }

    /// <summary>
    /// Repeats the steps of the Browse button's inline handler.
    /// </summary>
    void OnClickBrowse()
    {
        var dlg = new FileDialog();
        dlg.Directory = AppHost.GetInstance().GetSongsFolder();
        dlg.LoadFileTypes = new string[] { Localizer.Translate("title_playlist/playlist_file_types", null), "*." + AppEnvironment.GetDefaultExtension() };
        if (!DialogHelpers.PromptForFile(dlg))
            return;

        var fn = dlg.FileName;
        _filename.Items.Clear();
        _filename.Items.AddRange(LoadSongFilenames());
        _filename.SelectedItem = fn;
    }

    IEnumerable<string> LoadSongFilenames()
    {
        // Distinct runs before the existence check, and File.Exists returns false for null or
        // empty paths, so blank track entries drop out. OrderBy is stable, so two files with the
        // same name in different folders keep their source order. The query is lazy and checks the
        // disk again each time it is enumerated.
        return LoadSongFilenamesInternal().Distinct().Where((x) => File.Exists(x)).OrderBy((x) => Path.GetFileNameWithoutExtension(x));
    }

    IEnumerable<string> LoadSongFilenamesInternal()
    {
        // Sources are yielded in a fixed order, which decides the order of ties after sorting; the
        // song's own path comes first when it is set.
        if (!string.IsNullOrEmpty(_song.GetSongFilePath()))
            yield return _song.GetSongFilePath();
        if (AppHost.GetInstance().GetCurrentSong() != null && !string.IsNullOrEmpty(AppHost.GetInstance().GetCurrentSong().GetFilePath()))
            yield return AppHost.GetInstance().GetCurrentSong().GetFilePath();
        // Track paths are yielded unchecked; empty or missing ones are removed by the filter in
        // LoadSongFilenames.
        foreach (var s in _playlist.GetTracks())
        {
            yield return s.GetSongFilePath();
        }
        foreach (var s in MainWindow2.Instance.GetRecentSongs())
        {
            yield return s;
        }
    }

    private void OnTempoOverrideClicked()
    {
        // Unticking only disables the field; its value stays and is ignored by UpdateSongValues.
        _tempo.Enabled = _tempoOverride.Checked;
    }
    private void OnTransposeOverrideClicked()
    {
        _transpose.Enabled = _transposeOverride.Checked;
    }

    Playlist _playlist;
    SongPerformance _song;
    PathEditor _programPicker;
    ComboBox<string> _filename;
    CheckBox _tempoOverride;
    DoubleField _tempo;
    CheckBox _transposeOverride;
    NumericField _transpose;
    CheckBox _preload;
}
