using System;
using System.Drawing;
using Topten.GuiKit.Primitives;

namespace Topten.GuiKit;

/// <summary>
/// Base class for all drawing contexts
/// </summary>
/// <remarks>
/// All drawing in MaUI takes place in a DrawingContext. This class defines the interface
/// for all drawing including transform operations, drawing text, images, drawables and 
/// other vector operations. Use the global <see cref="RichTextKit.TextPaintOptions"/> property
/// when deciding whether to enable Sub-Pixel AA when rendering text.
/// </remarks>
public abstract class DrawingContext : IDisposable
{
    /// <summary>
    /// Dispose this drawing context
    /// </summary>
    public virtual void Dispose()
	{
        // Handlers release context-specific native resources. Derived overrides must call the base
        // so the event fires.
        Disposed?.Invoke();
    }

    /// <summary>
    /// Event triggered when the drawing context is disposed.
    /// </summary>
    /// <remarks>
    /// Used to release drawing context specific resources not managed by
    /// SkiaSharp (ie: native GPU resources)
    /// </remarks>
    public event Action Disposed;

    /// <summary>
    /// Gets or sets the global Text Paint Options (Eg: for enabling sub pixel or full hinting rendering
    /// </summary>
    public RichTextKit.TextPaintOptions TextPaintOptions
    {
        get => _textPaintOptions;
        set => _textPaintOptions = value;
    }
    RichTextKit.TextPaintOptions _textPaintOptions = new RichTextKit.TextPaintOptions();

    /// <summary>
    /// Clip subsequent drawing to a rectangle
    /// </summary>
    /// <param name="rect">The rectangle to clip to</param>
    /// <remarks>
    /// The clip is reset on the next call to Restore().
    /// </remarks>
    public abstract void ClipRect(Rectangle rect);

    /// <summary>
    /// Scale the drawing
    /// </summary>
    /// <param name="scale">Scale multiplier</param>
    public abstract void Scale(double scale);

    /// <summary>
    /// Translate subsequent drawing by offset
    /// </summary>
    /// <param name="offset">The translation offset</param>
    public abstract void Translate(Vector offset);

    /// <summary>
    /// Apply an arbitrary affine transform to subsequent drawing
    /// </summary>
    /// <param name="affine">The affine transform</param>
    public abstract void Transform(Affine affine);

    /// <summary>
    /// Save the current transform state
    /// </summary>
    /// <remarks>
    /// When the current state is no longer required, call Restore()
    /// </remarks>
    public abstract void Save();

    /// <summary>
    /// Restore the drawing state
    /// </summary>
    /// <remarks>
    /// Restores the transform state and clip rectangle to the most recently
    /// saved state
    /// </remarks>
    public abstract void Restore();

    /// <summary>
    /// Gets the scale factor for the device pixel size
    /// </summary>
    public abstract ScaleFactor PixelScale { get; }

    /// <summary>
    /// Clear the whole back buffer to the specified color.
    /// </summary>
    /// <param name="color">The color to fill the back buffer with</param>
    /// <remarks>
    /// Called as part of the drawing process to ensure the back buffer 
    /// is empty ready for drawing.
    /// </remarks>
    public abstract void Clear(Color color);

    /// <summary>
    /// Fill a rectangle on the back buffer with a solid color
    /// </summary>
    /// <param name="rect">The rectangle to fill</param>
    /// <param name="color">The color to fill with</param>
    public abstract void FillRectangle(Rectangle rect, Color color);

    /// <summary>
    /// Fill a polygon with a solid color
    /// </summary>
    /// <param name="poly">The polygon to fill</param>
    /// <param name="color">The color fill with</param>
    public abstract void FillPolygon(Polygon poly, Color color);

    /// <summary>
    /// Fill a rectangle with a gradient
    /// </summary>
    /// <param name="rect">The rectangle to fill</param>
    /// <param name="colorA">The color for the top or left</param>
    /// <param name="colorB">The color for the bottom or right</param>
    /// <param name="vertical">True for top to bottom gradient, false for left to right</param>
    public abstract void FillGradient(Rectangle rect, Color colorA, Color colorB, bool vertical = true);

