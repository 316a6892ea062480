using System;
using Topten.GuiKit.Logging;

namespace Topten.GuiKit.OpenGL
{
    /// <summary>
    /// A compiled OpenGL shader
    /// </summary>
    public class Shader : GlContextObject
    {
        uint _shaderHandle;

        /// <summary>
        /// Compiles a shader, throwing if it fails to compile
        /// </summary>
        public Shader(ShaderType type, string source)
        {
            _shaderHandle = Gl.CreateShader(type);
            Gl.ShaderSource(_shaderHandle, new string[] { source });
            Gl.CompileShader(_shaderHandle);

            // The log is read before the status, so warnings are logged even on success, and on
            // failure the message carries the log.
            Gl.GetShader(_shaderHandle, ShaderParameterName.InfoLogLength, out var infoLen);
            string logInfo = "n/a";
            if (infoLen > 0)
            {
                // Ten characters of slack over the reported length, which already counts the
                // terminator.
                var builder = new System.Text.StringBuilder(infoLen + 10);
                Gl.GetShaderInfoLog(_shaderHandle, infoLen + 10, out infoLen, builder);
                logInfo = builder.ToString();
                if (!string.IsNullOrEmpty(logInfo))
                    Log.WriteLine("Shader compile log:\n{0}", logInfo);
            }

            Gl.GetShader(_shaderHandle, ShaderParameterName.CompileStatus, out var compiled);
            if (compiled == 0)
            {
                // The throw means the caller never receives this object, so the shader handle has
                // to be released here.
                Dispose();
                throw new InvalidOperationException($"Failed to compile shader: {logInfo}");
            }
        }

        /// <summary>
        /// The GL shader handle
        /// </summary>
        public uint ShaderHandle => _shaderHandle;

        /// <summary>
        /// Zeroing the handle makes a repeated Dispose delete nothing further.
        /// </summary>
        public override void Dispose()
        {
            if (_shaderHandle != 0)
            {
                Gl.DeleteShader(_shaderHandle);
                _shaderHandle = 0;
            }
            base.Dispose();
        }
    }
}
