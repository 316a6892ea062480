/*
 * A command binding point that calls the supplied callback with its stored loop mode whenever a
 * value arrives, ignoring the value itself. The mode defaults to Auto, is persisted to JSON and
 * edited as a popup. The popup's choices come from LookupValue, which returns the four modes with
 * localized labels.
 */
using System;
using System.Collections.Generic;
using Cantabile.Bindings;
using Cantabile.Core;
using Topten.JsonKit;

internal sealed class LoopModeCommandBinding : BindingPoint, IValueLookup
{
    private Action<LoopMode> _invoke;
    private LoopMode _loopMode;

    public LoopModeCommandBinding(Action<LoopMode> invoke)
    {
        SetPointKind(BindingPointKind.Command);
        _invoke = invoke;
        _loopMode = LoopMode.Auto;
    }

    public override void SetValue(double value)
    {
        _invoke(_loopMode);
    }

    [Json("loopMode")]
    [SourceLine("Loop Mode", 26, Scope = ParameterEditorKind.Popup)]
    private LoopMode LoopMode
    {
        get { return _loopMode; }
        // Change notification is raised after the field is stored, so listeners read the new mode.
        set
        {
            _loopMode = value;
            NotifyChanged();
        }
    }

    public object LookupValue(string key)
    {
        // Only one key is recognised; any other key throws NotSupportedException.
        if (key == StringDecoder.GetString(1410044257))
            return new LoopModeItems(this);
        throw new NotSupportedException();
    }

    private sealed class LoopModeItems : IKeyedItems
    {
        private LoopModeCommandBinding _owner;

        public LoopModeItems(LoopModeCommandBinding owner)
        {
            _owner = owner;
        }

        IEnumerable<object> IKeyedItems.GetItems()
        {
            return new object[] { LoopMode.Auto, LoopMode.Break, LoopMode.LoopOnce, LoopMode.Loop };
        }

        string IKeyedItems.GetItemKey(object item)
        {
            var mode = (LoopMode)item;
            // Each label is a localized format string that receives the mode's integer value as
            // argument 0; a value outside the four listed modes throws.
            switch (mode)
            {
                case LoopMode.Auto:
                    return string.Format(Localizer.Translate(StringDecoder.GetString(1410044191), null), (int)mode);
                case LoopMode.Break:
                    return string.Format(Localizer.Translate(StringDecoder.GetString(1410044207), null), (int)mode);
                case LoopMode.LoopOnce:
                    return string.Format(Localizer.Translate(StringDecoder.GetString(1410044222), null), (int)mode);
                case LoopMode.Loop:
                    return string.Format(Localizer.Translate(StringDecoder.GetString(1410044241), null), (int)mode);
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