    /// <summary>
    /// Create an optimized bitmap suitable for future use in this drawing context.
    /// </summary>
    /// <param name="previous">A previous bitmap instance that can be re-used</param>
    /// <param name="width">The width of the required bitmap</param>
    /// <param name="height">The height of the required bitmap</param>
    /// <param name="scale">The scale factor for physical pixel size</param>
    /// <param name="clearContents">Indicates whether the bitmap should be cleared if it can be re-used</param>
    /// <returns>The created optimized bitmap</returns>
    /// <remarks>
    /// Allows a DrawingContext to create any backend specific state to achieve the fastest
    /// rendering times. Simply wraps and returns a SKBitmap unless overridden.
    ///
    /// If a previous is specified, a new bitmap should be created if the size of the previous
    /// instance doesn't match those specified.
    /// </remarks>
    public abstract BitmapBase CreateOptimizedBitmap(BitmapBase previous, double width, double height, double scale,
                                                     bool clearContents);

    /// <summary>
    /// Give the drawing context the opportunity to prepare the bitmap for fast drawing
    /// </summary>
    /// <param name="bitmap"></param>
    /// <remarks>
    /// Some drawing contexts may have limitations there the bitmap must have certain
    /// properties (eg: be in GPU heap memory, or have been processed for CoreAnimator's CALayer.Contents)
    /// this method allows the bitmap object to mutate itself just prior to drawing
    /// to ensure it has been converted optimally.
    /// </remarks>
    public abstract void PrepareBitmap(IBitmap bitmap);

    /// <summary>
    /// Draw a bitmap on the back buffer (specifying the destinaton transform)
    /// </summary>
    /// <param name="bitmapOrImage">The bitmap or image to render</param>
    /// <param name="rectSrc">Portion of the bitmap source to draw</param>
    /// <param name="transform">The transform to apply to the source rectangle</param>
    /// <param name="alpha">Optional opacity when drawing the bitmap (0..1)</param>
    public abstract void DrawBitmap(IBitmap bitmapOrImage, Rectangle rectSrc, Affine transform, float alpha = 1f);

    /// <summary>
    /// Draw a bitmap on the final composited bitmap (specifying the source and destination bounds)
    /// </summary>
    /// <param name="bitmapOrImage">The bitmap or image to render</param>
    /// <param name="rectDest">The target rectangle</param>
    /// <param name="rectSrc">Portion of the bitmap source to draw</param>
    /// <param name="alpha">Optional opacity when drawing the bitmap (0..1)</param>
    public abstract void DrawBitmap(IBitmap bitmapOrImage, Rectangle rectDest, Rectangle rectSrc, float alpha = 1f);

    /// <summary>
    /// Draw a 9-slice scaled bitmap on the final composite bitmap
    /// </summary>
    /// <param name="bitmapOrImage">The bitmap or image to render</param>
    /// <param name="rect">The target rectangle</param>
    /// <param name="fixedEdgesIn">Indicates the left, top, right, bottom edges of the bitmap that are fixed</param>
    /// <param name="alpha">Optional opacity when drawing the bitmap (0..1)</param>
    public abstract void DrawNineSlice(IBitmap bitmapOrImage, Rectangle rect, EdgeInsets fixedEdgesIn, float alpha = 1f);

    /// <summary>
    /// Draw text at a specific point
    /// </summary>
    /// <param name="text">The text to draw</param>
    /// <param name="point">The origin of the first line of text</param>
    /// <param name="font">The font to use to draw the text</param>
    /// <param name="color">The text foreground color.</param>
    public abstract void DrawText(string text, Vector point, Font font, Color color);

    /// <summary>
    /// Draw text into a specific region
    /// </summary>
    /// <param name="text">The text to draw</param>
    /// <param name="rect">The bounds into which the text will be drawn</param>
    /// <param name="font">The font to use to draw the text</param>
    /// <param name="color">The text foreground color.</param>
    /// <param name="align">An alignment for the text block within the rect. Vertical alignment is forced to top (after the first line is adjusted for descenders etc...) if the text is too big to fit within the bounds</param>
    /// <param name="maxLines">If non-zero, limits the output to this many lines, truncating any additional content</param>
    public abstract void DrawText(string text, Rectangle rect, Font font, Color color, Gravity align,
                                  int maxLines = 0, MnemonicTextStyle mnemonicStyle = MnemonicTextStyle.None);

    /// <summary>
    /// Rich-text overloads that draw already-styled text at an origin or within a rect.
    /// </summary>
    public abstract void DrawText(RichTextKit.RichString text, Vector point, Font font, Color color);

    /// <summary>
    /// Unlike the string overload, this one takes no mnemonic style.
    /// </summary>
    public abstract void DrawText(RichTextKit.RichString text, Rectangle rect, Font font, Color color,
                                  Gravity align,
                                  int maxLines = 0);

