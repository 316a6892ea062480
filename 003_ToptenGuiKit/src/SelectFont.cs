using System.Collections.Generic;

namespace Topten.GuiKit
{
    /// <summary>
    /// An implementation of IFont that can be resolved via a ThemeManager.
    /// </summary>
    public class SelectFont : StyleSelector<Font>, IFont, IDrawableStateSensitive
    {
        /// <summary>
        /// Initializes a new instance of the SelectFont class
        /// </summary>
        public SelectFont()
        {
        }

        /// <summary>
        /// Initializes a new instance of the StyleSelector class
        /// </summary>
        /// <param name="options">A list of states and corresponding values to use for each state</param>
        public SelectFont(IEnumerable<Option> options) : base(options)
        {
        }

        Font IFont.GetFont()
        {
            // Without a control state, this resolves as the None state.
            return Resolve(ControlState.None);
        }

        bool IDrawableStateSensitive.DoesNeedRedraw(ControlState oldState, ControlState newState)
        {
            // A redraw is needed only when the two states resolve to different fonts.
            return Resolve(oldState) != Resolve(newState);
        }
    }
}
