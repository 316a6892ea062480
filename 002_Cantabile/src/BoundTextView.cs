using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Topten.GuiKit;
using Topten.JsonKit;

public sealed partial class BoundTextView : TextView
{
    private string expressionText;
    private object compiledExpression;
    private Expression2 expression;
    private bool attached;
    private Action textChanged;

    // The text is an expression over the program's variables, resolved through its variable store
    public BoundTextView(string text)
    {
        expression = AppHost.GetInstance().GetVariableStore().GetBindings();
        SetText(text);
    }

    public string GetText()
    {
        return expressionText;
    }

    public void SetText(string value)
    {
        if (expressionText == value)
            return;

        expressionText = value;

        // While attached, the subscription is moved from the old compiled expression to the new
        // one, so updates follow the current text only.
        if (attached)
        {
            expression.Unsubscribe(compiledExpression, null);
        }

        compiledExpression = expression.Parse(value);

        if (attached)
        {
            expression.Subscribe(compiledExpression, UpdateText);
        }

        UpdateText();
    }

    private void UpdateText()
    {
        Text = expression.RenderNodes(compiledExpression, null);
    }

    protected override void OnTextChanged()
    {
        base.OnTextChanged();
        textChanged?.Invoke();
    }

    public void AddTextChanged(Action handler)
    {
        textChanged += handler;
    }

    public void RemoveTextChanged(Action handler)
    {
        textChanged -= handler;
    }

    protected override void OnSuperVisibilityChanged()
    {
        base.OnSuperVisibilityChanged();

        // The view listens for changes only while it is both visible and attached to a host, and
        // catches up with one UpdateText when attaching.
        bool shouldAttach = IsSuperVisible && IsHostAttached;
        if (shouldAttach == attached)
            return;

        if (shouldAttach)
        {
            expression.Subscribe(compiledExpression, UpdateText);
            UpdateText();
        }
        else
        {
            expression.Unsubscribe(compiledExpression, null);
        }

        attached = shouldAttach;
    }
}
