using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Topten.GuiKit.DataTransfer;
using Topten.GuiKit.Logging;

namespace Topten.GuiKit
{
    /// <summary>
    /// Represents a control or widget in the native UI.
    /// </summary>
    public class View : IDropHandler, IDisposable, IAnimationTimerListener, IWindowContentObject
    {
        SkiaSharp.SKRegion _invalidRasterizedRegion;
        bool _fullyInvalidRasterizedRegion;
        MeasureCache _measureCache;

        /// <summary>
        /// The size allocated to this view by its superview's layout
        /// </summary>
        public SizeI LayoutSize;

        #region Geometry

        [Flags]
        public enum GeometryFlag
        {
            ContentScale = 1 << 0,
            ContentSize = 1 << 1,
            ContentOffset = 1 << 2,
            ContentInsets = 1 << 3,
            Content = ContentScale | ContentSize | ContentOffset | ContentInsets,
            FrameSize = 1 << 4,
            FramePosition = 1 << 5,
            FrameScale = 1 << 6,

            Frame = FrameSize | FramePosition,

            Scale = ContentScale | FrameScale,
            NoRecurse = 1 << 15,
            NoParentNotify = 1 << 14,
            All = Content | Frame,
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Creates a view
        /// </summary>
        public View()
        {
            // Set reasonable visual defaults
            Width = SizeAuto;
            Height = SizeAuto;
            Margins = EdgeInsets.Zero;
            Weight = 1;
            GravityOverride = Gravity.None;

            // Attach to list events
            _subViews.onItemAdded = (pos, item) =>
            {
                // A view can have only one superview. Adding it elsewhere without first removing
                // it throws before any state changes.
                if (item.Superview != null)
                {
                    throw new InvalidOperationException("View is already a subview of another view");
                }

                item.Superview = this;
                // Invalidates the cached z-order list; it is rebuilt on next access.
                _subViewsByZOrder = null;

                OnLayoutContentChanged();
                // Recomputes Disabled now that the view inherits the new superview's enabled
                // state.
                item.BroadcastEnabledChanged();

                FireAutomationStructureChanged();
            };

            _subViews.onItemRemoved = (pos, item) =>
            {
                bool hadFocus = false;
                View nextFocus = null;

                // Focus must be moved away before the view is detached. Otherwise the host would
                // keep focus on a view outside the tree.
                if (item.InactiveFocusPresence != Presence.Absent)
                {
                    hadFocus = true;
                    // The next focus target is found while item.Superview is still set, because
                    // the walk up the tree needs it.
                    nextFocus = item.FindFocusableSuperview();
                    // The local focus container is looked up from this view, which stays attached,
                    // so its remembered focus is cleared.
                    LocalFocusContainer?.ClearLocalFocus();
                }

                item.Superview = null;

                if (hadFocus && _host != null)
                {
                    // SetFocus runs only after the detach, so the focus change never lands back
                    // inside the removed subtree.
                    _host.SetFocus(nextFocus, false);
                }

                _subViewsByZOrder = null;

                OnLayoutContentChanged();

                FireAutomationStructureChanged();
            };

            _subViews.onItemMoved = (from, to) =>
            {
                _subViewsByZOrder = null;

                OnLayoutContentChanged();

                FireAutomationStructureChanged();
            };
        }

        void FireAutomationStructureChanged()
        {
            // Only a visible automation node reports structure changes. A collapsed one forwards
            // to its superview, whose children include this view's children, and a hidden one
            // stays silent.
            if (AutomationVisibility == AutomationVisibility.Visible)
            {
                if (HasAutomationPeer)
                    AutomationPeer.FireStructureChanged();
            }
            else if (AutomationVisibility == AutomationVisibility.Collapsed)
            {
                _superview?.FireAutomationStructureChanged();
            }
        }

        // Private data

        const double SizeAuto = -2;
        const double SizeFill = -1;

        double _contentScale = 1.0;
        ScaleFactor _dpiContent = 1;
        ScaleFactor _dpiFrame = 1;

        Vector _contentOffset = Vector.Zero;
        bool _useFrameForContentSize = true;
        EdgeInsets _contentInsets = EdgeInsets.Zero;

        double _width;
        double _height;
        double? _minWidth;
        double? _minHeight;
        double? _maxWidth;
        double? _maxHeight;
        double? _preferredWidth;
        double? _preferredHeight;
        int _rowSpan = 1;
        int _columnSpan = 1;

        EdgeInsets _margins;
        double _weight;

        Theme _theme;
        string _themeClass;

        ObservableList<View> _subViews = new ObservableList<View>();
        List<View> _subViewsByZOrder;
        int _zOrder;
        View _superview;
        ViewHost _host;
        bool? _isNavigationRoot;

        bool _wantsAnimationTimer;
        bool _animationTimerStarted;

        bool _needsLayout;
        bool _inLayout;
        bool _inDraw;
        bool _inSendKey;

        Visibility _visibility;
        Gravity _gravityOverride;
        bool _enabled = true;

        Presence _mousePresence;
        ControlState _controlState;
        Presence _inactiveFocusPresence;

        IDrawable _background;
        bool _isLocalFocusContainer;
        View _localFocus;
        bool _wasSuperVisible;

        string[] _dropFormats;

        RenderMode _renderMode;
        RenderMode _resolvedRenderMode;
        Bitmap _rasterized;


        #endregion

        #region Disposable

        /// <summary>
        /// Finalizer
        /// </summary>
        ~View()
        {
            Dispose(false);
        }

        /// <summary>
        /// Called when the view is disposed
        /// </summary>
        /// <param name="disposing">True if being manually disposed, false if being called from the GC</param>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Dispose the view
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

        #region Themes

        /// <summary>
        /// Gets or sets the theme class used for drawing this view.
        /// </summary>
        public string ThemeClass
        {
            get { return _themeClass; }
            set
            {
                if (_themeClass != value)
                {
                    _themeClass = value;
                    ReloadTheme();
                }
            }
        }

        /// <summary>
        /// Updates a view to use the current resolved theme.
        /// </summary>
        /// <remarks>
        /// If this view doesn't have a theme of its own, it will be updated to use
        /// the current host's theme.  This will cascade to all subviews that also
        /// don't have a specific theme.
        /// </remarks>
        public void ReloadTheme()
        {
            if (_theme == null && _host != null)
            {
                _theme = _host.GetTheme();
            }

            // A theme class of "none" opts this view and its whole subtree out of theme loading;
            // the view is still invalidated.
            if (_theme != null && _themeClass != "none")
            {
                // Theme loading and the recursive reload run in a non-alertable scope, so
                // UI-synchronization callbacks are not dispatched partway through.
                using (UISynchronizationContext.NonAlertable)
                {
                    OnLoadTheme();

                    foreach (var v in _subViews)
                    {
                        v.ReloadTheme();
                    }
                }
            }

            Invalidate();
        }

        /// <summary>
        /// Assigns a theme to this view.
        /// </summary>
        /// <param name="theme">The theme</param>
        public void LoadTheme(Theme theme)
        {
            if (_theme == theme)
                return;
            _theme = theme;
            ReloadTheme();
        }

        /// <summary>
        /// Gets an instance of a class (view, etc..) from the current theme.
        /// </summary>
        /// <typeparam name="T">The type of view / class to load</typeparam>
        /// <returns>A view / class</returns>
        public T GetThemeClass<T>() where T : class, new()
        {
            return Theme.GetClass<T>(ResolvedThemeClass, OnGetThemeTemplateArguments());
        }

        /// <summary>
        /// Called to fetch template arguments for the GetThemeClass method
        /// </summary>
        /// <returns>A set of template arguments</returns>
        protected virtual object[] OnGetThemeTemplateArguments()
        {
            return null;
        }

        /// <summary>
        /// The currently loaded theme
        /// </summary>
        public Theme Theme => _theme;
        #endregion

        #region Identification

