/*
 * Runs a single HTTP host that, when a feature flag and the Enabled setting allow, mounts routes
 * for the song name, the autosizer, remote asset folders or archives, the songs folder and a
 * remote UI, then listens on the configured prefixes. Start also registers two scheduler
 * callbacks, which Stop3 removes before stopping. Asset paths are kept expanded in memory and
 * saved to JSON relative to the data directory. Prefix routes are refused while the engine is not
 * running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Topten.JsonKit;

public sealed class StaticFileModule : HttpPageHost
{
    /// <summary>
    /// Points at whichever instance was constructed most recently.
    /// </summary>
    public static StaticFileModule Instance;

    public StaticFileModule(AppHost host)
    {
        Instance = this;
        _host = host;
        RegisterRoutes();
    }

    [Json("enabled")]
    public bool Enabled
    {
        get { return _enabled; }
        set { _enabled = value; }
    }

    [Json("prefixes")]
    public string[] Prefixes { get; set; } = { "http://localhost:2665/" };

    public string[] GetAssetPaths()
    {
        return _storedAssetPath;
    }

    public void SetAssetPaths(string[] paths)
    {
        // Null and empty entries are dropped so later route setup sees only real paths.
        _storedAssetPath = paths.Where(x => !string.IsNullOrEmpty(x)).ToArray();
    }

    [Json("assetPath")]
    string[] StoredAssetPath
    {
        // Saved relative and expanded again on load, so the data directory can move.
        get { return DataDirectory.ToRelativePaths(GetAssetPaths())?.ToArray(); }
        set { SetAssetPaths(DataDirectory.ExpandPaths(value)?.ToArray()); }
    }

    public bool IsRunning()
    {
        return _running;
    }

    public void Start()
    {
        // With the flag off, Start does nothing at all, and _running stays unchanged.
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.OnboardApi))
        {
            // _running is set before the Enabled and existing-server checks, so IsRunning can
            // report true while no server was built.
            _running = true;
            if (GetServer() != null)
                return;

            if (!Enabled)
                return;

            _server = new MenuContainer();

            var sessionFactory = CreateSessionFactory();
            sessionFactory.SetEnabled(AppHost.GetInstance().IsEngineRunning());
            _server.AddRoute("get/song/name", sessionFactory);
            _server.AddRoute("post/autosizer", new ImageSizeCache());

            foreach (KeyValuePair<string, string> kp in _host.FindAllByName("remote-assets"))
            {
                string assetPath;
                // Key "media-index" mounts at /remote-assets/, while a key such as "abc" mounts at
                // /remote-assets/abc/remote-assets/.
                if (kp.Key == "media-index")
                    assetPath = "/remote-assets/";
                else
                    assetPath = "/remote-assets/" + kp.Key + "/remote-assets/";

                // A directory is served directly; any other path is opened as a zip archive.
                if (Directory.Exists(kp.Value))
                {
                    _server.Mount(assetPath, new StaticFileHandler(new ProcessedFileSystem(kp.Value)));
                }
                else
                {
                    _server.Mount(assetPath, new StaticFileHandler(new ZipFileProvider(kp.Value)));
                }
            }

            if (Directory.Exists(_host.GetSongsFolder()))
            {
                _server.AddRoute("get", new StaticFileHandler(_host.GetSongsFolder()));
            }
            _server.AddRoute("get/remote-ui", new PdfInfoHandler(_storedAssetPath));

            // The not-found and error handlers are added after every route.
            _server.Add(MenuContainer.NotFound);
            _server.Add(MenuContainer.HandleError);

            try
            {
                // A null or empty Prefixes list falls back to the default localhost prefix.
                StartListening(Prefixes != null && Prefixes.Length > 0 ? Prefixes : new[] { "http://localhost:2665/" }, _server);
            }
            catch(Exception x)
            {
                // A listen failure is logged and reported, but Start still goes on to register
                // both scheduler callbacks.
                var strPrefixes = string.Empty;
                if (Prefixes != null)
                    strPrefixes = string.Format(Localizer.Translate("  ({0})", null), string.Join(", ", Prefixes));

                AppLogger.LogError("Failed to start onboard api server" + strPrefixes, x);
                AppHost.GetInstance().ErrorReported.Invoke(string.Format(Localizer.Translate("Failed to start onboard api server:\n{0}{1}", null), x.Message, strPrefixes));
            }

            AppHost.GetInstance().ManagedScheduler.AddAction(new Action(PollSessions), 0);
            AppHost.GetInstance().UnmanagedScheduler.AddAction(new Action(PollConnections), 0);
        }
    }

    public void Stop3()
    {
        // Cleared before the server check, so IsRunning reports false even when nothing was
        // started.
        _running = false;

        if (GetServer() == null)
            return;

        AppHost.GetInstance().ManagedScheduler.RemoveAction(new Action(PollSessions));
        AppHost.GetInstance().UnmanagedScheduler.RemoveAction(new Action(PollConnections));

        Stop();
    }

    void PollSessions()
    {
        GetSessionFactory().SetEnabled(true);
    }

    void PollConnections()
    {
        CloseConnections();
    }

    internal override void OnRouteMatched(RouteEntry p)
    {
        // Only prefix routes are gated; the engine must be running or the request gets 503.
        if (p.IsPrefix && !AppHost.GetInstance().IsEngineRunning())
        {
            throw new HttpException(HttpStatusCode.ServiceUnavailable, "PE not running");
        }
    }

    bool _running;
    bool _enabled;
    AppHost _host;
    MenuContainer _server;
    string[] _storedAssetPath = new string[0];
}
