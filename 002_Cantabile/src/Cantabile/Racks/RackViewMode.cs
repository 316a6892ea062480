namespace Cantabile.Racks;

/// <summary>
/// The views a rack is shown in (Count of them, cycled in this order); Any matches each of them.
/// View and Manual name the table and the routing diagram where a rack is revealed
/// (SplitRackView.ShowRackView, as GetOrCreateRackTab picks them by IsRoutingDiagramView).
/// </summary>
public enum RackViewMode
{
    Table,
    Wiring,
    Bindings,
    Count,
    Any,
    View = Table,
    Manual = Wiring,
}
