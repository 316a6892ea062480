/*
 * A JSON-mapped status record in which each field binds to the key named in its attribute. The
 * feature list starts empty rather than null.
 */
using System;
using System.Collections.Generic;
using Topten.JsonKit;

internal sealed class ServerStatus
{
    [Json("ready")]
    public bool IsReady;

    [Json("pid")]
    public int ProcessId;

    [Json("root")]
    public string Root;

    [Json("settingsFolder")]
    public string SettingsFolder;

    [Json("config")]
    public string Config;

    [Json("edition")]
    public string Edition;

    [Json("features")]
    public IReadOnlyList<string> Features = Array.Empty<string>();
}
