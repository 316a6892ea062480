using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Topten.GuiKit.OpenGL
{
    /// <summary>
    /// Typed OpenGL calls over the driver entry points in <see cref="Bindings"/>.
    /// </summary>
    /// <remarks>
    /// The entry points are bound on first use, which must be made with a rendering
    /// context current (wglGetProcAddress only resolves newer functions then).
    /// </remarks>
    public static class Gl
    {
        /// <summary>
        /// Created on the first call through any method below, so that first call needs a rendering
        /// context current.
        /// </summary>
        static Bindings _gl;
        static Bindings gl => _gl ??= new Bindings();

        /// <summary>
        /// The pixel layout of the platform's bitmaps (BGRA on Windows)
        /// </summary>
        public static PixelFormat PlatformPixelFormat => PixelFormat.Bgra;

        /// <summary>
        /// The string is copied out of driver-owned memory; a null pointer from the driver gives a
        /// null string.
        /// </summary>
        public static string GetString(StringName name) => Marshal.PtrToStringAnsi(gl.glGetString((uint)name));

        public static void Get(GetPName pname, out int value) => gl.glGetIntegerv((uint)pname, out value);

        public static void Viewport(int x, int y, int width, int height) => gl.glViewport(x, y, width, height);
        public static void Enable(EnableCap cap) => gl.glEnable((uint)cap);
        public static void Disable(EnableCap cap) => gl.glDisable((uint)cap);
        public static void BlendFunc(BlendingFactor sfactor, BlendingFactor dfactor) => gl.glBlendFunc((uint)sfactor, (uint)dfactor);
        public static void DepthFunc(DepthFunction func) => gl.glDepthFunc((uint)func);
        public static void ColorMask(bool red, bool green, bool blue, bool alpha) => gl.glColorMask(red, green, blue, alpha);
        public static void ClearDepthf(float depth) => gl.glClearDepthf(depth);
        public static void Clear(ClearBufferMask mask) => gl.glClear((uint)mask);
        public static void DrawArrays(PrimitiveType mode, int first, int count) => gl.glDrawArrays((int)mode, first, count);

        // Buffers
        public static uint GenBuffer()
        {
            // GL writes generated names into an array, so a one-element array fetches a single
            // name.
            var names = new uint[1];
            gl.glGenBuffers(1, names);
            return names[0];
        }

        /// <summary>
        /// The array is pinned so the collector can't move it while the driver reads it; an empty
        /// array passes a count of 0, which GL treats as a no-op.
        /// </summary>
        public static unsafe void DeleteBuffers(params uint[] buffers)
        {
            fixed (uint* p = buffers)
                gl.glDeleteBuffers(buffers.Length, (nint)p);
        }

        public static void BindBuffer(BufferTarget target, uint buffer) => gl.glBindBuffer((int)target, buffer);
        /// <summary>
        /// Size is in bytes; passing IntPtr.Zero for data allocates the store without filling it.
        /// </summary>
        public static void BufferData(BufferTarget target, uint size, IntPtr data, BufferUsage usage) => gl.glBufferData((int)target, size, data, (int)usage);
        /// <summary>
        /// Offset and size are both in bytes within the bound buffer.
        /// </summary>
        public static void BufferSubData(BufferTarget target, IntPtr offset, uint size, IntPtr data) => gl.glBufferSubData((int)target, offset, size, data);
        /// <summary>
        /// The returned pointer stays valid only until UnmapBuffer; a false result from UnmapBuffer
        /// means the contents were lost and must be written again.
        /// </summary>
        public static IntPtr MapBuffer(BufferTarget target, MapBufferAccess access) => gl.glMapBuffer((int)target, (int)access);
        public static bool UnmapBuffer(BufferTarget target) => gl.glUnmapBuffer((int)target);

        // Vertex attributes and uniforms
        public static void EnableVertexAttribArray(uint index) => gl.glEnableVertexAttribArray(index);
        /// <summary>
        /// With an array buffer bound, offset is a byte offset into that buffer passed as a
        /// pointer, not an address. For example, a float at index 2 of each vertex is at offset 8.
        /// </summary>
        public static void VertexAttribPointer(uint index, int size, VertexAttribType type, bool normalized, int stride, IntPtr offset) => gl.glVertexAttribPointer(index, size, (int)type, normalized, stride, offset);

        /// <summary>
        /// Value must hold 16 floats for each of the count matrices; for example, count 2 needs 32
        /// floats. Transpose false reads them column-major.
        /// </summary>
        public static unsafe void UniformMatrix4f(int location, int count, bool transpose, float[] value)
        {
            fixed (float* p = value)
                gl.glUniformMatrix4fv(location, count, transpose, (nint)p);
        }

        public static void Uniform1(int location, int value) => gl.glUniform1i(location, value);

        // Shaders and programs
        public static uint CreateShader(ShaderType type) => gl.glCreateShader((uint)type);
        /// <summary>
        /// The null length pointer tells GL that each string is null-terminated. The strings are
        /// concatenated into one source.
        /// </summary>
        public static void ShaderSource(uint shader, string[] source) => gl.glShaderSource(shader, source.Length, source, IntPtr.Zero);
        public static void CompileShader(uint shader) => gl.glCompileShader(shader);
        public static void GetShader(uint shader, ShaderParameterName pname, out int value) => gl.glGetShaderiv(shader, (int)pname, out value);
        /// <summary>
        /// BufSize includes the terminator; length receives the number of characters written,
        /// without it.
        /// </summary>
        public static void GetShaderInfoLog(uint shader, int bufSize, out int length, StringBuilder infoLog) => gl.glGetShaderInfoLog(shader, bufSize, out length, infoLog);
        public static void DeleteShader(uint shader) => gl.glDeleteShader(shader);

        public static uint CreateProgram() => gl.glCreateProgram();
        public static void AttachShader(uint program, uint shader) => gl.glAttachShader(program, shader);
        public static void DetachShader(uint program, uint shader) => gl.glDetachShader(program, shader);
        public static void LinkProgram(uint program) => gl.glLinkProgram(program);
        public static void ValidateProgram(uint program) => gl.glValidateProgram(program);
        public static void UseProgram(uint program) => gl.glUseProgram(program);
        public static void DeleteProgram(uint program) => gl.glDeleteProgram(program);
        public static void GetProgram(uint program, ProgramProperty pname, out int value) => gl.glGetProgramiv(program, (int)pname, out value);
        public static void GetProgramInfoLog(uint program, int bufSize, out int length, StringBuilder infoLog) => gl.glGetProgramInfoLog(program, bufSize, out length, infoLog);
        /// <summary>
        /// Returns -1 when name is not an active uniform of a linked program.
        /// </summary>
        public static int GetUniformLocation(uint program, string name) => gl.glGetUniformLocation(program, name);
        /// <summary>
        /// Returns -1 when name is not an active attribute.
        /// </summary>
        public static int GetAttribLocation(uint program, string name) => gl.glGetAttribLocation(program, name);

        // Textures
        public static uint GenTexture()
        {
            var names = new uint[1];
            gl.glGenTextures(1, names);
            return names[0];
        }

        public static unsafe void DeleteTextures(params uint[] textures)
        {
            fixed (uint* p = textures)
                gl.glDeleteTextures(textures.Length, (nint)p);
        }

        public static void BindTexture(TextureTarget target, uint texture) => gl.glBindTexture((uint)target, texture);
        /// <summary>
        /// Unit n is Texture0 plus n.
        /// </summary>
        public static void ActiveTexture(TextureUnit texture) => gl.glActiveTexture((int)texture);
        public static void TexParameter(TextureTarget target, TextureParameterName pname, int param) => gl.glTexParameteri((uint)target, (uint)pname, param);
        /// <summary>
        /// UnpackRowLength is in pixels, and 0 means rows are packed at the upload width; a larger
        /// value lets a sub-rectangle of a wider bitmap be uploaded.
        /// </summary>
        public static void PixelStore(PixelStoreParameter pname, int param) => gl.glPixelStorei((uint)pname, param);

        /// <summary>
        /// Pixels may be IntPtr.Zero to allocate without uploading; while a pixel unpack buffer is
        /// bound, pixels is a byte offset into that buffer.
        /// </summary>
        public static void TexImage2D(TextureTarget target, int level, InternalFormat internalFormat, int width, int height, int border, PixelFormat format, PixelType type, IntPtr pixels)
            => gl.glTexImage2D((uint)target, level, (int)internalFormat, width, height, border, (int)format, (int)type, pixels);

        public static void TexSubImage2D(TextureTarget target, int level, int xoffset, int yoffset, int width, int height, PixelFormat format, PixelType type, IntPtr pixels)
            => gl.glTexSubImage2D((uint)target, level, xoffset, yoffset, width, height, (int)format, (int)type, pixels);

        public static void GetTexLevelParameter(TextureTarget target, int level, GetTextureParameter pname, out int value) => gl.glGetTexLevelParameteriv((uint)target, level, (int)pname, out value);
        /// <summary>
        /// The destination must hold the whole level; for example, a 256 x 256 Rgba/UnsignedByte
        /// level needs 262144 bytes.
        /// </summary>
        public static void GetTexImage(TextureTarget target, int level, PixelFormat format, PixelType type, IntPtr pixels) => gl.glGetTexImage((uint)target, level, (int)format, (int)type, pixels);
    }

    // OpenGL enumerations (values from the GL headers)

    public enum StringName : uint
    {
        Vendor = 0x1F00,
        Renderer = 0x1F01,
        Version = 0x1F02,
    }

    public enum GetPName : uint
    {
        MaxTextureSize = 0x0D33,
    }

    public enum EnableCap : uint
    {
        DepthTest = 0x0B71,
        Blend = 0x0BE2,
    }

    public enum BlendingFactor : uint
    {
        One = 1,
        OneMinusSrcAlpha = 0x0303,
    }

    public enum DepthFunction : uint
    {
        Equal = 0x0202,
        Always = 0x0207,
    }

    /// <summary>
    /// Bits may be combined with | to clear several buffers in one call.
    /// </summary>
    [Flags]
    public enum ClearBufferMask : uint
    {
        DepthBufferBit = 0x00000100,
    }

    public enum PrimitiveType
    {
        TriangleStrip = 0x0005,
    }

    public enum BufferTarget
    {
        ArrayBuffer = 0x8892,
        PixelUnpackBuffer = 0x88EC,
    }

    public enum BufferUsage
    {
        StreamDraw = 0x88E0,
        StaticDraw = 0x88E4,
    }

    public enum MapBufferAccess
    {
        WriteOnly = 0x88B9,
    }

    public enum VertexAttribType
    {
        UnsignedByte = 0x1401,
        Float = 0x1406,
    }

    public enum ShaderType : uint
    {
        FragmentShader = 0x8B30,
        VertexShader = 0x8B31,
        GeometryShader = 0x8DD9,
    }

    public enum ShaderParameterName
    {
        CompileStatus = 0x8B81,
        InfoLogLength = 0x8B84,
    }

    public enum ProgramProperty
    {
        LinkStatus = 0x8B82,
        InfoLogLength = 0x8B84,
    }

    public enum TextureTarget : uint
    {
        Texture2d = 0x0DE1,
    }

    public enum TextureUnit
    {
        Texture0 = 0x84C0,
    }

    public enum TextureParameterName : uint
    {
        TextureMagFilter = 0x2800,
        TextureMinFilter = 0x2801,
        TextureWrapS = 0x2802,
        TextureWrapT = 0x2803,
    }

    public enum TextureMinFilter
    {
        Linear = 0x2601,
    }

    public enum TextureMagFilter
    {
        Linear = 0x2601,
    }

    public enum TextureWrapMode
    {
        Repeat = 0x2901,
    }

    public enum GetTextureParameter
    {
        TextureWidth = 0x1000,
        TextureHeight = 0x1001,
    }

    public enum PixelStoreParameter : uint
    {
        UnpackRowLength = 0x0CF2,
    }

    public enum InternalFormat
    {
        Rgba = 0x1908,
    }

    public enum PixelFormat
    {
        Rgba = 0x1908,
        /// <summary>
        /// Bgra describes the layout of uploaded data; the texture can still be stored as
        /// InternalFormat.Rgba, and GL swizzles the channels on upload.
        /// </summary>
        Bgra = 0x80E1,
    }

    public enum PixelType
    {
        UnsignedByte = 0x1401,
    }
}
