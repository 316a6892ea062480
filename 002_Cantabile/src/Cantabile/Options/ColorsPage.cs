/*
 * Edits the named color slots in BasicColors and the opacity used when those colors serve as
 * backgrounds. The list is loaded from BasicColors.ColorSpecs, and the name field and color button
 * write straight onto the ColorSpec objects it shows. _displayedItem records which item the
 * editors currently reflect. On a selection change the editors are written back to that item
 * before the next one is displayed. ApplyChanges does one last write-back, then stores the slider
 * value and the list's items as a new array.
 */
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;
using Cantabile.Tools;
using System.Linq;

namespace Cantabile.Options
{
    class ColorsPage : OptionsPage
    {
        public ColorsPage() : base(Translation.T("Colors"))
        {
        }

        Slider _opacitySlider;
        TextView _opacityLabel;
        ListBox<BasicColors.ColorSpec> _list;
        TextField _name;
        ColorButton _color;
        /// <summary>
        /// The item whose values are in the name and color controls; null when nothing is selected,
        /// which also leaves those controls disabled.
        /// </summary>
        BasicColors.ColorSpec _displayedItem;

        void UpdateOpacityLabel()
        {
            // The slider value is scaled to a percentage and truncated by the int cast, so 0.4
            // shows as "40%" and 0.456 as "45%".
            _opacityLabel.Text = string.Format("{0}%", (int)(_opacitySlider.Value * 100));
        }

        public override void OnDidLoad()
        {
            base.OnDidLoad();
            // Fills the editors from the initial selection and replaces the placeholder "100%"
            // with the slider's actual value.
            showSelectedItem();
            UpdateOpacityLabel();
        }

        /// <summary>
        /// Writing back first keeps an edit to the displayed item from being lost before the items
        /// are saved.
        /// </summary>
        public override void ApplyChanges()
        {
            // Apply current changes
            updateItem();

            // Set ColorSpecs
            BasicColors.BackgroundColorOpacity = (float)_opacitySlider.Value;
            BasicColors.ColorSpecs = _list.Items.ToArray();
        }

        void EnableControls(bool enable)
        {
            _name.Enabled = enable;
            _color.Enabled = enable;
        }

        /// <summary>
        /// Called after a selection change and after a reset. With no selection it only disables
        /// the controls and returns, leaving their old text in place.
        /// </summary>
        void showSelectedItem()
        {
            var item = _list.SelectedItem;
            _displayedItem = item;

            EnableControls(item != null);
            if (item == null)
                return;

            _name.Text = item.Name;
            _color.Value = item.Color;
        }

        /// <summary>
        /// Copies the controls back into the item they were loaded from, not the newly selected
        /// one, which is why SelectionChanged calls this before showSelectedItem.
        /// </summary>
        void updateItem()
        {
            var item = _displayedItem;
            if (item == null)
                return;
            item.Name = _name.Text;
            item.Color = _color.Value;
        }

        public override View CreateLayout()
        {
            var panel = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(20, -5, 10, 10),
                Spacing = 7,

                InitSubViews =
                {
                    new OutsetTitleLabel(Translation.T("Colors")),

                    new LinearLayout(Orientation.Horizontal)
                    {
                        Height = Length.Auto,
                        InitSubViews =
                        {
                            new Label(Translation.T("Opacity of colors when used as background color:")),
                            (_opacitySlider = new Slider()
                            {
                                TrackInPopup = false,
                                Width = 200,
                                Value = BasicColors.BackgroundColorOpacity,
                                ValueChanged = UpdateOpacityLabel,
                                ShowValueOnChange = false,
                            }),
                            (_opacityLabel = new TextView("100%")
                            {
                                Width = 50,
                            }),
                        }
                    },

                    new Label(Translation.T("Customize &Colors:")),

                    (_list = new ListBox<BasicColors.ColorSpec>()
                    {
                        Width = Length.Fill,
                        Height = Length.Fill,
                        Weight = 1,
                        Columns = new Column[]
                        {
                            new Column(Translation.T("Name"), 260),
                            new Column(Translation.T("Color"), 100),
                        },
                        FormatSubItem = (item, pos) =>
                        {
                            switch (pos)
                            {
                                case 0: return item.Name;
                                // Only the red, green and blue bytes appear, each as two-digit
                                // hex, so a color with R=255, G=128, B=0 reads "#FF8000".
                                case 1: return string.Format("#{0:X2}{1:X2}{2:X2}", item.Color.R, item.Color.G, item.Color.B);
                            }
                            // Any column past the second is left blank.
                            return "";
                        },
                        SelectionChanged = () =>
                        {
                            // Save currently displayed item
                            updateItem();

                            // Display new selected item
                            showSelectedItem();
                        },
                        LoadItems = BasicColors.ColorSpecs,
                    }),

                    new LinearLayout(Orientation.Horizontal)
                    {
                         Height = Length.Auto,
                         Spacing = 5,
                         MarginTop = 10,
                         Gravity = Gravity.Top,
                         InitSubViews =
                         {
                             new Label(Translation.T("&Name:")),
                             (_name = new TextField()
                             {
                                 Width = Length.Fill, 
                                 TextChanged = () => {
                                     // Each keystroke renames the item and redraws its row, so the
                                     // list follows the typing without waiting for a selection
                                     // change.
                                     if (_displayedItem != null)
                                     {
                                         _displayedItem.Name = _name.Text;
                                         _list.UpdateItemAt(_list.SelectedIndex);
                                     }
                                 },
                             }),
                             (_color = new ColorButton()
                             {
                                 Click = () => {
                                     // There is no null check here; this relies on EnableControls
                                     // having disabled the button whenever no item is displayed.
                                     _displayedItem.Color = _color.Value;
                                     _list.UpdateItemAt(_list.SelectedIndex);
                                 },
                             })
                         }
                     },

                     new Button(Translation.T("Reset All Defaults"))
                     {
                         MarginTop = 20,
                         GravityOverride = Gravity.Right,
                         Click = () =>
                         {
                             if (MessageBox.PromptYesNo(Translation.T("Are you sure you want to reset all custom color settings to their defaults?")))
                             {
                                 // Row i takes default index i + 1, so the first row gets
                                 // DefaultNames[1] and Defaults[1]; both default arrays must hold
                                 // at least one more entry than the list.
                                 for (int i=0; i<_list.Items.Count; i++)
                                 {
                                     _list.Items[i].Name = BasicColors.DefaultNames[i + 1];
                                     _list.Items[i].Color = BasicColors.Defaults[i + 1];
                                 }
                                 _list.UpdateAllItems();
                                 // Reloads the editors so they show the reset values instead of
                                 // the old ones.
                                 showSelectedItem();

                                 // Opacity goes back to 0.4, shown as "40%"; the slider value
                                 // itself is only stored by ApplyChanges.
                                 _opacitySlider.Value = 0.4f;
                                 UpdateOpacityLabel();
                             }
                         }
                     },

                }
            };
            return panel;
        }

    }
}
