using Topten.GuiKit.Gtl;
using System.IO;
using System.Linq;

namespace Topten.GuiKit
{
    /// <summary>
    /// Implementes a <see cref="IResourceProvider"/> that loads resources from a specified folder.
    /// </summary>
    public class FolderResourceProvider : IResourceProvider
    {
        string _folder;

        /// <summary>
        /// Construct with a folder
        /// </summary>
        /// <param name="folder">The folder from which to load resources</param>
        public FolderResourceProvider(string folder)
        {
            _folder = folder;
        }

        /// <summary>
        /// Gets the readable name
        /// </summary>
        public string Name => "FolderResourceProvider";

        /// <summary>
        /// Attempt to open a named resource stream
        /// </summary>
        /// <param name="name">Resource name</param>
        /// <returns>A stream or null</returns>
        public Stream TryOpenStream(string name)
        {
            try
            {
                // Any failure, including a missing file, bad name or access denied, gives null.
                // Names containing ".." or absolute paths are combined as given.
                return File.OpenRead(Path.Combine(_folder, name));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Tests a named resource stream exists
        /// </summary>
        /// <param name="name">Resource name</param>
        /// <returns>True or false</returns>
        public bool DoesStreamExist(string name)
        {
            try
            {
                // File.Exists itself returns false on bad paths; the catch covers Path.Combine
                // rejecting the name.
                return File.Exists(Path.Combine(_folder, name));
            }
            catch
            {
                return false;
            }
        }
    }
}
