/*
 * Draws a timeline clip's content from a MediaContentRenderer: audio becomes either a filled
 * min/max peak envelope or one polyline per channel, and MIDI becomes note rectangles stacked by
 * pitch. Draw chooses the audio mode on every call from how many world units fall on one pixel.
 * While the media renderer reports scanning, a half-second timer raises Changed so the host
 * redraws with newer data. Each tick re-checks scanning and disposes the timer once scanning has
 * ended.
 */
using System;
using Obvolio.Core;
using Topten.GuiKit;
using Topten.RichTextKit;

namespace Obvolio
{
	public class TimelineContentRenderer : ITimelineContentRenderer, IDisposable
	{
		public TimelineContentRenderer(Player player)
		{
			_player = player;
            _mri = new MediaContentRenderer(player);
            // The timer is only created here if the media is already scanning when the renderer is
            // constructed.
            SetupScanningTimer();
		}

		Player _player;
		MediaContentRenderer _mri;
		Timer _scanningTimer;

		public void Dispose()
		{
			_player = null;
            _mri.Dispose();

            if (_scanningTimer != null)
            {
                _scanningTimer.Dispose();
                _scanningTimer = null;
            }
		}

		

        void SetupScanningTimer()
        {
            // Keeps at most one timer alive: it creates one only when none exists and disposes it
            // as soon as scanning is no longer reported.
            if (_mri.IsScanning)
            {
                if (_scanningTimer == null)
                {
                    _scanningTimer = new Timer(0.5, t =>
                    {
                        Changed?.Invoke();
                        // Re-checking after each tick is what tears the timer down once scanning
                        // finishes.
                        SetupScanningTimer();
                    });

                    _scanningTimer.Start();
                }
            }
            else
            {
                if (_scanningTimer != null)
                {
                    _scanningTimer.Dispose();
                    _scanningTimer = null;
                }
            }
        }

        public event Action Changed;

        public void Draw(DrawingContext ctx, IColor color, Rectangle bounds, long worldLeft, long worldRight, bool selected)
        {
            if (_mri.IsAudio)
            {
                // The integer ratio is world units per pixel; for example 48000 units over 1000 px
                // gives 48, so peaks are drawn, while 20000 over 1000 gives 20, so individual
                // samples are drawn.
                if ((int)((worldRight - worldLeft) / bounds.Width) > 40)
                {
                    DrawAudioPeaks(ctx, color, bounds, worldLeft, worldRight, selected);
                }
                else
                {
                    DrawAudioSamples(ctx, color, bounds, worldLeft, worldRight, selected);
                }
            }
            else if (_mri.IsMidi)
            {
                DrawMidi(ctx, color, bounds, worldLeft, worldRight, selected);
            }
        }

        public void DrawAudioSamples(DrawingContext ctx, IColor color, Rectangle bounds, long worldLeft, long worldRight, bool selected)
        {
            var renderSamples = _mri.GetSamples(worldLeft, worldRight);
            int channels = _mri.AudioChannelCount;
            // Samples are interleaved by channel, so the frame count is the array length divided
            // by the channel count.
            int width = renderSamples.Length / channels;

            double centerLine = bounds.Center.Y;
            double vscale = bounds.Height * 0.95 / 2.0;
            var pts = new SkiaSharp.SKPoint[width];
            for (int ch = 0; ch < channels; ch++)
            {
                for (int i = 0; i < width; i++)
                {
                    // Frames are spaced bounds.Width/(worldRight-worldLeft) pixels apart, which
                    // places one frame per world unit.
                    pts[i].X = (float)(bounds.Left + i * bounds.Width / (worldRight - worldLeft));
                    // Values are scaled to 95% of half the height around the center line; the same
                    // point array is refilled for each channel, and each channel's polyline is
                    // drawn over the previous ones.
                    pts[i].Y = (float)(renderSamples[i * channels + ch] * vscale + centerLine);
                }

                using (var path = new SkiaSharp.SKPath())
                {
                    path.AddPoly(pts, false);
                    ctx.Canvas.DrawPath(path, new SkiaSharp.SKPaint()
                    {
                        Style = SkiaSharp.SKPaintStyle.Stroke,
                        Color = color.Resolve(selected ? ControlState.Active : ControlState.Normal).ToSK(),
                        IsAntialias = true,
                    });
                }
            }
        }


