/*
 * Builds the property list for a controller source: a target picker, then the target's own
 * properties, then a filter picker, then the binding point's properties. Explicit order values
 * place the target group ahead of the filter group. With no source the list is empty, and clearing
 * drops both pickers.
 */
using System.Collections.Generic;

internal sealed class ControllerPanel : PropertyListControl
{
    private TargetComboBox _targetComboBox;
    private FilteredItemComboBox _filterComboBox;

    public ControllerPanel()
    {
    }

    protected override IEnumerable<PropertyItem> EnumerateItems()
    {
        if (GetSource() == null)
            yield break;

        // The combo boxes are created once and reused across enumerations; OnCleared clears them so
        // the next enumeration builds them for the new source.
        if (_targetComboBox == null)
            _targetComboBox = new TargetComboBox(GetSource(), ItemKind.Controller);
        yield return new PropertyItem(Localizer.Translate(StringDecoder.GetString(1410065960), null), _targetComboBox, -1000);

        // Target properties are numbered upward from -999, right after the picker at -1000; e.g.
        // three items get -999, -998 and -997.
        int order = -999;
        foreach (var item in GetPropertyItems(GetSource().GetTargetBindable()))
        {
            item.Order = order++;
            yield return item;
        }

        if (_filterComboBox == null)
            _filterComboBox = new FilteredItemComboBox(GetSource(), ItemKind.Controller);
        yield return new PropertyItem(Localizer.Translate(StringDecoder.GetString(1409921959), null), _filterComboBox, -900);

        foreach (var item in GetPropertyItems(GetSource().GetTargetBindingPoint()))
        {
            yield return item;
        }
    }

    protected override IStringResolver CreateTransformer()
    {
        return GetSource()?.GetTargetBindingPoint() as IStringResolver;
    }

    protected override void OnCleared()
    {
        _targetComboBox = null;
        _filterComboBox = null;
        base.OnCleared();
    }
}
