/*
 * Holds product branding, plugin paths for 32-bit and 64-bit processes, help and about links and
 * extra settings, mapped to JSON keys by the Json attribute on each field. The initializers give a
 * new instance its starting values: the three names get built-in text, and both link lists start
 * as empty arrays rather than null.
 */
using System;
using System.Collections.Generic;
using Topten.JsonKit;

internal sealed class ProductInfo
{
    [Json("iconFile")]
    public string IconFile;

    [Json("iconImage")]
    public string IconImage;

    [Json("baseProgId")]
    public string BaseProgId;

    [Json("baseExtension")]
    public string BaseExtension;

    [Json("pluginPath32")]
    public string PluginPath32;

    [Json("pluginPath64")]
    public string PluginPath64;

    [Json("applicationName")]
    public string ApplicationName = "Cantabile 4";

    [Json("editionName")]
    public string EditionName = "Performer";

    [Json("companyName")]
    public string CompanyName = "Other Audio";

    [Json("versionTitle")]
    public string VersionTitle;

    [Json("versionFile")]
    public string VersionFile;

    [Json("defaultSong")]
    public string DefaultSong;

    [Json("welcomeGraphic_dark")]
    public string WelcomeGraphicDark;

    [Json("welcomeGraphic_light")]
    public string WelcomeGraphicLight;

    [Json("licenseHolder")]
    public string LicenseHolder;

    [Json("helpLinksTitle")]
    public string HelpLinksTitle;

    [Json("helpLinks")]
    public LinkItem[] HelpLinks = new LinkItem[0];

    [Json("aboutLinksTitle")]
    public string AboutLinksTitle;

    [Json("aboutLinks")]
    public LinkItem[] AboutLinks = new LinkItem[0];

    [Json("settings")]
    public Dictionary<string, object> Settings;

    [Json("signature")]
    public string SignatureBlob;

    public string GetPluginPath()
    {
        // Picks by the bitness of the running process: a 64-bit process gets PluginPath64 and a
        // 32-bit one gets PluginPath32, with no fallback to the other path when the chosen one is
        // unset.
        return Environment.Is64BitProcess ? PluginPath64 : PluginPath32;
    }

    public string Ports;
}
