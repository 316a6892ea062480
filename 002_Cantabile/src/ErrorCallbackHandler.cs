/*
 * Wraps a synchronous callback as an async error handler, passing it each exchange and exception;
 * exceptions the callback throws come back through the returned task.
 */
using System;
using System.Threading.Tasks;

sealed class ErrorCallbackHandler : IAsyncErrorHandler, IEventSource
{
    Action<HttpExchange, Exception> _fn;
    public ErrorCallbackHandler(Action<HttpExchange, Exception> fn)
    {
        _fn = fn;
    }

    public async Task HandleErrorAsync(HttpExchange exchange, Exception error)
    {
        _fn(exchange, error);
    }
}
