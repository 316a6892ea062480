using System.Linq;

/// <summary>
/// Provides a mapping object that maps into other mapping objects.
/// </summary>
/// <seealso cref="IKeyLabelMap" />
internal sealed class EntryLookup : IKeyLabelMap
{
    /// <summary>
    /// The mappings.
    /// </summary>
    private System.Collections.Generic.List<IKeyLabelMap> _children = new System.Collections.Generic.List<IKeyLabelMap>();


    /// <summary>
    /// Adds the specified map.
    /// </summary>
    /// <param name="map">The map.</param>
    public void AddChild(IKeyLabelMap map)
    {
        // Duplicates are not checked; the same map added twice is queried twice.
        this._children.Add(map);
    }

    /// <summary>
    /// Removes the specified map.
    /// </summary>
    /// <param name="map">The map.</param>
    public void RemoveChild(IKeyLabelMap map)
    {
        // Removes only the first occurrence when a map was added more than once.
        this._children.Remove(map);
    }

    /// <summary>
    /// Maps the specified key using the first map that handles it.
    /// </summary>
    /// <param name="sampleOffset">The sample offset.</param>
    /// <returns>
    /// A string for the key or null if not handled.
    /// </returns>
    public string GetLabel(long sampleOffset)
    {
        foreach (var i in this._children)
        {
            string result = i.GetLabel(sampleOffset);
            if (result != null)
                return result;
        }

        return null;
    }

    /// <summary>
    /// Gets all the mappings of all maps, ordered by key.
    /// </summary>
    /// <returns>
    /// An enumerator.
    /// </returns>
    public System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<long, string>> GetLabels()
    {
        // All children contribute, so a key found in several maps appears several times; OrderBy
        // is stable, so ties keep child order.
        return this._children.SelectMany(x => x.GetLabels()).OrderBy(a => a.Key);
    }
}
