/*
 * Edits one show note: its text, alignment, font size, bold and fixed-pitch flags, background
 * image path and hidden flag. The constructor copies the note into the controls, restores the
 * editor's last window placement from MainWindow, and sets the text area's theme to match the
 * fixed-pitch box. On OK, ApplyEdits copies the controls back, either through the manager's
 * EditShowNote or directly when no manager is given. On every close the placement is stored back
 * on MainWindow for the next dialog to reuse.
 */
using Topten.GuiKit;

using Cantabile.ShowNotes;

namespace Cantabile.Dialogs
{
    class ShowNoteDialog : Dialog
    {
        public ShowNoteDialog(ShowNotesManager manager, ShowNote note) 
        {
            _manager = manager;
            _note = note;
            
            Title = Translation.T("Edit Show Note");
            Resizeable = true;
            MinimumSize = new Size(480, 350);

            // The "▶" button opens the variable menu for the text area. The lambda reads _text
            // when the menu is used, so the menu does not depend on the order in which the
            // controls are created. The font size field is limited to 10–100 and shows no decimals
            // ("N0").
            Content = new LinearLayout(LinearLayout.Orientation.Vertical)
            {
                Padding = new EdgeInsets(10),
                Spacing = 8,
                InitSubViews = new View[]
                {
                    new Label(Translation.T("&Text:")) { Width = new Length(-1, LengthUnitType.Relative) },
                    new LinearLayout(LinearLayout.Orientation.Horizontal)
                    {
                        Spacing = 5,
                        Width = new Length(-1, LengthUnitType.Relative),
                        Height = new Length(-1, LengthUnitType.Relative),
                        InitSubViews = new View[]
                        {
                            _text = new TextArea() 
                            {
                                Width = new Length(-1, LengthUnitType.Relative),
                                Height = new Length(-1, LengthUnitType.Relative),
                                Text = _note.Text,
                            },
                            new Button("▶")
                            {
                                GravityOverride = Topten.GuiKit.Gravity.TopLeft,
                                PopupMenu = VariableMenu.Create(() => _text),
                                PopupMenuAlignment = Topten.GuiKit.Gravity.TopRight,
                            },
                        }
                    },
                    new LinearLayout(LinearLayout.Orientation.Horizontal)
                    {
                        Gravity = Topten.GuiKit.Gravity.Top | Topten.GuiKit.Gravity.Left,
                        Spacing = 8,
                        Height = new Length(-2, LengthUnitType.Content),
                        InitSubViews = new View[]
                        {
                            new Label(Translation.T("Text &Alignment:")),
                            _textAlignment = new ComboBox<ShowNoteAlignment>()
                            {
                                FormatItem = (x) =>
                                {
                                    // Only the three listed alignments are loaded. The default
                                    // branch covers any other value by showing its enum name
                                    // without translation.
                                    switch (x)
                                    {
                                        case ShowNoteAlignment.Left: return Translation.T("Left");
                                        case ShowNoteAlignment.Right: return Translation.T("Right");
                                        case ShowNoteAlignment.Center: return Translation.T("Center");
                                        default: return x.ToString();
                                    }
                                },
                                LoadItems = new ShowNoteAlignment[] { ShowNoteAlignment.Left, ShowNoteAlignment.Center, ShowNoteAlignment.Right },
                                SelectedItem = _note.TextAlignment,
                            },

                            new Label(Translation.T("Text &Size:")),
                            _fontSize = new DoubleField()
                            {
                                MinValue = 10,
                                MaxValue = 100,
                                Format = "N0",
                                Value = _note.FontSize
                            },

                            _bold = new CheckBox(Translation.T("&Bold"))
                            {
                                Checked = _note.Bold,
                            },

                            _fixedPitch = new CheckBox(Translation.T("&Fixed Pitch"))
                            {
                                Checked = _note.FixedPitch,
                                Click = () => SetupTextAreaFont(),
                            },
                        }
                    },

                    new Label(Translation.T("Background &Image:")),
                    new LinearLayout(Topten.GuiKit.LinearLayout.Orientation.Horizontal)
                    {
                        Spacing = 8,
                        Height = new Length(-2, LengthUnitType.Content),
                        InitSubViews = new View[]
                        {
                            _image = new TextField()
                            {
                                Width = new Length(-1, LengthUnitType.Relative),
                                Text = _note.ImageFile
                            },
                            new Button(Translation.T("&Browse...")) 
                            { 
                                GravityOverride = Topten.GuiKit.Gravity.TopRight,
                                Click = OnBrowseImage 
                            },
                        }
                    },

                    _hidden = new CheckBox(Translation.T("&Hidden"))
                    {
                        Checked = _note.Hidden
                    },

                    new OKCancelButtons()
                }
            };

            // The saved placement is applied only when one exists. Otherwise the dialog keeps its
            // default size and position.
            if (MainWindow.Instance.ShowNotesEditorWindowPlacement != null)
            {
                Placement = MainWindow.Instance.ShowNotesEditorWindowPlacement;
            }

            // Runs once so the initial theme matches the note's FixedPitch. After that, the
            // checkbox's Click handler calls it again on each toggle.
            SetupTextAreaFont();
        }

