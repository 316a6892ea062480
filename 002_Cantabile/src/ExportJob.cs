/// <summary>
/// Holds one export's source, destination and options, all publicly writable.
/// </summary>
internal sealed class ExportJob
{
	public string Source;
	public string Destination;
	public PropertyBag Options = new PropertyBag();
}
