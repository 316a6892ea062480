using System.Collections.Generic;
using System.Linq;

/// <summary>
///     Types with resolvable bindables objects should implement this interface
/// </summary>
public interface IBindableObjectProvider
{

    /// <summary>
    ///     Gets all resolvable bindable objects
    /// </summary>
    IEnumerable<IAliasable> BindableObjects();

    /// <summary>
    ///     Gets a specific bindable object as specified by <paramref name="id" />
    /// </summary>
    /// <param name="id">
    ///     The ID of the requested bindable object
    /// </param>
    IAliasable GetBindableObject (string id)
    {
        // Matches on Title, not an id property, and returns the first match or null when none
        // matches.
        return BindableObjects().FirstOrDefault(o=>o.Title() == id);
    }
}
