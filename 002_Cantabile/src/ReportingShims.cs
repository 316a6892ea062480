namespace Cantabile.ReportingShims
{
    /// <summary>
    /// The rack a printable report is made from, as the report template's root object. What the
    /// template reads of it is not shown by any caller, so it holds only the rack.
    /// </summary>
    internal sealed class RackBaseShim
    {
        readonly RackDocument _rack;

        public RackBaseShim(RackDocument rack)
        {
            _rack = rack;
        }
    }
}
