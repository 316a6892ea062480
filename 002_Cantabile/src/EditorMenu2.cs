/*
 * Builds context menus for text editors and text fields. Every factory creates an EditorMenu2
 * around the caller's editor getter and fills it from the same CreateMenuBar template: Edit, View,
 * Format, Navigate, Select, Delete, Insert and several numbered menus. Each factory then adds its
 * own entries. The action, file and folder variants put one clicked item and a separator at the
 * top. The text-field variant appends an "Insert Token.." submenu. The file and folder handlers
 * read the editor through the menu's GetEditor at click time, so they act on whatever editor the
 * getter returns then.
 */
using System;
using Topten.GuiKit;

/// <summary>
/// Adds no state to EditorMenu; it only holds the static factories that compose menus from the
/// shared template.
/// </summary>
public class EditorMenu2 : EditorMenu
{
    /// <summary>
    /// The getter is handed straight to the base class, which later calls it through GetEditor, so
    /// it must still return a live editor whenever an item is clicked.
    /// </summary>
    public EditorMenu2(Func<TextEditor> getEditor)
        : base(getEditor)
    {
    }

    /// <summary>
    /// Returns the template menu with no extra items; a null title keeps whatever title the base
    /// class gives the menu.
    /// </summary>
    public static Menu CreateTitledMenu(Func<TextEditor> getEditor, string title)
    {
        var menu = new EditorMenu2(getEditor);
        // CreateMenuBar returns a new array on every call, so the items of this menu are never
        // shared with another menu.
        menu.InitItems = CreateMenuBar();
        if (title != null)
            menu.Title = title;
        return menu;
    }

    /// <summary>
    /// The save argument is the label of the first item, and clicking that item invokes callback
    /// with no arguments.
    /// </summary>
    public static Menu CreateActionMenu(string save, Action callback, Func<TextEditor> getEditor)
    {
        // The bar is set in the object initializer, before the inserts below, so the inserted
        // entries end up ahead of it in Items.
        var menu = new EditorMenu2(getEditor) { InitItems = CreateMenuBar() };
        // The Clicked lambda discards its argument and calls callback, which must not be null by
        // the time the item is clicked.
        menu.Items.Insert(0, new MenuItem(save, null)
        {
            Clicked = x => callback(),
        });
        // Index 1 places the separator directly under the action item inserted at index 0.
        menu.Items.Insert(1, new MenuSeparator());
        return menu;
    }

    /// <summary>
    /// When quote is true, a chosen file path that contains a space is wrapped in double quotes
    /// before it is inserted into the editor.
    /// </summary>
    public static Menu CreateInsertFileMenu(bool quote, Func<TextEditor> getEditor)
    {
        var menu = new EditorMenu2(getEditor);
        menu.InitItems = CreateMenuBar();
        // Clicking opens a file dialog; if the user cancels, the editor is left unchanged.
        menu.Items.Insert(0, new MenuItem(Localizer.Translate("Select File...", null), null)
        {
            Clicked = x =>
            {
                // The selection is captured before the dialog opens and restored afterwards, so
                // the replacement lands on the text that was selected when the item was clicked.
                var saved = menu.GetEditor().Selection;
                var dlg = new FileDialog();
                if (DialogHelpers.PromptForFile(dlg))
                {
                    string s = dlg.FileName;
                    // Example: C:\My Files\a.txt becomes "C:\My Files\a.txt" with quotes, while
                    // C:\Files\a.txt is inserted as it is; when quote is false no quotes are ever
                    // added.
                    if (quote && dlg.FileName.Contains(' '))
                        s = string.Format("\"{0}\"", s);

                    // Restoring the selection must come before ReplaceSelection, otherwise the
                    // path would replace whatever selection exists after the dialog closes.
                    menu.GetEditor().Selection = saved;
                    menu.GetEditor().ReplaceSelection(s);
                    // Focus is handed back to the editor so typing can continue right after the
                    // insertion.
                    menu.GetEditor().TakeFocus(false);
                }
            },
        });
        menu.Items.Insert(1, new MenuSeparator());
        return menu;
    }


