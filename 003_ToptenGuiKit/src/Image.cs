using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Topten.GuiKit
{
    /// <summary>
    /// Represents an Image bound to resource by filename
    /// </summary>
    public class Image : ImageBase
    {
        /// <summary>
        /// Initializes an instance of the Image class from a bitmap
        /// </summary>
        /// <param name="bitmap"></param>
        public Image(Bitmap bitmap)
        {
            // A bitmap-backed image has no provider or resource name and always returns this one
            // bitmap.
            _bitmap = bitmap;
            _pointSize = _bitmap.PointSize;
        }

        /// <summary>
        /// Initializes an instance of the Image class from a resource accessed
        /// via Application.DefaultResourceProvider
        /// </summary>
        /// <param name="url">The URL of the image</param>
        public Image(string resourceName) : this(null, resourceName)
        {
        }

        /// <summary>
        /// Initializes an instance of the Image class
        /// </summary>
        /// <param name="provider">The resource provider to be used to load the image (or null to use Application.Current.ResourceProvider)</param>
        /// <param name="resourceName">The resource name</param>
        public Image(IResourceProvider provider, string resourceName)
        {
            _provider = provider;
            _resourceName = resourceName;
        }

        /// <summary>
        /// Initializes a new instnace of the Image type from a file
        /// </summary>
        /// <param name="filename">An absolute path</param>
        public static Topten.GuiKit.Image FromFile(string filename)
        {
            filename = Path.GetFullPath(filename);
            if (!File.Exists(filename))
                throw new IOException("File not found");

            string dir = Path.GetDirectoryName(filename);
            string name = Path.GetFileName(filename);

            return new Topten.GuiKit.Image(new FolderResourceProvider(dir), name);
        }

        /// <summary>
        /// Gets the resource provider (or null to use the default)
        /// </summary>
        public IResourceProvider Provider => _provider;
        private IResourceProvider _provider;

        /// <summary>
        /// Gets the filename
        /// </summary>
        public string ResourceName => _resourceName;
        private string _resourceName;

        /// <summary>
        /// The clone copies only the provider, the resource name and the match mode. Recolor and
        /// Mulcolor copy alpha, gravity and the filter themselves.
        /// </summary>
        protected override ImageBase OnClone()
        {
            var c = _bitmap != null ? new Image(_bitmap) : new Image(_provider, _resourceName);
            c.ScaleMatchMode = this.ScaleMatchMode;
            return c;
        }

        public override Size PointSize
        {
            get
            {
                // Opens the scale-1 resource once just to read its size, then caches the size.
                if (!_pointSize.HasValue)
                {
                    using (var stm = (Provider ?? Application.DefaultResourceProvider).TryOpenStream(ResourceName))
                    {
                        if (stm == null)
                            throw new FileLoadException("Failed to load image resource " + ResourceName);

                        using (var bmp = new Bitmap(stm))
                        {
                            _pointSize = bmp.PointSize;
                        }
                    }
                }
                return _pointSize.Value;
            }
        }
        private Size? _pointSize;

        /// <summary>
        /// Static cache shared by all Image instances. Entries are never removed.
        /// </summary>
        private static Dictionary<string, Bitmap> _cache = new Dictionary<string, Bitmap>();
        private Bitmap _bitmap;

        private List<int> _availableScales;
        private ScaleMatchMode _scaleMatchMode;
        private int _previousResolvedScale;
        private double _previousRequestedScale;
        private string _previousCacheKey;
        private double _previousCacheKeyScale;

        /// <summary>
        /// Memoised for the last scale asked for. The key includes the provider, the name, the
        /// scale and the filter chain, so recoloured variants get their own entries.
        /// </summary>
        string CacheKey(double scale)
        {
            if (_previousCacheKey != null && _previousCacheKeyScale == scale)
                return _previousCacheKey;

            _previousCacheKeyScale = scale;
            _previousCacheKey = $"{(Provider ?? Application.DefaultResourceProvider).Name}.{_resourceName}.{scale}.{(_filter == null ? "null" : _filter.Key)}";
            return _previousCacheKey;
        }


        public override Bitmap GetBitmap(double scale)
        {
            if (_bitmap != null)
                return _bitmap;

            // Return a bitmap already made at the requested scale
            if (_cache.TryGetValue(CacheKey(scale), out var cached))
                return cached;


            if (_bitmap != null)
                return _bitmap;

            var provider = _provider ?? Application.DefaultResourceProvider;

            // Get the actual bitmap scale
            var bitmapScale = resolveScale(scale);

            if (_cache.TryGetValue(CacheKey(bitmapScale), out var bmp) && scale == bmp.Scale)
            {
                return bmp;
            }

            using (var stm = provider.OpenStream(FormatResourceName(bitmapScale)))
            {
                bmp = new Bitmap(stm);
                if (_filter != null)
                    _filter.Apply(bmp);

                // Tags the bitmap with the scale of the resource file it came from, such as @2x.
                bmp.SetScale(bitmapScale);
            }

            // Stores the bitmap at its resource scale, replacing any earlier entry.
            _cache[CacheKey(bitmapScale)] = bmp;

            // Resize to match requested scale
            if (scale != bmp.Scale)
            {
                // Pixel size is rescaled proportionally. For example, a 32-pixel width at scale 2,
                // requested at 3, becomes 48.
                bmp = bmp.Resize((int)Math.Round(bmp.PixelWidth * scale / bmp.Scale), (int)Math.Round(bmp.PixelHeight * scale / bmp.Scale));
                bmp.SetScale(scale);
                _cache.Add(CacheKey(scale), bmp);
            }

            return bmp;
        }

        /// <summary>
        /// Specifies how the scale of requested image is matched to the provided image
        /// </summary>
        public ScaleMatchMode ScaleMatchMode
        {
            get => _scaleMatchMode; 
            set
            {
                _scaleMatchMode = value;
                // Zeroing the memoised request forces the scale to be resolved again under the new
                // mode.
                _previousRequestedScale = 0;
            }
        }

        private string FormatResourceName(int scale)
        {
            if (scale == 1)
                return _resourceName;

            if (_resourceName.EndsWith(".png", StringComparison.InvariantCultureIgnoreCase))
            {
                return $"{_resourceName.Substring(0, _resourceName.Length - 4)}@{scale}x{_resourceName.Substring(_resourceName.Length - 4)}";
            }

            return $"{_resourceName}@{scale}x";
        }

        private int resolveScale(double scale)
        {
            // Only the most recent request is memoised.
            if (_previousRequestedScale == scale)
                return _previousResolvedScale;

            // Requests below 1 are treated as 1.
            if (scale <= 1)
                scale = 1;

            var provider = _provider ?? Application.DefaultResourceProvider;
            if (_availableScales == null)
            {
                _availableScales = new List<int>();
                // Probes scales 1 to 7 once per instance, in ascending order. The Higher and Lower
                // modes rely on that order.
                for (int i=1; i<8; i++)
                {
                    if (provider.DoesStreamExist(FormatResourceName(i)))
                        _availableScales.Add(i);
                }
            }

            _previousRequestedScale = scale;
            switch (ScaleMatchMode)
            {
                case ScaleMatchMode.Closest:
                    // MinBy throws if no scale variant exists. On a tie, the earlier, lower scale
                    // wins.
                    return 
                    _previousResolvedScale = _availableScales.MinBy(x => Math.Abs(x - scale));

                case ScaleMatchMode.Higher:
                    {
                        var match = _availableScales.FirstOrDefault(x => x >= scale);
                        // A result of 0 means no match, which is possible because the scales start
                        // at 1. In that case the largest available scale is used.
                        if (match != 0)
                            return _previousResolvedScale = match;
                        return _previousResolvedScale = _availableScales[^1];
                    }

                case ScaleMatchMode.Lower:
                    {
                        var match = _availableScales.LastOrDefault(x => x <= scale);
                        if (match != 0)
                            return _previousResolvedScale = match;
                        // If nothing at or below the requested scale exists, the smallest
                        // available scale is used.
                        return _previousResolvedScale = _availableScales[0];
                    }

                default:
                    throw new InvalidOperationException();

            }
        }
    }
}
