/*
 * Edits the list of program numbers a binding cycles through, with an optional patch name file
 * that supplies bank and patch names. The constructor fills the list from the binding, either its
 * single TargetRangeMax or its TargetSequence. OnOK writes the list back and chooses between those
 * two forms by the row count. The program number field and the bank and patch combo boxes all
 * mirror the selected list row. The shared _inChange flag stops their change handlers from feeding
 * back into each other. Loading a patch file rebuilds the combos and refreshes the name column for
 * every row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Cantabile.Core;
using static Cantabile.Translation;

namespace Cantabile.Dialogs
{
    class BindingBankedProgramValueDialog : Dialog
    {
        /// <summary>
        /// The binding being edited; it is written only in OnOK, so Cancel leaves it untouched.
        /// </summary>
        Binding _binding;
        ListBox<int> _list;
        ComboBox<PatchNameList.Bank> _namedBank;
        ComboBox<PatchNameList.Patch> _namedPatch;
        ProgramNumberField _programNumber;
        /// <summary>
        /// Set while one handler pushes values into the other controls, so any re-entrant selection
        /// or text events return early instead of rewriting the row or looping.
        /// </summary>
        bool _inChange = false;
        Button _deleteButton, _moveUpButton, _moveDownButton;
        /// <summary>
        /// Stays null until a patch file has loaded; while null, the name column shows "-" and
        /// bank/patch syncing is skipped.
        /// </summary>
        PatchNameList _patchNameList;
        TextView _patchFileName;

        public BindingBankedProgramValueDialog(Binding binding)
        {
            _binding = binding;
            Title = T("Set Banked Program Number");
            Resizeable = true;

            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(10),
                Spacing = 8,

                InitSubViews = new View[]
                {
                    new Label(T("&Program Numbers: (entries will be cycled through, one at a time each time binding is invoked)")),

                    _list = new ListBox<int>()
                    {
                        Width = -1,
                        Height = -1,
                        MinHeight = 120,
                        MinWidth = 510,

                        Columns = new ColumnHeaders.Column[]
                        {
                            new ColumnHeaders.Column(T("Program"), 90),
                            new ColumnHeaders.Column(T("Name"), 390),
                        },

                        SelectionChanged = OnListSelectionChanged,
                        FormatSubItem = (item, i) =>
                        {
                            // Column 0 shows the formatted program number; every other column is
                            // the name looked up in the patch list.
                            if (i == 0)
                            {
                                return ProgramNumber.Format(item);
                            }

                            if (_patchNameList != null)
                            {
                                // Find yields a bank and patch pair, either of which can be null
                                // when the number is not in the file; a match shows as "Patch
                                // (Bank)".
                                var (b, p) = _patchNameList.Find(item);
                                if (b != null && p != null)
                                    return $"{p.Name} ({b.Name})";

                            }
                            return "-";
                        },
                    },

                    new LinearLayout(Orientation.Horizontal)
                    {
                        Height = -2,
                        Gravity = Gravity.Center,
                        Spacing = 5,

                        InitSubViews = new View[]
                        {
                            new Button(T("&Add")) { Click = OnAdd },
                            _deleteButton = new Button(T("&Delete")) { Click = OnDelete },
                            _moveUpButton = new Button("▲") { Click = OnMoveUp },
                            _moveDownButton = new Button("▼") { Click = OnMoveDown },
                        }
                    },

                    new GroupBox(T("Edit Selected Entry"))
                    {
                        Height = -2,
                        ContentView = new LinearLayout(Orientation.Vertical)
                        {
                            InitSubViews = new View[]
                            {
                                new GridLayout()
                                {
                                    RowSpacing = 5,
                                    ColumnSpacing = 8,
                                    Columns = new GridMetrics[]
                                    {
                                        new GridMetrics(-2, Gravity.CenterVertical, 1) { size = -2 },
                                        new GridMetrics(-2, Gravity.CenterVertical, 1) { size = -2 },
                                    },

                                    InitSubViews = new View[]
                                    {
                                        new Label(T("Program &Number:")),
                                        _programNumber = new ProgramNumberField()
                                        {
                                            TextChanged = OnProgramNumberChanged,
                                        },

                                        new Label(T("&Bank:")),
                                        _namedBank = new ComboBox<PatchNameList.Bank>()
                                        {
                                            FormatItem = x => x?.Name ?? T("<user>"),
                                            Width=280,
                                            SelectionChanged=OnSelectedBankChanged,
                                        },

                                        new Label(T("&Program:")),
                                        _namedPatch = new ComboBox<PatchNameList.Patch>()
                                        {
                                            FormatItem = x => x?.Name ?? T("<user>"),
                                            Width=280,
                                            SelectionChanged=OnSelectedPatchChanged,
                                        },
                                    }
                                }
                            }
                        }
                    },

                    new LinearLayout(Orientation.Horizontal)
                    {
                        Height = -2,
                        InitSubViews = new View[]
                        {
                            _patchFileName = new TextView(T("Patch File: -")) {Width=-1},
                            new Button(T("&Load...")) { Click=OnLoadPatchNameList },
                        }
                    },

                    new OKCancelButtons(Orientation.Horizontal),
                },
            };

            // Set current data
            if (_binding.TargetSequence == null)
            {
                // A binding with no sequence keeps its single program number in the float
                // TargetRangeMax, truncated to int here.
                _list.Items.Add((int)_binding.TargetRangeMax);
            }
            else
            {
                _list.Items.AddRange(_binding.TargetSequence.Select(x => (int)x));
            }
            _list.SelectedIndex = 0;
            EnableButtons();
            // The combos are reset to their single "<user>" entry before any patch file is loaded,
            // so they are valid even when the binding has no file.
            ResetPatchNameList();

            // A null file name only resets the combos; the list is loaded before the final sync so
            // bank and patch can be matched by name.
            LoadPatchNameList(_binding.PatchListFileName);

            // Called explicitly so the number field and combos show row 0, whether or not setting
            // SelectedIndex raised the event.
            OnListSelectionChanged();
        }

        protected override void OnOK()
        {
            _binding.PatchListFileName = _patchNameList?.FileName;

            // One row is stored as TargetRangeMax with no sequence, for example [5] gives 5; more
            // rows become a float sequence, for example [5, 9] gives {5, 9}, and TargetRangeMax is
            // left unchanged.
            if (_list.Items.Count == 0)
            {
                _binding.TargetRangeMax = 0;
                _binding.TargetSequence = null;
            }
            else if (_list.Items.Count == 1)
            {
                _binding.TargetRangeMax = _list.Items[0];
                _binding.TargetSequence = null;
            }
            else
            {
                _binding.TargetSequence = _list.Items.Select(x => (float)x).ToArray();
            }


            base.OnOK();
        }

        private void OnListSelectionChanged()
        {
            if (_list.SelectedIndex < 0)
                return;
            if (_inChange)
                return;

            _inChange = true;
            // If setting the value raises TextChanged, OnProgramNumberChanged sees _inChange and
            // returns, so the row is not rewritten with its own value.
            _programNumber.Value = _list.SelectedItem;
            SelectBankAndPatch(_list.SelectedItem);
            _inChange = false;
            EnableButtons();
        }

        private void OnProgramNumberChanged()
        {
            if (_list.SelectedIndex < 0)
                return;
            if (_inChange)
                return;

            _inChange = true;
            // Typing a number replaces the selected row in place, and the bank and patch combos
            // then follow the new number.
            _list.Items[_list.SelectedIndex] = _programNumber.Value;
            SelectBankAndPatch(_list.SelectedItem);
            _inChange = false;
        }

        private void SelectBankAndPatch(int programNumber)
        {
            if (_patchNameList == null)
                return;

            var (b, p) = _patchNameList.Find(programNumber);
            // The patch combo is only rebuilt when the bank actually differs, because
            // OnSelectedBankChanged clears the patch items and the selection.
            if (_namedBank.SelectedItem != b)
            {
                _namedBank.SelectedItem = b;
                OnSelectedBankChanged();
            }

            // A null patch (no match in the file) selects the leading "<user>" entry.
            _namedPatch.SelectedItem = p;
        }

        private void OnSelectedBankChanged()
        {
            var bank = _namedBank.SelectedItem;

            // The patch list always starts with a null entry, shown as "<user>", and that entry is
            // selected. Choosing a bank by hand therefore does not change the program number until
            // a patch is picked.
            _namedPatch.Items.Clear();
            _namedPatch.Items.Add(null);
            _namedPatch.SelectedItem = null;
            if (bank != null)
            {
                _namedPatch.Items.AddRange(bank.Patches);
            }
        }

        private void OnSelectedPatchChanged()
        {
            // Ignored while SelectBankAndPatch sets the combo, so a programmatic selection never
            // recomputes the number.
            if (_inChange)
                return;

            var bank = _namedBank.SelectedItem;
            var patch = _namedPatch.SelectedItem;
            if (bank != null && patch != null)
            {
                // The bank number fills the bits above the low seven and the patch number the low
                // seven, for example bank 2, patch 5 gives (2 << 7) | 5 = 261.
                _programNumber.Value = (bank.Number << 7) | patch.Number;
                // Called directly so the selected row and the combos pick up the new number.
                OnProgramNumberChanged();
            }
        }

        private void EnableButtons()
        {
            var sel = _list.SelectedIndex;
            var count = _list.Items.Count;
            // Delete needs at least two rows, so the button can never empty the list. Move up is
            // off on the first row and move down is off on the last.
            _deleteButton.Enabled = sel >= 0 && count > 1;
            _moveUpButton.Enabled = sel > 0;
            _moveDownButton.Enabled = sel >= 0 && sel + 1 < count;
        }

        private void OnAdd()
        {
            var sel = _list.SelectedIndex;
            // Add inserts a copy of the selected row just below it and selects the copy, for
            // example [3, 7] with row 0 selected becomes [3, 3, 7] with row 1 selected.
            if (sel < 0)
            {
                // With nothing selected, the last entry is duplicated; on an empty list the
                // number currently in the editor is added instead.
                _list.Items.Add(_list.Items.Count > 0 ? _list.Items[_list.Items.Count - 1] : _programNumber.Value);
                _list.SelectedIndex = _list.Items.Count - 1;
            }
            else
            {
                _list.Items.Insert(sel + 1, _list.Items[sel]);
                _list.SelectedIndex = sel + 1;
            }
            EnableButtons();
        }

        private void OnDelete()
        {
            var sel = _list.SelectedIndex;
            if (sel >= 0 && _list.Items.Count > 1)
            {
                _list.Items.RemoveAt(sel);
                // After removing the last row, sel equals the new count, which is one past the
                // end, so the selection moves to the new last row.
                if (sel <= _list.Items.Count)
                {
                    _list.SelectedIndex = Math.Min(sel, _list.Items.Count - 1);
                }
            }
            EnableButtons();
        }


        private void OnMoveUp()
        {
            var sel = _list.SelectedIndex;
            if (sel > 0)
            {
                // The buttons are re-evaluated after a move because the first/last-row limits
                // depend on the selection index.
                _list.Items.Move(sel, sel - 1);
            }
            EnableButtons();
        }

        private void OnMoveDown()
        {
            var sel = _list.SelectedIndex;
            if (sel >= 0 && sel + 1 < _list.Items.Count)
            {
                _list.Items.Move(sel, sel + 1);
            }
            EnableButtons();
        }


        private void ResetPatchNameList()
        {
            // Each combo is left with a single null "<user>" entry selected; _patchNameList itself
            // is not cleared here.
            _patchFileName.Text = T("Patch File: -");
            _namedBank.Items.Clear();
            _namedPatch.Items.Clear();
            _namedBank.Items.Add(null);
            _namedPatch.Items.Add(null);
            _namedBank.SelectedItem = null;
            _namedPatch.SelectedItem = null;
        }

        private void LoadPatchNameList(string filename)
        {
            try
            {
                ResetPatchNameList();

                if (filename == null)
                    return;

                // The file name is resolved against the application's resource folder; any
                // exception while loading or filling the combos is handled by the catch below.
                _patchNameList = PatchNameList.Load(CantabileApp.Instance.ResourceFolder, filename);
                _namedBank.Items.AddRange(_patchNameList.Banks);
                SelectBankAndPatch(_programNumber.Value);
                // Names in the list come from the patch file, so every row is redrawn after a new
                // file loads.
                _list.UpdateAllItems();
                _patchFileName.Text = $"Patch File: {System.IO.Path.GetFileName(_patchNameList.FileName)}";
            }
            catch (Exception ex)
            {
                // On failure the combos are reset and the error shows the file name with the
                // exception message.
                ResetPatchNameList();
                MessageBox.Error(string.Format(T("Failed to load patch list '{0}'\n\n{1}"), filename, ex.Message));
            }
        }

        private void OnLoadPatchNameList()
        {
            FileDialog dlg = new FileDialog()
            {
                LoadFileTypes = new string[]
                {
                    T("Patch Name Files"), "*.ins;*.reabank",
                    T("Cakewalk Instrument Files"), "*.ins",
                    T("Reaper Bank Files"), "*.reabank",
                    T("All Files"), "*.*",
                }
            };
            if (_patchNameList != null)
            {
                // The open dialog starts at the currently loaded file, if there is one.
                dlg.FileName = _patchNameList.FileName;
            }

            // Cancelling the open dialog keeps the current patch list as it is.
            if (!dlg.PromptOpen())
                return;

            LoadPatchNameList(dlg.FileName);
        }
    }
}