    /// <summary>
    /// Works like the file menu, but it prompts for a folder, inserts dlg.Folder and never adds
    /// quotes.
    /// </summary>
    public static Menu CreateInsertFolderMenu(Func<TextField> getEditor)
    {
        var menu = new EditorMenu2(getEditor);
        menu.InitItems = CreateMenuBar();
        // The handler saves and restores the selection around the dialog in the same way as the
        // file menu.
        menu.Items.Insert(0, new MenuItem(Localizer.Translate("Select File...", null), null)
        {
            Clicked = x =>
            {
                var saved = menu.GetEditor().Selection;
                var dlg = new FileDialog();
                // PromptFolderDialog returning false means the dialog was dismissed without a
                // choice, and nothing is inserted.
                if (DialogHelpers.PromptFolderDialog(dlg))
                {
                    // The saved selection is set again first, so the folder path replaces the text
                    // that was selected before the dialog opened.
                    menu.GetEditor().Selection = saved;
                    menu.GetEditor().ReplaceSelection(dlg.Folder);
                    menu.GetEditor().TakeFocus(false);
                }
            }
        });
        // The separator keeps the folder item apart from the template menus that follow it.
        menu.Items.Insert(1, new MenuSeparator());
        return menu;
    }

    /// <summary>
    /// Unlike the other factories, this one appends its extra submenu after the template menus
    /// instead of inserting at the top.
    /// </summary>
    public static Menu CreateTextFieldMenu(Func<TextField> getEditor)
    {
        var menu = new EditorMenu2(getEditor);
        menu.InitItems = CreateMenuBar();
        // Each token item pairs a literal token pattern with a translated description of what the
        // token prints or runs.
        menu.Items.Add(new Menu(Localizer.Translate("Insert Token..", null))
        {
            InitItems = new MenuBase[]
            {
                new TemplateMenuItem("$(command-name)", Localizer.Translate("Execute a command", null)),
                new TemplateMenuItem("$(controller-name)", Localizer.Translate("Print content from a label or other object", null)),
                new TemplateMenuItem("$(var-NAME)", Localizer.Translate("Print constants or macro variable content", null)),
                new TemplateMenuItem("$(!lua-expression)", Localizer.Translate("Print the result of any lua expression", null)),
                new TemplateMenuItem("$(def-NAME)", Localizer.Translate("Print results from localDefinitions.def file", null)),
            },
        });
        return menu;
    }

