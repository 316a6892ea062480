/*
 * Wraps one HttpListener request and response pair for routing and replying. Path starts as the
 * request's local path and is rewritten by ApplyRoute, while OriginalPath keeps the first value.
 * SaveState and RestoreState snapshot Path and RouteVariables so a caller can roll back a routing
 * attempt. The Write, WriteAsync and Redirect methods finish the response through Close2, which
 * marks the exchange closed.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Net;
using System.Collections.Specialized;
using System.Web;

public sealed class HttpExchange
{
	public HttpExchange(HttpHost server, HttpListenerContext httpContext)
	{
		SetOwner(server);
		SetContext(httpContext);

		this.Path = httpContext.Request.Url.LocalPath;
		this.OriginalPath = httpContext.Request.Url.LocalPath;
		this.QueryParameters = HttpUtility.ParseQueryString(httpContext.Request.Url.Query);
	}

	private HttpHost owner;
	private HttpListenerContext context;
	private bool closed;

	public Exception Error;

	public string Path;
	public string OriginalPath;

	public NameValueCollection QueryParameters;

	public PropertyBag Variables = new PropertyBag();
	public PropertyBag RouteVariables = new PropertyBag();

	public HttpHost GetOwner()
	{
		return owner;
	}

	private void SetOwner(HttpHost value)
	{
		owner = value;
	}

	public HttpListenerContext GetContext()
	{
		return context;
	}

	private void SetContext(HttpListenerContext value)
	{
		context = value;
	}

	public HttpListenerResponse GetResponse()
	{
		return GetContext().Response;
	}

	public HttpListenerRequest GetRequest()
	{
		return GetContext().Request;
	}

	/// <summary>
	/// The snapshot holds the current RouteVariables object itself, not a copy. ApplyRoute merges
	/// into a newly built bag rather than the saved one, so a restore brings back the earlier bag.
	/// </summary>
	internal object SaveState()
	{
		return new ExchangeState
		{
			RouteVariables = this.RouteVariables,
			Path = this.Path,
		};
	}

	internal void RestoreState(object cookie)
	{
		var state = (ExchangeState)cookie;
		RouteVariables = state.RouteVariables;
		Path = state.Path;
	}

	/// <summary>
	/// Returns false and changes nothing when the route does not match Path. On a match, any
	/// options are merged into a fresh bag built from the current variables, and Path becomes the
	/// match's destination for the next route to see.
	/// </summary>
	public bool ApplyRoute(string route)
	{
		var match = RouteTemplate.MatchRoute(route, Path);
		if (match == null)
			return false;

		if (!match.Options.IsEmpty())
		{
			RouteVariables = new PropertyBag(RouteVariables);
			RouteVariables.MergeFrom(match.Options);
		}

		Path = match.Destination;
		return true;
	}

	public bool IsRootPath()
	{
		return string.IsNullOrEmpty(Path) || Path == StringDecoder.GetString(1410052225);
	}

	public void Write(byte[] data, string contentType)
	{
		// Status, type and length have to be set before the body is written, because the headers
		// go out with the first bytes. The response is then closed, so each exchange takes a
		// single write.
		GetResponse().StatusCode = 200;
		GetResponse().ContentType = contentType;
		GetResponse().ContentLength64 = data.Length;
		GetResponse().OutputStream.Write(data, 0, data.Length);
		Close2();
	}

	public async Task WriteAsync(byte[] data, string contentType)
	{
		GetResponse().StatusCode = 200;
		GetResponse().ContentType = contentType;
		GetResponse().ContentLength64 = data.Length;
		await GetResponse().OutputStream.WriteAsync(data, 0, data.Length);
		Close2();
	}

	public void Write(string text, string contentType, Encoding encoding)
	{
		GetResponse().ContentEncoding = encoding;
		Write(encoding.GetBytes(text), contentType);
	}

	public Task WriteAsync(string text, string contentType, Encoding encoding)
	{
		GetResponse().ContentEncoding = encoding;
		return WriteAsync(encoding.GetBytes(text), contentType);
	}

	public void Write(string text, string contentType)
	{
		Write(text, contentType, Encoding.UTF8);
	}

	public Task WriteAsync(string text, string contentType)
	{
		return WriteAsync(text, contentType, Encoding.UTF8);
	}

	/// <summary>
	/// Redirect the current context to a new URL
	/// </summary>
	/// <param name="path">The target URL</param>
	public void Redirect(string path, bool appendRequestQuery)
	{
		if (IsClosed())
			throw new InvalidOperationException("Can't send status code response after response has been sent");

		// Example: path "/a?x=1" with request query "?y=2" gives "/a?x=1&y=2", and path "/a" gives
		// "/a?y=2".
		if (appendRequestQuery && !string.IsNullOrEmpty(GetRequest().Url.Query))
			path = path + (path.Contains("?") ? "&" + GetRequest().Url.Query.Substring(1) : GetRequest().Url.Query);

		this.Error = null;
		GetResponse().RedirectLocation = path;
		GetResponse().StatusCode = 301;
		GetResponse().StatusDescription = "Moved Permanently";
		Close2();
	}

	public bool IsClosed()
	{
		return closed;
	}

	/// <summary>
	/// Indicates that a response has been sent to the client.
	/// </summary>
	public void Close2()
	{
		// The flag is set before closing, so IsClosed reports true even if Close throws.
		closed = true;
		GetResponse().Close();
	}

	private sealed class ExchangeState
	{
		public PropertyBag RouteVariables;
		public string Path;
	}
}
