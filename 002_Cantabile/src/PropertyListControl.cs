/*
 * Builds a list of labelled editor rows from the attribute-tagged properties of objects and keeps
 * those rows in step with the items a subclass enumerates. SyncItems sorts the items by order and
 * diffs them against the cached list, inserting and removing rows to match. It then refreshes the
 * bound views and expands $NAME$ tokens in the labels. GetPropertyItems turns an object's tagged
 * properties into items, reusing cached rows where it can, and CreateView picks an editor type for
 * each property. Setting a new source triggers a sync, and clearing empties the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

public abstract class PropertyListControl : ComponentBase
{
	BindingSlot _editableObject;
	protected abstract IEnumerable<PropertyItem> EnumerateItems();
	protected abstract IStringResolver CreateTransformer();
	/// <summary>
	/// Mirrors the rows currently shown, in display order, so that the indices ApplyDiff passes to
	/// its callbacks refer both to this list and to the rows.
	/// </summary>
	List<PropertyItem> _itemViews = new List<PropertyItem>();

	/// <summary>
	/// Equality covers all five fields, so two items match only when they share the same view,
	/// target and property as well as label and order.
	/// </summary>
	protected sealed class PropertyItem
	{
		public PropertyItem(string label, Topten.GuiKit.View view, int order)
		{
			this.Text = label;
			this.GuiView = view;
			this.Order = order;

			Target = null;
			Property = null;
		}

		public override bool Equals(object obj)
		{
			var other = (PropertyItem) obj;
			// A null argument casts to null and returns false.
			if (other == null)
				return false;
			else
				return other.Text == Text && other.GuiView == GuiView && other.Order == Order && other.Target == Target && other.Property == Property;
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(Text, GuiView, Order, Target, Property);
		}

		public string Text;
		public Topten.GuiKit.View GuiView;
		public int Order;
		public object Target;
		public PropertyInfo Property;
	}

	public BindingSlot GetSource()
	{
		return _editableObject;
	}

	public void SetSource(BindingSlot o)
	{
		// Setting the same source again does nothing; a different source invalidates the control
		// and rebuilds its rows.
		if (_editableObject != o)
		{
			_editableObject = o;
			Invalidate();
			SyncItems();
		}
	}

	protected override void OnCleared()
	{
		base.OnCleared();
		// Emptying the cache means the next SyncItems starts from no rows and inserts every item
		// again.
		_itemViews.Clear();
	}

	public void SyncItems()
	{
		// Get all the property views
		var fixedValues = EnumerateItems().OrderBy(x => x.Order).ToList();

		// Update the view
		ListExtensions.ApplyDiff(_itemViews, fixedValues, index =>
		{
			// The row is removed before the list entry, so the index still refers to the same item
			// in both.
			RemoveRow(_itemViews[index].GuiView);
			_itemViews.RemoveAt(index);
		}, (index, item) =>
		{
			// The row and the list entry go in at the same index, which keeps the two aligned for
			// later diffs.
			InsertRow(index, item.Text, item.GuiView);
			_itemViews.Insert(index, item);
		});

		foreach (var bound in _itemViews.Select(x => x.GuiView).OfType<IOptionBound>())
		{
			// Reused views are refreshed too, so they show the current values of their targets.
			bound.Refresh();
		}

		// Update the expanded labels (if needed)
		IStringResolver expander = CreateTransformer();
		// Without a resolver the labels stay exactly as given.
		if (expander == null)
		{
			return;
		}

		foreach (var i in _itemViews)
		{
			string oldValue = i.Text;
			string newValue = i.Text;
			// Matches an uppercase token between dollar signs. For example, "Out $PORT$" passes
			// "PORT" to the resolver, and its result replaces "$PORT$".
			var Regex = new Regex(@"\$([A-Z]+)\$");
			newValue = Regex.Replace(newValue, m =>
			{
				return expander.ResolveText(m.Groups[1].Value);
			});

			// Only labels that contained a token are set again. i.Text keeps the raw template, so
			// the tokens are expanded afresh on every sync.
			if (oldValue != newValue)
			{
				SetRowLabel(i.GuiView, newValue);
			}
		}
	}

	protected IEnumerable<PropertyItem> GetPropertyItems(object o)
	{
		// A null object yields no items.
		if (o == null)
			yield break;

		var ps = o as FilterHost;

		foreach (var i in o.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
		{
			// Get the attribute
			var attr = i.GetCustomAttribute<SourceLineAttribute>();
			if (attr == null)
				continue;

			// Does it pass the criteria?
			string propValue = null;
			// For a FilterHost, the property's JSON key decides whether it is shown; other objects
			// show every tagged property.
			if (ps != null)
			{
				propValue = JsonPropertyReader.GetJsonKey(o, i, attr);
				if (!ps.DisplayProperty(propValue))
					continue;
			}

			// First check for an existing view we might be able to reuse...
			var existingView = _itemViews.FirstOrDefault(x => 
						x.Target == o 
						&& x.Property == i);

			// Returning the cached item keeps the same view instance, so its row survives the
			// resync.
			if (existingView != null)
			{
				yield return existingView;
				continue;
			}

			// But else create a new one
			var cell = CreateView(o, i, attr);
			// The label is the translated attribute name, and the sort order comes from the
			// attribute's line.
			yield return new PropertyItem(Localizer.Translate(attr.GetName(), null), cell, attr.GetLine())
			{
				Target = o,
				Property = i,
			};
		}
	}

	protected Topten.GuiKit.View CreateView(object o, PropertyInfo i, SourceLineAttribute attr)
	{
		var ct = attr.Scope;
		// Auto is inferred from the property type: string gives String, double or double[] gives
		// Numeric, bool gives Boolean, and MidiCompositeEvent gives ControllerAndChannel. Any
		// other type throws.
		if (ct == ParameterEditorKind.Auto)
		{
			if (i.PropertyType == typeof(string))
			{
				ct = ParameterEditorKind.String;
			}
			else if (i.PropertyType == typeof(double) || i.PropertyType == typeof(double[]))
			{
				ct = ParameterEditorKind.Numeric;
			}
			else if (i.PropertyType == typeof(bool))
			{
				ct = ParameterEditorKind.Boolean;
			}
			else if (i.PropertyType == typeof(MidiCompositeEvent))
			{
				ct = ParameterEditorKind.ControllerAndChannel;
			}
			else
				throw new NotImplementedException($"{i.PropertyType}");
		}

		switch (ct)
		{
			case ParameterEditorKind.Popup:
				return new PopupView(o, i, attr);
			case ParameterEditorKind.PopupAndValue:
				return new PropertyComboBox(o, i, attr);

			case ParameterEditorKind.Boolean:
				return new BooleanComboBox(o, i, attr);

			case ParameterEditorKind.Numeric:
				return new PropertyEditorRow(o, i, attr);

			case ParameterEditorKind.NumericRange:
				return new PropertyPairEditor(o, i, attr);

			// The file, directory, variable and expression kinds all build a text field row and
			// differ only in the popup menu they attach.
			case ParameterEditorKind.FilePicker:
			{
				var field = new BoundTextFieldRow(o, i);
				field.SetPopupMenu(EditorMenu2.CreateInsertFileMenu(true, null));
				return field;
			}

			case ParameterEditorKind.DirectoryPicker:
			{
				var field = new BoundTextFieldRow(o, i);
				field.SetPopupMenu(EditorMenu2.CreateInsertFolderMenu(null));
				return field;
			}

			case ParameterEditorKind.KeyCode:
				return new PropertyBoundHotKeyField(o, i);

			case ParameterEditorKind.String:
				return new BoundTextFieldRow(o, i);

			case ParameterEditorKind.VariableString:
			{
				var field = new BoundTextFieldRow(o, i);
				field.SetPopupMenu(EditorMenu2.CreateTitledMenu(null, null));
				return field;
			}

			case ParameterEditorKind.ExpressionString:
			{
				var field = new BoundTextFieldRow(o, i);
				field.SetPopupMenu(new TextEditorMenu(null));
				return field;
			}

			case ParameterEditorKind.ControllerAndChannel:
				return new MidiEventEditor2(o, i);

			case ParameterEditorKind.Velocity:
				return new TextPropertyBinding(o, i, attr);

			case ParameterEditorKind.IndexOrProgramNumber:
				return new OptionPicker(o, i, attr);

			case ParameterEditorKind.TransportPosition:
				return new PropertyEditorRow2(o, i, attr);

			case ParameterEditorKind.TriggerNumber:
				return new PropertyTextBinding(o, i, attr);

			case ParameterEditorKind.SpecialString:
				return new PathPicker(o, i, attr);

			case ParameterEditorKind.CurveShape:
				return new CurveEditorView(o, i);

			default:
				// A kind with no matching case throws, naming that kind.
				throw new NotImplementedException($"{ct}");
		}
	}

}
