/*
 * Edits one set-list entry that points at a song file, along with its program number and optional
 * tempo and transpose overrides. The constructor fills the controls from the entry. OnOK requires
 * a song, then either appends the entry to the set list or hands UpdateSong to the set list to
 * apply. The song list comes from SongFiles, which merges candidates from the entry, the open
 * song, the set list, recent songs and the rack state cache, and drops repeats and files that no
 * longer exist. Browsing for a file checks it against the rack state cache and then rebuilds the
 * list.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using Topten.GuiKit;

using Cantabile.SetLists;

namespace Cantabile.Dialogs
{
    public class SetListSongDialog : Dialog
    {
        public SetListSongDialog(SetList setList, SetListSong setListSong) 
        {
            _setList = setList;
            _setListSong = setListSong;
            // An entry with no Owner is not in a set list yet, so the dialog is in insert mode.
            // OnOK repeats the same test to choose between inserting and editing.
            Title = _setListSong.Owner == null ? Translation.T("Insert Song") : Translation.T("Edit Song");
            Resizeable = true;
            MinimumSize = new Size(490, 50);

            // Each song item shows as its file name and folder, so a path like C:\Songs\Intro.x
            // shows as "Intro (C:\Songs)", and null shows "(None)". The tempo field is limited to
            // 5–300 and starts at 120 when the entry has no tempo override. The override rows are
            // Gone when the edition lacks PerformanceControls.
            this.Content = new LinearLayout(LinearLayout.Orientation.Vertical)
            {
                Spacing = 5,
                Padding = new EdgeInsets(10),
                InitSubViews = new View[]
                {
                    new Label("&Song:"),
                    new LinearLayout(LinearLayout.Orientation.Horizontal)
                    {
                        Width = new Length(-1, LengthUnitType.Relative),
                        Height = new Length(-2, LengthUnitType.Content),
                        Spacing = 10,
                        InitSubViews = new View[]
                        {
                            _song = new ComboBox<string>()
                            {
                                Width = new Length(-1, LengthUnitType.Relative),
                                FormatItem = (x) => x == null ? Translation.T("(None)") : $"{Path.GetFileNameWithoutExtension(x)} ({Path.GetDirectoryName(x)})",
                                LoadItems = SongFiles(),
                                SelectedItem = _setListSong.SongFile,
                            },
                            new Button(Translation.T("&Browse...")) { Height =23, Click = OnBrowseSong },
                        }
                    },
                    new GridLayout()
                    {
                        Columns = GridMetrics.Repeat(2, new Length(-2, LengthUnitType.Content)),
                        ColumnSpacing = 5,
                        RowSpacing = 10,
                        Height = new Length(-2, LengthUnitType.Content),
                        InitSubViews = new View[]
                        {
                            new Label(Translation.T("&Program Number:")),
                            _programNumber = new ProgramNumberField()
                            {
                                Value = _setListSong.ProgramNumber
                            },

                            _tempoOverrideCheck = new CheckBox(Translation.T("Override &Tempo:"))
                            {
                                Gone = !Edition.Has(Feature.PerformanceControls),
                                Checked = _setListSong.TempoOverride != null,
                                Click = () =>
                                {
                                    // The field is only enabled or disabled here and keeps its
                                    // value. UpdateSong reads that value only while the box is
                                    // checked.
                                    _tempoOverride.Enabled = _tempoOverrideCheck.Checked;
                                },
                            },

                            _tempoOverride = new DoubleField()
                            {
                                Width = 120,
                                MinValue = 5,
                                MaxValue = 300,
                                Gone = !Edition.Has(Feature.PerformanceControls),
                                Value = _setListSong.TempoOverride.HasValue ? _setListSong.TempoOverride.Value : 120,
                                Enabled = _setListSong.TempoOverride != null,
                            },

                            _transposeOverrideCheck = new CheckBox(Translation.T("Override T&ranspose:"))
                            {
                                Gone = !Edition.Has(Feature.PerformanceControls),
                                Checked = _setListSong.TransposeOverride != null,
                                Click = () =>
                                {
                                    _transposeOverride.Enabled = _transposeOverrideCheck.Checked;
                                },
                            },

                            _transposeOverride = new IntervalField()
                            {
                                Gone = !Edition.Has(Feature.PerformanceControls),
                                Value = _setListSong.TransposeOverride.GetValueOrDefault(),
                                Enabled = _setListSong.TransposeOverride != null,
                            }
                        }
                    },
                    new OKCancelButtons()
                }
            };
        }

        /// <summary>
        /// The entry is changed in place, so the caller's object holds the result after OK.
        /// </summary>
        SetList _setList;
        SetListSong _setListSong;
        ProgramNumberField _programNumber;
        ComboBox<string> _song;
        CheckBox _tempoOverrideCheck;
        DoubleField _tempoOverride;
        CheckBox _transposeOverrideCheck;
        IntervalField _transposeOverride;

        protected override void OnOK() 
        {
            // An empty or whitespace-only selection is rejected. Focus moves back to the song list
            // before the error is shown, and the dialog stays open.
            if (string.IsNullOrWhiteSpace(_song.SelectedItem))
            {
                _song.TakeFocus(false);
                MessageBox.Error("Please select a song.");
                return;
            }

            if (_setListSong.Owner == null)
            {
                // A new entry gets its fields first and is then inserted at Entries.Count, which
                // places it at the end of the list.
                UpdateSong();
                _setList.InsertEntry(_setList.Entries.Count, _setListSong);
            }
            else
            {
                // An existing entry is changed through EditEntry, which receives UpdateSong as a
                // callback, so the set list decides when the fields are written.
                _setList.EditEntry(_setListSong, UpdateSong);
            }

            EndModal(true);
        }

        void UpdateSong()
        {
            _setListSong.ProgramNumber = _programNumber.Value;
            _setListSong.SongFile = _song.SelectedItem;
            // An unchecked override is stored as null. The casts give both branches a nullable
            // type, so null and the field value can share one conditional.
            _setListSong.TempoOverride = !_tempoOverrideCheck.Checked ? (double?)null : _tempoOverride.Value;
            _setListSong.TransposeOverride = !_transposeOverrideCheck.Checked ? (int?)null : _transposeOverride.Value;
        }

        void OnBrowseSong() 
        {
            var f = new FileDialog()
            {
                Directory = CantabileApp.Instance.SongsFolder,
                LoadFileTypes = new string[] { Translation.T("Song Files"), "*." + Edition.SongExtension },
            };

            if (f.PromptOpen())
            {
                var songFile = f.FileName;

                // The result of GetStates is not used. What follows depends only on whether the
                // file then appears in GetSongs, and if it does not, the method returns without
                // changing the list or the selection.
                RackStateCache.Instance.GetStates(songFile);
                if (!RackStateCache.Instance.GetSongs().Contains(songFile))
                {
                    return;
                }

                // The whole list is rebuilt rather than adding one item, so the new file takes its
                // sorted, de-duplicated place like the others.
                _song.Items.Clear();
                _song.Items.AddRange(SongFiles());
                _song.SelectedItem = songFile;
            }
        }

        IEnumerable<string> SongFiles()
        {
            // Distinct keeps the first copy of each path using the default, case-sensitive string
            // comparison, and runs before File.Exists so each path is checked once. File.Exists is
            // false for null, so null SongFile values from set-list entries drop out. The list is
            // sorted by file name alone, so same-named songs from different folders sit together
            // and are told apart by the folder suffix.
            return FindAllSongs()
                .Distinct()
                .Where(x => File.Exists(x))
                .OrderBy(x => Path.GetFileNameWithoutExtension(x));
        }

        /// <summary>
        /// This is a lazy iterator, so each source is read only when SongFiles is enumerated. The
        /// yield order has no effect on the final order, which OrderBy sets.
        /// </summary>
        IEnumerable<string> FindAllSongs()
        {
            if (!string.IsNullOrEmpty(_setListSong.SongFile))
            {
                // The entry's own song is yielded first, so its current selection appears in the
                // list as long as the file still exists.
                yield return _setListSong.SongFile;
            }

            if (CantabileApp.Instance.Song != null && !string.IsNullOrEmpty(CantabileApp.Instance.Song.FileName))
            {
                yield return CantabileApp.Instance.Song.FileName;
            }

            // These songs can include the entry being edited, and Distinct removes the repeat.
            foreach (var x in _setList.JustSongs)
            {
                yield return x.SongFile;
            }

            foreach (var s in MainWindow.Instance.RecentSongs)
            {
                yield return s;
            }


            // The rack state cache is read again each time the list is built, so after a
            // successful browse it includes the newly found file.
            foreach (var s in RackStateCache.Instance.GetSongs())
            {
                yield return s;
            }
        }
    }
}
