/*
 * Offers the user a way to fire a binding by hand, based on the kind of its source binding point.
 * A slot with a non-default status, or with no source binding point, gets nothing. A command sends
 * 1 straight away unless only a menu is wanted. A switch gets an on/off pop-up, and a value gets a
 * pop-up of preset values plus a slider dialog. The method returns true only when it sent a value
 * or showed a menu.
 */
using Cantabile.Bindings;
using Topten.GuiKit;

/// <summary>
/// Pop-up menus for invoking bindings directly
/// </summary>
internal static class BindingMenus
{
    public static bool ShowBindingMenu(BindingSlot slot, View view, bool menuOnly)
    {
        if (slot.GetStatus() != default)
            return false;

        var bindingPoint = slot.GetSourceBindingPoint();
        if (bindingPoint == null)
            return false;

        switch (bindingPoint.GetKind())
        {
            case BindingPointKind.Command:
                if (!menuOnly)
                {
                    slot.SendValue(1);
                    return true;
                }
                // A command never has a menu, so with menuOnly set it drops out of the switch and
                // the method returns false.
                break;

            case BindingPointKind.Switch:
            {
                var menu = new Menu(null)
                {
                    InitItems = new MenuBase[]
                    {
                        new MenuItem(Localizer.Translate(StringDecoder.GetString(1410058043), null), null)
                        {
                            Clicked = (item) => slot.SendValue(1),
                        },
                        new MenuItem(Localizer.Translate(StringDecoder.GetString(1410058053), null), null)
                        {
                            Clicked = (item) => slot.SendValue(0),
                        },
                    }
                };
                view.TrackPopupMenu(menu, Gravity.Right | Gravity.Bottom, default(PointerKind));
                return true;
            }

            case BindingPointKind.Value:
            {
                var valueType = bindingPoint.GetValueType();
                // The Min and Max of the range returned by GetRoute are the end values offered in
                // the menu.
                var range = bindingPoint.GetRoute();

                var menu = new Menu(null);
                menu.Items.Add(new MenuItem(string.Format(Localizer.Translate(StringDecoder.GetString(1410058070), null), ParameterValueConverter.FormatValue(range.Min, valueType)), null)
                {
                    Clicked = (item) => slot.SendValue(range.Min),
                });

                // Gain levels get a third preset, so the menu lists Min, 1 and Max in that order,
                // with the raw value 1 formatted as a gain level.
                if (valueType == ParameterValueType.GainLevel)
                {
                    menu.Items.Add(new MenuItem(string.Format(Localizer.Translate(StringDecoder.GetString(1410058070), null), ParameterValueConverter.FormatValue(1, valueType)), null)
                    {
                        Clicked = (item) => slot.SendValue(1),
                    });
                }

                menu.Items.Add(new MenuItem(string.Format(Localizer.Translate(StringDecoder.GetString(1410058070), null), ParameterValueConverter.FormatValue(range.Max, valueType)), null)
                {
                    Clicked = (item) => slot.SendValue(range.Max),
                });
                menu.Items.Add(new MenuSeparator());
                menu.Items.Add(new MenuItem(Localizer.Translate(StringDecoder.GetString(1410058087), null), null)
                {
                    Clicked = (item) =>
                    {
                        var dlg = new RangeSliderDialog(bindingPoint);
                        // A cancelled dialog sends nothing, so the binding keeps its current
                        // value.
                        if (dlg.DoModal())
                            slot.SendValue(dlg.GetSliderValue());
                    },
                });

                view.TrackPopupMenu(menu, Gravity.Right | Gravity.Bottom, default(PointerKind));
                return true;
            }
        }

        return false;
    }
}
