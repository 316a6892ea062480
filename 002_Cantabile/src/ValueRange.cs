/// <summary>
/// A point in the routing diagram: where a new object is put when it is inserted from the
/// diagram's context menu (handed on as the menu command's data).
/// </summary>
public struct ValueRange
{
    public double X;
    public double Y;

    public ValueRange(double x, double y)
    {
        X = x;
        Y = y;
    }
}
