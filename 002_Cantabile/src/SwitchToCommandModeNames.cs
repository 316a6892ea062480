/*
 * Maps SwitchToCommandMode values to a display name and a description, each found by resolving an
 * integer key through StringKeyResolver and reading the text from ResourceLookup. The class also
 * wraps a native handle of kind SwitchToCommandMode whose struct payload is SwitchModeArgs. Both
 * lookup methods are static and need no instance or handle.
 */
using System;
using Cantabile.Core;

internal sealed partial class SwitchToCommandModeNames : NativeHandle<SwitchToCommandModeNames.SwitchModeArgs> {
  /// <summary>
  /// The base constructor obtains the handle from HandleFactory, passing a zero IntPtr, before this
  /// body runs, so Assign always acts on an existing handle.
  /// </summary>
  public SwitchToCommandModeNames(SwitchToCommandModeNames.SwitchModeArgs args) : base(HandleFactory.Create(HandleKind.SwitchToCommandMode, new IntPtr())) {
    this.Assign(args);
  }

  public static string GetDisplayName(SwitchToCommandMode mode) {
    switch (mode) {
      case SwitchToCommandMode.IfTrue:
        // Each case resolves its own integer key, and null is passed as GetString's second
        // argument.
        return ResourceLookup.GetString(StringKeyResolver.Resolve(-1691010417), null);
      case SwitchToCommandMode.IfFalse:
        return ResourceLookup.GetString(StringKeyResolver.Resolve(-1691010403), null);
      case SwitchToCommandMode.OnTrueEdge:
        return ResourceLookup.GetString(StringKeyResolver.Resolve(-1691009686), null);
      case SwitchToCommandMode.OnFalseEdge:
        return ResourceLookup.GetString(StringKeyResolver.Resolve(-1691009665), null);
      case SwitchToCommandMode.OnEdge:
        return ResourceLookup.GetString(StringKeyResolver.Resolve(-1691009725), null);
      case SwitchToCommandMode.RepeatWhileTrue:
        return ResourceLookup.GetString(StringKeyResolver.Resolve(-1691009706), null);
      case SwitchToCommandMode.RepeatWhileFalse:
        return ResourceLookup.GetString(StringKeyResolver.Resolve(-1691009730), null);
      // Any mode value outside the seven cases, such as an undefined cast integer, falls back to a
      // shared key.
      default:
        return ResourceLookup.GetString(StringKeyResolver.Resolve(-1690982332), null);
    }
  }

  public static string GetDescription(SwitchToCommandMode mode) {
    switch (mode) {
      case SwitchToCommandMode.IfTrue:
        return ResourceLookup.GetString(StringKeyResolver.Resolve(-1691009767), null);
      case SwitchToCommandMode.IfFalse:
        return ResourceLookup.GetString(StringKeyResolver.Resolve(-1691009776), null);
      case SwitchToCommandMode.OnTrueEdge:
        return ResourceLookup.GetString(StringKeyResolver.Resolve(-1691009555), null);
      case SwitchToCommandMode.OnFalseEdge:
        return ResourceLookup.GetString(StringKeyResolver.Resolve(-1691009564), null);
      case SwitchToCommandMode.OnEdge:
        return ResourceLookup.GetString(StringKeyResolver.Resolve(-1691009551), null);
      case SwitchToCommandMode.RepeatWhileTrue:
        return ResourceLookup.GetString(StringKeyResolver.Resolve(-1691009599), null);
      case SwitchToCommandMode.RepeatWhileFalse:
        return ResourceLookup.GetString(StringKeyResolver.Resolve(-1691009582), null);
      default:
        // This fallback uses the same key as GetDisplayName's default, so unknown modes get
        // identical name and description text.
        return ResourceLookup.GetString(StringKeyResolver.Resolve(-1690982332), null);
    }
  }
}
