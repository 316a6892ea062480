sealed class SessionNode : ParameterHostBase
{
    public SessionNode(PluginHost host)
        : base(null, null)
    {
        SetTarget(host);
        SetExpanded(true);
    }

    /// <summary>
    /// Target is set in the constructor, so Title and DisplayValue read its name on each access.
    /// </summary>
    public override string Title => StringDecoder.GetString(1410072438) + Target.GetName();

    public override string DisplayValue => string.Format(Localizer.Translate(StringDecoder.GetString(1410047170), null), Target.GetName());
}
