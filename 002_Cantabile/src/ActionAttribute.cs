/*
 * Method attribute that gives an action a name and description, fixed at construction. It also
 * carries a feature-flag group and three switches that can be set as named arguments.
 */
using System;

[AttributeUsage(AttributeTargets.Method)]
internal sealed class ActionAttribute : System.Attribute
{
    private readonly string _name;
    private readonly string _description;
    private FeatureFlag _group;
    /// <summary>
    /// The three switches start as true, so an attribute that sets none of them shows the action in
    /// menu and toolbar and requires a target. Group stays at the enum's default value.
    /// </summary>
    private bool _showInMenu = true;
    private bool _showInToolbar = true;
    private bool _requiresTarget = true;

    public ActionAttribute(string name, string description)
    {
        this._name = name;
        this._description = description;
    }

    public string GetName()
    {
        return this._name;
    }

    public string GetDescription()
    {
        return this._description;
    }

    public FeatureFlag Group
    {
        get { return this._group; }
        set { this._group = value; }
    }

    public bool ShowInMenu
    {
        get { return this._showInMenu; }
        set { this._showInMenu = value; }
    }

    public bool ShowInToolbar
    {
        get { return this._showInToolbar; }
        set { this._showInToolbar = value; }
    }

    public bool RequiresTarget
    {
        get { return this._requiresTarget; }
        set { this._requiresTarget = value; }
    }
}
