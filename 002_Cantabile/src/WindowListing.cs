using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Topten.GuiKit;

static class WindowListing
{
    /// <summary>
    /// Entries are numbered by their list position. Only non-popup windows can be marked active,
    /// and the active popup, if any, comes last.
    /// </summary>
    public static IReadOnlyList<IPluginDescriptor> BuildWindowEntries(WindowCore focused)
    {
        var list = new List<IPluginDescriptor>();
        var active = Window.Active;

        foreach (var (w, isPopup) in EnumerateWindows())
        {
            list.Add(new WindowEntry(list.Count, w, w == focused, !isPopup && w == active, isPopup));
        }

        return list;
    }

    public static bool AnyLayoutPending()
    {
        return EnumerateWindows().Any(x => x.window.Client is ViewHost vh && vh.IsLayoutPending);
    }

    static IEnumerable<(WindowCore window, bool isPopup)> EnumerateWindows()
    {
        // ToList copies the collection first, so windows opening or closing during this lazy
        // iteration do not disturb it. Windows that are null, not open or already closed are
        // skipped.
        foreach (var w in Window.AllWindows.ToList())
        {
            if (w == null || !w.IsOpen || w.IsClosed)
                continue;
            yield return (w, false);
        }

        var popup = PopupWindow.ActivePopup as PopupWindow;
        if (popup != null && popup.IsOpen && !popup.IsClosed)
            yield return (popup, true);
    }

    /// <summary>
    /// Snapshot of a window taken at construction; later changes to the window are not reflected.
    /// The IPluginDescriptor members carry window data: GetVersion is the index, GetTags the type
    /// chain, GetVendor the title, GetFileSize the handle, and GetParameters the view declarations.
    /// For the flags, IsInstrument means open, IsEffect hidden, IsBridged modal, IsSandboxed
    /// active, IsMultiOutput enabled, IsFavourite tooltips on, IsHiddenPlugin popup and IsLoaded
    /// focused.
    /// </summary>
    internal sealed class WindowEntry : IPluginDescriptor
    {
        readonly WindowCore _window;
        readonly int _index;
        readonly IReadOnlyList<string> _typeChain;
        readonly string _title;
        readonly long _handle;
        readonly bool _isOpen;
        readonly bool _isHidden;
        readonly bool _isModal;
        readonly bool _isActive;
        readonly bool _isEnabled;
        readonly bool _tooltipsEnabled;
        readonly bool _isPopup;
        readonly bool _isFocused;
        readonly IReadOnlyList<Declaration> _declarations;

        public WindowEntry(int index, WindowCore window, bool isFocused, bool isActive, bool isPopup)
        {
            _window = window;
            _index = index;
            _typeChain = ViewWrapper.BuildTypeChain(window.GetType(), typeof(WindowCore));
            var asWindow = window as Window;
            // Title and modal state exist only on Window; other WindowCore types give null and
            // false.
            _title = asWindow?.Title;
            _handle = window.Handle;
            _isOpen = window.IsOpen && !window.IsClosed;
            _isHidden = window.Hidden;
            _isModal = asWindow?.IsModal ?? false;
            _isActive = isActive;
            _isEnabled = window.Enabled;
            // Tooltips count as enabled only when both the application and the window allow them.
            _tooltipsEnabled = Application.EnableTooltips && window.EnableTooltips;
            _isPopup = isPopup;
            _isFocused = isFocused;

            var declarations = new List<Declaration>();
            if (window.Client is ViewHost viewHost)
            {
                if (viewHost.RootView != null)
                    declarations.Add(new ViewWrapper(viewHost.RootView));
                // The menu bar is skipped when it is also the root view, so the same view is not
                // listed twice.
                if (viewHost.MenuBarView != null && viewHost.MenuBarView != viewHost.RootView)
                    declarations.Add(new ViewWrapper(viewHost.MenuBarView));
            }
            _declarations = declarations;
        }

        public WindowCore GetWindow()
        {
            return _window;
        }

        public int GetVersion()
        {
            return _index;
        }

        public IReadOnlyList<string> GetTags()
        {
            return _typeChain;
        }

        public string GetVendor()
        {
            return _title;
        }

        public long GetFileSize()
        {
            return _handle;
        }

        public bool IsInstrument()
        {
            return _isOpen;
        }

        public bool IsEffect()
        {
            return _isHidden;
        }

        public bool IsBridged()
        {
            return _isModal;
        }

        public bool IsSandboxed()
        {
            return _isActive;
        }

        public bool IsMultiOutput()
        {
            return _isEnabled;
        }

        public bool IsFavourite()
        {
            return _tooltipsEnabled;
        }

        public bool IsHiddenPlugin()
        {
            return _isPopup;
        }

        public bool IsLoaded()
        {
            return _isFocused;
        }

        public IReadOnlyList<Declaration> GetParameters()
        {
            return _declarations;
        }
    }
}
