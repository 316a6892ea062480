/// <summary>
/// Routes HTTP paths to engine control. The / path returns whether the engine is running, wrapped
/// in a ValueHolder. /start, /stop and /restart call the matching engine or host method, and
/// /startStop toggles based on the current running state.
/// </summary>
sealed class ServiceController : HttpRouter
{
    public ServiceController()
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
    private object GetStatus()
    {
        return new ValueHolder<bool>(AppHost.GetInstance().GetEngine().IsRunning());
    }

    [SwitchToCommandDescriptor]
    [Name("/start")]
    private void Start()
    {
        AppHost.GetInstance().GetEngine().Start();
    }

    [SwitchToCommandDescriptor]
    [Name("/stop")]
    private void Stop()
    {
        AppHost.GetInstance().GetEngine().Stop();
    }

    [SwitchToCommandDescriptor]
    [Name("/restart")]
    private void Restart()
    {
        AppHost.GetInstance().RestartEngine();
    }

    [SwitchToCommandDescriptor]
    [Name("/startStop")]
    private void StartStop()
    {
        // A running engine is stopped and the method returns early; otherwise the engine is
        // started.
        if (AppHost.GetInstance().GetEngine().IsRunning())
        {
            AppHost.GetInstance().GetEngine().Stop();
            return;
        }
        AppHost.GetInstance().GetEngine().Start();
    }
}
