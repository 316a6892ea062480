/// <summary>
/// An object whose property list hides some properties: DisplayProperty says whether the property
/// with the given JSON key is shown.
/// </summary>
interface FilterHost
{
    bool DisplayProperty(string propertyName);
}
