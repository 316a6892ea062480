using System.IO;

namespace Topten.GuiKit
{
    /// <summary>
    /// A source of named resources (images, theme files) opened as streams
    /// </summary>
    public interface IResourceProvider
    {
        /// <summary>
        /// Human readable name of the provider
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Opens a named resource, or returns null if there's no such resource
        /// </summary>
        Stream TryOpenStream(string name);

        /// <summary>
        /// Tests whether a named resource exists
        /// </summary>
        bool DoesStreamExist(string name);
    }
}

namespace Topten.GuiKit
{
    public static class IResourceProviderExtensions
    {
        /// <summary>
        /// Opens a named resource, throwing if there's no such resource
        /// </summary>
        public static Stream OpenStream(this IResourceProvider This, string name)
        {
            var stream = This.TryOpenStream(name);
            if (stream == null)
                throw new FileNotFoundException($"Resource '{name}' not found in {This.Name}", name);
            return stream;
        }
    }
}
