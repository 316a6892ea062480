/*
 * Evaluates a method call. Each argument is evaluated first. If there is a Target, the method is
 * invoked through reflection on the object it evaluates to; otherwise it is invoked by name
 * through the scope. Any failure is rethrown as a LoadException tied to node.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

internal sealed class MethodCallExpression : MatchRuleBase
{
    public string MethodName;
    public MatchRuleBase Target;
    /// <summary>
    /// Starts empty, so a call with no arguments invokes with a zero-length array.
    /// </summary>
    public List<MatchRuleBase> Arguments = new List<MatchRuleBase>();

    public MethodCallExpression(LocationLabel location, MatchRuleBase target, string methodName) : base(location)
    {
        MethodName = methodName;
        Target = target;
    }

    public override object Evaluate(ScopeStack scope)
    {
        // Evaluate the arguments
        object[] args = new object[Arguments.Count];
        // Arguments are evaluated left to right and before the target, so their side effects
        // happen first.
        for (int i = 0; i < args.Length; i++)
        {
            args[i] = Arguments[i].Evaluate(scope);
        }

        object result;
        if (Target != null)
        {
            // Invoke the method on the target object
            object target = Target.Evaluate(scope);
            if (target == null)
            {
                throw new LoadException(StringDecoder.GetString(1409886261), node);
            }
            try
            {
                // The default binder picks the overload from the runtime types in args; for
                // example, two int arguments select a MethodName overload taking two ints.
                result = target.GetType().InvokeMember(MethodName, BindingFlags.InvokeMethod, Type.DefaultBinder, target, args);
            }
            catch (Exception x)
            {
                throw new LoadException(string.Format(StringDecoder.GetString(1409886290), MethodName, x.Message), node);
            }
        }
        else
        {
            // Invoke the method in the current scope
            try
            {
                result = scope.InvokeMethod(MethodName, args, 0);
            }
            catch (Exception x)
            {
                throw new LoadException(string.Format(StringDecoder.GetString(1409886330), MethodName, x.Message), node);
            }
        }
        return result;
    }

    internal override void Dump(int indent)
    {
        TreeDumper.WriteIndented(indent, StringDecoder.GetString(1409886374), new object[] { MethodName });
        // Arguments are written before the target, each one indent level deeper than the method
        // line.
        foreach (MatchRuleBase arg in Arguments)
        {
            arg.Dump(indent + 1);
        }
        if (Target != null)
        {
            TreeDumper.WriteIndented(indent, StringDecoder.GetString(1409886410), Array.Empty<object>());
            Target.Dump(indent + 1);
        }
    }
}
