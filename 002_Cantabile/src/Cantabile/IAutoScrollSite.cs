/*
 * Contract for an object with a readable and writable auto-scroll behaviour.
 */
namespace Cantabile
{
    public interface IAutoScrollSite
    {
        AutoScrollBehaviour AutoScroll { get; set; }
    }
}
