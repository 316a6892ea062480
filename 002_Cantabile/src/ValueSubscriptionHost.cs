using System.Linq;

internal abstract class ValueSubscriptionHost
{
    private System.Func<int, IHandleSource> valueProvider;
    
    private PerformanceSession session;
    
    private System.Collections.Generic.Dictionary<int, ValueSubscriptionHost.SubscriptionEntry> entries = new System.Collections.Generic.Dictionary<int, ValueSubscriptionHost.SubscriptionEntry>();
    
    public ValueSubscriptionHost()
    {
    }
    
    public System.Func<int, IHandleSource> GetValueProvider()
    {
        return this.valueProvider;
    }
    
    public void SetValueProvider(System.Func<int, IHandleSource> provider)
    {
        this.valueProvider = provider;
    }
    
    /// <summary>
    /// Returns null when no provider is set, leaving the forwarder with no source until a later
    /// Refresh or session start.
    /// </summary>
    protected virtual IHandleSource ResolveSource(int key)
    {
        if ((this.GetValueProvider() != null))
        {
            return this.GetValueProvider().Invoke(key);
        }
        return null;
    }
    
    private void OnSessionStarted()
    {
        foreach (System.Collections.Generic.KeyValuePair<int, ValueSubscriptionHost.SubscriptionEntry> pair in this.entries)
        {
            // Each entry's source is re-resolved on every session start, because a source resolved
            // earlier may no longer match what the provider returns for the key.
            pair.Value.subscriber.SetSource(this.ResolveSource(pair.Key));
            // Activate does nothing if the entry is already active or there is no default
            // registry, so calling it again on each start is harmless.
            pair.Value.Activate();
        }
    }
    
    private void OnSessionStopped()
    {
        foreach (ValueSubscriptionHost.SubscriptionEntry entry in this.entries.Values)
        {
            entry.Deactivate();
        }
    }
    
    private void HookSession(bool hook)
    {
        if ((hook && (this.session == null)))
        {
            // The session may come back null, which is why the two handler registrations use
            // null-conditional access; the host then stays unhooked and the next new key tries
            // again.
            this.session = PerformanceSession.Instance();
            this.session?.PortsActivated.AddAction(new System.Action(this.OnSessionStarted), 0);
            this.session?.PortsDeactivated.AddAction(new System.Action(this.OnSessionStopped), 0);
            return;
        }
        // Unhooking happens only when the last key's entry is removed, so a host with no
        // subscriptions holds no handlers on the session.
        if ((!hook && (this.session != null)))
        {
            this.session.PortsActivated.RemoveAction(new System.Action(this.OnSessionStarted));
            this.session.PortsDeactivated.RemoveAction(new System.Action(this.OnSessionStopped));
            this.session = null;
        }
    }
    
    public object Subscribe(int key, System.Action<MidiMessage> callback)
    {
        ValueSubscriptionHost.Subscription subscription = new ValueSubscriptionHost.Subscription();
        subscription.Key = key;
        subscription.Callback = callback;
        ValueSubscriptionHost.SubscriptionEntry entry;
        // Only the first subscription for a key builds a forwarder and hooks the session; later
        // subscriptions to the same key just join the shared entry's list.
        if ((this.entries.TryGetValue(key, out entry) == false))
        {
            entry = new ValueSubscriptionHost.SubscriptionEntry();
            entry.subscriber = new MessageForwarder();
            entry.subscriber.SetCallback(new System.Action<MidiMessage>(entry.Dispatch));
            entry.subscriber.SetSource(this.ResolveSource(key));
            this.entries.Add(key, entry);
            // Activation runs before the session hook, so if no default registry exists yet the
            // entry stays inactive until the session start handler activates it.
            entry.Activate();
            this.HookSession(true);
        }
        entry.subscriptions.Add(subscription);
        return subscription;
    }
    
    public void Unsubscribe(object token)
    {
        if ((token == null))
        {
            return;
        }

        // The token must be one returned by Subscribe; any other non-null object makes this cast
        // throw.
        ValueSubscriptionHost.Subscription subscription = ((ValueSubscriptionHost.Subscription)(token));
        ValueSubscriptionHost.SubscriptionEntry entry;
        if (this.entries.TryGetValue(subscription.Key, out entry))
        {
            int index = entry.subscriptions.IndexOf(subscription);
            if ((index >= 0))
            {
                entry.subscriptions.RemoveAt(index);
            }
            // The entry is torn down once its list is empty even when the token was not found in
            // it, so a stale token for a still-empty key still clears that entry.
            if ((entry.subscriptions.Count == 0))
            {
                // Deactivate runs before the source and callback are cleared, so the forwarder
                // stops receiving before its targets are detached.
                entry.Deactivate();
                entry.subscriber.SetSource(null);
                entry.subscriber.SetCallback(null);
                this.entries.Remove(subscription.Key);
                if ((this.entries.Count == 0))
                {
                    this.HookSession(false);
                }
            }
        }
    }
    
    public void UnsubscribeCallback(System.Action<MidiMessage> callback)
    {
        // Removes only the first subscription whose callback is equal to the given delegate; if
        // the same delegate was registered more than once, the rest stay. With no match, null is
        // passed on and nothing happens.
        ValueSubscriptionHost.Subscription subscription = this.entries.Values.SelectMany(entry => entry.subscriptions).FirstOrDefault(s => (s.Callback == callback));
        this.Unsubscribe(subscription);
    }

    /// <summary>
    /// Re-resolves the source for a key that is already subscribed; unknown keys are ignored rather
    /// than creating an entry.
    /// </summary>
    public void Refresh(int key)
    {
        if ((this.entries.TryGetValue(key, out ValueSubscriptionHost.SubscriptionEntry entry) == false))
        {
            return;
        }
        entry.subscriber.SetSource(this.ResolveSource(key));
    }
    
    private sealed class SubscriptionEntry
    {
        
        public MessageForwarder subscriber;
        
        public bool isActive;
        
        public System.Collections.Generic.List<ValueSubscriptionHost.Subscription> subscriptions = new System.Collections.Generic.List<ValueSubscriptionHost.Subscription>();
        
        public SubscriptionEntry()
        {
        }
        
        public void Dispatch(MidiMessage message)
        {
            // Walks subscribers from the end so a callback that unsubscribes itself during
            // dispatch removes an item already visited and no later one is skipped.
            for (int i = (this.subscriptions.Count - 1); (i >= 0); i = (i - 1))
            {
                this.subscriptions[i].Callback(message);
            }
        }
        
        public void Activate()
        {
            if (((this.isActive == false) 
                        && (RegisteredListItem.DefaultRegistry != null)))
            {
                this.subscriber.Register();
                this.isActive = true;
            }
        }
        
        public void Deactivate()
        {
            // Unlike Activate, this does not check the active flag, so Unregister is called even
            // on an entry that never registered.
            this.subscriber.Unregister();
            this.isActive = false;
        }
    }
    
    private sealed class Subscription
    {
        
        public int Key;
        
        public System.Action<MidiMessage> Callback;
        
        public Subscription()
        {
        }
    }
}
