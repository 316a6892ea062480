using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ConstrainedExecution;

namespace Topten.GuiKit.OpenGL
{
	/// <summary>
	/// Callbacks to be invoked by the TextureManager
	/// </summary>
	public interface ITextureManagerSite
	{
		/// <summary>
		/// Called after a new texture has been allocated
		/// </summary>
		/// <param name="texture">The newly allocated texture</param>
		void OnTextureAllocated(TextureManager.Texture texture);

		/// <summary>
		/// Called when a texture is about to be de-allocated
		/// </summary>
		/// <param name="texture">The texture whching is being discarded</param>
		void OnTextureDiscarded(TextureManager.Texture texture);

		/// <summary>
		/// Called after a sub-texture has been retired to a physical texture
		/// </summary>
		/// <param name="subTexture"></param>
		void OnSubTextureCommitted(TextureManager.SubTexture subTexture);
	}

	/// <summary>
	/// Implements an opt-in sub-texture manager
	/// </summary>
	public class TextureManager
	{
		/// <summary>
		/// Represents a single physical texture
		/// </summary>
		public class Texture : Atlas
		{
			/// <summary>
			/// These are for the site's use; the manager itself never reads them.
			/// </summary>
			public IntPtr UserHandle;
			public object? UserData;
			internal HashSet<SubTexture> SubTextures = new HashSet<SubTexture>();
			internal Texture(int width, int height, int granularity, int minGranularity) : base(width, height)
			{
			}
		}

		/// <summary>
		/// Represents an allocated sub-texture
		/// </summary>
		public class SubTexture
		{
			public int Width;
			public int Height;
			public TextureManager? Owner;
			public object? UserData;
			public Texture? Texture;
			public int Padding;
			/// <summary>
			/// Null until committed, and again after Free or after its texture is discarded.
			/// </summary>
			internal Atlas.Region? Region;
		}

		private ITextureManagerSite _site;
		private List<Texture> _textures = new List<Texture>();

		/// <summary>
		/// Constructs a new TextureManager
		/// </summary>
		/// <param name="site">Web view display surface that will be host the allocated textures</param>
		public TextureManager(ITextureManagerSite site)
		{
			_site = site;
			// The default and maximum are both 512, so doubling in Commit is clamped back to 512
			// unless MaxTextureSize is raised.
			DefaultTextureSize = 512;
			MaxTextureSize = 512;
			MinimumSubTextureSize = 16;
			SubTextureGranularity = 16;
			MaxTextures = 4;
			Padding = 1;
		}

		/// <summary>
		/// The default size of new textures
		/// </summary>
		public int DefaultTextureSize { get; set; }

		/// <summary>
		/// The maximum size of any one texture
		/// </summary>
		public int MaxTextureSize { get; set; }

		/// <summary>
		/// The minimum allowed sub-texture size
		/// </summary>
		public int MinimumSubTextureSize { get; set; }

		/// <summary>
		/// Sub-texture width and heights are always rounded
		/// to the nearest multiple of this number.
		/// </summary>
		public int SubTextureGranularity { get; set; }

		/// <summary>
		/// Gets/sets the number of texels between sub-textures.
		/// </summary>
		public int Padding { get; set; }

		/// <summary>
		/// Gets/sets the maximum allowed number of textures
		/// </summary>
		public int MaxTextures { get; set; }

		/// <summary>
		/// Allocates a new sub-texture
		/// </summary>
		/// <param name="width">The width of the sub-texture</param>
		/// <param name="height">The height of the sub-texture</param>
		/// <returns>A SubTexture instance</returns>
		public SubTexture Allocate(int width, int height)
		{
			// Allocation only records the size; no texture space is taken until Commit.
			if (width + Padding * 2 > MaxTextureSize || height + Padding * 2 > MaxTextureSize)
			{
				throw new ArgumentException("Sub-texture size exceeds max texture size");
			}

			return new SubTexture
			{
				Owner = this,
				Width = width,
				Height = height,
			};
		}

