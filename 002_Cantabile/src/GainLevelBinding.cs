using Cantabile.Bindings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

sealed class GainLevelBinding : IGainSetter
{
    public GainLevelBinding(Func<IAudioBuffer> GetLiveSource)
    {
        m_GetLiveSource = GetLiveSource;
    }

    // Create a binding point that publishes the current gain level
    public IBindingSource CreateControl()
    {
        var point = new BindingPoint();
        point.SetPointKind(BindingPointKind.Value);
        point.SetParameterKind(ParameterValueType.GainLevel);
        point.ValueGetter = () => m_Level;
        // Every index set registers PublishValue again, so it may be registered more than once.
        // Each Reset removes only one registration.
        point.IndexSetter = (index) =>
        {
            EnqueueAction(point.PublishValue);
        };
        point.ResetHandler = () =>
        {
            DequeueAction(point.PublishValue);
        };
        return point;
    }

    // Start or stop watching the source depending on whether
    // anybody is listening
    public void UpdateTarget()
    {
        // Get the source
        var newSource = m_Actions != null ? m_GetLiveSource() : null;

        // Anything changed?
        if (newSource == m_LiveSource)
            return;

        // Stop listening to old source
        StopSourceChangeWatch();

        m_LiveSource = newSource;

        // Start listening to source
        if (m_LiveSource != null)
        {
            AppHost.GetInstance().tempoTapState.Add(m_LiveSource, this);
        }
    }

    void StopSourceChangeWatch()
    {
        // Anything to do?
        if (m_LiveSource == null)
            return;

        // Stop watching
        AppHost.GetInstance().tempoTapState.RemoveByTarget(this);
        m_LiveSource = null;
        // The published level falls back to 0 once nothing is watched.
        m_Level = 0f;
    }

    // Handle incoming level changes
    void IGainSetter.SetLevel(float level)
    {
        // Update level
        m_Level = level;

        // Notify callbacks
        if (m_Actions == null)
            return;

        // Iterates over a snapshot, so a callback may enqueue or dequeue without breaking the
        // loop.
        foreach (var a in m_Actions.ToArray())
        {
            a();
        }
    }

    // Register a callback action
    void EnqueueAction(Action action)
    {
        if (m_Actions == null)
            m_Actions = new List<Action>();
        m_Actions.Add(action);
        UpdateTarget();
    }

    // Unregister a callback action
    void DequeueAction(Action action)
    {
        if (m_Actions == null)
            return;
        m_Actions.Remove(action);
        if (m_Actions.Count == 0)
        {
            // The list returns to null and not just empty, because UpdateTarget uses null to mean
            // nobody is listening.
            m_Actions = null;
            StopSourceChangeWatch();
        }
    }

    readonly Func<IAudioBuffer> m_GetLiveSource;
    IAudioBuffer m_LiveSource;
    float m_Level;
    List<Action> m_Actions;
}

sealed class ValueSwapAction : UndoableAction<RackDocument>
{
    ConfigurableNode m_node;
    int m_fromIndex;
    int m_toIndex;

    public ValueSwapAction(ConfigurableNode node, int fromIndex, int toIndex)
    {
        SetName(Localizer.Translate(StringDecoder.GetString(1410044392), null));
        m_node = node;
        m_fromIndex = fromIndex;
        m_toIndex = toIndex;
    }

    public override void Redo(RackDocument editable)
    {
        m_node.MoveItem(m_fromIndex, m_toIndex);
    }

    public override void Undo(RackDocument editable)
    {
        // Undo moves the item from m_toIndex back to m_fromIndex, which reverses Redo when
        // MoveItem is a single move.
        m_node.MoveItem(m_toIndex, m_fromIndex);
    }
}
