/*
 * Serves HTTP requests through HttpListener, passing each one to the Handler delegate and turning
 * failures into status codes. Start picks the prefixes and records the calling thread's
 * synchronization context and scheduler for handlers to use. It then starts the listener and runs
 * an accept loop on a pool thread that dispatches each request without waiting for it. Stop
 * cancels the shared token, stops the listener so the pending accept fails, and blocks until the
 * loop signals that it has ended. Each request passes through HandleContextGuardedAsync,
 * HandleContextAsync and ProcessRequestAsync in turn, so errors are caught at two levels.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

public sealed class HttpHost
{
    private string prefix;
    private string[] prefixes;
    private HttpListener listener;
    private CancellationTokenSource cancellationSource;
    private ManualResetEventSlim stoppedEvent;
    private SynchronizationContext uiContext;
    private TaskScheduler uiScheduler;

    /// <summary>
    /// Called once per request with this host and the request context; on success, closing the
    /// response is left to the handler, since only the error paths below close it.
    /// </summary>
    public Func<HttpHost, HttpListenerContext, Task> Handler;

    /// <summary>
    /// The url becomes the single prefix; with none, prefixes must be set before Start or the
    /// listener keeps whatever it already has.
    /// </summary>
    public HttpHost(string url = null)
    {
        listener = new HttpListener();
        SetPrefix(url);
    }

    public string GetPrefix()
    {
        return prefix;
    }

    public void SetPrefix(string prefix)
    {
        this.prefix = prefix;
    }

    public string[] GetPrefixes()
    {
        return prefixes;
    }

    public void SetPrefixes(string[] prefixes)
    {
        this.prefixes = prefixes;
    }

    public HttpListener GetListener()
    {
        return listener;
    }

    /// <summary>
    /// Keeps the status text on one line: CR is removed and LF becomes a space, so Bad CR LF input
    /// becomes "Bad input". A null argument throws.
    /// </summary>
    public static string SanitizeStatusText(string err)
    {
        return err.Replace("\r", string.Empty).Replace('\n', ' ');
    }

    public void Start()
    {
        if(listener.IsListening)
        {
            throw new InvalidOperationException("Already listeningٍ");
        }

        // An array of prefixes wins over the single prefix; when neither is set, the listener's
        // existing prefixes stay.
        if (GetPrefixes() != null)
        {
            listener.Prefixes.Clear();
            foreach (var prefix in GetPrefixes())
            {
                listener.Prefixes.Add(prefix);
            }
        }
        else if(GetPrefix() != null)
        {
            listener.Prefixes.Clear();
            listener.Prefixes.Add(GetPrefix());
        }
        cancellationSource = new CancellationTokenSource();
        stoppedEvent = new ManualResetEventSlim();
        CancellationToken cancellationToken = cancellationSource.Token;
        // Taken from the thread calling Start; FromCurrentSynchronizationContext throws when that
        // thread has no synchronization context, so Start must run on such a thread, such as a UI
        // thread.
        SetUiContext(SynchronizationContext.Current);
        SetUiScheduler(TaskScheduler.FromCurrentSynchronizationContext());

        try
        {
            listener.Start();
        }
        catch
        {
            // After Stop the original start error is rethrown to the caller.
            Stop();
            throw;
        }
        _ = Task.Run(async () =>
        {
            try
            {
                while (cancellationToken.IsCancellationRequested == false)
                {
                    HttpListenerContext ctx;

                    try
                    {
                        // Once Stop cancels the token and stops the listener, this await fails and
                        // the filter below turns that failure into a clean exit.
                        ctx = await listener.GetContextAsync().ConfigureAwait(false);
                    }
                    catch(Exception) when(cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }
                    catch(HttpListenerException)
                    {
                        // Other listener errors while still running skip to the next accept.
                        continue;
                    }

                    // Not awaited, so requests run concurrently and a slow handler does not hold
                    // up the next accept. HandleContextGuardedAsync catches every exception.
                    _ = HandleContextGuardedAsync(ctx);
                }
            }
            finally
            {
                // Set however the loop ends, so Stop's Wait returns.
                stoppedEvent.Set();
            }
        });
    }

    private async Task HandleContextGuardedAsync(HttpListenerContext ctx)
    {
        try
        {
            await HandleContextAsync(ctx);
        }
        catch(Exception)
        {
            // The status can no longer be set once the body has started, so the connection is dropped.
            ctx.Response.Abort();
        }
    }

    /// <summary>
    /// Maps failures to responses: an HttpException gives its own status code, one wrapped in a
    /// TargetInvocationException is unwrapped first, and anything else becomes 500 with the message
    /// appended.
    /// </summary>
    private async Task HandleContextAsync(HttpListenerContext ctx)
    {
        try
        {
            await ProcessRequestAsync(ctx);
        }
        catch(HttpException httpExc)
        {
            ctx.Response.StatusCode = httpExc.GetStatusCode();
            ctx.Response.StatusDescription = SanitizeStatusText(httpExc.Message);
            ctx.Response.Close();
        }
        catch(System.Reflection.TargetInvocationException texc)
        {
            // Handlers invoked through reflection have their exceptions wrapped, so the inner
            // exception decides the status.
            if (texc.InnerException is HttpException httpExc)
            {
                ctx.Response.StatusCode = httpExc.GetStatusCode();
                ctx.Response.StatusDescription = SanitizeStatusText(httpExc.Message);
                ctx.Response.Close();
            }
            else
            {
                ctx.Response.StatusCode = 500;
                ctx.Response.StatusDescription = "Internal server error: " + SanitizeStatusText(texc.InnerException.Message);
                ctx.Response.Close();
            }
        }
        catch(Exception exc)
        {
            ctx.Response.StatusCode = 500;
            ctx.Response.StatusDescription = "Internal server error: " + SanitizeStatusText(exc.Message);
            ctx.Response.Close();
        }
    }

    public void Stop()
    {
        if (listener.IsListening == false)
        {
            return;
        }

        // Cancelling before stopping the listener makes the resulting accept failure count as a
        // shutdown, not a retry.
        cancellationSource.Cancel();
        listener.Stop();
        // Blocks until the accept loop has exited; requests already dispatched may still be
        // running.
        stoppedEvent.Wait();
        stoppedEvent.Dispose();
        stoppedEvent = null;
    }

    public CancellationToken GetCancellationToken()
    {
        // Handlers can watch this token to notice Stop; each Start creates a new source.
        return cancellationSource.Token;
    }

    public SynchronizationContext GetUiContext()
    {
        return uiContext;
    }

    public void SetUiContext(SynchronizationContext value)
    {
        uiContext = value;
    }

    public TaskScheduler GetUiScheduler()
    {
        return uiScheduler;
    }

    public void SetUiScheduler(TaskScheduler value)
    {
        uiScheduler = value;
    }

    protected async Task ProcessRequestAsync(HttpListenerContext ctx)
    {
        // With no Handler set, nothing is written to the response here.
        if (Handler != null)
        {
            await Handler(this, ctx);
        }
    }
}
