using System;
using SkiaSharp;
using Topten.GuiKit.Logging;

namespace Topten.GuiKit.OpenGL
{
	/// <summary>
	/// Wraps a shader program
	/// </summary>
	public class ShaderProgramGeometry : GlContextObject
	{
		private Shader? _vertexShader;
		private Shader? _geometryShader;
		private Shader? _fragmentShader;
		private uint _programHandle;

		public ShaderProgramGeometry(string vertexShaderSource, string geometryShaderSource, string fragmentShaderSource)
		{
			// If any shader fails to compile, the shaders already created are released before the
			// exception propagates; Dispose skips fields that are still null.
			try
			{
				_vertexShader = new Shader(ShaderType.VertexShader, vertexShaderSource);
				_geometryShader = new Shader(ShaderType.GeometryShader, geometryShaderSource);
				_fragmentShader = new Shader(ShaderType.FragmentShader, fragmentShaderSource);
			}
			catch (Exception)
			{
				Dispose();
				throw;
			}

			// Linking runs only once all three shaders have compiled.
			LinkProgram();
		}

		/// <summary>
		/// Returns a shader program uniform location
		/// </summary>
		/// <param name="name">The name of the uniform parameter</param>
		/// <returns>A handle to the uniform location.</returns>
		public int GetUniformLocation(String name)
		{
			return Gl.GetUniformLocation(Handle, name);
		}

		/// <summary>
		/// Returns a shader program attribute location
		/// </summary>
		/// <param name="name">The name of the attribute parameter</param>
		/// <returns>A handle to the uniform location.</returns>
		public uint GetAttribLocation(String name)
		{
			return (uint)Gl.GetAttribLocation(Handle, name);
		}

		/// <summary>
		/// Gets the underlying OpenGL handle.
		/// </summary>
		public uint Handle => _programHandle;

		/// <summary>
		/// Activates this shader program
		/// </summary>
		public virtual void UseProgram()
		{
			Gl.UseProgram(Handle);
		}

		/// <summary>
		/// Validates this program.
		/// </summary>
		public void ValidateProgram()
		{
			Gl.ValidateProgram(_programHandle);
			int infoLen;
			Gl.GetProgram(_programHandle, ProgramProperty.InfoLogLength, out infoLen);
			string logInfo = "n/a";
			if (infoLen > 0)
			{
				// The builder and the maximum length passed to GL are both padded by 10 characters
				// beyond the reported log length.
				var builder = new System.Text.StringBuilder(infoLen + 10);
				Gl.GetProgramInfoLog(_programHandle, infoLen + 10, out infoLen, builder);
				logInfo = builder.ToString();
				Log.WriteLine("Program validate log:\n{0}", logInfo);
			}

			int linked;
			Gl.GetProgram(_programHandle, ProgramProperty.LinkStatus, out linked);
			if (linked == 0)
			{
				throw new InvalidOperationException("Shader program failed to validate - check log for details");
			}
		}

		/// <summary>
		/// Frees the underyling shaders and program.
		/// </summary>
		public override void Dispose()
		{
			// Each resource is nulled or zeroed after release, so Dispose can run more than once,
			// including from the constructor's failure path.
			if (_vertexShader != null)
			{
				_vertexShader.Dispose();
				_vertexShader = null;
			}

			if (_geometryShader != null)
			{
				_geometryShader.Dispose();
				_geometryShader = null;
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
		/// Links the shader program.
		/// </summary>
		private void LinkProgram()
		{
			// A nonzero handle means the program is already linked, so this never links twice.
			if (_programHandle == 0)
			{
				_programHandle = LinkProgramInternal();
			}
		}

		/// <summary>
		/// Links the shader program.
		/// </summary>
		/// <returns>The shader programs OpenGL handle</returns>
		private uint LinkProgramInternal()
		{
			// Create it
			uint programHandle = Gl.CreateProgram();

			// Attach  them
			Gl.AttachShader(programHandle, _vertexShader.ShaderHandle);
			// The geometry stage sits between vertex and fragment, so all three must be attached
			// before linking.
			Gl.AttachShader(programHandle, _geometryShader.ShaderHandle);
			Gl.AttachShader(programHandle, _fragmentShader.ShaderHandle);

			// Link
			Gl.LinkProgram(programHandle);

			// Get info log
			int infoLen;
			Gl.GetProgram(programHandle, ProgramProperty.InfoLogLength, out infoLen);

			string logInfo = "n/a";
			if (infoLen > 0)
			{
				var builder = new System.Text.StringBuilder(infoLen + 10);
				Gl.GetProgramInfoLog(programHandle, infoLen + 10, out infoLen, builder);
				logInfo = builder.ToString();
				if (!string.IsNullOrEmpty(logInfo))
				{
					Log.WriteLine("Program link log:\n{0}", logInfo);
				}
			}

			// Detach them
			Gl.DetachShader(programHandle, _vertexShader.ShaderHandle);
			Gl.DetachShader(programHandle, _geometryShader.ShaderHandle);
			Gl.DetachShader(programHandle, _fragmentShader.ShaderHandle);

			// Check for errors
			int linked;
			Gl.GetProgram(programHandle, ProgramProperty.LinkStatus, out linked);
			// The exception text carries the link log, or "n/a" when the driver reported no log.
			if (linked == 0)
			{
				throw new InvalidOperationException($"Failed to link shader program: {logInfo}");
			}

			// Done
			return programHandle;
		}
	}
}
