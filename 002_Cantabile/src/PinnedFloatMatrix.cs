/*
 * Pins every row of a jagged float array, plus a table holding the row addresses, so native code
 * can take GetBaseAddress as a pointer to row pointers. All rows must have the same length.
 * Dispose releases the pins, after which the addresses must no longer be used.
 */
using System;
using System.Runtime.InteropServices;

internal sealed class PinnedFloatMatrix : IDisposable
{
    /// <summary>
    /// The caller's arrays are held by reference, and the indexer returns the live row, so writes
    /// are seen through the pinned addresses.
    /// </summary>
    private float[][] _rows;
    private GCHandle[] _rowHandles;
    private IntPtr[] _rowPointers;
    private GCHandle _pointerTableHandle;
    private bool _disposed;
    private int _columnCount;
    private IntPtr _baseAddress;

    public PinnedFloatMatrix(float[][] rows)
    {
        Initialize(rows);
    }

    public PinnedFloatMatrix(int rowCount, int columnCount)
    {
        var rows = new float[rowCount][];
        for (int i = 0; i < rowCount; i++)
        {
            rows[i] = new float[columnCount];
        }
        Initialize(rows);
    }

    public int GetRowCount()
    {
        return _rows.Length;
    }

    public int GetColumnCount()
    {
        return _columnCount;
    }

    private void SetColumnCount(int value)
    {
        _columnCount = value;
    }

    public IntPtr GetBaseAddress()
    {
        return _baseAddress;
    }

    private void SetBaseAddress(IntPtr value)
    {
        _baseAddress = value;
    }

    public float[] this[int row]
    {
        get { return _rows[row]; }
    }

    private void Initialize(float[][] rows)
    {
        _rows = rows ?? throw new ArgumentNullException(StringDecoder.GetString(1410030658));
        // The column count comes from the first row, and an empty matrix has 0 columns.
        SetColumnCount(rows.Length != 0 ? rows[0].Length : 0);

        // Validation runs before any pinning, so a ragged input throws with no handles allocated.
        for (int i = 0; i < rows.Length; i++)
        {
            if (rows[i].Length != GetColumnCount())
            {
                throw new ArgumentException(
                    $"{StringDecoder.GetString(1410030671)}{i}{StringDecoder.GetString(1410030676)}{rows[i].Length}{StringDecoder.GetString(1410030693)}{GetColumnCount()}");
            }
        }

        _rowHandles = new GCHandle[rows.Length];
        _rowPointers = new IntPtr[rows.Length];
        for (int i = 0; i < rows.Length; i++)
        {
            _rowHandles[i] = GCHandle.Alloc(rows[i], GCHandleType.Pinned);
            _rowPointers[i] = _rowHandles[i].AddrOfPinnedObject();
        }

        // The pointer table is pinned as well, so the base address stays valid until Dispose.
        _pointerTableHandle = GCHandle.Alloc(_rowPointers, GCHandleType.Pinned);
        SetBaseAddress(_pointerTableHandle.AddrOfPinnedObject());
    }

    public void Dispose()
    {
        // A second call does nothing. The indexer still works afterwards, but the addresses are
        // stale.
        if (_disposed)
            return;
        _disposed = true;

        if (_pointerTableHandle.IsAllocated)
            _pointerTableHandle.Free();

        foreach (var handle in _rowHandles)
        {
            if (handle.IsAllocated)
                handle.Free();
        }
    }
}
