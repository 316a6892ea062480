/*
 * Combo box that picks a user mapper type for a BindingSlot, with a leading null entry labelled
 * with the slot's current mapper type when it has one. SetItems stores the slot and must run
 * before Refresh, selection changes or formatting, since all of these read it. _inhibitEvent stops
 * the writes each method makes from re-entering the others.
 */
using System;
using System.Linq;
using Topten.GuiKit;

public sealed class TypeComboBox : ComboBox<Type>, IOptionBound
{
    BindingSlot _slot;
    bool _inhibitEvent = false;

    public void SetItems(BindingSlot Slot, Type[] Types)
    {
        if (!_inhibitEvent)
        {
            _inhibitEvent = true;
            _slot = Slot;

            // Save selection across reload
            var currentSelection = SelectedItem;

            // Set items
            LoadItems = new Type[] { null }.Concat(Types);
            // The old selection is restored while _inhibitEvent is set, so it is not written back
            // to the slot.
            SelectedItem = currentSelection;

            _inhibitEvent = false;
        }
    }

    public void Refresh()
    {

        if (!_inhibitEvent)
        {
            _inhibitEvent = true;
            SelectedItem = _slot.GetUserMapperType();
            _inhibitEvent = false;
        }
    }

    protected override void OnSelectionChanged()
    {
        if (!_inhibitEvent)
        {
            _inhibitEvent = true;
            _slot.SetUserMapperType(SelectedItem);
            _inhibitEvent = false;
        }

        base.OnSelectionChanged();
    }

    protected override string OnFormatItem(Type item)
    {
        if (item == null)
        {
            Type selectedType = _slot.GetMapperType();
            if (selectedType != null)
                return string.Format(Localizer.Translate(StringDecoder.GetString(1409948057), null), Localizer.Translate(BindingPointBase.GetDisplayName(selectedType), null));
            return Localizer.Translate(StringDecoder.GetString(1410057051), null);
        }

        return Localizer.Translate(BindingPointBase.GetDisplayName(item), null);
    }
}
