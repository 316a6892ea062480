/*
 * Presents a RoutableObject2 as a LinkConfig for the rack wiring controller. The ends, caption and
 * description are read live from the route, and their setters throw. Spacing and padding write
 * through to the route's wiring insets, while offset and scale live only in this adapter. For
 * RouteConfig routes the constructor subscribes to the endpoint's Changed event, and Detach
 * removes that handler.
 */
using System;

public sealed class ControlAdapter : LinkConfig
{
    RackWiringController _controller;
    RoutableObject2 _route;
    double _offset;
    double _scale;

    public ControlAdapter(RackWiringController controller, RoutableObject2 route)
    {
        _route = route;
        _controller = controller;
        if (_route is RouteConfig config)
        {
            // Only a RouteConfig has an endpoint to watch. Each change asks the controller to
            // refresh this connection's view.
            config.GetEndpoint().Changed.AddAction(OnChanged, 0);
        }
    }

    public void Detach()
    {
        if (_route is RouteConfig config)
        {
            config.GetEndpoint().Changed.RemoveAction(OnChanged);
        }
    }

    void OnChanged()
    {
        _controller.RefreshConnectionView(this);
    }

    public RoutableObject2 GetSource()
    {
        return _route;
    }

    public override string ToString()
    {
        return $"{GetLeft()}{StringDecoder.GetString(1410061836)}{GetCaption()}{StringDecoder.GetString(1409907573)}{GetRight()}{StringDecoder.GetString(1410061836)}{GetDescription()}";
    }

    /// <summary>
    /// The left end is looked up from the route itself through TryGetRoutableView.
    /// </summary>
    public override ItemSource GetLeft()
    {
        return _controller.TryGetRoutableView(_route.GetRoute());
    }

    public override void SetLeft(ItemSource value)
    {
        throw new InvalidOperationException();
    }

    /// <summary>
    /// Returns null when the controller, the route or the target name is missing; otherwise it
    /// looks up the view by target kind and name.
    /// </summary>
    public override ItemSource GetRight()
    {
        if (_controller == null)
            return null;
        if (_route == null)
            return null;
        if (_route.GetTargetName() == null)
            return null;
        return _controller.GetRoutableView(_route.GetTargetKind(), _route.GetTargetName());
    }

    public override void SetRight(ItemSource value)
    {
        throw new InvalidOperationException();
    }

    public override string GetCaption()
    {
        return _route.GetSourcePort();
    }

    public override void SetCaption(string value)
    {
        throw new InvalidOperationException();
    }

    public override string GetDescription()
    {
        return _route.GetTargetPort();
    }

    public override void SetDescription(string value)
    {
        throw new InvalidOperationException();
    }

    /// <summary>
    /// Returns one fixed text for RouteConfig routes and another for every other route.
    /// </summary>
    public override string GetUnit()
    {
        if (!(_route is RouteConfig))
            return StringDecoder.GetString(1409916307);
        return StringDecoder.GetString(1410011599);
    }

    public override void SetUnit(string value)
    {
        throw new InvalidOperationException();
    }

    /// <summary>
    /// Spacing maps to the route's WiringStartInset and padding to its WiringEndInset, so both are
    /// stored on the route.
    /// </summary>
    public override double GetSpacing()
    {
        return _route.WiringStartInset;
    }

    public override void SetSpacing(double value)
    {
        _route.WiringStartInset = value;
    }

    public override double GetPadding()
    {
        return _route.WiringEndInset;
    }

    public override void SetPadding(double value)
    {
        _route.WiringEndInset = value;
    }

    /// <summary>
    /// Offset and scale are kept only in this adapter and start at zero.
    /// </summary>
    public override double GetOffset()
    {
        return _offset;
    }

    public override void SetOffset(double value)
    {
        _offset = value;
    }

    public override double GetScale()
    {
        return _scale;
    }

    public override void SetScale(double value)
    {
        _scale = value;
    }

    public override bool GetEnabled()
    {
        ActivationState status = _route.GetStatus();
        // True (drawn disabled) when the route is inactive or in error, or whenever it is turned off,
        // regardless of status.
        return (status != ActivationState.Active && status != ActivationState.Disabled) || !_route.IsEnabled();
    }

    /// <summary>
    /// Marked only for a RouteConfig whose endpoint reports itself active.
    /// </summary>
    public override bool GetMarked()
    {
        return _route is RouteConfig config && config.GetEndpoint().IsActive();
    }
}
