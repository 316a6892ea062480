/*
 * Wraps a native collection handle where each operation is an InvokeNative call with a numeric
 * selector. List queries ask for a count with -1 and then fetch each element by index. The
 * collection caches its handle, aux-handle and item arrays on first use; items are created lazily
 * and query through their owner.
 */
using System;
using System.Linq;

internal sealed partial class NativeCollection : NativeHandleObject
{
	/// <summary>
	/// Addresses entries of one collection item by combining its own index with an element index in
	/// each native key.
	/// </summary>
	public sealed class CollectionItem
	{
		private readonly NativeCollection owner;

		private readonly int index;

		private nint[] handles;

		private int[] values;

		internal CollectionItem(NativeCollection collection, int itemIndex)
		{
			owner = collection;
			index = itemIndex;
		}

		public NativeCollection GetOwner()
		{
			return owner;
		}

		public int GetIndex()
		{
			return index;
		}

		public int GetCount()
		{
			return (int)GetOwner().InvokeNative(8, GetIndex());
		}

		/// <summary>
		/// Not cached: every call queries the native side again and replaces the stored array.
		/// </summary>
		public nint[] GetHandles()
		{
			int value = (int)GetOwner().InvokeNative(7, MakeKey(-1));
			handles = Enumerable.Range(0, value).Select(GetHandleAt).ToArray();
			return handles;
		}

		public int[] GetValues()
		{
			int value = (int)GetOwner().InvokeNative(9, MakeKey(-1));
			values = Enumerable.Range(0, value).Select(GetValueAt).ToArray();
			return values;
		}

		/// <summary>
		/// Puts the item index in the high 32 bits and the element index, as unsigned, in the low
		/// 32. For example, item 2 with -1 gives 0x2_FFFFFFFF, which is the count query used above.
		/// </summary>
		private long MakeKey(int i32)
		{
			return ((long)GetIndex() << 32) | (uint)i32;
		}

		private nint GetHandleAt(int i32)
		{
			return GetOwner().InvokeNative(7, MakeKey(i32));
		}

		private int GetValueAt(int i32)
		{
			return (int)GetOwner().InvokeNative(9, MakeKey(i32));
		}
	}

	private nint[] handles;

	private nint[] auxHandles;

	private CollectionItem[] items;

	public NativeCollection(nint handle)
		: base(handle)
	{
	}

	public void Begin()
	{
		InvokeNative(0);
	}

	public void Suspend()
	{
		InvokeNative(1);
	}

	public void Resume()
	{
		InvokeNative(2);
	}

	public void End()
	{
		InvokeNative(3);
	}

	public void Attach(NativeProxy proxy)
	{
		InvokeNative(10, proxy.GetHandle3());
	}

	public nint[] GetHandles()
	{
		// Only the first call reaches native code, so later changes on the native side are not
		// seen.
		return handles ?? (handles = QueryHandles(QueryKind.Handles));
	}

	public nint[] GetAuxHandles()
	{
		return auxHandles ?? (auxHandles = QueryHandles(QueryKind.AuxHandles));
	}

	public CollectionItem[] GetItems()
	{
		if (items == null)
		{
			int value = (int)InvokeNative(6);
			items = Enumerable.Range(0, value).Select(CreateItem).ToArray();
		}
		return items;
	}

	/// <summary>
	/// First call with -1 returns the count; each index 0..count-1 then returns one entry.
	/// </summary>
	private nint[] QueryHandles(QueryKind kind)
	{
		int value = (int)InvokeNative((int)kind, -1);
		nint[] array = new nint[value];
		for (int i = 0; i < value; i++)
		{
			array[i] = InvokeNative((int)kind, i);
		}
		return array;
	}

	private CollectionItem CreateItem(int index)
	{
		return new CollectionItem(this, index);
	}
}
