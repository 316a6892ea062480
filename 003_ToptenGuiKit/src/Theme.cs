using Topten.GuiKit.Gtl;
using Topten.GuiKit.Logging;
using Topten.GuiKit.Themes;

namespace Topten.GuiKit
{
    /// <summary>
    /// Represents a UI theme.  Do not construct directly - use <see cref="App.Theme"/> property.
    /// </summary>
    public class Theme
    {
        /// <summary>
        /// Stays null until a load succeeds or LoadPackage(null) runs; PackageName, GetClass and
        /// Context all dereference it.
        /// </summary>
        Context _context;

        // Gtl environment and package provider
        Topten.GuiKit.Gtl.Environment _environment = new Topten.GuiKit.Gtl.Environment();
        PackageProvider _packageProvider = new PackageProvider();

        /// <summary>
        /// Constructor
        /// </summary>
        public Theme()
        {
            // Register default classes
            ThemeHelpers.Register(_environment);

            // Setup theme provider
            _packageProvider.DefaultExtensions = ".theme";
        }

        /// <summary>
        /// Reloads the theme
        /// </summary>
        public void Reload()
        {
            LoadPackage(PackageName);
        }

        /// <summary>
        /// Occurs when the theme is loaded
        /// </summary>
        public event System.Action Loaded;

        /// <summary>
        /// Load a package
        /// </summary>
        /// <param name="packageName"></param>
        public void LoadPackage(string packageName)
        {
            // Create the new context
            var ctx = new Context();

            // Setup the context
            ctx.Environment = _environment;
            ctx.PackageProvider = _packageProvider;
            // Lets theme code receive the owning context as an implicit "themePackage" argument.
            ctx.ImplicitArgumentValues["themePackage"] = ctx;

            // No package loaded in?
            if (packageName == null)
            {
                // A null name still installs an empty context, so later members don't hit a null
                // context.
                _context = ctx;
                return;
            }

            // Load it
            try
            {
                // The new context replaces the current one only after a successful load, so a
                // failed reload keeps the previous theme.
                ctx.LoadPackage(packageName);

                _context = ctx;
                // Raised only on a successful named load, not for the empty context.
                Loaded?.Invoke();
            }
            catch (System.Exception x)
            {
                // With no earlier theme to fall back on, the failure propagates to the caller.
                // Otherwise it is only logged.
                if (_context == null)
                    throw;

                Log.WriteLine(x.ToString());
            }
        }

        /// <summary>
        /// The current package provider
        /// </summary>
        public PackageProvider PackageProvider => _packageProvider;

        /// <summary>
        /// The current environment
        /// </summary>
        public Topten.GuiKit.Gtl.Environment Environment => _environment;

        /// <summary>
        /// Get the currently loaded package name
        /// </summary>
        public string PackageName => _context.PackageName;

        /// <summary>
        /// A common method for loading stylers, doesn't require knowledge of whether
        /// the styler is locally defined in the theme or globally in the API.
        /// </summary>
        /// <typeparam name="T">The class or styler type</typeparam>
        /// <param name="className">The class name</param>
        /// <param name="templateArgs"></param>
        /// <returns></returns>
        public T GetClass<T>(string className, params object[] templateArgs) where T : class, new() 
        { 
            try
            {
                // Exceptions are caught and replaced with a default instance, so this never throws
                // for a bad class definition.
                return _context.GetClass<T>(className, templateArgs);
            }
            catch (System.Exception x)
            {
                // If the class would have failed to be created, log the error and return a default instance
                var err = new T();
                // Caches the fallback so the same failing class and arguments are not retried and
                // logged on every call.
                _context.CacheClassInstance<T>(className, templateArgs, err);
                Log.WriteLine($"Failed to load theme class '{className}'.\n{x}\n");
                return err;
            }
        }

        /// <summary>
        /// Get the underlying Gtl context
        /// </summary>
        public Gtl.Context Context => _context;
    }


}
