/*
 * Plain data holder for a named, colored, numbered position marker. The JSON attributes persist
 * the private fields directly, and the accessors read and write those fields without validation or
 * change notification.
 */
using Cantabile;
using Topten.JsonKit;

public sealed class NamedMarker : IColored
{
    [Json( "name") ] string m_name;
    [Json("position")] long m_position;
    [Json("color")] BasicColor m_color;

    [Json("number")]
    public int Number;

    public NamedMarker()
    {
    }

    public string GetMarkerName()
    {
        return m_name;
    }

    public void SetMarkerName(string value)
    {
        m_name = value;
    }

    public long GetPosition()
    {
        return m_position;
    }

    public void SetPosition(long value)
    {
        m_position = value;
    }

    public BasicColor Color
    {
        get { return m_color; }
        set { m_color = value; }
    }

    public int GetNumber() => Number;

    public void SetNumber(int number) => Number = number;
}
