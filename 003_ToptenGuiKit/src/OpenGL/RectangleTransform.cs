using System;
using Topten.GuiKit.Primitives;

namespace Topten.GuiKit.OpenGL
{
    static class RectangleTransform
    {
        /// <summary>
        /// The bounds of a rectangle after a transform (the rectangle itself when the transform
        /// only scales and translates)
        /// </summary>
        public static Rectangle Transform(this Rectangle r, Affine transform)
        {
            var a = transform.Transform(new Vector(r.Left, r.Top));
            var b = transform.Transform(new Vector(r.Right, r.Top));
            var c = transform.Transform(new Vector(r.Left, r.Bottom));
            var d = transform.Transform(new Vector(r.Right, r.Bottom));
            return Rectangle.FromCoords(
                Math.Min(Math.Min(a.X, b.X), Math.Min(c.X, d.X)),
                Math.Min(Math.Min(a.Y, b.Y), Math.Min(c.Y, d.Y)),
                Math.Max(Math.Max(a.X, b.X), Math.Max(c.X, d.X)),
                Math.Max(Math.Max(a.Y, b.Y), Math.Max(c.Y, d.Y)));
        }
    }
}
