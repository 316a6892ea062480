using Topten.JsonKit;
using Topten.GuiKit;
using Topten.GuiKit.Primitives;

/// <summary>
/// Supplies two message texts, each formatting one encoded template with Locale.lsk().
/// </summary>
internal sealed class LocalizedMessages : MessageBase
{
    public LocalizedMessages( RackHost2 host ) : base( null, null )
    {
        ahab( host );
    }

    public override string FormattedMessage()
    {
        return string.Format(
StringDecoder.GetString(1409915253), Locale.lsk());
    }

    public override string GetUpgradeResponseUpgradeMessage()
    {
        // Only this text passes its template through Localizer.Translate before formatting.
        return string.Format(
            Localizer.Translate(StringDecoder.GetString(1409915303), null), Locale.lsk());
    }
}
