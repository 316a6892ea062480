global using CantabileTooltipInfo = ValueTooltipInfo;
using System;
using System.Linq;
using Topten.GuiKit;
using System.ComponentModel;
using Cantabile;

// Custom tool tip resolver
public sealed class ValueTooltipInfo : TooltipInfo
{
    // Class constructor
    public ValueTooltipInfo(string title, string description)
        : base(title, description)
    {
    }

    // Current tooltip display mode
    public static TooltipsMode TooltipDisplayMode;

    // Custom tooltip resolver
    public override TooltipInfo Resolve(View anchorView)
    {
        // Skip if empty
        if (string.IsNullOrEmpty(Title) && string.IsNullOrEmpty(Description))
        {
            // Both parts empty means nothing to show, so no tooltip is produced at all.
            return null;
        }

        // Values mode?
        if (TooltipDisplayMode == TooltipsMode.Values)
        {
            // Find value, eg: "value=0.5566"
            int equalsPos = Description?.IndexOf("value=", StringComparison.OrdinalIgnoreCase) ?? -1;
            if (equalsPos < 0)
                return null;
            // Takes everything from "value=" onwards, so the whole number is shown.
            string value = Description.Substring(equalsPos);

            // Prepend title
            return new TooltipInfo(null, Title != null ? $"{Title} - {value}" : Description) { GetPlaceholder = GetPlaceholder }.Resolve(anchorView);
        }

        // Default
        return base.Resolve(anchorView);
    }
}
