/*
 * Builds a text-less 22 by 22 button styled by the given theme class.
 */
using Topten.GuiKit;

public sealed class IconButton : Button
{
	public IconButton(string themeClass) : base(string.Empty)
	{
		ThemeClass = themeClass;
		Width = 22;
		Height = 22;
	}
}
