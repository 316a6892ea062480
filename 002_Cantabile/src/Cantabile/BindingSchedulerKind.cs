/*
 * Numbers scheduler kinds, with NotSet forced to -1 so None keeps 0.
 */
namespace Cantabile
{
    public enum BindingSchedulerKinds
    {
        NotSet=-1,
        None,
        Global,
        Rack,
        Trigger,
    }
}
