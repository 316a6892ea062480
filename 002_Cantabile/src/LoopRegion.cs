/*
 * Holds a named loop region with start and end positions, a color and a loop count. Each value is
 * a JsonKit field saved under the key in its Json attribute and reached through get/set methods or
 * the Color property.
 */
using Topten.JsonKit;

public sealed class LoopRegion : IColored
{
    [Json("name")]
    string _name;

    /// <summary>
    /// The setters store values as given; nothing here keeps start before end or the loop count
    /// non-negative.
    /// </summary>
    [Json("startPosition")]
    long _startPosition;

    [Json("endPosition")]
    long _endPosition;

    [Json("color")]
    Cantabile.BasicColor _color;

    [Json("loopCount")]
    int _loopCount;

    public string GetRegionName()
    {
        return _name;
    }

    public void SetRegionName(string value)
    {
        _name = value;
    }

    public long GetStartPosition()
    {
        return _startPosition;
    }

    public void SetStartPosition(long value)
    {
        _startPosition = value;
    }

    public long GetEndPosition()
    {
        return _endPosition;
    }

    public void SetEndPosition(long value)
    {
        _endPosition = value;
    }

    public Cantabile.BasicColor Color
    {
        get { return _color; }
        set { _color = value; }
    }

    public int GetLoopCount()
    {
        return _loopCount;
    }

    public void SetLoopCount(int value)
    {
        _loopCount = value;
    }
}
