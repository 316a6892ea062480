/*
 * A resizable dialog for editing one show note: its text, alignment, font size, bold and
 * fixed-pitch flags, a file path with a browse button, and a flag to hide the note in performance
 * mode. The constructor builds the layout, fills each control from the note, and restores a window
 * placement saved on the main window. On OK the control values are copied back onto the note. When
 * a note list was supplied, that copy runs through the list's ModifyItem; otherwise it runs
 * directly. Closing saves the window placement for the next editor.
 */
using Cantabile.GUI.UndoSystem.SongEdits;
using Cantabile.Model;
using Cantabile.Services;
using Cantabile.ShowNotes;
using Topten.GuiKit;

internal sealed class NoteEditorWindow : Dialog
{
    TextArea textArea;
    TextField txtFilename;
    CheckBox chkHide;
    ComboBox<ShowNoteAlignment> cbAlign;
    DoubleField txtFontSize;
    CheckBox chkBold;
    CheckBox chkFixedPitch;
    /// <summary>
    /// May be null. In that case OnOK writes to the note directly instead of going through
    /// ModifyItem.
    /// </summary>
    INoteList controller;
    /// <summary>
    /// The note being edited. The dialog changes it only in OnOK, so Cancel leaves it untouched.
    /// </summary>
    ShowNote container;

