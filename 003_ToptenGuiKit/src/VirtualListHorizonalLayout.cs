/*
 * Lays out a virtual list's items in a single row, in whole pixels, so the list can hit-test,
 * page, find insert points and create views only for items in view. Items either share one fixed
 * width, where every position comes from a constant pitch, or take widths from the provider, where
 * _itemOffsets holds each item's left edge plus a final end entry, with the spacing counted inside
 * every span but the last. ReloadItems builds this state from the provider, and InsertItem,
 * DeleteItem and RemeasureItem patch it in place. InsertItem and RemeasureItem read the provider's
 * size for the index, so they must run once the provider reflects the change. When Centered,
 * padding at both ends lets the first and last items sit at the middle of the view; item positions
 * given out include the left padding, and HitTest subtracts it first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Topten.GuiKit
{
	public class VirtualListHorizonalLayout : IVirtualListLayout
	{
		/// <summary>
		/// Width in points for every item when nonzero; zero switches to per-item widths from the
		/// provider. Setting it does not touch _totalWidth or the offsets, which change only in
		/// ReloadItems and the item updates.
		/// </summary>
		public double FixedItemWidth
		{
			get => _fixedItemWidth;
			set => _fixedItemWidth=value;
		}

		public double Spacing { get; set; }

		public bool Centered { get; set; }

		/// <summary>
		/// Height in points reported as content height and used as the minimum item height; with a
		/// site attached, setting it makes the site recompute the content size and reposition
		/// items.
		/// </summary>
		public double? ContentHeight
		{
			get => _contentHeight;
			set
			{
				_contentHeight = value;
				if (_site != null)
				{
					_site.UpdateContentSize();
					_site.PositionItems();
				}
			}
		}

		/// <summary>
		/// Full row width in points, padding included; it reads the site, so SetSite must come
		/// first.
		/// </summary>
		public double TotalWidth
		{
			get => _site.PixelScale.ToPoints(_totalWidth + _leftPadding + _rightPadding);
		}

		double _fixedItemWidth;
		double? _contentHeight;
		IVirtualListLayoutSite _site;
		/// <summary>
		/// Pixel width of all items and the gaps between them, without the centering padding.
		/// </summary>
		int _totalWidth;
		int _leftPadding;
		int _rightPadding;
		int _itemCount;
		/// <summary>
		/// Used only when FixedItemWidth is zero: entry i is item i's unpadded left edge and the
		/// extra last entry equals _totalWidth, so it holds _itemCount + 1 entries.
		/// </summary>
		List<int> _itemOffsets = new List<int>();

		/// <summary>
		/// Returns ContentHeight if set, otherwise measures every item through the site and keeps
		/// the tallest, one measurement per item.
		/// </summary>
		public double CalculateHeight()
		{
			if (_contentHeight.HasValue)
				return _contentHeight.Value;

			double maxHeight = 0;
			for (int i = 0; i < _site.Provider.GetItemCount(); i++)
			{
				var h = _site.MeasureItem(i).Height;
				if (h > maxHeight)
					maxHeight = h;
			}

			return maxHeight;
		}


		bool IVirtualListLayout.WantsHorizontalNavigation => true;

		bool IVirtualListLayout.WantsVerticalNavigation => false;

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

		/// <summary>
		/// Paddings let scrolling to either end center the first or last item. Example: a visible
		/// width of 400 and a first item 100 wide give a left padding of 150. With no items the
		/// visible width is split with the odd pixel on the right, so 401 becomes 200 and 201.
		/// </summary>
		void CalculatePadding()
		{
			if (!Centered)
			{
				_leftPadding = 0;
				_rightPadding = 0;
				return;
			}

			var visibleWidth = _site.VisibleBoundsPixels.Width;
			if (_itemCount==0)
			{
				_leftPadding = visibleWidth / 2;
				_rightPadding = visibleWidth- visibleWidth/2;
				return;
			}

			var itemWidth = WidthOfItem(0);
			var lastItemWidth = WidthOfItem(_itemCount - 1);
			_leftPadding= (visibleWidth - itemWidth) / 2;
			_rightPadding = (visibleWidth - lastItemWidth) / 2;
		}

		void IVirtualListLayout.ReloadItems()
		{
			_itemCount = _site.Provider.GetItemCount();
			_totalWidth = 0;
			var pixelScale = _site.PixelScale;

			// Spacing is converted once, so every gap has the same pixel width.
			var spacing = pixelScale.ToPixels(Spacing);
			if (_fixedItemWidth != 0)
			{
				_totalWidth = pixelScale.ToPixels(_fixedItemWidth) * _itemCount;
				if (_itemCount > 1)
					_totalWidth += spacing * _itemCount;
			}
			else
			{
				// Example at scale 1 with widths 50 and 30 and spacing 10: the loop records 0 and
				// 60 and reaches 100, the trailing gap is removed to give 90, and the offsets end
				// as 0, 60, 90.
				_itemOffsets.Clear();
				for (int i = 0; i < _itemCount; i++)
				{
					_itemOffsets.Add(_totalWidth);
					_totalWidth = _totalWidth + pixelScale.ToPixels(_site.Provider.GetItemSize(i).Width) + spacing;
				}
				if (_itemCount > 0)
					_totalWidth -= spacing;
				_itemOffsets.Add(_totalWidth);
			}

			// Padding depends on the first and last widths, so it is recomputed after they are
			// known.
			CalculatePadding();
		}

		void IVirtualListLayout.RemeasureItem(int index)
		{
			if (_fixedItemWidth == 0)
			{
				var pixelScale = _site.PixelScale;

				var newWidth = pixelScale.ToPixels(_site.Provider.GetItemSize(index).Width);
				// The span includes the spacing for all but the last item, so that spacing is taken
				// off before comparing with newWidth. The shift below applies to later offsets.
				var currentWidth = _itemOffsets[index + 1] - _itemOffsets[index];
				if (index < _itemCount - 1)
					currentWidth -= pixelScale.ToPixels(Spacing);
				// Example with offsets 0, 60, 90 and spacing 10: item 0 growing from 50 to 70
				// shifts the later entries by 20, giving 0, 80, 110 and a total of 110.
				if (newWidth != currentWidth)
				{
					for (int i = index + 1; i < _itemOffsets.Count; i++)
					{
						_itemOffsets[i] = _itemOffsets[i] + (newWidth - currentWidth);
					}
				}
				_totalWidth += newWidth - currentWidth;
			}
		}

		/// <summary>
		/// In per-item mode the new span includes its own gap unless the item is appended, in which
		/// case the old last item takes on the gap instead.
		/// </summary>
		void IVirtualListLayout.InsertItem(int index)
		{
			var spacing = _site.PixelScale.ToPixels(Spacing);

			if (_fixedItemWidth != 0)
			{
				_totalWidth += _site.PixelScale.ToPixels(_fixedItemWidth);


				if (_itemCount>1)
					_totalWidth += spacing;
			}
			else
			{
				var width = _site.PixelScale.ToPixels(_site.Provider.GetItemSize(index).Width);
				if (index < _itemCount)
				{
					width += spacing;
				}
				else
				{
					if (_itemCount > 0)
					{
						// The old last item's span gains the gap it now needs, which moves the end
						// entry.
						_itemOffsets[_itemOffsets.Count - 1] += spacing;
						_totalWidth += spacing;
					}
				}

				for (int i = index + 1; i < _itemOffsets.Count; i++)
				{
					_itemOffsets[i] = _itemOffsets[i] + width;
				}
				// Example: offsets 0, 60, 90 with spacing 10 and a 20-wide item appended at 2
				// become 0, 60, 100, 120, matching 50 + 10 + 30 + 10 + 20.
				_itemOffsets.Insert(index + 1, _itemOffsets[index] + width);

				_totalWidth += width;
			}

			_itemCount++;
		}

		void IVirtualListLayout.DeleteItem(int index)
		{
			var spacing = _site.PixelScale.ToPixels(Spacing);

			if (_fixedItemWidth != 0)
			{
				_totalWidth -= _site.PixelScale.ToPixels(_fixedItemWidth);

				if (_itemCount > 1)
					_totalWidth -= spacing;
			}
			else
			{
				// The span holds the item's own gap unless it was the last item.
				var width = _itemOffsets[index + 1] - _itemOffsets[index];
				_itemOffsets.RemoveAt(index);
				for (int i = index; i < _itemOffsets.Count; i++)
				{
					_itemOffsets[i] = _itemOffsets[i] - width;
				}

				// Example: deleting item 2 (width 20) from 0, 60, 100, 120 gives 0, 60, 100 after
				// the shift, then 0, 60, 90 once the new last item loses its gap, with a total of
				// 90.
				if (index == _itemOffsets.Count-1)
				{
					// Last item, remove spacing from the previous item
					if (_itemOffsets.Count > 1)
					{
						_itemOffsets[_itemOffsets.Count - 1] -= spacing;
						_totalWidth -= spacing;
					}
				}

				_totalWidth -= width;
			}

			_itemCount--;
		}

		/// <summary>
		/// Calls to this method are dropped from builds without DEBUG defined.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		void CheckOffsets()
		{
			if (_fixedItemWidth != 0)
			{
				double totalWidth = _fixedItemWidth * _site.PixelScale.ToPixels(_fixedItemWidth);

				if (_itemCount > 1)
					totalWidth += (_itemCount - 1) * _site.PixelScale.ToPixels(Spacing);

				Debug.Assert(totalWidth == _totalWidth);
			}
		}

		/// <summary>
		/// Only dx of +1 or -1 moves; any other value, or stepping past either end, returns -1. A
		/// from of -1 with dx of 1 gives item 0.
		/// </summary>
		int IVirtualListLayout.NavigateStep(int from, int dx, int dy)
		{
			if (dx == 1)
			{
				int to = from + 1;
				if (to < _itemCount)
					return to;
				return -1;
			}
			else if (dx == -1)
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
		/// Pages by pixel distance: the current item's left edge moves by pageSize in the given
		/// direction and the item under the new x is chosen.
		/// </summary>
		int IVirtualListLayout.NavigatePage(int from, int direction, int pageSize)
		{
			if (from == -1)
			{
				// If noting is current, then this is the same as a step navigation
				return ((IVirtualListLayout)this).NavigateStep(from, 1, 0);
			}

			// if current item is at the top, move by one before starting the page navigation
			if (direction == -1)
			{
				from++;
			}

			// We need to measure how far we've moved, so start by finding the left x offset of
			// the current item
			int startX = CalculateXOffset(from);

			// Find where we want the left x offset of the target item
			int targetX = startX + pageSize * direction;

			// Find the item at that offset
			int targetItem = ItemFromXOffset(targetX);

			// Handled missing item
			if (targetItem == -1)
			{
				// ItemFromXOffset gives -1 for a negative target x; paging forward then returns
				// the last item and backward the first.
				if (direction == 1)
					return _itemCount - 1;
				else
					return 0;
			}

			// If we didn't change the top item, 
			if (targetItem == from)
			{
				// Treat as step step navigation
				return ((IVirtualListLayout)this).NavigateStep(from, 1, 0);
			}

			return targetItem;

		}

		/// <summary>
		/// Full pixel size: row plus both paddings wide, ContentHeight (or 0) high.
		/// </summary>
		SizeI IVirtualListLayout.ContentSize
		{
			get
			{
				var h = _site.PixelScale.ToPixels(_contentHeight ?? 0);

				return new SizeI(_totalWidth + _leftPadding + _rightPadding, h);
			}
		}

		/// <summary>
		/// Points in front of or past the row give false.
		/// </summary>
		bool IVirtualListLayout.HitTest(VectorI pt, out int item)
		{
			item = HitTest(pt.X);
			return item >= 0 && item < _itemCount;
		}

		bool IVirtualListLayout.HitTestInsertPoint(VectorI point, out int item, out Gravity edge)
		{
			item = -1;
			edge = Gravity.None;

			if (_itemCount == 0)
				return false;

			// Find the item the point hits
			item = HitTest(point.X);

			// Before start?
			if (item < 0)
			{
				item = 0;
				edge = Gravity.Left;
				return true;
			}
			
			// After end?
			if (item >= _itemCount)
			{
				item = _itemCount - 1;
				edge = Gravity.Right;
				return true;
			}

			// Work out left or right edge?
			var rc = ((IVirtualListLayout)this).GetItemRect(item);
			// Example: for an item spanning x 100 to 150, x 120 inserts on its left and x 130 on
			// its right.
			if (point.X < rc.Center.X)
			{
				edge = Gravity.Left;
			}
			else
			{
				edge = Gravity.Right;
			}

			return true;
		}

		/// <summary>
		/// The visible width feeds the centering padding, so it is recomputed on every bounds
		/// change.
		/// </summary>
		void IVirtualListLayout.OnBoundsChanged()
		{
			CalculatePadding();
		}

		/// <summary>
		/// Items fill the available height, or ContentHeight when that is larger.
		/// </summary>
		RectangleI IVirtualListLayout.GetItemRect(int item)
		{
			var height = _site.AvailableContentSizePixels.Height;
			if (_contentHeight.HasValue)
			{
				height = Math.Max(height, _site.PixelScale.ToPixels(_contentHeight.Value));
			}
			return new RectangleI(CalculateXOffset(item), 0, WidthOfItem(item), height);
		}

		/// <summary>
		/// Yields lazily from the item under the left bound until an item would start past the
		/// right bound; layout state is read as enumeration proceeds.
		/// </summary>
		IEnumerable<VirtualListItemLayout> IVirtualListLayout.GetLayout(RectangleI Bounds)
		{
			var item = HitTest(Bounds.Left);
			if (item < 0)
				item = 0;

			int xPos = CalculateXOffset(item);
			int xPosStop = Bounds.Right;

			var viewY = 0;
			var viewHeight = _site.AvailableContentSizePixels.Height;

			if (_contentHeight.HasValue)
			{
				viewHeight = Math.Max(viewHeight, _site.PixelScale.ToPixels(_contentHeight.Value));
			}

			int viewWidth = 0;
			if (_fixedItemWidth != 0)
			{
				viewWidth = _site.PixelScale.ToPixels(_fixedItemWidth);
			}

			var padding = _site.PixelScale.ToPixels(Spacing);
			for (; xPos <= xPosStop; item++)
			{
				if (item >= _itemCount)
					break;

				if (_fixedItemWidth == 0)
				{
					// The span less the gap counted inside it.
					viewWidth = _itemOffsets[item + 1] - _itemOffsets[item];

					// Last item gets less padding
					if (item < _itemCount - 1)
						viewWidth -= padding;
				}

				yield return new VirtualListItemLayout
				{
					item=item,
					position = new RectangleI(xPos, viewY, viewWidth, viewHeight),
				};

				// Advancing by width plus spacing skips the gap between rectangles.
				xPos += viewWidth + padding;
			}
		}

		/// <summary>
		/// Turns a hit item and edge into an insertion index: the right edge of item 2 gives 3.
		/// </summary>
		int IVirtualListLayout.ConvertInsertMarker(int target, Gravity edge)
		{
			if (edge == Gravity.Right && target < _itemCount)
				return target + 1;
			return target;
		}

		/// <summary>
		/// Inverse of ConvertInsertMarker: index 3 in a three-item list maps to the right edge of
		/// item 2. It returns false when the item comes out negative, as with an empty list.
		/// </summary>
		bool IVirtualListLayout.GetInsertMarker(int insertPosition, out int item, out Gravity edge)
		{
			item = insertPosition;
			edge = Gravity.Left;
			if (item >= _itemCount)
			{
				item -= 1;
				edge = Gravity.Right;
			}

			return item >= 0;
		}

		void IVirtualListLayout.OnCurrentItemChanged(int item)
		{
		}

		/// <summary>
		/// Returns -1 for negative x, the item under x, or _itemCount past the last item; a point
		/// in the right half of a gap counts as the next item.
		/// </summary>
		int HitTest(int x)
		{
			if (x < 0)
				return -1;

			// Handle left padding
			x -= _leftPadding;

			// Handle fixed size items
			if (_fixedItemWidth != 0)
			{
				// Example with no padding, width 100 and spacing 10 at scale 1: the pitch is 110,
				// so x 215 gives item 1; item 2 starts at 220, so x 216 is within half the spacing
				// and moves to item 2.
				int item = x / (_site.PixelScale.ToPixels(_fixedItemWidth + Spacing));

				// If we're close to the next item on the right, return the next item
				if (item < _itemCount - 1)
				{
					if (CalculateXOffset(item + 1) - x < _site.PixelScale.ToPixels(Spacing) / 2)
						item++;
				}

				if (item < _itemCount)
					return item;
			}
			else
			{
				for (int i = 0; i < _itemCount; i++)
				{
					if (x < _itemOffsets[i + 1])
					{
						// If we're close to the next item on the right, return the next item
						if (i < _itemCount - 1)
						{
							// Example with offsets 0, 60, 90 and spacing 10: x 54 stays on item 0,
							// while x 56 is within 5 pixels of 60 and returns item 1.
							if (_itemOffsets[i + 1] - x < _site.PixelScale.ToPixels(Spacing) / 2)
								return i + 1;
						}
						return i;
					}
				}
			}

			// After the last item
			return _itemCount;
		}

		/// <summary>
		/// Left edge in padded pixels; negative items give 0, and in per-item mode indexes past the
		/// end are clamped to the end entry.
		/// </summary>
		int CalculateXOffset(int item)
		{
			if (item < 0)
				return 0;

			if (_fixedItemWidth != 0)
				return _site.PixelScale.ToPixels(_fixedItemWidth + Spacing) * item + _leftPadding;

			if (_itemOffsets.Count == 0)
				return _leftPadding;

			// Just in case...
			if (item >= _itemOffsets.Count)
				item = _itemOffsets.Count - 1;

			return _itemOffsets[item] + _leftPadding;
		}

		/// <summary>
		/// Item width without its gap; 0 for an index with no span in per-item mode.
		/// </summary>
		int WidthOfItem(int item)
		{
			if (_fixedItemWidth != 0)
				return _site.PixelScale.ToPixels(_fixedItemWidth);

			if (item + 1 >= _itemOffsets.Count)
				return 0;

			var width = _itemOffsets[item + 1] - _itemOffsets[item];
			if (item < _itemCount - 1)
				width -= _site.PixelScale.ToPixels(Spacing);
			return width;
		}

		/// <summary>
		/// A position past the row becomes the last item through NavigateStep.
		/// </summary>
		int ItemFromXOffset(int x)
		{
			int item = HitTest(x);
			if (item == -1)
				return -1;

			if (item < 0)
				return ((IVirtualListLayout)this).NavigateStep(item, 1, 0);

			if (item == _itemCount)
				return ((IVirtualListLayout)this).NavigateStep(item, -1, 0);

			return item;
		}
	}
}
