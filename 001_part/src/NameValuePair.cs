/// <summary>
/// Encapsulates a name and its corresponding value.
/// </summary>
internal sealed class NameValuePair
{
	/// <summary>
	/// The name.
	/// </summary>
	public string Name;
	/// <summary>
	/// The value.
	/// </summary>
	public string Value;

	/// <summary>
	/// Creates a new <see cref="NameValuePair" /> instance.
	/// </summary>
	public NameValuePair(string name, string value)
	{
		// Both values are stored as given without checks, so either may be null or empty.
		this.Name = name;
		this.Value = value;
	}
}
