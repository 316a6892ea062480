namespace Topten.GuiKit
{
    /// <summary>
    /// A view that draws an image.
    /// </summary>
    /// <seealso cref="Image" />
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ImageView : View
    {
        private Image _image;
        private Gravity _imageGravity;
        private EdgeInsets _padding;
        private float _alpha = 1f;

        /// <summary>
        /// Creates a new ImageView
        /// </summary>
        /// <param name="resourceName">
        /// The name of the resource to be loaded and displayed.
        /// </param>
        /// <param name="contentGravity">
        /// A default alignment for the image. By default, the image
        /// will be positioned to the center of the view.
        /// </param>
        public ImageView(string resourceName = null, Gravity contentGravity = Gravity.Centre)
        {
            Width = DimMath.WrapContent;
            Height = DimMath.WrapContent;
            // An Image is built even when resourceName is null, so _image starts out non-null.
            _image = new Image(resourceName);
            _imageGravity = contentGravity;
            _alpha = 1.0f;
        }

        /// <summary>
        /// Gets or sets the image displayed in this view.
        /// </summary>
        /// <seealso cref="Image" />
        public Image Image
        {
            get => _image;
            set
            {
                if (_image != value)
                {
                    _image = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets a default alignment for the displayed image.
        /// By default, the image will be positioned to the center of the view.
        /// </summary>
        public Gravity ContentGravity
        {
            get => _imageGravity;
            set
            {
                if (_imageGravity != value)
                {
                    _imageGravity = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the opacity (ie: alpha channel) of the image.
        /// </summary>
        public float Alpha
        {
            get => _alpha;
            set
            {
                if (_alpha != value)
                {
                    _alpha = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets some padding to be applied to the image.
        /// </summary>
        public EdgeInsets Padding
        {
            get => _padding;
            set
            {
                if (_padding != value)
                {
                    _padding = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets a descriptive description for the displayed image.
        /// </summary>
        /// <remarks>
        /// This property is used to provide a description of the image to
        /// screen readers.  If the image represents some text, the alt text should
        /// contain the same text as the image in order to be accessible.
        /// </remarks>
        public string AltText { get; set; }

        /// <summary>
        /// Draws this view.
        /// </summary>
        /// <param name="ctx">A <see cref="DrawingContext"/> to be used for drawing.</param>
        protected override void OnDraw(DrawingContext ctx)
        {
            base.OnDraw(ctx);

            // The image is drawn inside the padding, aligned by the gravity, using the given
            // alpha.
            ctx.DrawBitmap(_image, VisibleBounds.ApplyInsets(_padding), _imageGravity, _alpha);
        }

        /// <summary>
        /// Measure a view
        /// </summary>
        /// <param name="dpi">The DPI of the canvas being measured to.</param>
        /// <param name="parentWidth">An upper bound width pixel measurement imposed by the parent</param>
        /// <param name="parentHeight">An upper bound height pixel measurement imposed by the parent</param>
        /// <returns>The required size of this view in pixels</returns>
        /// <remarks>
        /// If overriding <see cref="OnMeasure"/> you should call the base class implementation
        /// and then add any extra required space to the returned value.
        /// </remarks>
        protected override SizeI OnMeasureContent(ScaleFactor dpi, MeasureKind measureKind, int parentWidth, int parentHeight)
        {
            // The natural size is the image's point size converted to pixels, plus the padding.
            return dpi.ToPixels(_image.PointSize) + dpi.TotalSize(_padding);
        }

        /// <summary>
        /// Creates an <see cref="AutomationPeerView"/> for this control and all of it's child controls.
        /// </summary>
        /// <returns>The root <see cref="AutomationPeerView"/> for the control tree.</returns>
        protected override AutomationPeerView OnCreateAutomationPeer()
        {
            return new AutomationImageView(this);
        }

        /// <inheritdoc/>
        public override string OnGetClassName()
        {
            return "Image";
        }

        class AutomationImageView : AutomationPeerView<ImageView>
        {
            public AutomationImageView(ImageView owner) : base(owner)
            {
            }

            protected override AutomationControlType GetControlType() => AutomationControlType.Image;
            /// <summary>
            /// An explicit Name takes priority over the alt text.
            /// </summary>
            protected override string GetName() => Owner.Name ?? Owner.AltText;
            /// <summary>
            /// The image counts as content only when it has alt text, so purely decorative images
            /// are left out of the reader's content view.
            /// </summary>
            protected override bool GetIsContent() => !string.IsNullOrEmpty(Owner.AltText);
            protected override bool GetIsControl() => true;
        }
    }
}
