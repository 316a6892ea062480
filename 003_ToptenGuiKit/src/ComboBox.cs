using System;
using System.Linq;
using System.Collections.Generic;
using Topten.GuiKit.Translation;

namespace Topten.GuiKit
{
	/// <summary>
	/// A dropdown list combo box (like Winfows SELECT, or HMTL select)
	/// </summary>
	/// <typeparam name="T">The data item type</typeparam>
	public class ComboBox<T> : ComboCore
	{
		/// <summary>
		/// Construct an instace of ComboBox
		/// </summary>
		public ComboBox()
		{
			// The whole control takes focus and tab stops, so arrow and character keys reach OnKey
			// here rather than the list box until the popup opens.
			TakesFocus = true;
			TabStop = true;

			_listbox = new ComboListBox(this);
			// The closed combo shows the selected item in the same kind of item view the list
			// uses, so both render items the same way.
			ContentView = _listbox.CreateItemView();

			// Good default
			PreferredWidth = 150;
			Width = 150;

			// Data model-view linkup
			_items.onItemAdded = HandleItemAdded;

			_items.onItemRemoved = HandleItemRemoved;

			// Each change to the data list is mirrored into the list box first and then into the
			// automation peer, so indices agree when the peer asks the list for items.
			_items.onItemMoved = (int from, int to) =>
			{
				_listbox.Items.Move(from, to);
				(AutomationPeerOrNull as AutomationComboBox)?.MoveItem(from, to);
				UpdateContentView();
			};

			_items.onItemReplaced = HandleItemReplaced;

			// Batch edits suspend list box updates; the content view is refreshed only once, when
			// the batch ends.
			_items.onEnterBatch = () =>
			{
				_listbox.Items.StartUpdate();
			};

			_items.onLeaveBatch = () =>
			{
				_listbox.Items.EndUpdate();
				UpdateContentView();
			};
		}

		ObservableList<T> _items = new ObservableList<T>();

		/// <summary>
		/// Provide the popup content to display the list of items 
		/// </summary>
		/// <returns>The list box view</returns>
		protected override View OnProvidePopupContent()
		{
			// Set popup list height
			_listbox.Height = _listbox.CalculateHeightForItemCount(DpiContent, Math.Min(_listbox.Items.Count, 15));

			// Return the list box
			return _listbox;
		}

		/// <summary>
		/// Reload the theme
		/// </summary>
		protected override void OnLoadTheme()
		{
			// Base implementation
			base.OnLoadTheme();

			// Broadcast theme changed to view the listbox scrollbars etc
			_listbox.BroadcastThemeChanged(Theme);

			// Update the combo view
			_listbox.UpdateItemView(ContentView, _listbox.CurrentIndex);
		}

		protected override void OnPopupDidOpen()
		{
			// Ensure dropdown selected item is visible
			_listbox.EnsureIndexVisible(_listbox.CurrentIndex);

			base.OnPopupDidOpen();
		}


		/// <summary>
		/// Handle key press
		/// </summary>
		/// <param name="key">The key</param>
		protected override void OnKey(Key key)
		{
			// Characters
			if (key.IsCharacters && !key.Modifiers.HasFlag(KeyModifier.Alt))
			{
				// Dispatch the characters, then cancel to prevent it appearing in other elements
				_listbox.DispatchKey(key);
				// Clearing the characters stops the same keystroke from being typed into another
				// view.
				key.Characters = null;
				return;
			}

			// Handle up/down arrow while combo is active to select next item
			switch (key.KeyCode)
			{
				case KeyCode.End:
				case KeyCode.Home:
				case KeyCode.Up:
				case KeyCode.Down:
				{
					if (key.Modifiers == KeyModifier.None)
					{
						// Dispatch to list box with modifiers cleared
						var sel = SelectedIndex;
						// Arrow keys go straight to the list box's inner item view because the
						// list box itself is not in a window while the popup is closed.
						_listbox.SubViews[0].SubViews[0].DispatchKey(key);
						key.Cancel();
						// With the popup closed, the list box's own selection notification may not
						// reach the owner, so a changed index is reported here. When the popup is
						// open, the list box reports it.
						if (sel != SelectedIndex && _listbox.IsHostAttached == false)
						{
							OnSelectionChanged();
						}
						return;
					}
					break;
				}
			}

			base.OnKey(key);
		}