        class FontThemeData
        {
            public Font Font = SystemMetrics.DefaultFont;
        }

        /// <summary>
        /// Changes only the text area's theme class, between fixed pitch and normal. The note
        /// itself is not touched until OK, so Cancel loses the preview with nothing to undo.
        /// </summary>
        void SetupTextAreaFont()
        {
            if (_fixedPitch.Checked)
            {
                _text.ThemeClass = "TextAreaFixedPitch";
            }
            else
            {
                _text.ThemeClass = "TextArea";
            }
        }

        /// <summary>
        /// Runs on Cancel as well as OK, so the window's size and position are remembered either
        /// way.
        /// </summary>
        protected override void OnWillClose()
        {
            MainWindow.Instance.ShowNotesEditorWindowPlacement = Placement;
            base.OnWillClose();
        }

        /// <summary>
        /// Copies every control back onto the note. It runs either directly or as the callback
        /// given to the manager.
        /// </summary>
        void ApplyEdits()
        {
            _note.ImageFile = _image.Text;
            _note.Text = _text.Text;
            _note.TextAlignment = _textAlignment.SelectedItem;
            // The double from the field is narrowed to float for FontSize.
            _note.FontSize = (float)_fontSize.Value;
            _note.Hidden = _hidden.Checked;
            _note.Bold = _bold.Checked;
            _note.FixedPitch = _fixedPitch.Checked;
        }

        protected override void OnOK() 
        {
            // With a manager, the change is made inside EditShowNote via the ApplyEdits callback.
            // Without one, the note is simply overwritten.
            if (_manager != null)
            {
                _manager.EditShowNote(_note, ApplyEdits);
            }
            else
            {
                ApplyEdits();
            }

            // The dialog is ended only after the edits have been applied.
            base.OnOK();
        }

        void OnBrowseImage() 
        {
            // The current path is passed as FileName, so the picker starts from the existing
            // image. The first filter combines PNG and JPEG.
            var f = new FileDialog()
            {
                LoadFileTypes = new string[] { 
                    Translation.T("Image Files"), "*.png;*.jpg;*.jpeg",
                    Translation.T("PNG Images"), "*.png",
                    Translation.T("JPEG Images"), "*.jpg;*.jpeg",
                    Translation.T("All Files"), "*.*" },
                FileName = _image.Text,
            };

            // Cancelling the picker leaves the path unchanged.
            if (!f.PromptOpen())
                return;

            _image.Text = f.FileName;
            // Focus returns to the path field, so the chosen value is visible and can be edited.
            _image.TakeFocus(false);
        }

        TextArea _text;
        TextField _image;
        CheckBox _hidden;
        ComboBox<ShowNoteAlignment> _textAlignment;
        DoubleField _fontSize;
        CheckBox _bold;
        CheckBox _fixedPitch;
        /// <summary>
        /// May be null, in which case OnOK edits the note directly.
        /// </summary>
        ShowNotesManager _manager;
        ShowNote _note;
    }
}
