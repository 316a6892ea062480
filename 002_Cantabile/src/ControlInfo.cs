/*
 * Captures a snapshot of one control's identity, text, visibility, state and geometry as JSON
 * fields. FromControl builds it from a PathLink and the symbol that link returns.
 */
using Topten.JsonKit;
using System;
using System.Linq;
using Topten.GuiKit;

internal sealed class ControlInfo
{
    [Json("window")]
    public TitledIndexEntry Window;

    [Json("path")]
    public string Path;

    [Json("id")]
    public string Id;

    [Json("name")]
    public string Name;

    [Json("type")]
    public string ElementType;

    [Json("types")]
    public string[] Types;

    [Json("text")]
    public string Text;

    [Json("tooltip")]
    public TooltipData Tooltip;

    [Json("shown")]
    public bool Shown;

    [Json("gone")]
    public bool Gone;

    [Json("hidden")]
    public bool Hidden;

    [Json("enabled")]
    public bool Enabled;

    [Json("checked")]
    public bool Checked;

    [Json("controlState")]
    public string[] ControlStates;

    [Json("frame")]
    public FrameRect Frame;

    [Json("childCount")]
    public int ChildCount;

    /// <summary>
    /// The window fields come from the link's scope: index from its version, type from its first
    /// tag and title from its vendor. The element type is the first entry of the type chain, so an
    /// empty chain or an empty tag list throws. Shown comes from the link's GetFiltered and Enabled
    /// from its IsBoundary, not from the symbol. Types and ControlStates are copied into new
    /// arrays, so later changes to the source lists do not alter the snapshot.
    /// </summary>
    public static ControlInfo FromControl(PathLink item)
    {
        var ai = item.GetSymbol();
        return new ControlInfo
        {
            Window = new TitledIndexEntry
            {
                index = item.GetScope().GetVersion(),
                type = item.GetScope().GetTags()[0],
                title = item.GetScope().GetVendor()
            },
            Path = item.BuildPath(),
            Id = ai.GetId(),
            Name = ai.GetName(),
            ElementType = ai.GetTypeChain()[0],
            Types = ai.GetTypeChain().ToArray(),
            Text = ai.GetTitle(),
            Tooltip = ai.GetTooltip(),
            Shown = item.GetFiltered(),
            Gone = ai.IsGone(),
            Hidden = ai.IsHidden(),
            Enabled = item.IsBoundary(),
            Checked = ai.IsStateChecked(),
            ControlStates = ai.GetControlStates().ToArray(),
            Frame = ai.GetFrame(),
            ChildCount = ai.GetSubViews().Count,
        };
    }
}
