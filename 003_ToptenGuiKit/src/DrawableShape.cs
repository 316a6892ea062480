using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;

namespace Topten.GuiKit;

/// <summary>
/// Base class for rendering shapes like rectangles and ellipses
/// </summary>
public abstract class DrawableShape : IDrawingContextDrawable
{
    /// <summary>
    /// Constructs a new shape
    /// </summary>
    public DrawableShape()
    {
    }

    /// <summary>
    /// Get or set the StrokeWidth for the outline of the shape.
    /// </summary>
    public double StrokeWidth
    {
        get;
        set;
    }

    /// <summary>
    /// Get or set whether the StrokeWidth should be scaled to fit the bounds
    /// </summary>
    public bool ScaleStrokeWidth
    {
        get;
        set;
    }

    /// <summary>
    /// Get or set whether to inset the bounds rectangle by half the stroke width
    /// </summary>
    /// <remarks>
    /// The default behaviour of MaUI is to allow the rendered shape to overdraw the allocated
    /// bounds so that the stroke is half inside and half outside the allocated bounds. But
    /// that can mess with any nearby drawables, preventing perfect gap filling. This option
    /// allows the shape to fit inside the bounds.
    /// </remarks>
    public bool InsetByStrokeWidth
    {
        get;
        set;
    } = true;

    /// <summary>
    /// Get or set the color of the outline stroke around the shape.
    /// </summary>
    public Color StrokeColor
    {
        get;
        set;
    }

    /// <summary>
    /// Get or set the color fill inside the shape
    /// </summary>
    public Color FillColor
    {
        get;
        set;
    }

    /// <summary>
    /// Optionally fill the shape with gradient colors
    /// </summary>
    public Dictionary<double, Color> GradientStops
    {
        get;
        set;
    }

    /// <summary>
    /// Get or set the gradient kind to use when drawing the gradient
    /// </summary>
    /// <remarks>
    /// Only used when GradientStops has a value
    /// </remarks>
    public GradientKind GradientKind
    {
        get;
        set;
    }

    /// <summary>
    /// Get or set the center of the radial gradient
    /// </summary>
    /// <remarks>
    /// The vector x & y values are taken from 0 to 1, where (0, 0) is the top, left and (1, 1) is the bottom, right
    /// Only used if Gradient is Radial
    /// </remarks>
    public Vector RadialGradientCenter
    {
        get; 
        set;
    } = new Vector(0.5, 0.5);

    /// <summary>
    /// Get or set the radius of the radial gradient
    /// </summary>
    /// <remarks>
    /// The value is expressed as a fraction of the minimum dimension of the shape's bounds.
    /// Only used if Gradient is Radial.
    /// </remarks>
    public double RadialGradientRadius
    {
        get;
        set;
    } = 0.5;

    /// <summary>
    /// Get or set the size of the crosshatch pattern
    /// </summary>
    /// <remarks>
    /// Set to zero (default) if a crosshatch is not required.
    /// </remarks>
    public double CrossHatchSize
    {
        get; 
        set;
    }

    /// <summary>
    /// Get or set the color of the crosshatch
    /// </summary>
    /// <remarks>
    /// Generally alpha somewhere between 0xe0 and 0x80 works nice.
    /// </remarks>
    public Color CrossHatchColor
    {
        get;
        set;
    } = Color.Clear;

    /// <summary>
    /// Get or set the angle for the crosshatch
    /// </summary>
    /// <remarks>
    /// Expressed in degrees, clockwise.
    /// Vertical crosshatch = 45 degrees.
    /// Horizontal crosshatch = 135 degrees (or -45).
    /// </remarks>
    public double CrossHatchAngle
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the shadow offset
    /// </summary>
    public Vector ShadowOffset
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the shadow blur radius
    /// </summary>
    public Vector ShadowSigma
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the shadow color
    /// </summary>
    public Color ShadowColor
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets whether to scale the shadow offset and radius
    /// </summary>
    public bool ScaleShadow
    {
        get;
        set;
    }

