using SkiaSharp;

namespace Topten.GuiKit
{
    /// <summary>
    /// A shape given as SVG path data, scaled from its own bounds into the rectangle
    /// </summary>
    public class DrawablePath : DrawableShape
    {
        string _data;
        SKPath _path;

        /// <summary>
        /// SVG path data (eg: "M0,0 L10,0 L5,10 Z")
        /// </summary>
        public string Data
        {
            get => _data;
            set
            {
                _data = value;
                _path = value == null ? null : SKPath.ParseSvgPathData(value);
            }
        }

        protected override Rectangle GetTightBounds()
        {
            if (_path == null || !_path.GetTightBounds(out var bounds))
                return new Rectangle(0, 0, 1, 1);
            return bounds.ToGK();
        }

        protected override SKPath CreatePath(ref PathOptions opts)
        {
            var path = new SKPath();
            if (_path == null)
                return path;

            // Map the source bounds onto the target
            var src = opts.SourceBounds;
            var dst = opts.TargetBounds;
            var matrix = SKMatrix.CreateTranslation(-(float)src.Left, -(float)src.Top)
                .PostConcat(SKMatrix.CreateScale((float)(dst.Width / src.Width), (float)(dst.Height / src.Height)))
                .PostConcat(SKMatrix.CreateTranslation((float)dst.Left, (float)dst.Top));
            path.AddPath(_path, ref matrix);
            return path;
        }
    }
}
