/*
 * Sub-allocates ranges of one OpenGL array buffer for vertices of T, and keeps a CPU copy of every
 * element in _data. Write returns an element index; callers pass it back to Write to replace that
 * range, or to Free to release it, with -1 meaning no range yet. Free and live ranges are tracked
 * by start index in two dictionaries. When no free range fits, touching free ranges are merged,
 * and if none fits after that the array grows; each Write then uploads _data to the buffer object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Topten.GuiKit.OpenGL
{
	public class AllocatingVertexBuffer<T> : GlContextObject where T:unmanaged
	{
		public AllocatingVertexBuffer(int initialSize = 2048, int growSize = 2048)
		{
            _needRebuild = true;
			_data = new T[initialSize];
			_growSize = growSize;
			_freeChain.Add(0, initialSize);
            _handle = Gl.GenBuffer();
		}
        /// <summary>
        /// A grow size of 0 makes the only free range exactly as long as the array, so this
        /// allocation takes all of it at index 0.
        /// </summary>
        public AllocatingVertexBuffer(T[] verticies) : this(verticies.Length, 0)
		{
			var index = Allocate(verticies.Length);
			Write(index, verticies);
        }

        public override void Dispose()
        {
			if (_handle != 0)
			{
				Gl.DeleteBuffers(_handle);
				_handle = 0;
			}
			base.Dispose();
        }

		public void Bind()
		{
            Gl.BindBuffer(BufferTarget.ArrayBuffer, _handle);
        }

		public uint Handle => _handle;

		/// <summary>
		/// The returned index differs from oldIndex when the length changed, so callers must keep
		/// it. Byte sizes are the element count times Marshal.SizeOf(T).
		/// </summary>
		public unsafe int Write(int oldIndex, T[] vertices)
		{
            var newIndex = Reallocate(oldIndex, vertices.Length);

            Array.Copy(vertices, 0, _data, newIndex, vertices.Length);
            _needRebuild = true;


			if (_needRebuild)
			{
				fixed (T* p = _data )
				{
					Gl.BindBuffer(BufferTarget.ArrayBuffer, _handle);
					Gl.BufferData(BufferTarget.ArrayBuffer, (uint)(_data.Length * Marshal.SizeOf(typeof(T))), (IntPtr)p, BufferUsage.StaticDraw);
				}
				_needRebuild = false;
			}
			else
			{
				fixed (T* p = _data)
				{
					Gl.BindBuffer(BufferTarget.ArrayBuffer, _handle);
					Gl.BufferSubData(BufferTarget.ArrayBuffer, newIndex * Marshal.SizeOf(typeof(T)), (uint)(Marshal.SizeOf(typeof(T)) * _allocations[newIndex]), (IntPtr)(p + newIndex));
				}
			}

			return newIndex;
        }

		/// <summary>
		/// Merges only with a free range that starts right after this one: freeing 10..14 next to
		/// 15:20 leaves 10:25. Joining a range that lies before it is left to CoalesceFreeBlocks.
		/// </summary>
		public void Free(int index)
		{
			if (index < 0)
				return;

			var size = _allocations[index];
			_allocations.Remove(index);

			if (_freeChain.TryGetValue(index + size, out var chainSize))
			{
				_freeChain.Remove(index + size);
				_freeChain[index] = size + chainSize;
			}
			else
			{
				_freeChain.Add(index, size);
			}
		}

		int Reallocate(int oldIndex, int newCount)
		{
			if (oldIndex == -1)
				return Allocate(newCount);

			if (_allocations[oldIndex] == newCount)
				return oldIndex;

			Free(oldIndex);
			return Allocate(newCount);
        }

		int FindFreeBlock(int length)
		{
			foreach (var i in _freeChain)
			{
				if (i.Value >= length)
					return i.Key;
			}
			return -1;
		}

		/// <summary>
		/// Stepping i back lets a merged range meet its new neighbour: {0:4, 4:6, 20:3} becomes
		/// {0:10, 20:3} and returns 10, the largest free length.
		/// </summary>
		int CoalesceFreeBlocks()
		{
			var chain = _freeChain.Select(x => new ChainEntry() { address = x.Key, length = x.Value }).OrderBy(x => x.address).ToList();

			int maxSize = 0;
			int count = chain.Count;
			for (int i = 0; i < chain.Count - 1; i++)
			{
				if (chain[i].address + chain[i].length == chain[i + 1].address)
				{
					chain[i].length += chain[i + 1].length;
					chain.RemoveAt(i + 1);
					i--;
					continue;
				}

				if (chain[i].length > maxSize)
					maxSize = chain[i].length;

			}
			if (chain.Count > 0)
			{
				if (chain[chain.Count - 1].length > maxSize)
					maxSize = chain[chain.Count-1].length;
			}

			if (chain.Count != count)
				_freeChain = chain.ToDictionary(x => x.address, x => x.length);

			return maxSize;
		}
		/// <summary>
		/// Takes space from the end of the first fitting free range, so that range keeps its key:
		/// 100:50 asked for 20 becomes 100:30 and returns 130. Growing adds max(growSize, points)
		/// elements, and any leftover space becomes a new free range.
		/// </summary>
		int Allocate(int points)
		{
			var address = FindFreeBlock(points);
			if (address < 0)
			{
				if (CoalesceFreeBlocks() >= points)
					address = FindFreeBlock(points);
			}

			if (address < 0)
			{
				address = _data.Length;
				var newData = new T[_data.Length + Math.Max(_growSize, points)];
				Array.Copy(_data, newData, _data.Length);
				_data = newData;
				_needRebuild = true;
				_allocations.Add(address, points);

				if (points < _growSize)
					_freeChain.Add(address + points, _growSize - points);

				return address;
			}
			else
			{
				var free = _freeChain[address];
				if (free == points)
					_freeChain.Remove(address);
				else
					_freeChain[address] = free - points;
				address = address + free - points;

				_allocations.Add(address, points);
				return address;
			}
		}

		private class ChainEntry
		{
			public int address;
			public int length;
		}


		private uint _handle;
		private T[] _data;
		private bool _needRebuild;
		private int _growSize;
		/// <summary>
		/// Start index to element count, for free ranges here and for live ranges in _allocations.
		/// </summary>
		private Dictionary<int, int> _freeChain = new Dictionary<int, int>();
		private Dictionary<int, int> _allocations = new Dictionary<int, int>();
    }
}
