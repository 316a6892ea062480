namespace Topten.GuiKit
{
    /// <summary>
    /// A simple colour interface (which _might_ be resolved via a ThemeManager)
    /// </summary>
    public partial interface IColor: IDrawable
    {
        /// <summary>
        /// Gets the color
        /// </summary>
        /// <returns></returns>
        Color GetColor();
    }


    /// <summary>
    /// Helper extensions for resolving IColors from ThemeManagers
    /// </summary>
    public static class IColorExtension
    {
	    /// <summary>
	    /// Resolve an IColor given a named style
	    /// </summary>
	    /// <param name="This">The color to resolve (if null, Black is used)</param>
	    /// <param name="state">The control state for the selection</param>
	    /// <returns>The actual color</returns>
	    public static Color Resolve(this IColor This, ControlState state)
        {
            // A null colour resolves to Black instead of throwing.
            if (This == null)
                return Color.Black;

			// Only a SelectColor depends on the state. Every other IColor ignores it.
			if (This is SelectColor select)
				return select.Resolve(state);
			else
				return This.GetColor();
        }
    }
}
