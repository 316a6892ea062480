/*
 * Draws a view tree into a DrawingContext, keeping a stack of pixel frames so each view is clipped
 * against its ancestors and skipped when it is off-screen or not dirty. RenderView chooses per
 * view whether to draw directly, draw a rasterized bitmap, or skip, based on the render cycle and
 * the view's resolved render mode. It then recurses into the visible subviews in z-order with a
 * cycle adjusted for descendants. Every Enter that returns true pushes a State that the matching
 * Leave pops, so the two must stay paired.
 */
using System;
using System.Collections.Generic;

namespace Topten.GuiKit
{
     class RenderContext : IDisposable
     {
          private bool _highlightRedraws;
          private ScaleFactor _dpiScale;
          private RectangleI _currentFramePixels;
          private RectangleI _currentFramePixelsClipped;
          private DrawingContext _drawingContext;
          /// <summary>
          /// By default every rectangle counts as dirty, so nothing is skipped; a caller can
          /// replace this to limit drawing to invalid regions.
          /// </summary>
          public Func<RectangleI, bool> IsRectDirty = (r) => true;

          public RenderContext(DrawingContext drawingContext, RectangleI framePixels, ScaleFactor dpiScale, bool highlightRedraws)
          {
               _drawingContext = drawingContext;
               _currentFramePixels = framePixels;
               _currentFramePixelsClipped = framePixels;
               _highlightRedraws = highlightRedraws;
               _dpiScale = dpiScale;
          }

          public void Dispose()
          {
               _drawingContext = null;
          }

          public DrawingContext DrawingContext => _drawingContext;

          bool Enter(RectangleI framePixels)
          {
               // Calculate visible frame
               var clippedFrame = framePixels;
               // clippedFrame is narrowed to its overlap with the parent's clipped frame; with no
               // overlap nothing is pushed and the view is skipped.
               if (!clippedFrame.Intersect(_currentFramePixelsClipped))
                    return false;

               // Check if it's dirty
               if (!IsRectDirty(clippedFrame))
                    return false;

               // Move to new context
               _stateStack.Push(new State { Frame = _currentFramePixels, FrameClipped = _currentFramePixelsClipped });
               // Both the unclipped and clipped frames are saved, so Leave restores the parent's
               // exact state.
               _currentFramePixels = framePixels;
               _currentFramePixelsClipped = clippedFrame;

               return true;
          }

          void Leave()
          {
               var state = _stateStack.Pop();
               _currentFramePixels = state.Frame;
               _currentFramePixelsClipped = state.FrameClipped;
          }

          Stack<State> _stateStack = new Stack<State>();

          class State
          {
               public RectangleI Frame;
               public RectangleI FrameClipped;
          }

          internal enum RenderCycle
          {
               Draw = 0,
               Rasterize = 1,
               Composite = 2,
               NonComposite = 3,
          }

          internal void RenderView(View v, RenderCycle cycle)
          {
               if (v.Hidden)
                    return;

               var rasterized = false;
               var draw = false;
               // In the Draw cycle a Rasterized view draws only its bitmap, and its children
               // continue in NonComposite. There, a Composited child is skipped unless
               // HasUnrasterizedSubViews; if it has them it is entered but not drawn, and its
               // children stay in NonComposite. The Rasterize cycle draws everything and passes
               // Composite down, where only Composited views draw.
               switch (cycle)
               {
                    case RenderCycle.Draw:
                         rasterized = v.ResolvedRenderMode == RenderMode.Rasterized;
                         draw = !rasterized;
                         cycle = rasterized ? RenderCycle.NonComposite : RenderCycle.Draw;
                         break;

                    case RenderCycle.Rasterize:
                         draw = true;
                         cycle = RenderCycle.Composite;
                         break;

                    case RenderCycle.Composite:
                         draw = v.ResolvedRenderMode == RenderMode.Composited;
                         if (!draw)
                              return;
                         break;

                    case RenderCycle.NonComposite:
                         if (v.ResolvedRenderMode == RenderMode.Composited && !v.HasUnrasterizedSubViews)
                              return;
                         rasterized = v.ResolvedRenderMode == RenderMode.Rasterized;
                         draw = !rasterized && v.ResolvedRenderMode != RenderMode.Composited;
                         cycle = (rasterized || v.ResolvedRenderMode == RenderMode.Composited) ? RenderCycle.NonComposite : RenderCycle.Draw;
                         break;
               }


               // Enter new context
               var newFrame = new RectangleI(v.HostOffsetPixels, v.FramePixels.Size);
               // Views rejected here return before Save, so neither Restore nor Leave must run for
               // them.
               if (!Enter(newFrame))
                    return;

               if (rasterized)
               {
                    var bitmap = v.Rasterize(this);
                    if (bitmap != null)
                    {
                         // The bitmap is drawn at v.Frame before the view's transforms are
                         // applied, so it lands in the parent's coordinate space.
                         _drawingContext.DrawBitmap(bitmap, v.Frame, new Rectangle(0, 0, bitmap.PixelWidth, bitmap.PixelHeight), 1.0f);

                         if (_highlightRedraws)
                         {
                              // Red marks a view re-rasterized this pass and green a reused
                              // bitmap.
                              _drawingContext.FillRectangle(v.Frame, v.JustRasterized ? Color.Red.WithAlpha(0.2f) : Color.Green.WithAlpha(0.2f));
                         }
                    }
               }

               // Push drawing state
               _drawingContext.Save();

               // The order matters: the content offset is applied after scaling, so it is measured
               // in scaled units.
               _drawingContext.Translate(v.Frame.TopLeft);
               _drawingContext.Scale((double)v.ContentScale);
               _drawingContext.Translate(v.TotalContentOffset);
               // Clipping follows the transforms, so VisibleBounds is given in the view's content
               // coordinates.
               if (v.ShouldClip)
                    _drawingContext.ClipRect(v.VisibleBounds);

               // Draw the view
               if (draw)
                    v.DispatchDraw(_drawingContext);

               // Draw sub views
               var drawOrder = v.SubViewsByZOrder;
               for (int i = 0; i < drawOrder.Count; i++)
               {
                    var subView = drawOrder[i];
                    if (subView.Hidden)
                         continue;

                    RenderView(subView, cycle);
               }

               // Post-draw runs after the subviews, so it paints over them.
               if (draw)
                    v.DispatchPostDraw(_drawingContext);

               // Restore drawing state
               _drawingContext.Restore();

               // Back to old frame
               Leave();
          }
     }

}