    /// <summary>
    /// Get or set the gravity indicating where the shape sits in the drawing bounds
    /// </summary>
    /// <remarks>
    /// Only used when MaintainAspectRatio is true.
    /// </remarks>
    public Gravity Gravity { get; set; } = Gravity.GoldenMean;

    /// <summary>
    /// Get or set the bounds of the shape
    /// </summary>
    /// <remarks>
    /// When set to Rectangle.Empty (default), the shape will be scaled
    /// to fill the whole of the drawing area. Otherwise the bounds 
    /// should describe a rectangle inside the default bounds
    /// (0,0,width,height) that the shape will be drawn into.
    /// </remarks>
    public Rectangle Bounds
    {
        get;
        set;
    }

    /// <summary>
    /// Gets the current bounds of the shape
    /// </summary>
    public Rectangle GetBounds()
    {
        if (Bounds.IsEmpty)
            return GetTightBounds();
        return Bounds;
    }

    /// <summary>
    /// Indicates whether the shape should be resized to maintain its original aspect ratio
    /// </summary>
    public bool MaintainAspectRatio
    {
        get;
        set;
    }

    /// <summary>
    /// Returns the natural extent of the shape's geometry, used as the source bounds when Bounds is
    /// empty.
    /// </summary>
    protected abstract Rectangle GetTightBounds();

    /// <summary>
    /// Options for sizing a shape to the drawing context rect
    /// </summary>
    protected struct PathOptions
    {
        /// <summary>
        /// The source bounds of the path
        /// </summary>
        public Rectangle SourceBounds;

        /// <summary>
        /// The target bounds onto which the path is resized
        /// </summary>
        public Rectangle TargetBounds;

        /// <summary>
        /// The scale factor from source bounds to target bounds
        /// </summary>
        public double Scale;

        /// <summary>
        /// Maps a source coordinate linearly into the target rect. For example, source left 0 and
        /// width 10, target left 100 and width 50: x=4 maps to 100 + 50*4/10 = 120. A zero-width
        /// source gives a division by zero.
        /// </summary>
        public double MapXCoord(double x) => TargetBounds.Left + TargetBounds.Width * (x - SourceBounds.Left) / SourceBounds.Width;
        public double MapYCoord(double y) => TargetBounds.Top + TargetBounds.Height * (y - SourceBounds.Top) / SourceBounds.Height;

        /// <summary>
        /// Scales a length without the offset, so it suits widths, sizes and shadow offsets rather
        /// than positions.
        /// </summary>
        public double MapWidth(double width) => TargetBounds.Width * width / SourceBounds.Width;
        public double MapHeight(double height) => TargetBounds.Height * height / SourceBounds.Height;

        public Rectangle Map(Rectangle r) => new (MapXCoord(r.Left), MapYCoord(r.Top), MapWidth(r.Width), MapHeight(r.Height));
    }

    /// <summary>
    /// Implementations build the path in target coordinates using opts, and may adjust opts through
    /// the ref.
    /// </summary>
    protected abstract SkiaSharp.SKPath CreatePath(ref PathOptions opts);

