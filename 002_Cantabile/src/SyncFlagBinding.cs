/*
 * Serves HTTP routes that report application details and busy state. While entered, it relays each
 * busy change as an event, and its root route "/" returns product, version, numbering, busy and
 * color information.
 */
using System;
using System.Linq;

internal sealed class SyncFlagBinding : HttpRouter
{
    public SyncFlagBinding() { }
    public override void OnEnter()
    {
        BusyIndicator.AddBusyListener(OnBusyChanged);
        base.OnEnter();
    }
    public override void OnClose()
    {
        BusyIndicator.RemoveBusyListener(OnBusyChanged);
        base.OnClose();
    }
    protected override void BeforeRoute()
    {
    }
    protected override void AfterRoute()
    {
    }
    private void OnBusyChanged(bool obj)
    {
        // The flag passed in is ignored; the event carries the value read fresh from IsBusy.
        SendEvent(StringDecoder.GetString(1409973546), new { busy = BusyIndicator.IsBusy() });
    }
    [PlaylistLabel]
    [Name("/")]
    private object GetInfo()
    {
        // The build field uses int.Parse, so a non-numeric build number throws FormatException;
        // colors pairs the faded and normal RGBA strings for scheme indices 0 to 14.
        return new
        {
            product = StringDecoder.GetString(1410044505),
            vendor = StringDecoder.GetString(1410044483),
            version = AppEnvironment.GetFullVersion(),
            shortVersion = AppEnvironment.GetMajorMinorVersion(),
            edition = AppEnvironment.GetEditionName(),
            build = int.Parse(AppEnvironment.GetBuildNumber()),
            busy = BusyIndicator.IsBusy(),
            displayOffset = OneBasedValueFormatter.DisplayOffset,
            numberFormat = ProgramNumbers.NumberFormat.ToString(),
            colors = Enumerable.ToArray<Pair2<string, string>>(Enumerable.Select<int, Pair2<string, string>>(Enumerable.Range(0, 15), i => new Pair2<string, string>(ColorScheme.fadedColors[i].ToRGBAString(), ColorScheme.colors[i].ToRGBAString())))
        };
    }
}
