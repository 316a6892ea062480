using System;
using Cantabile.Bindings;

/// <summary>
/// Exposes an audio route's gain level as a bindable value.
/// </summary>
internal sealed class GainParameter : RoutableObjectViewModel
{
    public GainParameter(RoutableObject2 item) : base(item)
    {
    }

    /// <summary>
    /// Assumes the wrapped item is always an audio route; any other item type fails this cast.
    /// </summary>
    AudioRouteObject GetAudioRoute()
    {
        return (AudioRouteObject)Item;
    }

    public override string Title
    {
        get { return StringDecoder.GetString(1410072489) + Item.GetName(); }
    }

    [Action("gain", "Gain")]
    BindingHandle GainBinding()
    {
        var binding = new BindingPoint();
        binding.SetPointKind(BindingPointKind.Value);
        binding.SetParameterKind(ParameterValueType.GainLevel);
        binding.ValueSetter = value => GetAudioRoute().SetGainLevel((float)value);
        binding.ValueGetter = () => GetAudioRoute().GetGainLevel();
        // Publishing is tied to the item's change event, and the value is published only when it
        // changed; the reset handler below must remove the same delegate.
        binding.IndexSetter = priority => Item.Changed.AddAction(binding.PublishIfChanged, priority);
        binding.ResetHandler = () => Item.Changed.RemoveAction(binding.PublishIfChanged);
        return binding;
    }
}
