/*
 * A binding panel that points its host at the app's master rack, once on construction and again
 * each time recordingSongChanged fires.
 */
using System;

internal sealed class SourceChangeWatcher : BindingPanelBase
{
    private AppHost _host;

    public SourceChangeWatcher(AppHost host) : base(StringDecoder.GetString(1410071624), StringDecoder.GetString(1410066068))
    {
        _host = host;
        _host.recordingSongChanged.AddAction(new Action(OnSourceChanged), 0);
        SetHost(_host.GetMasterRack());
    }

    void OnSourceChanged()
    {
        SetHost(_host.GetMasterRack());
    }
}
