/*
 * Draws a clip's content onto a Skia canvas as a waveform or as note blocks, and runs registered
 * handlers on a half-second timer. Draw picks a mode from what the native window reports. With a
 * device handle it chooses DrawPeaks or DrawSamples by how many units fall on each pixel;
 * otherwise, with a cursor handle, it draws notes. Handlers are added and removed without locks in
 * one multicast delegate, which OnTimer reads and invokes. The timer exists only while the native
 * window has a window handle, and each tick rechecks this.
 */
using System;
using Topten.GuiKit;
using SkiaSharp;

public sealed class SeriesRenderer : IDrawSession, IDisposable
{

    private TransportClip clip;
    private NativeWindow nativeWindow;
    private Timer timer;
    /// <summary>
    /// Multicast delegate of tick handlers, null when none are registered; it is only ever replaced
    /// whole by compare-exchange.
    /// </summary>
    private Action callbacks;

    public SeriesRenderer(TransportClip plugin)
    {
        clip = plugin;
        nativeWindow = new NativeWindow(plugin);
        // The timer starts here only if the window already has a handle.
        UpdateTimer();
    }

    public void Dispose()
    {
        clip = null;
        nativeWindow.Dispose();
        if (timer is not null)
        {
            timer.Dispose();
            timer = null;
        }
    }
    /// <summary>
    /// Each branch checks the field first, so repeated calls never create a second timer and never
    /// dispose one twice.
    /// </summary>
    private void UpdateTimer()
    {
        if (nativeWindow.HasWindowHandle())
        {
            if (timer is null)
            {
                timer = new Timer(0.5, OnTimer);
                timer.Start();
            }
        }
        else if (timer is not null)
        {
            timer.Dispose();
            timer = null;
        }
    }

    /// <summary>
    /// Adds a handler without locking. Duplicates are kept, so a handler added twice runs twice per
    /// tick.
    /// </summary>
    public void RunInContext(Action handler)
    {
        Action current = callbacks;
        Action previous;
        do
        {
            previous = current;
            var combined = (Action)Delegate.Combine(previous, handler);
            // The new delegate is installed only if the field still holds the value it was built
            // from. If another thread changed it in between, the loop retries from that newer
            // value, so neither update is lost.
            current = System.Threading.Interlocked.CompareExchange(ref callbacks, combined, previous);
        }
        while (current != previous);
    }

    public void RunInBackground(Action handler)
    {
        Action current = callbacks;
        Action previous;
        do
        {
            previous = current;
            // Removes the last occurrence of the handler; removing one that is absent leaves the
            // list as it was, and removing the only one leaves null.
            var remaining = (Action)Delegate.Remove(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref callbacks, remaining, previous);
        }
        while (current != previous);
    }

    public void Draw(DrawingContext dc, IColor color, Rectangle contentRect, long xpxStart, long xpxEnd, bool disabled)
    {
        if (nativeWindow.HasDeviceHandle())
        {
            // Units per pixel: 8000 units over 100 pixels gives 80, which is above 40 and draws
            // peaks; 2000 over 100 gives 20 and draws every sample.
            if ((int)((xpxEnd - xpxStart) / contentRect.Width) > 40)
            {
                DrawPeaks(dc, color, contentRect, xpxStart, xpxEnd, disabled);
                return;
            }
            DrawSamples(dc, color, contentRect, xpxStart, xpxEnd, disabled);
            return;
        }
        else if (nativeWindow.HasCursorHandle())
        {
            DrawNotes(dc, color, contentRect, xpxStart, xpxEnd, disabled);
        }
    }

    public void DrawSamples(DrawingContext dc, IColor color, Rectangle contentRect, long xpxStart, long xpxEnd, bool disabled)
    {
        int sample, channel, channelCount;
        var list = nativeWindow.GetSamples(xpxStart, xpxEnd);
        // Samples arrive interleaved by channel, so channel c of sample s sits at s * channelCount
        // + c.
        channelCount = nativeWindow.GetStateCode();
        int complexLength = list.Length / channelCount;
        double centerY = contentRect.Center.Y;
        // Values are scaled to 95% of half the height around the centre, so a value of 1 lands
        // 0.475 of the height below centre.
        double factor = contentRect.Height * 0.95 / 2.0;
        // The array is shared by all channels and overwritten by each one before it is drawn.
        var points = new SKPoint[complexLength];
        for (channel = 0; channel < channelCount; channel++)
        {
            for (sample = 0; sample < complexLength; sample++)
            {
                points[sample].X = (float)(contentRect.Left + sample * contentRect.Width / (xpxEnd - xpxStart));
                points[sample].Y = (float)(list[sample * channelCount + channel] * factor + centerY);
            }
            var path = new SKPath();
            try
            {
                path.AddPoly(points, false);
                dc.Canvas.DrawPath(path, new SKPaint {
                    Style = SKPaintStyle.Stroke,
                    Color = color.Resolve(disabled ? ControlState.Disabled : ControlState.None).ToSK(),
                    IsAntialias = true
                });
            }
            finally
            {
                path.Dispose();
            }
        }
    }

