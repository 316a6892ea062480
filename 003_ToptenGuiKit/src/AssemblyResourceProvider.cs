using Topten.GuiKit.Gtl;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;

namespace Topten.GuiKit
{
    /// <summary>
    /// A <see cref="IResourceProvider"/> that fetches resources from an assembly manifset.
    /// </summary>
    /// <remarks>
    /// Most UIKitApp assemblies contain a resource file called 'Resources.resx'.  Resources stored
    /// in this file can be accessed by constructing an <see cref="AssemblyResourceProvider" /> from the 
    /// <see cref="Assembly" /> object of the assembly containing the res file.
    /// </remarks>
    public class AssemblyResourceProvider : IResourceProvider
    {
        List<AssemblyEntry> _assemblies = new List<AssemblyEntry>();

        class AssemblyEntry
        {
            public Assembly assembly;
        }

        /// <summary>
        /// Construct a new <see cref="AssemblyResourceProvider" /> to resource resources from a specified assembly.
        /// </summary>
        /// <param name="assemblies">The assemblies</param>
        public AssemblyResourceProvider(params Assembly[] assemblies)
        {
            // Assemblies are searched in the given order; the first match wins.
            _assemblies.AddRange(assemblies.Select(x => new AssemblyEntry() { assembly = x }));
        }

        /// <summary>
        /// Construct a new <see cref="AssemblyResourceProvider" /> to resource resources from a specified assembly.
        /// </summary>
        /// <param name="assembly">The assembly</param>
        /// <param name="prefix">'Resources'</param>
        public AssemblyResourceProvider(Assembly assembly, string prefix = null)
        {
            // The prefix argument is ignored; the ".Resources." prefix is always tried as the
            // second pass.
            _assemblies.Add(new AssemblyEntry() { assembly = assembly });
        }

        /// <summary>
        /// Gets human readable name of the resource provider
        /// </summary>
        public string Name => "AssemblyResourceProvider";

        /// <summary>
        /// Attempt to open a named resource stream
        /// </summary>
        /// <param name="name">Resource name</param>
        /// <returns>A stream or null</returns>
        public Stream TryOpenStream(string name)
        {
            // Determine actual resource
            foreach (var e in _assemblies)
            {
                // The first pass uses the exact manifest name in every assembly, before any
                // prefixed lookup.
                var res = e.assembly.GetManifestResourceStream(name);
                if (res != null)
                    return res;
            }

            // Try again, but prefix resourece with '<AssemblyName>.Resources'
            foreach (var e in _assemblies)
            {
                // For an assembly named "MyApp" and name "a.png", this looks up
                // "MyApp.Resources.a.png".
                var rr = e.assembly.GetName().Name + ".Resources." + name;
                var res = e.assembly.GetManifestResourceStream(rr);
                if (res != null)
                    return res;
            }

            return null;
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
                // The stream is opened only to test for it and is disposed at once.
                using (var stream = TryOpenStream(name))
                {
                    return stream != null;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
