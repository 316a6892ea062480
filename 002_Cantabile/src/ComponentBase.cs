/*
 * Builds a two-column form where each row is a label followed by its control as consecutive
 * subviews, so row i sits at positions 2i and 2i+1; labels wrap their text and controls fill the
 * remaining width.
 */
using Topten.GuiKit;

public class ComponentBase : GridLayout
{
    public ComponentBase()
    {
        Width = AutoSize.FillParent;
        ColumnWidths = new double[] { AutoSize.WrapContent, AutoSize.FillParent };
        RowSpacing = 5;
        ColumnSpacing =5;
    }

    public void AddRow(string name, View ctrl)
    {
        ctrl.Width = AutoSize.FillParent;
        SubViews.Add(new Label(name));
        SubViews.Add(ctrl);
    }

    public void InsertRow(int index, string name, View ctrl)
    {
        ctrl.Width = AutoSize.FillParent;
        SubViews.Insert(index * 2, new Label(string.IsNullOrEmpty(name) ? string.Empty : name + ":"));
        SubViews.Insert(index * 2 + 1, ctrl);
    }

    public void SetRowLabel(View ctrl, string name)
    {
        int index = SubViews.IndexOf(ctrl);
        if (index >= 0)
        {
            ((Label)SubViews[index - 1]).Text = name + ":";
        }
    }


    /// <summary>
    /// The first removal takes the label just before the control; the control then shifts down to
    /// index - 1, so the second removal takes it.
    /// </summary>
    public void RemoveRow(View ctrl)
    {
        int index = SubViews.IndexOf(ctrl);
        if (index >= 0)
        {
            SubViews.RemoveAt(index - 1);
            SubViews.RemoveAt(index - 1);
        }
    }

    /// <summary>
    /// Removes every row, then calls OnCleared, which does nothing here and may be overridden.
    /// </summary>
    public void ClearRows()
    {
        SubViews.Clear();
        OnCleared();
    }

    protected virtual void OnCleared()
    {
    }
}