		public IListEx<T> Items
		{
			get { return _items; }
		}

		public IEnumerable<T> LoadItems
		{
			set
			{
				// Clearing and refilling inside one batch avoids refreshing the content view for
				// every item; null just leaves the list empty.
				using (_items.UpdateBatch())
				{
					_items.Clear();
					if (value != null)
						_items.AddRange(value);
				}
			}
		}

		protected virtual string OnFormatItem(T item)
		{
			if (FormatItem!=null)
				return FormatItem(item);
			// Without a FormatItem delegate this uses ToString, so a null item throws here.
			return item.ToString();
		}

		/// <summary>
		/// Delegate used to format items for display
		/// </summary>
		public Func<T, string> FormatItem;

		/// <summary>
		/// Event fires when an item is selected from the list
		/// </summary>
		public Action SelectionChanged;

		public int SelectedIndex
		{
			get
			{
				return _listbox.CurrentIndex;
			}
			set
			{
				// The content view is refreshed directly because setting the index may not raise a
				// selection change.
				_listbox.CurrentIndex = value;
				UpdateContentView();
			}
		}

		public T SelectedItem
		{
			get
			{
				return _listbox.CurrentItem;
			}
			set
			{
				_listbox.CurrentItem = value;
				UpdateContentView();
			}
		}

		public void UpdateItem(T item)
		{
			_listbox.UpdateItem(item);
			UpdateContentView();
		}

		public void UpdateItemAt(int index)
		{
			_listbox.UpdateItemAt(index);
			UpdateContentView();
		}

		public void UpdateAllItesm()
		{
			_listbox.UpdateAllItems();
			UpdateContentView();
		}

		protected virtual void OnSelectionChanged()
		{
			// Update content view
			UpdateContentView();

			// Fire callback
			if (IsHostAttached)
				SelectionChanged?.Invoke();
		}

		/// <summary>
		/// Updates the content view to display the current selection.
		/// </summary>
		private void UpdateContentView()
		{
			// While a batch is open the list box is mid-update, so the displayed item would be
			// stale or out of range.
			if (ContentView!=null && !_items.IsInBatch)
			{
				// Update the content view
				_listbox.UpdateItemView(ContentView, _listbox.CurrentIndex);
			}
		}

		/// <summary>
		/// Define a private subclass of ListBox to link up with the owner
		/// </summary>
		private class ComboListBox : ListBox<T>
		{
			/// <summary>
			/// Construct an instance of ComboListBox
			/// </summary>
			/// <param name="owner">The combo that owns this list</param>
			public ComboListBox(ComboBox<T> owner)
			{
				_owner = owner;
			}

			private ComboBox<T> _owner;

			/// <summary>
			/// Override OnFormatItem to dispatch to the dispatch the list box's
			/// delegat to the owning combo
			/// </summary>
			/// <param name="item">The item to be formatted</param>
			/// <returns>The string to be displayed</returns>
			protected override string OnFormatItem(T item)
			{
				// Dispatch to owning combo box
				return _owner.OnFormatItem(item);
			}

			/// <summary>
			/// Override OnSelectionChanged to notify the owning combo
			/// </summary>
			protected override void OnSelectionChanged()
			{
				// Dispatch to owning combo box
				_owner.OnSelectionChanged();

				// Base implementation
				base.OnSelectionChanged();
			}

			/// <summary>
			/// Override OnLayoutSubviews to ensure lastly selected item viible
			/// </summary>
			protected override void OnLayoutSubviews()
			{
				// Base implementation
				base.OnLayoutSubviews();

				// Ensure index visible one last time
				if (CurrentIndex >= 0)
				{
					EnsureIndexVisible(CurrentIndex);
				}
			}

