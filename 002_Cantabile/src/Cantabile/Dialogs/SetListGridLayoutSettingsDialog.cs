/*
 * Edits the appearance settings of a set list grid: column count, font sizes and boldness for
 * section titles, songs, program numbers and overrides, lines per song, and layout direction. Each
 * public property reads or writes its control directly, so there is no separate copy of the
 * values. The caller sets them after construction and reads them back after closing. Every control
 * reports edits through OnSettingsChanged, which raises SettingsChanged, so a subscriber can react
 * while the dialog is still open. The override controls are hidden when the edition lacks
 * Feature.SetListStatusBar.
 */
using System;
using Cantabile.Gui;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
	class SetListGridLayoutSettingsDialog : Dialog
	{
		public SetListGridLayoutSettingsDialog()
		{
			Title = Translation.T("Set List Grid Layout");

			Content = new LinearLayout(Orientation.Vertical)
			{
                Padding = 10,
                Spacing = 5,

                InitSubViews =
                {
                    new GridLayout()
                    {
                        // Three wrap-content columns. The children below fill rows of three in
                        // order: a label or checkbox, a number field, then a bold checkbox or an
                        // empty View kept as filler. Font size fields are limited to 8 to 32. The
                        // layout direction combo spans two columns to finish its row. The three
                        // override cells share the same Gone test, so that row is hidden or shown
                        // whole.
                        Columns = GridMetrics.Repeat(3, SizeSpec.WrapContent),

                        ColumnSpacing = 5,
                        RowSpacing = 5,
                        Height = SizeSpec.WrapContent,

                        InitSubViews =
                        {
                            new Label(Translation.T("Number of &Columns:")),
                            _numberOfColumns = new ColumnsField()
                            {
                                MinValue = 0,
                                MaxValue = 12,
                                TextChanged = OnSettingsChanged
                            },
                            new View(),

                            new Label(Translation.T("Section &Title Font Size:")),
                            _sectionTitleFontSize = new IntegerField()
                            {
                                MinValue = 8,
                                MaxValue = 32,
                                TextChanged = OnSettingsChanged
                            },
                            _sectionTitleFontBold = new CheckBox("B&old")
                            {
                                Click = OnSettingsChanged
                            },
                            new Label(Translation.T("Song &Font Size:")),
                            _itemNameFontSize = new IntegerField()
                            {
                                MinValue = 8,
                                MaxValue = 32,
                                TextChanged = OnSettingsChanged
                            },
                            _itemNameFontBold = new CheckBox("&Bold")
                            {
                                Click = OnSettingsChanged
                            },
                            _showProgramNumbers = new CheckBox(Translation.T("&Show Program Numbers with Font Size:"))
                            {
                                Click = OnSettingsChanged
                            },
                            _programNumberFontSize = new IntegerField()
                            {
                                MinValue = 8,
                                MaxValue = 32,
                                TextChanged = OnSettingsChanged
                            },
                            _programNumberFontBold = new CheckBox("Bo&ld")
                            {
                                Click = OnSettingsChanged
                            },

                            _showOverrides = new CheckBox(Translation.T("S&how Tempo/Transpose overrides with Font Size:"))
                            {
                                Click = OnSettingsChanged,
                                Gone = !Edition.Has(Feature.SetListStatusBar),
                            },
                            _overridesFontSize = new IntegerField()
                            {
                                MinValue = 8,
                                MaxValue = 32,
                                TextChanged = OnSettingsChanged,
                                Gone = !Edition.Has(Feature.SetListStatusBar),
                            },
                            _overridesFontBold = new CheckBox("Bold")
                            {
                                Click = OnSettingsChanged,
                                Gone = !Edition.Has(Feature.SetListStatusBar),
                            },
                            new Label(Translation.T("&Lines Per Song:")),
                            _linesPerItem = new IntegerField()
                            {
                                MinValue = 1,
                                MaxValue = 6,
                                TextChanged = OnSettingsChanged
                            },
                            new View(),
                            new Label(Translation.T("Layout &Direction:")),
                            _layoutDirection = new ComboBox<GridLayoutDirection>()
                            {
                                ColumnSpan = 2,
                                FormatItem = x => x == GridLayoutDirection.AcrossThenDown ? Translation.T("Across then Down") : Translation.T("Down then Across"),
                                LoadItems = new GridLayoutDirection[]
                                {
                                    GridLayoutDirection.AcrossThenDown,
                                    GridLayoutDirection.DownThenAcross,
                                },
                                SelectionChanged = OnSettingsChanged,
                            },
                        }
                    },
                    new OKCancelButtons()
                }
			};
		}

        /// <summary>
        /// Raised for every text, click or selection change in the controls, before OK or Cancel is
        /// pressed, so a subscriber sees values as they are edited.
        /// </summary>
        public event Action SettingsChanged;

        void OnSettingsChanged()
        {
            // With no subscribers there is nothing to notify.
            if (SettingsChanged != null)
                SettingsChanged();
        }

        /// <summary>
        /// An integer field that treats 0 as Auto: it shows 0 as the translated word and parses
        /// that word back as 0.
        /// </summary>
        class ColumnsField : IntegerField
        {
            public override string OnFormat(int val)
            {
                if (val == 0)
                    return Translation.T("Auto");

                return val.ToString();
            }

            public override bool OnParse(string value, out int val)
            {
                // The comparison ignores letter case, so the translated word typed in any case
                // parses to 0.
                if (string.Compare(value, Translation.T("Auto"), true) == 0)
                {
                    val = 0;
                    return true;
                }

                // Any other text, including a literal 0, goes through the base integer parsing.
                return base.OnParse(value, out val);
            }
        }

        /// <summary>
        /// Declared as IntegerField but holds the ColumnsField created in the constructor, so the
        /// Auto formatting still applies through the overridden methods.
        /// </summary>
        IntegerField _numberOfColumns;

        /// <summary>
        /// The field limits this to 0 to 12; 0 means the column count is automatic and is shown as
        /// Auto.
        /// </summary>
        public int NumberOfColumns
        {
            get
            {
                return _numberOfColumns.Value;
            }
            set
            {
                _numberOfColumns.Value = value;
            }
        }

        IntegerField _sectionTitleFontSize;

        /// <summary>
        /// The field limits this to 8 to 32, the same range as the other font sizes.
        /// </summary>
        public int SectionTitleFontSize
        {
            get
            {
                return _sectionTitleFontSize.Value;
            }
            set
            {
                _sectionTitleFontSize.Value = value;
            }
        }

        CheckBox _sectionTitleFontBold;

        public bool SectionTitleFontBold
        {
            get
            {
                return _sectionTitleFontBold.Checked;
            }
            set
            {
                _sectionTitleFontBold.Checked = value;
            }
        }

        IntegerField _itemNameFontSize;

        public int ItemNameFontSize
        {
            get
            {
                return _itemNameFontSize.Value;
            }
            set
            {
                _itemNameFontSize.Value = value;
            }
        }

        CheckBox _itemNameFontBold;

        public bool ItemNameFontBold
        {
            get
            {
                return _itemNameFontBold.Checked;
            }
            set
            {
                _itemNameFontBold.Checked = value;
            }
        }

        CheckBox _showProgramNumbers;

        public bool ShowProgramNumbers
        {
            get
            {
                return _showProgramNumbers.Checked;
            }
            set
            {
                _showProgramNumbers.Checked = value;
            }
        }

        IntegerField _programNumberFontSize;

        public int ProgramNumberFontSize
        {
            get
            {
                return _programNumberFontSize.Value;
            }
            set
            {
                _programNumberFontSize.Value = value;
            }
        }

        CheckBox _programNumberFontBold;

        public bool ProgramNumberFontBold
        {
            get
            {
                return _programNumberFontBold.Checked;
            }
            set
            {
                _programNumberFontBold.Checked = value;
            }
        }

        CheckBox _showOverrides;

        /// <summary>
        /// The override checkbox and its size and bold controls keep their values even when hidden
        /// in an edition without Feature.SetListStatusBar, so these properties still read and write
        /// them.
        /// </summary>
        public bool ShowOverrides
        {
            get
            {
                return _showOverrides.Checked;
            }
            set
            {
                _showOverrides.Checked = value;
            }
        }

        IntegerField _overridesFontSize;

        public int OverridesFontSize
        {
            get
            {
                return _overridesFontSize.Value;
            }
            set
            {
                _overridesFontSize.Value = value;
            }
        }

        CheckBox _overridesFontBold;

        public bool OverridesFontBold
        {
            get
            {
                return _overridesFontBold.Checked;
            }
            set
            {
                _overridesFontBold.Checked = value;
            }
        }

        IntegerField _linesPerItem;

        /// <summary>
        /// The field limits this to 1 to 6 lines.
        /// </summary>
        public int LinesPerItem
        {
            get
            {
                return _linesPerItem.Value;
            }
            set
            {
                _linesPerItem.Value = value;
            }
        }

        ComboBox<GridLayoutDirection> _layoutDirection;

        /// <summary>
        /// Gets and sets the combo selection. Only AcrossThenDown and DownThenAcross are loaded,
        /// and any value other than AcrossThenDown is labelled Down then Across.
        /// </summary>
        public GridLayoutDirection LayoutDirection
        {
            get
            {
                return _layoutDirection.SelectedItem;
            }
            set
            {
                _layoutDirection.SelectedItem = value;
            }
        }
    }
}
