internal sealed partial class LookupTableBuilder
{
	/// <summary>
	/// Holds a single boolean as a value-type field.
	/// </summary>
	private struct Flags
	{
		public bool Value;
	}
}
