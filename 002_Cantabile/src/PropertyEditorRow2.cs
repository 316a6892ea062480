/*
 * Horizontal row that edits one property of an object through reflection. Each text change writes
 * the parsed value to the property. The button opens a value dialog and puts the confirmed result
 * into the field.
 */
using System.Reflection;
using Topten.GuiKit;

public sealed class PropertyEditorRow2 : LinearLayout, IOptionBound
{
	private bool updating;

	private object target;

	private PropertyInfo property;

	private SourceLineAttribute attribute;

	private ParsedTextField valueField;

	private Button editButton;

	public PropertyEditorRow2(object obj, PropertyInfo prop, SourceLineAttribute project)
		: base(Orientation.Horizontal)
	{
		target = obj;
		property = prop;
		attribute = project;
		base.Spacing = 5.0;
		ParsedTextField textField = new ParsedTextField();
		textField.TextChanged = delegate
		{
			// The updating flag stops re-entry: a write to the property is skipped while Refresh
			// is filling the field, and the reverse.
			if (!updating)
			{
				updating = true;
				property.SetValue(target, valueField.GetParsedValue());
				updating = false;
			}
		};
		textField.Width = AutoSize.FillParent;
		valueField = textField;
		Button button = new Button(StringDecoder.GetString(1409939918));
		button.MinHeight = 22.0;
		button.Height = AutoSize.FillParent;
		button.Click = delegate
		{
			ValueEntryDialog dialog = new ValueEntryDialog(valueField.GetParsedValue());
			if (dialog.DoModal())
			{
				valueField.SetParsedValue(dialog.GetValue());
			}
		};
		editButton = button;
		base.InitSubViews = new View[2]
		{
			textField,
			button
		};
		Refresh();
	}

	public void Refresh()
	{
		if (!updating)
		{
			updating = true;
			// The property value is cast to ObjectOrNumber, so the property has to hold that type.
			valueField.SetParsedValue((ObjectOrNumber)property.GetValue(target));
			updating = false;
		}
	}
}