			/// <summary>
			/// Override gesture selection finished to cancel the gesture and
			/// close the popup.
			/// </summary>
			/// <param name="gesture">The gesture</param>
			protected override void OnGestureSelectionFinished(Gesture gesture)
			{
				// Cancel modal gesture and close popup
				_owner.OnClosePopup();

				// Base implementation
				base.OnGestureSelectionFinished(gesture);
			}

			protected override void OnKey(Key key)
			{
				if (key.IsPress)
				{
					if (key.Modifiers == KeyModifier.Alt)
					{
						if (key.KeyCode==KeyCode.Up || key.KeyCode==KeyCode.Down)
						{
							// Alt+Up/Down and Enter close the popup from inside the list. The key
							// is cancelled so the combo does not toggle the popup open again.
							key.Cancel();
							_owner.OnClosePopup();
							return;
						}
					}
					if (key.KeyCode == KeyCode.Return)
					{
						key.Cancel();
						_owner.OnClosePopup();
						return;
					}
				}
				base.OnKey(key);
			}
		}



		protected override AutomationPeerView OnCreateAutomationPeer()
		{
			return new AutomationComboBox(this);
		}

		public override AutomationPeer HitTestAutomation(VectorI pointPixels)
		{
			if (base.HitTestAutomation(pointPixels)==null)
				return null;
			// Any hit inside the combo resolves to the combo peer, so item peers, which are never
			// visible, are not hit-tested.
			return AutomationPeer; 
		}

		public override string OnGetClassName()
		{
			return "ComboBox";
		}

		public class AutomationComboBox : AutomationPeerView<ComboBox<T>>, IAutomationPatternExpandCollapse, IAutomationPatternValue, IAutomationPatternSelection
		{
			public AutomationComboBox(ComboBox<T> owner) : base(owner)
			{
				// One slot per item, created lazily by RealizeItemPeer; null means no peer has
				// been realized yet.
				_items.InsertRange(0, Enumerable.Repeat((AutomationComboBoxItem)null, owner.Items.Count));
			}

			private List<AutomationComboBoxItem> _items = new List<AutomationComboBoxItem>();

			public void ReloadData()
			{
				_items.Clear();
				_items.InsertRange(0, Enumerable.Repeat((AutomationComboBoxItem)null, Owner.Items.Count));
				FireStructureChanged();
			}

			/// <summary>
			/// Only the length is changed: trailing peers are detached and dropped, and existing
			/// peers keep their slots.
			/// </summary>
			public void ReloadItems()
			{
				// Add a nulls to increase the size of the items list
				while (_items.Count < Owner.Items.Count)
				{
					_items.Add(null);
				}

				// Detach any items at end of list that are no longer in the owner
				while (_items.Count > Owner.Items.Count)
				{
					DetachItem(_items.Count - 1);

					// Remove items that are way past the end
					_items.RemoveAt(_items.Count - 1);
				}

				FireStructureChanged();
			}

			public void MoveItem(int from, int to)
			{
				var item = _items[from];
				_items.RemoveAt(from);
				_items.Insert(to, item);
				// Only slots from the lower of the two positions onward can shift, so renumbering
				// starts there.
				ReassignIndicies(Math.Min(from, to));
				FireStructureChanged();
			}

			public void InsertItem(int index)
			{
				_items.Insert(index, null);
				ReassignIndicies(index);
				FireStructureChanged();
			}

			public void DeleteItem(int index)
			{
				// Unlink the item peer from the owner
				DetachItem(index);

				// Remove item peer pointer
				_items.RemoveAt(index);

				// Adjust item peer's index
				ReassignIndicies(index);
				FireStructureChanged();
			}

			/// <summary>
			/// The slot is cleared but kept, so a replaced item gets a fresh peer on next access,
			/// and the old peer throws if it is used.
			/// </summary>
			public void DetachItem(int index)
			{
				var peer = _items[index];
				if (peer!=null)
				{
					peer.Detach();
				}
				_items[index] = null;
			}


			private void ReassignIndicies(int indexFrom)
			{
				for (int i = indexFrom; i < _items.Count; i++)
				{
					var item = _items[i];
					if (item!=null)
					{
						item.ItemIndex = i;
					}
				}
			}

