/*
 * Wraps a synchronous action as a command: ExecuteAsync runs it inline, then completes its task.
 */
using System;
using System.Threading.Tasks;

internal sealed class AsyncActionRunner : IAsyncCommand, IEventSource
{
	Action<HttpExchange> action;

	public AsyncActionRunner(Action<HttpExchange> action)
	{
		this.action = action;
	}

	public async Task ExecuteAsync(HttpExchange exchange)
	{
		action(exchange);
	}
}
