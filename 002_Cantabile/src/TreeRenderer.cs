/*
 * Turns plugin descriptors or path links into an indented text tree, with two spaces for each
 * level. A private TreeWriter builds the output and enforces two limits: a node budget, which ends
 * printing once it is spent, and a depth limit. Below the depth limit, only a child count is
 * printed. Any entry reached after the budget is spent is not printed, but its descendants within
 * the depth limit are added to a skipped total. Finish reports that total, or returns a fallback
 * text when nothing was written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

// Renders plugins and their symbol links as an indented text tree
static class TreeRenderer
{
    /// <summary>
    /// Plugin header lines are written with AppendLine, so they do not count toward maxNodes. Only
    /// the links under each plugin count.
    /// </summary>
    public static string RenderSummary(IEnumerable<IPluginDescriptor> plugins, int maxDepth, int maxNodes)
    {
        var writer = new TreeWriter(maxDepth, maxNodes);
        foreach (var plugin in plugins)
        {
            if (writer.IsLimitReached())
            {
                // Once the budget is spent, the plugin's own line is dropped without being
                // counted. Only its top-level links and their descendants are added to the skipped
                // total.
                writer.AppendChildren(PathLink.GetTopLevel(plugin), 0);
            }
            else
            {
                writer.AppendLine(0, FormatPlugin(plugin));
                foreach (var child in PathLink.GetTopLevel(plugin))
                {
                    writer.AppendNode(child, 1, 0, false);
                }
            }
        }
        return writer.Finish(StringDecoder.GetString(1409904720));
    }

    public static string RenderTree(IEnumerable<PathLink> links, int maxDepth, int maxNodes)
    {
        var writer = new TreeWriter(maxDepth, maxNodes);
        foreach (var link in links)
        {
            if (writer.IsLimitReached())
            {
                writer.AppendChildren(new SingleItemList2<PathLink>(link), 0);
            }
            else
            {
                var scope = link.GetScope();
                // The header requires the scope to have at least one tag, because only the first
                // one is shown. A null vendor prints as a quoted empty string.
                writer.AppendLine(0, $"{StringDecoder.GetString(1409904741)}{scope.GetVersion()}{StringDecoder.GetString(1410068699)}{scope.GetTags()[0]}{StringDecoder.GetString(1410068699)}{ConfigNode2.Quote(scope.GetVendor() ?? string.Empty)}{StringDecoder.GetString(1410055928)}{link.BuildPath()}");
                // Each link is rendered as a root at indent 1 and depth 0, which lets FormatNode
                // apply its root-only flag.
                writer.AppendNode(link, 1, 0, true);
            }
        }
        return writer.Finish(StringDecoder.GetString(1409904759));
    }

    private static string FormatPlugin(IPluginDescriptor plugin)
    {
        var flags = new List<string>();
        if (plugin.IsLoaded())
            flags.Add(StringDecoder.GetString(1409982945));
        if (plugin.IsSandboxed())
            flags.Add(StringDecoder.GetString(1409904969));
        if (plugin.IsBridged())
            flags.Add(StringDecoder.GetString(1409904772));
        if (plugin.IsHiddenPlugin())
            flags.Add(StringDecoder.GetString(1409904980));
        // The instrument, multi-output and favourite flags are added when the property is false,
        // not when it is true.
        if (!plugin.IsInstrument())
            flags.Add(StringDecoder.GetString(1409904784));
        if (plugin.IsEffect())
            flags.Add(StringDecoder.GetString(1409923714));
        if (!plugin.IsMultiOutput())
            flags.Add(StringDecoder.GetString(1409904803));
        if (!plugin.IsFavourite())
            flags.Add(StringDecoder.GetString(1409904812));

        var header = $"{StringDecoder.GetString(1409904741)}{plugin.GetVersion()}{StringDecoder.GetString(1410068699)}{plugin.GetTags()[0]}{StringDecoder.GetString(1410068699)}{ConfigNode2.Quote(plugin.GetVendor() ?? string.Empty)}{StringDecoder.GetString(1409904834)}{plugin.GetFileSize().ToString(StringDecoder.GetString(1410052408))}";
        // The bracketed flag list is appended only when at least one flag applies.
        return header + (flags.Count > 0 ? StringDecoder.GetString(1410027600) + string.Join(StringDecoder.GetString(1410061829), flags) + StringDecoder.GetString(1409983279) : string.Empty);
    }

    private static string FormatNode(PathLink link, bool isRoot)
    {
        var declaration = link.GetSymbol();
        // The first type-chain entry starts the line, so the chain must not be empty.
        var sb = new StringBuilder(declaration.GetTypeChain()[0]);
        if (!string.IsNullOrEmpty(declaration.GetId()))
        {
            sb.Append(StringDecoder.GetString(1410071968)).Append(declaration.GetId());
        }
        // The name is shown only when it differs from that first type entry, so it is not printed
        // twice.
        if (!string.IsNullOrEmpty(declaration.GetName()) && declaration.GetName() != declaration.GetTypeChain()[0])
        {
            sb.Append(StringDecoder.GetString(1409904851)).Append(ConfigNode2.Quote(Truncate(declaration.GetName())));
        }
        if (declaration.GetTitle() != null)
        {
            sb.Append(' ').Append(ConfigNode2.Quote(Truncate(declaration.GetTitle())));
        }
        if (declaration.GetTooltip() != null)
        {
            sb.Append(StringDecoder.GetString(1409904862)).Append(ConfigNode2.Quote(Truncate(declaration.GetTooltip().Title ?? string.Empty)));
        }

        var flags = new List<string>();
        // Gone takes precedence, so a symbol that is both gone and hidden shows only the gone
        // flag.
        if (declaration.IsGone())
            flags.Add(StringDecoder.GetString(1409904878));
        else if (declaration.IsHidden())
            flags.Add(StringDecoder.GetString(1409923714));

        if (!link.IsBoundary())
        {
            // This flag marks a non-boundary link that is a root, has no parent, or sits directly
            // under a boundary link.
            if (isRoot || link.GetParent() == null || link.GetParent().IsBoundary())
                flags.Add(StringDecoder.GetString(1409904803));
        }

        if (flags.Count > 0)
        {
            sb.Append(StringDecoder.GetString(1410027600)).Append(string.Join(StringDecoder.GetString(1410061829), flags)).Append(']');
        }
        if (declaration.GetControlStates().Count > 0)
        {
            sb.Append(StringDecoder.GetString(1409904891)).Append(string.Join(StringDecoder.GetString(1409970651), declaration.GetControlStates()));
        }
        sb.Append(StringDecoder.GetString(1409905413)).Append(declaration.GetFrame());
        return sb.ToString();
    }

    /// <summary>
    /// Text of up to 80 characters is returned unchanged. Longer text keeps its first 80 characters
    /// plus a suffix. Callers check for null before calling, because a null text would throw here.
    /// </summary>
    private static string Truncate(string text)
    {
        if (text.Length <= 80)
            return text;
        return text.Substring(0, 80) + StringDecoder.GetString(1410023529);
    }

    private sealed class TreeWriter
    {
        private int _maxDepth;
        private int _maxNodes;
        private readonly StringBuilder _builder;
        /// <summary>
        /// Counts only the nodes printed by AppendNode and is compared against _maxNodes.
        /// </summary>
        private int _nodeCount;
        private int _skippedCount;
        /// <summary>
        /// Set by any AppendLine, including the skipped-summary line, which tells Finish whether to
        /// return the fallback text.
        /// </summary>
        private bool _hasContent;

        public TreeWriter(int maxDepth, int maxNodes)
        {
            _maxDepth = maxDepth;
            _maxNodes = maxNodes;
            _builder = new StringBuilder();
        }

        public bool IsLimitReached()
        {
            // With maxNodes 0 the limit is reached from the start, so every node ends up in the
            // skipped total.
            return _nodeCount >= _maxNodes;
        }

        public void AppendLine(int indent, string text)
        {
            _hasContent = true;
            _builder.Append(' ', indent * 2).Append(text).Append('\n');
        }

        public void AppendNode(PathLink node, int indent, int depth, bool isRoot)
        {
            if (IsLimitReached())
            {
                // When the budget runs out partway through a recursion, this node and its
                // descendants are counted from its current depth.
                AppendChildren(new SingleItemList2<PathLink>(node), depth);
                return;
            }

            AppendLine(indent, FormatNode(node, isRoot));
            _nodeCount++;

            // Example with maxDepth 2: nodes at depths 0, 1 and 2 are printed. Each depth-2 node
            // then gets a line with its symbol's subview count instead of its children.
            if (depth >= _maxDepth)
            {
                var memberCount = node.GetSymbol().GetSubViews().Count;
                if (memberCount > 0)
                {
                    AppendLine(indent + 1, $"{StringDecoder.GetString(1409905137)}{memberCount}{StringDecoder.GetString(1409905150)}{(memberCount == 1 ? string.Empty : StringDecoder.GetString(1410038534))}{StringDecoder.GetString(1409904655)}");
                }
                return;
            }

            foreach (var child in node.GetChildren())
            {
                AppendNode(child, indent + 1, depth + 1, false);
            }
        }

        public void AppendChildren(IEnumerable<PathLink> nodes, int depth)
        {
            foreach (var node in nodes)
            {
                // A descendant counts when its depth relative to the node, added to the given
                // depth, stays within _maxDepth. Example: a node at tree depth 3, passed with
                // depth 1 and _maxDepth 2, counts descendants at tree depths 3 and 4 but not 5.
                _skippedCount += node.GetDescendants().Count(d => depth + d.GetDepth() - node.GetDepth() <= _maxDepth);
            }
        }

        public string Finish(string emptyText)
        {
            if (_skippedCount > 0)
            {
                // This line also sets _hasContent, so output made only of skipped entries returns
                // the summary rather than the fallback.
                AppendLine(0, $"{StringDecoder.GetString(1409904674)}{_maxNodes}{StringDecoder.GetString(1409904692)}{_skippedCount}{StringDecoder.GetString(1409904709)}");
            }
            if (!_hasContent)
                return emptyText + StringDecoder.GetString(1410044549);
            return _builder.ToString();
        }
    }
}
