using System;
using System.Runtime.InteropServices;

namespace Topten.GuiKit.OpenGL
{
    /// <summary>
    /// A window's device context with its WGL rendering context.
    /// </summary>
    public class DeviceContext : IDisposable
    {
        IntPtr _hWnd;
        IntPtr _hDC;
        IntPtr _hGLRC;

        DeviceContext(IntPtr hWnd)
        {
            _hWnd = hWnd;
            _hDC = GetDC(hWnd);
            if (_hDC == IntPtr.Zero)
                throw new InvalidOperationException("Failed to get the window's device context");
        }

        /// <summary>
        /// Creates the device context of a window (the display is not used on Windows)
        /// </summary>
        public static DeviceContext Create(IntPtr display, IntPtr hWnd)
        {
            return new DeviceContext(hWnd);
        }

        /// <summary>
        /// When set, the rendering context stays current after MakeCurrent's scope ends
        /// </summary>
        public bool KeepCurrent { get; set; }

        /// <summary>
        /// Whether the rendering context is current on this thread
        /// </summary>
        public bool IsCurrent => _hGLRC != IntPtr.Zero && wglGetCurrentContext() == _hGLRC;

        /// <summary>
        /// Chooses and sets a double buffered RGBA pixel format for the window
        /// </summary>
        public void ChoosePixelFormat(DevicePixelFormat format)
        {
            var pfd = new PIXELFORMATDESCRIPTOR();
            pfd.nSize = (ushort)Marshal.SizeOf<PIXELFORMATDESCRIPTOR>();
            pfd.nVersion = 1;
            pfd.dwFlags = PFD_DRAW_TO_WINDOW | PFD_SUPPORT_OPENGL | PFD_DOUBLEBUFFER;
            pfd.iPixelType = PFD_TYPE_RGBA;
            pfd.cColorBits = (byte)format.ColorBits;
            pfd.cDepthBits = (byte)format.DepthBits;
            pfd.iLayerType = PFD_MAIN_PLANE;

            int index = ChoosePixelFormat(_hDC, ref pfd);
            if (index == 0)
                throw new InvalidOperationException("No matching pixel format");
            if (!SetPixelFormat(_hDC, index, ref pfd))
                throw new InvalidOperationException("Failed to set the pixel format");
        }

        /// <summary>
        /// Creates the rendering context
        /// </summary>
        public void CreateContextHandle()
        {
            _hGLRC = wglCreateContext(_hDC);
            if (_hGLRC == IntPtr.Zero)
                throw new InvalidOperationException("Failed to create the OpenGL context");
        }

        /// <summary>
        /// Deletes the rendering context
        /// </summary>
        public void DeleteContextHandle()
        {
            if (_hGLRC == IntPtr.Zero)
                return;
            if (IsCurrent)
                wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
            wglDeleteContext(_hGLRC);
            _hGLRC = IntPtr.Zero;
        }

        /// <summary>
        /// Makes the rendering context current; disposing the result restores the previously
        /// current context (unless KeepCurrent is set)
        /// </summary>
        public IDisposable MakeCurrent()
        {
            var restore = new RestoreCurrent(this, wglGetCurrentDC(), wglGetCurrentContext());
            if (restore.PrevGLRC != _hGLRC || restore.PrevDC != _hDC)
            {
                if (!wglMakeCurrent(_hDC, _hGLRC))
                    throw new InvalidOperationException("Failed to make the OpenGL context current");
            }
            return restore;
        }

        /// <summary>
        /// Presents the back buffer
        /// </summary>
        public void SwapBuffers()
        {
            SwapBuffers(_hDC);
        }

        /// <summary>
        /// Releases the window's device context
        /// </summary>
        public void Dispose()
        {
            if (_hDC != IntPtr.Zero)
            {
                ReleaseDC(_hWnd, _hDC);
                _hDC = IntPtr.Zero;
            }
        }

        class RestoreCurrent : IDisposable
        {
            public RestoreCurrent(DeviceContext owner, IntPtr prevDC, IntPtr prevGLRC)
            {
                _owner = owner;
                PrevDC = prevDC;
                PrevGLRC = prevGLRC;
            }

            DeviceContext _owner;
            public IntPtr PrevDC;
            public IntPtr PrevGLRC;

            public void Dispose()
            {
                if (_owner == null || _owner.KeepCurrent)
                    return;
                if (wglGetCurrentContext() != PrevGLRC || wglGetCurrentDC() != PrevDC)
                    wglMakeCurrent(PrevDC, PrevGLRC);
                _owner = null;
            }
        }

        const uint PFD_DOUBLEBUFFER = 0x00000001;
        const uint PFD_DRAW_TO_WINDOW = 0x00000004;
        const uint PFD_SUPPORT_OPENGL = 0x00000020;
        const byte PFD_TYPE_RGBA = 0;
        const byte PFD_MAIN_PLANE = 0;

        [StructLayout(LayoutKind.Sequential)]
        struct PIXELFORMATDESCRIPTOR
        {
            public ushort nSize;
            public ushort nVersion;
            public uint dwFlags;
            public byte iPixelType;
            public byte cColorBits;
            public byte cRedBits;
            public byte cRedShift;
            public byte cGreenBits;
            public byte cGreenShift;
            public byte cBlueBits;
            public byte cBlueShift;
            public byte cAlphaBits;
            public byte cAlphaShift;
            public byte cAccumBits;
            public byte cAccumRedBits;
            public byte cAccumGreenBits;
            public byte cAccumBlueBits;
            public byte cAccumAlphaBits;
            public byte cDepthBits;
            public byte cStencilBits;
            public byte cAuxBuffers;
            public byte iLayerType;
            public byte bReserved;
            public uint dwLayerMask;
            public uint dwVisibleMask;
            public uint dwDamageMask;
        }

        [DllImport("user32.dll")]
        static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll", SetLastError = true)]
        static extern int ChoosePixelFormat(IntPtr hdc, ref PIXELFORMATDESCRIPTOR ppfd);

        [DllImport("gdi32.dll", SetLastError = true)]
        static extern bool SetPixelFormat(IntPtr hdc, int format, ref PIXELFORMATDESCRIPTOR ppfd);

        [DllImport("gdi32.dll")]
        static extern bool SwapBuffers(IntPtr hdc);

        [DllImport("opengl32.dll", SetLastError = true)]
        static extern IntPtr wglCreateContext(IntPtr hdc);

        [DllImport("opengl32.dll")]
        static extern bool wglDeleteContext(IntPtr hglrc);

        [DllImport("opengl32.dll", SetLastError = true)]
        static extern bool wglMakeCurrent(IntPtr hdc, IntPtr hglrc);

        [DllImport("opengl32.dll")]
        static extern IntPtr wglGetCurrentContext();

        [DllImport("opengl32.dll")]
        static extern IntPtr wglGetCurrentDC();
    }
}
