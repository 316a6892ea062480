/*
 * Chains HTTP request handling: a container holds commands and error handlers and runs them in
 * order against one exchange. A container can be limited by a route pattern or a path prefix, and
 * Mount and AddRoute wrap a handler in such a container before nesting it. While no error is
 * pending, executable commands run; once an item throws, the exception is stored on the exchange
 * and later error handlers receive it. Exchange state is restored after every item, so path
 * changes made for one handler do not reach the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;

public sealed class MenuContainer : IAsyncCommand, IEventSource
{
    public string Route;
    public string Prefix;
    private List<IEventSource> _items = new List<IEventSource>();

    public MenuContainer()
    {
    }

    /// <summary>
    /// Adds a command for each public method of the target marked with NameAttribute; a target with
    /// none throws InvalidOperationException.
    /// </summary>
    public MenuContainer(object target)
    {
        bool found = false;
        foreach (MethodInfo method in target.GetType().GetMethods())
        {
            if (ArrayUtilities.HasElements<object>(method.GetCustomAttributes(typeof(NameAttribute), false)))
            {
                Add(new MethodCommand(this, method, target));
                found = true;
            }
        }

        if (!found)
            throw new InvalidOperationException(StringDecoder.GetString(1409860437) + target.GetType().FullName + StringDecoder.GetString(1409860477));
    }

    public async Task ExecuteAsync(HttpExchange exchange)
    {
        // Check the route pattern
        if (Route != null && !exchange.ApplyRoute(Route))
            return;

        // Check the path prefix
        if (Prefix != null)
        {
            // Substring drops the prefix's last character; a request for exactly that shorter path
            // is redirected with the suffix appended and handled no further.
            if (exchange.Path == Prefix.Substring(0, Prefix.Length - 1))
            {
                exchange.Redirect(exchange.OriginalPath + StringDecoder.GetString(1410052225), true);
                return;
            }

            if (!exchange.Path.StartsWith(Prefix, StringComparison.InvariantCultureIgnoreCase))
                return;

            // Keeps the prefix's last character at the start of the path; e.g. a 5-character
            // prefix on an 11-character path leaves the final 7 characters.
            exchange.Path = exchange.Path.Substring(Prefix.Length - 1);
        }

        var state = exchange.SaveState();
        // The loop stops as soon as the exchange reports closed, so later items are skipped.
        for (int i = 0; i < _items.Count && !exchange.IsClosed(); i++)
        {
            try
            {
                if (exchange.Error == null)
                {
                    var command = _items[i] as IAsyncCommand;
                    if (command != null && command.CanExecute())
                        await command.ExecuteAsync(exchange);
                }
                else
                {
                    var handler = _items[i] as IAsyncErrorHandler;
                    if (handler != null)
                        await handler.HandleErrorAsync(exchange, exchange.Error);
                }
            }
            catch (Exception x)
            {
                // A thrown exception replaces any pending error, so a failing error handler passes
                // its own failure to the next handler.
                exchange.Error = x;
            }
            finally
            {
                exchange.RestoreState(state);
            }
        }
    }

    public async Task ExecuteAsync(HttpHost host, HttpListenerContext context)
    {
        await ExecuteAsync(new HttpExchange(host, context));
    }

    public void Add(IEventSource item)
    {
        _items.Add(item);
    }

    public void Add(Action<HttpExchange> action)
    {
        Add(new AsyncActionRunner(action));
    }

    public void Add(Action<HttpExchange, Exception> errorHandler)
    {
        Add(new ErrorCallbackHandler(errorHandler));
    }

    public void Mount(string prefix, IEventSource handler)
    {
        // The prefix must both start and end with the same string; failing either check throws
        // ArgumentException.
        if (!prefix.EndsWith(StringDecoder.GetString(1410052225)))
            throw new ArgumentException(StringDecoder.GetString(1409860509));
        if (!prefix.StartsWith(StringDecoder.GetString(1410052225)))
            throw new ArgumentException(StringDecoder.GetString(1409860562));

        // An existing container is reused and its Prefix overwritten; any other handler is wrapped
        // in a new container.
        var container = handler as MenuContainer;
        if (container == null)
        {
            container = new MenuContainer();
            container.Add(handler);
        }
        container.Prefix = prefix;
        Add(container);
    }

    /// <summary>
    /// Like Mount, but the handler runs only for requests that match the route pattern.
    /// </summary>
    public void AddRoute(string route, IEventSource handler)
    {
        var container = handler as MenuContainer;
        if (container == null)
        {
            container = new MenuContainer();
            container.Add(handler);
        }
        container.Route = route;
        Add(container);
    }

    public static void NotFound(HttpExchange exchange)
    {
        throw new HttpException(404, StringDecoder.GetString(1409860101));
    }

    public static void HandleError(HttpExchange exchange, Exception error)
    {
        // HttpException supplies its own status code and any other exception maps to 500. Line
        // breaks are replaced because an HTTP status line cannot contain CR or LF.
        var httpException = error as HttpException;
        if (httpException != null)
            exchange.GetResponse().StatusCode = httpException.GetStatusCode();
        else
            exchange.GetResponse().StatusCode = 500;

        exchange.GetResponse().StatusDescription = error.Message.Replace('\r', ' ').Replace('\n', ' ');

        // Disposing the writer flushes the message and the exception text to the output stream
        // before the exchange is closed.
        using (var writer = new StreamWriter(exchange.GetResponse().OutputStream))
        {
            writer.WriteLine(StringDecoder.GetString(1409860117), error.Message);
            writer.WriteLine(StringDecoder.GetString(1409860138), error.ToString());
        }

        exchange.Close2();
    }
}