    public NoteEditorWindow(INoteList controller, ShowNote container)
    {
        this.controller = controller;
        this.container = container;
        Title = Localizer.Translate(Strings.ShowNoteDialog_Title, null);
        Resizeable = true;
        MinimumSize = new Size(480, 350);

        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10),
            Spacing = 8,
            InitSubViews = new View[]
            {
                new Label(Localizer.Translate(Strings.Para_NoteText, null)) { Width = AutoSize.FillParent },
                new LinearLayout(Orientation.Horizontal)
                {
                    Spacing = 5,
                    Width = AutoSize.FillParent, Height = AutoSize.FillParent,
                    InitSubViews = new View[] 
                    {
                        textArea = new TextArea { Width = AutoSize.FillParent, Height = AutoSize.FillParent, Text = container.GetText() },
                        new Button(Strings.Button_Format)
                        {
                            GravityOverride = Gravity.CenterVertical,
                            PopupMenu = EditorMenu2.CreateTitledMenu(GetTextArea, null),
                            PopupMenuAlignment = Gravity.Right,
                        }
                    },
                },

                new LinearLayout(Orientation.Horizontal)
                {
                    Gravity = Gravity.Left | Gravity.Top,
                    Spacing = 8,
                    Height = AutoSize.WrapContent,
                    InitSubViews = new View[] 
                    {
                        new Label(Localizer.Translate(Strings.Para_TextAlignment, null)),
                        cbAlign = new ComboBox<ShowNoteAlignment>()
                        {
                            FormatItem = (a) => { 
                                // Gives each of the three listed alignments a translated label.
                                // Any other value falls back to the enum's own name.
                                switch (a)
                                {
                                    case ShowNoteAlignment.Left:
                                        return Localizer.Translate(Strings.DropMenu_Left, null);
                                    case ShowNoteAlignment.Right:
                                        return Localizer.Translate(Strings.DropMenu_Right, null);
                                    case ShowNoteAlignment.Center:
                                        return Localizer.Translate(Strings.DropMenu_Center, null);
                                }

                                return a.ToString();
                            },
                            LoadItems = [
                                ShowNoteAlignment.Left,
                                ShowNoteAlignment.Center,
                                ShowNoteAlignment.Right,
                            ],
                            SelectedItem = container.TextAlignment,
                        },
                        new Label(Localizer.Translate(Strings.Para_TextSize, null)),
                        txtFontSize = new DoubleField
                        {
                            MinValue = 10, MaxValue = 100, 
                            Format = Strings.Format_ShowNoteFontSize,
                            Value = container.FontSize,
                        },
                        chkBold = new CheckBox(Localizer.Translate(Strings.Checkbox_Bold, null)) { Checked = container.Bold },
                        chkFixedPitch = new CheckBox(Localizer.Translate(Strings.CheckBox_FixedPitch, null)) 
                        { 
                            Checked = container.FixedPitch,
                            Click = () => 
                            {
                                // Updates the text area's theme as soon as the box is clicked, so
                                // the font style shows before OK.
                                OnFixedPitchChanged();
                            },
                        },
                    }
                },

                new Label(Localizer.Translate(Strings.Para_AutoHideConditionExpression, null)),
                new LinearLayout(Orientation.Horizontal)
                {
                    Height = AutoSize.WrapContent,
                    Spacing = 8,
                    InitSubViews = new View[]
                    {
                        txtFilename = new TextField { Width = AutoSize.FillParent, Text = container.GetImageFile() },
                        new Button(Localizer.Translate(Strings.Button_Browse, null))
                        {
                            GravityOverride = Gravity.Right,
                            Click = BrowseFileName
                        }
                    }
                },
                chkHide = new CheckBox(Localizer.Translate(Strings.CheckBox_HideInPerformanceMode, null)) { Checked = container.Hidden },
                new OKCancelButtons(),
            }
        };

        // Placement is replaced only when an earlier close has stored one. On the first open the
        // dialog keeps its default placement.
        if (MainWindow2.Instance.ShowNotesEditorWindowPlacement != null)
            Placement = MainWindow2.Instance.ShowNotesEditorWindowPlacement;

        // Setting Checked in the initializer does not run the Click handler. This call makes the
        // text area's theme match the note's saved fixed-pitch setting from the start.
        OnFixedPitchChanged();
    }

    void OnFixedPitchChanged()
    {
        if (chkFixedPitch.Checked)
            textArea.ThemeClass = ThemeClasses.FixedPitchTextEditor;
        else
            textArea.ThemeClass = ThemeClasses.TextEditor;
    }

    protected override void OnWillClose()
    {
        // Stores the current size and position on the main window so the next editor opens the
        // same way.
        MainWindow2.Instance.ShowNotesEditorWindowPlacement = this.Placement;
        base.OnWillClose();
    }

    /// <summary>
    /// Writes every control value onto the note in one pass. The font size is cast to float because
    /// the field yields a double; its 10 to 100 range is enforced by the field itself. This method
    /// runs either directly or as the callback given to ModifyItem.
    /// </summary>
    void SetProperties()
    {
        container.SetImageFile(txtFilename.Text);
        container.SetText(textArea.Text);
        container.TextAlignment = cbAlign.SelectedItem;
        container.FontSize = (float)txtFontSize.Value;
        container.Hidden = chkHide.Checked;
        container.Bold = chkBold.Checked;
        container.FixedPitch = chkFixedPitch.Checked;
    }

    protected override void OnOK()
    {
        // With a list present, the list receives both the note and SetProperties, so the list
        // decides how the change is applied.
        if (controller != null)
        {
            // Setup and exec edit
            controller.ModifyItem(container, SetProperties);
        }
        else
        {
            SetProperties();
        }

        // Runs only after the note has been updated, so whatever the base class does on OK sees
        // the new values.
        base.OnOK();
    }

    /// <summary>
    /// Opens a file dialog that starts at the path currently in the field. If the prompt is
    /// cancelled, the field keeps its old text.
    /// </summary>
    void BrowseFileName()
    {
        var dlg = new FileDialog();
        // Entries alternate between a translated description and its semicolon-separated patterns,
        // giving four filters: images, HTML, plain text and presentation files.
        dlg.LoadFileTypes = [
            Localizer.Translate(Strings.FilterString_Image, null),
            "*.gif;*.png;*.jpg;*.jpeg;*.bmp",
            Localizer.Translate(Strings.FilterString_HTMLDocument, null),
            "*.htm;*.html",
            Localizer.Translate(Strings.FilterString_Text, null),
            "*.txt",
            Localizer.Translate(Strings.FilterString_PowerPointProjection, null),
            "*.ppsx;*.ppsm;*.pps",
        ];        
        dlg.FileName = txtFilename.Text;

        if (!DialogHelpers.PromptForFile(dlg))
            return;

        txtFilename.Text = dlg.FileName;
        // Moves focus back to the path field once a file has been chosen.
        txtFilename.TakeFocus(false);
    }

    /// <summary>
    /// Passed as a delegate to the Format button's menu, which gets the text area through this
    /// method when it needs one.
    /// </summary>
    TextEditor GetTextArea()
    {
        return textArea;
    }

}
