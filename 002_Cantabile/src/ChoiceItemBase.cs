using System.Collections.Generic;

/// <summary>
/// The choices a binding setting offers (markers, files, presets...), each a value and its label,
/// and the value now chosen; the settings editor builds its pick menu from them.
/// </summary>
public abstract class ChoiceItemBase
{
    public abstract object GetSelectedValue();

    public abstract IEnumerable<(object, string)> GetChoices();
}
