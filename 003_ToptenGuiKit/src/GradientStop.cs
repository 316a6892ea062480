using System.Linq;

namespace Topten.GuiKit
{
    /// <summary>
    /// Describes a single stop of a gradient
    /// </summary>
    public struct GradientStop
    {
        /// <summary>
        /// Initializes an instance of the GradientStop class
        /// </summary>
        /// <param name="position">The stop position</param>
        /// <param name="color">The color at this stop</param>
        public GradientStop(double position, Color color)
        {
            // Position is stored as given, with no clamping to the 0 to 1 range.
            Position = position;
            Color = color;
        }

        /// <summary>
        /// The position of this stop in the gradient (a number from 0 to 1)
        /// </summary>
        public double Position;
        /// <summary>
        /// The color of this stop
        /// </summary>
        public Color Color;
    }
}
