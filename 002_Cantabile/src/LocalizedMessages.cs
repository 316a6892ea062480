using Topten.JsonKit;
using Topten.GuiKit;
using Topten.GuiKit.Primitives;

/// <summary>
/// A rack host's bindable block (RackHost2.GetBlock): its title and description each format one
/// encoded template with the host's name.
/// </summary>
internal sealed class LocalizedMessages : MessageBase
{
    public LocalizedMessages( RackHost2 host ) : base( null, null )
    {
        SetChannel( host );
    }

    public override string Title
    {
        get { return string.Format(
StringDecoder.GetString(1409915253), _host.GetName()); }
    }

    public override string DisplayValue
    {
        // Only this text passes its template through Localizer.Translate before formatting.
        get { return string.Format(
            Localizer.Translate(StringDecoder.GetString(1409915303), null), _host.GetName()); }
    }
}
