/*
 * An options page for editing a working copy of the main window's external tool list. OnDidLoad
 * fills a list box with a Json.Clone of each entry in MainWindow2.Instance.ExternalTools.
 * Selecting a row first writes the form back into the previously shown entry and then loads the
 * newly selected one. _currentTool tracks which entry the form fields currently belong to.
 * ApplyChanges flushes the form and replaces the main window's list with the list box items, in
 * their displayed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Topten.JsonKit;
using Topten.GuiKit;

class ExtraOptionsPageTwo : OptionsPage
{
    public ExtraOptionsPageTwo() : base(Localizer.Translate("External Tools", null))
    {
    }

    public override View CreateLayout()
    {
        // Builds the whole form: the tool list with New, Delete, Move Up and Move Down buttons,
        // then rows of labelled fields and checkboxes for the selected tool. The fields are stored
        // in members for LoadCurrentTool and ApplyCurrentTool to use.
        var panes = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(20, -5, 10, 10),
            Spacing = 7,
            InitSubViews =
            {
                new OffsetLabel(Localizer.Translate("External Tools", null)),
                new LinearLayout(Orientation.Horizontal)
                {
                    Height=AutoSize.FillParent, Weight=1, Spacing=10,
                    InitSubViews = 
                    {
                        (_toolsList=new ListBox<ToolMenuEntry>()
                        {
                            Width = AutoSize.FillParent, Height = AutoSize.FillParent, Weight = 1,
                            FormatItem = (t) => t.MenuText,
                            SelectionChanged = onListBoxSelectionChanged,
                        }),
                        new LinearLayout(Orientation.Vertical)
                        {
                            Gravity = Gravity.Top | Gravity.Left,
                            Width = AutoSize.WrapContent,
                            Spacing = 5,
                            InitSubViews = 
                            {
                                (_buttonAdd=new Button(Localizer.Translate("New", null)) { Click = OnAdd }),
                                new Button(Localizer.Translate("Delete", null)) { Click = OnDelete },
                                new LinearLayout(Orientation.Horizontal)
                                {
                                    Spacing = 5,
                                    InitSubViews = new View[] {
                                        (_buttonMoveUp=new Button("Move Up") { Width=AutoSize.FillParent, Click = OnMoveUp }),
                                        (_buttonMoveDown=new Button("Move Down") { Width=AutoSize.FillParent, Click = OnMoveDown }),
                                    }
                                }
                            }
                        }
                    }
                },
                new LinearLayout(Orientation.Horizontal)
                {
                    Height=AutoSize.WrapContent, Spacing=5, MarginTop = 10,
                    InitSubViews =
                    {
                        new Label(Localizer.Translate("Menu Text", null))
                        {
                            Width=90, 
                        },
                        (_editMenutext=new TextField() { Width = AutoSize.FillParent, TextChanged = MenuTextChanged}),
                    }
                },
                new LinearLayout(Orientation.Horizontal)
                {
                    Height=AutoSize.WrapContent, Spacing=5, 
                    InitSubViews =
                    {
                        new Label(Localizer.Translate("Command", null))
                        {
                            Width=90, 
                        },
                        (_editCommand=new TextField() { Width = AutoSize.FillParent }),
                        new Button("Browse...")
                        {
                            MinHeight = 22, Height=AutoSize.FillParent,
                            PopupMenu = EditorMenu2.CreateInsertFileMenu(true, GetCommand),
                            PopupMenuAlignment = Gravity.Bottom,
                        },
                    }
                },

                new LinearLayout(Orientation.Horizontal)
                {
                    Height=AutoSize.WrapContent, Spacing=5, 
                    InitSubViews =
                    {
                        new Label(Localizer.Translate("Arguments", null))
                        {
                            Width=90, 
                        },
                        (_editArguments=new TextField() { Width = AutoSize.FillParent }),
                        new Button("Browse...")
                        {
                            MinHeight = 22, Height=AutoSize.FillParent,
                            PopupMenu = EditorMenu2.CreateInsertFolderMenu(GetArguments),
                            PopupMenuAlignment = Gravity.Bottom,
                        },
                    }
                },

                new LinearLayout(Orientation.Vertical)
                {
                    Height=AutoSize.WrapContent,
                    InitSubViews =
                    {
                        new LinearLayout(Orientation.Horizontal)
                        {
                            // The caption is given width 90 so it lines up with the field labels
                            // in the rows above.
                            Height = AutoSize.WrapContent, Spacing = 5,
                            InitSubViews =
                            {
                                new TextView(Localizer.Translate("Visible when", null))
                                {
                                    // 90 for this caption plus the row's spacing of 5 gives the
                                    // left margin of 95 on the two checkboxes below, so they line
                                    // up with these checkboxes.
                                    Width = 90
                                },

                                (_showOnToolsMenu = new CheckBox(Localizer.Translate("Menu item is clicked", null))),
                                (_showOnMidiFiles = new CheckBox(Localizer.Translate("MIDI file is selected", null))),
                                (_showOnAudioFiles = new CheckBox(Localizer.Translate("Audio file is selected", null))),
                            }
                        },

                        (_promptBeforeExecute = new CheckBox(Localizer.Translate("Prompt before executing", null))
                        {
                            MarginLeft = 95
                        }),
                        (_runOnStartup = new CheckBox(Localizer.Translate("Run on startup", null))
                        {
                            MarginLeft = 95,
                        }),
                    }
                },

            }
        };

        return panes;
    }

    /// <summary>
    /// The order matters: _currentTool still refers to the previously selected entry, so the form
    /// is saved into it before LoadCurrentTool replaces the form. Reversing the calls would load
    /// the new entry and lose the previous entry's unsaved edits.
    /// </summary>
    void onListBoxSelectionChanged()
    {
        ApplyCurrentTool();
        LoadCurrentTool();
    }

    /// <summary>
    /// Writes the menu text through on each edit so the list row's label updates while typing, and
    /// UpdateItemAt redraws the selected row. The null check ignores text changes while no tool is
    /// loaded.
    /// </summary>
    void MenuTextChanged()
    {
        if (_currentTool!=null)
        {
            _currentTool.MenuText = _editMenutext.Text;
            _toolsList.UpdateItemAt(_toolsList.SelectedIndex);
        }
    }

    /// <summary>
    /// Passed as a delegate to the Browse popup menu so the menu can reach the command field.
    /// </summary>
    TextEditor GetCommand()
    {
        return _editCommand;
    }

    TextField GetArguments()
    {
        return _editArguments;
    }

    /// <summary>
    /// The entry whose values are currently shown in the form. It can differ from the list
    /// selection until LoadCurrentTool runs.
    /// </summary>
    ToolMenuEntry _currentTool = null;

    void LoadCurrentTool()
    {
        var tool = _toolsList.SelectedItem;
        _currentTool = tool;

        // Runs before the null return, so an empty selection disables and clears the editors.
        setView(tool != null);

        if (tool == null)
            return;

        _editMenutext.Text = tool.MenuText;
        _editCommand.Text = tool.Command;
        // The Arguments field shows the stored directory, and ApplyCurrentTool writes it back
        // through SetStoredDirectory.
        _editArguments.Text = tool.GetStoredDirectory();

        _showOnToolsMenu.Checked = tool.ShowInToolsMenu;
        _showOnMidiFiles.Checked = tool.ShowOnMidiFiles;
        _showOnAudioFiles.Checked = tool.ShowOnAudioFiles;

        _promptBeforeExecute.Checked = tool.PromptBeforeExecuting;
        _runOnStartup.Checked = tool.RunOnStartup;

        UpdateItemUI();
    }

    void setView(bool y)
    {
        // Toggles every view except the list box and its subviews, the New button, OffsetLabel
        // headings and layout containers, so New stays usable with an empty list. Move Up and Move
        // Down are also switched here; when enabling, LoadCurrentTool then corrects them through
        // UpdateItemUI.
        RootView.AllSubViews(false).Where(x => !_toolsList.IsSubviewOrSame(x) && x != _buttonAdd && !(x is OffsetLabel) && !(x is LayoutContainer)).ForEachItem(x => x.Enabled = y);
        if (!y)
        {
            // Clears every text field so values from the last tool are not left visible with
            // nothing selected.
            RootView.AllSubViews(false).OfType<TextField>().ForEachItem(x => x.Text = string.Empty);
        }
    }

    /// <summary>
    /// Copies every form field back into the entry the form was loaded from, and does nothing while
    /// no tool is loaded.
    /// </summary>
    void ApplyCurrentTool()
    {
        var tool = _currentTool;
        if (tool == null)
            return;

        tool.MenuText = _editMenutext.Text;
        tool.Command = _editCommand.Text;
        tool.SetStoredDirectory(_editArguments.Text);
        tool.ShowInToolsMenu = _showOnToolsMenu.Checked;
        tool.ShowOnMidiFiles = _showOnMidiFiles.Checked;
        tool.ShowOnAudioFiles = _showOnAudioFiles.Checked;

        tool.PromptBeforeExecuting = _promptBeforeExecute.Checked;
        tool.RunOnStartup = _runOnStartup.Checked;
    }


    void OnAdd()
    {
        _toolsList.Items.Add(new ToolMenuEntry()
        {
            MenuText = Localizer.Translate("(New Tool)", null),
        });
        // The selection is set to the new last row, and SelectionChanged is called directly so the
        // previous tool is saved and the new entry is loaded.
        _toolsList.SelectedIndex = _toolsList.Items.Count - 1;
        _toolsList.SelectionChanged();
    }

    void OnDelete()
    {
        int index = _toolsList.SelectedIndex;
        if (index >= 0)
        {
            _toolsList.Items.RemoveAt(index);
        }
        // Keeps the selection at the same position where possible. With 3 items, deleting index 2
        // leaves a count of 2, so index 1 is selected; deleting index 0 selects the next item at
        // 0. Deleting the only item gives -1, which leaves nothing selected. The ApplyCurrentTool
        // call inside SelectionChanged then writes into the removed entry.
        _toolsList.SelectedIndex = index < _toolsList.Items.Count ? index : _toolsList.Items.Count - 1;
        _toolsList.SelectionChanged();
    }

    void OnMoveUp()
    {
        // Index 0 cannot move up, and a SelectedIndex of -1 also fails this test.
        if (_toolsList.SelectedIndex > 0)
        {
            _toolsList.Items.Move(_toolsList.SelectedIndex, _toolsList.SelectedIndex - 1);
            UpdateItemUI();
        }
    }

    void OnMoveDown()
    {
        // The last row (SelectedIndex + 1 == Count) cannot move down.
        if (_toolsList.SelectedIndex + 1 < _toolsList.Items.Count)
        {
            _toolsList.Items.Move(_toolsList.SelectedIndex, _toolsList.SelectedIndex + 1);
            UpdateItemUI();
        }
    }

    /// <summary>
    /// Example: with 3 items and index 2 selected, Move Up is enabled but Move Down is not, because
    /// 3 &lt; 3 is false.
    /// </summary>
    void UpdateItemUI()
    {
        _buttonMoveUp.Enabled = (_toolsList.SelectedIndex > 0);
        _buttonMoveDown.Enabled = (_toolsList.SelectedIndex + 1 < _toolsList.Items.Count);
    }

    public override void OnDidLoad()
    {
        base.OnDidLoad();

        // The list box holds the Json.Clone results rather than the main window's own entries, so
        // edits stay on the page until ApplyChanges copies them back.
        _toolsList.Items.AddRange(MainWindow2.Instance.ExternalTools.Select(x => Json.Clone(x)));

        // LoadCurrentTool is called directly. If the list is empty and nothing ends up selected,
        // the editors are disabled.
        _toolsList.SelectedIndex = 0;
        LoadCurrentTool();
    }

    public override void ApplyChanges()
    {
        // The form is flushed first; otherwise edits to the tool currently shown would be missing
        // from the list. The main window's list then takes the list box order, so Move Up and Move
        // Down set the final tool order.
        ApplyCurrentTool();
        MainWindow2.Instance.ExternalTools.Clear();
        MainWindow2.Instance.ExternalTools.AddRange(_toolsList.Items);
    }

    ListBox<ToolMenuEntry> _toolsList;
    TextField _editMenutext;
    TextField _editCommand;
    TextField _editArguments;
    CheckBox _showOnToolsMenu;
    CheckBox _showOnMidiFiles;
    CheckBox _showOnAudioFiles;

    CheckBox _promptBeforeExecute;
    CheckBox _runOnStartup;

    /// <summary>
    /// Kept so setView can leave New enabled when no tool is selected.
    /// </summary>
    Button _buttonAdd;
    Button _buttonMoveUp;
    Button _buttonMoveDown;
}
