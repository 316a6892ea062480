using System;

public sealed class NamedItem3 : INamedNode
{
    [Topten.JsonKit.Json("name")]
    public string Name { get; set; }
}
