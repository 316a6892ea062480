using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Topten.GuiKit.Gtl
{
    /// <summary>
    /// A loaded theme package: the classes it defines and the resources it refers to.
    /// </summary>
    /// <remarks>
    /// Stand-in: the theme language's interpreter isn't part of the source, so a package's text is
    /// loaded but defines no classes; every class comes back as a new default instance of the
    /// requested type (once per class name and arguments), its unset fonts the toolkit's default font
    /// and its unset tables empty.
    /// </remarks>
    public class Context : IResourceProvider
    {
        public Environment Environment { get; set; }

        public PackageProvider PackageProvider { get; set; }

        /// <summary>
        /// Values for parameters marked with <see cref="ImplicitArgumentAttribute"/>, by name
        /// </summary>
        public Dictionary<string, object> ImplicitArgumentValues { get; } = new Dictionary<string, object>();

        /// <summary>
        /// The name of the package loaded (null if none)
        /// </summary>
        public string PackageName { get; private set; }

        /// <summary>
        /// The package's source text
        /// </summary>
        public string Source { get; private set; }

        /// <summary>
        /// Loads a package through the package provider
        /// </summary>
        public void LoadPackage(string packageName)
        {
            using (var stream = PackageProvider?.TryOpenPackage(packageName))
            {
                if (stream == null)
                    throw new FileNotFoundException($"Theme package '{packageName}' not found", packageName);
                using (var reader = new StreamReader(stream))
                {
                    Source = reader.ReadToEnd();
                }
            }
            PackageName = packageName;
            _classInstances.Clear();
        }

        Dictionary<string, object> _classInstances = new Dictionary<string, object>();

        static string ClassKey<T>(string className, object[] templateArgs)
        {
            var args = templateArgs == null ? "" : string.Join(",", templateArgs.Select(x => x?.ToString() ?? "null"));
            return $"{typeof(T).FullName}:{className}({args})";
        }

        /// <summary>
        /// The instance of a class of the package for the given arguments
        /// </summary>
        public T GetClass<T>(string className, object[] templateArgs) where T : class, new()
        {
            var key = ClassKey<T>(className, templateArgs);
            if (_classInstances.TryGetValue(key, out var instance))
                return (T)instance;

            var created = new T();
            // The package would give each font the class draws with: an unset one is the toolkit's default font.
            foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance).Where(x => x.FieldType == typeof(Font) && x.GetValue(created) == null))
                field.SetValue(created, SystemMetrics.DefaultFont);
            // Each table it gives (the rack view's wire colours by kind) is there, with no entry.
            foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance).Where(x => x.FieldType.IsGenericType && x.FieldType.GetGenericTypeDefinition() == typeof(Dictionary<,>) && x.GetValue(created) == null))
                field.SetValue(created, Activator.CreateInstance(field.FieldType));
            _classInstances[key] = created;
            return created;
        }

        /// <summary>
        /// Remembers an instance as the class's for the given arguments
        /// </summary>
        public void CacheClassInstance<T>(string className, object[] templateArgs, T instance) where T : class
        {
            _classInstances[ClassKey<T>(className, templateArgs)] = instance;
        }

        // Resources of the package (images named by the theme)
        string IResourceProvider.Name => $"Theme package {PackageName}";

        Stream IResourceProvider.TryOpenStream(string name) => PackageProvider?.TryOpenStream(name);

        bool IResourceProvider.DoesStreamExist(string name)
        {
            using (var stream = PackageProvider?.TryOpenStream(name))
                return stream != null;
        }
    }
}
