/*
 * Finds instance methods tagged with ActionAttribute by reflection, walking from the object's
 * runtime type up through its base types and stopping before object. EnumerateCommandInfos lists
 * each tagged method whose group is enabled, describing it by name, description and flags derived
 * from its return type. InvokeTaggedCommand and InvokeTaggedQuery locate a method by attribute
 * name and required return type, then call it with no arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

internal static class MethodAttributeScanner
{
    public static IEnumerable<ResourceEntry> EnumerateCommandInfos(object obj)
    {
        // Because this is an iterator, the feature check runs when enumeration starts, and a
        // disabled feature yields an empty sequence.
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.CommandBindings))
            yield break;
        for (Type type = obj.GetType(); type != typeof(object); type = type.BaseType)
        {
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                ActionAttribute attribute = Enumerable.FirstOrDefault<ActionAttribute>(Enumerable.OfType<ActionAttribute>(method.GetCustomAttributes(true)));
                // Group 0 means the method is listed whatever features are enabled; only the first
                // ActionAttribute on a method is considered.
                if (attribute == null || (attribute.Group != 0 && !AppEnvironment.IsFormatEnabled(attribute.Group)))
                    continue;
                ItemKind kind = ItemKind.None;
                if (method.ReturnType.IsAssignableTo(typeof(IBindingTarget)))
                    kind |= ItemKind.Target;
                if (method.ReturnType.IsAssignableTo(typeof(IBindingSource)))
                    kind |= ItemKind.Source;
                // Menu and toolbar flags are added only to sources, so a method whose return type
                // is both target and source and which has ShowInMenu set gets Target, Source and
                // Menu.
                if (attribute.ShowInMenu && (kind & ItemKind.Source) == ItemKind.Source)
                    kind |= ItemKind.Menu;
                if (attribute.ShowInToolbar && (kind & ItemKind.Source) == ItemKind.Source)
                    kind |= ItemKind.Toolbar;
                yield return new ResourceEntry
                {
                    name = attribute.GetName(),
                    path = attribute.GetDescription(),
                    data = kind
                };
            }
        }
    }
    public static IBindingSource InvokeTaggedCommand(IAliasable target, string name)
    {
        MethodInfo bindingMethod = MethodAttributeScanner.GetBindingMethod(target, name, returningSource: true);
        if (bindingMethod == null)
            return null;
        // Invoke passes no arguments, so the tagged method must take none; exceptions it throws
        // arrive wrapped in TargetInvocationException.
        return (IBindingSource)bindingMethod.Invoke(target, null);
    }
    public static IBindingTarget InvokeTaggedQuery(IAliasable target, string name)
    {
        MethodInfo bindingMethod = MethodAttributeScanner.GetBindingMethod(target, name, returningSource: false);
        if (bindingMethod == null)
            return null;
        return (IBindingTarget)bindingMethod.Invoke(target, null);
    }
    private static MethodInfo GetBindingMethod(object target, string name, bool returningSource)
    {
        for (Type baseType = target.GetType(); baseType != typeof(object); baseType = baseType.BaseType)
        {
            foreach (MethodInfo method in baseType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                ActionAttribute attribute = Enumerable.FirstOrDefault<ActionAttribute>(Enumerable.OfType<ActionAttribute>(method.GetCustomAttributes(true)));
                // The name match is exact and case-sensitive, and the most derived type is
                // searched first, so its first match wins.
                if (attribute != null && attribute.GetName() == name && (returningSource && method.ReturnType.IsAssignableTo(typeof(IBindingSource)) || !returningSource && method.ReturnType.IsAssignableTo(typeof(IBindingTarget))))
                    return method;
            }
        }
        return null;
    }
}