    /// <summary>
    /// Get a canvas for vector drawing into a region of this drawing context
    /// </summary>
    /// <param name="bounds">The region to be drawn into</param>
    /// <returns>A drawing canvas that must be disposed when drawing is finished</returns>
    public abstract DrawingCanvas GetCanvas(Rectangle bounds);

    /// <summary>
    /// Draw a MaUI drawable (eg: rectangle, circle, polygon) on this canvas
    /// </summary>
    /// <param name="drawable">The drawable</param>
    /// <param name="rect">The rectangle in which to draw it</param>
    public void DrawDrawable(IDrawable drawable, Rectangle rect)
    {
        // Uses default options, so state-sensitive drawables resolve against the default control
        // state.
        var options = new DrawableOptions();
        DrawDrawable(drawable, rect, options);
    }

    /// <summary>
    /// Draw a MaUI drawable (eg: rectangle, circle, polygon) on this canvas
    /// </summary>
    /// <param name="drawable">The drawable</param>
    /// <param name="rect">The rectangle in which to draw it</param>
    /// <param name="options">Optional parameters when drawing</param>
    public void DrawDrawable(IDrawable drawable, Rectangle rect, DrawableOptions options)
    {
        // Drawables that are neither context-drawable nor colours are silently skipped.
        switch (drawable)
        {
            case IDrawingContextDrawable dxD:
                dxD.Draw(this, rect, options);
                break;
            // A colour drawable fills the whole rect and ignores options.
            case IColor drawableColor:
                FillRectangle(rect, drawableColor.GetColor());
                break;
        }
    }

    /// <summary>
    /// Draw a MaUI drawable (eg: rectangle, circle, polygon) on this canvas
    /// </summary>
    /// <param name="drawable">The drawable</param>
    /// <param name="rect">The rectangle in which to draw it</param>
    /// <param name="state">The state of the control into which the drawable is being drawn</param>
    public void DrawDrawable(IDrawable drawable, Rectangle rect, ControlState state)
    {
        var options = new DrawableOptions()
        {
            ControlState = state
        };
        DrawDrawable(drawable, rect, options);
    }

    /// <summary>
    /// Draw a bitmap on the back buffer at a point
    /// </summary>
    /// <param name="bitmapOrImage">The bitmap or image to render</param>
    /// <param name="pointDest">The drawing position on the back buffer</param>
    /// <param name="alpha">Optional opacity when drawing the bitmap (0..1)</param>
    public void DrawBitmap(IBitmap bitmapOrImage, Vector pointDest, float alpha = 1f)
    {
        // Unlike the other overloads there is no null check, so a null bitmap throws here when
        // PointSize is read.
        DrawBitmap(bitmapOrImage, new Rectangle(pointDest, bitmapOrImage.PointSize), new Rectangle(Vector.Zero, bitmapOrImage.PointSize), alpha);
    }

    /// <summary>
    /// Draw a bitmap on the back buffer constrained to a rectangle
    /// </summary>
    /// <param name="bitmapOrImage">The bitmap or image to render</param>
    /// <param name="rectDest">The target rectangle</param>
    /// <param name="alpha">Optional opacity when drawing the bitmap (0..1)</param>
    public void DrawBitmap(IBitmap bitmapOrImage, Rectangle rectDest, float alpha = 1f)
    {
        if (bitmapOrImage == null)
            return;
        // The source is the whole bitmap in point units, not pixels.
        var rectSrc = new Rectangle(Vector.Zero, bitmapOrImage.PointSize);
        DrawBitmap(bitmapOrImage, rectDest, rectSrc, alpha);
    }

    /// <summary>
    /// Draw a bitmap on the back buffer with a transform
    /// </summary>
    /// <param name="bitmapOrImage">The bitmap or image to render</param>
    /// <param name="transform">The source to destination transform</param>
    /// <param name="alpha">Optional opacity when drawing the bitmap (0..1)</param>
    public void DrawBitmap(IBitmap bitmapOrImage, Affine transform, float alpha = 1f)
    {
        if (bitmapOrImage == null)
            return;
        var rectSrc = new Rectangle(Vector.Zero, bitmapOrImage.PointSize);
        DrawBitmap(bitmapOrImage, rectSrc, transform, alpha);
    }

