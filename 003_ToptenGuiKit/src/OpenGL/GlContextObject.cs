using System;

namespace Topten.GuiKit.OpenGL
{
    /// <summary>
    /// Base class of objects that live in an OpenGL context (buffers, textures, shaders); they
    /// must be disposed while their context is current.
    /// </summary>
    public abstract class GlContextObject : IDisposable
    {
        /// <summary>
        /// Frees the object's OpenGL resources
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
