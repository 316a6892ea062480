public abstract class BaseMarker
{
    protected BaseMarker()
    {
    }
}
