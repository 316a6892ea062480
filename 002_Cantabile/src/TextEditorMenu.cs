using System;
using Topten.GuiKit;

/// <summary>
/// Sub-class of EditorMenu2 adding template menu items
/// </summary>
public sealed class TextEditorMenu : EditorMenu2
{
    public TextEditorMenu(Func<TextEditor> getTextEditor)
        : base(getTextEditor)
    {
        // The base menu bar is built first and the template items are then inserted ahead of it at
        // the top.
        InitItems = EditorMenu2.CreateMenuBar();
        Items.Insert(0, (new EditorMenu.TemplateMenuItem("Chord")));
        Items.Insert(1, (new EditorMenu.TemplateMenuItem("FretBoard")));
        Items.Insert(2, (new EditorMenu.TemplateMenuItem("Capo")));
        // The separator divides the three template items from the standard items.
        Items.Insert(3, (new MenuSeparator()));
    }

    /// <summary>
    /// Gets the text for a template menu item
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    protected override string GetItemText(EditorMenu.TemplateMenuItem item)
    {
        // The base item text is passed through FormatFunctionCalls before it is shown.
        return EditorMenu.FormatFunctionCalls(base.GetItemText(item));
    }
}
