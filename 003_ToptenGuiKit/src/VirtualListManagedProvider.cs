/*
 * Adapts an ObservableList to the virtual list's provider interface: additions and removals in
 * Items are passed to the attached VirtualList as InsertItem and DeleteItem at the same position,
 * and RowHeight is pushed into a vertical layout as its fixed item height. Item size queries
 * throw, so it suits only layouts that never ask for sizes, such as a vertical layout with a fixed
 * height.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Topten.GuiKit
{
	public abstract class VirtualListManagedProvider<T> : IVirtualListProvider
	{
		/// <summary>
		/// Constructs a new instance
		/// </summary>
		public VirtualListManagedProvider()
		{
			_items.onItemAdded = (int pos, T item) =>
			{
				if (List != null)
					List.InsertItem(pos);
			};
			_items.onItemRemoved = (int pos, T item) =>
			{
				if (List != null)
					List.DeleteItem(pos);
			};
			_rowHeight = 30;
		}

		public ObservableList<T> Items => _items; 

		/// <summary>
		/// Appends the sequence to Items without clearing it first.
		/// </summary>
		public IEnumerable<T> LoadItems
		{
			set { _items.AddRange(value); }
		}

		public int RowHeight
		{
			get => _rowHeight;
			set
			{
				_rowHeight = value;
				if (List != null)
				{
					if (List.ListLayout is VirtualListVerticalLayout vlayout)
					{
						vlayout.FixedItemHeight = _rowHeight;
					}
				}
			}
		}

		public VirtualList List => _list; 

		// Must override one of these
		protected virtual View GetItemView(T item) => null;

		// Can optionally override this to get sequential access to items
		protected virtual View GetItemView(int item) => GetItemView(Items[item]);

		protected virtual string GetItemAutomationText(int item) => Items[item].ToString();

		private VirtualList _list;
		int _rowHeight;
		ObservableList<T> _items = new ObservableList<T>();

		/// <summary>
		/// Re-applying RowHeight on attach sets a vertical layout's fixed height; passing null
		/// detaches, after which item changes are no longer forwarded.
		/// </summary>
		void IVirtualListProvider.SetList(VirtualList list)
		{
			_list = list;
			if (_list != null)
				RowHeight = _rowHeight;
		}

		int IVirtualListProvider.GetItemCount()
		{
			return Items.Count;
		}

		View IVirtualListProvider.GetItemView(int item)
		{
			return GetItemView(item);
		}

		string IVirtualListProvider.GetItemAutomationText(int item)
		{
			return GetItemAutomationText(item);
		}

		Size IVirtualListProvider.GetItemSize(int item)
		{
			throw new NotSupportedException();
		}

		bool IVirtualListProvider.IsHeaderItem(int item)
		{
			return false;
		}
	}
}
