/*
 * Serves three commands over the router: /resolve renders a pattern once, /watch renders it and,
 * if it is dynamic, keeps a PatternWatch that re-renders on binding changes and pushes
 * sourceNameChanged events, and /unwatch drops one. Watches live in _watchedSources keyed by an id
 * from _sourceWatcherCounter, and OnClose disposes them all. /watch and /unwatch require a
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Text;

sealed class PatternWatchService : HttpRouter
{
    SystemVariableStore _variables;

    public override void OnClose()
    {
        // Each watch is disposed, so it unsubscribes from the bindings, before the map is cleared
        // and the base closes.
        foreach (var i in _watchedSources)
        {
            i.Value.Dispose();
        }
        _watchedSources.Clear();

        base.OnClose();
    }

    [SwitchToCommandDescriptor]
    [Name("/resolve")]
    object OnResolve(string pattern)
    {
        var module = _variables.GetBindings().Parse(pattern);
        var name = _variables.GetBindings().RenderNodes(module, null);
        bool isValid = Expression2.IsDynamic(module);
        return new ResolvedPair<string, bool>(name, isValid);
    }

    Dictionary<int, PatternWatch> _watchedSources = new Dictionary<int, PatternWatch>();
    int _sourceWatcherCounter = 0;

    [SwitchToCommandDescriptor]
    [Name("/watch")]
    object OnWatch(string pattern)
    {
        if (!IsConnected())
            throw new InvalidOperationException(StringDecoder.GetString(1409971189));

        var module = _variables.GetBindings().Parse(pattern);
        var name = _variables.GetBindings().RenderNodes(module, null);
        bool isValid = Expression2.IsDynamic(module);

        // A non-dynamic pattern is returned with id 0 and nothing is registered; ids for real
        // watches come from a counter that starts at 0.
        int watchId = 0;
        if (isValid)
        {
            watchId = _sourceWatcherCounter++;

            _watchedSources[watchId] = new PatternWatch(this, watchId, module, name);
        }

        return new ResolutionKey<string, bool, int>(name, isValid, watchId);
    }

    [SwitchToCommandDescriptor]
    [Name("/unwatch")]
    object OnUnwatch(int patternId)
    {
        if (!IsConnected())
            throw new InvalidOperationException(StringDecoder.GetString(1409971189));

        PatternWatch ws;
        // An unknown id is ignored and is still answered with a SentinelValue.
        if (_watchedSources.TryGetValue(patternId, out ws))
        {
            ws.Dispose();
            _watchedSources.Remove(patternId);
        }
        return new SentinelValue();
    }

    sealed class PatternWatch : IDisposable
    {
        public PatternWatch(PatternWatchService owner, int watchId, object module, string name)
        {
            _owner = owner;
            _watchId = watchId;
            _moduleExtension = module;
            _currentName = name;
            _resolver = owner._variables.GetBindings();
            // The callback re-renders the pattern and fires _nameChanged only when the rendered
            // name differs from the last one stored.
            _resolver.Subscribe(_moduleExtension, () =>
            {
                string name = _resolver.RenderNodes(_moduleExtension, null);
                if (name != _currentName)
                {
                    _currentName = name;
                    _nameChanged.Fire();
                }
            });
            // Events reach the client through TriggerClientUpdate via the Debouncer built with
            // 0.25, not from the subscription callback directly.
            _nameChanged = new Debouncer(TriggerClientUpdate, 0.25);
        }

        void TriggerClientUpdate()
        {
            if (_moduleExtension != null)
            {
                _owner.SendEvent("sourceNameChanged", new PatternResolution<int, string>(_watchId, _currentName));
            }
        }

        public void Dispose()
        {
            // The null check makes a second Dispose do nothing, and clearing _moduleExtension also
            // stops TriggerClientUpdate from sending.
            if (_moduleExtension != null)
            {
                _nameChanged.Dispose();
                _resolver.Unsubscribe(_moduleExtension, null);
                _moduleExtension = null;
                _resolver = null;
            }
        }

        Expression2 _resolver;
        PatternWatchService _owner;
        int _watchId;
        object _moduleExtension;
        string _currentName;
        Debouncer _nameChanged;
    }

}
