/*
 * Dispatches HTTP requests and RPC messages to handler methods found by reflection on the derived
 * class. Initialize stores the hosts, builds the route table from methods marked with
 * NameAttribute, and takes the host's task scheduler, on which every handler call runs.
 * ProcessAsync gathers arguments from a JSON or form body or the query string, binds them to
 * parameters through ConvertArgs and writes the result as JSON. RunWebCommand does the same for
 * RpcMessage, with one method value that runs the close path and one that assigns messageId, which
 * SendEvent requires. Initialize must run before any request, since routes are looked up in
 * m_Routes.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Reflection;
using Topten.JsonKit;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

public partial class HttpRouter
{
    HttpPageHost m_Remote;
    SessionHub m_WebServer;
    ExportJob m_ExportJob;

    List<RouteEntry> m_Routes;

    /// <summary>
    /// Taken from the host in Initialize; handlers, BeforeRoute/AfterRoute, OnEnter and the close
    /// path all run on it.
    /// </summary>
    TaskScheduler m_Scheduler;

    /// <summary>
    /// Endpoint id stamped on every EventRecord. Zero means none, and SendEvent throws then. It is
    /// set from NextId in RunWebCommand and reset to 0 by the closing branch.
    /// </summary>
    public int messageId;

    // Constructor
    public HttpRouter()
    {
    }

    internal virtual void Initialize(HttpPageHost remote, SessionHub webServer, ExportJob exportJob)
    {
        m_Remote = remote;
        m_WebServer = webServer;
        m_ExportJob = exportJob;

        // InitRoutes returns early once built, so calling Initialize again keeps the first route
        // table.
        InitRoutes();

        m_Scheduler = remote.GetTaskScheduler();
    }

    protected HttpPageHost GetHost()
    {
        return m_Remote;
    }

    Task<object> RunCommandOnMainThread(Func<object> fn)
    {
        // Passing the scheduler explicitly makes the function run there; its exception surfaces
        // when the returned task is awaited.
        return Task.Factory.StartNew<object>(fn, CancellationToken.None, TaskCreationOptions.None, m_Scheduler);
    }
    Task RunCommandOnMainThread(Action a)
    {
        return Task.Factory.StartNew(a, CancellationToken.None, TaskCreationOptions.None, m_Scheduler);
    }


    // Process a json http connection
    public virtual async Task ProcessAsync(HttpHost host, HttpListenerContext httpContext, string functionName)
    {
        // Default the function name
        if (string.IsNullOrEmpty(functionName))
            functionName = "call";

        // Find the route
        ExportJob routeArgs;
        // The first entry in m_Routes that matches both the verb and the path wins, so
        // registration order decides between overlapping routes.
        var route = FindRoute(httpContext.Request.HttpMethod, functionName, out routeArgs);
        if (route == null)
        {
            throw new HttpException(404, $"{httpContext.Request.HttpMethod} {functionName} not found");
        }

        // Read args
        Dictionary<string, object> args = null;
        // Only a POST with a body is read. A POST without a body, or a verb other than GET and
        // POST, leaves args null, so parameters fall back to route values or defaults.
        if (httpContext.Request.HttpMethod.ToLowerInvariant() == "post" && httpContext.Request.HasEntityBody)
        {
            var type = NormalizeMediaType(httpContext.Request.ContentType);
            if (type == "application/json" || type == "text/json")
            {
                using (var sr = new StreamReader(httpContext.Request.InputStream, httpContext.Request.ContentEncoding))
                {
                    var json = await sr.ReadToEndAsync();
                    args = Json.Parse<Dictionary<string, object>>(json);
                }
            }
            else if (type == "application/x-www-form-urlencoded")
            {
                using (var sr = new StreamReader(httpContext.Request.InputStream, httpContext.Request.ContentEncoding))
                {
                    var form = await sr.ReadToEndAsync();
                    args = new Dictionary<string, object>();
                    var q = HttpUtility.ParseQueryString(form);
                    // Each form field becomes a flat string argument; no dotted grouping is
                    // applied here, unlike the GET branch.
                    foreach (string k in q.AllKeys)
                    {
                        args[k] = q[k];
                    }
                }
            }
            else
            {
                throw new HttpException(400, $"Unsupported content type '{httpContext.Request.ContentType}'");
            }
        }
        else if (httpContext.Request.HttpMethod.ToLowerInvariant() == "get")
        {
            args = new Dictionary<string, object>();
            foreach (string k in httpContext.Request.QueryString.Keys)
            {
                // Only the first dot splits: "filter.name=x&filter.size=3" gives args["filter"] =
                // {name:"x", size:"3"}, and "a.b.c" gives group "a", key "b.c". dotPos > 0 keeps a
                // key such as ".x" flat.
                var dotPos = k.IndexOf('.');
                if (dotPos > 0)
                {
                    var gk = k.Substring(0, dotPos);
                    var v = k.Substring(dotPos + 1);
                    Dictionary<string, object> group;
                    if (!args.ContainsKey(gk))
                    {
                        args[gk] = group = new Dictionary<string, object>();
                    }
                    else
                    {
                        group = (Dictionary<string, object>)args[gk];
                    }
                    group[v] = httpContext.Request.QueryString[k];
                }
                else
                {
                    args[k] = httpContext.Request.QueryString[k];
                }
            }
        }

        // Convert objects
        var convertedArgs = ConvertArgs(route, routeArgs, args);

        // Run the command
        object returnData = await RunCommandOnMainThread(() =>
        {
            // AfterRoute runs in the finally block, so it follows BeforeRoute even when the
            // handler throws.
            BeforeRoute();
            try
            {
                // Exceptions from the handler arrive wrapped in TargetInvocationException by
                // MethodInfo.Invoke.
                return route.handler.Invoke(this, convertedArgs);
            }
            finally
            {
                AfterRoute();
            }
        });

        // Write bits to the response
        httpContext.Response.AddHeader("Access-Control-Allow-Origin", "*");
        httpContext.Response.StatusCode = (int)System.Net.HttpStatusCode.OK;

        if (returnData != null)
        {
            var data = Encoding.UTF8.GetBytes(Json.Format(returnData));

            httpContext.Response.ContentEncoding = Encoding.UTF8;
            httpContext.Response.ContentType = "application/json";
            httpContext.Response.ContentLength64 = data.Length;

            await httpContext.Response.OutputStream.WriteAsync(data, 0, data.Length);

        }
        else
        {
            // A null result still answers 200, with an empty body.
            httpContext.Response.ContentLength64 = 0;
        }
        httpContext.Response.Close();
    }

    internal static string NormalizeMediaType(string ctype)
    {
        // Drops parameters and case: "Application/JSON; charset=utf-8" becomes "application/json".
        // A null or blank header throws 400.
        var type = ctype?.Split(';')[0].Trim();
        if (string.IsNullOrEmpty(type))
        {
            throw new HttpException(400, $"Missing 'Content-Type' header");
        }
        return type.ToLowerInvariant();
    }


    // Process simple web command
    public virtual async Task<object> RunWebCommand(RpcMessage req)
    {
        // Default command
        if (string.IsNullOrEmpty(req.Endpoint))
            req.Endpoint = "call";

        // This method value closes the session: the close path runs on the scheduler, then
        // messageId and the hub are cleared, so IsConnected turns false and SendEvent throws. It
        // returns before any route lookup.
        if (req.Method == StringDecoder.GetString(1409971389))
        {
            await RunCommandOnMainThread(Startup);
            messageId = 0;
            m_WebServer = null;
            return null;
        }

        // Find the route
        ExportJob routeArgs;
        var route = FindRoute(req.Method, req.Endpoint, out routeArgs);
        // ConvertArgs returns null for a missing route; the missing-route check comes after the
        // branch below.
        var convertedArgs = ConvertArgs(route, routeArgs, req.Data);

        // Here a missing route is not an error. A fresh id is taken from the hub, OnEnter runs,
        // and null comes back. If OnEnter or the handler throws, OnClose runs before the exception
        // propagates.
        if (req.Method == StringDecoder.GetString(1409971401))
        {
            messageId = m_WebServer.NextId();
            return await RunCommandOnMainThread(() =>
            {
                object returnData = null;
                OnEnter();
                try
                {
                    if (route != null)
                    {
                        returnData = route.handler.Invoke(this, convertedArgs);
                    }
                }
                catch
                {
                    OnClose();
                    throw;
                }
                return returnData;
            });
        }

        if (route == null)
        {
            throw new HttpException(404, $"{req.Method} {req.Endpoint} not found");
        }

        return await RunCommandOnMainThread(() => route.handler.Invoke(this, convertedArgs));
    }

    RouteEntry FindRoute(string verb, string path, out ExportJob routeArgs)
    {
        foreach (var route in m_Routes)
        {
            // Matches the exact verb. A route registered with InitRoutes' default verb also
            // accepts the one verb tested here.
            if (route.method == verb || (route.method == StringDecoder.GetString(1409972054) && verb == StringDecoder.GetString(1409971401)))
            {
                // A non-null result both confirms the match and carries the named route parts that
                // ConvertArgs reads first.
                routeArgs = RouteTemplate.MatchRoute(route.routePath, path);
                if (routeArgs != null)
                {
                    return route;
                }
            }
        }
        routeArgs = null;
        return null;
    }

    protected bool IsConnected()
    {
        return m_WebServer != null;
    }


    // Called by derived classes to send a message to the clients
    protected virtual void SendEvent(string key, object value)
    {
        if (messageId == 0)
            throw new System.InvalidOperationException($"Connection ID is not initialized");
        if (m_WebServer == null)
            throw new System.InvalidOperationException(StringDecoder.GetString(1409972104));

        var record = new EventRecord<int, string, object>(messageId, key, value);
        m_WebServer.LogObject(record);
    }


    // Called when the socket disconnects or we otherwise finish
    public Task StartAsync()
    {
        return RunCommandOnMainThread(Startup);
    }

    internal void Startup()
    {
        // The m_bClosed guard means OnClose runs at most once through this path. Failures are
        // logged, not rethrown, so callers awaiting StartAsync or the closing branch never see
        // them.
        if (!m_bClosed)
        {
            m_bClosed = true;
            AppLogger.Log(StringDecoder.GetString(1409972152) + GetType().Name);
            try
            {
                OnClose();
            }
            catch (System.Exception x)
            {
                AppLogger.LogError($"Failed to cleanly close {GetType().Name}", x);
            }
        }
    }

    public virtual void OnEnter()
    {
    }

    // Virtual clean up function
    public virtual void OnClose()
    {
    }

    protected virtual void BeforeRoute()
    {
    }

    protected virtual void AfterRoute()
    {
    }

    void InitRoutes()
    {
        // Already initialized?
        if (m_Routes != null)
            return;

        m_Routes = new List<RouteEntry>();

        // Walks from the runtime type up to, but not including, HttpRouter, so HttpRouter's own
        // methods are never registered as routes.
        for (var type = GetType(); type != typeof(HttpRouter); type = type.BaseType)
        {
            foreach (var m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy))
            {
                var nameAttr = m.GetCustomAttribute<NameAttribute>();
                if (nameAttr != null)
                {
                    var lookupAttr = m.GetCustomAttribute<LookupNameAttribute>();
                    // A method without LookupNameAttribute gets the default verb, which FindRoute
                    // also lets answer one other verb.
                    var verb = lookupAttr == null ? StringDecoder.GetString(1409972054) : lookupAttr.GetName();
                    m_Routes.Add(new RouteEntry()
                    {
                        method = verb,
                        routePath = nameAttr.GetName(),
                        handler = m
                    });
                }
            }
        }
    }

    /// <summary>
    /// Fills the handler's parameters by name: a named part of the route first, then the request's
    /// arguments (text through ConvertStringArg, other JSON values read again as the parameter's
    /// type); a parameter given neither takes its default. No route gives no arguments.
    /// </summary>
    object[] ConvertArgs(RouteEntry route, ExportJob routeArgs, Dictionary<string, object> args)
    {
        if (route == null)
            return null;

        var parameters = route.handler.GetParameters();
        var converted = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
        {
            var p = parameters[i];
            object value;
            // A named route part takes priority over a request argument of the same name.
            if (routeArgs != null && routeArgs.Options.HasKey(p.Name))
            {
                converted[i] = ConvertStringArg(p, routeArgs.Options.Get<string>(p.Name));
            }
            else if (args != null && args.TryGetValue(p.Name, out value) && value != null)
            {
                // Text goes through Convert.ChangeType, so "5" for an int parameter gives 5. Any
                // other JSON value (number, object or list) is formatted back to JSON and parsed
                // as the parameter's type.
                converted[i] = value is string str ? ConvertStringArg(p, str) : Json.Parse(Json.Format(value), p.ParameterType);
            }
            else if (p.HasDefaultValue)
            {
                converted[i] = p.DefaultValue;
            }
            else
            {
                // A missing value-type parameter gets its zero value, for example 0 for int or
                // false for bool; a reference type gets null.
                converted[i] = p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null;
            }
        }
        return converted;
    }

    object ConvertStringArg(ParameterInfo parameterInfo, string value)
    {
        // Relies on Convert.ChangeType, which uses the current culture and throws for text it
        // cannot parse into the target type.
        return Convert.ChangeType(value, parameterInfo.ParameterType);
    }

    sealed class RouteEntry
    {
        public string method;
        public string routePath;
        public MethodInfo handler;
    }


    /// <summary>
    /// Set by Startup; no path in this class sets it back.
    /// </summary>
    bool m_bClosed;
}

/// <summary>
/// An event sent to a client: the id of the endpoint that sends it (RpcMessage's key), the event's
/// name and its data.
/// </summary>
internal sealed class EventRecord<TEndpointId, TKey, TData>(TEndpointId endpointId, TKey key, TData data)
{
    /// <summary>
    /// These JSON names, "epid", "key" and "data", form the shape in which clients receive each
    /// event.
    /// </summary>
    [Json("epid")]
    public TEndpointId EndpointId { get; } = endpointId;

    [Json("key")]
    public TKey Key { get; } = key;

    [Json("data")]
    public TData Data { get; } = data;
}
