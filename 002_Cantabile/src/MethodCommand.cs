using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

sealed partial class MethodCommand : IAsyncCommand, IEventSource
{
    MenuContainer _target;
    MethodInfo _method;
    object _instance;
    string _name;
    bool _runOnUIThread;
    string[] _parameters;

    public MethodCommand(MenuContainer target, MethodInfo method, object instance)
    {
        _target = target;
        _method = method;
        _instance = instance;

        // With no lookup-name attributes, a single "@" entry stands in, so _parameters is never
        // empty.
        _parameters = _method.GetCustomAttributes(typeof(LookupNameAttribute), false).Cast<LookupNameAttribute>().Select(x => x.GetName()).ToArray();
        if (_parameters.Length == 0)
            _parameters = new string[] { "@" };

        // Get core info
        var coreInfo = _method.GetCustomAttributes(typeof(NameAttribute), false).Cast<NameAttribute>().Single();
        _name = coreInfo.GetName();
        _runOnUIThread = coreInfo.Flag;
    }

    // Scheduler
    protected TaskScheduler GetTaskScheduler(HttpExchange exchange)
    {
        // Null means no particular scheduler is asked for, so the command runs wherever the caller
        // runs it.
        if (!_runOnUIThread)
            return null;

        return exchange.GetOwner().GetUiScheduler();
    }

    // Convert a string parameter into the correct type for the function parameter
    object ConvertParameter(ParameterInfo p, string v)
    {
        // Uses the current culture, so a decimal string may parse differently across locales;
        // throws if the text cannot convert.
        return Convert.ChangeType(v, p.ParameterType);
    }
}
