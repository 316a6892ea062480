/// <summary>
/// Node that evaluates its rule against the scope stack and writes the result to the output writer.
/// A DisplayText value is written as it is, any other non-null value is HTML-encoded from its
/// ToString, and null writes nothing. Dump prints a fixed label and then the rule one level deeper.
/// </summary>
internal sealed class ViewPrinter : VisitorNodeBase
{
    MatchRuleBase rule;

    internal ViewPrinter(LocationLabel stream, MatchRuleBase tree) : base(stream)
    {
        rule = tree;
    }

    internal override void Dump(int indentLevel)
    {
        TreeDumper.WriteIndented(indentLevel, StringDecoder.GetString(1409887209), System.Array.Empty<object>());
        rule.Dump(indentLevel + 1);
    }

    internal override void Accept(ScopeStack output)
    {
        var obj = rule.Evaluate(output);
        if (obj != null)
        {
            if (obj is DisplayText n)
            {
                output.GetWriter().Write(n.ToString());
                return;
            }

            output.GetWriter().Write(System.Net.WebUtility.HtmlEncode(obj.ToString()));
        }
    }
}
