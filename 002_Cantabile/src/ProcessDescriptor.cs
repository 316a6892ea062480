sealed class ProcessDescriptor : TransportBindingBase
{
    public ProcessDescriptor(MediaPlayerRack rack)
        : base(null, null)
    {
        SetEngine(rack);
    }

    public override string Title
    {
        // The fixed title is followed by the engine's argument text.
        get { return "Raw MIDI data modifier" + Engine.GetArgsDisplayString(); }
    }

    public override string ConfigurationTextSummary
    {
        get { return string.Format(Localizer.Translate(StringDecoder.GetString(1410046811), null), Engine.GetArgsDisplayString()); }
    }
}
