using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Topten.JsonKit;

/// <summary>
/// The licences of the signed-in user, kept in a file of the user's data folder, and the calls to
/// the licence server that sign in, list and activate them. The server's address is the
/// "serverUrl" setting of that file. Every answer that is not a success throws, so nothing is
/// activated that the server did not activate.
/// </summary>
public sealed class LicenseManager
{
    public static readonly LicenseManager Instance = new LicenseManager();

    [Json("serverUrl")]
    public string ServerUrl = "http://127.0.0.1:47110/";

    [Json("email")]
    string _email;

    [Json("licenses")]
    public List<LicenseRecord> Licenses = new List<LicenseRecord>();

    bool _loaded;

    public static string StorePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppEnvironment.documentsFolderName, "licenses.json");

    public void Load()
    {
        if (File.Exists(StorePath))
            Json.ParseFileInto(StorePath, this);
        _loaded = true;
    }

    public bool IsLoaded()
    {
        return _loaded;
    }

    void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(StorePath));
        Json.WriteFile(StorePath, this);
    }

    public string GetEmailAddress()
    {
        return _email;
    }

    Task<string> Post(string action, Dictionary<string, string> args)
    {
        return ApiClient.PostFormAsync(ServerUrl.TrimEnd('/') + "/" + action, args);
    }

    /// <summary>
    /// Exchanges the account's e-mail and password for its licence key.
    /// </summary>
    public async Task<string> ExchangeCodeAsync(string email, string password)
    {
        return Json.Parse<string>(await Post("key", new Dictionary<string, string> { { "email", email }, { "password", password } }));
    }

    /// <summary>
    /// Signs in with e-mail and licence key; the server answers with the account's licences.
    /// </summary>
    public async Task SendAsync(string email, string key)
    {
        var licenses = Json.Parse<List<LicenseRecord>>(await Post("login", new Dictionary<string, string> { { "email", email }, { "key", key } }));
        _email = email;
        Licenses = licenses;
        Save();
    }

    /// <summary>
    /// Registers a new account (name, e-mail, whether to receive news).
    /// </summary>
    public async Task SaveLicenseAsync(string name, string email, bool optIn)
    {
        var licenses = Json.Parse<List<LicenseRecord>>(await Post("register", new Dictionary<string, string> { { "name", name }, { "email", email }, { "optIn", optIn ? "1" : "0" } }));
        _email = email;
        Licenses = licenses;
        Save();
    }

    /// <summary>
    /// Fetches the account's licences again.
    /// </summary>
    public async Task SyncAsync()
    {
        Licenses = Json.Parse<List<LicenseRecord>>(await Post("licenses", new Dictionary<string, string> { { "email", _email ?? "" } }));
        Save();
    }

    /// <summary>
    /// Activates one of the account's licences on this machine; the activation becomes the
    /// current licence.
    /// </summary>
    public async Task NotifyLicenseAsync(LicenseRecord license)
    {
        var activation = Json.Parse<LicenseInfo>(await Post("activate", new Dictionary<string, string> { { "email", _email ?? "" }, { "id", license.Id.ToString() } }));
        license.Activation = activation;
        Save();
        AppEnvironment.SetCurrentDocument(activation);
    }

    /// <summary>
    /// Asks the server whether a licence is still good; throws when it is not.
    /// </summary>
    public async Task CheckLicenseAsync(LicenseInfo license)
    {
        await Post("check", new Dictionary<string, string> { { "serial", license.Serial ?? "" }, { "token", license.Token ?? "" } });
    }

    /// <summary>
    /// Asks the server whether a licence covers a build released at the given time.
    /// </summary>
    public async Task<bool> IsExpiredAsync(LicenseInfo license, DateTime buildDate)
    {
        return Json.Parse<bool>(await Post("covers", new Dictionary<string, string> {
            { "serial", license.Serial ?? "" }, { "token", license.Token ?? "" }, { "build", UnixTime.ToUnixMilliseconds(buildDate).ToString() } }));
    }

    /// <summary>
    /// Fetches the current licence's activation again (after a renewal, for example).
    /// </summary>
    public async Task RefreshAsync()
    {
        var license = AppEnvironment.GetCurrentDocument();
        if (license == null)
            return;
        var activation = Json.Parse<LicenseInfo>(await Post("refresh", new Dictionary<string, string> { { "serial", license.Serial ?? "" }, { "token", license.Token ?? "" } }));
        AppEnvironment.SetCurrentDocument(activation);
    }
}
