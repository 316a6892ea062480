/*
 * Lists the entries of a set list being imported in a multi-select list so the user can choose
 * which songs and breaks to bring in, and whether to keep their program numbers. LoadList fills
 * the list at construction and refills it whenever the duplicates checkbox is clicked. Both
 * checkbox choices are copied into static fields on OK, so the next instance starts with them.
 * SelectedItems and MaintainPrograms expose the choices.
 */
using Cantabile.SetLists;
using Cantabile.Core;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

namespace Cantabile
{
    /// <summary>
    /// Settings for set list importing
    /// </summary>
    public class ImportSetListSettingsDialog : Dialog
    {
        /// <summary>
        /// Construct a new instance of the import set list settings form
        /// </summary>
        public ImportSetListSettingsDialog(SetList setList)
        {
            Title = Translation.T("Import Set List");

            // Store ref to set list being imported
            _sourceSetList = setList;

            // Layout
            OKCancelButtons okButtons;
            this.Content = new LinearLayout(Orientation.Vertical)
            {
                Spacing = 2,
                Padding = new EdgeInsets(10),
                InitSubViews = new View[]
                {
                    (_list=new ListBox<SetListEntry>()
                        {
                            MinWidth = 400, 
                            MinHeight = 300, 
                            MultiSelect=true,
                            FormatItem = (item) =>
                            {
                                // Songs show their formatted program number and name, breaks show
                                // their title between dashes, and any other entry type throws
                                // InvalidOperationException.
                                var song = item as SetListSong;
                                if (song != null)
                                {
                                    return string.Format("{0}: {1}", ProgramNumber.Format(song.ProgramNumber), song.Name);
                                }
                                var setListBreak = item as SetListBreak;
                                if (setListBreak != null)
                                {
                                    return string.Format("--- {0} ---", setListBreak.Title);
                                }
                                throw new System.InvalidOperationException();
                            }
                        }),
                    (_ignoreDuplicates = new CheckBox()
                    {
                        Text = Translation.T("Ignore songs already in the list set list"),
                        Checked = _ignoreDuplicatesDefault,
                        Click = LoadList,
                    }),
                    (_maintainPrograms = new CheckBox()
                    {
                        Text = Translation.T("Maintain program numbers"),
                        Checked = _maintainProgramsDefault,
                    }),
                    (okButtons = new OKCancelButtons()
                    {
                        MarginTop = 9,
                    }),
                }
            };

            // The All button is inserted before OK and Cancel; it selects every row and returns
            // focus to the list.
            okButtons.SubViews.Insert(0, new Button()
                {
                    Text = Translation.T("&All"),
                    Click = () =>
                    {
                        _list.SelectAll(true);
                        _list.TakeFocus();
                    },
                });

            // The list must be filled before SelectAll runs, so the dialog opens with every entry
            // selected.
            LoadList();

            _list.SelectAll(true);
            _list.TakeFocus();
        }

        /// <summary>
        /// Clears and refills the list without restoring any earlier selection, so toggling the
        /// duplicates checkbox leaves nothing selected.
        /// </summary>
        void LoadList()
        {
            _list.Items.Clear();
            if (_ignoreDuplicates.Checked)
            {
                // A source song counts as a duplicate when its SongFile matches that of any song
                // in the current set list; breaks are always kept.
                var songs = new HashSet<string>(CantabileApp.Instance.SetList.JustSongs.Select(x => x.SongFile));
                _list.Items.AddRange(_sourceSetList.Entries.Where(x => x is SetListBreak || !songs.Contains((x as SetListSong).SongFile)));
            }
            else
            {
                _list.Items.AddRange(_sourceSetList.Entries);
            }
        }

        protected override void OnOK()
        {
            // The remembered defaults change only here, on OK.
            _ignoreDuplicatesDefault = _ignoreDuplicates.Checked;
            _maintainProgramsDefault = _maintainPrograms.Checked;
            base.OnOK();
        }

        /// <summary>
        /// These statics are shared by every instance and both start true.
        /// </summary>
        static bool _ignoreDuplicatesDefault = true;
        static bool _maintainProgramsDefault = true;

        SetList _sourceSetList;

        ListBox<SetListEntry> _list;
        CheckBox _ignoreDuplicates;
        CheckBox _maintainPrograms;        

        /// <summary>
        /// Get the list of set list entries selected by the user
        /// </summary>
        public IEnumerable<SetListEntry> SelectedItems
        {
            get
            {
                return _list.SelectedItems;
            }
        }

        public bool MaintainPrograms
        {
            get
            {
                // The checkbox is read each time the property is accessed, not captured on OK.
                return _maintainPrograms.Checked;
            }
        }
    }
}
