using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Topten.GuiKit
{
	public class VirtualList : View, IVirtualListLayoutSite, IScrollContentView, IAutomationParentProvider
	{
		Gesture _currentGesture;
		IVirtualListProvider _provider;
		bool _multiSelect;
		bool _clearSelectionOnTap;

		public bool HighlightSingleSelection { get; set; } = true;

		int _updateCount;
		bool _endingUpdate;

		IVirtualListLayout _listLayout;
		View _insertMarkerView;
		int _insertMarkerItem = -1;
		Gravity _insertMarkerGravity = Gravity.Top;

		bool _clientSelectingItems;
		bool _deletedItems;
		List<int> _insertedItems;
		int _currentItemAfterDelete;
		int _updatingSelection;
		double? _maxMeasuredHeight;

		List<ViewInfo> _activeViews = new List<ViewInfo>();
		List<View> _retiredViews = new List<View>();
		HashSet<int> _selectedItems = new HashSet<int>();
		int _currentItem = -1;
		int _selectionOrigin = -1;
		bool _forceHighlightSingleSelection;

		public VirtualList()
		{
			Provider = new NullProvider();
			ListLayout = new VirtualListVerticalLayout();
			Width = AutoSize.FillParent;
			Height = AutoSize.FillParent;
			TakesFocus = true;
			ShouldClip = true;
		}

		public IVirtualListProvider Provider
		{
			get => _provider;
			set
			{
				if (_provider != null)
					_provider.SetList(null);

				if (value == null)
					value = new NullProvider();

				_provider = value;
				_provider.SetList(this);
				ReloadData();
			}
		}

		public IVirtualListLayout ListLayout
		{
			get => _listLayout;
			set
			{
				if (_listLayout != null)
					_listLayout.SetSite(null);

				if (value == null)
					value = new VirtualListVerticalLayout();

				_listLayout = value;
				_listLayout.SetSite(this);
				ReloadData();
			}
		}

		public EdgeInsets ItemPadding { get; set; }

		public bool MultiSelect
		{
			get => _multiSelect;
			set
			{
				if (_multiSelect != value)
				{
					_multiSelect = value;
					ReloadItems();
				}
			}
		}

		public bool ClearSelectionOnTap
		{
			get => _clearSelectionOnTap;
			set => _clearSelectionOnTap = value;
		}

		public bool EnableKeyboardReordering { get; set; }

		public View InsertMarkerView
		{
			get => _insertMarkerView;
			set
			{
				if (_insertMarkerView != null)
					_insertMarkerView.RemoveFromSuperview();

				_insertMarkerView = value;
				PositionInsertMarker();
			}
		}

		public int InsertMarkerItem
		{
			get => _insertMarkerItem;
		}

		public Gravity InsertMarkerGravity
		{
			get => _insertMarkerGravity;
		}

		public void SetInsertMarker(int item, Gravity gravity, bool scrollVisible)
		{
			if (_insertMarkerItem != item || _insertMarkerGravity != gravity)
			{
				_insertMarkerItem = item;
				_insertMarkerGravity = gravity;
				PositionInsertMarker();
			}

			if (_insertMarkerView?.Superview != null && scrollVisible)
			{
				_insertMarkerView.EnsureVisible();
			}
		}

		public void ClearInsertMarker()
		{
			_insertMarkerItem = -1;
			_insertMarkerGravity = 0;
			PositionInsertMarker();
		}

		// Reload all
		public void ReloadData()
		{
			// The constructor sets Provider before ListLayout, so the first reload is skipped
			// until a layout exists.
			if (_listLayout == null)
				return;

			StartUpdates();
			_selectedItems.Clear();
			_currentItem = -1;
			ReloadItemsInternal();
			(AutomationPeerOrNull as VirtualListAutomation)?.ReloadData();
			EndUpdates();
		}

		// Reload everything, preserving selection
		public void ReloadItems()
		{
			StartUpdates();
			ReloadItemsInternal();
			(AutomationPeerOrNull as VirtualListAutomation)?.ReloadItems();
			EndUpdates();
		}

		void ReloadItemsInternal()
		{
			RetireAllActiveViews();
			_listLayout.ReloadItems();
			// After a reload, indices at or past the provider's count drop out of the selection.
			AdjustSelection((li, del) => li < _provider.GetItemCount() ? li : -1);
		}

		public void ReloadItem(int index)
		{
			StartUpdates();

			for (int i = _activeViews.Count - 1; i >= 0; i--)
			{
				if (_activeViews[i].Index == index)
				{
					RetireActiveView(i);
					break;
				}
			}
			EndUpdates();
		}

		public void RemeasureItem(int index)
		{
			_listLayout.RemeasureItem(index);
			PositionItems();
			UpdateContentSize();
		}

		public bool IsInUpdate
		{
			get => _updateCount > 0 || _endingUpdate;
		}

		public event Action WillUpdate;
		public event Action DidUpdate;

		public void StartUpdates()
		{
			// Only the outermost StartUpdates resets the per-batch tracking (deletions, inserted
			// items, current item before delete) and notifies the layout and WillUpdate. Nested
			// calls only count.
			_updateCount++;
			if (_updateCount == 1)
			{
				_deletedItems = false;
				_insertedItems = new List<int>();
				_currentItemAfterDelete = _currentItem;
				_clientSelectingItems = false;

				_listLayout.StartUpdates();

				WillUpdate?.Invoke();
			}
		}

		public void EndUpdates()
		{
			// EndUpdates must pair with StartUpdates. Work is done only when the count returns to
			// zero.
			_updateCount--;
			if (_updateCount == 0)
			{
				// _endingUpdate keeps IsInUpdate true while the layout commits and items are
				// positioned, even though _updateCount is already zero. The old value is restored
				// rather than cleared, so nested calls, such as from OnGeometryChanged, stay
				// consistent.
				var oldEndingUpdate = _endingUpdate;
				_endingUpdate = true;
				// This is captured before layout runs. A deletion fires SelectionChanged only when
				// the client did not choose the post-update selection through
				// SelectItemAfterUpdate.
				var fireSelectionChanged = !_clientSelectingItems && _deletedItems;
				try
				{
					_listLayout.EndUpdates();

					// The layout's item count must match the provider once updates are applied.
					// Any insert or delete reported to the list but not reflected in the provider
					// throws here.
					var count = _provider.GetItemCount();
					if (_listLayout.CurrentItemCount != count)
					{
						throw new InvalidOperationException($"Item count mismatch - expected {_listLayout.CurrentItemCount} provider returned {count}");
					}

					PositionItems();
					UpdateContentSize();
					DidUpdate?.Invoke();

					if (fireSelectionChanged)
						OnSelectionChanged();
				}
				finally
				{
					_endingUpdate = oldEndingUpdate;
				}
			}
		}

		public void UpdateSelectionToLastUpdate()
		{
			// Items inserted or chosen in the last update take priority. The first becomes
			// current, and the rest are added only in multi-select.
			if (_insertedItems!=null && _insertedItems.Count>0)
			{
				for (int i=0; i<_insertedItems.Count; i++)
				{
					if (i==0)
					{
						MoveCurrentItem(_insertedItems[i], SelectMode.Default);
					}

					if (!_multiSelect || _insertedItems.Count == 1)
					{
						break;
					}
					else
					{
						SetItemSelected(_insertedItems[i], true);
					}
				}
				return;
			}

			if (_currentItem == -1)
			{
				// After a delete, the item now in the deleted slot is tried first. If the slot is
				// past the end, the item before it is used, and then item 0.
				if (_currentItemAfterDelete != -1)
				{
					if (_currentItemAfterDelete >= 0 && _currentItemAfterDelete < _listLayout.CurrentItemCount)
					{
						MoveCurrentItem(_currentItemAfterDelete, SelectMode.Default);
						return;
					}

					if (_currentItemAfterDelete >= 0 && _listLayout.CurrentItemCount > 0)
					{
						MoveCurrentItem(_currentItemAfterDelete-1, SelectMode.Default);
						return;
					}

					if (_listLayout.CurrentItemCount > 0)
					{
						MoveCurrentItem(0, SelectMode.Default);
						return;
					}
				}
			}

			if (_currentItem == -1)
			{
				var first = FindFirstItem();
				if (first != -1)
				{
					MoveCurrentItem(first, SelectMode.Default);
				}
			}

			if (_selectedItems.Count > 0)
			{
				EnsureItemVisible(_selectedItems.Max());
				EnsureItemVisible(_selectedItems.Min());
			}
			else if (_currentItem>0)
			{
				EnsureItemVisible(_currentItem);
			}
		}

		public void SelectItemAfterUpdate(int index)
		{
			if (_updateCount==0)
				throw new InvalidOperationException("Attempt to select item without update operation");

			// The first client choice replaces the inserts recorded automatically, and later calls
			// add to it. Calling this outside StartUpdates throws.
			if (!_clientSelectingItems)
			{
				_insertedItems.Clear();
			}
			_insertedItems.Add(index);
			_clientSelectingItems = true;
		}

		public void MoveItem(int indexFrom, int indexTo)
		{
			if (indexFrom == indexTo)
				return;

			StartUpdates();

			// The layout sees the move as a delete followed by an insert at the final index, which
			// matches the indexing used by adjustIndex.
			_listLayout.DeleteItem(indexFrom);
			_listLayout.InsertItem(indexTo);

			// Remaps an index for a single move. For example, moving 2 to 5 sends 2 to 5 and
			// slides 3, 4, 5 to 2, 3, 4. Moving 5 to 2 sends 5 to 2 and slides 2, 3, 4 to 3, 4, 5.
			// Other indices are unchanged.
			Func<int,int> adjustIndex = (index) =>
			{
				if (index == indexFrom)
					return indexTo;

				// Move backwards?
				if (indexFrom < indexTo)
				{
					// Moved an item from behind this pos, slide up to fill gap
					if (index > indexFrom && index <= indexTo)
						return index - 1;
				}
				else
				{
					// Moved an item from in front of this pos, slide down to make space
					if (index >= indexTo && index < indexFrom)
						return index + 1;
				}

				return index;
			};

			// Update any active views
			for (int i = _activeViews.Count - 1; i >= 0; i--)
			{
				var viewInfo = _activeViews[i];
				viewInfo.Index = adjustIndex(viewInfo.Index);
			}

			// Update selection
			AdjustSelection((li, del) => adjustIndex(li));

			(AutomationPeerOrNull as VirtualListAutomation)?.MoveItem(indexFrom, indexTo);
			EndUpdates();
		}

		public void InsertItem(int index)
		{
			StartUpdates();
			InsertItemInternal(index);
			// Inserts are recorded as the post-update selection only while the client has not
			// chosen one.
			if (!_clientSelectingItems)
			{
				_insertedItems.Add(index);
			}

			EndUpdates();
		}

		public void DeleteItem(int index)
		{
			StartUpdates();
			DeleteItemInternal(index);
			EndUpdates();
		}

		public void EnsureItemVisible(int item, double topBottomMargin = 0)
		{
			// During a gesture, EnsureItemVisible does nothing, so auto-scrolling does not jump
			// while dragging.
			if (_currentGesture!=null)
				return;

			if (item < 0)
				return;

			// If there's an inactive focus, check the item being ensured visible contains the focused view.
			// If so, ask focused view to scroll itself visible rather than the item position
			if (!(InactiveFocusedView is null))
			{
				var viewInfo = FindActiveView(item);
				if (viewInfo!=null && InactiveFocusedView.IsSubviewOf(viewInfo.View))
				{
					InactiveFocusedView.EnsureVisible();
					return;
				}
			}

			// Get the rect and ensure visible
			var rc = _listLayout.GetItemRect(item);
			var rcPt = DpiContent.ToPoints(rc );
			AdjustContentOffsetToShowRect(rcPt.Inflate(0, topBottomMargin));
		}

		// Set the max height of the measured size
		public double? MaxMeasuredHeight
		{
			get => _maxMeasuredHeight;
			set => _maxMeasuredHeight = value;
		}

		public T GetReusableView<T>() where T:View
		{
			for (int i=0; i<_retiredViews.Count; i++)
			{
				var view = _retiredViews[i];
				// Types must match exactly. A derived type is not handed out for its base.
				if (view.GetType() == typeof(T))
				{
					_retiredViews.RemoveAt(i);
					return (T)view;
				}
			}
			return null;
		}

		public T CreateReusableView<T>() where T : View, new()
		{
			var existing = GetReusableView<T>();
			if (existing != null)
				return existing;

			return new T();
		}

		public void CacheReusableView<T>(T view) where T:View
		{
			_retiredViews.Add(view);
		}

		public int IndexOfView(View view)
		{
			// Search up the view tree until we find the subview of this scroll viewport
			while (view != null && view.Superview != this)
			{
				view = view.Superview;
			}

			// Return the index of the view
			var vi = _activeViews.FirstOrDefault(x => x.View == view);
			if (vi == null)
				return -1;
			return vi.Index;
		}

		public TView FindActiveItem<TView>(int item) where TView:View
		{
			var vi = FindActiveView(item);
			if (vi == null)
				return null;
			return vi.View as TView;
		}

		void StartUpdateSelection()
		{
			_updatingSelection++;
		}

		/// <summary>
		/// Only the outermost selection update refreshes the current item's state, moves focus and
		/// fires SelectionChanged. Nested SetItemSelected calls inside a bulk operation therefore
		/// fire once.
		/// </summary>
		void EndUpdateSelection(bool fireSelectionChange = true)
		{
			if (_updatingSelection == 1)
			{
				UpdateItemSelectedState(_currentItem);
				UpdateFocus();

				if (fireSelectionChange)
				{
					OnSelectionChanged();
				}
			}
			_updatingSelection--;
		}

		// Clear the selection, except for current item
		public void ClearSelectedItems()
		{
			try
			{
				StartUpdateSelection();
				foreach (var index in _selectedItems.ToArray())
				{
					SetItemSelected(index, false);
				}
			}
			finally
			{
				EndUpdateSelection();
			}
		}

		// Clear all through selection (including current item)
		public void ClearSelection()
		{
			try
			{
				StartUpdateSelection();

				ClearSelectedItems();

				var vi = FindActiveView(_currentItem);
				if (vi != null)
				{
					vi.View.SetControlStateRecursive(ControlState.CurrentItem, 0);
				}
				_currentItem = -1;
			}
			finally
			{
				EndUpdateSelection();
			}
		}

		public void MoveCurrentItem(int index, SelectMode mode, bool scrollVisible=true, bool fireSelectionChanged=true)
		{
			// No change required?
			if (index == _currentItem && mode == SelectMode.Default && _selectedItems.Count==1 && _selectedItems.Contains(_currentItem) && HighlightSingleSelection)
				return;

			using (Host?.EnterDetectAutomationFocusChange())
			{
				try
				{
					StartUpdateSelection();

					// -1 is accepted and clears the current item. Other indices outside the
					// layout's count are ignored, but the finally block still ends the selection
					// update.
					if (index < -1 || index >= _listLayout.CurrentItemCount)
						return;

					// Without multi-select, every mode acts as Default.
					if (!_multiSelect)
					{
						mode = SelectMode.Default;
					}

					// Setup to track changes to new and old current
					var oldCurrent = _currentItem;
					
					if (_currentItem != index)
					{
						var vi = FindActiveView(_currentItem);
						if (vi != null)
						{
							vi.View.SetControlStateRecursive(ControlState.CurrentItem, 0);
						}

						_currentItem = index;

						vi = FindActiveView(_currentItem);
						if (vi != null)
						{
							vi.View.SetControlStateRecursive(ControlState.CurrentItem, ControlState.CurrentItem);
						}
					}

					switch (mode)
					{
						case SelectMode.Default:
							_forceHighlightSingleSelection = false;
							ClearSelectedItems();
							SetItemSelected(index, true);
							_selectionOrigin = index;
							break;

						case SelectMode.Select:
							_forceHighlightSingleSelection = true;
							ClearSelectedItems();
							SetItemSelected(index, true);
							_selectionOrigin = index;
							break;

						case SelectMode.MoveOnly:
							_selectionOrigin = index;
							break;

						case SelectMode.Extend:
							if (!_selectedItems.Contains(_selectionOrigin))
							{
								SetItemSelected(_selectionOrigin, true);
							}
							// The range is anchored at the selection origin. Only items that enter
							// or leave the span from the origin to the current item change, so
							// other selected items outside it are kept.
							foreach (var range in GetRangeChanges(_selectionOrigin, oldCurrent, _selectionOrigin, _currentItem))
							{
								SetItemSelected(range.Item1, range.Item2);
							}
							break;

						case SelectMode.MoveAndToggle:
							SetItemSelected(index, !_selectedItems.Contains(index));
							_selectionOrigin = index;
							break;

						case SelectMode.ExtendAndToggle:
							foreach (var range in GetRangeChanges(_selectionOrigin, oldCurrent, _selectionOrigin, _currentItem))
							{
								// Toggle-extend flips each item whose range membership changed,
								// rather than setting it to the range state.
								SetItemSelected(range.Item1, !_selectedItems.Contains(range.Item1));
							}
							UpdateItemSelectedState(_selectionOrigin);
							break;

						default:
							break;
					}

					if (scrollVisible)
					{
						EnsureItemVisible(index);
					}

					UpdateItemSelectedState(oldCurrent);

					if (scrollVisible)
					{
						EnsureItemVisible(index);
					}
				}
				finally
				{
					EndUpdateSelection(fireSelectionChanged);
				}
			}
		}

		/// <summary>
		/// Yields only the items whose membership differs between the old and new inclusive ranges,
		/// with their new state. Endpoints may come in either order. For example, old 2..4 and new
		/// 2..6 yield (5,true) and (6,true).
		/// </summary>
		IEnumerable<(int, bool)> GetRangeChanges(int oldStart, int oldEnd, int newStart, int newEnd)
		{
			if (oldStart > oldEnd)
			{
				var t = oldStart;
				oldStart = oldEnd;
				oldEnd = t;
			}

			if (newStart > newEnd)
			{
				var t = newStart;
				newStart = newEnd;
				newEnd = t;
			}

			int start = Math.Min(newStart, oldStart);
			int end = Math.Max(newEnd, oldEnd);

			for (int i = start; i <= end; i++)
			{
				bool wasSelected = i >= oldStart && i <= oldEnd;
				bool isSelected = i >= newStart && i <= newEnd;
				if (wasSelected != isSelected)
				{
					yield return (i, isSelected);
				}
			}
		}

		public event Action SelectionChanged;
		public event Action<bool> SelectionGestureFinished;

		public void SetRangeSelection(int from, int to)
		{
			try
			{
				StartUpdateSelection();

				if (!_multiSelect)
				{
					return;
				}

				if (from == -1)
				{
					from = FindFirstItem();
				}

				if (to == -1)
				{
					to = FindLastItem();
				}

				if (from > to)
				{
					var t = to;
					to = from;
					from = t;
				}

				foreach (var x in _selectedItems.ToArray().Where(x => x < from || x > to))
					SetItemSelected(x, false);
				for (var i = from; i <= to && i != -1; i++)
					SetItemSelected(i, true);
			}
			finally
			{
				EndUpdateSelection();
			}
		}

		public void SelectAll(bool selected = true)
		{
			try
			{
				StartUpdateSelection();

				if (!_multiSelect && _selectedItems.Count > 0 && selected)
					return;

				for (int i = 0; i < _provider.GetItemCount(); i++)
				{
					SetItemSelected(i, selected);
				}
			}
			finally
			{
				EndUpdateSelection();
			}
		}

		public void SetItemSelected(int index, bool selected)
		{
			try
			{
				StartUpdateSelection();

				// In single-select, a new item is added only while the set is empty. Callers must
				// clear first, as MoveCurrentItem does.
				if (!_multiSelect && _selectedItems.Count > 0 && selected)
					return;

				if (selected)
				{
					_selectedItems.Add(index);
				}
				else
				{
					_selectedItems.Remove(index);
				}

				UpdateItemSelectedState(index);

				// When single selection and the first selection is made outside of an update
				// (ie: as part of selection gesture) then also update the selection state
				// of the current item immediately so that user sees the selected items
				// change visibly while dragging.
				if (index != _currentItem)
				{
					UpdateItemSelectedState(_currentItem);
				}
			}
			finally
			{
				EndUpdateSelection();
			}
		}

		void UpdateItemSelectedState(int item)
		{
			// No item to update?
			if (item < 0)
				return;

			// Find it, if not visible no need to be updated
			var vi = FindActiveView(item);
			if (vi == null)
				return;

			// Item should appear selected?
			var selected = ShouldItemAppearSelected(item);

			// A view's state enum is dependent on the enclosing list state, force
			// through a complete state tree update
			if (vi.View.StateSelected != selected)
			{
				vi.View.SetControlStateRecursive(ControlState.Selected, selected ? ControlState.Selected : 0);
			}
		}

		/// <summary>
		/// When single selections are not highlighted, a selected current item that is the only
		/// selection is drawn unselected, leaving only the focus indicator. Any multi-selection is
		/// drawn normally.
		/// </summary>
		bool ShouldItemAppearSelected(int item)
		{
			// Not selected
			if (!_selectedItems.Contains(item))
				return false;

			// If single selection then show the current item as selected
			if (HighlightSingleSelection || _forceHighlightSingleSelection)
				return true;
			
			// This isn't the current item so show selected
			if (item != _currentItem)
				return true;

			// Other items selected, so must be multi-selection
			if (_selectedItems.Count > 1)
				return true;

			// Single selections only, if the current item selected
			// it's a single selection so mask out with the focus indicator
			if (_currentItem == item)
				return false;

			// Other items are selected and this is still the current item so
			// visually mark it as selected
			return true;
		}

		/// <summary>
		/// Unlike the appearance check, the current item counts as selected even when it is not in
		/// the set.
		/// </summary>
		public bool IsItemSelected(int item)
		{
			if (item < 0)
				return false;

			if (_selectedItems.Contains(item))
				return true;

			if (_currentItem == item)
				return true;

			return false;
		}

		public IEnumerable<int> SelectedItems
		{
			get
			{
				// In multi-select, indices past the provider's count are filtered out and the
				// result is sorted. In single-select, the result is just the current item.
				if (_multiSelect)
				{
					var count = _provider.GetItemCount();
					return _selectedItems.Where(x => x >= 0 && x < count).OrderBy(x => x);
				}
				else
				{
					if (_currentItem >= 0)
						return Enumerable.Repeat(_currentItem, 1);
					return Enumerable.Empty<int>();
				}
			}
			set => SetSelectedItems(value, false);
		}

		public void SetSelectedItems(IEnumerable<int> value, bool fire)
		{
			// Make the selection
			if (_multiSelect)
			{
				bool first = true;
				foreach (var i in value)
				{
					// The first index replaces the selection and each later one is toggled in. A
					// duplicate index would therefore toggle itself back off.
					MoveCurrentItem(i, first ? SelectMode.Default : SelectMode.MoveAndToggle, true, fire);
					first = false;
				}
			}
			else
			{
				// In single-select, anything other than exactly one index is ignored.
				if (value.Count()==1)
				{
					MoveCurrentItem(value.First(), SelectMode.Default, true, fire);
				}
			}
		}

		public int SelectedCount
		{
			get
			{
				if (_selectedItems.Count > 0)
					return _selectedItems.Count;
				if (_currentItem>=0)
					return 1;
				return 0;
			}
		}

		public int CurrentItem
		{
			get => _currentItem;
			set => MoveCurrentItem(value, SelectMode.Default);
		}

		public void ScrollToItem(int item)
		{
			ScrollItemTo(item, Gravity.Top, 0);
		}

		public Rectangle GetItemRect(int item)
		{
			return DpiContent.ToPoints(_listLayout.GetItemRect(item));
		}

		public void ScrollItemTo(int item, Gravity itemPosition, double yPos)
		{
			// If currently dragging, retry after a delay
			if (_currentGesture != null)
			{
				Timer.OneShot(0.3, () => ScrollItemTo(item, itemPosition, yPos));
				return;
			}

			if (item < 0 || item >= _provider.GetItemCount())
				return;

			var itemPos = DpiContent.ToPoints(_listLayout.GetItemRect(item));
			double itemAnchor;
			switch (itemPosition & Gravity.VerticalMask)
			{
				case Gravity.Bottom:
					itemAnchor = itemPos.Bottom;
					break;

				case Gravity.Middle:
					itemAnchor = itemPos.Center.Y;
					break;

				default:
					itemAnchor = itemPos.Top;
					break;
			}

			// Puts the chosen anchor of the item at yPos in the viewport. For example, an item top
			// of 500 with yPos 100 gives an offset of -400.
			ContentOffset = new Vector(0, yPos - itemAnchor);
		}

		public object ViewState
		{
			get
			{
				return new ViewStateInternal()
				{
					ContentOffset = ContentOffset,
					CurrentItem = _currentItem,
				};
			}
			set
			{
				if (value == null)
					return;

				var state = (ViewStateInternal)value;
				MoveCurrentItem(state.CurrentItem, SelectMode.Default);
				ContentOffset = state.ContentOffset;
			}
		}

		class ViewStateInternal
		{
			public Vector ContentOffset;
			public int CurrentItem;
		}

		public class ViewInfo
		{
			public int Index;
			public View View;
			public bool Placed;
		}

		public IEnumerable<ViewInfo> GetActiveViews()
		{
			return _activeViews;
		}

		class CapturedSelection
		{
			public int _currentItem;
			public int _selectionOrigin;
			public HashSet<int> _selectedItems = new HashSet<int>();

			public CapturedSelection(VirtualList list)
			{
				if (list._selectedItems != null)
				{
					foreach (var x in list._selectedItems)
					{
						_selectedItems.Add(x);
					}
				}
				_currentItem = list._currentItem;
				_selectionOrigin = list._selectionOrigin;
			}
		}

		public bool IsGestureActive
		{
			get => _currentGesture != null;
		}

		protected override SizeI OnMeasureContent(ScaleFactor dpi, MeasureKind measureKind, int parentWidth, int parentHeight)
		{
			if (measureKind != MeasureKind.Preferred)
			{
				return base.OnMeasureContent(dpi, measureKind, parentWidth, parentHeight);
			}

			var size = base.OnMeasureContent(dpi, measureKind, parentWidth, parentHeight);

			if (_maxMeasuredHeight.HasValue)
			{
				// The height cap is given in points and converted with the measuring DPI before
				// clamping. Only preferred measurement is capped.
				size.Height = Math.Min(dpi.ToPixels(_maxMeasuredHeight.Value), size.Height);
			}

			return size;
		}

		protected virtual void OnSelectionGestureFinished(Gesture gesture, bool cancelled)
		{
			SelectionGestureFinished?.Invoke(cancelled);
		}

		class NullProvider : IVirtualListProvider
		{
			public int GetItemCount()
			{
				return 0;
			}

			public Size GetItemSize(int item)
			{
				return new Size(10, 10);
			}

			public View GetItemView(int item)
			{
				return null;
			}

			public string GetItemAutomationText(int item)
			{
				return null;
			}

			public bool IsHeaderItem(int index)
			{
				return false;
			}

			public void OnItemClicked(int item, PointerKind pointerKind)
			{
			}

			public void SetList(VirtualList list)
			{
			}
		}

		Timer _clearSelectionTimer;

		protected override void OnTouch(Touch touch)
		{
			if (touch.State == TouchState.Down)
			{
				// Any pending tap-clear is cancelled when a new touch starts.
				_clearSelectionTimer?.Dispose();
				_clearSelectionTimer = null;
			}

			// Touch down?
			if (_currentGesture == null && touch.State == TouchState.Down)
			{
				if (InactiveFocusPresence == Presence.Absent)
				{
					using (new DisableAutoScroll(this))
					{
						TakeFocus(true);
					}
				}

				// Right click?
				if (touch.Kind == TouchKind.RightMouse)
				{
					// Clicking on an item not in selection (or the current item)
					// will change the current item
					var hit = HitTestItem(touch.ViewPoint(this));
					if (!IsItemSelected(hit))
					{
						MoveCurrentItem(hit, SelectMode.Default);
					}

					// Let the context menu show
					return;
				}

				// Find the start item
				var hp = touch.ViewPoint(this);
				var startItem = HitTestItem(touch.ViewPoint(this));

				// Determine selection mode
				var didDrag = false;
				SelectMode selectMode = SelectMode.Default;
				SelectMode extendMode = SelectMode.Extend;
				if (Keyboard.IsKeyPressed(KeyCode.Control))
				{
					selectMode = SelectMode.MoveAndToggle;
					extendMode=SelectMode.ExtendAndToggle;
				}
				else if (Keyboard.IsKeyPressed(KeyCode.Shift))
				{
					selectMode = SelectMode.Extend;
				}
				else if (touch.Flags.HasFlag(TouchFlags.DragHandle))
				{
					selectMode = SelectMode.Select;
				}

				// Is this selected item already selected?
				bool onSelection = _selectedItems.Contains(startItem);
				// A lone current item that is drawn unhighlighted is not treated as a drag-able
				// selection.
				if (onSelection && !HighlightSingleSelection && !_forceHighlightSingleSelection && _selectedItems.Count==1 && _selectedItems.Contains(_currentItem) )
					onSelection = false;

				var wasFocusScrollEnabled = false;
				var sv = this.SuperviewOfType<ScrollView>();
				if (sv != null)
				{
					wasFocusScrollEnabled = sv.KeepFocusVisible;
					sv.KeepFocusVisible = false;
				}
				// Create a new drag select operation
				_currentGesture = new GestureSelect(this)
				{
					CanMove = GetMoveSupport() != null && (onSelection || touch.Flags.HasFlag(TouchFlags.MoveHandle) && touch.PointerKind != PointerKind.Touch),

					// Select item on start
					StartSelect = t =>
					{
						if (startItem >= 0)
						{
							MoveCurrentItem(startItem, selectMode);
						}
					},

					// Track
					ContinueSelect = t =>
					{
						var item = HitTestItem(t.ViewPoint(this));
						if (item >= 0 && item != _currentItem)
						{
							MoveCurrentItem(item, extendMode);
							didDrag = true;
						}
					},

					// Finish
					FinishSelect = t =>
					{
						// A tap on an already selected item clears the selection after 0.3 s. The
						// next touch down cancels that timer, so a double tap keeps the selection.
						if (_clearSelectionOnTap && onSelection && !didDrag && HitTestItem(t.ViewPoint(this))==startItem && selectMode==SelectMode.Default)
						{
							_clearSelectionTimer = Timer.OneShot(0.3, () =>
							{
								ClearSelection();
								_clearSelectionTimer = null;
							});
						}

						OnSelectionGestureFinished(_currentGesture, t.State == TouchState.Cancelled);
					},

					// Move start
					StartMove = t => OnDragSelection(t.ViewPoint(this)),

					// Move continue
					ContinueMove = t => OnDragSelection(t.ViewPoint(this)),

					// Move finish
					FinishMove = t =>
					{
						OnDragSelectionFinished(t.ViewPoint(this));
						OnSelectionGestureFinished(_currentGesture, false);
					},

					// Finish
					Finished = t =>
					{
						_currentGesture = null;
                        if (sv!=null)
                            sv.KeepFocusVisible = wasFocusScrollEnabled;
                    },
				};
			}

			// Update the current drag operation
			_currentGesture?.Update(touch);

			base.OnTouch(touch);
		}

		public class GestureSelect : Gesture, IWantsEdgeScrolling
		{
			public bool CanMove;
			public Action<Touch> StartSelect;
			public Action<Touch> ContinueSelect;
			public Action<Touch> FinishSelect;
			public Action<Touch> StartMove;
			public Action<Touch> ContinueMove;
			public Action<Touch> FinishMove;
			bool _started;
			bool _isMoveOperation;
			Timer _longTapTimer;
			bool _isLongTap;

			public GestureSelect(View view) : base(view)
			{

			}

			protected override void OnDown(Touch touch)
			{
				// Ignore duplicate touch downs
				if (FirstTouch != null)
					return;

				// Ignore non-primary touches
				if (!touch.IsPrimary)
					return;

				// Start long tap timer. Other handlers may look at this when working out
				// what to do with this touch.
				// NOTE: standard "LongTap" event will not fire until the long tap time has passed
				// THIS assumes that TouchFlags is a struct copied in to the touch state, if it's changed to be a value class
				// then it'll need to also do a copy on write all over the place too for thread safety!
				_longTapTimer = new Timer(SystemMetrics.LongTapTime, () =>
				{
					_isLongTap = true;
					_longTapTimer.Stop();

					// We don't capture the touch until a touch move happens. This handler will
					// likely be called on a different thread to the OnMove handlers, so if it did
					// capture here you'd never get an initial OnMove on the touch capturing thread.
					if (!CanMove && !_started)
					{
						StartSelect(touch);
						FinishSelect(touch);
					}
				}, true);
				touch.Flags |= TouchFlags.LongTapShouldNotCapture;

				// Track the touch, but don't capture yet.  We only capture to the move initiation
				// wins for delta smoothness.
				touch.Track(this);
			}

			protected override void OnMove(Touch touch)
			{
				// Ignore unless this is the first child touch
				if (FirstTouch != touch)
					return;

				bool dragHandle = touch.PointerKind == PointerKind.Touch && touch.Flags.HasFlag(TouchFlags.DragHandle);

				// Initiate operation?
				if (!_started)
				{
					// A plain touch (no drag handle) starts only after a long tap followed by
					// movement. A short touch-and-move is left to other handlers, such as
					// scrolling.
					if (touch.PointerKind==PointerKind.Touch && !touch.Flags.HasFlag(TouchFlags.DragHandle))
					{
						if (_isLongTap && touch.HasMoved)
						{
							touch.Capture(this);

							if (CanMove)
							{
								StartMove(touch);
								_isMoveOperation = true;
							}
							else
							{
								StartSelect(touch);
							}
							_started = true;
						}
					}                           
					else if (CanMove)
					{
						// Moved?
						if (touch.HasMoved)
						{
							_isMoveOperation = true;
							StartMove(touch);
							_started = true;
						}
					}
					else
					{
						// Mouse input without move support starts selecting on the first move
						// event, even before HasMoved is true.
						StartSelect(touch);
						_started = true;
					}
				}

				// Started (can transition from start)
				if (_started)
				{
					// Capture is delayed until the touch has actually moved, which lets the move
					// initiation win for delta smoothness.
					if (touch.HasMoved && !touch.IsCaptured)
					{
						touch.Capture(this);
					}

					// Track
					if (_isMoveOperation)
					{
						ContinueMove(touch);
					}
					else
					{
						ContinueSelect(touch);
					}
				}
			}

			protected override void OnUp(Touch touch)
			{
				// Not our touch?
				if (FirstTouch!=touch)
					return;

				// Haven't started and not a tap, start and select
				if (!_started && !touch.HasMoved && !_isLongTap)
				{
					StartSelect(touch);
					ContinueSelect(touch);
					_started = true;
				}

				// OnCancel does the shared teardown: it calls the matching Finish callback only if
				// the gesture started, and it always disposes the long-tap timer.
				OnCancel(touch);
			}

			protected override void OnCancel(Touch touch)
			{
				// Haven't already completed
				if (_started)
				{
					if (_isMoveOperation)
					{
						FinishMove?.Invoke(touch);
					}
					else
					{
						FinishSelect?.Invoke(touch);
					}
				}

				if (_longTapTimer!=null)
				{
					_longTapTimer.Dispose();
					_longTapTimer = null;
				}
			}

			bool IWantsEdgeScrolling.WantsEdgeScrolling
			{
				get => true;
			}
		}

		public IDrawable CombinedSelectionPreDrawable { get; set; }
		public IDrawable CombinedSelectionPostDrawable { get; set; }

		bool ShouldDrawCombinedSelection()
		{
			if (HighlightSingleSelection || _forceHighlightSingleSelection)
				return true;

			if (_selectedItems.Count > 1)
				return true;
			
			return false;
		}

		void DrawCombinedSelection(DrawingContext ctx, IDrawable drawable)
		{
			if (drawable == null)
				return;

			if (ShouldDrawCombinedSelection())
			{
				foreach (var rc in _listLayout.GetCombinedSelectionRects(VisibleBoundsPixels, _selectedItems))
				{
					var rcPt = DpiContent.ToPoints(rc);
					ctx.DrawDrawable(drawable, rcPt, ControlState);
				}
			}
		}

		protected override void OnDraw(DrawingContext ctx)
		{
			DrawCombinedSelection(ctx, CombinedSelectionPreDrawable);
			base.OnDraw(ctx);
		}

		protected override void OnPostDraw(DrawingContext ctx)
		{
			base.OnPostDraw(ctx);
			DrawCombinedSelection(ctx, CombinedSelectionPostDrawable);
		}

		protected override void OnControlStateChanged(ControlState oldState)
		{
			// Repaint if the combined selected drawable has changed state
			if (CombinedSelectionPostDrawable?.DoesNeedRedraw(oldState, ControlState) == true ||
				CombinedSelectionPreDrawable?.DoesNeedRedraw(oldState, ControlState) == true)
			{
				Invalidate();
			}
			
			base.OnControlStateChanged(oldState);
		}

		protected override void OnFocusPresenceChanged()
		{
			base.OnFocusPresenceChanged();

			// Automatic focus presence update? If the VirtualList now has a focus, check if
			// the focus needs moving.
			if (InactiveFocusPresence == Presence.Present && _updatingSelection == 0)
			{
				_updatingSelection++;
				UpdateFocus();
				_updatingSelection--;
			}

			// Set list's focus presence down to selected items so that highlight shows
			foreach (var subview in SubViews)
			{
				subview.SetControlStateRecursive(ControlState.ContainerFocused, (ActiveFocusPresence==Presence.Absent)? 0: ControlState.ContainerFocused);
			}
		}

		protected override View FindViewToTakeFocus()
		{
			return this;
		}

		protected override void OnChildFocus(View view)
		{
			// Update selection based on the newly focused view
			if (_updatingSelection==0 && view != null)
			{
				var vi = _activeViews.FirstOrDefault(x => x.View == view || x.View.IsSuperviewOf(view));
				if (vi != null)
				{
					MoveCurrentItem(vi.Index, SelectMode.Default);
				}
			}

			base.OnChildFocus(view);
		}

		protected override void OnGeometryChanged(GeometryFlag flags)
		{
			base.OnGeometryChanged(flags);

			// A scale change invalidates every measured item size, so all items are reloaded.
			if ((flags & GeometryFlag.Scale) != 0)
			{
				ReloadItems();
			}

			// Pure scrolling leaves layout and content size as they are. Items are still
			// repositioned so newly visible ones are realized.
			if (_listLayout != null && flags != GeometryFlag.ContentOffset)
			{
				_listLayout.OnBoundsChanged();
				UpdateContentSize();
			}

			var oldEndingUpdate = _endingUpdate;
			_endingUpdate = true;
			try
			{
				PositionItems();
			}
			finally
			{
				_endingUpdate = oldEndingUpdate;
			}
		}

		protected override void OnLayoutSubviews()
		{
			LayoutItemViews();
			base.OnLayoutSubviews();
		}

		void PositionInsertMarker()
		{
			if (_insertMarkerView == null)
				return;

			// Any out-of-range item, including the -1 set by ClearInsertMarker, hides the marker.
			if (_insertMarkerItem < 0 || _insertMarkerItem >= _listLayout.CurrentItemCount)
			{
				_insertMarkerView.RemoveFromSuperview();
				return;
			}

			var rc = _listLayout.GetItemRect(_insertMarkerItem);
			switch (_insertMarkerGravity)
			{
				case Gravity.Top:
					break;

				case Gravity.Bottom:
					rc.Top = rc.Bottom;
					break;

				default:
					// Only Top and Bottom are handled. The zero gravity from ClearInsertMarker
					// never gets here because the item is -1.
					throw new NotImplementedException("Only top/bottom supported for insert marker gravity");
			}
			// The marker is centred on the item edge. For example, a 4 px marker at an edge at
			// y=100 spans 98 to 102.
			rc.Height = DpiContent.ToPixels(_insertMarkerView.Height);
			rc.Top -= rc.Height / 2;
			if (_insertMarkerView.Superview == null)
				SubViews.Add(_insertMarkerView);

			_insertMarkerView.SetFramePixelsUnsafe(rc);
		}

		void InsertItemInternal(int index)
		{
			// Update list layout object
			_listLayout.InsertItem(index);

			// Update any active views
			for (int i = _activeViews.Count - 1; i >= 0; i--)
			{
				var viewInfo = _activeViews[i];
				if (viewInfo.Index >= index)
				{
					viewInfo.Index++;
				}
			}

			(AutomationPeerOrNull as VirtualListAutomation)?.InsertItem(index);

			AdjustSelection((li, del) => AdjustForItemInsert(li, index));
		}

		int AdjustForItemInsert(int item, int insertPos)
		{
			if (insertPos <= item)
			{
				return item + 1;
			}

			return item;
		}

		int AdjustForItemDelete(int item, int deletePos, bool removeIfDeleted)
		{
			if (deletePos < item)
			{
				return item - 1;
			}

			if (deletePos == item && removeIfDeleted)
			{
				return -1;
			}

			return item;
		}

		void DeleteItemInternal(int index)
		{
			_deletedItems = true;

			// Update list layout object
			_listLayout.DeleteItem(index);

			// Retire any active view
			for (int i = _activeViews.Count - 1; i >= 0; i--)
			{
				var viewInfo = _activeViews[i];
				if (viewInfo.Index == index)
				{
					RetireActiveView(i);
				}
				else if (viewInfo.Index > index)
				{
					viewInfo.Index--;
				}
			}

			(AutomationPeerOrNull as VirtualListAutomation)?.DeleteItem(index);

			AdjustSelection((li, del) => AdjustForItemDelete(li, index, del));
		}

		int FindFirstItem()
		{
			if (_listLayout.CurrentItemCount == 0)
				return -1;
			return 0;
		}

		int FindLastItem()
		{
			if (_listLayout.CurrentItemCount == 0)
				return -1;
			return _listLayout.CurrentItemCount - 1;
		}

		void PositionItems()
		{
			LayoutSubviewsImmediate();
		}

		ViewInfo RealizeItemInternal(int item)
		{
			// Ensure in range
			if (item < 0 || item >= _provider.GetItemCount())
				throw new ArgumentException();

			// Find the view and offset
			ViewInfo viewInfo = FindActiveView(item);
			if (viewInfo == null)
			{
				var view = _provider.GetItemView(item);
				viewInfo = new ViewInfo() { Index = item, View = view };
                viewInfo.View.Visible = false;
                _activeViews.Add(viewInfo);
			}

			// Need to finish placement?
			if (!viewInfo.Placed)
			{
				// Set the internal id
				viewInfo.View.InternalId = viewInfo.Index;

				// Ensure it's a child
				if (viewInfo.View.Superview == null)
				{
					SubViews.Add(viewInfo.View);
				}

				// Update state of item
				var isHighlighted = ShouldItemAppearSelected(viewInfo.Index);
				var hasFocus = (ActiveFocusPresence != Presence.Absent);
				viewInfo.View.SetControlStateRecursive(ControlState.CurrentItem | ControlState.Selected | ControlState.ContainerFocused,
					(hasFocus ? ControlState.ContainerFocused : 0) |
					(isHighlighted ? ControlState.Selected : 0) |
					((_currentItem == viewInfo.Index) ? ControlState.CurrentItem : 0));
			}

			// Return it
			return viewInfo;
		}

		public View RealizeItem(int item)
		{
			// Get info for this item
			var itemInfo = RealizeItemInternal(item);

			// Set its position
			if (!itemInfo.Placed)
			{
				itemInfo.View.Frame = DpiContent.ToPoints(_listLayout.GetItemRect(item)).ApplyInsets(ItemPadding);
				itemInfo.Placed = true;
			}

			// Done!
			return itemInfo.View;
		}


		void RetireUnplacedViews()
		{
			// Retire any unplaced items
			for (int i = _activeViews.Count - 1; i >= 0; i--)
			{
				if (!_activeViews[i].Placed)
				{
					RetireActiveView(i);
				}
			}
		}

		void LayoutItemViews()
		{
			if (_listLayout == null || _provider == null)
				return;

			try
			{
				// Raising _updatingSelection stops focus changes caused by realizing or retiring
				// views from being treated as user selection in OnChildFocus.
				_updatingSelection++;

				// Clear placed flag on existing views
				for (int i = 0; i < _activeViews.Count; i++)
				{
					_activeViews[i].Placed = false;
				}

				// Convert padding to pixels
				var padding = DpiContent.ToPixels(ItemPadding);

				// Position items
				var found = false;
				foreach (var item in _listLayout.GetLayout(VisibleBoundsPixels))
				{
					// Realize and set position
					var v = RealizeItemInternal(item.item);
					v.Placed = true;
					v.View.Visible = true;
					v.View.FramePixels = item.position.ApplyInsets(padding);

					// Done?
					if (item.item == _currentItem)
						found = true;
				}

				// If focused view wasn't found, we still need to realize it
				if (!found && _currentItem >= 0)
				{
					// Get info for this item
					var itemInfo = RealizeItemInternal(_currentItem);
					itemInfo.Placed = true;
					itemInfo.View.Visible = true;
					itemInfo.View.FramePixels = _listLayout.GetItemRect(_currentItem).ApplyInsets(padding);
				}

				// Retire any unplaced views
				RetireUnplacedViews();

				// Position insert marker again
				if (_insertMarkerView != null)
				{
					_insertMarkerView.RemoveFromSuperview();
					PositionInsertMarker();
				}
			}
			finally
			{
				UpdateFocus();
				_updatingSelection--;
			}
		}

		RectangleI ListBoundsPixels
		{
			get => VisibleBoundsPixels;
		}

		void UpdateContentSize()
		{
			ContentSize = DpiContent.ToPoints(_listLayout.ContentSize);
		}

		void RetireAllActiveViews()
		{
			for (int i=_activeViews.Count-1; i>=0; i--)
			{
				RetireActiveView(i);
			}
		}

		void RetireActiveView(int index)
		{
			// Removing a view can move focus. The counter keeps OnChildFocus from changing the
			// selection.
			_updatingSelection++;

			var viewInfo = _activeViews[index];
			_activeViews.RemoveAt(index);
			viewInfo.View.RemoveFromSuperview();
			// The automation peer is detached before the view goes to the pool, so a reused view
			// does not carry a stale accessibility identity.
			viewInfo.View.DetachAutomationPeer();
			viewInfo.View.Visible = false;

			viewInfo.View.RetireView();
			_retiredViews.Add(viewInfo.View);

			_updatingSelection--;
		}

		View ItemViewForView(View v)
		{
			while (v != null && v.Superview != this)
			{
				v = v.Superview;
			}
			return v;
		}

		ViewInfo FindActiveView(int item)
		{
			return _activeViews.FirstOrDefault(x => x.Index == item);
		}

		int HitTestItem(Vector pt)
		{
			int item;
			// The result is clamped to 0..count. A point past the last item gives count, which is
			// one beyond the last index.
			_listLayout.HitTest(DpiContent.ToPixels(pt), out item);

			// Clamp to the item range
			if (item < 0)
				item = 0;
			if (item >= _listLayout.CurrentItemCount)
				item = _listLayout.CurrentItemCount;

			return item;
		}

		protected override void OnPreviewKey(Key key)
		{
			// Key down?
			if (key.IsPress && !key.Modifiers.HasFlag(KeyModifier.Alt))
			{
				// Ctrl+Up or Ctrl+Down reorders only when keyboard reordering is enabled and the
				// provider supports moves. Otherwise the keys navigate.
				var reorder = EnableKeyboardReordering && GetMoveSupport() != null && key.Modifiers.HasFlag(KeyModifier.Control);

				switch (key.KeyCode)
				{
					case KeyCode.Up:
						if (_listLayout.WantsVerticalNavigation)
						{
							if (reorder)
								MoveItems(-1);
							else
								MoveOrExtendSelection(_listLayout.NavigateStep(_currentItem, 0, -1), true);
							return;
						}

						break;

					case KeyCode.Down:
						if (_listLayout.WantsVerticalNavigation)
						{
							if (reorder)
								MoveItems(1);
							else
								MoveOrExtendSelection(_listLayout.NavigateStep(_currentItem, 0, 1), true);
							return;
						}

						break;

					case KeyCode.Left:
						if (_listLayout.WantsHorizontalNavigation)
						{
							MoveOrExtendSelection(_listLayout.NavigateStep(_currentItem, -1, 0), true);
							return;
						}

						break;

					case KeyCode.Right:
						if (_listLayout.WantsHorizontalNavigation)
						{
							MoveOrExtendSelection(_listLayout.NavigateStep(_currentItem, 1, 0), true);
							return;
						}

						break;

					case KeyCode.PageDown:
						if (_listLayout.WantsVerticalNavigation)
						{
							MoveOrExtendSelection(_listLayout.NavigatePage(_currentItem, 1, FramePixels.Height), true);
						}
						else
						{
							MoveOrExtendSelection(_listLayout.NavigatePage(_currentItem, 1, FramePixels.Width), true);
						}
						return;

					case KeyCode.PageUp:
						if (_listLayout.WantsVerticalNavigation)
						{
							MoveOrExtendSelection(_listLayout.NavigatePage(_currentItem, -1, FramePixels.Height), true);
						}
						else
						{
							MoveOrExtendSelection(_listLayout.NavigatePage(_currentItem, -1, FramePixels.Width), true);
						}
						return;

					case KeyCode.Home:
						MoveOrExtendSelection(FindFirstItem(), true);
						return;

					case KeyCode.End:
						MoveOrExtendSelection(FindLastItem(), true);
						return;
				}
			}

			base.OnPreviewKey(key);
		}

		protected override void OnKey(Key key)
		{
			// Key press?
			if (key.IsPress)
			{
				switch (key.KeyCode)
				{
					case KeyCode.Escape:
						// Cancel multi-selection state
						if (_selectedItems.Count>1)
						{
							MoveCurrentItem(_currentItem, SelectMode.Default);
						}
						break;

					case KeyCode.Space:
						if (_multiSelect && _currentItem!=-1)
						{
							MoveCurrentItem(_currentItem, SelectMode.MoveAndToggle);
							return;
						}
						break;
				}
			}

			base.OnKey(key);
		}

		protected override void OnHostDetached()
		{
			base.OnHostDetached();
		}

		void UpdateFocus()
		{
			// If no active focus, we have nothing to do
			if (!ContainsInactiveFocus)
			{
				return;
			}

			// Hmmm.... are we in multi-selection.
			if (_selectedItems.Count > 1 || !_selectedItems.Contains(_currentItem) || _forceHighlightSingleSelection)
			{
				TakeFocus(false);
				return;
			}

			// Arrange for the currently selected list item to take the focus
			var vi =FindActiveView(_currentItem);
			if (vi != null)
			{
				// Item has focus or a sub view of the item must have focus
				if (vi.View.ContainsInactiveFocus)
				{
					return;
				}

				// Let item take the focus
				if (vi.View.TakeFocus(false))
				{
					return;
				}
			}

			// Give focus to self
			TakeFocus(false);
		}

		IVirtualListProviderWithMoveSupport GetMoveSupport()
		{
			// Provider implements IVirtualListProviderWithMoveSupport?
			if (_provider is IVirtualListProviderWithMoveSupport x)
				return x;

			// Provider implements IVirtualListProviderWithSimpleMoveSupport?
			if (_provider is IVirtualListProviderWithSimpleMoveSupport y)
				return new SimpleMoveAdapter(this, y);

			// Not supported
			return null;
		}

		class SimpleMoveAdapter : IVirtualListProviderWithMoveSupport
		{
			VirtualList _owner;
			IVirtualListProviderWithSimpleMoveSupport _sms;

			public SimpleMoveAdapter(VirtualList owner, IVirtualListProviderWithSimpleMoveSupport sms)
			{
				_owner = owner;
				_sms = sms;
			}

			public bool CanMove(IEnumerable<int> items)
			{
				return true;
			}

			public bool CanMove(IEnumerable<int> items, ref int targetItem)
			{
				// A ref parameter cannot be captured by a lambda, so it is copied. This adapter
				// never changes the target.
				int itemCopy = targetItem;
				return items.Any(x => _sms.CanMove(x, itemCopy));
			}

			public void Move(IEnumerable<int> items, int targetItem)
			{
				// Get list of items we can move
				int itemCopy = targetItem;
				// Only the items the provider allows to move are moved. The rest stay where they
				// are.
				var itemList = items.Where(x => _sms.CanMove(x, itemCopy)).ToList();
				if (itemList.Count == 0)
					return;

				// Reset updates and let provider know what's about to happen
				_owner.StartUpdates();
				_sms.WillMove();

				// Work out a set of individual moves required
				var moves = GenerateMoves(itemList, targetItem);

				foreach (var move in moves)
				{
					_sms.Move(move.Item1, move.Item2);
					_owner.MoveItem(move.Item1, move.Item2);
				}

				// Tell provider it's done
				_sms.DidMove();

				// End updates
				_owner.EndUpdates();
			}

			/// <summary>
			/// Turns a block move into single MoveItem steps applied one after another. Each step's
			/// indices refer to the list as already changed by the earlier steps.
			/// </summary>
			IEnumerable<Tuple<int, int>> GenerateMoves(IEnumerable<int> sourceItems, int targetIndex)
			{
				// Build a list of the selected items
				var sourceList = sourceItems.OrderBy(x => x).ToList();

				// Generate a set of moves to reorder them to the insert point
				for (int j = 0; j < sourceList.Count; j++)
				{
					// Source
					var s = sourceList[j];

					// The actual target index for this item must be reduced by one
					// if it's before the target insert index.
					var t = targetIndex;
					// The target is an insert position in the original list, so a source before it
					// lands one slot lower once it has been removed. For example, sources {1,3}
					// with target 5 give the move 1→4. Source 3 then becomes 2, giving 2→4. With
					// the items A–F, B and D end up just before F.
					if (s<t)
						t--;

					// Need to add move entry?
					if (s!=t)
					{
						yield return new Tuple<int, int>(s, t);
					}

					// Next items that were after this one and in front of target insert 
					// point
					for (int i = j; i < sourceList.Count; i++)
					{
						// Later sources between this source and its landing slot have slid up by
						// one because of the move just made.
						if (sourceList[i]>s && sourceList[i]<= t)
						{
							sourceList[i]--;
						}
					}

					// Advance the insert point past an item moved from after it
					if (s >= targetIndex)
						targetIndex++;
				}
			}
		}

		/// <summary>
		/// Snaps a drop target that falls inside a contiguous selected block to the nearer edge of
		/// that block. For example, with selection {3,4,5} and target 4 at Top, start is 3 and end
		/// is 5. The distances tie, so the target becomes 3. Bottom gravity works on the slot after
		/// the target and then steps back.
		/// </summary>
		int MoveTargetToEdgeOfSelection(int target, Gravity gravity)
		{
			if (gravity == Gravity.Bottom)
				target++;

			// Find start of selection block in which the target is
			var start = target;
			while (_selectedItems.Contains(start) && _selectedItems.Contains(start - 1))
				start--;

			// Find end of selection block
			var end = target;
			while (_selectedItems.Contains(end) && _selectedItems.Contains(end + 1))
				end++;

			// Move to closest end
			if (end - target < target - start)
				target = end + 1;
			else
				target = start;

			// Move back to adjacent selected item
			if (gravity == Gravity.Bottom)
				target--;

			return target;
		}

		IEnumerable<int> FilterSelectionToRemoveRedundantMoves(int target)
		{
			// Get a copy of the selection
			var sourceItems = new HashSet<int>(SelectedItems);

			// Strip selection at start
			var index = target;
			while (sourceItems.Contains(index - 1))
			{
				sourceItems.Remove(index - 1);
				index--;
			}

			// Strip selection at end
			while (sourceItems.Contains(index))
			{
				sourceItems.Remove(index);
				index++;
			}

			return sourceItems;
		}

		void OnDragSelection(Vector pt)
		{
			// Work out where to draw insert marker
			int hi;
			Gravity gravity;
			if (_listLayout.HitTestInsertPoint(DpiContent.ToPixels(pt), out hi, out gravity))
			{
				// Can move?
				var pmv = GetMoveSupport();
				if (pmv == null)
					return;

				// Set a default insert marker
				if (_insertMarkerView == null)
					_insertMarkerView = new View() { Background = Color.Orange, Height=4 };

				// Check if selection can be moved at all
				if (!pmv.CanMove(SelectedItems))
					return;

				// Target to move to closest end of selection
				hi = MoveTargetToEdgeOfSelection(hi, gravity);

				// Convert target to user coords
				var tuc = _listLayout.ConvertInsertMarker(hi, gravity);

				// Check we can move there
				int tucTest = tuc;
				if (!pmv.CanMove(SelectedItems, ref tucTest))
				{
					ClearInsertMarker();
					return;
				}

				// Adjust insert marker if required
				if (tucTest != tuc)
				{
					if (!_listLayout.GetInsertMarker(tucTest, out hi, out gravity))
						hi = -1;
				}

				SetInsertMarker(hi, gravity, false);
			}
		}

		void OnDragSelectionFinished(Vector pt)
		{
			// Work out where to draw insert marker
			int hi;
			Gravity gravity;
			if (_listLayout.HitTestInsertPoint(DpiContent.ToPixels(pt), out hi, out gravity))
			{
				ClearInsertMarker();

				// Can move?
				var pmv = GetMoveSupport();
				if (pmv == null)
					return;

				// Need insert marker view
				if (_insertMarkerView==null)
					return;

				// Target to move to closest end of selection
				hi = MoveTargetToEdgeOfSelection(hi, gravity);

				// Convert target to user coords
				var tuc = _listLayout.ConvertInsertMarker(hi, gravity);

				// Get a copy of the selection
				var sourceItems = new HashSet<int>(SelectedItems);

				if (!sourceItems.Any())
					return;

				// Check we can move there
				int tucTest = tuc;
				if (!pmv.CanMove(sourceItems, ref tucTest))
				{
					return;
				}

				// Do it!
				pmv.Move(sourceItems, tucTest);
			}
		}

		// Move selected items up or down one slot.
		bool MoveItems(int delta)
		{
			var mvp = GetMoveSupport();
			if (mvp == null)
				return false;

			// Work out list of selected items and target move positions
			IEnumerable<int> items;
			int target;

			// If no selection, work out relative to current item
			if (_selectedItems.Count == 0)
			{
				// Keyboard reordering works with insert positions. Moving down adds one more
				// because the target is the slot after the item's new place. For example, current
				// 3 with delta 1 gives target 5, and 3 lands at 4.
				if (_currentItem < 0)
					return true;
				items = Enumerable.Repeat(_currentItem, 1);
				target = _currentItem + delta;
				if (delta > 0) target++;
			}

			// Single item selection, last item
			else if (_selectedItems.Count == 1)
			{
				items = _selectedItems;
				target = _selectedItems.First() + delta;
				if (delta > 0) target++;
			}
			else
			{
				// Multi item selection
				var first = _selectedItems.Min();
				var last = _selectedItems.Max();

				if (delta < 0)
				{
					// Returning true still marks the key as handled at the list edges, even when
					// nothing moves.
					if (first == 0)
						return true;

					items = Enumerable.Repeat(first - 1, 1);
					target = last + 1;
				}
				else
				{
					if (last + 1 >= _listLayout.CurrentItemCount)
						return true;

					items = Enumerable.Repeat(last + 1, 1);
					target = first;
				}
			}

			// Ensure target in range
			if (target < 0 || target > _listLayout.CurrentItemCount)
			{
				return true;
			}

			// Ask provider to do the move
			if (mvp.CanMove(items, ref target))
			{
				mvp.Move(items, target);

				if (_currentItem >= 0)
				{
					EnsureItemVisible(_currentItem);
				}
			}

			return true;
		}

		void MoveOrExtendSelection(int item, bool fromKeyboard)
		{
			if (item < 0)
				return;

			// From the keyboard, Ctrl moves the current item without changing the selection. Space
			// then toggles it.
			if (_multiSelect && Keyboard.IsKeyPressed(KeyCode.Control))
			{
				MoveCurrentItem(item, fromKeyboard ? SelectMode.MoveOnly : SelectMode.MoveAndToggle);
			}
			else if (_multiSelect && Keyboard.IsKeyPressed(KeyCode.Shift))
			{
				MoveCurrentItem(item, SelectMode.Extend);
			}
			else
			{
				// Just move selection
				MoveCurrentItem(item, SelectMode.Default);
			}
		}

		/// <summary>
		/// SelectionChanged is raised only while attached to a host, but the layout is told about
		/// the current item regardless.
		/// </summary>
		void OnSelectionChanged()
		{
			// Fire event
			if (IsHostAttached)
				SelectionChanged?.Invoke();

			// Notify the list layout of the current item
			_listLayout.OnCurrentItemChanged(CurrentItem);

			// Repaint if there's a combined current drawable
			if (CombinedSelectionPreDrawable != null || CombinedSelectionPostDrawable != null)
			{
				Invalidate();
			}
		}

		// IScrollContentView
		void IScrollContentView.OnScrollStarted()
		{
		}

		void IScrollContentView.OnScrollFinished()
		{
		}

		// IVirtualListLayoutSite
		void IVirtualListLayoutSite.UpdateContentSize()
		{
			UpdateContentSize();
		}

		void IVirtualListLayoutSite.PositionItems()
		{
			PositionItems();
		}

		void IVirtualListLayoutSite.ReloadData()
		{
			ReloadData();
		}

		IVirtualListProvider IVirtualListLayoutSite.Provider
		{
			get => _provider;
		}

		ScaleFactor IVirtualListLayoutSite.PixelScale
		{
			get => DpiContent;
		}

		RectangleI IVirtualListLayoutSite.VisibleBoundsPixels
		{
			get => VisibleBoundsPixels;
		}


		SizeI IVirtualListLayoutSite.AvailableContentSizePixels
		{
			get => AvailableContentSizePixels;
		}

		Size IVirtualListLayoutSite.MeasureItem(int item)
		{
			var itemView = _provider.GetItemView(item);

			if (itemView != null)
			{
				// A view measured before being attached needs the list's theme, or it would
				// measure with no theme.
				if (itemView.Theme == null && Theme != null)
				{
					itemView.LoadTheme(Theme);
				}

				var itemSizePixels = itemView.Measure(DpiContent, MeasureKind.Preferred, int.MaxValue, int.MaxValue);

				// The measured view goes into the reuse pool, so GetItemView can return it later
				// instead of creating another.
				_retiredViews.Add(itemView);

				return DpiContent.ToPoints(itemSizePixels);
			}

			return Size.Empty;
		}

		#region Automation

		public class Cursor
		{
			public int Item;
			public bool DetectDeletion;
		}

		public IList<Cursor> Cursors
		{
			get
			{
				if (_cursors == null)
					_cursors = new List<Cursor>();
				return _cursors;
			}
		}

		List<Cursor> _cursors;

		protected override AutomationPeerView OnCreateAutomationPeer()
		{
			return new VirtualListAutomation(this);
		}

		public override string OnGetClassName()
		{
			return "VirtualList";
		}

		public override IEnumerable<AutomationPeer> GetAutomationChildren()
		{
			return AutomationPeer.GetChildren();
		}

		public override IEnumerable<AutomationPeer> GetCollapsedAutomationPeers()
		{
			return Enumerable.Empty<AutomationPeer>();
		}

		public override AutomationPeer GetAutomationFocus()
		{
			if (_currentItem == -1)
				return base.GetAutomationFocus();

			return (AutomationPeer as VirtualListAutomation).RealizeItemPeer(_currentItem);
		}

		AutomationPeer IAutomationParentProvider.GetAutomationParent(View view)
		{
			return (this.AutomationPeer as VirtualListAutomation).RealizeItemPeer(view.InternalId);
		}

		#endregion

		#region Adjust Selection


		void AdjustSelection(Func<int, bool, int> adjustCallback)
		{
			// Update current item
			_currentItem = adjustCallback(_currentItem, true);
			_insertMarkerItem = adjustCallback(_insertMarkerItem, true);
			_selectionOrigin = adjustCallback(_selectionOrigin, false);
			_currentItemAfterDelete = adjustCallback(_currentItemAfterDelete, false);

			// Update selected items
			var oldSelection = _selectedItems.ToArray();
			_selectedItems.Clear();
			foreach (var i in oldSelection)
			{
				var newIndex = adjustCallback(i, true);
				if (newIndex != -1)
				{
					_selectedItems.Add(newIndex);
				}
			}

			// Update inserted items
			if (_insertedItems != null)
			{
				for (int i = _insertedItems.Count - 1; i >= 0; i--)
				{
					var newIndex = adjustCallback(_insertedItems[i], true);
					if (newIndex == -1)
					{
						_insertedItems.RemoveAt(i);
					}
					else
					{
						_insertedItems[i] = newIndex;
					}
				}
			}

			// Update automation cursors
			if (_cursors != null)
			{
				for (int i = _cursors.Count - 1; i >= 0; i--)
				{
					var c = _cursors[i];
					// Each cursor decides for itself whether deleting its item removes it. A
					// negative result drops the cursor.
					c.Item = adjustCallback(c.Item, c.DetectDeletion);
					if (c.Item < 0)
					{
						_cursors.RemoveAt(i);
					}
				}
			}
		}

		void RestoreSelection(CapturedSelection selection)
		{
			try
			{
				StartUpdateSelection();

				// The current item and origin are assigned directly. The selection changes go
				// through SetItemSelected so visible views update and one change event fires.
				_currentItem = selection._currentItem;
				_selectionOrigin = selection._selectionOrigin;

				foreach (var i in _selectedItems.ToList())
				{
					if (!selection._selectedItems.Contains(i))
					{
						SetItemSelected(i, false);
					}
				}

				foreach (var i in selection._selectedItems)
				{
					SetItemSelected(i, true);
				}
			}
			finally
			{
				EndUpdateSelection();
			}
		}

		#endregion
	}
}
