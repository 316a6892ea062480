/*
 * Builds a help menu for an editor: the constructor passes the editor factory to the base class
 * and fills InitItems with a fixed array of entries. Five template items sit in two groups split
 * by separators, followed by one plain item whose label is localized and whose click opens a fixed
 * address through the platform.
 */
using System;
using Topten.GuiKit;

public sealed class HelpMenu2 : EditorMenu
{
    public HelpMenu2(Func<TextEditor> factory) : base(factory)
    {
        InitItems = CreateItems();
    }

    static MenuBase[] CreateItems()
    {
        return new MenuBase[]
                {
                    new TemplateMenuItem(StringDecoder.GetString(1410056810), Localizer.Translate(StringDecoder.GetString(1410056816), null), true),
                    new TemplateMenuItem(StringDecoder.GetString(1410056837), Localizer.Translate(StringDecoder.GetString(1410056851), null), true),
                    new MenuSeparator(),
                    new TemplateMenuItem(StringDecoder.GetString(1410056866), Localizer.Translate(StringDecoder.GetString(1410056874), null), true),
                    new TemplateMenuItem(StringDecoder.GetString(1410056892), Localizer.Translate(StringDecoder.GetString(1410056907), null), true),
                    new TemplateMenuItem(StringDecoder.GetString(1410056927), Localizer.Translate(StringDecoder.GetString(1410056942), null), true),
                    new MenuSeparator(),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1410057486), null), null)
                    {
                        // Only this last entry gets a click handler here; it ignores its argument
                        // and just hands the decoded address to Platform.OpenURL.
                        Clicked = (v) =>
                        {
                            Platform.OpenURL(StringDecoder.GetString(1410056750));
                        }
                    }
                };
    }
}
