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

    /// <summary>
    /// Runs the method when the exchange's path matches its name. Each parameter takes the route
    /// variable, else the query value of its name (else its default); an HttpExchange parameter
    /// takes the exchange. A result (or a task's result) is written back as JSON.
    /// </summary>
    public async Task ExecuteAsync(HttpExchange exchange)
    {
        if (!exchange.ApplyRoute(_name) || !exchange.IsRootPath())
            return;

        var parameters = _method.GetParameters();
        var args = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
        {
            var p = parameters[i];
            if (p.ParameterType == typeof(HttpExchange))
                args[i] = exchange;
            else if (exchange.RouteVariables.HasKey(p.Name))
                args[i] = ConvertParameter(p, Convert.ToString(exchange.RouteVariables.Get<object>(p.Name)));
            else if (exchange.QueryParameters != null && exchange.QueryParameters[p.Name] != null)
                args[i] = ConvertParameter(p, exchange.QueryParameters[p.Name]);
            else if (p.HasDefaultValue)
                args[i] = p.DefaultValue;
            else
                throw new HttpException(400, $"Missing parameter '{p.Name}'");
        }

        var scheduler = GetTaskScheduler(exchange);
        object result = scheduler == null
            ? _method.Invoke(_instance, args)
            : await Task.Factory.StartNew(() => _method.Invoke(_instance, args), System.Threading.CancellationToken.None, TaskCreationOptions.None, scheduler);

        if (result is Task task)
        {
            await task;
            var resultProperty = task.GetType().GetProperty("Result");
            result = task.GetType().IsGenericType ? resultProperty.GetValue(task) : null;
        }

        if (result != null)
            await exchange.WriteAsync(Topten.JsonKit.Json.Format(result), ProtocolUtils.ContentType);
        else
            exchange.Close2();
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
