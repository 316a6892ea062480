/*
 * Asks the user for a value for each index a binding class defines, with one grid row per index
 * holding a label, a text field and a popup button. Each row's state is kept in an IndexInfo: the
 * current value plus a dirty flag that typing sets, so text is parsed only when a value is needed.
 * The popup menu asks the binding class for candidates for its index, given the current values of
 * all indices, and a pick sets both the text and the value. On OK every dirty row is parsed, and
 * the parsed values become SelectedIndicies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile.Gui;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    public class BindingIndiciesDialog : Dialog
    {
        public BindingIndiciesDialog(IBindingClass bindingClass, object[] existingIndicies)
        {
            Title = Translation.T("Select Object");
            _bindingClass = bindingClass;

            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = 10,
                Spacing = 8,
                InitSubViews = new View[]
                {
                    _grid = new GridLayout()
                    {
                        Columns = GridMetrics.Repeat(3, GridMetrics.WrapContent),
                        ColumnSpacing = 5,
                        RowSpacing = 5,
                        Height = GridMetrics.WrapContent
                    },
                    new OKCancelButtons(Orientation.Horizontal)
                }
            } as View;


            // Each index adds three cells, matching the grid's three columns.
            for (int i=0; i<bindingClass.GetIndexCount(); i++)
            {
                var ii = new IndexInfo();
                ii.index = i;

                _grid.SubViews.Add(new Label(bindingClass.GetIndexDisplayName(i) + ":"));

                ii.textField = new TextField();
                _grid.SubViews.Add(ii.textField);

                _grid.SubViews.Add(new PopupButton(this, ii));

                // Typing marks the row dirty, so its text is parsed again the next time its value
                // is read.
                ii.textField.TextChanged += () => ii.currentValueDirty = true;

                // Only indices within the supplied array are prefilled. A null or shorter array
                // leaves the remaining rows dirty with a null value, so their text is parsed on
                // OK.
                if (existingIndicies!=null && i < existingIndicies.Length)
                {
                    ii.currentValue = existingIndicies[i];
                    ii.currentValueDirty = false;
                    ii.textField.Text = _bindingClass.FormatIndex(i, ii.currentValue, true);
                }
                else
                {
                    ii.currentValue = null;
                    ii.currentValueDirty = true;
                }

                _indexInfos.Add(ii);
            }
        }

        class PopupButton : Button
        {
            public PopupButton(BindingIndiciesDialog owner, IndexInfo indexInfo) : base("▶")
            {
                MinHeight = 22;
                this.Height = ViewSpec.Default;
                PopupMenuAlignment = Gravity.Right;

                _owner = owner;
                _indexInfo = indexInfo;
            }

            public override bool OnTrackPopup(PointerKind pointerKind = PointerKind.Default)
            {
                // The menu is built afresh on each open so its candidates reflect the values of
                // the other indices at that moment.
                this.PopupMenu = CreatePopupMenu();

                return base.OnTrackPopup(pointerKind);
            }

            Menu CreatePopupMenu()
            {
                var menu = new Menu(null);

                // ToArray runs the lazy GetCurrentIndexValues to completion, parsing dirty rows,
                // before the candidates are requested.
                var indexValues = _owner.GetCurrentIndexValues().ToArray();

                foreach (var value in _owner._bindingClass.GetIndexValues(_indexInfo.index, indexValues))
                {
                    // A null candidate from the binding class becomes a menu separator, not an
                    // item.
                    if (value==null)
                    {
                        menu.Items.Add(new MenuSeparator());
                        continue;
                    }

                    var mi = new MenuItemWithValue(_owner._bindingClass.FormatIndex(_indexInfo.index, value, false), value);
                    mi.Clicked = (mi2) =>
                    {
                        // The text is set before the dirty flag is cleared, so the flag ends false
                        // even if setting the text raises TextChanged.
                        _indexInfo.textField.Text = _owner._bindingClass.FormatIndex(_indexInfo.index, mi.Value, true);
                        _indexInfo.currentValue = mi.Value;
                        _indexInfo.currentValueDirty = false;
                    };
                    menu.Items.Add(mi);
                }

                return menu;
            }

            BindingIndiciesDialog _owner;
            IndexInfo _indexInfo;
        }

        class MenuItemWithValue : MenuItem
        {
            public MenuItemWithValue(string caption, object value) : base(caption)
            {
                Value = value;
            }

            public object Value { get; }
        }

        /// <summary>
        /// Holds one row's state. While currentValueDirty is true, currentValue may not match the
        /// text field.
        /// </summary>
        class IndexInfo
        {
            public int index;
            public TextField textField;
            public object currentValue;
            public bool currentValueDirty;
        }

        /// <summary>
        /// Filled by OnOK with one value per index, in index order.
        /// </summary>
        public object[] SelectedIndicies;

        IBindingClass _bindingClass;
        GridLayout _grid;
        List<IndexInfo> _indexInfos=new List<IndexInfo>();

        protected override void OnOK()
        {
            // Every dirty row is parsed before the values are collected. If a parse fails, the
            // ValidationError leaves OnOK before SelectedIndicies is set or base.OnOK runs.
            for (int i=0; i<_indexInfos.Count; i++)
            {
                TryUpdateIndexValue(i);
            }

            SelectedIndicies = _indexInfos.Select(x => x.currentValue).ToArray();
            base.OnOK();
        }

        void TryUpdateIndexValue(int index)
        {
            var ii = _indexInfos[index];
            if (ii.currentValueDirty)
            {
                try
                {
                    ii.currentValue = _bindingClass.ParseIndex(index, ii.textField.Text);
                }
                catch (Exception x)
                {
                    // The parser's message is kept and the text field is attached to the error.
                    throw new ValidationError(x.Message, ii.textField);
                }
            }
        }

        /// <summary>
        /// A lazy iterator that, unlike TryUpdateIndexValue, turns a parse failure into a null
        /// value instead of throwing. The dirty flag is never cleared here, so each read parses the
        /// text again.
        /// </summary>
        IEnumerable<object> GetCurrentIndexValues()
        {
            foreach (var ii in _indexInfos)
            {
                if (ii.currentValueDirty)
                {
                    try
                    {
                        ii.currentValue = _bindingClass.ParseIndex(ii.index, ii.textField.Text);
                    }
                    catch
                    {
                        ii.currentValue = null;
                    }
                }

                yield return ii.currentValue;
            }
        }
    }
}
