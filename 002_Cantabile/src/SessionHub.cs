/*
 * Handles JSON RPC messages arriving as WebSocket text: each is parsed, routed to an HttpRouter,
 * and its result or error handed to LogObject. A router is either looked up by endpoint id among
 * those this session keeps, or built from the host's route table by endpoint name. One method
 * constant registers the new router after it runs, and another removes it. The host registers the
 * session on construction and unregisters it when the session stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Topten.JsonKit;

internal sealed class SessionHub : WebSocketSession
{
	private readonly HttpPageHost _host;
	private int _nextId = 1;
	/// <summary>
	/// Keyed by endpoint id and guarded by locking on the dictionary itself.
	/// </summary>
	private Dictionary<int, HttpRouter> _routers = new Dictionary<int, HttpRouter>();

	public SessionHub(HttpPageHost host)
	{
		_host = host;
		_host.RegisterConnection(this);
	}

	protected override async Task OnStoppedAsync()
	{
		_host.UnregisterConnection(this);
		// Iterates a snapshot, so awaiting each router happens outside the lock.
		foreach (HttpRouter router in GetRouters())
		{
			await router.StartAsync();
		}
		lock (_routers)
		{
			_routers.Clear();
		}
	}

	internal void CloseAll()
	{
		foreach (HttpRouter router in GetRouters())
		{
			router.Startup();
		}
	}

	private HttpRouter[] GetRouters()
	{
		lock (_routers)
		{
			// The copy lets callers loop without holding the lock while routers change the map.
			return _routers.Values.ToArray();
		}
	}

	private async Task<object> ProcessRequestAsync(RpcMessage message)
	{
		if (string.IsNullOrEmpty(message.Method))
		{
			throw new HttpException(400, StringDecoder.GetString(1409968799));
		}
		message.Method = message.Method.ToUpperInvariant();

		HttpRouter router;
		if (message.EndpointId != 0)
		{
			bool found;
			lock (_routers)
			{
				found = _routers.TryGetValue(message.EndpointId, out router);
			}
			if (!found)
			{
				throw new HttpException(400, $"{StringDecoder.GetString(1409968836)}{message.EndpointId}{StringDecoder.GetString(1410068699)}");
			}
			// With an endpoint id, the method that would register a router is refused, since a
			// router already exists for that id.
			if (message.Method == StringDecoder.GetString(1409971401))
			{
				throw new HttpException(400, StringDecoder.GetString(1409968876));
			}
		}
		else
		{
			if (string.IsNullOrEmpty(message.Endpoint))
			{
				throw new HttpException(400, StringDecoder.GetString(1409969473));
			}
			// Without an endpoint id there is no stored router to remove, so the removing method
			// is refused.
			if (message.Method == StringDecoder.GetString(1409971389))
			{
				throw new HttpException(400, StringDecoder.GetString(1409969541));
			}
			HttpPageHost.RouteEntry route;
			ExportJob job = _host.FindRoute(message.Endpoint, out route);
			if (job == null)
			{
				throw new HttpException(404, StringDecoder.GetString(1409969621) + message.Endpoint + StringDecoder.GetString(1410061592));
			}
			// A fresh router per request is made from the route's page type with its parameterless
			// constructor, then initialized before use.
			router = (HttpRouter)Activator.CreateInstance(route.PageType);
			router.Initialize(_host, this, job);
			message.Endpoint = job.Destination;
		}

		object result = await router.RunWebCommand(message);

		string method = message.Method;
		if (method == StringDecoder.GetString(1409971401))
		{
			// The router is stored only after RunWebCommand returns, so a failing open leaves
			// nothing registered.
			var envelope = new StatusEnvelope<int, string, int, int, object>(200, StringDecoder.GetString(1410052466), message.RequestId, router.messageId, result);
			lock (_routers)
			{
				// Dictionary.Add throws on a duplicate id, which the general handler turns into a
				// 500.
				_routers.Add(envelope.EndpointId, router);
			}
			return envelope;
		}
		if (method == StringDecoder.GetString(1409971389))
		{
			lock (_routers)
			{
				_routers.Remove(message.EndpointId);
			}
		}
		return new ApiResponse<int, string, int, object>(200, StringDecoder.GetString(1410052466), message.RequestId, result);
	}

	internal int NextId()
	{
		// Post-increment: the first call returns 1.
		return _nextId++;
	}

	private void SendError(int requestId, int status, string text)
	{
		// With a request id the error carries it in a StatusRecord; otherwise a StatusPair with
		// status and text only.
		if (requestId != 0)
		{
			ObjectLogExtensions.LogObject(this, new StatusRecord<int, int, string>(requestId, status, HttpHost.SanitizeStatusText(text)));
			return;
		}
		ObjectLogExtensions.LogObject(this, new StatusPair<int, string>(status, HttpHost.SanitizeStatusText(text)));
	}

	protected override async Task OnTextReceivedAsync(string text)
	{
		RpcMessage message = null;
		try
		{
			message = Json.Parse<RpcMessage>(text, JsonOptions.None);
			object result = await ProcessRequestAsync(message);
			// A zero request id gets no reply on success.
			if (message.RequestId != 0)
			{
				ObjectLogExtensions.LogObject(this, result);
			}
		}
		catch (HttpException ex)
		{
			// If parsing failed, message is still null and the error is sent without an id.
			SendError(message == null ? 0 : message.RequestId, ex.GetStatusCode(), ex.Message);
		}
		catch (TargetInvocationException ex)
		{
			// Reflection wraps thrown exceptions; an inner HttpException keeps its status,
			// anything else becomes 500.
			Exception inner = ex.InnerException;
			HttpException httpEx = ex.InnerException as HttpException;
			if (httpEx != null)
			{
				SendError(message == null ? 0 : message.RequestId, httpEx.GetStatusCode(), httpEx.Message);
			}
			else
			{
				SendError(message == null ? 0 : message.RequestId, 500, StringDecoder.GetString(1409968738) + inner.Message);
			}
		}
		catch (Exception ex)
		{
			AppLogger.LogError(StringDecoder.GetString(1409968771), ex);
			SendError(message == null ? 0 : message.RequestId, 500, StringDecoder.GetString(1409968738) + ex.Message);
		}
	}
}
