/*
 * Serves one HTTP route with either a synchronous or an asynchronous action, whichever constructor
 * supplied. ExecuteAsync returns without acting or closing the exchange when the exchange already
 * has an error, the method differs, the route does not apply, or the path is not the root once the
 * route is applied. Otherwise it runs the action, on the owner's UI scheduler when RunInScheduler
 * is set, and then closes the exchange.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

internal sealed class RouteHandler : IAsyncCommand, IEventSource
{
    string _route;
    string _method;
    Action<HttpExchange> _action;
    Func<HttpExchange, Task> _asyncAction;
    public bool RunInScheduler;

    public RouteHandler(string route, string method, Action<HttpExchange> action, bool onMainThread = false)
    {
        _route = route;
        _method = method;
        _action = action;
        RunInScheduler = onMainThread;
    }

    public RouteHandler(string route, string method, Func<HttpExchange, Task> action, bool onMainThread = false)
    {
        _route = route;
        _method = method;
        _asyncAction = action;
        RunInScheduler = onMainThread;
    }

    public async Task ExecuteAsync(HttpExchange context)
    {
        if (context.Error != null)
            return;

        // A null method matches any HTTP method, and the comparison ignores case, so "get" matches
        // "GET".
        if (_method != null && string.Compare(_method, context.GetRequest().HttpMethod, true) != 0)
            return;

        if (!context.ApplyRoute(_route))
            return;

        if (!context.IsRootPath())
            return;

        if (RunInScheduler)
            context.GetOwner().GetUiScheduler();

        if (_action != null)
        {
            if (RunInScheduler)
                await Task.Factory.StartNew(() => _action(context), CancellationToken.None, TaskCreationOptions.None, context.GetOwner().GetUiScheduler());
            else
                _action(context);
        }
        else
        {
            // Unwrap is needed because StartNew with a task-returning lambda yields a nested task,
            // and awaiting that alone would finish once the action starts its async work, letting
            // the exchange close before the action completes.
            if (RunInScheduler)
                await Task.Factory.StartNew(() => _asyncAction(context), CancellationToken.None, TaskCreationOptions.None, context.GetOwner().GetUiScheduler()).Unwrap();
            else
                await _asyncAction(context);
        }

        context.Close2();
    }
}
