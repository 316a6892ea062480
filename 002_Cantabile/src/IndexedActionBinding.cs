/*
 * Acts as a command-style binding point that, when triggered, hands its load mode, its stored
 * index and a factory for a completion action to the Invoked callback. The index is saved under
 * the JSON key "index", and each change to it raises a change notification. When ItemsProvider is
 * set, looking up "parameterindex" yields an adapter that edits the index as a choice from the
 * provided items.
 */
using System;
using System.Collections.Generic;
using Cantabile;
using Cantabile.Bindings;
using Topten.JsonKit;

internal sealed class IndexedActionBinding : MidiLoadBehavior, INameHolder
{
    public Action<LoadMode, int, Func<Action>> Invoked;
    private int m_Index;
    public Func<IEnumerable<ValueTuple<object, string>>> ItemsProvider;
    public IndexedActionBinding()
    {
        SetPointKind(BindingPointKind.Command);
    }
    public override void SetValue(double v)
    {
        // The incoming value is ignored; the completion action is built only if the receiver calls
        // the supplied function, and nothing happens when Invoked is null.
        Invoked?.Invoke(Mode, Index, () => CreateCompletionAction());
    }

    [Json("index")]
    [SourceLine("Index", 23, Scope = ParameterEditorKind.IndexOrProgramNumber)]
    public int Index
    {
        get
        {
            return m_Index;
        }
        set
        {
            m_Index = value;
            NotifyChanged();
        }
    }

    string INameHolder.GetName()
    {
        // Names the binding from the displayed index, so with a display offset of 1, index 0 gives
        // "parameter1".
        return $"parameter{m_Index + OneBasedValueFormatter.DisplayOffset}";
    }

    public override object LookupValue(string name)
    {
        if (name == "parameterindex" && ItemsProvider != null)
        {
            return new IndexAdapter(this);
        }
        return base.LookupValue(name);
    }

    private Action CreateCompletionAction()
    {
        return GetCompletionAction2();
    }

    private sealed class IndexAdapter : ChoiceItemBase, IAudioHost
    {
        private IndexedActionBinding m_Parent;
        public IndexAdapter(IndexedActionBinding parent)
        {
            m_Parent = parent;
        }
        public override object GetSelectedValue()
        {
            return m_Parent.Index;
        }
        public void SetIndexValue(object value)
        {
            // Unboxes the chosen value, so it must be a boxed int; storing it goes through Index
            // and therefore raises a change notification.
            m_Parent.Index = (int)value;
        }
        public override IEnumerable<(object, string)> GetChoices()
        {
            return m_Parent.ItemsProvider();
        }
        public ParameterValueType GetValueType()
        {
            return ParameterValueType.Index;
        }
        /// <summary>
        /// An index has choices, not a range (as the parameter hosts' index descriptors).
        /// </summary>
        public Range2 GetRoute()
        {
            throw new NotSupportedException();
        }
    }
}
