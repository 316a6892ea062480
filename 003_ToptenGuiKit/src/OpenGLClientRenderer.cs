using System;
using System.Text;
using System.Runtime.InteropServices;
using Topten.GuiKit.Interop;
using Topten.GuiKit.OpenGL;

namespace Topten.GuiKit
{
    /// <summary>
    /// Specifies the type of Graphic Adapter
    /// </summary>
    enum OpenGLVendor
    {
        None,           // Maybe not created yet
        Unknown,        // Unknown/other hardware
        Intel,          // Intel
        Amd,            // AMD
        Nvidia,         // Nvidia
    }

    /// <summary>
    /// The top level window adapter for an OpenGL drawn window
    /// </summary>
    /// <remarks>
    /// Use this renderer for windows where you'd prefer to manage OpenGL drawing yourself instead 
    /// of using a 2D drawing context.  This renderer will block until the draw event finishes.
    /// 
    /// If this render is attached to a window, you can set <see cref="DepthBits"/> to enable 
    /// 3D rendering, set <see cref="KeepOpenGLContextCurrent"/> to optimize for multi-threaded applications.
    /// </remarks>
    public class OpenGLClientRenderer : IClientRenderer
    {
        /// <summary>
        /// Create an OpenGL renderer
        /// </summary>
        public OpenGLClientRenderer()
        {
        }

        /// <summary>
        /// Get or set the required number of z buffer bits
        /// </summary>
        /// <remarks>Initial value is 24</remarks>
        public int DepthBits { get; set; } = 24;

        /// <summary>
        /// Get or set whether the OpenGL context should be kept current
        /// </summary>
        /// <remarks>
        /// In multi-threaded applications it can sometimes be benificial to keep the OpenGL context
        /// current.  However, if you have multiple top level windows you must be sure to calll <see cref="MakeCurrent"/>
        /// to ensure the correct context is current.
        /// 
        /// Calling <see cref="MakeCurrent"/> will ensure thats for the scope of the returned IDisposable, the 
        /// OpenGL context is current.
        /// </remarks>
        public bool KeepOpenGLContextCurrent
        {
            get
            {
                return _keepOpenGLContextCurrent;
            }
            set
            {
                if (_dc != null)
                    throw new InvalidOperationException("KeepOpenGLContextCurrent can't be changed after the context has been created");
                _keepOpenGLContextCurrent = value;
            }
        }

        /// <summary>
        /// Make the context current
        /// </summary>
        /// <returns>An IDisposable to call when done</returns>
        public IDisposable MakeCurrent()
        {
            return _dc.MakeCurrent();
        }

        [DllImport("opengl32.dll", EntryPoint = "glGetString", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr _glGetString(StringName name);

        /// <summary>
        /// Manually invoke the static glGetString function
        /// </summary>
        /// <param name="name">The id of the name to get</param>
        /// <returns>A string containing the name</returns>
        /// <remarks>
        /// glGetString must be called after a call to wglCreateContext, otherwise it returns
        /// null.  This means that it must be manually called on Windows to pick up the 
        /// correct names before wglCreateContext is called... hence this strange function.
        /// </remarks>
        public static string glGetString(StringName name)
        {
            return Marshal.PtrToStringAnsi(_glGetString(name));
        }

        /// <summary>
        /// Get the OpenGLDeviceContext that this renderer is using
        /// </summary>
        public DeviceContext OpenGLDeviceContext
        {
            get
            {
                return _dc;
            }
        }

        void impl_Attach()
        {

        }

        void impl_Detach()
        {
        }

        void impl_Invalidate()
        {
            _client?.impl_InvalidateRect(null);
        }
        void impl_Redraw()
        {
            _client.on_Render(null);
        }

        OpenGLVendor _vendor;
        DeviceContext _dc;
        WindowClient _client;
        OpenGLDrawingContext _drawingContext;
        bool _drawingContextReset;
        bool _keepOpenGLContextCurrent; 
        IDisposable _releaseCurrent;

        void IClientRenderer.Attach(WindowClient client)
        {
            // Called before any context exists to load opengl32 early; the result is discarded.
            glGetString(default(StringName));

            _client = client;

            // WinPosAttach
            impl_Attach();

            // On any failure the half-built context is torn down before rethrowing, so _dc is
            // never left partly set up.
            try
            {
                // Create DC
                _dc = DeviceContext.Create(IntPtr.Zero, _client.Handle);

                // Choose pixel format
                int colorBits = 24;
                _dc.ChoosePixelFormat(new DevicePixelFormat(colorBits) { DepthBits = DepthBits });

                // Notify client about creating the OpenGL context
                _client.on_WillCreateOpenGLContext();

                // Create GL context
                _dc.KeepCurrent = _keepOpenGLContextCurrent;
                _dc.CreateContextHandle();

                // Must temporarily make context current before calling GL functions
                using (_dc.MakeCurrent())
                {
                    // Check vendor
                    if (Gl.GetString(StringName.Vendor).ToLowerInvariant().IndexOf("nvidia")>=0)
                        _vendor = OpenGLVendor.Nvidia;

                    // Notify client about the OpenGL context
                    _client.on_DidCreateOpenGLContext();
                }
            }
            catch
            {
                _dc?.DeleteContextHandle();
                _dc?.Dispose();
                _dc = null;
                throw;
            }
        }

        void IClientRenderer.Detach(WindowClient client)
        {
            // Drawing resources and the client's GL objects must be released while the context is
            // still current, before the context is deleted.
            if (_dc != null)
            {
                using (_dc.MakeCurrent())
                {
                    _drawingContext?.Dispose();
                    _drawingContext = null;

                    // Notify client that we're about to tear it all down
                    _client.on_WillDestroyOpenGLContext();
                }

                // Tear down the GL context
                _dc.DeleteContextHandle();
                _dc.Dispose();
                _dc = null;
            }
            impl_Detach();
            _client = null;
        }

        void IClientRenderer.Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_dc != null)
                {
                    // Detach must run first, because tearing down GL from a finaliser or after the
                    // window is gone is not possible.
                    throw new InvalidOperationException("OpenGLClientRenderer wasn't detached");
                }
            }
        }

