// Moved out of NamedItem3.cs so that it builds before the rest of that file.
using System;

/// <summary>
/// Wraps a native object that reports a position
/// </summary>
public sealed class NativeHandle : NativeHandleObject
{
    internal NativeHandle(NativeObjectType type, nint nativePtr) : base(nativePtr)
    {
        _Type = type;
        // The callback is kept in a field so the delegate given to native code stays reachable for
        // the lifetime of this object.
        _Callback = new Action(() =>
        {
            if (PositionChanged != null)
                PositionChanged(ReadPosition());
        });
        InvokeNative(16, _Callback);
    }

    public void SetHandle(nint handle)
    {
        InvokeNative(0, handle);
    }

    public void Start()
    {
        InvokeNative(1);
    }

    public void SetWindow(nint window)
    {
        InvokeNative(2, window);
    }

    public void SetPosition(Point2 position)
    {
        // The position is staged in two values before the apply call; the order X, Y, then commit
        // must be kept.
        InvokeNative(3, position.X);
        InvokeNative(4, position.Y);
        InvokeNative(8);
    }

    Point2 ReadPosition()
    {
        var p = new Point2();
        p.X = GetFloatValue(5, 0);
        p.Y = GetFloatValue(6, 0);
        return p;
    }

    public Point2 Sample()
    {
        // Sampling refreshes the native position before it is read back.
        InvokeNative(7);
        return ReadPosition();
    }

    public Point2 Transform(Point2 position)
    {
        InvokeNative(3, position.X);
        InvokeNative(4, position.Y);
        // Transform reuses the same staging values as SetPosition, so it overwrites any staged
        // position.
        InvokeNative(9);
        return ReadPosition();
    }

    public bool HasPending()
    {
        return InvokeNative(10) != IntPtr.Zero;
    }

    public void Begin()
    {
        InvokeNative(11);
    }

    public void End()
    {
        InvokeNative(12);
    }

    public bool TryEnable(int value)
    {
        return InvokeNative(13, value) != IntPtr.Zero;
    }

    public bool IsSupported(int value)
    {
        return InvokeNative(14, value) != IntPtr.Zero;
    }

    public void SetScale(float scale)
    {
        InvokeNative(15, scale);
    }

    public void Flush()
    {
        InvokeNative(17);
    }

    public void SetTimeout(double timeout)
    {
        InvokeNative(18, timeout);
    }

    public Action<Point2> PositionChanged;

    NativeObjectType _Type;
    Action _Callback;

    public struct Point2
    {
        public Point2(float x, float y)
        {
            X = x;
            Y = y;
        }
        public float X;
        public float Y;

        public override string ToString()
        {
            // Formatted with thin spaces around a multiplication sign, e.g. 3 × 4.
            return $"{X}\u2009\u00d7\u2009{Y}";
        }

        public static Point2 operator *(Point2 lhs, float rhs)
        {
            return new Point2(lhs.X * rhs, lhs.Y * rhs);
        }

        public static Point2 operator /(Point2 lhs, float rhs)
        {
            return new Point2(lhs.X / rhs, lhs.Y / rhs);
        }
    }
}