    void IDrawingContextDrawable.Draw(DrawingContext context, Rectangle r, DrawableOptions options)
    {
        // Keeps the uninset rect, because the redraw region must cover the whole allocated area
        // even after r is inset.
        var outerBounds = r;

        var hasStroke = StrokeColor.A != 0 && StrokeWidth > 0;
        // With ScaleStrokeWidth the final stroke width is only known after the scale is computed,
        // so no inset happens here.
        if (hasStroke && InsetByStrokeWidth && !ScaleStrokeWidth)
        {
            // Inset the dest by half the stroke width
            r = r.Inflate(-StrokeWidth / 2, -StrokeWidth / 2);
        }

        // Apply vector group bounds if specified
        PathOptions opts = new PathOptions();
        // Group vector bounds let several shapes share one source space, so they stay aligned when
        // scaled into the same rect.
        if (options.GroupVectorBounds.IsEmpty)
        {
            opts.SourceBounds = GetBounds();
        }
        else
        {
            opts.SourceBounds = options.GroupVectorBounds;
        }

        // Work out the target bounds
        if (MaintainAspectRatio)
        {
            // Uses the smaller axis ratio so the shape fits inside r. For example, a 10x20 source
            // in a 100x100 rect gives scale 5, so the target is 50x100 placed by Gravity.
            var scale = Math.Min(
                            r.Width / opts.SourceBounds.Width,
                            r.Height / opts.SourceBounds.Height
                            );
            opts.TargetBounds = r.ApplyGravity(opts.SourceBounds.Size * scale, Gravity);
        }
        else
        {
            opts.TargetBounds = r;
        }
        // Without aspect ratio the axes scale differently, and the smaller factor is used for
        // stroke width and bounds growth.
        opts.Scale = Math.Min(
                        opts.TargetBounds.Width / opts.SourceBounds.Width,
                        opts.TargetBounds.Height / opts.SourceBounds.Height
        );

        // Calculate a bounding box for optimization
        var boundsOpt = outerBounds;
        // Grows the redraw region so a blurred shadow is not clipped. The shadow offset is not
        // added here.
        if (ShadowColor.A != 0)
            boundsOpt = boundsOpt.Inflate(ShadowSigma.X, ShadowSigma.Y);
        // A stroke that is not inset spills half its width past the bounds, so the region grows by
        // half the scaled width.
        if ((hasStroke && !InsetByStrokeWidth) || ScaleStrokeWidth)
        {
            var inflate = StrokeWidth * opts.Scale / 2;
            boundsOpt = boundsOpt.Inflate(inflate, inflate);
        }

        // Increase the bounds to ensure pixels affected by anti-aliasing get included at edge
        boundsOpt = boundsOpt.Inflate(1, 1);

        using (var canvas = context.GetCanvas(boundsOpt))
        {
            // Generate the core path
            var path = CreatePath(ref opts);

            // Draw the fill (and shadow)
            SkiaSharp.SKPaint? fillPaint = null;
            // A gradient alone is enough to fill, even when FillColor is fully transparent.
            if (FillColor.A != 0 || GradientStops != null)
            {
                // Fill paint
                fillPaint = new SkiaSharp.SKPaint
                {
                    Style = SkiaSharp.SKPaintStyle.Fill,
                    Color = FillColor.ToSK(),
                    IsAntialias = !hasStroke
                };

                if (GradientKind != GradientKind.None && GradientStops != null)
                {
                    // Gradient geometry comes from the path's actual extent, not from the target
                    // rect.
                    path.GetTightBounds(out var bounds);

                    // White paint colour lets the shader's colours show unmodulated.
                    fillPaint.Color = Color.White.ToSK();
                    var builder = new GradientBuilder();
                    builder.Add(GradientStops);

                    // A horizontal gradient runs left to right along the top edge, and a vertical
                    // one runs top to bottom.
                    if (GradientKind == GradientKind.Vertical || GradientKind == GradientKind.Horizontal)
                    {
                        fillPaint.Shader = SkiaSharp.SKShader.CreateLinearGradient(
                             new SkiaSharp.SKPoint(bounds.Left, bounds.Top),
                             GradientKind == GradientKind.Horizontal ? new SkiaSharp.SKPoint(bounds.Right, bounds.Top) : new SkiaSharp.SKPoint(bounds.Left, bounds.Bottom),
                             builder.Stops.Select(x => x.Color.ToSK()).ToArray(),
                             builder.StopPositionsF,
                             SkiaSharp.SKShaderTileMode.Clamp
                             );
                    }
                    else
                    {
                        // Center and radius are fractions of the path bounds. For example, 0.5 of
                        // a 40x20 path gives radius 10.
                        fillPaint.Shader = SkiaSharp.SKShader.CreateRadialGradient(
                             new SkiaSharp.SKPoint((float)(bounds.Left + bounds.Width * RadialGradientCenter.X), (float)(bounds.Top + bounds.Height * RadialGradientCenter.Y)),
                             (float)(RadialGradientRadius * Math.Min(bounds.Width, bounds.Height)),
                             builder.Stops.Select(x => x.Color.ToSK()).ToArray(),
                             builder.StopPositionsF,
                             SkiaSharp.SKShaderTileMode.Clamp
                             );
                    }
                }

                // Apply shadow
                if (ShadowColor.A != 0)
                {
                    // A scaled shadow maps offset and sigma with the same factors as the path, so
                    // it tracks the shape's size.
                    if (ScaleShadow)
                    {
                        fillPaint.ImageFilter = SkiaSharp.SKImageFilter.CreateDropShadow(
                            (float)opts.MapWidth(ShadowOffset.X),
                            (float)opts.MapHeight(ShadowOffset.Y),
                            (float)opts.MapWidth(ShadowSigma.X),
                            (float)opts.MapHeight(ShadowSigma.Y),
                            ShadowColor.ToSK());
                    }
                    else
                    {
                        fillPaint.ImageFilter = SkiaSharp.SKImageFilter.CreateDropShadow(
                            (float)ShadowOffset.X,
                            (float)ShadowOffset.Y,
                            (float)ShadowSigma.X,
                            (float)ShadowSigma.Y,
                            ShadowColor.ToSK());
                    }
                }

                // Draw the fill
                canvas.Canvas.DrawPath(path, fillPaint);
            }

            // Draw the crosshatch
            if (CrossHatchSize > 0)
            {
                // The tile is CrossHatchSize tall in colour and CrossHatchSize tall in clear,
                // repeated to form stripes. The cast truncates fractional sizes.
                using var pattern = new SkiaSharp.SKBitmap(20, (int)CrossHatchSize * 2, false);
                using (var canvasPattern = new SkiaSharp.SKCanvas(pattern))
                {
                    canvasPattern.Clear(Color.Clear.ToSK());

                    using var paint = new SkiaSharp.SKPaint()
                    {
                        Color = CrossHatchColor.ToSK(),
                    };

                    canvasPattern.DrawRect(0, 0, 20, (float)CrossHatchSize, paint);
                }

                // The stripes are rotated, then anchored at the target's top-left so the pattern
                // moves with the shape.
                using var shader = pattern.ToShader(SkiaSharp.SKShaderTileMode.Repeat, SkiaSharp.SKShaderTileMode.Repeat,
                    SkiaSharp.SKMatrix.CreateRotationDegrees((float)CrossHatchAngle)
                    .PostConcat(SkiaSharp.SKMatrix.CreateTranslation((float)opts.TargetBounds.Left, (float)opts.TargetBounds.Top))
                    );
                using var patternPaint = new SkiaSharp.SKPaint()
                {
                    Shader = shader
                };
                // The crosshatch is drawn after the fill and before the stroke, so the stroke
                // stays on top.
                canvas.Canvas.DrawPath(path, patternPaint);
            }

            // Draw the stroke
            SkiaSharp.SKPaint? strokePaint = null;
            if (hasStroke)
            {
                // Create the paint
                strokePaint = new SkiaSharp.SKPaint()
                {
                    Style = SkiaSharp.SKPaintStyle.Stroke,
                    Color = StrokeColor.ToSK(),
                    StrokeWidth = (float)(StrokeWidth * (ScaleStrokeWidth ? opts.Scale : 1)),
                    IsAntialias = true,
                };

                // Draw the stroke
                canvas.Canvas.DrawPath(path, strokePaint);
            }
        }
    }

    /// <summary>
    /// Shapes have no intrinsic point size and always stretch to the rect they are given.
    /// </summary>
    Size? IDrawable.PointSize => null;
}
