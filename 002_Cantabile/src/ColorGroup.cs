/*
 * Presents several colored items as one. Reading the color gives their shared color, or Auto if
 * they differ or the group is empty. Setting it colors every item, wrapped in the Changing and
 * Changed callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile;

sealed class ColorGroup : IColored
{
    public ColorGroup(IEnumerable<IColored> list)
    {
        // Copies the sequence once, so later changes to the source collection are not seen.
        this.list = list.ToList();
    }

    List<IColored> list;
    public Action Changing;
    public Action Changed;
    public Action<IColored> ItemChanged;

    public BasicColor Color
    {
        get
        {
            var first = list.FirstOrDefault();
            if (first!=null)
            {
                var firstColor = first.Color;
                if (list.All(x => x.Color == firstColor))
                    return firstColor;
                return BasicColor.Auto;
            }

            return BasicColor.Auto;
        }

        set
        {
            Changing?.Invoke();
            list.ForEach(x => x.Color = value);
            Changed?.Invoke();
        }
    }
}
