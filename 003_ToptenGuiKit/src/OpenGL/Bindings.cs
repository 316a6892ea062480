/*
 * Resolves OpenGL entry points at run time and keeps them as callable delegate fields on one
 * Bindings object. Construction loads opengl32.dll and walks every non-constant public field by
 * reflection. Each field's name is the symbol to look up, and its delegate type is the signature
 * to marshal through. Lookup tries wglGetProcAddress first and falls back to the DLL's own
 * exports; a function that resolves to nothing leaves its field null and is only logged. A
 * rendering context should be current when the object is built, and also whenever its delegates
 * are called.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Linq;
using Topten.GuiKit.Logging;
using Topten.GuiKit.Interop;

namespace Topten.GuiKit.OpenGL
{
    /// <summary>
    /// Each public field name is the exact OpenGL symbol it binds to, so renaming a field changes
    /// which function is loaded. To add a function, declare a delegate type with the matching
    /// native signature and a field of that type named after the entry point.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class Bindings
    {
        /// <summary>
        /// All binding happens during construction and nothing retries later. A function that
        /// failed to resolve stays null for the lifetime of this instance.
        /// </summary>
        public Bindings()
        {
            impl_Bindings();
        }

        /// <summary>
        /// GetFields with no flags returns only public fields; the IsLiteral filter drops any
        /// const, which could not be assigned. Each field is handled independently: a failure on
        /// one is logged and the loop moves on, so a partial binding is a normal result on drivers
        /// that lack some functions.
        /// </summary>
        void impl_Bindings()
        {
            // Load DLL
            var mod = WinApi.LoadLibrary("opengl32.dll");

            // Get all delegates
            foreach (var fi in typeof(Bindings).GetFields().Where(x => !x.IsLiteral))
            {
                // Get proc fn
                var fn = WinApi.wglGetProcAddress(fi.Name);
                // wglGetProcAddress gives zero for functions that opengl32.dll exports directly,
                // such as glClear or glViewport, so those fall through to the plain export lookup.
                // It resolves newer entry points only while a rendering context is current.
                // Some drivers give 1, 2, 3 or -1 instead of zero, which are treated the same way.
                if (fn == IntPtr.Zero || fn == 1 || fn == 2 || fn == 3 || fn == -1)
                {
                    // Looks the name up among opengl32.dll's own exports, which cover the OpenGL
                    // 1.1 set such as glBindTexture or glDrawArrays.
                    fn = WinApi.GetProcAddress(mod, fi.Name);
                    if (fn == IntPtr.Zero)
                    {
                        // A "[0]" line means neither lookup found the symbol. The field keeps
                        // null, and any call through it throws NullReferenceException, so calls to
                        // functions that may be absent need a null check first.
                        Log.WriteLine("[0] "+fi.Name+" not found");
                    }
                }

                // Store it
                try
                {
                    // Builds a delegate of the field's own type over the raw pointer. These
                    // delegate types carry no UnmanagedFunctionPointer attribute, so the default
                    // Winapi convention applies, which is stdcall on x86 Windows, as opengl32
                    // uses.
                    if (fn!=IntPtr.Zero)
                        fi.SetValue(this, Marshal.GetDelegateForFunctionPointer(fn, fi.FieldType));
                }
                catch (Exception x)
                {
                    // A "[1]" line means a pointer was found but could not be wrapped as the
                    // field's delegate type; the field stays null, as in the not-found case.
                    Log.WriteLine($"[1] {fi.Name} not found:\n{x}");
                }
            }
        }


        /// <summary>
        /// Coordinates are window pixels from the bottom-left corner, and the rectangle clips
        /// drawing only while GL_SCISSOR_TEST is enabled.
        /// </summary>
        public delegate void del_glScissor(int x, int y, int width, int height);
        public del_glScissor glScissor;

		public delegate void del_glDepthMask(bool flag);
        public del_glDepthMask glDepthMask;

		/// <summary>
		/// count is a number of array elements, not floats or bytes. value must point to count
		/// values here, and to 2 * count values for the vec2 forms below; for example, count 3 with
		/// glUniform2fv reads 6 floats.
		/// </summary>
		public delegate void del_glUniform1fv(int location, int count, nint value);
        public delegate void del_glUniform1iv(int location, int count, nint value);
        public del_glUniform1fv glUniform1fv;
        public del_glUniform1fv glUniform1iv;

        public delegate void del_glUniform2fv(int location, int count, nint value);
        public delegate void del_glUniform2iv(int location, int count, nint value);
        public del_glUniform2fv glUniform2fv;
        public del_glUniform2fv glUniform2iv;

		public delegate void del_glReadBuffer(int mode);
        public del_glReadBuffer glReadBuffer;
		public delegate void del_glDrawBuffer(int mode);
        public del_glReadBuffer glDrawBuffer;

		/// <summary>
		/// Copies the read framebuffer's source rectangle to the draw framebuffer's destination
		/// rectangle, scaling when the sizes differ. For example, 0,0-100,100 onto 0,0-200,200
		/// doubles the image, and filter picks nearest or linear sampling. mask selects the color,
		/// depth and stencil bits.
		/// </summary>
		public delegate void del_glBlitFramebuffer(int srcX0, int srcY0, int srcX1, int srcY1, int dstX0, int dstY0, int dstX1, int dstY1, uint mask, int filter);
        public del_glBlitFramebuffer glBlitFramebuffer;

		public delegate void del_glStencipOp(int sfail, int dpfail, int dppass);
        public del_glStencipOp glStencilOp;

		public delegate void del_glStencilFunc(int func, nint value, uint mask);
        public del_glStencilFunc glStencilFunc;

		public delegate void del_glStencilMask(uint mask);
        public del_glStencilMask glStencilMask;

		public delegate void del_glPolygonOffset(float factor, float units);
		public del_glPolygonOffset glPolygonOffset;

		/// <summary>
		/// Attributes set here reach the shader as integers, whereas glVertexAttribPointer below
		/// converts values to float.
		/// </summary>
		public delegate void del_glVertexAttribIPointer(uint index, int size, int type, int stride, nint ptr);
		public del_glVertexAttribIPointer glVertexAttribIPointer;

		/// <summary>
		/// Divisor 0 advances the attribute once per vertex, and divisor N advances it once every N
		/// instances. With divisor 1 and glDrawArraysInstanced(mode, 0, 6, 100), each of the 100
		/// instances reads the next element, shared by its 6 vertices.
		/// </summary>
		public delegate void del_glVertexAttribDivisor(uint index, uint divisor);
		public del_glVertexAttribDivisor glVertexAttribDivisor;

		public delegate void del_glUniformBlockBinding(uint program, uint index, uint binding);
		public del_glUniformBlockBinding glUniformBlockBinding;

		/// <summary>
		/// Returns GL_INVALID_INDEX, with all bits set, when the program has no active block of
		/// that name. name marshals as a null-terminated ANSI string, the default for string
		/// parameters on delegates.
		/// </summary>
		public delegate uint del_glGetUniformBlockIndex(uint program, string name);
		public del_glGetUniformBlockIndex glGetUniformBlockIndex;

		public delegate void del_glTexImage2DMultisample(int target, int samples, int internalformat, nint width, nint height, bool fixedsamplelocations);
		public del_glTexImage2DMultisample glTexImage2DMultisample;

		/// <summary>
		/// pixels points to width * height * depth texels; passing zero allocates the storage
		/// without uploading any data.
		/// </summary>
		public delegate void del_glTexImage3D(uint target, int level, int internalformat, nint width, nint height, nint depth, int border, int format, int type, nint pixels);
		public del_glTexImage3D glTexImage3D;

		public delegate void del_glTexSubImage3D(uint target, int level, int xoffset, int yoffset, int zoffset, nint width, nint height, nint depth, int format, int type, nint pixels);
		public del_glTexSubImage3D glTexSubImage3D;

		public delegate void del_glGenerateMipmap(int target);
		public del_glGenerateMipmap glGenerateMipmap;

		public delegate void del_glFramebufferTexture(int target, int attachment, uint texture, int level);
		public del_glFramebufferTexture glFramebufferTexture;

		public delegate void del_glDrawArraysInstanced(int mode, int first, int count, int instancecount);
		public del_glDrawArraysInstanced glDrawArraysInstanced;

		public delegate void del_glColorMask(bool red, bool green, bool blue, bool alpha);
		public del_glColorMask glColorMask;

		public delegate void del_glColorMaski(uint buffer, bool red, bool green, bool blue, bool alpha);
		public del_glColorMaski glColorMaski;

		/// <summary>
		/// Binds bytes offset to offset + size of buffer to the indexed slot index. For uniform
		/// buffers, offset must be a multiple of GL_UNIFORM_BUFFER_OFFSET_ALIGNMENT; if that value
		/// is 256, offsets 0, 256 and 512 are valid.
		/// </summary>
		public delegate void del_glBindBufferRange(int count, uint index, uint buffer, nint offset, uint size);
		public del_glBindBufferRange glBindBufferRange;

		/// <summary>
		/// Each call returns and clears one recorded error flag, so clearing all errors means
		/// calling until it returns 0.
		/// </summary>
		public delegate int del_glGetError();
		public del_glGetError glGetError;
		/// <summary>
		/// Returns a pointer to a static null-terminated string owned by the driver. Read it with
		/// Marshal.PtrToStringAnsi and do not free it.
		/// </summary>
		public delegate nint del_glGetString(uint name);
		public del_glGetString glGetString;

		/// <summary>
		/// glFinish blocks until all earlier commands have completed, while glFlush only submits
		/// them and returns at once.
		/// </summary>
		public delegate void del_glFinish();
		public delegate void del_glFlush();
		public del_glFlush glFinish;
		public del_glFlush glFlush;

		/// <summary>
		/// glClearDepth takes a double and glClearDepthf a float. They are bound separately, so
		/// either field can be null on its own.
		/// </summary>
		public delegate void del_glClearDepth(double depth);
		public del_glClearDepth glClearDepth;

		public delegate void del_glClearDepthf(float depth);
		public del_glClearDepthf glClearDepthf;

		public delegate void del_glClearColor(float red, float green, float blue, float alpha);
		public del_glClearColor glClearColor;


		public delegate void del_glClear(uint mask);
		public del_glClear glClear;

        /// <summary>
        /// One delegate type serves the unsigned, signed and float forms. value points to four
        /// components when buffer is GL_COLOR, with drawBuffer selecting the draw buffer, and to
        /// one value for GL_DEPTH or GL_STENCIL.
        /// </summary>
        public delegate void del_glClearBuffer(uint buffer, int drawBuffer, nint value);
        public del_glClearBuffer glClearBufferuiv;
        public del_glClearBuffer glClearBufferiv;
        public del_glClearBuffer glClearBufferfv;

		public delegate void del_glViewport(int x, int y, int width, int height);
		public del_glViewport glViewport;

		public delegate void del_glEnable(uint cap);
		public delegate void del_glDisable(uint cap);
		public del_glEnable glEnable;
		public del_glEnable glDisable;

		public delegate void del_glBlendFunc(uint sfactor, uint dfactor);
		public del_glBlendFunc glBlendFunc;

		public delegate void del_glBlendFunci(uint buffer, uint sfactor, uint dfactor);
		public del_glBlendFunci glBlendFunci;

		public delegate void del_glBlendFuncSeparate(uint sRGB, uint dRGB, uint sAlpha, uint dAlpha);
		public del_glBlendFuncSeparate glBlendFuncSeparate;

		public delegate void del_glDepthFunc(uint func);
		public del_glDepthFunc glDepthFunc;

		public delegate void del_glDepthRange(double near, double far);
		public del_glDepthRange glDepthRange;

		public delegate void del_glPolygonMode(int face, int mode);
		public del_glPolygonMode glPolygonMode;

		public delegate void del_glCullFace(int mode);
		public del_glCullFace glCullFace;


		public delegate void del_glFrontFace(int mode);
		public del_glFrontFace glFrontFace;

		public delegate void del_glGetIntegerv(uint pname, out int params_notkeyword);
		public del_glGetIntegerv glGetIntegerv;

		/// <summary>
		/// Row alignment matters for uploads. With GL_UNPACK_ALIGNMENT at its default of 4, a
		/// 5-pixel RGB row of 15 bytes is read as 16; setting it to 1 makes tightly packed rows
		/// load correctly.
		/// </summary>
		public delegate void del_glPixelStorei(uint pname, int param);
		public del_glPixelStorei glPixelStorei;

		public delegate void del_glBindTexture(uint target, uint texture);
		public del_glBindTexture glBindTexture;

		public delegate void del_glTexParameteri(uint target, uint pname, int param);
		public del_glTexParameteri glTexParameteri;


		/// <summary>
		/// Storage allocated this way is immutable in size. A full mip chain for 256 x 256 takes
		/// levels = log2(256) + 1 = 9.
		/// </summary>
		public delegate void del_glTexStorage2D(uint target, nint levels, int internalformat, nint width, nint height);
		public del_glTexStorage2D glTexStorage2D;

		public delegate void del_glTexStorage3D(uint target, nint levels, int internalformat, nint width, nint height, int depth);
		public del_glTexStorage3D glTexStorage3D;

		/// <summary>
		/// pixels of zero allocates the level without uploading data, and rows are read according
		/// to the unpack alignment set through glPixelStorei.
		/// </summary>
		public delegate void del_glTexImage2D(uint target, int level, int internalformat, nint width, nint height, int border, int format, int type, nint pixels);
		public del_glTexImage2D glTexImage2D;

		public delegate void del_glTexSubImage2D(uint target, int level, int xoffset, int yoffset, nint width, nint height, int format, int type, nint pixels);
		public del_glTexSubImage2D glTexSubImage2D;

		public delegate void del_glTexBuffer(uint target, int format, uint buffer);
		public del_glTexBuffer glTexBuffer;

		/// <summary>
		/// pixels must have room for the whole rectangle; 100 x 50 in RGBA unsigned bytes needs 100
		/// * 50 * 4 = 20000 bytes.
		/// </summary>
		public delegate void del_glReadPixels(int x, int y, int width, int height, int format, int type, nint pixels);
		public del_glReadPixels glReadPixels;


		public delegate void del_glGetTexImage(uint target, int level, int format, int type, nint pixels);
		public del_glGetTexImage glGetTexImage;

		public delegate void del_glGetTexLevelParameteriv(uint target, int level, int pname, out int val);
		public del_glGetTexLevelParameteriv glGetTexLevelParameteriv;


		public delegate uint del_glCreateShader(uint type);
		public del_glCreateShader glCreateShader;

		/// <summary>
		/// Each srcs element marshals as a null-terminated string. A lengths of zero tells GL to
		/// read every string up to its terminator.
		/// </summary>
		public delegate void del_glShaderSource(uint shader, int count, string[] srcs, nint lengths);
		public del_glShaderSource glShaderSource;

		/// <summary>
		/// The StringBuilder's capacity must be at least bufSize. GL writes up to bufSize - 1
		/// characters plus a terminator and reports the written length through length.
		/// </summary>
		public delegate void del_glGetShaderInfoLog(uint shader, int bufSize, out int length, StringBuilder infoLog);
		public del_glGetShaderInfoLog glGetShaderInfoLog;

		public delegate void del_glGetProgramInfoLog(uint shader, int bufSize, out int length, StringBuilder infoLog);
		public del_glGetProgramInfoLog glGetProgramInfoLog;

		public delegate void del_glDeleteShader(uint shader);
		public del_glDeleteShader glDeleteShader;

		/// <summary>
		/// After glCompileShader, query GL_COMPILE_STATUS here; GL_INFO_LOG_LENGTH gives the buffer
		/// size needed for glGetShaderInfoLog.
		/// </summary>
		public delegate void del_glGetShaderiv(uint shader, int pname, out int valOut);
		public del_glGetShaderiv glGetShaderiv;

		public delegate void del_glGetProgramiv(uint program, int pname, out int valOut);
		public del_glGetProgramiv glGetProgramiv;


		public delegate void del_glCompileShader(uint shader);
		public del_glCompileShader glCompileShader;

		/// <summary>
		/// Returns -1 for a name that is missing or optimised out, and uniform calls with location
		/// -1 are silently ignored.
		/// </summary>
		public delegate int del_glGetUniformLocation(uint program, string name);
		public del_glGetUniformLocation glGetUniformLocation;

		public delegate int del_glGetAttribLocation(uint program, string name);
		public del_glGetAttribLocation glGetAttribLocation;

        /// <summary>
        /// Takes effect only at the next glLinkProgram, so it must be called between attaching
        /// shaders and linking.
        /// </summary>
        public delegate void del_glBindAttribLocation(uint program, uint index, string name);
        public del_glBindAttribLocation glBindAttribLocation;

		public delegate uint del_glCreateProgram();
		public del_glCreateProgram glCreateProgram;

		public delegate void del_glAttachShader(uint program, uint shader);
		public del_glAttachShader glAttachShader;

		/// <summary>
		/// Like attribute bindings, this applies only after the next glLinkProgram.
		/// </summary>
		public delegate void del_glBindFragDataLocation(uint program, uint colorNumber, string name);
		public del_glBindFragDataLocation glBindFragDataLocation;

		public delegate void del_glLinkProgram(uint program);
		public del_glLinkProgram glLinkProgram;

		/// <summary>
		/// value points to 16 * count floats, read column-major when transpose is false.
		/// </summary>
		public delegate void del_glUniformMatrix4fv(int location, int count, bool transpose, nint value);
		public del_glUniformMatrix4fv glUniformMatrix4fv;

		public delegate void del_glUniform1i(int location, int x);
		public del_glUniform1i glUniform1i;

		public delegate void del_glUniform1ui(int location, uint x);
		public del_glUniform1ui glUniform1ui;

		public delegate void del_glUniform1f(int location, float x);
		public del_glUniform1f glUniform1f;

		public delegate void del_glUniform3fv(int location, int count, nint value);
		public del_glUniform3fv glUniform3fv;

		public delegate void del_glUniform3f(int location, float x, float y, float p);
		public del_glUniform3f glUniform3f;

		public delegate void del_glUniform4fv(int location, int count, nint value);
		public del_glUniform4fv glUniform4fv;

		public delegate void del_glUniform4f(int location, float x, float y, float p, float q);
		public del_glUniform4f glUniform4f;

		public delegate void del_glUseProgram(uint program);
		public del_glUseProgram glUseProgram;

		/// <summary>
		/// The format written here must be passed back unchanged to glProgramBinary, and bufSize
		/// should come from GL_PROGRAM_BINARY_LENGTH.
		/// </summary>
		public delegate void del_glGetProgramBinary(uint program, uint bufSize, out uint length, out int format, nint data);
		public del_glGetProgramBinary glGetProgramBinary;

		public delegate void del_glProgramBinary(uint program, int format, nint data, uint length);
		public del_glProgramBinary glProgramBinary;

		public delegate void del_glDrawArrays(int mode, int first, int count);
		public del_glDrawArrays glDrawArrays;

		/// <summary>
		/// first and count each point to drawCount ints, one pair per draw.
		/// </summary>
		public delegate void del_glMultiDrawArrays(int mode, nint first, nint count, int drawCount);
		public del_glMultiDrawArrays glMultiDrawArrays;

		public delegate void del_glEnableVertexAttribArray(uint index);
		public del_glEnableVertexAttribArray glEnableVertexAttribArray;

		public delegate void del_glDisableVertexAttribArray(uint index);
		public del_glDisableVertexAttribArray glDisableVertexAttribArray;

		public delegate void del_glVertexAttribPointer(uint index, int size, int type, bool normalized, int stride, nint ptr);
		public del_glVertexAttribPointer glVertexAttribPointer;

		public delegate void del_glDetachShader(uint program, uint shader);
		public del_glDetachShader glDetachShader;

		public delegate void del_glValidateProgram(uint program);
		public del_glValidateProgram glValidateProgram;

		public delegate void del_glDeleteProgram(uint program);
		public del_glDeleteProgram glDeleteProgram;


		/// <summary>
		/// GL writes count names into the array, so its length must be at least count. A blittable
		/// array is pinned during the call, so the written names are visible afterwards.
		/// </summary>
		public delegate void del_glGenBuffers(int count, uint[] buffers);
		public del_glGenBuffers glGenBuffers;

		/// <summary>
		/// buffers points to count names; the pointer must stay valid for the duration of the call.
		/// </summary>
		public delegate void del_glDeleteBuffers(int count, nint buffers);
		public del_glDeleteBuffers glDeleteBuffers;

		public delegate void del_glBindBuffer(int count, uint buffer);
		public del_glBindBuffer glBindBuffer;

		public delegate void del_glBufferData(int target, uint size, nint data, int usage);
		public del_glBufferData glBufferData;

		public delegate void del_glBufferSubData(int target, nint offset, uint size, nint data);
		public del_glBufferSubData glBufferSubData;

		public delegate void del_glBufferStorage(int target, uint size, nint data, uint flags);
		public del_glBufferStorage glBufferStorage;

		/// <summary>
		/// Returns a sync handle to wait on with glClientWaitSync, whose timeout is in nanoseconds.
		/// Each handle must be released with glDeleteSync.
		/// </summary>
		public delegate nint del_glFenceSync(int condition, uint flags);
		public del_glFenceSync glFenceSync;

		public delegate int del_glClientWaitSync(nint sync, uint flags, ulong timeout);
		public del_glClientWaitSync glClientWaitSync;

		public delegate void del_glDeleteSync(nint sync);
		public del_glDeleteSync glDeleteSync;

		public delegate void del_glCopyBufferSubData(int readTarget, int writeTarget, nint readOffset, nint writeOffset, uint size);
		public del_glCopyBufferSubData glCopyBufferSubData;

		public delegate nint del_glMapBuffer(int target, int access);
		public del_glMapBuffer glMapBuffer;

		/// <summary>
		/// The returned pointer is valid only until glUnmapBuffer, which returns false if the
		/// buffer's contents were lost while mapped.
		/// </summary>
		public delegate nint del_glMapBufferRange(int target, nint offset, uint length, uint access);
		public del_glMapBufferRange glMapBufferRange;

		public delegate nint del_glFlushMappedBufferRange(int target, nint offset, uint length);
		public del_glFlushMappedBufferRange glFlushMappedBufferRange;

		public delegate bool del_glUnmapBuffer(int target);
		public del_glUnmapBuffer glUnmapBuffer;

		public delegate void del_glGetBufferParameteriv(int target, int value, nint data);
		public del_glGetBufferParameteriv glGetBufferParameteriv;


		public delegate void del_glGenTextures(int count, uint[] Textures);
		public del_glGenTextures glGenTextures;

		public delegate void del_glDeleteTextures(int count, nint Textures);
		public del_glDeleteTextures glDeleteTextures;


		public delegate void del_glGenVertexArrays(int count, uint[] VertexArrays);
		public del_glGenVertexArrays glGenVertexArrays;

		public delegate void del_glDeleteVertexArrays(int count, nint VertexArrays);
		public del_glDeleteVertexArrays glDeleteVertexArrays;

		public delegate void del_glBindVertexArray(uint VertexArray);
		public del_glBindVertexArray glBindVertexArray;

		/// <summary>
		/// texture is GL_TEXTURE0 plus the unit number, not the bare unit index.
		/// </summary>
		public delegate void del_glActiveTexture(int texture);
		public del_glActiveTexture glActiveTexture;


		public delegate void del_glGenFramebuffers(int count, uint[] Framebuffers);
		public del_glGenFramebuffers glGenFramebuffers;

		public delegate void del_glDeleteFramebuffers(int count, nint Framebuffers);
		public del_glDeleteFramebuffers glDeleteFramebuffers;

		/// <summary>
		/// Binding zero restores the default window framebuffer.
		/// </summary>
		public delegate void del_glBindFramebuffer(int target, uint VertexArray);
		public del_glBindFramebuffer glBindFramebuffer;

		public delegate void del_glFramebufferTexture2D(int target, int attachment, int textarget, uint texture, int level);
		public del_glFramebufferTexture2D glFramebufferTexture2D;

		/// <summary>
		/// Returns GL_FRAMEBUFFER_COMPLETE only when the bound framebuffer's attachments can be
		/// rendered to.
		/// </summary>
		public delegate int del_glCheckFramebufferStatus(int target);
		public del_glCheckFramebufferStatus glCheckFramebufferStatus;


		public delegate int del_glGenRenderbuffers(int count, uint[] buffers);
		public del_glGenRenderbuffers glGenRenderbuffers;

		public delegate void del_glDeleteRenderbuffers(int n, nint renderbuffers);
		public del_glDeleteRenderbuffers glDeleteRenderbuffers;

		public delegate int del_glBindRenderbuffer(int target, uint renderbuffer);
		public del_glBindRenderbuffer glBindRenderbuffer;

		public delegate void del_glRenderbufferStorage(int target, int internalformat, int width, int height);
		public del_glRenderbufferStorage glRenderbufferStorage;

		public delegate void del_glFramebufferRenderbuffer(int target, int attachment, int renderbuffertarget, uint renderbuffer);
		public del_glFramebufferRenderbuffer glFramebufferRenderbuffer;


		/// <summary>
		/// bufs points to n attachment enums, one per fragment output.
		/// </summary>
		public delegate void del_glDrawBuffers(int n, nint bufs);
		public del_glDrawBuffers glDrawBuffers;


		public delegate void del_glGenQueries(int count, uint[] queries);
		public del_glGenQueries glGenQueries;

		public delegate void del_glDeleteQueries(int count, nint queries);
		public del_glDeleteQueries glDeleteQueries;

		public delegate void del_glBeginQuery(int target, uint id);
		public del_glBeginQuery glBeginQuery;

		public delegate void del_glEndQuery(int target);
		public del_glEndQuery glEndQuery;

		/// <summary>
		/// With target GL_TIMESTAMP, this records the GPU time once all earlier commands have
		/// completed.
		/// </summary>
		public delegate void del_glQueryCounter(uint id, int target);
		public del_glQueryCounter glQueryCounter;

		public delegate void del_glGetQueryObjectiv(uint id, uint pname, out int param);
		public del_glGetQueryObjectiv glGetQueryObjectiv;

		public delegate void del_glGetQueryObjectuiv(uint id, uint pname, out uint param);
		public del_glGetQueryObjectuiv glGetQueryObjectuiv;

		public delegate void del_glGetQueryObjecti64v(uint id, uint pname, out long param);
		public del_glGetQueryObjecti64v glGetQueryObjecti64v;

		/// <summary>
		/// Results come in nanoseconds, so the difference between two timestamp queries is the
		/// elapsed GPU time.
		/// </summary>
		public delegate void del_glGetQueryObjectui64v(uint id, uint pname, out ulong param);
		public del_glGetQueryObjectui64v glGetQueryObjectui64v;


		/// <summary>
		/// These buffer-object query forms are looked up by name like the rest and stay null when
		/// the driver does not export them.
		/// </summary>
		public delegate void del_glGetQueryBufferObjectiv(uint id, uint buffer, uint pname, out int param);
		public del_glGetQueryBufferObjectiv glGetQueryBufferObjectiv;

		public delegate void del_glGetQueryBufferObjectuiv(uint id, uint buffer, uint pname, out uint param);
		public del_glGetQueryBufferObjectuiv glGetQueryBufferObjectuiv;

		public delegate void del_glGetQueryBufferObjecti64v(uint id, uint buffer, uint pname, out long param);
		public del_glGetQueryBufferObjecti64v glGetQueryBufferObjecti64v;

		public delegate void del_glGetQueryBufferObjectui64v(uint id, uint buffer, uint pname, out ulong param);
		public del_glGetQueryBufferObjectui64v glGetQueryBufferObjectui64v;


    }
}
