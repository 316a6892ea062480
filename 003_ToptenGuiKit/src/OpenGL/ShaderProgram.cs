using System;
using Topten.GuiKit.Logging;

namespace Topten.GuiKit.OpenGL
{
    /// <summary>
    /// A linked vertex and fragment shader program
    /// </summary>
    public class ShaderProgram : GlContextObject
    {
        private Shader _vertexShader;
        private Shader _fragmentShader;
        private uint _programHandle;

        /// <summary>
        /// If the second shader fails to compile, the first is released before the exception
        /// propagates.
        /// </summary>
        public ShaderProgram(string vertexShaderSource, string fragmentShaderSource)
        {
            try
            {
                _vertexShader = new Shader(ShaderType.VertexShader, vertexShaderSource);
                _fragmentShader = new Shader(ShaderType.FragmentShader, fragmentShaderSource);
            }
            catch (Exception)
            {
                // Dispose copes with null shaders and a zero program handle, so it works on a
                // part-built object.
                Dispose();
                throw;
            }

            _programHandle = LinkProgram();
        }

        public int GetUniformLocation(string name)
        {
            return Gl.GetUniformLocation(Handle, name);
        }

        /// <summary>
        /// A name that is not found (-1) becomes uint.MaxValue, 4294967295, after the cast.
        /// </summary>
        public uint GetAttribLocation(string name)
        {
            return (uint)Gl.GetAttribLocation(Handle, name);
        }

        public uint Handle => _programHandle;

        public virtual void UseProgram()
        {
            Gl.UseProgram(Handle);
        }

        public override void Dispose()
        {
            if (_vertexShader != null)
            {
                _vertexShader.Dispose();
                _vertexShader = null;
            }

            if (_fragmentShader != null)
            {
                _fragmentShader.Dispose();
                _fragmentShader = null;
            }

            if (_programHandle != 0)
            {
                Gl.DeleteProgram(_programHandle);
                _programHandle = 0;
            }

            base.Dispose();
        }

        /// <summary>
        /// Creates and links a program from the two compiled shaders and returns its handle; throws
        /// if linking fails.
        /// </summary>
        private uint LinkProgram()
        {
            uint programHandle = Gl.CreateProgram();
            Gl.AttachShader(programHandle, _vertexShader.ShaderHandle);
            Gl.AttachShader(programHandle, _fragmentShader.ShaderHandle);
            Gl.LinkProgram(programHandle);

            Gl.GetProgram(programHandle, ProgramProperty.InfoLogLength, out var infoLen);
            string logInfo = "n/a";
            if (infoLen > 0)
            {
                // Same ten-character slack as in the shader log read.
                var builder = new System.Text.StringBuilder(infoLen + 10);
                Gl.GetProgramInfoLog(programHandle, infoLen + 10, out infoLen, builder);
                logInfo = builder.ToString();
                if (!string.IsNullOrEmpty(logInfo))
                    Log.WriteLine("Program link log:\n{0}", logInfo);
            }

            // The linked program keeps its own executable, so the shaders can be detached on both
            // the success and failure paths and later deleted on their own.
            Gl.DetachShader(programHandle, _vertexShader.ShaderHandle);
            Gl.DetachShader(programHandle, _fragmentShader.ShaderHandle);

            Gl.GetProgram(programHandle, ProgramProperty.LinkStatus, out var linked);
            if (linked == 0)
            {
                // The handle was never stored in the field, so Dispose would not delete it; it is
                // deleted here instead.
                Gl.DeleteProgram(programHandle);
                throw new InvalidOperationException($"Failed to link shader program: {logInfo}");
            }

            return programHandle;
        }
    }
}