        /// <summary>
        /// A free-form string that can be used to tag this view while searching the control hierarchy.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// A free-form identifier that can be used to name this view when inspecting trace logs.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Searches the view hierarchy starting from this view for the first view having the specified ID.
        /// </summary>
        /// <param name="id">The id of the view to search for</param>
        /// <returns>A view or null</returns>
        public View FindViewById(string id)
        {
            if (Id == id)
            {
                return this;
            }

            foreach (var v in _subViews)
            {
                var result = v.FindViewById(id);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Called when the automation system needs to fetch the name of this view
        /// </summary>
        /// <returns>The name of the view</returns>
        public virtual string OnGetName()
        {
            return Name;
        }

        /// <summary>
        /// Called when the automation system needs to fetch a custom class name for this view
        /// </summary>
        /// <returns>The class name of this view, or null for the default</returns>
        public virtual string OnGetClassName()
        {
            return null;
        }

        /// <summary>
        /// Called when a help file needs to fetch the help text that best describes this view
        /// </summary>
        /// <returns>The help text</returns>
        public virtual string OnGetHelpText()
        {
            var tip = OnGetTooltipInfo(null);
            if (tip != null)
                return tip.Title + " - " + tip.Description;
            return null;
        }

        #endregion

        #region SubViews

        /// <summary>
        /// List of subviews
        /// </summary>
        public IList<View> InitSubViews
        {
            get => _subViews;
            set
            {
                // Each view is removed through the list events first, so onItemRemoved detaches it
                // before the new set is added.
                _subViews.Clear();
                _subViews.AddRange(value);
            }
        }

        /// <summary>
        /// List of subviews
        /// </summary>
        public IList<View> SubViews => _subViews;

        public void SortSubViews(Func<View, View, int> compareViews)
        {
            var list = _subViews.ToList();
            list.Sort(new ComparerFnWrapper<View>(compareViews));
            SetSubViewOrder(list);
        }

        public void SetSubViewOrder(IEnumerable<View> views)
        {
            // Replaces the list order directly, bypassing the add, remove and move events, so no
            // view is re-parented. Callers must pass the same views in a new order. Unchanged
            // order does nothing.
            if (!views.SequenceEqual(_subViews))
            {
                _subViews.InternalList.Clear();
                _subViews.InternalList.AddRange(views);
                _subViewsByZOrder = null;
                OnLayoutContentChanged();

                FireAutomationStructureChanged();
            }
        }

        /// <summary>
        /// Gets the list of subviews sorted by ZOrder
        /// </summary>
        public IList<View> SubViewsByZOrder
        {
            get
            {
                if (_subViewsByZOrder == null)
                {
                    // Grouped then sorted descending by ZOrder, so the highest ZOrder comes first
                    // in the list. Within a group, subview order is kept.
                    var groups = _subViews.GroupBy(x => x.ZOrder).ToList();
                    _subViewsByZOrder = groups.OrderByDescending(x => x.Key).SelectMany(x => x).ToList();
                }
                return _subViewsByZOrder;
            }
        }

        /// <summary>
        /// The Z-Order position of the control - for sorting amongst sibling controls.
        /// </summary>
        /// <remarks>
        /// Each containing direction may decide to override the Z-Order of its subviews.
        /// Z-Order is typically only supported by superviews that allow subviews to overlap.
        /// </remarks>
        public int ZOrder
        {
            get
            {
                return _zOrder;
            }
            set
            {
                if (_zOrder != value)
                {
                    _zOrder = value;

                    if (_superview != null)
                    {
                        _superview.OnSubViewZOrderChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the immediate superview of this view
        /// </summary>
        public View Superview
        {
            get
            {
                return _superview;
            }
            internal set
            {
                // Setting the same superview again is a no-op, so attach and detach work is never
                // repeated.
                if (_superview == value)
                    return;

                if (_superview != null)
                {
                    // Immediate invalidation - position dependent on position in old hierarchy
                    InvalidateSuper();

                    // A rasterized cache made under the old hierarchy's DPI and position is thrown
                    // away.
                    _rasterized?.Dispose();
                    _rasterized = null;

                    if (_host != null)
                        BroadcastDetachHost();
                }

                // Set the superview
                _superview = value;

                if (_superview != null)
                {
                    // A newly inserted view always needs a layout pass, even when no host is
                    // attached yet.
                    _needsLayout = true;

                    if (_superview.Host != null)
                    {
                        // Attach to new host
                        BroadcastAttachHost(_superview.Host);

                        // Request layout
                        _host.RequestLayout(this);
                    }

                    // Deferred invalidation - position dependent on position in new hierarchy
                    Invalidate();
                    InvalidateSuper();
                }

                // Notify of sueprview change
                OnSuperviewChanged();
            }
        }

        /// <summary>
        /// Removes the control from the superview's subview collection
        /// </summary>
        public void RemoveFromSuperview()
        {
            _superview?.SubViews.Remove(this);
        }

        /// <summary>
        /// Notifies a view that it is about to be removed from the UI
        /// </summary>
        public void RetireView()
        {
            OnRetireView();
        }

        protected virtual void OnRetireView()
        {
        }

        /// <summary>
        /// Gets the root window containing the view
        /// </summary>
        public WindowCore ContainingWindow => Host?.WindowCore;

        /// <summary>
        /// Gets the top-level control (ie: usually a WindowCore) that is hosting the top-most visual representation in the control hierarchy.
        /// </summary>
        public ViewHost ViewHost => Host;

        public bool IsHostAttached => _host != null;

        /// <summary>
        /// Called when building the automation parent hierarchy
        /// </summary>
        public AutomationPeer GetAutomationParent()
        {
            if (this.Host == null)
                return null;

            if (this.Superview == null)
                return this.Host.AutomationPeer;

            // Check for manual override
            if (_superview is IAutomationParentProvider ap)
                return ap.GetAutomationParent(this);

            // Walks up past collapsed superviews until a visible one is found, or one that
            // provides its own parent.
            if (_superview.AutomationVisibility == AutomationVisibility.Visible)
                return _superview.AutomationPeer;

            return _superview.GetAutomationParent();
        }

        public virtual IEnumerable<AutomationPeer> GetCollapsedAutomationPeers()
        {
            for (int i = 0; i < _subViews.Count; i++)
            {
                var child = _subViews[i];

                if (child.AutomationVisibility == AutomationVisibility.Collapsed)
                    yield return child.AutomationPeer;
            }
        }

        public virtual IEnumerable<AutomationPeer> GetAutomationChildren()
        {
            foreach (var c in this.SubViews)
            {
                switch (c.AutomationVisibility)
                {
                    case AutomationVisibility.Visible:
                        if (!c.Hidden)
                        {
                            yield return c.AutomationPeer;
                        }
                        break;

                    case AutomationVisibility.Collapsed:
                        if (!c.Hidden)
                        { 
                            // Children of a collapsed view are promoted to this level. A hidden
                            // view, or a collapsed one that is Hidden, adds nothing.
                            foreach (var i in c.GetAutomationChildren())
                                yield return i;
                        }
                        break;

                    case AutomationVisibility.Hidden:
                        break;
                }
            }
        }

        public AutomationVisibility AutomationVisibility { get; set; }

        public AutomationPeerView AutomationPeer
        {
            get
            {
                if (_automationPeer == null)
                {
                    // The peer is created lazily on first access, so HasAutomationPeer stays false
                    // until something reads AutomationPeer.
                    _automationPeer = OnCreateAutomationPeer();
                }

                return _automationPeer;
            }
        }
        AutomationPeerView _automationPeer;

        public bool HasAutomationPeer => _automationPeer != null;

        public AutomationPeer AutomationPeerOrNull => _automationPeer;

        public void DetachAutomationPeer()
        {
            if (_automationPeer != null)
            {
                _automationPeer.Detach();
                _automationPeer = null;
            }

            // Recurses into all children, whether or not this view had a peer.
            foreach (var c in _subViews)
            {
                c.DetachAutomationPeer();
            }
        }

        public virtual AutomationPeer GetAutomationFocus()
        {
            if (AutomationVisibility == AutomationVisibility.Visible)
                return this.AutomationPeer;

            return GetAutomationParent();
        }
        #endregion

        #region Geometry

        /// <summary>
        /// Gets or sets the frame containing this view, relative to the super view.
        /// </summary>
        /// <remarks>
        /// This property should be considered read-only - it can be read by only written by the current superview's layout definition
        /// when updating its content.
        /// </remarks>
        public Rectangle Frame
        {
            get
            {
                return _dpiFrame.ToPoints(_framePixels);
            }

            set
            {
                // Frame is the user-facing setter in points. During the superview's layout,
                // FramePixels must be used instead.
                if (_superview != null && _superview.IsInLayout)
                {
                    throw new InvalidOperationException("View.Frame shouldn't be used during layout");
                }

                SetFramePixelsUnsafe(_dpiFrame.ToPixels(value));
                _userFrame = value;
            }
        }

        /// <summary>
        /// Gets or sets the frame containing this view in pixels, relative to superview.
        /// </summary>
        /// <remarks>
        /// This property should be considered read-only - it can be read by only written by the current superview's layout definition
        /// when updating its content.
        /// </remarks>
        public RectangleI FramePixels
        {
            get
            {
                return _framePixels;
            }
            set
            {
                // This is the reverse of the Frame rule. With no superview, a root can set its
                // pixels at any time.
                if (_superview != null && !_superview.IsInLayout)
                {
                    throw new InvalidOperationException("FramePixels can only be set by the superview while in layout");
                }
                SetFramePixelsUnsafe(value);
            }
        }

        RectangleI _framePixels;
        VectorI _superOffsetPixels;
        VectorI _hostOffsetPixels;
        Rectangle? _userFrame;


        /// <summary>
        /// An UNSAFE internal function to set the content frame without notifying the superview of the change.
        /// </summary>
        /// <remarks>
        /// This is bad and shouldn't be used unless you really know what you're doing.  It's here for the rare
        /// case where a view wants to set its own geometry outside of a normal layout cycle.
        /// </remarks>
        public void SetFramePixelsUnsafe(RectangleI value)
        {
            // Negative sizes are clamped to zero before the equality test, so a negative request
            // that matches the current empty frame is a no-op.
            if (value.Width < 0)
                value.Width = 0;
            if (value.Height < 0)
                value.Height = 0;

            if (_framePixels == value)
                return;

            // With no host there is nothing to invalidate or notify. The frame is only stored, and
            // the remembered user frame is dropped.
            if (_host == null)
            {
                // If the window isn't open, just set the frame rect and we're done.
                _framePixels = value;
                _userFrame = null;
                return;
            }

            // Check if resizing
            var resized = _framePixels.Size != value.Size;

            // Invalidate old position
            InvalidateSuper();

            // Update the frame
            _framePixels = value;
            HandleGeometryChange(GeometryFlag.FramePosition | (resized ? GeometryFlag.FrameSize : 0));

            // An explicit pixel frame replaces any user frame in points. The Frame setter
            // reassigns _userFrame after this call to keep it.
            _userFrame = null;
        }

        public RectangleI FrameInHostPixels => new RectangleI(_hostOffsetPixels, _framePixels.Size);

        public RectangleI ClippedFrameInHostPixels
        {
            get
            {
                if (_superview == null)
                    return _framePixels;

                RectangleI intersect;

                if (FrameInHostPixels.Intersect(_superview.ClippedFrameInHostPixels, out intersect))
                    return intersect;

                return RectangleI.Empty;
            }
        }


        /// <summary>
        /// Gets the bounds of this view in view coordinates
        /// </summary>
        /// <remarks>
        /// This will be the content size property (unless that's not set and then it'll be all the available bounds)
        /// anchored at the origin.
        /// </remarks>
        public Rectangle ContentBounds => new Rectangle(Topten.GuiKit.Vector.Zero, ContentSize);

        public RectangleI ContentBoundsPixels => DpiContent.ToPixels(ContentBounds);

        public RectangleI VisibleBoundsPixels => DpiContent.ToPixels(VisibleBounds);

        /// <summary>
        /// Get the area of this view that lies within the bounds of its superview
        /// </summary>
        public Rectangle VisibleBounds
        {
            get
            {
                var sz = DpiContent.ToPoints(_framePixels.Size);
                // The visible area starts at the negated content offset and insets, so it is
                // expressed in content coordinates and sized by the frame at content DPI.
                return new Rectangle(-_contentOffset - _contentInsets.TopLeft, sz);
            }
        }

        Size _contentSize;

        VectorI _totalContentOffsetPixels;
        bool _recalcTotalContentOffset = true;

        /// <summary>
        /// Sets the scale, size, offset and insets of this view's content.
        /// </summary>
        /// <param name="scale">The content scale (or null to leave it unchanged)</param>
        /// <param name="size">The dimensions of the actual content (or null to leave it unchanged)</param>
        /// <param name="offset">The position of the content relative to this view (or null to leave it unchanged)</param>
        /// <param name="insets">The content insets (or null to leave them unchanged)</param>
        public void SetContentGeometry(ScaleFactor? scale, Size? size, Vector? offset, EdgeInsets? insets)
        {
            var newScale = scale ?? _contentScale;
            var newContentSize = size ?? _contentSize;
            var newOffset = offset ?? _contentOffset;
            var newInsets = insets ?? _contentInsets;

            GeometryFlag flags = 0;
            // The content scale is stored as a double, so it is cast for comparison with the
            // ScaleFactor argument.
            if ((ScaleFactor)_contentScale != newScale)
                flags |= GeometryFlag.ContentScale;
            if (_contentSize != newContentSize)
                flags |= GeometryFlag.ContentSize;
            if (_contentOffset != newOffset)
                flags |= GeometryFlag.ContentOffset;
            if (_contentInsets != newInsets)
                flags |= GeometryFlag.ContentInsets;

            _contentScale = newScale;
            _contentOffset = newOffset;
            _contentSize = newContentSize;
            _contentInsets = newInsets;

            // The cached total content offset depends on offset, insets and DPI, so it is marked
            // stale before the change is handled.
            _recalcTotalContentOffset = true;

            HandleGeometryChange(flags);
        }

        internal void HandleGeometryChange(GeometryFlag flags)
        {
            if (flags == 0)
                return;

            if ((flags & GeometryFlag.Scale) != 0)
            {
                // A view's frame is measured at its superview's content DPI, and its content DPI
                // adds its own content scale. For example, a host at 1.5 with a content scale of 2
                // gives a frame DPI of 1.5 and a content DPI of 3.
                _dpiFrame = _superview == null ? HostDpiScale : _superview.DpiContent;
                _dpiContent = _dpiFrame * _contentScale;
                _recalcTotalContentOffset = true;
            }

            // A root view sits at the host origin, so both offsets are zero whatever its frame
            // says.
            if (_superview == null)
            {
                _hostOffsetPixels = VectorI.Zero;
                _superOffsetPixels = VectorI.Zero;
            }
            else
            {
                // Offset of this view's origin within the superview's pixel space: frame position
                // plus the superview's content insets and content offset, both scaled at this
                // view's frame DPI (which is the superview's content DPI).
                _superOffsetPixels = _framePixels.TopLeft + _dpiFrame.ToPixels(_superview._contentInsets.TopLeft) + _dpiFrame.ToPixels(_superview._contentOffset);
                // Host offset accumulates down the chain, so the superview's value must already be
                // current; HandleGeometryChange updates a parent before recursing into its
                // children.
                _hostOffsetPixels = _superview.HostOffsetPixels + _superOffsetPixels;
            }

            if ((flags & GeometryFlag.NoRecurse) == 0)
            {
                GeometryFlag forSubViews = 0;

                // Because & binds tighter than |, this tests (flags & ContentOffset) |
                // ContentInsets, which is never zero. Subviews therefore get FramePosition on
                // every non-NoRecurse call.
                if ((flags & GeometryFlag.ContentOffset | GeometryFlag.ContentInsets) != 0)
                {
                    // Notify subviews of offset recalculation
                    forSubViews |= GeometryFlag.FramePosition;
                }

                if ((flags & GeometryFlag.FramePosition) != 0)
                {
                    forSubViews |= GeometryFlag.FramePosition;
                }

                if ((flags & GeometryFlag.Scale) != 0)
                {
                    // Notify subviews of scale change
                    forSubViews |= GeometryFlag.FrameSize | GeometryFlag.FramePosition | GeometryFlag.FrameScale;
                }

                // Spread the word
                if (forSubViews != 0)
                {
                    // Children are told not to call back into OnSubViewGeometryChanged, because
                    // the change came from this view and not from them.
                    forSubViews |= GeometryFlag.NoParentNotify;

                    for (int i = 0; i < _subViews.Count; i++)
                    {
                        var child = _subViews[i];
                        child.HandleGeometryChange(forSubViews);
                    }
                }
            }

            // NoParentNotify stops the superview from being told about a change it started itself.
            if ((flags & GeometryFlag.NoParentNotify) == 0)
            {
                _superview?.OnSubViewGeometryChanged(this, flags);
            }

            OnGeometryChanged(flags);

            if (_host != null)
            {
                _host.FireClippedBoundsChange(this);
            }

            if ((flags & (GeometryFlag.ContentScale|GeometryFlag.ContentSize | GeometryFlag.ContentOffset | GeometryFlag.ContentInsets | GeometryFlag.FrameSize)) != 0)
            {
                (this as IViewWithClippedBounds)?.OnClippedBoundsChanged();
            }

            // A moved frame leaves stale pixels at the new spot in the superview, so the superview
            // area is invalidated as well as this view.
            if ((flags & GeometryFlag.FramePosition) != 0)
            {
                InvalidateSuper();
            }

            Invalidate();
        }

        /// <summary>
        /// Gets or sets the visual scale factor applied to this content
        /// </summary>
        public ScaleFactor ContentScale
        {
            get
            {
                return _contentScale;
            }
            set
            {
                SetContentGeometry(value, null, null, null);
            }
        }

        /// <summary>
        /// Gets or sets the position offset of the content view, relative to this view
        /// </summary>
        public Vector ContentOffset
        {
            get
            {
                return _contentOffset;
            }
            set
            {
                SetContentGeometry(null, null, value, null);
            }
        }

        /// <summary>
        /// Gets or sets the size of the content view, not including the offset
        /// </summary>
        public Size ContentSize
        {
            get
            {
                // Unless a content size was set explicitly, the content size tracks the frame
                // minus the insets.
                if (_useFrameForContentSize)
                {
                    return AvailableContentSize;
                }
                return _contentSize;
            }
            set
            {
                _useFrameForContentSize = false;
                SetContentGeometry(null, value, null, null);
            }
        }

        /// <summary>
        /// Toggles whether to use the frame size for the content size property
        /// </summary>
        public bool UseFrameForContentSize
        {
            get
            {
                return _useFrameForContentSize;
            }
            set
            {
                if (_useFrameForContentSize != value)
                {
                    _useFrameForContentSize = value;
                    // The current (possibly frame-derived) size is passed in, so ContentSize flags
                    // are raised only if the effective value differs.
                    SetContentGeometry(null, ContentSize, null, null);
                }
            }
        }

        /// <summary>
        /// Gets or sets the locations of the content area relative to the super view's frame
        /// </summary>
        /// <remarks>
        /// Typically this insets content away from the edges of the super view's frame.
        /// </remarks>
        public EdgeInsets ContentInsets
        {
            get
            {
                return _contentInsets;
            }
            set
            {
                SetContentGeometry(null, null, null, value);
            }
        }

        /// <summary>
        /// Gets the size of this views of content, given its current frame size and content insets
        /// </summary>
        public Size AvailableContentSize => _dpiContent.ToPoints(_framePixels.Size - _dpiContent.TotalSize(_contentInsets));

        /// <summary>
        /// Gets the size of this views of content, given its current frame size and content insets
        /// </summary>
        public SizeI AvailableContentSizePixels => _framePixels.Size - _dpiContent.TotalSize(_contentInsets);


        /// <summary>
        /// Gets the total offset applied to the content:  T = -C + ContentInsets
        /// </summary>
        VectorI TotalContentOffsetPixels
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                if (_recalcTotalContentOffset)
                {
                    // Pixels from content offset plus top-left insets, both at content DPI. For
                    // example, an offset of (-10,0) and insets of (4,4) at DPI 2 give (-12,8).
                    _totalContentOffsetPixels = _dpiContent.ToPixels(_contentOffset) + _dpiContent.ToPixels(_contentInsets.TopLeft);
                    _recalcTotalContentOffset = false;
                }

                return _totalContentOffsetPixels;
            }
        }

        internal Vector TotalContentOffset => _dpiContent.ToPoints(TotalContentOffsetPixels);

        internal VectorI HostOffsetPixels => _hostOffsetPixels;

        #endregion

        #region Coordinate Conversions

        /// <summary>
        /// Converts from view coordinates to absolute pixel coordinates relative to the top-left corner of the host control
        /// </summary>
        /// <param name="point">The point to convert</param>
        /// <returns>The converted position</returns>
        public VectorI ToHostPixels(Vector point)
        {
            // Point in content coordinates, scaled to pixels, then moved by the content offset and
            // insets, then by this view's origin in the host.
            return _hostOffsetPixels + _dpiContent.ToPixels(point) + TotalContentOffsetPixels;
        }

        /// <summary>
        /// Converts from absolute pixel coordinates relative to the top-left corner of the host control to view coordinates
        /// </summary>
        /// <param name="point">The point to convert</param>
        /// <returns>The converted position</returns>
        public Vector FromHostPixels(VectorI point)
        {
            // Exact inverse of ToHostPixels: subtracts both offsets in pixels first, then divides
            // by the content DPI.
            return _dpiContent.ToPoints(point - _hostOffsetPixels - TotalContentOffsetPixels);
        }

        /// <summary>
        /// Converts from view coordinates to absolute pixel coordinates relative to the top-left corner of the host control
        /// </summary>
        /// <param name="rect">The rectangle to convert</param>
        /// <returns>The converted rectangle</returns>
        public RectangleI ToHostPixels(Rectangle rect)
        {
            // Both corners are converted separately so rounding to pixels is applied to each edge
            // and not to the size.
            return RectangleI.FromCoords(ToHostPixels(rect.TopLeft), ToHostPixels(rect.BottomRight));
        }

        /// <summary>
        /// Converts from absolute pixel coordinates relative to the top-left corner of the host control to view coordinates
        /// </summary>
        /// <param name="rect">The rectangle to convert</param>
        /// <returns>The converted rectangle</returns>
        public Rectangle FromHostPixels(RectangleI rect)
        {
            return Rectangle.FromCoords(FromHostPixels(rect.TopLeft), FromHostPixels(rect.BottomRight));
        }

        /// <summary>
        /// Converts from view coordinates to host points coordinates relative to the top-left corner of the host control
        /// </summary>
        /// <param name="point">The point to convert</param>
        /// <returns>The converted position</returns>
        public Vector ToHost(Vector point)
        {
            return HostDpiScale.ToPoints(ToHostPixels(point));
        }

        /// <summary>
        /// Converts from absolute host points coordinates relative to the top-left corner of the host control to view coordinates
        /// </summary>
        /// <param name="point">The point to convert</param>
        /// <returns>The converted position</returns>
        public Vector FromHost(Vector point)
        {
            return FromHostPixels(HostDpiScale.ToPixels(point));
        }

        /// <summary>
        /// Converts from view coordinates to absolute host points coordinates relative to the top-left corner of the host control
        /// </summary>
        /// <param name="rect">The rect to convert</param>
        /// <returns>The converted rectangle</returns>
        public Rectangle ToHost(Rectangle rect)
        {
            return Rectangle.FromCoords(ToHost(rect.TopLeft), ToHost(rect.BottomRight));
        }

        /// <summary>
        /// Converts from host coordinates to view coordinates
        /// </summary>
        /// <param name="rect">The rectangle to convert</param>
        /// <returns>The converted rectangle</returns>
        public Rectangle FromHost(Rectangle rect)
        {
            return Rectangle.FromCoords(FromHost(rect.TopLeft), FromHost(rect.BottomRight));
        }

        /// <summary>
        /// Converts from this view's coordinates to another view's.
        /// </summary>
        /// <param name="targetView">The target view</param>
        /// <param name="point">The position to convert</param>
        /// <returns>The coverted position relative to the target view</returns>
        public Vector ConvertCoordsTo(View targetView, Vector point)
        {
            // Goes through host pixels, so the two views only need to share a host and need not be
            // related.
            return targetView.FromHostPixels(ToHostPixels(point));
        }

        /// <summary>
        /// Converts from this view's coordinates to another view's.
        /// </summary>
        /// <param name="targetView">The target view</param>
        /// <param name="rect">The rectangle to convert</param>
        /// <returns>The converted rectangle</returns>
        public Rectangle ConvertCoordsTo(View targetView, Rectangle rect)
        {
            return Rectangle.FromCoords(ConvertCoordsTo(targetView, rect.TopLeft), ConvertCoordsTo(targetView, rect.BottomRight));
        }

        #endregion

        #region Host

        /// <summary>
        /// Marks this view as a navigation root
        /// </summary>
        public bool IsNavigationRoot
        {
            get
            {
                if (_isNavigationRoot.HasValue)
                    return _isNavigationRoot.Value;
                // With no explicit value, only a root view counts as a navigation root.
                return Superview == null;
            }
            set
            {
                _isNavigationRoot = value;
            }
        }

        /// <summary>
        /// Gets or sets whether a view wants to receive animation timer callbacks
        /// </summary>
        /// <remarks>
        /// Animation timer callbacks are sent to all views that want it when any one view
        /// requests an animation frame.  Views should check the current animation time 
        /// were necessary.
        /// </remarks>
        public bool WantsAnimationTimer
        {
            get
            {
                return _wantsAnimationTimer;
            }
            set
            {
                if (_wantsAnimationTimer == value)
                    return;
                _wantsAnimationTimer = value;
                StartStopAnimationTimer();
            }
        }

        void IAnimationTimerListener.OnAnimationTimer()
        {
            OnAnimationTimer();
        }

        #endregion

        #region WindowContent

        /// <summary>
        /// Creator function for WindowCore containing this view
        /// </summary>
        /// <returns>A WindowCore instance</returns>
        IWindowClient IWindowContentObject.CreateWindowClient()
        {
            return new ViewHost(this);
        }
        #endregion

        #region Broadcasts

        /// <summary>
        /// Send a broadcast message to this view and all subviews
        /// </summary>
        /// <param name="obj">The message to send</param>
        public void Broadcast(object obj)
        {
            OnBroadcast(obj);
            foreach (var v in SubViews)
            {
                v.Broadcast(obj);
            }
        }
        #endregion

        #region Layout

        /// <summary>
        /// Performs any pending layout on the host
        /// </summary>
        public void UpdateLayout()
        {
            _host?.UpdateLayout();
        }

        /// <summary>
        /// Lays out this view (if needed) and all its subviews
        /// </summary>
        public void LayoutSubviews()
        {
            if (_inLayout)
                return;

            // _inLayout guards against re-entry from OnLayoutSubviews. Children are visited even
            // if this view didn't need layout, because their own flags may be set.
            if (_needsLayout)
            {
                _inLayout = true;
                OnLayoutSubviews();
                _inLayout = false;
                // The flag is cleared only after OnLayoutSubviews returns. An exception would
                // leave _inLayout true and block later layout of this view.
                _needsLayout = false;
            }

            foreach (var child in _subViews)
            {
                child.LayoutSubviews();
            }
        }

        /// <summary>
        /// Gets whether this view is currently laying out its subviews
        /// </summary>
        public bool IsInLayout => _inLayout;

        /// <summary>
        /// Gets or sets the requested width of the view
        /// </summary>
        public virtual double Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets or sets the requested height of the view
        /// </summary>
        public virtual double Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets or sets the weight of this view when layout uses weights
        /// </summary>
        public double Weight
        {
            get
            {
                return _weight;
            }
            set
            {
                _weight = value;
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets or sets the minimum width to allocate to this child view
        /// </summary>
        public double? MinWidth
        {
            get
            {
                return _minWidth;
            }
            set
            {
                _minWidth = value;
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets or sets the minimum height to allocate to this child view
        /// </summary>
        public double? MinHeight
        {
            get
            {
                return _minHeight;
            }
            set
            {
                _minHeight = value;
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets or sets the preferred width to allocate to this child view
        /// </summary>
        public double? PreferredWidth
        {
            get
            {
                return _preferredWidth;
            }
            set
            {
                _preferredWidth = value;
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets or sets the preferred height to allocate to this child view
        /// </summary>
        public double? PreferredHeight
        {
            get
            {
                return _preferredHeight;
            }
            set
            {
                _preferredHeight = value;
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets or sets the maximum width to allocate to this child view
        /// </summary>
        public double? MaxWidth
        {
            get
            {
                return _maxWidth;
            }
            set
            {
                _maxWidth = value;
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets or sets the maximum height to allocate to this child view
        /// </summary>
        public double? MaxHeight
        {
            get
            {
                return _maxHeight;
            }
            set
            {
                _maxHeight = value;
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// Number of rows spanned in grid layouts
        /// </summary>
        public int RowSpan
        {
            get { return _rowSpan; }
            set { _rowSpan = value; InvalidateMeasure(); }
        }

        /// <summary>
        /// Number of columns spanned in grid layouts
        /// </summary>
        public int ColumnSpan
        {
            get { return _columnSpan; }
            set { _columnSpan = value; InvalidateMeasure(); }
        }

        /// <summary>
        /// Gets or sets the margins taken around the view not available for layout
        /// </summary>
        public EdgeInsets Margins
        {
            get
            {
                return _margins;
            }
            set
            {
                _margins = value;
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets or sets the left margin taken around the view not available for layout
        /// </summary>
        public double MarginLeft
        {
            get
            {
                return Margins.Left;
            }
            set
            {
                _margins.Left = value;
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets or sets the right margin taken around the view not available for layout
        /// </summary>
        public double MarginRight
        {
            get
            {
                return Margins.Right;
            }
            set
            {
                _margins.Right = value;
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets or sets the top margin taken around the view not available for layout
        /// </summary>
        public double MarginTop
        {
            get
            {
                return Margins.Top;
            }
            set
            {
                _margins.Top = value;
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets or sets the bottom margin taken around the view not available for layout
        /// </summary>
        public double MarginBottom
        {
            get
            {
                return Margins.Bottom;
            }
            set
            {
                _margins.Bottom = value;
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gets or sets the way a view is positioned within the space available
        /// </summary>
        public Gravity GravityOverride
        {
            get
            {
                return _gravityOverride;
            }
            set
            {
                _gravityOverride = value;
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// Convenience property to access Visibility.Gone
        /// </summary>
        public bool Gone
        {
            get
            {
                // ExcludeFromLayout counts as Gone for layout but as not Hidden for drawing, so
                // such a view still draws.
                return this.Visibility == GuiKit.Visibility.Gone || this.Visibility == GuiKit.Visibility.ExcludeFromLayout;
            }
            set
            {
                this.Visibility = value ? GuiKit.Visibility.Gone : GuiKit.Visibility.Visible;
            }
        }

        /// <summary>
        /// Convenience property to access Visibility.Hidden
        /// </summary>
        public bool Hidden
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                // A view is hidden only when Invisible or Gone. ExcludeFromLayout views still draw
                // and hit-test.
                return _visibility != GuiKit.Visibility.Visible && _visibility != GuiKit.Visibility.ExcludeFromLayout;
            }
            set
            {
                this.Visibility = value ? GuiKit.Visibility.Invisible : GuiKit.Visibility.Visible;
            }
        }

        /// <summary>
        /// Convenience property to access Visibility.Visible
        /// </summary>
        public bool Visible
        {
            get
            {
                return !Hidden;
            }
            set
            {
                Hidden = !value;
            }
        }


        static bool DoesAffectLayout(Visibility vis)
        {
            // Visible and Invisible views take space in layout. Gone and ExcludeFromLayout do not,
            // so switching between the two groups needs a remeasure.
            return vis == GuiKit.Visibility.Visible || vis == GuiKit.Visibility.Invisible;
        }


        /// <summary>
        /// Gets or sets the view that was last clicked with the mouse
        /// </summary>
        public static View LastClickedView { get; set; }

        #endregion

        #region Visibility

        /// <summary>
        /// Gets or sets the visibility of this control
        /// </summary>
        public Visibility Visibility
        {
            get
            {
                return _visibility;
            }
            set
            {
                if (_visibility != value)
                {
                    bool wasHidden = Hidden;
                    bool wasLayout = DoesAffectLayout(_visibility);
                    bool nowLayout = DoesAffectLayout(value);
                    bool visChanged = wasLayout != nowLayout;

                    // OnVisibilityChanging runs while the old state still holds, so the base class
                    // can invalidate the area the view is leaving.
                    OnVisibilityChanging();
                    _visibility = value;
                    OnVisibilityChanged();

                    if (visChanged)
                    {
                        InvalidateMeasure();
                    }

                    // Automation structure changes only when drawn visibility flips, not on moves
                    // between Gone and Invisible.
                    if (wasHidden != Hidden)
                    {
                        if (_superview != null)
                            _superview.FireAutomationStructureChanged();
                    }
                }
            }
        }
        #endregion

        #region MousePresence

        /// <summary>
        /// Gets whether the mouse is currently present over the view
        /// </summary>
        public Presence MousePresence
        {
            get
            {
                return _mousePresence;
            }
            internal set
            {
                if (_mousePresence == value)
                    return;

                _mousePresence = value;
                OnMousePresenceChanged();
            }
        }

        /// <summary>
        /// Called when the mouse presence changes - updates the hover control states
        /// </summary>
        protected virtual void OnMousePresenceChanged()
        {
            // Both hover bits are cleared first, so at most one of them is ever set.
            var state = ControlState & ~(ControlState.Hover | ControlState.ContainsHover);
            switch (_mousePresence)
            {
                case Presence.Present:
                    state |= ControlState.Hover;
                    break;

                case Presence.PresentInSubview:
                    state |= ControlState.ContainsHover;
                    break;
            }
            ControlState = state;
        }

        #endregion

        #region Menu

        /// <summary>
        /// Displays a context menu at point
        /// </summary>
        /// <param name="menu">The menu to show</param>
        /// <param name="point">The point to show it in</param>
        /// <param name="pointerKind">The pointer kind that initiated the show</param>
        public void TrackPopupMenu(Menu menu, Vector point, PointerKind pointerKind)
        {
            if (Host?.WindowCore == null)
                return;

            var wnd = Host.WindowCore;
            menu.TrackPopup(wnd, ToHost(new Rectangle(point, Size.Empty)), Gravity.Start | Gravity.Bottom, pointerKind);
        }

        /// <summary>
        /// Displays a context menu aligned with a position in the bounds of this view
        /// </summary>
        /// <param name="menu">The menu to show</param>
        /// <param name="position">A multiple of Gravity representing where to align it</param>
        /// <param name="pointerKind">The pointer kind that initiated the show</param>
        public void TrackPopupMenu(Menu menu, Gravity position, PointerKind pointerKind)
        {
            if (Host?.WindowCore == null)
                return;

            var wnd = Host.WindowCore;
            menu.TrackPopup(wnd, ToHost(VisibleBounds), position, pointerKind);
        }
        #endregion

        #region ControlState

        public virtual ControlState ControlState
        {
            get
            {
                // The host's shared bits are combined into every read. Without a host, only the
                // view's own bits are returned.
                return _controlState | (_host == null ? ControlState.None : _host.GetSharedControlState());
            }
            set
            {
                // Setting ControlState must keep the shared bits it read. Code that cleared or
                // added shared bits would throw here; only the host changes them.
                if ((this.ControlState & ControlState.SharedMask) != (_host == null ? ControlState.None : _host.GetSharedControlState()))
                {
                    throw new InvalidOperationException("The host control state can't be modified by setting the ControlState property");
                }

                if (this.ControlState != value)
                {
                    var oldState = _controlState & ~ControlState.SharedMask;
                    // Only normal bits are stored. The old state passed to the handler is rebuilt
                    // with the host's current shared bits.
                    _controlState = value & ~ControlState.SharedMask;
                    OnControlStateChanged(oldState | (_host == null ? ControlState.None : _host.GetSharedControlState()));
                }
            }
        }

        /// <summary>
        /// Gets or sets whether this view is enabled
        /// </summary>
        /// <remarks>
        /// Disabled views show an appropriate appearance and don't respond to user input.
        /// </remarks>
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                if (_enabled == value)
                    return;

                _enabled = value;
                BroadcastEnabledChanged();
            }
        }

        private void BroadcastEnabledChanged()
        {
            bool superEnabled = true;
            if (_superview != null)
            {
                // Disabled is inherited: a view is disabled if it or any ancestor is disabled.
                superEnabled = (_superview.ControlState & ControlState.Disabled) == 0;
            }

            var newState = (this.ControlState & ~ControlState.Disabled) | ((_enabled && superEnabled) ? ControlState.None : ControlState.Disabled);

            // Stopping when nothing changed also stops recursion into an unchanged subtree.
            if (newState == this.ControlState)
                return;

            this.ControlState = newState;

            foreach (var child in _subViews)
            {
                child.BroadcastEnabledChanged();
            }
        }

        public void SetControlStateRecursive(ControlState mask, ControlState state)
        {
            this.ControlState = (this.ControlState & ~mask) | state;

            foreach (var c in SubViews)
            {
                c.SetControlStateRecursive(mask, state);
            }
        }

        /// <summary>
        /// Gets or sets whether this view is selected
        /// </summary>
        /// <remarks>
        /// Selected views show an appropriate appearance.
        /// </remarks>
        public bool StateSelected
        {
            get
            {
                return (ControlState & ControlState.Selected) != 0;
            }
            set
            {
                ControlState = (ControlState & ~ControlState.Selected) | (value ? ControlState.Selected : 0);
            }
        }

        /// <summary>
        /// Gets or sets whether this view is checked
        /// </summary>
        /// <remarks>
        /// Checked views show an appropriate appearance.
        /// </remarks>
        public bool StateChecked
        {
            get
            {
                return (ControlState & ControlState.Checked) != 0;
            }
            set
            {
                ControlState = (ControlState & ~ControlState.Checked) | (value ? ControlState.Checked : 0);
            }
        }

        /// <summary>
        /// Gets or sets whether this view has a local focus
        /// </summary>
        /// <remarks>
        /// Indicates that this view will receive focus when when attempting to focus its containing local focus container.
        /// </remarks>
        public bool StateLocalFocus
        {
            get
            {
                return (ControlState & ControlState.LocalFocus) != 0;
            }
            set
            {
                ControlState = (ControlState & ~ControlState.LocalFocus) | (value ? ControlState.LocalFocus : 0);
            }
        }

        /// <summary>
        /// Gets whether this view has inactive focus
        /// </summary>
        public bool StateFocused
        {
            get
            {
                return (ControlState & ControlState.Focused) != 0;
            }
            set
            {
                ControlState = (ControlState & ~ControlState.Focused) | (value ? ControlState.Focused : 0);
            }
        }

        /// <summary>
        /// Gets whether this view has inactive focus somewhere in its hierarchy
        /// </summary>
        public bool StateContainsFocus
        {
            get
            {
                return (ControlState & ControlState.ContainsFocus) != 0;
            }
            set
            {
                ControlState = (ControlState & ~ControlState.ContainsFocus) | (value ? ControlState.ContainsFocus : 0);
            }
        }

        /// <summary>
        /// Gets whether a container owning the focused view also owns the active focus
        /// </summary>
        public bool StateContainerFocus
        {
            get
            {
                return (ControlState & ControlState.ContainerFocused) != 0;
            }
            set
            {
                ControlState = (ControlState & ~ControlState.ContainerFocused) | (value ? ControlState.ContainerFocused : 0);
            }
        }

        /// <summary>
        /// Gets or sets whether the view is pressed
        /// </summary>
        /// <remarks>
        /// Pressed views show an appropriate appearance.
        /// </remarks>
        public bool StatePressed
        {
            get
            {
                return (ControlState & ControlState.Pressed) != 0;
            }
            set
            {
                ControlState = (ControlState & ~ControlState.Pressed) | (value ? ControlState.Pressed : 0);
            }
        }

        /// <summary>
        /// Gets or sets whether the view is disabled
        /// </summary>
        /// <remarks>
        /// Disabled views show an appropriate appearance, and typically don't respond to user input.
        /// </remarks>
        public bool StateDisabled
        {
            get
            {
                return (ControlState & ControlState.Disabled) != 0;
            }
            set
            {
                ControlState = (ControlState & ~ControlState.Disabled) | (value ? ControlState.Disabled : 0);
            }
        }

        /// <summary>
        /// Gets or sets whether the view is displaying its default appearance
        /// </summary>
        public bool StateDefault
        {
            get
            {
                return (ControlState & ControlState.Default) != 0;
            }
            set
            {
                ControlState = (ControlState & ~ControlState.Default) | (value ? ControlState.Default : 0);
            }
        }

        /// <summary>
        /// Whether to show current item highlight
        /// </summary>
        public bool StateCurrentItem
        {
            get
            {
                return (ControlState & ControlState.CurrentItem) != 0;
            }
            set
            {
                ControlState = (ControlState & ~ControlState.CurrentItem) | (value ? ControlState.CurrentItem : 0);
            }
        }

        /// <summary>
        /// Whether to show the indeterminate state
        /// </summary>
        public bool StateIndeterminate
        {
            get
            {
                return (ControlState & ControlState.Indeterminate) != 0;
            }
            set
            {
                ControlState = (ControlState & ~ControlState.Indeterminate) | (value ? ControlState.Indeterminate : 0);
            }
        }

        /// <summary>
        /// Wether to show the error state
        /// </summary>
        public bool StateError
        {
            get
            {
                return (ControlState & ControlState.Error) != 0;
            }
            set
            {
                ControlState = (ControlState & ~ControlState.Error) | (value ? ControlState.Error : 0);
            }
        }

        /// <summary>
        /// Whether to show the alternate state
        /// </summary>
        public bool StateAlternate
        {
            get
            {
                return (ControlState & ControlState.Alternate) != 0;
            }
            set
            {
                ControlState = (ControlState & ~ControlState.Alternate) | (value ? ControlState.Alternate : 0);
            }
        }

        /// <summary>
        /// Wether to show the user hidden state
        /// </summary>
        public bool StateUserHidden
        {
            get
            {
                return (ControlState & ControlState.UserHidden) != 0;
            }
            set
            {
                ControlState = (ControlState & ~ControlState.UserHidden) | (value ? ControlState.UserHidden : 0);
            }
        }

        /// <summary>
        /// Whether to show the inactive state
        /// </summary>
        public bool StateInactive
        {
            get
            {
                return (ControlState & ControlState.Inactive) != 0;
            }
            set
            {
                ControlState = (ControlState & ~ControlState.Inactive) | (value ? ControlState.Inactive : 0);
            }
        }

        /// <summary>
        /// Gets whether the state has been activated to show mnemonics
        /// </summary>
        public bool StateShowMnemonics
        {
            get
            {
                if (_host == null)
                    return false;

                return (_host.GetSharedControlState() & ControlState.ShowMnemonics) != 0;
            }
        }

        /// <summary>
        /// Gets whether the state has been activated to show focus rectangles
        /// </summary>
        public bool StateShowFocusRects
        {
            get
            {
                if (_host == null)
                    return false;

                return (_host.GetSharedControlState() & ControlState.ShowFocus) != 0;
            }
        }

        #endregion

        #region SubViews

        /// <summary>
        /// Enumerates all subviews of this view (recursive)
        /// </summary>
        /// <param name="includeSelf">True to include this view in the enumeration</param>
        /// <returns>An enumeration of views</returns>
        public IEnumerable<View> AllSubViews(bool includeSelf)
        {
            if (includeSelf)
            {
                // Depth-first and pre-order, including this view. This order is the tab order used
                // by FindNextView.
                return Enumerable.Repeat(this, 1).SelectRecursive(x => x._subViews);
            }
            else
            {
                return _subViews.SelectRecursive(x => x._subViews);
            }
        }

        /// <summary>
        /// Enumerates all subviews of this view (recursive) filtered by a selection predicate
        /// </summary>
        /// <param name="includeSelf">True to include this view in the enumeration</param>
        /// <param name="predicate">A filter function.  If this returns false, the view is excluded from the enumeration and its children are NOT recursed.</param>
        /// <returns>An enumeration of views</returns>
        public IEnumerable<View> AllSubViews(bool includeSelf, Func<View, bool> predicate)
        {
            if (includeSelf)
            {
                // The predicate is applied to every subview, top-level ones included. This view
                // is always included.
                return Enumerable.Repeat(this, 1).Concat(_subViews.Where(predicate).SelectRecursive(x => x._subViews.Where(predicate)));
            }
            else
            {
                return _subViews.Where(predicate).SelectRecursive(x => x._subViews.Where(predicate));
            }
        }

        /// <summary>
        /// Finds the next view that should take focus when tabbing for a given tab direction
        /// </summary>
        /// <param name="direction">The direction to scan (+1 or -1)</param>
        /// <param name="wrap">True to wrap the search when it finds the end of the list</param>
        /// <returns>A view or null if there are no suitable tab stop views.</returns>
        public View FindNextTabStop(int direction, bool wrap = true)
        {
            return FindNextTabStop(InactiveFocusedView, direction, wrap);
        }

        /// <summary>
        /// Finds the next view that should take focus when tabbing for a given tab direction from a specific view
        /// </summary>
        /// <param name="from">The view from which to start the search</param>
        /// <param name="direction">The direction to scan (+1 or -1)</param>
        /// <param name="wrap">True to wrap the search when it finds the end of the list</param>
        /// <returns>A view or null if there are no suitable tab stop views.</returns>
        public View FindNextTabStop(View from, int direction, bool wrap = true)
        {
            // The search starts from the nearest tab-stop ancestor of the current focus, so
            // tabbing out of a composite skips its inner views.
            return FindNextView(
                        from?.SuperTabStopView, 
                        direction, 
                        x => x.TakesFocus && x.TabStop && !x.StateDisabled && x.IsSuperVisible, 
                        wrap);
        }

        /// <summary>
        /// Finds the next view that should take focus when tabbing for a given tab direction from a specific view
        /// </summary>
        /// <param name="from">The view from which to start the search</param>
        /// <param name="direction">The direction to scan (+1 or -1)</param>
        /// <param name="predicate">A function to filter potential candidates</param>
        /// <param name="wrap">True to wrap the search when it finds the end of the list</param>
        /// <returns>A view or null if there are no suitable tab stop views.</returns>
        public View FindNextView(View from, int direction, Func<View, bool> predicate, bool wrap = true)
        {
            // Get a list of all focusable views
            var list = AllSubViews(true).ToList();
            if (list.Count == 0)
            {
                return null;
            }

            // Get index of initial view
            int FirstIndex = list.IndexOf(from);
            // When nothing is focused, a forward search starts before index 0 and a backward
            // search starts after the last item.
            if (FirstIndex<0 && direction<0)
            {
                FirstIndex = list.Count;
            }
            if (FirstIndex < 0)
                FirstIndex = 0;

            // Set index
            int index = FirstIndex;

            // Walk it backwards
            while (true)
            {
                index += direction;
                if (index>=list.Count)
                {
                    if (!wrap)
                        return null;
                    index = 0;
                }

                if (index<0)
                {
                    if (!wrap)
                        return null;
                    index = list.Count - 1;
                }
                
                // A full lap back to the start means no other view matched; the start view itself
                // is never returned. With no start view, a forward search ends when it returns to
                // index 0, so index 0 is only checked when searching backward.
                if (index == FirstIndex)
                    return null;

                // Check this one.
                if (predicate(list[index]))
                {
                    return list[index];
                }
            }
        }
        #endregion

        #region SubView Searching

        /// <summary>
        /// Finds the first parent of a given type
        /// </summary>
        /// <typeparam name="T">The type to search for (normally a GuiKit.Window)</typeparam>
        /// <returns>A parent view</returns>
        public T SuperviewOfType<T>() where T:class
        {
            if (_superview == null)
            {
                // At the top of the tree, the search falls back to the containing window.
                return this.ContainingWindow as T;
            }

            var parent = _superview as T;
            if (parent != null)
                return parent;

            return _superview.SuperviewOfType<T>();
        }

        /// <summary>
        /// Checks whether a view is a subview of this one
        /// </summary>
        /// <param name="subview">The suspected subview</param>
        /// <returns>True if the specified view is a subview of this one</returns>
        public bool IsSuperviewOf(View subview)
        {
            // Starts from the subview's parent, so a view is never its own superview.
            while (subview != null)
            {
                subview = subview.Superview;
                if (subview == this)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Checks whether a view is a subview of this one (or the same view)
        /// </summary>
        /// <param name="subview">The suspected subview</param>
        /// <returns>True if the specified view is this view or a subview of it</returns>
        public bool IsSuperviewOrSame(View subview)
        {
            return subview == this || IsSuperviewOf(subview);
        }

        /// <summary>
        /// Checks whether a view is a direct of this one
        /// </summary>
        /// <param name="superview">The suspected superview</param>
        /// <returns>True if the specified view is a superview of this one</returns>
        public bool IsSubviewOf(View superview)
        {
            return superview.IsSuperviewOf(this);
        }

        /// <summary>
        /// Checks whether a view is a superview of this one (or the same view)
        /// </summary>
        /// <param name="superview">The suspected superview</param>
        /// <returns>True if the specified view is this view or a superview of it</returns>
        public bool IsSubviewOrSame(View superview)
        {
            return superview == this || IsSubviewOf(superview);
        }

        #endregion

        #region Tooltips

        /// <summary>
        /// Gets or sets the TooltipInfo to be used to describe this view
        /// </summary>
        public TooltipInfo TooltipInfo { get; set; }

        /// <summary>
        /// Called when a view needs to fetch the tooltip details for this view
        /// </summary>
        /// <param name="pt">The position the tip was triggered for (null if unknown)</param>
        /// <returns>The tip info, or null if there's no info to display</returns>
        public virtual TooltipInfo OnGetTooltipInfo(Vector? pt)
        {
            return TooltipInfo?.Resolve(this);
        }

        /// <summary>
        /// Finds the nearest tip info to display
        /// </summary>
        /// <remarks>
        /// This hunts in order from this view through its parent views until 
        /// it finds a view returning valid Tooltip Info.
        /// </remarks>
        /// <param name="pt">The position the tip is requested for (or null if unknown)</param>
        /// <returns>The tooltip info or null if a tooltip shouldn't be shown</returns>
        public TooltipInfo FindTooltipInfo(Vector? pt, out View fromView)
        {
            for (var v=this; v!=null; v=v.Superview)
            {
                // The same point is converted into each ancestor's own coordinates before asking
                // that ancestor for a tooltip.
                var p = (pt == null || v == this) ? pt : ConvertCoordsTo(v, pt.Value);
                var ti = v.OnGetTooltipInfo(p);
                if (ti != null)
                {
                    fromView = v;
                    return ti;
                }
            }

            fromView = null;
            return null;
        }

        public TooltipInfo FindTooltipInfo(Vector? pt = null)
        {
            return FindTooltipInfo(pt, out var dont_care);
        }

        /// <summary>
        /// Called when a TooltipInfo struct encounters a {placeholder}
        /// </summary>
        /// <param name="name">The placeholder name</param>
        /// <returns>The model value to be used in the tooltip, or null to use the default</returns>
        public virtual string GetTooltipPlaceholder(string name)
        {
            return null;
        }

        #endregion

        #region Meta Data
        /// <summary>
        /// Gets a collection of free-form metadata objects associated with this view
        /// </summary>
        public Dictionary<string, object> MetaData { get; set; }

        /// <summary>
        /// Convenience function to populate the meta data collection
        /// </summary>
        public IDictionary<string, object> LoadMetaData
        {
            set
            {
                if (MetaData == null)
                {
                    MetaData = new Dictionary<string, object>();
                }
                foreach (var i in value)
                {
                    // Add throws on a key that is already in the dictionary.
                    MetaData.Add(i.Key, i.Value);
                }
            }
        }

        /// <summary>
        /// Gets a meta data object, or default(T) if not found
        /// </summary>
        /// <typeparam name="T">The object type (normally a wrapping type to avoid boxing)</typeparam>
        /// <param name="name">The meta data object name</param>
        /// <returns>The meta data object</returns>
        public T GetMetaData<T>(string name)
        {
            if (MetaData == null)
                return default(T);
            object res;
            if (!MetaData.TryGetValue(name, out res))
                return default(T);
            // The cast throws if the stored value is not a T; only a missing key or a null
            // dictionary gives default.
            return (T)res;
        }
        #endregion

        #region HitTesting

        /// <summary>
        /// Hit test the automation hierarchy
        /// </summary>
        /// <param name="pointPixels">The position in the window (relative to the top-left of this view, ie: probably the window)</param>
        /// <returns>The hit peer, or null</returns>
        public virtual AutomationPeer HitTestAutomation(VectorI pointPixels)
        {
            if (Visibility != Visibility.Visible)
                return null;

            if (AutomationVisibility == AutomationVisibility.Hidden)
                return null;

            if (!_framePixels.Contains(pointPixels))
                return null;

            // Moves the point into this view's content space, the same space subview frames use.
            pointPixels -= _framePixels.TopLeft + DpiContent.ToPixels(_contentInsets.TopLeft) + DpiContent.ToPixels(_contentOffset);

            // The z-order list is walked backwards, so views at the end of the list are tested
            // first and win over views before them.
            for (int i = SubViewsByZOrder.Count - 1; i >= 0; i--)
            {
                var result = SubViewsByZOrder[i].HitTestAutomation(pointPixels);
                if (result != null)
                    return result;
            }

            if (AutomationVisibility == AutomationVisibility.Visible)
                return this.AutomationPeer;
            else
                return null;
        }

        /// <summary>
        /// Hit test the view hierarchy
        /// </summary>
        /// <param name="pointerKind">The kind of pointer doing the hit test</param>
        /// <param name="pointPixels">The position in the window (relative to the top-left of this view, ie: probably the window)</param>
        /// <param name="excludeDisabled">True to exclude disabled views</param>
        /// <returns>The hit view, or null</returns>
        public virtual View HitTest(PointerKind pointerKind, VectorI pointPixels, bool excludeDisabled)
        {
            if (Hidden)
                return null;

            if (excludeDisabled && StateDisabled)
                return null;

            if (!_framePixels.Contains(pointPixels))
                return null;

            pointPixels -= _framePixels.TopLeft + DpiContent.ToPixels(_contentInsets.TopLeft) + DpiContent.ToPixels(_contentOffset);

            for (int i = SubViewsByZOrder.Count - 1; i >= 0; i--)
            {
                var result = SubViewsByZOrder[i].HitTest(pointerKind, pointPixels, excludeDisabled);
                if (result != null)
                    return result;
            }

            // Only reached when the point is inside this frame, so a miss in every subview still
            // returns this view.
            return this;
        }
        #endregion

        #region TouchKind

        public static PointerKind GetPointerKind(int pointerId)
        {
            return PointerId.GetPointerKind(pointerId);
        }

        #endregion

        #region EnsureVisible

        /// <summary>
        /// Asks the superviews to bring this view into view
        /// </summary>
        public virtual void EnsureVisible()
        {
            EnsureVisible(VisibleBounds);
        }

        /// <summary>
        /// Asks the superviews to bring a rectangle of this view into view
        /// </summary>
        /// <param name="bounds">The rectangle in view coordinates</param>
        public void EnsureVisible(Rectangle bounds)
        {
            OnEnsureVisible(this, bounds);
        }

        /// <summary>
        /// Throws a validation error for this view if a condition isn't met
        /// </summary>
        /// <param name="condition">The condition to check</param>
        /// <param name="message">The error message</param>
        public void Validate(bool condition, string message)
        {
            if (!condition)
                throw new ValidationError(message, this);
        }

        /// <summary>
        /// Called when a view (this or a subview) requests to be made visible
        /// </summary>
        /// <param name="view">The view requesting</param>
        /// <param name="rect">The rectangle to show</param>
        /// <returns>True if handled</returns>
        protected virtual bool OnEnsureVisible(View view, Rectangle rect)
        {
            if (_superview == null)
                return false;

            return _superview.OnEnsureVisible(view, rect);
        }

        #endregion

        public int InternalId { get; set; }

        /// <summary>
        /// Gets or sets the Tag property - a general purpose object storage slot
        /// </summary>
        public object Tag { get; set; }

        #region RenderMode

        public RenderMode RenderMode
        {
            get
            {
                return _renderMode;
            }
            set
            {
                _renderMode = value;
                ResolveRenderMode();
            }
        }

        /// <summary>
        /// Adjusts the scale factor so that the content bounds appears centered at a specified point.
        /// </summary>
        /// <param name="factor">The scale delta</param>
        public void ZoomBy(double factor)
        {
            if (factor == 1)
                return;

            if (ContentOffset == Vector.Zero)
            {
                // If not using content and offset rectangle, it means we have no definite bounds
                // so calculating a zoom buy adjustment is impossible.   Just set the zoom factor.
                ContentScale *= factor;
                return;
            }

            var frame = Frame;

            // tmp is the content point at the frame's centre under the old scale. The new offset
            // keeps that point centred. For example, a frame 200 wide at scale 1 with offset 0 and
            // zoom 2 centres on x=100: the new offset is -(100-50) = -50.
            var tmp = -(_contentOffset + _contentInsets.TopLeft) + frame.Size / 2 / ContentScale;

            _contentScale *= factor;
            _contentOffset = -(tmp - frame.Size / 2 / ContentScale) - _contentInsets.TopLeft;
            _recalcTotalContentOffset = true;

            // Positive offsets are clamped to 0, so zooming never pulls content away from the
            // top-left edge.
            if (_contentOffset.X > 0)
            {
                _contentOffset.X = 0;
            }
            if (_contentOffset.Y > 0)
            {
                _contentOffset.Y = 0;
            }

            HandleGeometryChange(GeometryFlag.ContentScale | GeometryFlag.ContentOffset);
        }

        public virtual char GetMnemonic()
        {
            return '\0';
        }


        #endregion

        #region ShouldClip

        /// <summary>
        /// Gets or sets whether this control's standard client area should be clipped to its frame when drawing.
        /// </summary>
        public bool ShouldClip
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                return _shouldClip;
            }
            set
            {
                _shouldClip = value;
            }
        }
        bool _shouldClip = false;
        #endregion

        /// <summary>
        /// Gets a value indicating whether this view is visible for drawing (ie: this view and all it ancestors are visible and in a window)
        /// </summary>
        /// <remarks>
        /// This property can be use when deciding whether a view should register to receive timer events.
        /// </remarks>
        public bool IsSuperVisible
        {
            get
            {
                if (Hidden)
                    return false;

                if (_host == null)
                    return false;

                if (_superview == null)
                    return true;

                return _superview.IsSuperVisible;
            }
        }

        /// <summary>
        /// Checks whether this view and all of its superviews are visible and enabled
        /// </summary>
        public bool IsSuperVisibleAndEnabled
        {
            get
            {
                if (!Enabled || Hidden)
                    return false;

                if (_host == null)
                    return false;

                if (_superview == null)
                    return true;

                return _superview.IsSuperVisibleAndEnabled;
            }
        }

        /// <summary>
        /// Checks whether this view is visible and for interaction (for example, mouse or keyboard events)
        /// </summary>
        /// <returns>True if visible, false if not</returns>
        public bool IsInteractive
        {
            get
            {
                if (!Enabled || !Visible)
                    return false;

                if (_host == null)
                    return false;

                if (_superview == null)
                {
                    // Check if attached to window that's active
                    return ContainingWindow.Enabled;
                }

                return _superview.IsInteractive;
            }
        }

        #region IME

        /// <summary>
        /// Informs the OS where the IME should be positioned (ie: the on-screen keyboard)
        /// </summary>
        /// <param name="rect">The rect to position the IME in, or null to reset it to the window's last position</param>
        public void SetImePosition(Rectangle? rect)
        {
            if (_host == null)
                return;

            if (!rect.HasValue)
            {
                _host.SetImePosition(null);
            }
            else
            {
                _host.SetImePosition(ToHost(rect.Value));
            }
        }

        /// <summary>
        /// Informs the OS of the prefered font to be used for IME composition
        /// </summary>
        /// <param name="font">The font</param>
        public void SetImeFont(Font font)
        {
            if (_host == null)
                return;

            _host.SetImeFont(font);
        }

        /// <summary>
        /// Called when an IME composition needs to start and this view is considered responsible to handle it
        /// </summary>
        /// <param name="canCompose">Whether composition is possible</param>
        /// <returns>True to handle the event, false to let the OS handle it</returns>
        protected virtual bool OnImeStart(bool canCompose)
        {
            return false;
        }

        /// <summary>
        /// Called when an IME composition ends
        /// </summary>
        protected virtual void OnImeEnd()
        {
        }

        /// <summary>
        /// Called when the composition string changes.
        /// </summary>
        /// <param name="str">The string</param>
        protected virtual void OnImeComposition(ImeCompositionString str)
        {
        }

        internal bool DispatchImeStart(bool canCompose)
        {
            return OnImeStart(canCompose);
        }

        internal void DispatchImeEnd()
        {
            OnImeEnd();
        }

        internal void DispatchImeComposition(ImeCompositionString str)
        {
            OnImeComposition(str);
        }

        #endregion

        #region Health

        /// <summary>
        /// Marks the view as needing to be updated
        /// </summary>
        protected void Update()
        {
            if (Host != null)
            {
                Host.Update();
            }
        }

        /// <summary>
        /// Marks the view as needing to be redrawn
        /// </summary>
        protected void Redraw()
        {
            if (Host != null)
            {
                Host.Redraw();
            }
        }

        #endregion

        /// <summary>
        /// Writes the control hiearchy to the log - useful for debugging
        /// </summary>
        public void DumpToLog(int indent = 0)
        {
            Log.WriteLine($"{new string(' ', indent * 2)}{this}");
            foreach (View sv in SubViews)
            {
                sv.DumpToLog(indent + 1);
            }
        }

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(GetType().Name);

            var annotations = GetDebugAnnotations();
            if (annotations != null)
            {
                sb.Append(" ");
                sb.Append(annotations);
            }

            if (!Visible)
                sb.Append($" [{Visibility}]");

            if (!String.IsNullOrEmpty(this.DebugName))
                sb.Append($" '{this.DebugName}'");
            sb.Append($" {Frame}({_framePixels} + {_hostOffsetPixels}) {RenderMode} {ControlState}");
            return sb.ToString();
        }

        protected virtual string GetDebugAnnotations()
        {
            return null;
        }

        #region Misc utils

        /// <summary>
        /// Gets the theme class used to draw this view (default=ThemeClass)
        /// </summary>
        public string ResolvedThemeClass
        {
            get
            {
                if (ThemeClass == null)
                    return null;

                var themeClass = ThemeClass;
                if (themeClass.StartsWith("."))
                {
                    for (var v = Superview; v != null; v = v.Superview)
                    {
                        if (v.OnShouldUseThemeClassAsOuterClass())
                        {
                            var c = v.ResolvedThemeClass;
                            if (c != null && c != "none")
                            {
                                // A class starting with "." is appended to the nearest ancestor's
                                // resolved class. For example, ".item" under "list" becomes
                                // "list.item".
                                return c + themeClass;
                            }
                        }

                        // An ancestor with its own theme context can't be skipped when joining,
                        // because its context would be lost.
                        if (!string.IsNullOrEmpty(v.OnGetThemeContext()))
                        {
                            throw new InvalidOperationException("Skipping superview context while joining outer class name");
                        }
                    }

                    throw new InvalidOperationException($"Couldn't find a superview with theme class to join with nested class name '{ThemeClass}'.");
                }
                else
                {
                    var context = OnGetThemeContext();
                    if (string.IsNullOrEmpty(context))
                    {
                        return ThemeClass;
                    }
                    else
                    {
                        // The context prefixes the class with a colon, as in "context:button".
                        return $"{context}:{ThemeClass}";
                    }
                }
            }
        }

        protected virtual bool OnShouldUseThemeClassAsOuterClass()
        {
            return true;
        }

        protected virtual string OnGetThemeContext()
        {
            return Superview?.OnGetThemeContext();
        }

        #endregion

        #region Notifications

        /// <summary>
        /// Called when a view or any of its super views theme is changed
        /// </summary>
        protected virtual void OnLoadTheme()
        {
        }

        /// <summary>
        /// Called when the view's superview has been changed.
        /// </summary>
        protected virtual void OnSuperviewChanged()
        {
            OnSuperviewChainChanged();
            foreach (var c in _subViews)
            {
                // Children are also told when the superview changes; each OnSuperviewChainChanged
                // carries the notice further down.
                c.OnSuperviewChainChanged();
            }
            CheckSuperConstrains();
        }

        /// <summary>
        /// Called when this view's superview or any of it _superviews are changed
        /// </summary>
        protected virtual void OnSuperviewChainChanged()
        {
            foreach (var c in _subViews)
            {
                c.OnSuperviewChainChanged();
            }
            CheckSuperConstrains();
        }

        /// <summary>
        /// Called when this control has been added to a topmost host window
        /// </summary>
        protected virtual void OnHostAttached()
        {
        }

        /// <summary>
        /// Called when this control has been removed from its topmost host window
        /// </summary>
        protected virtual void OnHostDetached()
        {
        }

        /// <summary>
        /// Called when the view's frame, content scale, size, offset or insets have changed
        /// </summary>
        /// <param name="flags">What has changed</param>
        protected virtual void OnGeometryChanged(GeometryFlag flags)
        {
            if ((flags & GeometryFlag.Scale) != 0
                && SubViews.Count > 0)
            {
                InvalidateLayout();
            }
        }

        /// <summary>
        /// Requests that the control view hierarchy be layed out in the next layout phase.
        /// </summary>
        public void InvalidateLayout()
        {
            // An auto-sized view's measurement depends on its content, so relayout also drops
            // cached measurements.
            if (Width == SizeAuto || Height == SizeAuto)
            {
                InvalidateMeasure();
            }

            _needsLayout = true;
            if (_host != null)
            {
                _host.RequestLayout(this);
            }
        }

        /// <summary>
        /// Performs layout immediate
        /// </summary>
        /// <remarks>
        /// Normally layout is deferred until the next UI update phase.  This function
        /// does the layout immediately and BEFORE the screen is updated (ie: synchronously queued 
        /// to a UI RunJob call)
        /// </remarks>
        public void LayoutSubviewsImmediate()
        {
            _needsLayout = true;
            LayoutSubviews();
        }

        /// <summary>
        /// Called when the geometry of a subview has changed
        /// </summary>
        /// <param name="subview">The subview that changed</param>
        /// <param name="flags">What has changed</param>
        protected virtual void OnSubViewGeometryChanged(View subview, GeometryFlag flags)
        {
        }

        /// <summary>
        /// Called when the mnemonic for this control is activated (e.g: Alt+key)
        /// </summary>
        protected virtual void OnMnemonic()
        {
        }

        /// <summary>
        /// Called when the animation is running
        /// </summary>
        protected virtual void OnAnimationTimer()
        {
        }

        /// <summary>
        /// Called when this view receive a broadcast message
        /// </summary>
        /// <param name="obj">The message</param>
        protected virtual void OnBroadcast(object obj)
        {
        }

        /// <summary>
        /// Notifies the superview that the layout has changed
        /// </summary>
        protected virtual void OnLayoutContentChanged()
        {
        }

        /// <summary>
        /// Called when the focus presence changes - updates the focus control states
        /// </summary>
        protected virtual void OnFocusPresenceChanged()
        {
            var state = ControlState & ~(ControlState.Focused | ControlState.ContainsFocus | ControlState.InactiveFocused | ControlState.ContainsInactiveFocus);
            bool hostFocused = _host != null && _host.IsHostFocused();

            switch (_inactiveFocusPresence)
            {
                case Presence.Present:
                    // The same focus presence maps to active or inactive bits depending on whether
                    // the host window holds focus.
                    state |= hostFocused ? ControlState.Focused : ControlState.InactiveFocused;
                    break;

                case Presence.PresentInSubview:
                    state |= hostFocused ? ControlState.ContainsFocus : ControlState.ContainsInactiveFocus;
                    break;
            }

            // The default button is chosen before the new state is applied, which affects which
            // button is marked default.
            UpdateDefaultButton();
            ControlState = state;

            if (IsLocalFocusContainer)
            {
                // Every view inside a local focus container shows ContainerFocused while the
                // container holds the active focus.
                SetControlStateRecursive(ControlState.ContainerFocused, ActiveFocusPresence != Presence.Absent ? ControlState.ContainerFocused : ControlState.None);
            }
        }

        /// <summary>
        /// Called when the pointer cursor needs to be set for this view
        /// </summary>
        /// <param name="pt">The pointer position</param>
        protected virtual void OnSetCursor(Vector pt)
        {
            SetCursor(CursorKind.Arrow);
        }

        /// <summary>
        /// Called before the visibility of this view changes
        /// </summary>
        protected virtual void OnVisibilityChanging()
        {
            // Invalidation happens both before and after the change, so both the old and the new
            // appearance get repainted.
            if (Visible)
                InvalidateSuper();
        }

        /// <summary>
        /// Called after the visibility of this view has changed
        /// </summary>
        protected virtual void OnVisibilityChanged()
        {
            if (Visible)
                InvalidateSuper();
            CheckSuperConstrains();
        }

        /// <summary>
        /// Called when the visibility of this view or any of its superviews has changed
        /// </summary>
        protected virtual void OnSuperVisibilityChanged()
        {
            foreach (var c in _subViews)
            {
                c.OnSuperVisibilityChanged();
            }
            StartStopAnimationTimer();
        }

        /// <summary>
        /// Called when a subview of this view receives focus
        /// </summary>
        /// <param name="view">The focused view</param>
        protected virtual void OnChildFocus(View view)
        {
            // The local focus marker moves from the previously remembered view to the new one. The
            // notice keeps rising to outer containers.
            if (IsLocalFocusContainer && _localFocus != view)
            {
                if (_localFocus != null)
                    _localFocus.StateLocalFocus = false;

                _localFocus = view;

                if (_localFocus != null)
                    _localFocus.StateLocalFocus = true;
            }

            if (IsNavigationRoot)
            {
                UpdateDefaultButton();
            }

            _superview?.OnChildFocus(view);
        }

        /// <summary>
        /// Called to draw this view
        /// </summary>
        /// <param name="ctx">The drawing context</param>
        protected virtual void OnDraw(DrawingContext ctx)
        {
            if (_background != null)
            {
                ctx.DrawDrawable(_background, VisibleBounds, ControlState);
            }
        }

        /// <summary>
        /// Called after this view and its subviews have been drawn
        /// </summary>
        /// <param name="ctx">The drawing context</param>
        protected virtual void OnPostDraw(DrawingContext ctx)
        {
        }

        /// <summary>
        /// Called to create the automation peer for this view
        /// </summary>
        /// <returns>The automation peer</returns>
        protected virtual AutomationPeerView OnCreateAutomationPeer()
        {
            return new AutomationPeerView<View>(this);
        }

        internal void DispatchDraw(DrawingContext ctx)
        {
            // _inDraw blocks invalidation during drawing, so state changes made while painting
            // don't queue another repaint.
            _inDraw = true;
            try
            {
                OnDraw(ctx);
            }
            finally
            {
                _inDraw = false;
            }
        }

        internal void DispatchPostDraw(DrawingContext ctx)
        {
            _inDraw = true;
            try
            {
                OnPostDraw(ctx);
            }
            finally
            {
                _inDraw = false;
            }
        }
        #endregion

        #region Layout

        protected void InvalidateMeasure()
        {
            DiscardMeasure();

            // During the superview's layout, changes to a child are expected and must not restart
            // the layout.
            if (Superview != null && !Superview.IsInLayout)
            {
                Superview.OnLayoutContentChanged();
            }
        }

        protected void DiscardMeasure()
        {
            _measureCache?.Clear();
        }

        protected virtual void OnLayoutSubviews()
        {
            foreach (var child in _subViews)
            {
                // Views with a user frame keep their point geometry across DPI changes; the frame
                // is converted again at the current DPI.
                if (child._userFrame != null)
                {
                    var pt = child._userFrame.Value;
                    child.SetFramePixelsUnsafe(DpiContent.ToPixels(pt));
                    // SetFramePixelsUnsafe clears _userFrame, so it is restored here.
                    child._userFrame = pt;
                }
            }
        }

        /// <summary>
        /// Layout a child to a final geometry and position
        /// </summary>
        /// <param name="newPosition">The position and size to use when positioning the view</param>
        /// <param name="parentGravity">The parent's preferred gravity</param>
        /// <remarks>
        /// Don't call this directly - usually use LayoutChildPosition on the superclass 
        /// to get the most appropriate position for the view.  If calling, make sure you 
        /// apply this view's margins before calling to calculate the views final position.
        /// </remarks>
        public void Layout(RectangleI newPosition, Gravity parentGravity)
        {
            // Apply margins
            newPosition = newPosition.ApplyInsets(
                                _dpiContent.ToPixels(_margins.Left), 
                                _dpiContent.ToPixels(_margins.Top), 
                                _dpiContent.ToPixels(_margins.Right), 
                                _dpiContent.ToPixels(_margins.Bottom));

            // Resolve gravity
            var gravity = GravityOverride == 0 ? parentGravity : GravityOverride;

            // Calculate size
            SizeI size = MeasureContent(DpiContent, MeasureKind.Preferred, newPosition.Width, newPosition.Height);

            // The preferred size is clamped to the slot, and Fill dimensions take the whole slot
            // before gravity places the frame.
            if (size.Width > newPosition.Width)
                size.Width = newPosition.Width;
            if (size.Height > newPosition.Height)
                size.Height = newPosition.Height;
            if (Width == SizeFill)
                size.Width = newPosition.Width;
            if (Height == SizeFill)
                size.Height = newPosition.Height;

            // Apply the gravity factors in the child position
            var resultPos = newPosition.ApplyGravity(size, gravity);

            // Set it...
            FramePixels = resultPos;
        }

        public SizeI Measure(ScaleFactor dpi, MeasureKind measureKind, int parentWidth, int parentHeight)
        {
            // Add margins
            var m_margins = dpi.ToPixels(_margins.Size);

            // Calculate size
            parentWidth = DimMath.Sub(parentWidth, m_margins.Width);
            // DimMath handles unbounded sizes, so a constraint that is already unbounded stays
            // that way after the margins are subtracted.
            parentHeight = DimMath.Sub(parentHeight, m_margins.Height);

            return DimMath.Add(MeasureContent(dpi, measureKind, parentWidth, parentHeight), m_margins);
        }

        public SizeI MeasureContent(ScaleFactor dpi, MeasureKind measureKind, int parentWidth, int parentHeight)
        {
            // The view's own content scale is applied, so fixed point sizes resolve at the scaled
            // DPI.
            dpi *= _contentScale;

            // Resolve width / height
            var width = DimMath.ResolvePointSize(dpi, measureKind, _minWidth, _preferredWidth, _maxWidth, _width);
            var height = DimMath.ResolvePointSize(dpi, measureKind, _minHeight, _preferredHeight, _maxHeight, _height);


            // Fixed sizes skip OnMeasureContent. The cache is keyed only on DPI, measure kind and
            // parent constraints.
            if (width == null || height == null)
            {
                SizeI measured;

                // Check cache
                if (_measureCache == null || !_measureCache.Query(dpi, measureKind, new SizeI(parentWidth, parentHeight), out measured))
                {
                    MeasureKind? heightMeasureKind = null;
                    MeasureKind? widthMeasureKind = null;

                    // If no height, calculate it
                    if (height == null)
                    {
                        // If height is "auto" always use Optimal measure kind
                        heightMeasureKind = (_height == SizeAuto) ? MeasureKind.Preferred : measureKind;
                    }

                    // If no width, calculate it
                    if (width == null)
                    {
                        // If width is "auto" always use Optimal measure kind
                        widthMeasureKind = (_width == SizeAuto) ? MeasureKind.Preferred : measureKind;
                    }

                    // If width and height need different measure kinds, two passes are made and
                    // each axis is taken from its own pass.
                    if (heightMeasureKind != null && widthMeasureKind != null && heightMeasureKind.Value != widthMeasureKind.Value)
                    {
                        measured.Height = OnMeasureContent(dpi, heightMeasureKind.Value, parentWidth, parentHeight).Height;
                        measured.Width = OnMeasureContent(dpi, widthMeasureKind.Value, parentWidth, parentHeight).Width;
                    }
                    else
                    {
                        // Reached when at least one dimension is unresolved, so one of the two
                        // kinds is always set.
                        measured = OnMeasureContent(dpi, heightMeasureKind ?? widthMeasureKind.Value, parentWidth, parentHeight);
                    }

                    // Apply content insets
                    var pixelInsets = dpi.TotalSize(_contentInsets);
                    measured.Width = DimMath.Add(measured.Width, pixelInsets.Width);
                    measured.Height = DimMath.Add(measured.Height, pixelInsets.Height);

                    // Constrain width / height
                    measured.Width = DimMath.ConstrainMeasuredSize(dpi, _minWidth, _maxWidth, parentWidth, measured.Width);
                    measured.Height = DimMath.ConstrainMeasuredSize(dpi, _minHeight, _maxHeight, parentHeight, measured.Height);

                    // Cache it
                    if (_measureCache == null)
                        _measureCache = new MeasureCache();
                    _measureCache.Cache(dpi, measureKind, new SizeI(parentWidth, parentHeight), measured);
                }

                // Resolve missing values
                if (width == null)
                    width = measured.Width;
                if (height == null)
                    height = measured.Height;
            }

            return new SizeI(width.Value, height.Value);
        }

        /// <summary>
        /// Measures the size this view would like to be, given a width and height constraint.
        /// </summary>
        /// <param name="dpi">An adaptation of parentWidth and parentHeight for the current display</param>
        /// <param name="measureKind">The kind of measurement to make</param>
        /// <param name="parentWidth">The width constraint (not including margins)</param>
        /// <param name="parentHeight">The height constraint (not including margins)</param>
        /// <returns>The natural size of the view, including margins</returns>
        /// <remarks>
        /// When overridiing this method, callers must take the Width and Height properties 
        /// into account when measuring and returning the size.  The base class handles all
        /// this automatically.
        /// </remarks>
        protected virtual SizeI OnMeasureContent(ScaleFactor dpi, MeasureKind measureKind, int parentWidth, int parentHeight)
        {
            // For "natural" size, just return maximum possible size
            if (measureKind == MeasureKind.Maximum)
            {
                // For Maximum, the default view is unbounded; for Minimum, it can shrink to
                // nothing.
                return new SizeI(int.MaxValue, int.MaxValue);
            }

            // For minimum size, just return 0,0
            if (measureKind == MeasureKind.Minimum)
            {
                return new SizeI(0, 0);
            }

            // By default, just assume the content size...
            return dpi.ToPixels(_useFrameForContentSize ? Size.Empty : _contentSize);
        }

        #endregion

        #region Event Handling

        internal void DispatchWheel(VectorI hostPixelPos, Vector delta)
        {
            OnWheel(FromHostPixels(hostPixelPos), delta);
        }

        /// <summary>
        /// Called when the mouse wheel is rotated while the pointer is positioned over this view.
        /// </summary>
        /// <param name="point">The position of the pointer</param>
        /// <param name="delta">The wheel movement</param>
        protected virtual void OnWheel(Vector point, Vector delta)
        {
            if (Superview != null)
            {
                Superview.OnWheel(ConvertCoordsTo(Superview, point), delta);
            }
        }

        internal void DispatchSetCursor(VectorI hostPixelPos)
        {
            OnSetCursor(FromHostPixels(hostPixelPos));
        }

        internal void DispatchContextMenu(PointerKind pointerKind, View subView, VectorI? hostPixelPos)
        {
            OnContextMenu(pointerKind, subView, hostPixelPos == null ? null : FromHostPixels(hostPixelPos.Value));
        }

        /// <summary>
        /// Called when a context menu is requested
        /// </summary>
        /// <param name="pointerKind">The kind of pointer performing the action</param>
        /// <param name="subView">A subview to suggest as the one that requested the menu (might be null)</param>
        /// <param name="point">The point where the menu should be anchored.  This value can be null if the menu was requested via a keyboard command</param>
        protected virtual void OnContextMenu(PointerKind pointerKind, View subView, Vector? point)
        {
            if (_superview != null)
            {
                if (point == null)
                    _superview.OnContextMenu(pointerKind, subView, null);
                else
                {
                    _superview.OnContextMenu(pointerKind, subView, ConvertCoordsTo(Superview, point.Value));
                }
            }
        }

        /// <summary>
        /// Called when the control state changes
        /// </summary>
        /// <param name="oldState">The previous control state</param>
        protected virtual void OnControlStateChanged(ControlState oldState)
        {
            if (IDrawableExtensions.DoesNeedRedraw(_background, oldState, ControlState))
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Called when a Touch event is to be dispatched
        /// </summary>
        /// <param name="touch">The touch event</param>
        protected virtual void OnTouch(Touch touch)
        {
        }

        /// <summary>
        /// Called to dispatch a Touch event up through the view hierarchy
        /// </summary>
        /// <param name="touch">The touch event</param>
        internal void DispatchTouchEvent(Touch touch)
        {
            // Menu items are excluded so that opening a menu doesn't change which view counts as
            // last clicked.
            if (touch.State == TouchState.Down && !(this is MenuItemView))
            {
                LastClickedView = this;
            }

            // Send the touch - always send it to the view that'll receive focus
            var oldTargetView = touch.TargetView;
            // TargetView is restored in finally, so nested dispatches from another view see their
            // own target.
            touch.TargetView = this;
            try
            {
                ContinueDispatchTouchEvent(touch);
            }
            finally
            {
                // Restore previous target view
                touch.TargetView = oldTargetView;
            }
        }


        internal void ContinueDispatchTouchEvent(Touch touch)
        {
            // Send the touch
            OnTouch(touch);

            // If the touch was captured or cancelled, then we're done
            if (touch.IsCaptured || touch.State == TouchState.Cancelled)
                return;

            // Pass it up to the parent control
            if (_superview != null)
            {
                _superview.ContinueDispatchTouchEvent(touch);
            }
        }

        /// <summary>
        /// Called to dispatch a Key event to this view and up through the view hierarchy
        /// </summary>
        /// <param name="key">The key event</param>
        internal void DispatchKey(Key key)
        {
            bool LogState()
            {
                Log.WriteLine("Exception dispatching key '" + key.DisplayName + "':");
                Log.WriteLine("    " + ViewExtensions.DebugString(this));
                return false;
            }

            // Disabled views pass the key on to their superview
            if (StateDisabled)
            {
                // Disabled views hand the key to their superview with no preview pass of their
                // own.
                Superview?.DispatchKey(key);
                return;
            }

            try
            {
                var oldTargetView = key.TargetView;
                key.TargetView = this;
                try
                {
                    if (DispatchOnPreviewKey(key))
                        return;

                    DispatchOnKey(key);
                }
                finally
                {
                    // Restore previous target view
                    key.TargetView = oldTargetView;
                }
            }
            catch (Exception) when (LogState())
            {
            }
        }

        /// <summary>
        /// Sends a key to this view and its superviews, stopping at this view for superview dispatch
        /// </summary>
        /// <param name="key">The key event</param>
        /// <returns>True if the key was handled</returns>
        public virtual bool SendKey(Key key)
        {
            try
            {
                _inSendKey = true;

                if (DispatchOnPreviewKey(key))
                    return true;

                return DispatchOnKey(key);
            }
            finally
            {
                _inSendKey = false;
            }
        }

        /// <summary>
        /// Called when a Key event is to be dispatched while "previewing"
        /// </summary>
        /// <param name="key">The key event</param>
        bool DispatchOnPreviewKey(Key key)
        {
            // Pass it up to the parent control
            if (Superview != null && !this._inSendKey)
            {
                if (Superview.DispatchOnPreviewKey(key))
                {
                    return true;
                }
            }

            // Send the key
            key.Handled = true;
            OnPreviewKey(key);

            // All done
            return key.Handled;
        }

        /// <summary>
        /// Called when a Key event is to be dispatched
        /// </summary>
        /// <param name="key">The key event</param>
        bool DispatchOnKey(Key key)
        {
            // Send the key
            key.Handled = true;
            OnKey(key);

            // If the key was handled or cancelled, then we're done
            if (key.Handled)
            {
                return true;
            }

            // Pass it up to the parent control
            return Superview != null && !this._inSendKey && Superview.DispatchOnKey(key);
        }

        /// <summary>
        /// Called when a Key event is to be dispatched while "previewing"
        /// </summary>
        /// <param name="key">The key event</param>
        protected virtual void OnPreviewKey(Key key)
        {
            key.Handled = false;
        }

        /// <summary>
        /// Called when a Key event is to be dispatched
        /// </summary>
        /// <param name="key">The key event</param>
        protected virtual void OnKey(Key key)
        {
            // Handle some standard navigation keys
            if (IsNavigationRoot)
            {
                if (HandleNavigationKeys(key))
                    return;
            }
            key.Handled = false;
        }


        /// <summary>
        /// Helper function to find all focusable controls under this control
        /// </summary>
        /// <returns>An enumeration of controls</returns>
        public IEnumerable<View> GetInteractiveSubViews()
        {
            return AllSubViews(true,
                            x => !x.StateDisabled && x.Visible);
        }

        /// <summary>
        /// Checks whether a control is able to take focus at this time
        /// </summary>
        /// <param name="v">The view to check</param>
        /// <returns>True if it can take focus, false otherwise</returns>
        internal static bool CanViewTakeFocus(View v)
        {
            RadioButton rb = v as RadioButton;
            // Only the checked radio button in a group can take focus.
            if (rb != null && !rb.StateChecked)
                return false;
            return !v.StateDisabled && v.Visible && v.TakesFocus;
        }

        internal void UpdateDefaultButton()
        {
            var interactiveViews = AllSubViews(true).OfType<IButtonLikeView>();

            // A focused button-like view becomes the default. Otherwise the first one flagged as
            // default does.
            var active = interactiveViews.FirstOrDefault(x=>((View)x).InactiveFocusPresence != Presence.Absent);
            if (active == null)
            {
                active = interactiveViews.FirstOrDefault(x=>x.GetIsDefault());
            }

            foreach (var v in interactiveViews)
            {
                ((View)v).StateDefault = (v == active);
            }
        }

        /// <summary>
        /// Handles common navigation keys (previous/next control, default/cancel button
        /// </summary>
        /// <param name="key">The key event</param>
        /// <returns>True if the navigation key was handled, false otherwise</returns>
        bool HandleNavigationKeys(Key key)
        {
            // Check for mnemonic
            if (key.IsCharacters && key.Modifiers == KeyModifier.None)
            {
                // While we've not reached this view
                if (ShouldDetectPlainMnemonics(key.TargetView))
                {
                    // Find a full view and call it
                    var v = GetInteractiveSubViews().FirstOrDefault(x => x is IMnemonicBehaviour ib && ib.AcceptPlainMnemonic() && x.GetMnemonic() == Char.ToUpper(key.Characters[0]));
                    if (v != null)
                    {
                        v.OnMnemonic();
                        return true;
                    }
                }
            }

            // Check for mnemonics (plain and alt+)
            if (key.IsCharacters && key.Modifiers == KeyModifier.Alt)
            {
                if (key.Characters != null && key.Characters.Length > 0)
                {
                    // Find a full view and call it
                    var v = GetInteractiveSubViews().FirstOrDefault(x => x.GetMnemonic() == Char.ToUpper(key.Characters[0]));
                    if (v != null)
                    {
                        v.OnMnemonic();
                        key.Cancel();
                        return true;
                    }
                }
            }

            // Activation keys...
            if (key.IsPress)
            {
                // Handle escape key -> "Cancel" action
                if (key.KeyCode == KeyCode.Escape && key.Modifiers == KeyModifier.None)
                {
                    // Find a cancel button
                    if (GetInteractiveSubViews().OfType<IButtonLikeView>().FirstOrDefault(x => x.GetIsCancel()) is IButtonLikeView view)
                    {
                        view.Invoke();
                        return true;
                    }
                    return false;
                }

                // Handle enter key -> "Default" action
                if (key.KeyCode == KeyCode.Return && key.Modifiers == KeyModifier.None)
                {
                    // Find a default button
                    if (GetInteractiveSubViews().
                        FirstOrDefault(x => x is IButtonLikeView && x.StateDefault) is IButtonLikeView view)
                    {
                        view.Invoke();
                        return true;
                    }

                    return false;
                }

                // Handle Shift+Tab and Tab keys
                if (key.KeyCode == KeyCode.Tab)
                {
                    var modifier = Keyboard.CurrentModifiers;
                    if (modifier == KeyModifier.Shift || modifier == KeyModifier.None)
                    {
                        // In this case we'll always show focus
                        _host.SetSharedControlState(_host.GetSharedControlState() | ControlState.ShowFocus);

                        // Move to next control
                        int direction = Keyboard.IsKeyPressed(KeyCode.Shift) ? -1 : 1;
                        var next = FindNextTabStop(direction);
                        next?.TakeFocus(false);
                        return true;
                    }
                }
            }

            return false;
        }

        private bool ShouldDetectPlainMnemonics(View view)
        {
            for (; view != this && view != null; view = view.Superview)
            {
                if (view is IMnemonicBehaviour mn && mn.DetectPlainMnemonic())
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        static double CalculateDelta(double a1, double a2, double b1, double b2)
        {
            // Returns the shift needed to bring b1..b2 into a1..a2. It is zero if b1..b2 already
            // fits or the view is under 1 unit. Overflow past the far edge is limited so the near
            // edge of b stays visible. For a1=0, a2=100, b1=90, b2=130, the shift is 30.
            if (b1 <= a1 && b2 >= a2)
            {
                return 0;
            }
            if (a2 - a1 < 1)
                return 0;

            if (b1 < a1)
            {
                return b1 - a1;
            }
            else if (b2 > a2)
            {
                var delta = b2 - a2;
                if (b1 - delta < a1)
                {
                    return b1 - a1;
                }
                return delta;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Scrolls the content of this view horizontal or vertically as little as required to position a rectangle inside the visible bounds of the view.
        /// </summary>
        /// <param name="rect">The target rectangle to bring within view, expressed in view coordinates relative to current visible bounds</param>
        /// <remarks>
        /// This function might not work if the content of the view isn't managed using ContentSize and ContentOffset.
        /// </remarks>
        public virtual void AdjustContentOffsetToShowRect(Rectangle rect)
        {
            // In case we've just been added to a window...
            UpdateLayout();

            var visibleBounds = VisibleBounds;

            double left = CalculateDelta(visibleBounds.Left, visibleBounds.Right, rect.Left, rect.Right);
            double top = CalculateDelta(visibleBounds.Top, visibleBounds.Bottom, rect.Top, rect.Bottom);

            // We subtract because we want to appear to drag, not pan
            ContentOffset -= new Vector(left, top);

            if (ContentSize != Size.Empty)
            {
                var x = _contentOffset.X;

                // Work out current right edge
                if (VisibleBounds.Right > (ContentSize.Width + _contentInsets.Width))
                {
                    x = _contentOffset.X + VisibleBounds.Right - ContentSize.Width - _contentInsets.Width;
                    if (x > 0)
                        x = 0;
                }

                ContentOffset = new Vector(x, _contentOffset.Y);
            }
        }


        /// <summary>
        /// Section focus to this control (if it or any of its child controls can take focus)
        /// </summary>
        /// <param name="active">True to create an active focus (ie: if window is inactive, move focus but don't activate window), false for passive focus</param>
        /// <returns>True if focus could be set, false otherwise</returns>
        public virtual bool TakeFocus(bool active = false)
        {
            if (!IsSuperVisibleAndEnabled)
                return false;

            // Locate a focusable control
            var focusable = FindViewToTakeFocus();

            // Now scan the hierarchy from the directed focus as far as possible along the focus chain...
            while (focusable != null)
            {
                // Check if we've reached the limit of the focus chain
                var next = focusable.FindViewToTakeFocus();

                // Follows FindViewToTakeFocus downward only while each next view is inside the
                // current one. A remembered local focus elsewhere ends the walk.
                if (next != null && !next.IsSubviewOf(focusable))
                    break;

                focusable = next;
            }

            // Give focus to a control
            if (focusable != null)
            {
                _host.SetFocus(focusable, active);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the view that should receive focus when this view is asked to take focus
        /// </summary>
        /// <returns>A view, or null if none can take focus</returns>
        protected virtual View FindViewToTakeFocus()
        {
            if (Hidden || StateDisabled)
                return null;

            // Prefer the remembered local focus
            if (_isLocalFocusContainer && _localFocus != null && IsSuperviewOf(_localFocus))
                return _localFocus;

            if (TakesFocus)
                return this;

            for (int i = 0; i < _subViews.Count; i++)
            {
                var view = _subViews[i].FindViewToTakeFocus();
                if (view != null)
                    return view;
            }

            return null;
        }

        /// <summary>
        /// Sets active focus to this control (see <see cref="TakeFocus(bool)"/>)
        /// </summary>
        public bool TakeFocus()
        {
            return TakeFocus(true);
        }

        /// <summary>
        /// Gets whether calls to TakeFocus() might succeed
        /// </summary>
        public bool CanTakeFocus => FindViewToTakeFocus() != null;

        /// <summary>
        /// Gets or sets whether this control can receive focus.
        /// </summary>
        public bool TakesFocus { get; set; }

        /// <summary>
        /// Gets or sets whether this control can be focused in tab cycles.
        /// </summary>
        public bool TabStop { get; set; }

        /// <summary>
        /// Gets whether this view has inactive or passive focus.
        /// </summary>
        public bool HasInactiveFocus => _inactiveFocusPresence == Presence.Present;

        /// <summary>
        /// Checks whether this view contains the inactive focus somewhere in its hierarchy (including itself).
        /// </summary>
        public bool ContainsInactiveFocus => _inactiveFocusPresence != Presence.Absent;

        /// <summary>
        /// Gets whether this view has the active focus.
        /// </summary>
        public bool HasActiveFocus => ActiveFocusPresence == Presence.Present;

        /// <summary>
        /// Checks whether this view contains the active focus somewhere in its hierarchy (including itself).
        /// </summary>
        public bool ContainsActiveFocus => ActiveFocusPresence != Presence.Absent;

        /// <summary>
        /// Gets the nearest parent view that is a TabStop (including this one).
        /// </summary>
        public View SuperTabStopView
        {
            get
            {
                if (TabStop)
                    return this;
                if (_superview != null)
                    return _superview.SuperTabStopView;
                return null;
            }
        }

        /// <summary>
        /// Gets the current control in the window with the passive focus.
        /// </summary>
        /// <remarks>
        /// This will be set but considered inaccessible if the window doesn't have the active focus.
        /// Use ContainerFocused to check if the active focus is within a container.
        /// </remarks>
        public View ActiveFocusedView
        {
            get
            {
                if (_host == null || !_host.IsHostFocused())
                    return null;

                return _host.GetInactiveFocus();
            }
        }

        /// <summary>
        /// Gets the currently set inactive / passive focus.
        /// </summary>
        public View InactiveFocusedView
        {
            get
            {
                if (_host == null)
                    return null;

                return _host.GetInactiveFocus();
            }
        }

        /// <summary>
        /// Gets whether this view is, or contains the currently focused view.
        /// </summary>
        public Presence InactiveFocusPresence
        {
            get
            {
                return _inactiveFocusPresence;
            }
            internal set
            {
                if (_inactiveFocusPresence == value)
                    return;

                _inactiveFocusPresence = value;
                OnFocusPresenceChanged();
            }
        }

        /// <summary>
        /// Gets whether this view is, or contains the container with the active focus.
        /// </summary>
        public Presence ActiveFocusPresence
        {
            get
            {
                if (_host == null || !_host.IsHostFocused())
                    return Presence.Absent;

                // Active presence equals inactive presence, but only while the host window holds
                // focus.
                return _inactiveFocusPresence;
            }
        }


        /// <summary>
        /// Gets or set the current pointer cursor position
        /// </summary>
        public Vector CursorPosition
        {
            get
            {
                if (_host == null)
                    return Vector.Zero;

                return FromHost(_host.CursorPosition);
            }
            set
            {
                if (_host == null)
                    return;

                _host.CursorPosition = ToHost(value);
            }
        }

        /// <summary>
        /// Sets the cursor for the pointer
        /// </summary>
        /// <param name="kind">The cursor to show</param>
        public void SetCursor(CursorKind kind)
        {
            Application.CursorKind = kind;
        }

        #region Background
        /// <summary>
        /// Gets or sets a background drawable for this view
        /// </summary>
        public IDrawable Background
        {
            get { return _background; }
            set { _background = value; Invalidate(); }
        }

        #endregion

        #region Update
        /// <summary>
        /// Requests the view to be redrawn (ie: causes windowing system to call OnDraw() as soon as possible).
        /// </summary>
        public void Invalidate()
        {
            InvalidateInternal(null, ResolvedRenderMode == RenderMode.Rasterized);
        }

        /// <summary>
        /// Make dirty a specific part of the view in view coords
        /// </summary>
        protected void Invalidate(Rectangle rect)
        {
            InvalidateInternal(_dpiContent.ToPixelsEnclosing(rect), ResolvedRenderMode == RenderMode.Rasterized);
        }


        void InvalidateSuper()
        {
            if (_superview == null || Hidden)
                return;

            // This view's visible bounds are converted into the superview's pixel space and
            // dirtied there.
            var rect = _superview.DpiContent.ToPixels(ConvertCoordsTo(_superview, this.VisibleBounds));

            // Mark as dirty
            _superview.InvalidateInternal(rect, ResolvedRenderMode == RenderMode.Composited);
        }

        void InvalidateInternal(RectangleI? rectPixels, bool invalidateRasterizedRegions)
        {
            if (_host == null || (rectPixels != null && rectPixels.Value.IsEmpty) || Hidden)
                return;

            // Invalidations raised while drawing are ignored.
            if (_inDraw)
                return;

            // If clipping, intersect with bounds
            if (rectPixels != null)
            {
                // Clipped and rasterized views drop dirty areas outside their visible bounds, so
                // nothing outside them is repainted.
                if ((ShouldClip || _renderMode == RenderMode.Rasterized))
                {
                    RectangleI r;
                    if (!VisibleBoundsPixels.Intersect(rectPixels.Value, out r))
                        return;

                    rectPixels = r;
                }

                // Offset to content offset
                rectPixels = rectPixels.Value.Offset(TotalContentOffsetPixels);
            }

            // Add to dirty region pending rasterization
            if (ResolvedRenderMode == RenderMode.Rasterized && invalidateRasterizedRegions)
            {
                if (rectPixels != null)
                {
                    _invalidRasterizedRegion?.Op(rectPixels.Value.ToSK(), SkiaSharp.SKRegionOperation.Union);
                }
                else
                {
                    _fullyInvalidRasterizedRegion = true;
                }
            }

            // Work out frame and intersect with super bounds
            if (rectPixels != null)
            {
                // The dirty area is moved into the superview's space by the frame origin. A
                // whole-view invalidation covers the full frame.
                rectPixels = rectPixels.Value + _framePixels.TopLeft;
            }
            else
            {
                rectPixels = _framePixels;
            }

            // Mark as dirty
            if (_superview != null)
            {
                // The superview's raster cache is dirtied only when this child is composited into
                // it.
                _superview.InvalidateInternal(rectPixels, this.ResolvedRenderMode == RenderMode.Composited);
            }
            else
            {
                _host.InvalidatePixelRect(rectPixels.Value);
            }
        }

        /// <summary>
        /// Checks whether this control is from a local focus container
        /// </summary>
        public bool IsLocalFocusContainer
        {
            get
            {
                return _isLocalFocusContainer;
            }
            set
            {
                _isLocalFocusContainer = value;
                if (_isLocalFocusContainer)
                {
                    // Check for currently focused control to remember
                    if (InactiveFocusedView != null && InactiveFocusedView.IsSubviewOf(this))
                    {
                        _localFocus = InactiveFocusedView;
                        InactiveFocusedView.StateLocalFocus = true;
                    }
                }
                else
                {
                    // Clear local focus
                    ClearLocalFocus();
                }
            }
        }

        /// <summary>
        /// Gets whether this control is in or is a local focus container
        /// </summary>
        public View LocalFocusContainer
        {
            get
            {
                if (IsLocalFocusContainer)
                {
                    return this;
                }
                if (_superview != null)
                {
                    return _superview.LocalFocusContainer;
                }
                return null;
            }
        }

        /// <summary>
        /// Clears the local focus
        /// </summary>
        public void ClearLocalFocus()
        {
            if (_localFocus != null)
            {
                _localFocus.StateLocalFocus = false;
                _localFocus = null;
            }
        }

        /// <summary>
        /// Gets the current view tagged with local focus
        /// </summary>
        public View LocalFocus
        {
            get
            {
                return LocalFocusContainer?._localFocus;
            }
        }

        /// <summary>
        /// Gets and sets a free-form name used for debugging
        /// </summary>
        public string DebugName { get; set; }

        public bool DebugFlag { get; set; }

        #endregion

        #region Visual coordinate scaling

        /// <summary>
        /// Gets the pixel DPI scale factor of the host window
        /// </summary>
        public ScaleFactor HostDpiScale => _host?.DpiScale ?? 1;


        /// <summary>
        /// Gets the actual DPI at which the content will be rendered
        /// </summary>
        public ScaleFactor DpiContent
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                return _dpiContent;
            }
        }

        /// <summary>
        /// Gets the actual DPI at which the frame of the child will be rendered
        /// </summary>
        public ScaleFactor DpiFrame
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                return _dpiFrame;
            }
        }

        #endregion

        #region Drop

        public string[] DropFormats
        {
            get => _dropFormats;
            set
            {
                // Old formats are unregistered before the new ones are registered, so the host's
                // set stays balanced.
                if (Host != null && _dropFormats != null)
                {
                    Host.UpdateDropFormats(_dropFormats, false);
                }

                _dropFormats = value;

                if (Host != null && _dropFormats != null)
                {
                    Host.UpdateDropFormats(_dropFormats, true);
                }
            }
        }

        public IDropHandler DropHandler { get; set; }

        public virtual DragAction OnDragEnter(IDragOperation op)
        {
            return OnDragOver(op);
        }

        public virtual DragAction OnDragOver(IDragOperation op)
        {
            return DragAction.None;
        }

        public virtual void OnDragLeave()
        {
        }

        public virtual bool OnWillDrop(IDragOperation op)
        {
            return true;
        }

        public virtual bool OnDrop(IDragOperation op)
        {
            return true;
        }

        #endregion

        #region Internal

        /// <summary>
        /// Searches the view hierarchy starting from this view for the first view having the specified internal ID.
        /// </summary>
        /// <param name="id">The internal ID of the view to search for</param>
        /// <returns>A view or null</returns>
        public View FindViewByInternalId(int id)
        {
            if (InternalId == id)
            {
                return this;
            }

            foreach (var v in _subViews)
            {
                var result = v.FindViewByInternalId(id);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }
        #endregion

        #region Rasterization


        internal bool HasUnrasterizedSubViews
        {
            get
            {
                for (int i=0; i<_subViews.Count; i++)
                {
                    var child = _subViews[i];
                    if (!child.Hidden)
                    {
                        if (child.ResolvedRenderMode != RenderMode.Composited)
                            return true;

                        if (child.HasUnrasterizedSubViews)
                            return true;
                    }
                }

                return false;
            }
        }

        internal bool HasCompositedSubViews
        {
            get
            {
                for (int i = 0; i < _subViews.Count; i++)
                {
                    var child = _subViews[i];
                    if (!child.Hidden && child.ResolvedRenderMode == RenderMode.Composited)
                    {
                        return true;
                    }
                }

                return false;
            }

        }

        internal bool JustRasterized { get; set; }

        internal Bitmap Rasterize(RenderContext ctx)
        {
            int imageWidth = _framePixels.Width;
            int imageHeight = _framePixels.Height;

            // An empty frame gives no bitmap.
            if (imageWidth <= 0 || imageHeight <= 0)
                return null;

            // Create bitmap
            if (_rasterized == null || _rasterized.PixelWidth != imageWidth || _rasterized.PixelHeight != imageHeight)
            {
                _rasterized?.Dispose();
                _rasterized = new Bitmap(imageWidth, imageHeight, ColorFormat.Platform, SKAlphaType.Premul);
                _fullyInvalidRasterizedRegion = true;
            }

            JustRasterized = false;

            if (_fullyInvalidRasterizedRegion || !_invalidRasterizedRegion.IsEmpty)
            {
                using (var surface = _rasterized.CreateSurface())
                {
                    // Clip to the invalidated region
                    if (!_fullyInvalidRasterizedRegion && !_invalidRasterizedRegion.IsEmpty)
                    {
                        surface.Canvas.ClipRegion(_invalidRasterizedRegion, SKClipOperation.Intersect);
                    }

                    surface.Canvas.Clear();

                    using (var ctx2 = new SkiaDrawingContext(surface))
                    {
                        // Position the contents to always start at 0,0
                        ctx2.Canvas.Translate(-_framePixels.Left, -_framePixels.Top);
                        ctx2.Canvas.Scale((float)(double)(_dpiContent / ContentScale));

                        // Check we have something to rasterize into
                        var hostBounds = _superview.ToHostPixels(Frame);

                        using (var renderCtx = new RenderContext(ctx2, hostBounds, _dpiContent, Topten.GuiKit.ViewHost.HighlightRedraws))
                        {
                            // Set clip function
                            renderCtx.IsRectDirty = (r) =>
                            {
                                if (_fullyInvalidRasterizedRegion)
                                    return true;

                                // Dirty regions are kept relative to this view's host offset, so
                                // host-space rectangles are shifted before the test.
                                var pos = r.Offset(-_hostOffsetPixels);
                                return _invalidRasterizedRegion.Intersects(pos.ToSK());
                            };

                            // Render into the rasterized bitmap
                            renderCtx.RenderView(this, RenderContext.RenderCycle.Rasterize);
                        }

                        JustRasterized = true;
                    }
                }

                // The dirty state is reset only after a successful render.
                _invalidRasterizedRegion.SetRect(SKRectI.Empty);
                _fullyInvalidRasterizedRegion = false;
            }

            return _rasterized;
        }

        internal RenderMode ResolvedRenderMode
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                return _resolvedRenderMode;
            }
        }

        void ResolveRenderMode()
        {
            var oldMode = _resolvedRenderMode;

            // MustRasterize rasterizes only if no ancestor is already rasterized; inside one, this
            // view is composited into it.
            if (_renderMode != RenderMode.MustRasterize)
            {
                _resolvedRenderMode = _renderMode;
            }
            else
            {
                // No superview means this view must rasterize itself
                if (Superview == null)
                {
                    _resolvedRenderMode = RenderMode.Rasterized;
                }
                else
                {
                    _resolvedRenderMode = Superview.WillBeRasterized ? RenderMode.Composited : RenderMode.Rasterized;
                }
            }

            if (oldMode != _resolvedRenderMode)
            {
                // The dirty region exists only while the view is rasterized and is disposed when
                // it stops being so.
                if (_resolvedRenderMode == RenderMode.Rasterized)
                {
                    _invalidRasterizedRegion = new SKRegion();
                }
                else
                {
                    _invalidRasterizedRegion?.Dispose();
                    _invalidRasterizedRegion = null;
                }

                Invalidate();
            }
        }

        private bool WillBeRasterized
        {
            get
            {
                if (_resolvedRenderMode == RenderMode.Rasterized)
                    return true;
                if (_resolvedRenderMode == RenderMode.Direct)
                    return false;
                if (Superview == null)
                    return false;
                return Superview.WillBeRasterized;
            }
        }

        #endregion

        EdgeInsets GetContentInsets()
        {
            return _contentInsets;
        }

        #region Menus


        /// <summary>
        /// Finds the nearest superview that takes focus
        /// </summary>
        internal View FindFocusableSuperview()
        {
            View view = Superview;
            while (view != null && !view.TakesFocus)
            {
                view = view.Superview;
            }
            return view;
        }
        #endregion

        /// <summary>
        /// Re-resolves the render mode after tree or visibility changes, and raises the
        /// super-visibility change only when it actually flips.
        /// </summary>
        void CheckSuperConstrains()
        {
            ResolveRenderMode();

            var wasVis = IsSuperVisible;
            if (wasVis != _wasSuperVisible)
            {
                _wasSuperVisible = wasVis;
                OnSuperVisibilityChanged();
            }
        }

        void StartStopAnimationTimer()
        {
            // The timer runs only while wanted and the view is actually visible on screen;
            // registration changes only on a transition.
            bool wantsAnimationTimer = _wantsAnimationTimer && IsSuperVisible;

            if (wantsAnimationTimer == _animationTimerStarted)
                return;

            _animationTimerStarted = wantsAnimationTimer;
            if (_animationTimerStarted)
            {
                AnimationTimer.Register(this);
            }
            else
            {
                AnimationTimer.Revoke(this);
            }
        }

        internal View ParentNavigationRoot
        {
            get
            {
                if (IsNavigationRoot)
                    return this;
                return Superview?.ParentNavigationRoot;
            }
        }


        #region Calced Data

        /// <summary>
        /// Called when our superview is notified that subivew changed its z-order
        /// </summary>
        internal void OnSubViewZOrderChanged()
        {
            _subViewsByZOrder = null;
        }

        View ClosestRasterizedView
        {
            get
            {
                if (RenderMode == RenderMode.Rasterized)
                    return this;
                if (Superview == null)
                    return this;
                return Superview.ClosestRasterizedView;
            }
        }

        #endregion

        #region Theme Data

        /// <summary>
        /// Updates this view and all subviews controls to use the specified theme.
        /// </summary>
        /// <param name="theme">The theme to use (can be null to set back to ultimate default)</param>
        /// <remarks>
        /// This is intended to be used internally by ViewHost to propogate theming information.
        /// Applications shouldn't need to use this method.
        /// </remarks>
        internal void BroadcastThemeChanged(Theme theme)
        {
            // The theme is set top-down before ReloadTheme, so no view pulls an older theme from
            // the host.
            _theme = theme;

            foreach (var c in _subViews)
            {
                c.BroadcastThemeChanged(theme);
            }

            ReloadTheme();
            Invalidate();
            InvalidateLayout();
            InvalidateMeasure();
        }

        #endregion

        #region Host Integration

        /// <summary>
        /// Cascades through this view and all view removing the view from its host window.
        /// </summary>
        internal virtual void BroadcastDetachHost()
        {
            // Children are detached from the host while _host is still set, because their calls
            // into the host need it.
            _host.ViewDetaching(this);

            foreach (var child in SubViews)
            {
                child.BroadcastDetachHost();
            }

            _host.UpdateDropFormats(_dropFormats, false);

            if (this is IViewWithClippedBounds)
            {
                _host.RegisterForOnClippedBoundsChanged(this, false);
            }

            if (this is IViewWithNativeHandle)
            {
                _host.RegisterViewWithNativeHandle(this, false);
            }

            // Detach from host
            _host = null;
            OnSuperVisibilityChanged();
            OnHostDetached();

            // Host-dependent and interaction bits are dropped, so a re-attached view starts with
            // no focus, hover or press state.
            ControlState &= ~(ControlState.SharedMask | ControlState.Focused | ControlState.CurrentItem | ControlState.Selected | ControlState.Pressed
                            | ControlState.InactiveFocused | ControlState.ContainsInactiveFocus | ControlState.ContainerFocused | ControlState.LocalFocus
                            | ControlState.Hover | ControlState.ContainsHover);

            _rasterized?.Dispose();
            _rasterized = null;
        }

        /// <summary>
        /// Cascades through this view and all subviews adding the view to the specified window / host
        /// </summary>
        /// <param name="host">The host to attach</param>
        internal virtual void BroadcastAttachHost(ViewHost host)
        {
            // Attach host
            _host = host;

            // Recalculate geometry
            HandleGeometryChange(GeometryFlag.Content | GeometryFlag.Frame | GeometryFlag.NoRecurse);

            // A user frame in points is converted again at the new host's DPI.
            if (_userFrame != null)
                _framePixels = DpiFrame.ToPixels(_userFrame.Value);

            // Attach to all child controls
            foreach (var child in SubViews)
            {
                child.BroadcastAttachHost(host);
            }

            // The theme reloads after all children are attached, so the recursive reload reaches
            // the whole subtree.
            ReloadTheme();

            _host.UpdateDropFormats(_dropFormats, true);

            if (this is IViewWithClippedBounds)
            {
                _host.RegisterForOnClippedBoundsChanged(this, true);
            }

            if (this is IViewWithNativeHandle)
            {
                _host.RegisterViewWithNativeHandle(this, true);
            }

            // Let host and superviews check constraints
            CheckSuperConstrains();

            // Host attached
            OnHostAttached();

            // Make sure this control is layed out
            _needsLayout = true;
        }

        /// <summary>
        /// Gets or sets this views host.  The null to detach a view from its host
        /// </summary>
        internal ViewHost Host
        {
            get
            {
                return _host;
            }
            set
            {
                if (_host == value)
                    return;

                if (_host != null)
                {
                    BroadcastDetachHost();
                }

                _host = value;

                if (_host != null)
                {
                    BroadcastAttachHost(value);

                    // Request layout
                    _host.RequestLayout(this);
                }
            }
        }

        #endregion


        #region Broadcast Messages
        /// <summary>
        /// Broadcasts the focus change to this control and all subviews
        /// </summary>
        internal void OnHostFocusChanged()
        {
            BroadcastFocusChanged();

            for (var v = Superview; v != null; v = v.Superview)
            {
                v.OnFocusPresenceChanged();
            }
        }

        internal void BroadcastFocusChanged()
        {
            OnFocusPresenceChanged();

            foreach (var c in _subViews)
            {
                c.BroadcastFocusChanged();
            }
        }

        /// <summary>
        /// Broadcast host control state changes to view when we don't have control over setting them (because they're set by the window)
        /// </summary>
        internal void BroadcastHostControlStateChanged(ControlState oldState)
        {
            OnControlStateChanged(_controlState | oldState);

            foreach (var v in _subViews)
            {
                v.BroadcastHostControlStateChanged(oldState);
            }

            // Views with a mnemonic repaint when mnemonic display toggles, so underlines show or
            // hide.
            if ((oldState & ControlState.ShowMnemonics) != (_host.GetSharedControlState() & ControlState.ShowMnemonics))
            {
                if (GetMnemonic() != '\0')
                {
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Notifies the superviews that this view has received focus
        /// </summary>
        internal void NotifyChildFocus()
        {
            _superview?.OnChildFocus(this);
        }

        #endregion

        #region Drop

        /// <summary>
        /// Gets the drag drop handler for this view and data bundle.
        /// </summary>
        internal IDropHandler GetDropHandler(IDataBundle data)
        {
            // Check if we support this drop
            if (_dropFormats == null)
                return null;
            // A drop is accepted only if the data offers one of the registered formats. A custom
            // handler overrides this view.
            if (!_dropFormats.Any(x => data.QueryFormat(x)))
                return null;

            // Return drop handler
            return DropHandler ?? this;
        }


        private class ComparerFnWrapper<T> : IComparer<T>
        {
            private Func<T, T, int> _fn;

            public ComparerFnWrapper(Func<T, T, int> fn)
            {
                _fn = fn;
            }

            int IComparer<T>.Compare(T x, T y)
            {
                return _fn(x, y);
            }
        }

        #endregion
    }
}