		/// <summary>
		/// Frees an allocated sub-texture
		/// </summary>
		/// <param name="st">The sub-texture to free</param>
		public void Free(SubTexture st)
		{
			// Free clears Owner, so freeing the same sub-texture twice throws.
			if (st.Owner != this)
			{
				throw new InvalidOperationException("Attempt to free non-allocated subtexture");
			}

			// Texture is null if the sub-texture was never committed or its texture was discarded,
			// and then there is nothing to release.
			if (st.Texture != null)
			{
				st.Texture.Free(st.Region);
				st.Texture.SubTextures.Remove(st);
			}
			st.Texture = null;
			st.Region = null;
			st.Owner = null;

		}

		/// <summary>
		/// Discarded sub-textures keep their Owner, so they can be committed again; callers find
		/// them by a null Texture. The site is notified before the texture leaves the list.
		/// </summary>
		private void DiscardTexture(Texture t)
		{
			// Mark all allocations on this texture as being removed
			t.SubTextures.ForEach(x =>
			{
				x.Texture = null;
				x.Region = null;
			});

			// Notify partner
			_site.OnTextureDiscarded(t);

			// Discard the texture
			_textures.Remove(t);
		}

		private void Clear()
		{
			while (_textures.Count > 0)
			{
				DiscardTexture(_textures[0]);
			}
		}

		/// <summary>
		/// Commits a sub-texture to a physical texture.
		/// </summary>
		/// <param name="st"></param>
		/// <returns></returns>
		public bool Commit(SubTexture st)
		{
			if (st.Owner != this)
			{
				throw new ArgumentException("Attempt to commit sub-texture on the wrong texture manager");
			}

			// Already committed?
			if (st.Texture != null)
			{
				return true;
			}

			// Find an existing texture that has somewhere to fit it
			foreach (var t in _textures)
			{
				// Padding texels are reserved on every side. With padding 1, a 30x20 sub-texture
				// takes 32x22.
				var r = t.Alloc(st.Width + Padding * 2, st.Height + Padding * 2);
				if (r != null)
				{
					st.Texture = t;
					st.Region = r;
					st.Padding = Padding;

					// Add to texture's managed sub textures
					t.SubTextures.Add(st);

					_site.OnSubTextureCommitted(st);
					return true;
				}
			}

			// Define size of new texture
			int newSize = DefaultTextureSize;

			// Discard the smallest texture if we're maxed out
			if (_textures.Count >= MaxTextures)
			{
				// At the limit, the smallest texture is evicted and replaced by one twice its
				// width: 512 becomes 1024 before clamping.
				var smallest = _textures.MinBy(x => x.Width);
				newSize = smallest.Width * 2;
				DiscardTexture(smallest);
			}

			// Fix new size to fit the allocation
			while (newSize < st.Width + Padding * 2 || newSize < st.Height + Padding * 2)
			{
				newSize = newSize * 2;
			}

			// Clamp to max size
			if (newSize > MaxTextureSize)
			{
				newSize = MaxTextureSize;
			}

			// Allocate the new texture
			var t_new = new Texture(newSize, newSize, SubTextureGranularity, MinimumSubTextureSize);
			// The site hears of the new texture before any sub-texture is placed on it.
			_site.OnTextureAllocated(t_new);
			_textures.Add(t_new);

			// Allocate the sub-texture
			var r_new = t_new.Alloc(st.Width + Padding * 2, st.Height + Padding * 2);
			// Commit returns false when even a fresh texture can't hold the padded size. The new
			// texture stays allocated and listed.
			if (r_new == null)
			{
				return false;
			}

			st.Texture = t_new;
			st.Region = r_new;
			st.Padding = Padding;
			st.Texture.SubTextures.Add(st);
			_site.OnSubTextureCommitted(st);

			return true;
		}
	}
}
