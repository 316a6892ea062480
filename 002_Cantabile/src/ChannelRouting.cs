/// <summary>
/// Builds the property rows for the current source, and yields nothing when there is no source.
/// When the source offers more than one compatible type, a type combo box comes first, filled with
/// those types and passed -1000. The box is created once and reused on later calls. The rows built
/// from the source's mapper follow it. That same mapper serves as the transformer when it
/// implements IStringResolver.
/// </summary>
public sealed class ChannelRouting : PropertyListControl
{
    private TypeComboBox typeComboBox;
    public ChannelRouting()
    {
    }
    protected override System.Collections.Generic.IEnumerable<PropertyListControl.PropertyItem> EnumerateItems()
    {
        if (this.GetSource() != null)
        {
            if (this.GetSource().GetCompatibleTypes().Length > 1)
            {
                if (this.typeComboBox == null)
                {
                    this.typeComboBox = new TypeComboBox();
                }
                this.typeComboBox.SetItems(this.GetSource(), this.GetSource().GetCompatibleTypes());
                yield return new PropertyListControl.PropertyItem(Localizer.Translate(StringDecoder.GetString(1409962349), null), this.typeComboBox, -1000);
            }
            foreach (PropertyListControl.PropertyItem item in this.GetPropertyItems(this.GetSource().GetMapper()))
            {
                yield return item;
            }
        }
        yield break;
    }
    protected override IStringResolver CreateTransformer()
    {
        return this.GetSource()?.GetMapper() as IStringResolver;
    }
    protected override void OnCleared()
    {
        base.OnCleared();
    }
}
