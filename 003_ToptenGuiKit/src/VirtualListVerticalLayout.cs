/*
 * Lays out a virtual list's items in one column, in whole pixels, so the list can hit-test, page,
 * find insert points, merge selection highlights and create views only for items in view. With
 * FixedItemHeight set, an item's top is its index times that height; with zero, _itemOffsets holds
 * each item's top plus a final entry equal to the total height, with no gap between items.
 * ReloadItems builds this state from the provider, and InsertItem, DeleteItem and RemeasureItem
 * patch it in place. InsertItem and RemeasureItem read the provider's size for the index, so they
 * must run once the provider reflects the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Topten.GuiKit
{
	public class VirtualListVerticalLayout : IVirtualListLayout
	{
		/// <summary>
		/// Row height in points when nonzero; zero switches to per-item heights from the provider.
		/// Setting it does not touch _totalHeight or the offsets, which change only in ReloadItems
		/// and the item updates.
		/// </summary>
		public double FixedItemHeight
		{
			get => _fixedItemHeight;
			set => _fixedItemHeight = value;
		}

		/// <summary>
		/// Width in points reported as content width and used as the minimum item width; with a
		/// site attached, setting it makes the site recompute content size and reposition items.
		/// </summary>
		public double? ContentWidth
		{
			get => _contentWidth;
			set
			{
				_contentWidth = value;
				if (_site != null)
				{
					_site.UpdateContentSize();
					_site.PositionItems();
				}
			}
		}

		public double TotalHeight
		{
			get => _site.PixelScale.ToPoints(_totalHeight);
		}

		double _fixedItemHeight;
		double? _contentWidth;
		IVirtualListLayoutSite _site;
		int _totalHeight;
		int _itemCount;
		/// <summary>
		/// Per-item mode only: _itemCount + 1 entries, entry i being item i's top and the last
		/// being _totalHeight.
		/// </summary>
		List<int> _itemOffsets = new List<int>();

		/// <summary>
		/// Returns ContentWidth if set, otherwise measures every item through the site and keeps
		/// the widest.
		/// </summary>
		public double CalculateWidth()
		{
			if (_contentWidth.HasValue)
				return _contentWidth.Value;

			double maxWidth = 0;
			for (int i = 0; i < _site.Provider.GetItemCount(); i++)
			{
				var w = _site.MeasureItem(i).Width;
				if (w > maxWidth)
					maxWidth = w;
			}

			return maxWidth;
		}
			
		bool IVirtualListLayout.WantsHorizontalNavigation => false;

		bool IVirtualListLayout.WantsVerticalNavigation => true;

		void IVirtualListLayout.SetSite(IVirtualListLayoutSite listview)
		{
			_site = listview;
		}

		int IVirtualListLayout.CurrentItemCount => _itemCount;

		void IVirtualListLayout.StartUpdates()
		{
		}

		void IVirtualListLayout.EndUpdates()
		{
		}

		void IVirtualListLayout.ReloadItems()
		{
			_itemCount = _site.Provider.GetItemCount();
			_totalHeight = 0;
			var pixelScale = _site.PixelScale;
			if (_fixedItemHeight != 0)
			{
				_totalHeight = pixelScale.ToPixels(_fixedItemHeight) * _itemCount;
			}
			else
			{
				_itemOffsets.Clear();
				for (int i = 0; i < _itemCount; i++)
				{
					_itemOffsets.Add(_totalHeight);
					// Example at scale 1 with heights 20 and 30: the offsets become 0, 20, 50 and
					// the total 50.
					_totalHeight = _totalHeight + pixelScale.ToPixels(_site.Provider.GetItemSize(i).Height);
				}
				_itemOffsets.Add(_totalHeight);
			}
		}

		void IVirtualListLayout.RemeasureItem(int index)
		{
			if (_fixedItemHeight == 0)
			{
				var pixelScale = _site.PixelScale;

				var newHeight = pixelScale.ToPixels(_site.Provider.GetItemSize(index).Height);
				// Example with offsets 0, 20, 50: item 0 growing to 25 shifts the later entries by
				// 5, to 0, 25, 55, total 55.
				var currentHeight = _itemOffsets[index + 1] - _itemOffsets[index];
				if (newHeight != currentHeight)
				{
					for (int i = index + 1; i < _itemOffsets.Count; i++)
					{
						_itemOffsets[i] = _itemOffsets[i] + (newHeight - currentHeight);
					}
				}
				_totalHeight += newHeight - currentHeight;
			}
		}

		void IVirtualListLayout.InsertItem(int index)
		{
			if (_fixedItemHeight != 0)
			{
				_totalHeight += _site.PixelScale.ToPixels(_fixedItemHeight);
			}
			else
			{
				var height = _site.PixelScale.ToPixels(_site.Provider.GetItemSize(index).Height);
				for (int i = index + 1; i < _itemOffsets.Count; i++)
				{
					_itemOffsets[i] = _itemOffsets[i] + height;
				}
				// Example: inserting a 10-high item at index 1 into 0, 20, 50 moves 50 to 60 and
				// inserts 30, giving 0, 20, 30, 60.
				_itemOffsets.Insert(index + 1, _itemOffsets[index] + height);

				_totalHeight += height;
			}

			_itemCount++;
		}

		void IVirtualListLayout.DeleteItem(int index)
		{
			if (_fixedItemHeight != 0)
			{
				_totalHeight -= _site.PixelScale.ToPixels(_fixedItemHeight);
			}
			else
			{
				// Removing the item's top entry and shifting every later entry, the end entry
				// included, by its height closes the gap.
				var height = _itemOffsets[index + 1] - _itemOffsets[index];
				_itemOffsets.RemoveAt(index);
				for (int i = index; i < _itemOffsets.Count; i++)
				{
					_itemOffsets[i] = _itemOffsets[i] - height;
				}

				_totalHeight -= height;
			}

			_itemCount--;
		}

		/// <summary>
		/// Only dy of +1 or -1 moves; other values, or stepping past an end, return -1, and from -1
		/// with dy of 1 gives item 0.
		/// </summary>
		int IVirtualListLayout.NavigateStep(int from, int dx, int dy)
		{
			if (dy == 1)
			{
				int to = from + 1;
				if (to < _itemCount)
					return to;
				return -1;
			}
			else if (dy == -1)
			{
				int to = from - 1;
				if (to >= 0)
					return to;
				return -1;
			}
			else
				return -1;
		}

		/// <summary>
		/// Navigates to the next screenful
		/// </summary>
		/// <param name="pageSize">The page size in pixels</param>
		/// <param name="direction">The direction: -1, 0 or 1</param>
		/// <returns>The item at the new position</returns>
		int IVirtualListLayout.NavigatePage(int from, int direction, int pageSize)
		{
			// Example with fixed height 20 and a 100-pixel page: from item 10 going down, the
			// target y is 300, item 15; going up, from first becomes 11, the target y is 120, item
			// 6.
			if (from == -1)
			{
				// If noting is current, then this is the same as a step navigation
				return ((IVirtualListLayout)this).NavigateStep(from, 0, 1);
			}

			// if current item is at the top, move by one before starting the page navigation
			if (direction == -1)
			{
				from++;
			}

			// We need to measure how far we've moved, so start by finding the top y offset of
			// the current item
			int startY = CalculateYOffset(from);

			// Find where we want the top y offset of the target item
			int targetY = startY + pageSize * direction;

			// Find the item at that offset
			int targetItem = ItemFromYOffset(targetY);

			// Handled missing item
			if (targetItem == -1)
			{
				// A negative target y yields -1; the result is then the last item when paging down
				// and the first otherwise.
				if (direction == 1)
					return _itemCount - 1;
				else
					return 0;
			}

			// If we didn't change the top item, 
			if (targetItem == from)
			{
				// Treat as step step navigation
				return ((IVirtualListLayout)this).NavigateStep(from, 0, direction);
			}

			return targetItem;
		}

		/// <summary>
		/// Width from ContentWidth (0 if unset), height the sum of all item heights.
		/// </summary>
		SizeI IVirtualListLayout.ContentSize
		{
			get => new SizeI(_site.PixelScale.ToPixels(_contentWidth ?? 0), _totalHeight);
		}

		bool IVirtualListLayout.HitTest(VectorI pt, out int item)
		{
			item = HitTest(pt.Y);
			return item >= 0 && item < _itemCount;
		}

		bool IVirtualListLayout.HitTestInsertPoint(VectorI point, out int item, out Gravity edge)
		{
			item = -1;
			edge = Gravity.None;

			if (_itemCount == 0)
				return false;

			// Find the item the point hits
			item = HitTest(point.Y);

			// Before start?
			if (item < 0)
			{
				item = 0;
				edge = Gravity.Top;
				return true;
			}

			// After end?
			if (item >= _itemCount)
			{
				item = _itemCount - 1;
				edge = Gravity.Bottom;
				return true;
			}

			// Work out top or bottom edge?
			var rc = ((IVirtualListLayout)this).GetItemRect(item);
			// Example: for an item spanning y 20 to 50 the center is 35, so y 30 inserts above it
			// and y 40 below.
			if (point.Y < rc.Center.Y)
			{
				edge = Gravity.Top;
			}
			else
			{
				edge = Gravity.Bottom;
			}

			return true;

		}

		void IVirtualListLayout.OnBoundsChanged()
		{
		}

		/// <summary>
		/// Items fill the available width, or ContentWidth when that is larger.
		/// </summary>
		RectangleI IVirtualListLayout.GetItemRect(int item)
		{
			var width = _site.AvailableContentSizePixels.Width;
			if (_contentWidth.HasValue)
			{
				width = Math.Max(width, _site.PixelScale.ToPixels(_contentWidth.Value));
			}
			return new RectangleI(0, CalculateYOffset(item), width, HeightOfItem(item));
		}

		/// <summary>
		/// Yields lazily from the item under the top bound until an item would start below the
		/// bottom bound; item heights are read as enumeration proceeds.
		/// </summary>
		IEnumerable<VirtualListItemLayout> IVirtualListLayout.GetLayout(RectangleI Bounds)
		{
			var item = HitTest(Bounds.Top);
			if (item < 0)
				item = 0;

			int yPos = CalculateYOffset(item);
			int yPosStop = Bounds.Bottom;

			var viewX = 0;
			var viewWidth = _site.AvailableContentSizePixels.Width;
			if (_contentWidth.HasValue)
			{
				viewWidth = Math.Max(viewWidth, _site.PixelScale.ToPixels(_contentWidth.Value));
			}

			int viewHeight = 0;
			if (_fixedItemHeight != 0)
			{
				viewHeight = _site.PixelScale.ToPixels(_fixedItemHeight);
			}

			while (yPos <= yPosStop)
			{
				if (item >= _itemCount)
					break;

				if (_fixedItemHeight == 0)
				{
					viewHeight = _itemOffsets[item + 1] - _itemOffsets[item];
				}

				yield return new VirtualListItemLayout
				{
					item = item,
					position = new RectangleI(viewX, yPos, viewWidth, viewHeight),
				};

				yPos += viewHeight;
				item++;
			}
		}

		/// <summary>
		/// The bottom edge of item 2 gives insertion index 3; a top edge keeps the item's index.
		/// </summary>
		int IVirtualListLayout.ConvertInsertMarker(int target, Gravity edge)
		{
			if (edge == Gravity.Bottom && target < _itemCount)
				return target + 1;
			return target;
		}

		/// <summary>
		/// Inverse of ConvertInsertMarker: an index at the end maps to the last item's bottom edge,
		/// and false means the item came out negative, as with an empty list.
		/// </summary>
		bool IVirtualListLayout.GetInsertMarker(int insertPosition, out int item, out Gravity edge)
		{
			item = insertPosition;
			edge = Gravity.Top;
			if (item >= _itemCount)
			{
				item -= 1;
				edge = Gravity.Bottom;
			}

			return item >= 0;
		}

		void IVirtualListLayout.OnCurrentItemChanged(int item)
		{
		}

		/// <summary>
		/// Walks from one item above the top bound to one past the bottom, merging each run of
		/// consecutive selected items into one rectangle through Union. Example: a selection of 2,
		/// 3 and 5 yields the union of items 2 and 3, then item 5.
		/// </summary>
		IEnumerable<RectangleI> IVirtualListLayout.GetCombinedSelectionRects(RectangleI Bounds, HashSet<int> Selection)
		{
			int firstItem = HitTest(Bounds.Top) - 1;
			if (firstItem < 0)
				firstItem = 0;

			int lastItem = HitTest(Bounds.Bottom) + 1;
			// A bottom past the list makes HitTest return _itemCount, and any end index at or past
			// the last item makes the walk run through _itemCount.
			if (lastItem < 0 || lastItem >= _itemCount)
				lastItem = _itemCount;

			RectangleI? rcCombined = null;
			for (int i = firstItem; i <= lastItem; i++)
			{
				if (Selection.Contains(i))
				{
					var rc = ((IVirtualListLayout)this).GetItemRect(i);
					if (rcCombined.HasValue)
						rcCombined = RectangleI.Union(rcCombined.Value, rc);
					else
						rcCombined = rc;
				}
				else
				{
					// An unselected item ends the current run, which is yielded before a new one
					// can start.
					if (rcCombined != null)
						yield return rcCombined.Value;

					rcCombined = null;
				}
			}

			if (rcCombined != null)
				yield return rcCombined.Value;
		}

		/// <summary>
		/// Returns -1 for negative y, the item containing y, or _itemCount past the end. Example
		/// with offsets 0, 20, 50: y 25 gives item 1 and y 50 gives 2.
		/// </summary>
		int HitTest(int y)
		{
			if (y < 0)
				return -1;

			// Handle fixed size items
			if (_fixedItemHeight != 0)
			{
				int item = y / _site.PixelScale.ToPixels(_fixedItemHeight);
				if (item < _itemCount)
					return item;
			}
			else
			{
				for (int i = 0; i < _itemCount; i++)
				{
					if (y < _itemOffsets[i + 1])
						return i;
				}
			}

			// After the last item
			return _itemCount;
		}

		/// <summary>
		/// Top edge in pixels; negative items give 0, and in per-item mode indexes past the end are
		/// clamped to the end entry.
		/// </summary>
		int CalculateYOffset(int item)
		{
			if (item < 0)
				return 0;

			if (_fixedItemHeight != 0)
				return _site.PixelScale.ToPixels(_fixedItemHeight) * item;

			if (_itemOffsets.Count == 0)
				return 0;

			// Just in case...
			if (item >= _itemOffsets.Count)
				item = _itemOffsets.Count - 1;

			return _itemOffsets[item];
		}

		/// <summary>
		/// 0 for an index with no span in per-item mode.
		/// </summary>
		int HeightOfItem(int item)
		{
			if (_fixedItemHeight != 0)
				return _site.PixelScale.ToPixels(_fixedItemHeight);

			if (item + 1 >= _itemOffsets.Count)
				return 0;

			return _itemOffsets[item + 1] - _itemOffsets[item];
		}

		/// <summary>
		/// Stops at the first entry above yOffset and steps back one to get the containing item;
		/// past the end the loop runs out and the result is clamped to _itemCount. Example with
		/// offsets 0, 20, 50: 25 stops at 50 and gives 1, while 60 gives 2.
		/// </summary>
		int ListIndexFromYOffset(int yOffset)
		{
			if (yOffset < 0)
				return -1;

			int item;
			if (_fixedItemHeight != 0)
			{
				item = yOffset / _site.PixelScale.ToPixels(_fixedItemHeight);
			}
			else
			{
				item = 0;
				for (; item < _itemOffsets.Count; item++)
				{
					if (yOffset < _itemOffsets[item])
					{
						item--;
						break;
					}
				}
			}

			if (item >= _itemCount)
				item = _itemCount;

			return item;
		}

		/// <summary>
		/// A position past the end becomes the last item through NavigateStep.
		/// </summary>
		int ItemFromYOffset(int yOffset)
		{
			int item = ListIndexFromYOffset(yOffset);
			if (item == -1)
				return -1;

			if (item < 0)
				return ((IVirtualListLayout)this).NavigateStep(item, 0, 1);

			if (item == _itemCount)
				return ((IVirtualListLayout)this).NavigateStep(item, 0, -1);

			return item;
		}
	}
}
