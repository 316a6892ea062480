using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Topten.GuiKit.Gtl
{
    /// <summary>
    /// Finds theme packages (and the resources they refer to) among the embedded resources of
    /// assemblies
    /// </summary>
    public class PackageProvider
    {
        List<(Assembly assembly, string prefix)> _assemblies = new List<(Assembly, string)>();

        /// <summary>
        /// The extension tried after a package name given without one
        /// </summary>
        public string DefaultExtensions { get; set; }

        /// <summary>
        /// Serves the packages and resources whose names start with a prefix (eg: "GuiKit.") from
        /// the embedded resources of an assembly, under the same names
        /// </summary>
        public void AddAssembly(Assembly assembly, string prefix)
        {
            _assemblies.Add((assembly, prefix ?? ""));
        }

        /// <summary>
        /// Opens a resource by name, or returns null
        /// </summary>
        public Stream TryOpenStream(string name)
        {
            foreach (var (assembly, prefix) in _assemblies)
            {
                if (!name.StartsWith(prefix))
                    continue;
                var stream = assembly.GetManifestResourceStream(name);
                if (stream != null)
                    return stream;
            }
            return null;
        }

        /// <summary>
        /// Opens a package by name, trying the name as given and then with the default extension
        /// </summary>
        public Stream TryOpenPackage(string name)
        {
            return TryOpenStream(name) ?? (DefaultExtensions == null ? null : TryOpenStream(name + DefaultExtensions));
        }
    }
}