			public int ItemCount
			{
				get
				{
					return _items.Count;
				}
			}

			protected override AutomationControlType GetControlType()
			{
				return AutomationControlType.ComboBox;
			}

			protected override bool GetIsContent()
			{
				return true;
			}

			protected override bool GetIsControl()
			{
				return true;
			}

			internal AutomationComboBoxItem RealizeItemPeer(int item)
			{
				// Not found
				if (item < 0 || item >= _items.Count)
				{
					return null;
				}

				// If item not found, create it
				var ret = _items[item];
				if (ret == null)
				{
					ret = new AutomationComboBoxItem(Owner, item);
					_items[item] = ret;
				}

				// Done!
				return ret;
			}

			public override IEnumerable<AutomationPeer> GetChildren()
			{
				// Enumerating the children realizes a peer for every item.
				return Enumerable.Range(0, _items.Count).Select(x => RealizeItemPeer(x));
			}

			public override AutomationPeer GetRelative(AutomationRelative direction)
			{
				switch (direction)
				{
					case AutomationRelative.FirstChild:
						if (_items.Count == 0)
							return null;
						return RealizeItemPeer(0);

					case AutomationRelative.LastChild:
						if (_items.Count == 0)
							return null;
						return RealizeItemPeer(_items.Count - 1);
				}

				return base.GetRelative(direction);
			}

			bool IAutomationPatternSelection.GetCanSelectMultiple()
			{
				return false;
			}

			bool IAutomationPatternSelection.GetIsSelectionRequired()
			{
				return true;
			}

			AutomationPeer[] IAutomationPatternSelection.GetSelection()
			{
				if (Owner.SelectedIndex >= 0)
				{
					return new AutomationPeer[]
					{
						RealizeItemPeer(Owner.SelectedIndex)
					};
				}
				else
				{
					return new AutomationPeer[0];
				}
			}

			void IAutomationPatternExpandCollapse.Collapse()
			{
				Owner?.ClosePopup();
			}

			void IAutomationPatternExpandCollapse.Expand()
			{
				Owner?.OpenPopup();
			}

			bool IAutomationPatternExpandCollapse.GetIsExpanded()
			{
				return Owner?.IsPopupOpen ?? false;
			}

			string IAutomationPatternValue.GetValue()
			{
				var combo = Owner;
				if (combo == null)
					return null;
				// The value is read from the displayed text. This assumes the content view is a
				// TextView.
				return (combo.ContentView as TextView).Text;
			}

			void IAutomationPatternValue.SetValue(string value)
			{
				// Search for a matching 
				var combo = Owner;
				if (combo == null)
					return;
				for (int i=0; i<combo.Items.Count; i++)
				{
					// This compares against the combo's own item formatting; the first match wins.
					if (combo.OnFormatItem(combo.Items[i])==value)
					{
						combo.SelectedIndex = i;
						return;
					}
				}
			}

			bool IAutomationPatternValue.GetIsReadOnly()
			{
				// A missing owner counts as read-only.
				return !(Owner?.Enabled ?? false);
			}
		}

		public class AutomationComboBoxItem : AutomationPeerHosted, IAutomationPatternSelectionItem
		{
			public AutomationComboBoxItem(ComboBox<T> owner, int itemIndex)
			{
				// A weak reference lets the combo be collected while automation clients still hold
				// item peers.
				_owner = new WeakReference<ComboBox<T>>(owner);
				_itemIndex = itemIndex;
			}

			private WeakReference<ComboBox<T>> _owner;
			private int _itemIndex;

			public void Detach()
			{
				_owner = null;
				_itemIndex = -1;
			}

			public int ItemIndex
			{
				get
				{
					return _itemIndex;
				}
				internal set
				{
					_itemIndex = value;
				}
			}

			public ComboBox<T> Owner
			{
				get
				{
					// Detached or collected owners report the element as unavailable instead of
					// returning null.
					if (_owner == null)
						Topten.GuiKit.AutomationPeer.ThrowElementNotAvailable();

					ComboBox<T> ret;
					if (!_owner.TryGetTarget(out ret))
						Topten.GuiKit.AutomationPeer.ThrowElementNotAvailable();

					return ret;
				}
			}

