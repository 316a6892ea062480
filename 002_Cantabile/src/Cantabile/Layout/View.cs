/*
 * Base class for every layout element: it holds sizing, margin, visibility, gravity and colour
 * settings read from JSON and copies them onto a composited view through ApplyProperties, which
 * subclasses call when building their CompositedView. Views link upward through ParentGroup, so an
 * edit-mode action can reach the root group and re-evaluate panel visibility. The hidden flag is
 * offered as a context-menu toggle and is saved to and restored from a state dictionary under a
 * key built from DisplayName.
 */
using GuiKit;
using Topten.JsonKit;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Cantabile.Layout
{
    public abstract class View : IJsonWriting
    {
        public View()
        {
            // -2 is the matchparent value from LayoutSize, so a plain view fills its parent unless
            // JSON sets a size.
            Width.Value = -2;
            Height.Value = -2;
            Visible = true;
        }

        public Margins Margins;

        public ViewGroup ParentGroup;

        public ViewGroup RootGroup
        {
            get
            {
                // Walks up ParentGroup links to the topmost view and returns it cast to ViewGroup,
                // so the result is null when the top is not a group.
                if (ParentGroup == null)
                    return this as ViewGroup;
                return ParentGroup.RootGroup;
            }
        }

        [Json("width")]
        public LayoutSize Width;

        [Json("height")]
        public LayoutSize Height;

        [Json("minWidth")]
        public Double MinWidth;

        [Json("maxWidth")]
        public Double MaxWidth;

        [Json("minHeight")]
        public Double MinHeight;

        [Json("maxHeight")]
        public Double MaxHeight;

        [Json("marginTop")]
        public Double MarginTop
        {
            get
            {
                return Margins.Top;
            }
            set
            {
                Margins.Top = value;
            }
        }
        [Json("marginLeft")]
        public Double MarginLeft
        {
            get
            {
                return Margins.Left;
            }
            set
            {
                Margins.Left = value;
            }
        }
        [Json("marginRight")]
        public Double MarginRight
        {
            get
            {
                return Margins.Right;
            }
            set
            {
                Margins.Right = value;
            }
        }
        [Json("marginBottom")]
        public Double MarginBottom
        {
            get
            {
                return Margins.Bottom;
            }
            set
            {
                Margins.Bottom = value;
            }
        }

        [Json("visible")]
        public bool Visible;

        [Json("gravityOverride")]
        public Gravity GravityOverride;

        [Json("id")]
        public string Id;

        [Json("displayName")]
        public string DisplayName;

        [Json("backgroundColor")]
        public Color BackgroundColor;

		#pragma warning disable 0219, 1591
        public abstract CompositedView CompositedView
        {
            get;
        }

        public abstract string TypeName
        {
            get;
        }

        protected void ApplyProperties(CompositedView view)
        {
            view.ViewWidth = Width.Value;
            view.ViewHeight = Height.Value;
            view.MinWidth = MinWidth;
            view.MaxWidth = MaxWidth;
            view.MinHeight = MinHeight;
            view.MaxHeight = MaxHeight;
            view.IsHidden = !Visible;
            view.GravityOverride = GravityOverride;
            view.Margins = Margins;
            // A transparent colour leaves the composited view's background as it is instead of
            // overwriting it.
            if (BackgroundColor.Value!=ColorObject.Transparent)
                view.BackgroundColor = BackgroundColor.Value;
        }

        public void OnJsonWriting(IJsonWriter w)
        {
            // Adds the concrete type name under the key "type" to the JSON written for each view.
            w.WriteKey("type");
            w.WriteStringLiteral(TypeName);
        }

        /// <summary>
        /// Called for right/context clicks in edit mode to build the context menu
        /// </summary>
        public virtual void BuildContextMenu(LayoutEditMenu menu)
        {
            // Something that can be shown or hidden?
            if (string.IsNullOrEmpty(DisplayName))
                return;

            // Add visibility toggle menu item
            menu.MenuItems.Add(new LayoutEditMenuItem(DisplayName, null)
            {
                Click = (_) =>
                    {
                        // Flips the hidden flag, then re-evaluates from the root so enclosing
                        // panels hide or reappear as their content changes.
                        CompositedView.IsHidden = !CompositedView.IsHidden;

                        // Update the panel visibility
                        var group = RootGroup;
                        if (group != null)
                            group.UpdateGroupVisibility();
                    },
                IsChecked = !CompositedView.IsHidden
            });
        }

        /// <summary>
        /// True if this view contains sufficient content to indicate
        /// the panel should be visible
        /// </summary>
        public virtual bool HasSignificantContent
        {
            get
            {
                // Leaf views count as significant whenever shown; groups override this to look at
                // their children.
                return !CompositedView.IsHidden;
            }
        }

        /// <summary>
        /// Save state - maintains visibility settings in panel settings file
        /// </summary>
        public virtual void SaveState(IDictionary<string, object> dict)
        {
            if (DisplayName != null)
            {
                // Each named view stores one boolean, e.g. DisplayName "Meters" gives key
                // "$visp-Meters" holding true while shown.
                dict[string.Format("$visp-{0}", DisplayName)] = !CompositedView.IsHidden;
            }
        }

        /// <summary>
        /// Restore State - restore panel visibility
        /// </summary>
		#pragma warning disable 0219, 1591
        public virtual void RestoreState(IDictionary<string, object> dict)
        {
            // The stored flag, read with Visible passed as the default, is inverted back into
            // IsHidden; views without a DisplayName keep their current visibility.
            if (DisplayName != null)
            {
                // Restore visibility
                CompositedView.IsHidden = !dict.GetValue(string.Format("$visp-{0}", DisplayName), Visible);
            }
        }
        #pragma warning disable 0219, 1591

        /// <summary>
        /// Does nothing for a plain view; ViewGroup overrides it to pass the flag down the tree.
        /// </summary>
        public virtual void SetEditMode(bool editMode)
        {
        }

    };
};
