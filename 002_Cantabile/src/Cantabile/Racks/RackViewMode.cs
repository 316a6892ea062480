namespace Cantabile.Racks;

/// <summary>
/// The views a rack is shown in (Count of them, cycled in this order); Any matches each of them.
/// </summary>
public enum RackViewMode
{
    Table,
    Wiring,
    Bindings,
    Count,
    Any,
    View,
    Manual,
}
