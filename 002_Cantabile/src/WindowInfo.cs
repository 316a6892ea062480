/*
 * JSON-serialisable record of a window's state under short keys. FromWindow fills every field from
 * an IPluginDescriptor.
 */
using System;
using System.Linq;
using Topten.JsonKit;

internal sealed class WindowInfo
{
    [JsonAttribute("index")]
    public int Index;

    [JsonAttribute("type")]
    public string Type;

    [JsonAttribute("types")]
    public string[] Types;

    [JsonAttribute("title")]
    public string Title;

    [JsonAttribute("hwnd")]
    public long Hwnd;

    [JsonAttribute("open")]
    public bool IsOpen;

    [JsonAttribute("hidden")]
    public bool IsHidden;

    [JsonAttribute("modal")]
    public bool IsModal;

    [JsonAttribute("active")]
    public bool IsActive;

    [JsonAttribute("enabled")]
    public bool IsEnabled;

    [JsonAttribute("tooltipsEnabled")]
    public bool TooltipsEnabled;

    [JsonAttribute("popup")]
    public bool IsPopup;

    [JsonAttribute("main")]
    public bool IsMain;

    public static WindowInfo FromWindow(IPluginDescriptor window)
    {
        // Each field takes the descriptor member named beside it. Types copies every tag into a
        // new array, and Type reads the first tag, so the descriptor needs at least one tag.
        return new WindowInfo
        {
            Index = window.GetVersion(),
            Type = window.GetTags()[0],
            Types = window.GetTags().ToArray(),
            Title = window.GetVendor(),
            Hwnd = window.GetFileSize(),
            IsOpen = window.IsInstrument(),
            IsHidden = window.IsEffect(),
            IsModal = window.IsBridged(),
            IsActive = window.IsSandboxed(),
            IsEnabled = window.IsMultiOutput(),
            TooltipsEnabled = window.IsFavourite(),
            IsPopup = window.IsHiddenPlugin(),
            IsMain = window.IsLoaded()
        };
    }
}
