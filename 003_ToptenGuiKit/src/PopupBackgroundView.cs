/*
 * Draws the popup's frame and places its single content view inside it, next to an anchor
 * rectangle supplied by the containing PopupWindow. Measurement reserves room for the content plus
 * padding, shadow and one pointer. Layout runs in a fixed order: it decides whether a pointer is
 * needed and on which edge, positions the content from the window's anchor and popup gravities,
 * and clamps that frame inside this view's bounds. It then shifts the frame to make room for the
 * pointer and rebuilds an SKPath outline. OnDraw paints that outline with shadow, fill and stroke,
 * and IPopupFramePadding.Contains hit-tests it.
 */
using SkiaSharp;
using System;
using Topten.GuiKit;

namespace Topten.GuiKit
{
    /// <summary>
    /// A visual element that forms the background area of a popup
    /// </summary>
    public class PopupBackgroundView : View, IPopupFramePadding
    {
        /// <summary>
        /// Holds the current content so that replacing it can detach the previous view from this
        /// one.
        /// </summary>
        private View _contentView;
        /// <summary>
        /// Outline in points, rebuilt on every layout pass that gets past the early returns and
        /// shared by OnDraw and Contains; null before the first such pass.
        /// </summary>
        SKPath _borderPath;

        /// <summary>
        /// Construct an instance of PopupBackgroundView
        /// </summary>
        public PopupBackgroundView()
        {
            // Size follows the measured content plus frame, as computed in OnMeasureContent.
            Width = DimMath.WrapContent;
            Height = DimMath.WrapContent;
            ThemeClass = "PopupBackground";
        }

        /// <summary>
        /// Gets or sets the content of the popup
        /// </summary>
        public View ContentView
        {
            get => _contentView;
            set
            {
                if (_contentView == value)
                    return;

                // The old view is removed before the new one is added, so at most one content
                // subview is held through this property.
                if (_contentView != null)
                    _contentView.RemoveFromSuperview();

                _contentView = value;

                // Null is accepted, which leaves the popup without content; layout then returns
                // early.
                if (ContentView != null)
                    SubViews.Add(_contentView);
            }
        }

        /// <summary>
        /// Filled by OnLoadTheme; measurement, layout, drawing and padding all read it.
        /// </summary>
        ThemeData _themeData;

        /// <summary>
        /// Measure the size of this popup
        /// </summary>
        /// <param name="dpi"></param>
        /// <param name="measureKind"></param>
        /// <param name="parentWidth"></param>
        /// <param name="parentHeight"></param>
        /// <returns></returns>
        protected override SizeI OnMeasureContent(ScaleFactor dpi, MeasureKind measureKind, int parentWidth, int parentHeight)
        {
            // The content is measured unconstrained, so any clamping to available space happens
            // later in OnLayoutSubviews.
            var size = _contentView.Measure(dpi, MeasureKind.Preferred, int.MaxValue, int.MaxValue);
            // The pointer is added once per axis because it sits on only one edge, while the
            // shadow is added on both sides.
            size.Width += dpi.ToPixels(_themeData.pointerSize);
            size.Height += dpi.ToPixels(_themeData.pointerSize);
            size.Width += dpi.ToPixels(_themeData.shadowSize) * 2;
            size.Height += dpi.ToPixels(_themeData.shadowSize) * 2;
            // With content 100x50 at scale 1 and default theme values, the result is 100+10+6+4 =
            // 120 by 50+10+6+4 = 70.
            size += dpi.TotalSize(_themeData.padding);
            return size;
        }


        /// <summary>
        /// Invalidate the size if the content changes
        /// </summary>
        protected override void OnLayoutContentChanged()
        {
            // Any change in content or geometry forces a new measure and layout, which also
            // rebuilds the border path.
            InvalidateLayout();
        }


        /// <summary>
        /// Invalidate the size if the geometry changes
        /// </summary>
        protected override void OnGeometryChanged(GeometryFlag flags)
        {
            InvalidateLayout();
        }


