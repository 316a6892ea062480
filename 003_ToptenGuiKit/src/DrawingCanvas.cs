using System;
namespace Topten.GuiKit;

/// <summary>
/// A temporary drawing context returned by DrawingContext.GetCanvas
/// </summary>
/// <remarks>
/// This class is used to provide a SkiaSharp SKCanvas for doing
/// vector drawing into a drawing context.
/// </remarks>
public abstract class DrawingCanvas : IDisposable
{
    /// <summary>
    /// The SKCanvas to draw into.
    /// </summary>
    /// <remarks>
    /// Pixel 0,0 is mapped to the top-left corner of the "bounds" specified in DrawingContext.GetCanvas
    /// The canvas has been configured to apply pixel "scale factor" (ie: for Retina screens).
    /// </remarks>
    public abstract SkiaSharp.SKCanvas Canvas { get; }

    /// <summary>
    /// Dispose the SKCanvas and release any references
    /// </summary>
    public abstract void Dispose();
}