			private ComboBox<T>.AutomationComboBoxItem RealizeSiblingItemPeer(int item)
			{
				return ((AutomationComboBox)Owner.AutomationPeer)?.RealizeItemPeer(item);
			}

			public override AutomationPeer GetRelative(AutomationRelative direction)
			{
				switch (direction)
				{
					case AutomationRelative.FirstChild:
					case AutomationRelative.LastChild:
						return null;

					case AutomationRelative.NextSibling:
						if (_itemIndex + 1 < Owner.Items.Count)
							return RealizeSiblingItemPeer(_itemIndex + 1);
						break;

					case AutomationRelative.PreviousSibling:
						if (_itemIndex > 0)
							return RealizeSiblingItemPeer(_itemIndex - 1);
						break;

					case AutomationRelative.Parent:
						return Owner.AutomationPeer;
				}
				return null;
			}

			protected override ViewHost GetHost()
			{
				return Owner.Host;
			}

			protected override Rectangle GetBounds()
			{
				// Items are never visible
				return Rectangle.Empty;
			}

			public override IEnumerable<AutomationPeer> GetChildren()
			{
				// Never children ... but need yield to make it an enumerable
				yield break;
			}

			public override AutomationPeer GetParent()
			{
				return GetRelative(AutomationRelative.Parent);
			}

			protected override void OnTakeFocus()
			{
				Owner.SelectedIndex = _itemIndex;
				Owner.TakeFocus(true);
			}

			protected override string GetClassName()
			{
				return "ListItem";
			}

			protected override string GetName()
			{
				return Owner.OnFormatItem(Owner.Items[_itemIndex]);
			}

			protected override bool GetCanTakeFocus()
			{
				return true;
			}

			protected override bool GetIsControl()
			{
				return false;
			}

			protected override bool GetIsContent()
			{
				return true;
			}

			protected override string GetFrameworkId()
			{
				return "GuiKit";
			}

			protected override AutomationControlType GetControlType()
			{
				return AutomationControlType.ListItem;
			}

			protected override bool GetIsEnabled()
			{
				return true;
			}

			protected override string GetAccessKey()
			{
				return null;
			}

			protected override string GetAutomationId()
			{
				// The id is the current index, so it changes when items move.
				return $"{_itemIndex}";
			}

			protected override string GetHelpText()
			{
				return null;
			}

			protected override bool GetIsOffscreen()
			{
				return true;
			}

			protected override AutomationPeer GetLabeledBy()
			{
				return null;
			}

			bool IAutomationPatternSelectionItem.GetIsSelected()
			{
				return Owner.SelectedIndex == _itemIndex;
			}

			AutomationPeer IAutomationPatternSelectionItem.GetContainer()
			{
				return FindParentWithPattern(typeof(IAutomationPatternSelection));
			}

			void IAutomationPatternSelectionItem.AddToSelection()
			{
			}

			void IAutomationPatternSelectionItem.RemoveFromSelection()
			{
			}

			void IAutomationPatternSelectionItem.Select()
			{
				Owner.SelectedIndex = _itemIndex;
			}
		}

		/// <summary>
		/// The list box is updated before the peer so the new index is valid for it.
		/// </summary>
		private void HandleItemAdded(int index, T item)
		{
            _listbox.Items.Insert(index, item);
			(AutomationPeerOrNull as AutomationComboBox)?.InsertItem(index);
			UpdateContentView();
		}
		private void HandleItemRemoved(int index, T item)
		{
            _listbox.Items.RemoveAt(index);
			(AutomationPeerOrNull as AutomationComboBox)?.DeleteItem(index);
			UpdateContentView();
		}
		private void HandleItemReplaced(int index, T item)
		{
			((IList<T>)_listbox.Items)[index] = item;
			(AutomationPeerOrNull as AutomationComboBox)?.DetachItem(index);
			UpdateContentView();
		}

		private ComboListBox _listbox;
	}
}