    /// <summary>
    /// Builds a fresh array of ten top-level menus each time it is called, so callers may add to or
    /// remove from the result without affecting other menus.
    /// </summary>
    public static MenuBase[] CreateMenuBar()
    {
        // Top-level order is Edit, View, Format, Navigate, Select, Menu 6, Menu 7, Delete, Menu 9,
        // Insert; separators inside each menu group related commands.
        return new MenuBase[]
        {
            // Edit menu
            new Menu(Localizer.Translate("Edit", null)) {
                // Every leaf is a TemplateMenuItem named by a command string; some also pass a
                // bool or a translated description to the constructor.
                InitItems = new MenuBase[]
                {
                    new TemplateMenuItem("TextEditor.Undo"),
                    new TemplateMenuItem("TextEditor.Redo"),
                    new TemplateMenuItem("TextEditor.CopyAll"),
                    new MenuSeparator(),
                    new TemplateMenuItem("Cut"),
                    new TemplateMenuItem("Paste"),
                    new TemplateMenuItem("TextEditor.Delete"),
                    new MenuSeparator(),
                    new TemplateMenuItem("TextEditor.SelectAll"),
                    new TemplateMenuItem("TextEditor.SelectLine"),
                    new TemplateMenuItem("TextEditor.SelectWord"),
                    new TemplateMenuItem("TextEditor.SelectPath"),
                    new TemplateMenuItem("TextEditor.SelectBlock"),
                    new MenuSeparator(),
                    new TemplateMenuItem("TextEditor.ConvertLineEndings"),
                    new TemplateMenuItem("TextEditor.ShowFind"),
                    new TemplateMenuItem("TextEditor.ShowReplace"),
                },
            },

            // View menu
            new Menu(Localizer.Translate("View", null)) {
                InitItems = new MenuBase[]
                {
                    new TemplateMenuItem("TextEditor.ToggleWordWrap"),
                    new TemplateMenuItem("TextEditor.ToggleWhitespace"),
                    new TemplateMenuItem("TextEditor.ToggleTabs"),
                    new TemplateMenuItem("TextEditor.ToggleMargin"),
                    new TemplateMenuItem("TextEditor.ToggleStatusBar"),
                    new TemplateMenuItem("TextEditor.IncreaseZoom"),
                    new TemplateMenuItem("TextEditor.DecreaseZoom"),
                    new TemplateMenuItem("TextEditor.ResetZoom"),
                },
            },

            // Format menu
            new Menu(Localizer.Translate("Format", null)) {
                InitItems = new MenuBase[]
                {
                    new TemplateMenuItem("Indent"),
                    new TemplateMenuItem("Outdent"),
                    new TemplateMenuItem("LineComment"),
                    new TemplateMenuItem("RemoveLineComment"),
                    new TemplateMenuItem("LikelyComment"),
                    new MenuSeparator(),
                    new TemplateMenuItem("LikelyUncomment"),
                    new TemplateMenuItem("PrettyPrint"),
                    new TemplateMenuItem("Command3.8"),
                    new TemplateMenuItem("Command3.9"),
                },
            },

            // Navigate menu
            new Menu(Localizer.Translate("Navigate", null)) {
                InitItems = new MenuBase[]
                {
                    new TemplateMenuItem("PreviousLine"),
                    new TemplateMenuItem("NextLine"),
                    new TemplateMenuItem("PreviousPage"),
                    new TemplateMenuItem("NextPage"),
                    new TemplateMenuItem("BeginLine"),
                    new TemplateMenuItem("EndLine"),
                    new TemplateMenuItem("BeginDocument"),
                    new TemplateMenuItem("EndDocument"),
                    new TemplateMenuItem("PreviousWord"),
                    new TemplateMenuItem("NextWord"),
                    new TemplateMenuItem("Command4.11"),
                    new TemplateMenuItem("Command4.12"),
                },
            },

            // Select menu
            new Menu(Localizer.Translate("Select", null)) {
                InitItems = new MenuBase[]
                {
                    new TemplateMenuItem("SelectLeftOneChar"),
                    new TemplateMenuItem("SelectRightOneChar"),
                    new TemplateMenuItem("SelectUpOneLine"),
                    new TemplateMenuItem("SelectDownOneLine"),
                    new TemplateMenuItem("SelectPageUp"),
                    new TemplateMenuItem("SelectPageDown"),
                    new TemplateMenuItem("SelectBeginLine"),
                    new TemplateMenuItem("SelectEndLine"),
                    new TemplateMenuItem("SelectBeginDocument"),
                    new TemplateMenuItem("SelectEndDocument"),
                    new TemplateMenuItem("SelectPreviousWord"),
                    new TemplateMenuItem("SelectNextWord"),
                    new TemplateMenuItem("Command5.13"),
                    new TemplateMenuItem("Command5.14"),
                },
            },

            new Menu(Localizer.Translate("Menu 6", null)) {
                InitItems = new MenuBase[]
                {
                    new TemplateMenuItem("Command6.1", true),
                    new TemplateMenuItem("Command6.2", true),
                    new TemplateMenuItem("Command6.3", true),
                    new MenuSeparator(),
                    new TemplateMenuItem("Command6.4", Localizer.Translate("Description 6A", null)),
                    new TemplateMenuItem("Command6.5", Localizer.Translate("Description 6B", null)),
                    new MenuSeparator(),
                    new TemplateMenuItem("Command6.6", Localizer.Translate("Description 6C", null)),
                    new TemplateMenuItem("Command6.7", Localizer.Translate("Description 6C", null)),
                    new TemplateMenuItem("Command6.8", Localizer.Translate("Description 6D", null)),
                    new TemplateMenuItem("Command6.9", Localizer.Translate("Description 6D", null)),
                    new TemplateMenuItem("Command6.10", Localizer.Translate("Description 6E", null)),
                    new TemplateMenuItem("Command6.11", Localizer.Translate("Description 6F", null)),
                    new TemplateMenuItem("Command6.12", Localizer.Translate("Description 6G", null)),
                    new TemplateMenuItem("Command6.13", Localizer.Translate("Description 6G", null)),
                    new MenuSeparator(),
                    new TemplateMenuItem("Command6.14", Localizer.Translate("Description 6H", null)),
                    new TemplateMenuItem("Command6.15", Localizer.Translate("Description 6H", null)),
                    new TemplateMenuItem("Command6.16", Localizer.Translate("Description 6I", null)),
                    new TemplateMenuItem("Command6.17", Localizer.Translate("Description 6I", null)),
                },
            },

            new Menu(Localizer.Translate("Menu 7", null)) {
                InitItems = new MenuBase[]
                {
                    new TemplateMenuItem("Command7.1", true),
                    new TemplateMenuItem("Command7.2", true),
                    new MenuSeparator(),
                    new TemplateMenuItem("Command7.3", Localizer.Translate("Description 7A", null)),
                    new TemplateMenuItem("Command7.4", Localizer.Translate("Description 7A", null)),
                    new TemplateMenuItem("Command7.5", Localizer.Translate("Description 7B", null)),
                    new TemplateMenuItem("Command7.6", Localizer.Translate("Description 7B", null)),
                    new TemplateMenuItem("Command7.7", Localizer.Translate("Description 7C", null)),
                    new TemplateMenuItem("Command7.8", Localizer.Translate("Description 7D", null)),
                    new TemplateMenuItem("Command7.9", Localizer.Translate("Description 7E", null)),
                    new MenuSeparator(),
                    new TemplateMenuItem("Command7.10"),
                },
            },

            // Delete menu
            new Menu(Localizer.Translate("Delete", null)) {
                InitItems = new MenuBase[]
                {
                    new TemplateMenuItem("DeleteSelection", true),
                    new TemplateMenuItem("DeleteLine", true),
                    new TemplateMenuItem("DeleteLeftWord", true),
                    new TemplateMenuItem("DeleteRightWord", true),
                    new TemplateMenuItem("DeleteLeftChar", true),
                    new TemplateMenuItem("DeleteRightChar", true),
                    new TemplateMenuItem("DeleteToEndOfLine", true),
                    new TemplateMenuItem("DeleteToBeginningOfLine", true),
                    new TemplateMenuItem("DeleteTrailingWhitespace", true),
                    new TemplateMenuItem("DeleteTrailingEmptyLines", true),
                },
            },

            new Menu(Localizer.Translate("Menu 9", null)) {
                InitItems = new MenuBase[]
                {
                    new TemplateMenuItem("Command9.1"),
                    new MenuSeparator(),
                    new TemplateMenuItem("Command9.2"),
                    new TemplateMenuItem("Command9.3"),
                    new TemplateMenuItem("Command9.4"),
                    new MenuSeparator(),
                    new TemplateMenuItem("Command9.5"),
                    new TemplateMenuItem("Command9.6"),
                    new TemplateMenuItem("Command9.7"),
                    new TemplateMenuItem("Command9.8"),
                    new TemplateMenuItem("Command9.9"),
                },
            },

            // Insert menu
            new Menu(Localizer.Translate("Insert", null)) {
                InitItems = new MenuBase[]
                {
                    new TemplateMenuItem("InsertNewLine"),
                    new TemplateMenuItem("InsertTab"),
                },
            },
        };
    }
}
