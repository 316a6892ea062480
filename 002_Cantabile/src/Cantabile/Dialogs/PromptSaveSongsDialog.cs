/*
 * Asks whether to save a set of modified songs, listing each song once with a checkbox that starts
 * ticked. Ticks are tracked in _songsToSave, a set shared by the list's check callbacks and by
 * OnOK. Yes saves the ticked songs and clears the modified flag on the rest. No clears the flag on
 * every listed song without saving, and Cancel leaves all songs untouched.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Topten.GuiKit;
using Cantabile.Racks;
using System.IO;

namespace Cantabile.Dialogs
{
    public class PromptSaveSongsDialog : Dialog
    {
        Button _saveButton;
		HashSet<Song> _songsToSave;
		ListBox<Song> _list;

		public PromptSaveSongsDialog(IEnumerable<Song> files)
        {
			Title = Translation.T("Save Changes");
			Resizeable = true;
			MinimumSize = new Size(480, 240);

			// Every passed song starts checked. The set, like Distinct in the list, collapses a
			// song passed twice into one entry.
			_songsToSave = new HashSet<Song>(files);
            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(10),
                Spacing = 8,
                InitSubViews=new View[]
                {
                    new Label(Translation.T("Do you want to save changes to these songs:")),
                    (_list=new ListBox<Song>()
                    {
                        Width=-1,
                        Height=-1,
                        FormatSubItem = (item, pos)=> !string.IsNullOrEmpty(item.FileName) ? $"{Path.GetFileNameWithoutExtension(item.FileName)}" : string.Format(Translation.T("Unsaved Song") ),
                        LoadItems = files.Distinct(),
                        GetItemCheck = item => _songsToSave.Contains(item),
                        SetItemCheck = (item,value) => {
                            // Toggling a checkbox only adds the song to the set or removes it;
                            // nothing is saved until OK.
                            if (value)
                                _songsToSave.Add(item);
                            else
                                _songsToSave.Remove(item);
                        }
                    }),
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Width=-1,
                        Height=-2,
                        Gravity=Gravity.Right | Gravity.Center,
                        Spacing=5,
                        InitSubViews= new View[]
                        {
                            (_saveButton = new Button("&Yes")
                            {
                                IsDefault = true,
                            }),
                            new Button("&No")
                            {
                                Click=DiscardAll,
                            },
                            new Button("Cancel")
                            {
                                IsCancel=true
                            }
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Gives initial focus to the Yes button.
        /// </summary>
        protected override void OnWillOpen()
        {
            _saveButton.TakeFocus(false);
            base.OnWillOpen();
        }

        /// <summary>
        /// Walks the list rather than the set, so each shown song is either saved or marked
        /// unmodified. For example, with three songs and one unticked, two are saved and one has
        /// its modified flag cleared.
        /// </summary>
        protected override void OnOK()
        {
            for (int i=0; i<_list.Items.Count; i++)
            {
                var song = _list.Items[i];
                if (!_songsToSave.Contains(song))
                {
                    song.ClearModified();
					continue;
                }

                SongSaveActions.SaveSong(song);
            }

            base.OnOK();
        }

		/// <summary>
		/// Marks every listed song unmodified and closes through EndModal(true), without going
		/// through OnOK and without saving anything.
		/// </summary>
		void DiscardAll()
        {
			foreach (var song in _list.Items)
            {
				song.ClearModified();
            }
            this.EndModal(true);
        }
	}
}
