using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Topten.GuiKit.OpenGL
{
	/// <summary>
	/// Used to send vertex data to OpenGL
	/// </summary>
	/// <typeparam name="T">The type of the vertex data structure</typeparam>
	public class VertexBuffer<T> : GlContextObject where T : unmanaged
	{
		/// <summary>
		/// Creates a new VertexBuffer of specified maximum capacity
		/// </summary>
		/// <param name="maxVertices">Maximum number of vertices.</param>
		public VertexBuffer(int maxVertices)
		{
			// Capacity is fixed here; appends beyond it throw rather than grow.
			_data = new T[maxVertices];
			_handle = Gl.GenBuffer();
			// Marked dirty so the first Bind with data uploads it.
			_dirty = true;
		}

		/// <summary>
		/// Creates a new VertexBuffer for a specified array.
		/// </summary>
		/// <param name="verticies">An array of vertices to transmit to GPU.</param>
		public VertexBuffer(T[] verticies) : this(verticies.Length)
		{
			Append(verticies);
		}

		/// <summary>
		/// Frees the underlying resources
		/// </summary>
		public override void Dispose()
		{
			if (_handle != 0)
			{
				Gl.DeleteBuffers(_handle);
				_handle = 0;
			}
			base.Dispose();
		}

		/// <summary>
		/// Gets the Gl object handle.
		/// </summary>
		public uint Handle => _handle;

		/// <summary>
		/// Clears the contents of the buffer
		/// </summary>
		public void Reset()
		{
			// Keeps both the array and the GL buffer; only the count resets.
			_used = 0;
			_dirty = true;
		}

		/// <summary>
		/// Returns true if the buffer is empty;
		/// </summary>
		public bool IsEmpty => _used == 0;

		/// <summary>
		/// Returns the number of items in the buffer
		/// </summary>
		public int Length => _used;

		/// <summary>
		/// Checks if space remains to append a specified number of elements.
		/// </summary>
		/// <param name="count">Number of elements;</param>
		/// <returns>True if room to add; false otherwise</returns>
		public bool CanAppend(int count)
		{
			if (_used > 0)
			{
				// Every run after the first is joined by two degenerate vertices, which repeat
				// vertices to make zero-area triangles in the strip.
				count += 2;		// For degenerates
			}
			return _used + count <= _data.Length;
		}

		/// <summary>
		/// Allocates a section of the buffer
		/// </summary>
		/// <param name="count">The number of elements to reserve</param>
		/// <returns>A slab to be populated by the caller.</returns>
		/// <exception cref="System.InvalidOperationException">If there isn't enough space remaining</exception>
		public Span<T> Append(int count)
		{
			if (_used + count + (_used>0 ? 2 : 0) > _data.Length)
			{
				throw new InvalidOperationException("Vertex buffer full");
			}

			// Fix previous degenerate
			FixPendingDegenerate();

			// Insert degenerate
			if (_used > 0)
			{
				// Repeats the last vertex now. The second degenerate must copy the new span's
				// first vertex, which the caller hasn't written yet, so its index is left pending.
				// For example, with used 4 and count 3: data[4] = data[3], pending = 5, span 6..8,
				// and later data[5] = data[6].
				_data[_used] = _data[_used-1];
				_pendingDegenerate = _used + 1;
				_used += 2;
			}

			// Create slab
			var ret = _data.AsSpan(_used, count);
			_used += count;

			_dirty = true;
			return ret;
		}

		/// <summary>
		/// Appends an array of vertex data to the buffer
		/// </summary>
		/// <param name="verticies">An array of vertex data</param>
		/// <exception cref="System.InvalidOperationException">If there isn't enough space remaining</exception>
		public void Append(params T[] verticies)
		{
			if (verticies.Length == 0)
			{
				return;
			}

			// Fix previous degenerate
			FixPendingDegenerate();

			if (_used + verticies.Length + (_used > 0 ? 2 : 0) > _data.Length)
			{
				throw new InvalidOperationException("Vertex buffer full");
			}

			// Insert degenerates
			if (_used > 0)
			{
				_data[_used] = _data[_used-1];
				// The array's first vertex is already known, so both degenerates are filled at
				// once.
				_data[_used+1] = verticies[0];
				_used += 2;
			}

			// Copy
			Array.Copy(verticies, 0, _data, _used, verticies.Length);
			_used += verticies.Length;
			_dirty = true;
		}

		/// <summary>
		/// Tells OpenGL this buffer is now the active vertex buffer
		/// </summary>
		public unsafe void Bind()
		{
			FixPendingDegenerate();
			Gl.BindBuffer(BufferTarget.ArrayBuffer, _handle);
			// Uploads only on change. An empty buffer uploads nothing and leaves the earlier GPU
			// contents in place.
			if (_used > 0 && _dirty)
			{
				fixed (T* p = _data)
				{
					// The size is in bytes: 100 vertices of a 20-byte struct give 2000.
					Gl.BufferData(BufferTarget.ArrayBuffer, (uint)(_used * Marshal.SizeOf(typeof(T))), (IntPtr)p, BufferUsage.StaticDraw);
				}
				_dirty = false;
			}
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		void FixPendingDegenerate()
		{
			// A pending index is always at least 1, so -1 means none. This must run after the
			// caller fills the span and before the next append or upload.
			if (_pendingDegenerate > 0)
			{
				_data[_pendingDegenerate] = _data[_pendingDegenerate+1];
				_pendingDegenerate = -1;
			}
		}


		uint _handle;
		T[] _data;
		int _used;
		bool _dirty;
		int _pendingDegenerate = -1;

	}

}
