/*
 * Draws whichever drawable Resolve picks for the control state, and asks for a redraw only when a
 * state change alters that pick. Sizes are taken from the first entry in Entries that defines one.
 * Nothing is cached, so each draw and redraw check resolves again.
 */
using System.Collections.Generic;
namespace Topten.GuiKit
{
	public class DrawableSelect : StyleSelector<IDrawable>, IDrawingContextDrawable, IDrawableStateSensitive, IDrawableWithTiles
	{
		public DrawableSelect() : base()
		{
		}

		public DrawableSelect(IEnumerable<Option> options) : base(options)
		{
		}

		void IDrawingContextDrawable.Draw(DrawingContext context, Rectangle r, DrawableOptions options)
		{
			// A null result means no entry applies, so nothing is drawn.
			var drawable = Resolve(options.ControlState);
			if (drawable != null)
				context.DrawDrawable(drawable, r, options);
		}

		bool IDrawableStateSensitive.DoesNeedRedraw(ControlState oldState, ControlState newState)
		{
			// Selector only redraws if the selected drawable changes when state changes
			return Resolve(oldState) != Resolve(newState);
		}

	    Size? IDrawable.PointSize
		{
			get
			{
				// Find the first defined point size
				foreach (var e in Entries)
				{
					// The size comes from Entries order, not the current state, so it may belong
					// to an entry that is not the one drawn.
					var w = e.style.PointSize;
					if (w != null)
						return w;
                }
				return null;
			}
		}

        SizeI? IDrawableWithTiles.SizeInTiles
        {
            get
            {
                // Find the first defined InTiles size
                foreach (var e in Entries)
				{
                    var w = e.style.TryGetSizeInTiles();
                    if (w != null)
                        return w.Value;
                }
                return null;
            }
        }
	}
}
