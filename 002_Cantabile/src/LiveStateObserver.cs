/// <summary>
/// Keeps the current song attached while routing and pushes an event with the state list whenever
/// the song changes.
/// </summary>
internal sealed class LiveStateObserver : StateController
{
    public LiveStateObserver()
    {
    }

    public override void OnEnter()
    {
        // Subscribe before attaching so a song change in between is not missed; OnClose undoes
        // both in reverse order.
        AppHost.GetInstance().songChangedHandler.AddHandler(OnSongChanged, 0);
        Attach(AppHost.GetInstance().GetCurrentSong(), true);
        base.OnEnter();
    }

    public override void OnClose()
    {
        Attach(null, false);
        AppHost.GetInstance().songChangedHandler.RemoveHandler(OnSongChanged);
        base.OnClose();
    }

    private void OnSongChanged(Song song)
    {
        Attach(AppHost.GetInstance().GetCurrentSong(), true);
        SendEvent(StringDecoder.GetString(1409969152), GetStateList());
    }

    /// <summary>
    /// Each request attaches the current song only for the length of the route and detaches
    /// afterwards.
    /// </summary>
    protected override void BeforeRoute()
    {
        Attach(AppHost.GetInstance().GetCurrentSong(), false);
    }

    protected override void AfterRoute()
    {
        Attach(null, false);
    }
}
