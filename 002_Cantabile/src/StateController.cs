/*
 * Serves a session's list of states over HTTP routes and reports changes to it as events. Attach
 * binds one session and, when asked to observe, subscribes the Notify methods to its state and
 * name events. Those methods send either the whole list or a small per-change event. The named
 * route methods return the list or the current index, or load a state by index, program number,
 * first, last or adjacent. With no session attached, the getters return null or -1 and the load
 * commands do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

class StateController : HttpRouter
{
    /// <summary>
    /// May be null. Every route checks this before using it.
    /// </summary>
    RackDocument _session;
    bool _observing;

    public StateController()
    {
    }

    public void Attach(RackDocument session, bool observing)
    {
        // Handlers are removed from the old session before the field is overwritten. Otherwise
        // they would stay attached and keep sending events for it.
        if (_session!=null && _observing)
        {
            _session.stateAddedAt.RemoveHandler(NotifyStateAdded);
            _session.stateInsertedAt.RemoveHandler(NotifyStateInserted);
            _session.stateMovedAt.RemoveHandler(NotifyStateMoved);
            _session.stateOrderChanged.RemoveAction(NotifyStateNamesChanged);
            _session.stateRemovedAt.RemoveHandler(NotifyStateRemoved);
            _session.stateHistory.RemoveHandler(NotifyCurrentStateChanged);
            _session.nameChanged.RemoveAction(NotifyNameChanged);
        }

        _session = session;
        _observing = observing;

        // When observing is false, the session is only used for requests and sends no events.
        if (_session!=null && _observing)
        {
            _session.stateAddedAt.AddHandler(NotifyStateAdded, 0);
            _session.stateInsertedAt.AddHandler(NotifyStateInserted, 0);
            _session.stateMovedAt.AddHandler(NotifyStateMoved, 0);
            _session.stateOrderChanged.AddAction(NotifyStateNamesChanged, 0);
            _session.stateRemovedAt.AddHandler(NotifyStateRemoved, 0);
            _session.stateHistory.AddHandler(NotifyCurrentStateChanged, 0);
            _session.nameChanged.AddAction(NotifyNameChanged, 0);
        }
    }

    /// <summary>
    /// Each state is sent as its name, banked program number and colour cast to int. A null state
    /// gives null.
    /// </summary>
    object GetStateInfo(RackState state)
    {
        if (state==null)
            return null;
        return new NamedTriple<string, int, int>(state.GetName(), state.GetBankedProgramNumber(), (int)state.GetColor());
    }

    protected object GetStateList()
    {
        if (_session==null)
            return null;

        // The current index is -1 when there is no current state.
        return new Triple<string, int, IEnumerable<object>>(
            _session.GetDisplayName(),
            _session.GetCurrentState() == null ? -1 : _session.GetStateList().IndexOf(_session.GetCurrentState()),
            _session.GetStateList().Select(x => GetStateInfo(x)));
    }

    protected void NotifyStateList()
    {
        SendEvent("/", GetStateList());
    }

    /// <summary>
    /// The argument is ignored. The index is recomputed from the session's current state.
    /// </summary>
    void NotifyCurrentStateChanged(RackState state)
    {
        SendEvent("/currentState", new ValueBox2<int>(_session.GetStateList().IndexOf(_session.GetCurrentState())));
    }

    void NotifyStateRemoved(int index, RackState state)
    {
        // Sends only the index of the removed state.
        SendEvent(StringDecoder.GetString(1409968918), new ValueBox3<int>(index));
    }

    /// <summary>
    /// A change in order resends the entire list on the root route.
    /// </summary>
    void NotifyStateNamesChanged()
    {
        SendEvent("/", GetStateList());
    }

    void NotifyStateMoved(int from, int to)
    {
        SendEvent(StringDecoder.GetString(1409968932), new Transition<int, int>(from, to));
    }

    void NotifyStateInserted(int index, RackState state)
    {
        // Inserts and adds send the index with the same per-state info used in the full list.
        SendEvent(StringDecoder.GetString(1409968948), new Pair7<int, object>(index, GetStateInfo(state)));
    }

    void NotifyStateAdded(int index, RackState state)
    {
        SendEvent(StringDecoder.GetString(1409968902), new Pair7<int, object>(index, GetStateInfo(state)));
    }

    void NotifyNameChanged()
    {
        // Sends the session's display name.
        SendEvent(StringDecoder.GetString(1409968368), new NamedItem<string>(_session.GetDisplayName()));
    }

    // Get list of all states for a session
    [PlaylistLabel, Name("/")]
    object GetAllStateInfo()
    {
        return GetStateList();
    }

    // Load states
    [SwitchToCommandDescriptor, Name("/loadStateByIndex")]
    void LoadState(int index, bool delayed=false)
    {
        if (_session==null)
            return;

        // An index outside 0..Count-1 is rejected with HTTP 400. With 3 states, index 3 fails. The
        // load is then instant, or delayed when requested.
        if (index<0 || index>=_session.GetStateList().Count)
            throw new HttpException(400, $"Invalid state index {index}. Only {_session.GetStateList().Count} states are availalble");

        // In delayed mode the state loads later, otherwise at once.
        _session.LoadState(_session.GetStateList()[index], delayed ? Cantabile.LoadMode.Delayed : Cantabile.LoadMode.Instant, null);
    }

    // Load by program number
    [SwitchToCommandDescriptor, Name("/loadStateByProgram")]
    void LoadStateByProgram(int pr, bool delayed = false)
    {
        if (_session == null)
            return;

        // Looks the state up by the given number and returns HTTP 400 when none matches.
        var state = _session.FindStateById(pr);
        if (state==null)
            throw new HttpException(400, $"No state found with program number {pr}");

        _session.LoadState(state, delayed ? Cantabile.LoadMode.Delayed : Cantabile.LoadMode.Instant, null);
    }


    // Load first state
    [SwitchToCommandDescriptor, Name("/loadFirstState")]
    void LoadFirstState(bool delayed = false)
    {
        if (_session == null)
            return;

        _session.LoadFirstState(delayed ? Cantabile.LoadMode.Delayed : Cantabile.LoadMode.Instant, null);
    }

    // Load last state
    [SwitchToCommandDescriptor, Name("/loadLastState")]
    void LoadLastState(bool delayed = false)
    {
        if (_session == null)
            return;
        _session.LoadLastState(delayed ? Cantabile.LoadMode.Delayed : Cantabile.LoadMode.Instant, null);
    }

    // Load next state
    [SwitchToCommandDescriptor, Name("/loadNextState")]
    void LoadNextState(int direction = 1, bool delayed = false, bool wrap = false)
    {
        if (_session == null)
            return;

        // Direction defaults to 1. The session decides how wrap and out-of-range moves behave.
        _session.LoadAdjacentState(direction, delayed ? Cantabile.LoadMode.Delayed : Cantabile.LoadMode.Instant, wrap, null);
    }

    // Get current state index
    [PlaylistLabel, Name("/currentState")]
    object GetCurrentStateIndex()
    {
        // Without a session the reply is index -1 with no state info.
        if (_session==null)
            return new Pair7<int, object>(-1, null);

        return new Pair7<int, object>(_session.GetStateList().IndexOf(_session.GetCurrentState()), GetStateInfo(_session.GetCurrentState()));
    }
}
