using System.Collections.Generic;
using System.Linq;

namespace Topten.GuiKit
{
	/// <summary>
	/// An algorithm for distributing space between items
	/// </summary>
	public class SpaceDistributor<T>
	{
		/// <summary>
		/// Items keep their insertion order; Distribute writes sizes back into these entries, so a
		/// second call starts from the grown sizes and not the values passed to Add.
		/// </summary>
		List<Item> _items = new List<Item>();

		public void Add(T item, int currentSize, int preferredSize, int maxSize, double weight)
		{
			_items.Add(new Item()
			{
				item = item,
				currentSize = currentSize,
				preferredSize = preferredSize,
				maxSize = maxSize,
				weight = weight
			});
		}

		/// <summary>
		/// Returns every added item with its new size. A negative amount yields an empty sequence,
		/// but zero returns the items at their current sizes.
		/// </summary>
		public IEnumerable<(T item, int finalSize)> Distribute(int available)
		{
			// invalid
			if (available < 0)
				return Enumerable.Empty<(T item, int newSize)>();

			var remaining = _items.ToList();

			// Work out the sum of weights
			int usedSpace = 0;
			// Sum is over all items, not just the remaining ones. Once some items stop, shares of
			// later rounds no longer add up to the leftover space.
			double weightSum = _items.Sum(x => x.weight);

			while (usedSpace < available && remaining.Count > 0)
			{
				// First check - if all items are bounded it's possible we won't
				// be able to use all the space no matter how hard we try.  So
				// to work around this, first calculate the total free space that
				// all items have ability to use, if we don't need it all, just
				// to all those items directly to their max size without any
				// weight calculations.
				if (remaining.All(x => DimMath.IsFinite(x.maxSize)))
				{
					// Example: three items each 10 below their maximum give 30. If only 30 or less
					// is left, each is set straight to its maximum.
					int totalFreeSpace = remaining.Sum(x => x.maxSize - x.currentSize);
					if (usedSpace + totalFreeSpace <= available)
					{
						foreach (var x in remaining)
						{
							usedSpace += x.maxSize - x.currentSize;
							x.currentSize = x.maxSize;
						}
						break;
					}
				}

				// Set initial growth for each remaining 
				foreach (var x in remaining)
				{
					// Example: 100 left, weight 1 of a sum of 4 gives 25. Truncation can leave a
					// few pixels unused, which later rounds pick up.
					x.growth = weightSum > 0
						? (int)(((available - usedSpace) * x.weight) / weightSum)
						: (available - usedSpace) / remaining.Count;
					// At least one pixel, so that small weights or tiny leftovers still make
					// progress and the loop ends.
					if (x.growth == 0)
						x.growth = 1;
				}

				// Second check - if any of the remaining items would grow past their maximum
				// then they all have to be limited to the same growth.
				var limitedItems = remaining.Where(x => x.currentSize + x.growth > x.maxSize);
				if (limitedItems.Any())
				{
					// The tightest item sets the growth for every remaining item, weighted or not,
					// so none passes its maximum in this round.
					int limitGrowth = limitedItems.Min(x => x.maxSize - x.currentSize);
					remaining.ForEach(x => x.growth = limitGrowth);
				}

				// Apply the growths
				foreach (var x in remaining)
				{
					// Don't go past the available space
					if (usedSpace + x.growth > available)
						x.growth = available - usedSpace;

					usedSpace += x.growth;
					x.currentSize += x.growth;
				}

				// Items at their maximum drop out; the loop ends once the space is used or nothing
				// can still grow.
				remaining.RemoveAll(x => x.currentSize >= x.maxSize);
			}

			return _items.Select(x => (x.item, x.currentSize));
		}


		class Item
		{
			public T item;
			public int currentSize;
			public int preferredSize;
			public int maxSize;
			public int growth;
			public double weight;
		}
	}
}
