/// <summary>
/// Lists the property rows for the current source: an action button, a channel selector, a target
/// combo box with the properties of the source's target bindable, and a filtered combo box with the
/// properties of its target binding point. Nothing is listed when there is no source.
/// </summary>
internal sealed class MenuBuilder : PropertyListControl
{
    private TargetComboBox _targetComboBox;

    private FilteredItemComboBox _filteredComboBox;

   protected override System.Collections.Generic.IEnumerable<PropertyListControl.PropertyItem> EnumerateItems()
    {
        if (GetSource() == null)
            yield break;
        // By Order value, the action button comes first at -1001 and the channel selector comes
        // last at 1001.
        yield return new PropertyListControl.PropertyItem(string.Empty, new ActionButton(GetSource()), -1001);
        yield return new PropertyListControl.PropertyItem(Localizer.Translate(StringDecoder.GetString(1409921943), null), new ChannelMaskSelector(GetSource()), 1001);
        // Combo boxes are cached across enumerations and dropped in OnCleared so they are rebuilt
        // for a new source.
        if (this._targetComboBox == null)
        {
            this._targetComboBox = new TargetComboBox(GetSource(), ItemKind.Port);
        }
        yield return new PropertyListControl.PropertyItem(Localizer.Translate(StringDecoder.GetString(1410065960), null), this._targetComboBox, -1000);

        // The bindable's items are renumbered from -999 upward. This places them between the
        // target combo at -1000 and the filtered combo at -900, as long as there are fewer than
        // 100 of them.
        int i = -999;
        foreach (var source in GetPropertyItems(GetSource().GetTargetBindable()))
        {
            source.Order = i++;
            yield return source;
        }

        if (this._filteredComboBox == null)
        {
            this._filteredComboBox = new FilteredItemComboBox(GetSource(), ItemKind.Port);
        }
        yield return new PropertyListControl.PropertyItem(Localizer.Translate(StringDecoder.GetString(1409921959), null), this._filteredComboBox, -900);

        // Binding-point items keep their own Order values.
        foreach (var source in GetPropertyItems(GetSource().GetTargetBindingPoint()))
        {
            yield return source;
        }
    }

    protected override void OnCleared()
    {
        this._targetComboBox = null;
        this._filteredComboBox = null;

        // The combo boxes went with the cleared child views, so the next enumeration creates new
        // ones.
        base.OnCleared();
    }

    protected override IStringResolver CreateTransformer()
    {
        // This is null when there is no source or when the binding point does not implement
        // IStringResolver.
        return this.GetSource()?.GetTargetBindingPoint() as IStringResolver;
    }
}
