using System.Collections.Generic;

namespace Topten.GuiKit
{
    /// <summary>
    /// Represents an IColor that can be resolved via a ThemeManager
    /// </summary>
    public class SelectColor : StyleSelector<Color>, IColor, IDrawableStateSensitive, IDrawingContextDrawable
    {
        /// <summary>
        /// Initializes an instance of the SelectColor class
        /// </summary>
        public SelectColor() { }

        /// <summary>
        /// Initializes a new instance of the SelectColor class
        /// </summary>
        /// <param name="options">A collection of state options and the images to be applied to them</param>
        public SelectColor(IEnumerable<Option> options) : base(options)
        {
        }

        /// <summary>
        /// Initializes a new instance of the SelectColor class
        /// </summary>
        /// <param name="normal">Color to use when in normal state</param>
        /// <param name="pressed">Color to use when pressed</param>
        /// <param name="selected">Color to use when selected</param>
        /// <param name="checked">Color to use when checked</param>
        /// <param name="focused">Color to use when focused</param>
        public SelectColor(Color? normal=null, Color? pressed=null, Color? selected=null, Color? @checked=null, Color? focused=null)
        {
            // Options are added in a fixed order. Assuming the first matching option wins, pressed
            // takes priority and normal is the fallback.
            if (pressed != null)
                Add(ControlState.Pressed, ControlState.Pressed, pressed.Value);
            // Selected only matches while the container also has focus.
            if (selected != null)
                Add(ControlState.Selected | ControlState.ContainerFocused, ControlState.Selected | ControlState.ContainerFocused, selected.Value);
            if (@checked != null)
                Add(ControlState.Checked, ControlState.Checked, @checked.Value);
            // Focused also requires ContainerFocused.
            if (focused != null)
                Add(ControlState.Focused | ControlState.ContainerFocused, ControlState.Focused | ControlState.ContainerFocused, focused.Value);
            if (normal != null)
                Add(ControlState.None, ControlState.None, normal.Value);
        }

        /// <summary>
        /// Without a control state, this resolves as the None state.
        /// </summary>
        Color IColor.GetColor()
        {
            return Resolve(ControlState.None);
        }


        Size? IDrawable.PointSize => null;

        public void Draw(DrawingContext context, Rectangle r, DrawableOptions options)
        {
            // Fills with the colour for the current state, ignoring the alpha in options.
            context.FillRectangle(r, Resolve(options.ControlState));
        }

        bool IDrawableStateSensitive.DoesNeedRedraw(ControlState oldState, ControlState newState)
        {
            // A redraw is needed only when the two states resolve to different colours.
            return Resolve(oldState) != Resolve(newState);
        }
    }
}
