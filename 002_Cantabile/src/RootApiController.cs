/*
 * Routes two HTTP paths: the root, which returns null, and /availableCommands, which returns the
 * registered command ids as an array.
 */
using System.Linq;

internal sealed class RootApiController : HttpRouter
{
    public RootApiController()
    {
    }

    public override void OnEnter()
    {
        base.OnEnter();
    }

    public override void OnClose()
    {
        base.OnClose();
    }

    [PlaylistLabel]
    [Name("/")]
    private object GetRoot()
    {
        return null;
    }

    [PlaylistLabel]
    [Name("/availableCommands")]
    private object GetAvailableCommands()
    {
        // ToArray takes a snapshot of the ids at request time.
        return CommandNames.GetInstance().GetCommandIds().ToArray();
    }
}