        void IClientRenderer.WindowDidChangeScale()
        {
           
        }

        void IClientRenderer.Invalidate(Rectangle? rect)
        {
            impl_Invalidate();
        }

        bool IClientRenderer.IsRectDirty(Rectangle rect)
        {
            return true;
        }

        void IClientRenderer.Redraw()
        {
            impl_Redraw();
        }

        void IClientRenderer.OnWillRender(object osContext)
        {
            // With KeepCurrent set, the context must still be current here; otherwise another
            // context has been made current on this thread in the meantime.
            if (_dc.KeepCurrent)
            {
                if (!_dc.IsCurrent)
                    throw new InvalidOperationException("KeepOpenGLContextCurrent is set to true but somebody changed the current context!");
            }
            // Paired with the Dispose in OnDidRender; the reset flag forces the drawing context to
            // be reset again for this frame.
            _releaseCurrent=_dc.MakeCurrent();
            _drawingContextReset = false;
        }

        void IClientRenderer.OnDidRender(object osContext)
        {
            // Flush only if a drawing context was handed out this frame.
            if (_drawingContextReset)
            {
                _drawingContext.Flush();
            }
            _dc.SwapBuffers();

            _releaseCurrent?.Dispose();
        }

        DrawingContext IClientRenderer.GetDrawingContext()
        {
            if (_drawingContext==null)
            {
                _drawingContext = new OpenGLDrawingContext();
            }
            // Reset runs once per frame, on the first request after OnWillRender, using the
            // current client size and DPI.
            if (!_drawingContextReset)
            {
                Interop.WinApi.GetClientRect(_client.Handle, out var rc); // device px

                var windowDpi = Interop.WinApi.GetDpiForWindow(_client.Handle);
                var systemDpi = Interop.WinApi.GetDpiForSystem();
                int contentDpi;
                var viewPortSize = new SizeI(rc.Width, rc.Height);
                switch (SystemMetrics.DpiMode)
                {
                    case DpiMode.Standard:
                        contentDpi = 96;
                        break;

                    case DpiMode.System:
                        contentDpi = windowDpi;
                        break;

                    case DpiMode.Window:
                        contentDpi = windowDpi;
                        // With Nvidia in per-window DPI mode, the viewport is rescaled by the
                        // system/window DPI ratio. For example, 1920 px at window DPI 192 and
                        // system DPI 96 gives a 960 px viewport.
                        if (_vendor == OpenGLVendor.Nvidia)
                            viewPortSize = new SizeI(rc.Width * systemDpi/windowDpi, rc.Height * systemDpi / windowDpi); // scaling bug
                        break;

                    default:
                        throw new NotImplementedException();
                }

                // Scale is relative to 96 DPI. For example, 144 DPI gives 1.5.
                var scale = contentDpi / 96.0;
                _drawingContext.Reset(_client.Size, scale, viewPortSize);
                _drawingContextReset = true;
            }
            return _drawingContext;
        }
    }
}
