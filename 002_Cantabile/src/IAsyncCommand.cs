/*
 * A command run asynchronously against an HttpExchange. CanExecute returns true unless an
 * implementer supplies its own.
 */
using System.Threading.Tasks;

interface IAsyncCommand : IEventSource
{
    Task ExecuteAsync(HttpExchange exchange);

    public bool CanExecute()
    {
        return true;
    }
}
