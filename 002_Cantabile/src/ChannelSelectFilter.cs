// Moved out of ValueSpec.cs so that it builds before the rest of that file.

internal sealed class ChannelSelectFilter : FilterItemBase
{
    private uint sourceChannels;
    
    public ChannelSelectFilter() : 
            base(Cantabile.Core.MidiFilterItemType.ChannelSelect)
    {
        // Starts with a channel mask of 1 rather than 0; 0 gets its own description below.
        this.SourceChannels = 1U;
    }
    
    [Topten.JsonKit.Json("sourceChannels")]
    public uint SourceChannels
    {
        get
        {
            return this.sourceChannels;
        }
        set
        {
            // The assignment happens inside the call, so the field is updated before notification
            // id 28 is raised.
            this.SetAndNotify(28, this.sourceChannels = value);
        }
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public override string UIText()
    {
        // An empty mask has its own translated text instead of an empty channel list.
        if ((this.sourceChannels == 0U))
        {
            return Localizer.Translate(StringDecoder.GetString(1410038666), null);
        }
        return string.Format(Localizer.Translate(StringDecoder.GetString(1410038703), null), FilterItemBase.FormatUnits(this.sourceChannels));
    }
}
