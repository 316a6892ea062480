using System.Text;

namespace Topten.GuiKit;

/// <summary>
/// Debug-only text output; each entry adds only the properties that are set, so two views of the
/// same type may render differently.
/// </summary>
public static class ViewExtensions
{
    /// <summary>
    /// Returns a human readable debug string for a view object including it's type and varions properties
    /// and the view hierarchy as far up as the parent window
    /// </summary>
    public static string DebugString(this View v)
    {
        if (v == null)
            return "null";

        var sb = new StringBuilder();
        DebugString(sb, v);
        // Start from the parent because the view itself was already written; the loop stops at the
        // first null Superview.
        v = v.Superview;
        while (v != null)
        {
            sb.Append("\n => ");
            DebugString(sb, v);
            v = v.Superview;
        }
        return sb.ToString();
    }

    /// <summary>
    /// Adds debug information for a single view to a StringBuilder
    /// </summary>
    private static void DebugString(StringBuilder sb, View v)
    {
        sb.Append(v.GetType().ToString());
        if (v.Name != null)
            sb.Append($" name: '{v.Name}'");
        if (v.DebugName != null)
            sb.Append($" debug: '{v.DebugName}'");
        if (v.Id != null)
            sb.Append($" id:{v.Id}");
        if (v.InternalId != 0)
            sb.Append($" internal id:{v.InternalId}");
        // Passes null because only the tooltip title is wanted here.
        var ti = v.OnGetTooltipInfo(null);
        if (ti != null)
            sb.Append($" tooltip: \"{ti.Title}\"");
        // Separates the control state from the preceding properties.
        sb.Append($" ");
        sb.Append(v.ControlState.ToString());
    }
}
