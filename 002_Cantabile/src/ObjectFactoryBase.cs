using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// Sessions register through AddConnection and RemoveConnection, and new sessions are refused while
/// connections are disabled.
/// </summary>
public abstract class ObjectFactoryBase : IAsyncCommand, IEventSource
{
    /// <summary>
    /// Create a new web socket instance
    /// </summary>
    /// <returns>The web socket instance</returns>
    protected abstract WebSocketSession CreateConnection();

    int _webSocketBufferSize = 4096;

    List<WebSocketSession> _connectedClients = [];

    // Whether clients are allowed
    bool _websocketAllowConnect = true;


    /// <summary>
    /// Get the web socket buffer size
    /// </summary>
    /// <returns>The buffer size for web socket communication</returns>
    public int GetBufferSize()
    {
        return _webSocketBufferSize;
    }

    /// <summary>
    /// Set the web socket buffer size
    /// </summary>
    /// <param name="value">The new buffer size</param>
    public void SetBufferSize(int value)
    {
        _webSocketBufferSize = value;
    }

    /// <summary>
    /// Gets whether new client web socket connections are allowed
    /// </summary>
    /// <returns><c>true</c> if new connections are allowed; otherwise <c>false</c></returns>
    public bool IsEnabled()
    {
        return _websocketAllowConnect;
    }

    /// <summary>
    /// Sets whether web socket clients are allowed to connect
    /// </summary>
    /// <param name="value"><c>true</c> to allow connections; <c>false</c> to disallow</param>
    public void SetEnabled(bool value)
    {
        _websocketAllowConnect = value;

        // Disabling also closes sessions that are already open. Re-enabling only allows new
        // requests and restores nothing.
        if (!_websocketAllowConnect)
        {
            DisconnectWebSockClients();
        }
    }

    /// <summary>
    /// Mirrors the enabled flag, so the command can run only while new connections are allowed.
    /// </summary>
    bool IAsyncCommand.CanExecute()
    {
        return _websocketAllowConnect;
    }

    /// <summary>
    /// Get a list of all currently connected clients
    /// </summary>
    public List<WebSocketSession> GetConnections()
    {
        lock (_connectedClients)
        {
            // Returns a copy, so callers can loop over it after the lock is released while the
            // live list changes.
            return [.. _connectedClients];
        }
    }

    /// <summary>
    /// Disconnect all web socket clients
    /// </summary>
    void DisconnectWebSockClients()
    {
        // Loops over the snapshot, so any change to the live list during Close does not affect
        // this loop.
        foreach (var client in GetConnections())
        {
            client.Close();
        }
    }

    internal void AddConnection(WebSocketSession client)
    {
        // Uses the same lock as GetConnections and RemoveConnection.
        lock (_connectedClients)
        {
            _connectedClients.Add(client);
        }
    }

    internal void RemoveConnection(WebSocketSession client)
    {
        lock (_connectedClients)
        {
            _connectedClients.Remove(client);
        }
    }

    /// <summary>
    /// Handles web socket requests
    /// </summary>
    /// <param name="ctx">The http context</param>
    public async Task ExecuteAsync(HttpExchange ctx)
    {
        // Check connection allowed
        if (!ctx.GetRequest().IsWebSocketRequest)
        {
            throw new HttpException(400, "Not a websocket request");
        }

        // Checked after the upgrade check, so a non-websocket request reports that error even
        // while connections are disabled.
        if (!_websocketAllowConnect)
        {
            throw new HttpException(400, "Web socket clients disabled");
        }

        // Create web socket context
        var wsContext = CreateConnection();

        // Connect it
        wsContext.Initialize(this, ctx);

        // Wait until connection closes
        await wsContext.RunAsync();
    }
}
