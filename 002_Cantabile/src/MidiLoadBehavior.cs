using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile;
using Cantabile.Bindings;
using Topten.JsonKit;

/// <summary>
/// Binding point that loads something (a song, a state, ...) with a load mode chosen in the
/// binding: a value sent to it asks ActionRequested to load, and the value read from it is what
/// DurationProvider gives for that mode.
/// </summary>
internal class MidiLoadBehavior : BindingPoint, IValueLookup
{
    public Action<LoadMode, double, Func<Action>> ActionRequested;
    public Func<LoadMode, int> DurationProvider;
    LoadMode _mode = LoadMode.Instant;

    [Json("mode")]
    [SourceLine("Mode", 20, Scope = ParameterEditorKind.Popup)]
    public LoadMode Mode
    {
        get => _mode;
        set { _mode = value; NotifyChanged(); }
    }

    public override void SetValue(double value)
    {
        ActionRequested?.Invoke(Mode, value, GetCompletionAction2);
    }

    public override double GetValue()
    {
        if (DurationProvider != null)
            return DurationProvider(Mode);
        return base.GetValue();
    }

    protected Action GetCompletionAction2()
    {
        return GetCompletionAction();
    }

    public virtual object LookupValue(string name)
    {
        if (name == "mode")
            return new ModeChoices(this);
        throw new NotImplementedException();
    }

    sealed class ModeChoices : IKeyedItems
    {
        public ModeChoices(MidiLoadBehavior owner)
        {
            _owner = owner;
        }

        MidiLoadBehavior _owner;

        public IEnumerable<object> GetItems()
        {
            return Enum.GetValues(typeof(LoadMode)).Cast<object>();
        }

        public string GetItemKey(object item)
        {
            return Localizer.Translate(item.ToString(), null);
        }
    }
}