        /// <summary>
        /// Layout the content of this view
        /// </summary>
        protected override void OnLayoutSubviews()
        {
            // Ignore first layout pass
            if (VisibleBounds.Width < 1 || VisibleBounds.Height < 1)
                return;

            // Get the popup window
            if (ContainingWindow is not PopupWindow popup)
                return;

            // Check have content
            if (_contentView == null)
                return;

            // Convert the anchor rect to host coords
            Rectangle anchorRect = FromHost(popup.AnchorContainer.ConvertCoordsTo(popup, popup.AnchorRectangle));

            // If we're supporting pointers, check if pointer is required
            Gravity pointerGravity = Gravity.None;

            // A zero pointer size skips the pointer entirely, and pointerGravity stays None.
            if (_themeData.pointerSize > 0)
            {
                // Insetting by shadow plus corner radius keeps the pointer off the rounded corners
                // and out of the shadow.
                int inset = DpiContent.ToPixels(_themeData.shadowSize) + DpiContent.ToPixels(_themeData.cornerSize);
                var contentBounds = ContentBoundsPixels.ApplyInsets(inset, inset, inset, inset);
                var clip = DpiContent.ToPoints(contentBounds);

                // Each Intersect returns the overlap of the anchor and the usable area on one
                // axis, or (0,0) when they are disjoint.
                var yi = Intersect(anchorRect.Top, anchorRect.Bottom, clip.Top, clip.Bottom);
                var xi = Intersect(anchorRect.Left, anchorRect.Right, clip.Left, clip.Right);
                // An axis counts only when its overlap is longer than the pointer's full base of 2
                // × pointerSize.
                bool hasY = (yi.Item2 - yi.Item1) > _themeData.pointerSize * 2;
                bool hasX = (xi.Item2 - xi.Item1) > _themeData.pointerSize * 2;
                // Overlapping vertically but not horizontally means the popup lies beside the
                // anchor, so the pointer goes on the edge facing it: a popup whose centre is right
                // of the anchor gets a Left pointer.
                if (hasY && !hasX)
                {
                    // Need to horizontal adjust to avoid complet overlap
                    if (VisibleBounds.Center.X > anchorRect.Center.X)
                    {
                        // Push to right
                        pointerGravity = Gravity.Left;
                    }
                    else
                    {
                        // Push to left
                        pointerGravity = Gravity.Right;
                    }
                }
                // Overlapping horizontally only means the popup is above or below the anchor; a
                // popup centred below the anchor gets a Top pointer.
                if (hasX && !hasY)
                {
                    // Need to horizontal adjust to avoid complet overlap
                    if (VisibleBounds.Center.Y > anchorRect.Center.Y)
                    {
                        // Push to top
                        pointerGravity = Gravity.Top;
                    }
                    else
                    {
                        // Push to bottom
                        pointerGravity = Gravity.Bottom;
                    }
                }
            }

            // Work out the position of the client window...
            var size = _contentView.Measure(DpiContent, MeasureKind.Preferred, int.MaxValue, int.MaxValue);
            // The anchor gravity picks a point on the anchor rectangle, the offset is added, and
            // the popup gravity then places the content-sized frame relative to that point.
            var anchorRectInPixels = DpiContent.ToPixels(anchorRect);
            var anchorPoint = anchorRectInPixels.ApplyGravity(SizeI.Empty, popup.ResolvedAnchorPoint).TopLeft + DpiContent.ToPixels(popup.AnchorOffset);
            var finalFrame = new RectangleI(anchorPoint, SizeI.Empty).ApplyGravity(size, popup.ResolvedPopupPoint);

            // Sanity check!
            int padding = DpiContent.ToPixels(((IPopupFramePadding)this).GetPadding(DpiContent));
            // Limits are this view's content bounds shrunk on every side by the frame padding from
            // GetPadding.
            var limits = ContentBoundsPixels.ApplyInsets(padding, padding, padding, padding);

            // Fix up
            if (finalFrame.Width > limits.Width)
                finalFrame.Width = limits.Width;

            // Size is clamped first and Left/Top second, so the right and bottom shifts below
            // cannot push the frame past the left or top limit.
            if (finalFrame.Height > limits.Height)
                finalFrame.Height = limits.Height;

            if (finalFrame.Left < limits.Left)
                finalFrame.Left = limits.Left;

            if (finalFrame.Top < limits.Top)
                finalFrame.Top = limits.Top;

            // For example, with limits from 0 to 200 and a frame with Left 150 and Width 100,
            // Right is 250, so Left becomes 100.
            if (finalFrame.Right > limits.Right)
            {
                // Popup moves left
                finalFrame.Left -= finalFrame.Right - limits.Right;
            }
            if (finalFrame.Bottom > limits.Bottom)
            {
                // Popup is aligned bottom so moves up
                finalFrame.Top -= finalFrame.Bottom - limits.Bottom;
            }

            // Where is the pointer?
            var pointerPosition = VectorI.Zero;
            // Only the coordinate along the pointer's edge is set, because CreateBorderPath reads
            // only that one; the other stays zero.
            switch (pointerGravity)
            {
                case Gravity.Left:
                case Gravity.Right:
                    {
                        var intersection = Intersect(anchorRectInPixels.Top, anchorRectInPixels.Bottom, finalFrame.Top, finalFrame.Bottom);
                        // The pointer tip is centred on the overlap of the anchor and the clamped
                        // frame, for example (30+50)/2 = 40 for spans 10..50 and 30..80.
                        pointerPosition.Y = (int)((intersection.Item1 + intersection.Item2) / 2);
                        break;
                    }
                case Gravity.Top:
                case Gravity.Bottom:
                    {
                        var intersection = Intersect(anchorRectInPixels.Left, anchorRectInPixels.Right, finalFrame.Left, finalFrame.Right);
                        pointerPosition.X = (int)((intersection.Item1 + intersection.Item2) / 2);
                        break;
                    }
            }

            // Make room for the pointer
            switch (pointerGravity)
            {
                // A Left pointer pushes the content right by the pointer size so the triangle has
                // room outside the frame; the other cases mirror this.
                case Gravity.Left:
                    {
                        finalFrame.Left += DpiContent.ToPixels(_themeData.pointerSize);
                        break;
                    }
                case Gravity.Right:
                    {
                        finalFrame.Left -= DpiContent.ToPixels(_themeData.pointerSize);
                        break;
                    }
                case Gravity.Top:
                    {
                        finalFrame.Top += DpiContent.ToPixels(_themeData.pointerSize);
                        break;
                    }
                case Gravity.Bottom:
                    {
                        finalFrame.Top -= DpiContent.ToPixels(_themeData.pointerSize);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            // Store the popup rectangle
            RectangleI paddedFrame = finalFrame.ApplyInsets(
                -DpiContent.ToPixels(_themeData.padding.Left),
                -DpiContent.ToPixels(_themeData.padding.Top),
                -DpiContent.ToPixels(_themeData.padding.Right),
                -DpiContent.ToPixels(_themeData.padding.Bottom)
            );

            // The previous path is disposed before it is replaced.
            _borderPath?.Dispose();
            _borderPath = CreateBorderPath(DpiContent.ToPoints(paddedFrame).ToSK(), (float)_themeData.cornerSize, DpiContent.ToPoints(pointerPosition).ToSK(), (float)_themeData.pointerSize, pointerGravity);

            // The path is rebuilt even when the frame has collapsed, but the children are laid out
            // only into a non-empty frame.
            if (finalFrame.Width <= 0 || finalFrame.Height <= 0)
                return;

            foreach (var child in SubViews)
            {
                // Each subview fills the frame, and in practice the only subview is the content
                // view.
                child.Layout(finalFrame, Gravity.Fill);
            }
        }

        /// <summary>
        /// Called to draw the style of this popup
        /// </summary>
        protected override void OnDraw(DrawingContext ctx)
        {
            base.OnDraw(ctx);

            if (_borderPath == null)
                return;

            // The shadow pass fills the path with the shadow colour through a drop-shadow filter,
            // and it is skipped only when both the blur and the offset are zero.
            if (_themeData.shadowSize > 0 || _themeData.shadowOffset != Vector.Zero)
            {
                using var dropShadow = SKImageFilter.CreateDropShadow((float)_themeData.shadowOffset.X, (float)_themeData.shadowOffset.Y, (float)_themeData.shadowSize, (float)_themeData.shadowSize, _themeData.shadowColor.ToSK(), null);
                ctx.Canvas.DrawPath(_borderPath, new SKPaint() { Style = SKPaintStyle.Fill, Color = _themeData.shadowColor.ToSK(), ImageFilter = dropShadow });
            }
            // The fill, when visible, is drawn over the shadow, then the antialiased stroke is
            // drawn last on top.
            if (_themeData.fillColor.A != 0)
            {
                ctx.Canvas.DrawPath(_borderPath, new SKPaint() { Style = SKPaintStyle.Fill, Color = _themeData.fillColor.ToSK() });
            }
            if (_themeData.borderWidth > 0)
            {
                ctx.Canvas.DrawPath(_borderPath, new SKPaint() { Style = SKPaintStyle.Stroke, Color = _themeData.borderColor.ToSK(), StrokeWidth = (float)_themeData.borderWidth, IsAntialias = true });
            }
        }


        (double, double) Intersect(double a1, double a2, double b1, double b2)
        {
            // Touching ranges give a zero-length overlap, and disjoint ranges give (0,0), which
            // fails the length test in layout.
            if (a2 < b1 || a1 > b2)
                return (0, 0);
            return (Math.Max(a1, b1), Math.Min(a2, b2));
        }


        /// <summary>
        /// Walks the rectangle clockwise from just after the top-left corner and rounds each corner
        /// with ArcTo at cornerSize. On the chosen edge it inserts a triangle whose base is 2 ×
        /// pointerSize wide at the anchor coordinate and whose tip sticks pointerSize outward.
        /// </summary>
        static SKPath CreateBorderPath(SKRect rect, float cornerSize, SKPoint anchorPoint, float pointerSize, Gravity pointerEdge)
        {
            var path = new SKPath();

            path.MoveTo(rect.Left + cornerSize, rect.Top);

            if (pointerEdge == Gravity.Top)
            {
                path.LineTo(anchorPoint.X - pointerSize, rect.Top);
                path.LineTo(anchorPoint.X, rect.Top - pointerSize);
                path.LineTo(anchorPoint.X + pointerSize, rect.Top);
            }

            path.ArcTo(new SKPoint(rect.Right, rect.Top), new SKPoint(rect.Right, rect.Bottom), cornerSize);

            if (pointerEdge == Gravity.Right)
            {
                path.LineTo(rect.Right, anchorPoint.Y - pointerSize);
                path.LineTo(rect.Right + pointerSize, anchorPoint.Y);
                path.LineTo(rect.Right, anchorPoint.Y + pointerSize);
            }

            path.ArcTo(new SKPoint(rect.Right, rect.Bottom), new SKPoint(rect.Left, rect.Bottom), cornerSize);

            if (pointerEdge == Gravity.Bottom)
            {
                path.LineTo(anchorPoint.X + pointerSize, rect.Bottom);
                path.LineTo(anchorPoint.X, rect.Bottom + pointerSize);
                path.LineTo(anchorPoint.X - pointerSize, rect.Bottom);
            }

            path.ArcTo(new SKPoint(rect.Left, rect.Bottom), new SKPoint(rect.Left, rect.Top), cornerSize);

            if (pointerEdge == Gravity.Left)
            {
                path.LineTo(rect.Left, anchorPoint.Y + pointerSize);
                path.LineTo(rect.Left - pointerSize, anchorPoint.Y);
                path.LineTo(rect.Left, anchorPoint.Y - pointerSize);
            }

            path.ArcTo(new SKPoint(rect.Left, rect.Top), new SKPoint(rect.Left + cornerSize, rect.Top), cornerSize);

            // Closing the path lets it be filled and hit-tested as a single region.
            path.Close();
            return path;
        }

        /// <summary>
        /// Called by the popup to determin the padding between the anchor url and the
        /// edge of the screen (to avoid the popup getting clipped at the edge of the screen).
        /// </summary>
        /// <param name="dpi">The current scale for outter most view host that contains the popup</param>
        /// <returns>The minium distance to the screen as points</returns>
        double IPopupFramePadding.GetPadding(ScaleFactor dpi)
        {
            // The margin is the pointer, plus the larger padding total, plus the larger shadow
            // offset, plus the shadow on both sides, halved and increased by 1. With default
            // values at scale 1 that is (10+4+0+6)/2+1 = 11.
            return dpi.ToPoints(
                dpi.ToPixels(_themeData.pointerSize) +
                Math.Max(dpi.TotalWidth(_themeData.padding), dpi.TotalHeight(_themeData.padding)) +
                dpi.ToPixels(Math.Max(Math.Abs(_themeData.shadowOffset.X), Math.Abs(_themeData.shadowOffset.Y)))
                + dpi.ToPixels(_themeData.shadowSize) * 2
                ) / 2 + 1;
        }

        /// <summary>
        /// Called by the popup to hit test on the popup frame
        /// </summary>
        bool IPopupFramePadding.Contains(Vector pt)
        {
            // Until a border path exists, every point counts as inside the frame.
            if (_borderPath == null)
                return true;

            return _borderPath.Contains((float)pt.X, (float)pt.Y);
        }

        /// <summary>
        /// Called when the theme changes
        /// </summary>
        protected override void OnLoadTheme()
        {
            base.OnLoadTheme();
            // Missing theme values fall back to the field defaults in ThemeData below.
            _themeData = this.GetThemeClass<ThemeData>();
        }

        /// <summary>
        /// Sizes here are in points and are converted through the scale factor wherever pixels are
        /// needed.
        /// </summary>
        private class ThemeData
        {
            public Color borderColor = Color.Black;
            public double borderWidth = 1;
            public Color fillColor = Color.White;
            public Color shadowColor = new Color(0, 0, 0, 1f);
            public double shadowSize = 3;
            public Vector shadowOffset = Vector.Zero;
            public double cornerSize = 2;
            public double pointerSize = 10;
            public EdgeInsets padding = new EdgeInsets(2);
        }
    }
}