        public void DrawAudioPeaks(DrawingContext ctx, IColor color, Rectangle bounds, long worldLeft, long worldRight, bool selected)
        {
            // Reached through Draw, this is always above 40 world units per pixel, and each peak
            // bucket covers one pixel.
            int groupSize = (int)((worldRight - worldLeft) / bounds.Width);

            // Snapping to multiples of groupSize keeps bucket boundaries fixed as the view
            // scrolls; for example groupSize 50 and worldLeft 1234 give 1200, and worldRight 51234
            // gives (1024+2)*50 = 51300.
            long alignedLeft = (int)(worldLeft / groupSize) * groupSize;
            long alignedRight = (int)(worldRight / groupSize + 2) * groupSize;

            var alignedBoundsLeft = bounds.Left + (alignedLeft - worldLeft) * bounds.Width / (worldRight - worldLeft);
            // Continuing that example with Left 0 and Width 1000: the aligned left is -0.68 px and
            // the right is 1001.32 px, so width is 1002 buckets.
            int width = (int)Math.Ceiling(bounds.Left + (alignedRight - worldLeft) * bounds.Width / (worldRight - worldLeft) - alignedBoundsLeft);

            // Get peaks
            var peaks = _mri.GetPeaks(alignedLeft, groupSize, width);

            double centerLine = bounds.Center.Y;
            double vscale = bounds.Height * 0.95 / 2.0;

            var pts = new SkiaSharp.SKPoint[width * 2];
            // i walks forward along the maxima while j walks backward along the minima, so the
            // points trace the envelope top then bottom as one outline.
            for (int i=0, j=width*2-1; i<width; i++, j--)
            {
                pts[i].X = (float)(bounds.Left + i);
                pts[i].Y = (float)(peaks[i].max * vscale + centerLine);
                pts[j].X = pts[i].X;
                pts[j].Y = (float)(peaks[i].min * vscale + centerLine);
            }

            var resolvedColor = color.Resolve(selected ? ControlState.Active : ControlState.Normal);
            using (var path = new SkiaSharp.SKPath())
            {
                // The closed outline is filled at 10% alpha and then stroked with a half-pixel
                // line in the full color.
                path.AddPoly(pts, true);
                ctx.Canvas.DrawPath(path, new SkiaSharp.SKPaint()
                {
                    Style = SkiaSharp.SKPaintStyle.Fill,
                    Color = resolvedColor.WithAlpha(0.1f).ToSK(),
                    IsAntialias = false,
                });

                ctx.Canvas.DrawPath(path, new SkiaSharp.SKPaint()
                {
                    Style = SkiaSharp.SKPaintStyle.Stroke,
                    Color = resolvedColor.ToSK(),
                    StrokeWidth = 0.5f, 
                    IsAntialias = true,
                });
            }
            
        }

        public void DrawMidi(DrawingContext ctx, IColor color, Rectangle bounds, long worldLeft, long worldRight, bool selected)
        {
            var items = _mri.GetMidiEvents(worldLeft, worldRight);
            if (items == null)
                return;

            // 98 rows of pitch fit the height; for example a height of 300 gives 3 whole pixels
            // per pitch, while a height of 60 gives 0.61, which falls back to half a pixel per
            // pitch.
            double perPitchLine = bounds.Height / 98;
            int num=0, den=0;
            if (perPitchLine >= 1)
            {
                num = (int)perPitchLine;
                den = 1;
            }
            else
            {
                num = 1;
                den = 2;
            }


            // Calculate base line
            double baseLine = bounds.Center.Y + 60 * num / den;

            // Resolve color
            var resolved = color.Resolve(selected ? ControlState.Active : ControlState.Normal);

            // Scale horizontal
            double hscale = bounds.Width / (worldRight - worldLeft);
            // The offset is truncated so note edges land on whole pixels.
            double worldToScreenOffset = (int)(-worldLeft * hscale) + bounds.Left;
            Rectangle rc = default;
            for (int i=0; i<items.Length; i++)
            {
                var item = items[i];
                // Pitches outside the MIDI range 0–127 are skipped.
                if (item.pitch < 0 || item.pitch > 127)
                    continue;

                // Integer division places pitch 60 on the vertical center; at half a pixel per
                // pitch, pitches 60 and 61 both map to row 30.
                rc.Top = baseLine - item.pitch * num / den;
                rc.Bottom = baseLine - (item.pitch-1) * num / den;
                // Forces at least one pixel of height when adjacent pitches share a row.
                if (rc.Bottom - rc.Top < 1)
                    rc.Bottom += 1;

                rc.Left = worldToScreenOffset + (int)(item.startPosition*hscale);
                rc.Right = worldToScreenOffset + (int)(item.endPosition * hscale);
                // Very short notes are widened to one pixel so they stay visible.
                if (rc.Width < 1)
                    rc.Width = 1;

                ctx.FillRectangle(rc, resolved);
            }
        }
    }
}
