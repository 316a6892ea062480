/*
 * Builds chains of bitmap filters in which each filter holds the one before it. Apply runs the
 * earlier filters first, then its own adjustment. Key joins every link into one string, so a
 * recolor over no earlier filter yields "//recolor:" plus the color value. Image uses this key to
 * tell its cached filtered bitmaps apart.
 */
namespace Topten.GuiKit
{
    abstract class ImageFilter
    {
        public ImageFilter(ImageFilter previous)
        {
            _previous = previous;
        }

        /// <summary>
        /// The chain's root contributes "/", and each later filter adds its own segment.
        /// </summary>
        public virtual string Key => _previous?.Key ?? "/";

        public virtual void Apply(Bitmap bitmap)
        {
            _previous?.Apply(bitmap);
        }

        private ImageFilter _previous;
    }

    class ImageFilterRecolor : ImageFilter
    {
        public ImageFilterRecolor(ImageFilter previous, uint color) : base(previous)
        {
            this._color = color;
        }

        private uint _color;
        
        public override string Key => $"{base.Key}/recolor:{_color}";

        public override void Apply(Bitmap bitmap)
        {
            base.Apply(bitmap);
            bitmap.Recolor(_color);
        }
    }
    class ImageFilterMulColor : ImageFilter
    {
        public ImageFilterMulColor(ImageFilter previous, uint color, float brighten) : base(previous)
        {
            _color = color;
            _brighten = brighten;
        }

        private uint _color;
        private float _brighten;

        public override string Key => $"{base.Key}/mulcolor:{_color},{_brighten}";

        public override void Apply(Bitmap bitmap)
        {
            base.Apply(bitmap);
            bitmap.Mulcolor(_color, _brighten);
        }
    }
}