    /// <summary>
    /// Draw a bitmap on the back buffer in a destination rectangle
    /// </summary>
    /// <param name="bitmapOrImage">The bitmap or image to render</param>
    /// <param name="rectDest">The destination rectangle</param>
    /// <param name="gravity">The gravity to apply when the dest rectangle is a different aspect ratio to the bitmap</param>
    /// <param name="alpha">Optional opacity when drawing the bitmap (0..1)</param>
    public void DrawBitmap(IBitmap bitmapOrImage, Rectangle rectDest, Gravity gravity, float alpha = 1f)
    {
        if (bitmapOrImage == null)
            return;
        var rectSrc = new Rectangle(Vector.Zero, bitmapOrImage.PointSize);
        // Gravity fits the bitmap's own size into rectDest to keep the aspect ratio, rather than
        // stretching it.
        DrawBitmap(bitmapOrImage, rectDest.ApplyGravity(rectSrc.Size, gravity), rectSrc, alpha);
    }

    /// <summary>
    /// Draw a bitmap on the back buffer in a destination rectangle
    /// </summary>
    /// <param name="bitmapOrImage">The bitmap or image to render</param>
    /// <param name="rectDest">The destination rectangle</param>
    /// <param name="rectSrc">The portion of the bitmap to draw from</param>
    /// <param name="gravity">The gravity to apply when the dest rectangle is a different aspect ratio to the bitmap</param>
    /// <param name="alpha">Optional opacity when drawing the bitmap (0..1)</param>
    public void DrawBitmap(IBitmap bitmapOrImage, Rectangle rectDest, Rectangle rectSrc, Gravity gravity, float alpha = 1f)
    {
        if (bitmapOrImage == null)
            return;
        // Gravity uses the size of the source region, so a cropped region keeps its own aspect
        // ratio.
        DrawBitmap(bitmapOrImage,
                   rectDest.ApplyGravity(rectSrc.Size, gravity),
                   rectSrc,
                   alpha);
    }

    /// <summary>
    /// Draw a rectangle representing a border around a target rectangle
    /// </summary>
    /// <param name="rectDest">The destination bounds of the border</param>
    /// <param name="thickness">The thickness of the border</param>
    /// <param name="color">The border color</param>
    /// <param name="edges">Indicate which edges of the rect should be present</param>
    public void DrawBorders(Rectangle rectDest, double thickness, Color color, EdgeMask edges)
    {
        // Each drawn edge shrinks rectDest. The order top, bottom, left, right means the top and
        // bottom bars span the full width, and the side bars only fill the remaining height, so
        // corners are not drawn twice.
        if (edges.HasFlag(EdgeMask.Top))
            {FillRectangle(rectDest.IntrudeTop(thickness), color);rectDest.SetTop(rectDest.Top + thickness);}
        if (edges.HasFlag(EdgeMask.Bottom))
            {FillRectangle(rectDest.IntrudeBottom(thickness), color);rectDest.Height -= thickness;}
        if (edges.HasFlag(EdgeMask.Left))
            {FillRectangle(rectDest.IntrudeLeft(thickness), color);rectDest.SetLeft(rectDest.Left + thickness);}
        if (edges.HasFlag(EdgeMask.Right))
            {FillRectangle(rectDest.IntrudeRight(thickness), color);rectDest.Width -= thickness;}
        // The centre lines use the rect left after the edges are removed. The offset is snapped to
        // the device pixel grid to keep thin lines crisp.
        if (edges.HasFlag(EdgeMask.VCenter))
            FillRectangle(
                new Rectangle(
                    (rectDest.Center.X - thickness / 2).Snap(PixelScale),
                    rectDest.Top,
                    thickness,
                    rectDest.Height),
                color);
        if (edges.HasFlag(EdgeMask.HCenter))
            FillRectangle(
                new Rectangle(
                    rectDest.Left,
                    (rectDest.Center.Y - thickness / 2).Snap(PixelScale),
                    rectDest.Width,
                    thickness),
                color);
    }

    /// <summary>
    /// Get the underlying SKCanvas for this drawing context (if supported)
    /// </summary>
    public virtual SkiaSharp.SKCanvas Canvas
    {
        get
        {
            // Subclasses that expose an SKCanvas must override this, because the base always
            // throws.
            throw new NotImplementedException("This implementation of DrawingContext doesn't support canvas drawing");
        }
    }

    /// <summary>
    /// Initialize fields managed by the DrawingContext base class
    /// </summary>
    private protected DrawingContext()
    {
    }
}
