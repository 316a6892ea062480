/*
 * Reads a JSON settings file from local application data into the new instance and exposes the
 * stored email address and license key. The userIdentity value is not kept in a field. Each get or
 * set passes the instance to ResourceLoader.
 */
using System;
using System.IO;
using Topten.JsonKit;

/// <summary>
/// Manages the main license file
/// </summary>
public sealed class UserSettings
{
    #region KeyStore

    public sealed class Credentials
    {
        [Json("EmailAddress")]
        public string EmailAddress;
        [Json("LicenseKey")]
        public string LicenseKey;
    }

    Credentials credentials = new Credentials();

    #endregion

    public UserSettings()
    {
        // Loading runs at construction, so callers can read values right away.
        Load();
    }

    #region Save/Load

    void Load()
    {
        try
        {
            // Every exception is swallowed, so a missing or unreadable file leaves values at their
            // defaults.
            Json.ParseFileInto(GetFilePath(), this);
        }
        catch
        {
        }
    }

    static string GetFilePath()
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "16337BFC001C48EA8A88D5DDAE8652D2", "8C0E59F1-2F1B-4995-B9A0-83C500DE0DFA.json");
    }
    #endregion

    public string GetEmailAddress()
    {
        return credentials.EmailAddress;
    }
    public string GetLicenseKey()
    {
        return credentials.LicenseKey;
    }

    [Json("userIdentity")]
    public string userIdentity
    {
        // Each access opens a fresh data stream.
        get => (string)ResourceLoader.Instance().anqg(ResourceLoader.OpenDataStream(), "!U&P*ioAtK", new object[] { this });
        set => ResourceLoader.Instance().anpa(ResourceLoader.OpenDataStream(), "<p/Q*ioAs=", new object[] { this, value });
    }
}
