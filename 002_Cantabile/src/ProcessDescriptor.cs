sealed class ProcessDescriptor : TransportBindingBase
{
    public ProcessDescriptor(MediaPlayerRack rack)
        : base(null, null)
    {
        SetEngine(rack);
    }

    public override string Title
    {
        // The fixed title is followed by the media player's name.
        get { return "Raw MIDI data modifier" + Engine.GetName(); }
    }

    public override string DisplayValue
    {
        get { return string.Format(Localizer.Translate(StringDecoder.GetString(1410046811), null), Engine.GetName()); }
    }
}
