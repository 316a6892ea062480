using System.Collections.Generic;

namespace Topten.GuiKit.Primitives
{
    /// <summary>
    /// An area made of rectangles
    /// </summary>
    public class Region
    {
        public List<Rectangle> Rectangles { get; } = new List<Rectangle>();
    }
}