    public void DrawPeaks(DrawingContext dc, IColor color, Rectangle contentRect, long xpxStart, long xpxEnd, bool disabled)
    {
        int samplesPerPixel = (int)((xpxEnd - xpxStart) / contentRect.Width);
        int firstBlock = (int)(xpxStart / samplesPerPixel);
        long start = firstBlock * samplesPerPixel;
        long end = (int)(xpxEnd / samplesPerPixel + 2L) * samplesPerPixel;
        double left = contentRect.Left + (start - xpxStart) * contentRect.Width / (xpxEnd - xpxStart);
        // Start is aligned down to a whole block and end runs two blocks past xpxEnd. For
        // 1050..9050 over 100 pixels, blocks are 80 wide, start is 1040, end is 9200, left is
        // 0.125 before the rect, and count is 102.
        int count = (int)Math.Ceiling(contentRect.Left + (end - xpxStart) * contentRect.Width / (xpxEnd - xpxStart) - left);
        var list = nativeWindow.GetPeaks(start, samplesPerPixel, count);
        double centerY = contentRect.Center.Y;
        double factor = contentRect.Height * 0.95 / 2.0;
        var points = new SKPoint[count * 2];
        int i = 0;
        // The first half holds Right values left to right and the second half holds Left values
        // filled from the end, so the polygon runs out along one edge and back along the other.
        int index = (count * 2) - 1;
        while (i < count)
        {
            points[i].X = (float)(contentRect.Left + i);
            points[i].Y = (float)(list[i].Right * factor + centerY);
            points[index].X = points[i].X;
            points[index].Y = (float)(list[i].Left * factor + centerY);
            i++;
            index--;
        }

        var color2 = color.Resolve(disabled ? ControlState.Disabled : ControlState.None);
        var path = new SKPath();
        try
        {
            // Closed so the fill covers the band between the two edges; a faint fill is drawn
            // under a thin outline.
            path.AddPoly(points, true);
            dc.Canvas.DrawPath(path, new SKPaint {
                Style = SKPaintStyle.Fill,
                Color = color2.WithAlpha(0.1f).ToSK(),
                IsAntialias = false
            });
            dc.Canvas.DrawPath(path, new SKPaint {
                Style = SKPaintStyle.Stroke,
                Color = color2.ToSK(),
                StrokeWidth = 0.5f,
                IsAntialias = true
            });
        }
        finally
        {
            path.Dispose();
        }
    }

    public void DrawNotes(DrawingContext dc, IColor color, Rectangle contentRect, long xpxStart, long xpxEnd, bool disabled)
    {
        Rectangle rectangle;
        int noteHeight, divisor, index;
        var notes = nativeWindow.GetNotes(xpxStart, xpxEnd);
        if (notes is null)
        {
            return;
        }

        double scale = contentRect.Height / 98.0;
        if (scale >= 1.0)
        {
            noteHeight = (int)scale;
            divisor = 1;
        }
        else
        {
            noteHeight = 1;
            divisor = 2;
        }

        // Height 300 gives 3 pixels per note and puts the top of note 60 at the centre. Height 49
        // gives one pixel per two notes by integer halving.
        double baseY = (contentRect.Center.Y + ((60 * noteHeight) / divisor));
        var penColor = color.Resolve(disabled ? ControlState.Disabled : ControlState.None);
        double pixelsPerUnit = contentRect.Width / (xpxEnd - xpxStart);
        // Note positions are truncated to whole pixels relative to this origin, and a width under
        // one pixel is widened to one.
        double left = (int)(-xpxStart * pixelsPerUnit) + contentRect.Left;
        rectangle = new Rectangle();
        for (index = 0; index < notes.Length; index++)
        {
            var note = notes[index];
            if (note.NoteNumber >= 0 && note.NoteNumber <= 127)
            {
                rectangle.Top = baseY - (note.NoteNumber * noteHeight) / divisor;
                rectangle.Bottom = baseY - ((note.NoteNumber - 1) * noteHeight) / divisor;
                // With halving, neighbouring notes such as 61 and 60 can map to the same row,
                // leaving zero height, so one pixel is added.
                if (rectangle.Bottom - rectangle.Top < 1.0)
                {
                    rectangle.Bottom += 1.0;
                }

                rectangle.Left = left + (int)(note.Start * pixelsPerUnit);
                rectangle.Right = left + (int)(note.End * pixelsPerUnit);
                if (rectangle.Width < 1.0)
                {
                    rectangle.Width = 1.0;
                }

                dc.FillRectangle(rectangle, penColor);
            }
        }
    }

    /// <summary>
    /// Runs every registered handler, then rechecks the handle so ticks stop once the window loses
    /// it.
    /// </summary>
    private void OnTimer(Timer sender)
    {
        // Reading the field once into a local keeps the check and the call on the same value.
        var handlers = callbacks;
        if (handlers != null)
        {
            handlers();
        }

        UpdateTimer();
    }
}
