/*
 * Treats one image resource as a grid of equally sized tiles and draws a chosen tile into a
 * rectangle. The tile size is derived lazily by dividing the image's point size by the grid
 * counts. Draw selects the source rectangle from the tile indices and hands it to the context with
 * the stored gravity. Image variants are matched with the Closest scale mode unless ScaleMatchMode
 * is changed.
 */
namespace Topten.GuiKit
{
	public class TileSetImage : IDrawingContextDrawable, IDrawable, IDrawableWithTiles
	{
		public TileSetImage(string resourceName, int tilesAcross, int tilesDown, Gravity gravity = Gravity.Center)
		{
			_image = new Image(resourceName);
			_image.ScaleMatchMode = Topten.GuiKit.ScaleMatchMode.Closest;
			_tilesAcross = tilesAcross;
			_tilesDown = tilesDown;
			_gravity = gravity;
		}

		public TileSetImage(IResourceProvider resourceProvider, string resourceName, int tilesAcross, int tilesDown, Gravity gravity = Gravity.Center)
		{
			_image = new Image(resourceProvider, resourceName);
			_image.ScaleMatchMode = Topten.GuiKit.ScaleMatchMode.Closest;
			_tilesAcross = tilesAcross;
			_tilesDown = tilesDown;
			_gravity = gravity;
		}

		public Image Image => _image;

		/// <summary>
		/// Computed on first use while the width is still 0; a 64x32 image with 4 tiles across and
		/// 2 down gives 16x16 tiles.
		/// </summary>
		public Size TilePointSize
		{
			get
			{
				if (_tileSize.Width == 0)
				{
					_tileSize.Width = _image.PointSize.Width / _tilesAcross;
					_tileSize.Height = _image.PointSize.Height / _tilesDown;
				}
				return _tileSize;
			}
		}

		public int TilesAcross => _tilesAcross;
		public int TilesDown => _tilesDown;

		public ScaleMatchMode ScaleMatchMode
		{
			get => _image.ScaleMatchMode;
			set
			{
				_image.ScaleMatchMode = value;
			}
		}

		Image _image;
		Size _tileSize;
		int _tilesAcross;
		int _tilesDown;
		Gravity _gravity;

		public void Draw(DrawingContext ctx, Rectangle r, int tileX, int tileY)
		{
			var szTile = TilePointSize;
			// Tile indices wrap by modulo, so tileX 5 with 4 tiles across selects column 1.
			ctx.DrawBitmap(_image, r, new Rectangle((tileX % _tilesAcross) * szTile.Width, (tileY % _tilesDown) * szTile.Height, szTile.Width, szTile.Height), _gravity);
		}

		void IDrawingContextDrawable.Draw(DrawingContext ctx, Rectangle r, DrawableOptions options)
		{
			Draw(ctx, r, options.TileX, options.TileY);
		}

		/// <summary>
		/// Reports the size of one tile, not of the whole image.
		/// </summary>
		Size? IDrawable.PointSize => TilePointSize;
		SizeI? IDrawableWithTiles.SizeInTiles => new SizeI(TilesAcross, TilesDown);
	}
}
