using Topten.RichTextKit;

namespace Topten.GuiKit
{
    /// <summary>
    /// Represents a font that can be resolved to an actual font for rendering
    /// via ThemeManager.Resolve()
    /// </summary>
    public partial interface IFont
    {
        /// <summary>
        /// Gets the actual font, possibly resolving from a ThemeManager
        /// </summary>
        /// <returns></returns>
        Font GetFont();
    }



    /// <summary>
    /// Helper
    /// </summary>
    public static class IFontExtension
    {
	    /// <summary>
	    /// Resolve an IFont given a named style
	    /// </summary>
	    /// <param name="font">This</param>
	    /// <param name="state">The ControlState to be used for the resolution</param>
	    /// <returns>The actual font</returns>
	    public static Font Resolve(this IFont This, ControlState state)
        {
            // A null font falls back to the system default font.
            if (This == null)
                return SystemMetrics.DefaultFont;

            if (This is SelectFont selectFont)
                return selectFont.Resolve(state);
            else
                return This.GetFont();
        }

        /// <summary>
        /// Mirrors the drawable version: only state-sensitive fonts can need a redraw.
        /// </summary>
        public static bool DoesNeedRedraw(this IFont This, ControlState oldState, ControlState newState)
        {
            if (This is not IDrawableStateSensitive isss)
                return false;

            return isss.DoesNeedRedraw(oldState, newState);
        }
    }
}
