/*
 * Extends View into a container that holds child views and padding, links each child back to
 * itself once JSON loading finishes, and passes context-menu building, state saving and restoring,
 * and edit mode on to its children in list order. A group counts as having content only if some
 * child does, and UpdateGroupVisibility hides empty groups throughout its subtree.
 */
using GuiKit;
using Topten.JsonKit;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cantabile.Layout
{
    public abstract class ViewGroup : View, IJsonLoaded
    {
        public ViewGroup()
        {
            // Runs after View's constructor and replaces its matchparent default with -1, the
            // wrapcontent value, so groups size to their content.
            Width.Value = -1;
            Height.Value = -1;
        }

        public Margins Padding;

        protected void ApplyProperties(CompositedViewGroup group)
        {
            base.ApplyProperties(group);
            // Select is deferred, so this line itself reads no child's CompositedView.
            group.SubViews = SubViews.Select(x => x.CompositedView);
            group.Padding = Padding;
            group.Gravity = Gravity;
            // Replaces any background the base call set: a group panel gets the highlight colour,
            // any other group gets null.
            group.BackgroundColor = _IsGroupPanel ? ColorUtils.GroupPanelHighlight : null;
        }

        // Called for right/context clicks in edit mode to build the context menu
        public override void BuildContextMenu(LayoutEditMenu menu)
        {
            // The group adds no toggle for itself, only an optional separator followed by each
            // child's items.
            if (_IsMenuGroup)
                menu.MenuItems.Add(new LayoutEditMenuItemSeparator());

            foreach (var i in SubViews)
                i.BuildContextMenu(menu);
        }

        [Json("subViews", KeepInstance = true)]
        public List<View> SubViews = new List<View>();

        [Json("paddingTop")]
        public Double PaddingTop
        {
            get
            {
                return Padding.Top;
            }
            set
            {
                Padding.Top = value;
            }
        }

        [Json("paddingLeft")]
        public Double PaddingLeft
        {
            get
            {
                return Padding.Left;
            }
            set
            {
                Padding.Left = value;
            }
        }

        [Json("paddingRight")]
        public Double PaddingRight
        {
            get
            {
                return Padding.Right;
            }
            set
            {
                Padding.Right = value;
            }
        }

        [Json("paddingBottom")]
        public Double PaddingBottom
        {
            get
            {
                return Padding.Bottom;
            }
            set
            {
                Padding.Bottom = value;
            }
        }

        /// <summary>
        /// Apply Frame Margins
        /// </summary>
        [Json("padding")]
        public Double PaddingCommon
        {
            set
            {
                // Sets all four sides at once; if a single-side property is also assigned,
                // whichever is assigned later wins.
                Padding = new Margins(value);
            }
        }

        /// <summary>
        /// Apply Frame gravity
        /// </summary>
        [Json("gravity")]
        public Gravity Gravity;

        // Show the group with a highlight
        [Json("groupPanel")]
        public bool GroupPanel
        {
            get
            {
                return _IsGroupPanel;
            }
            set
            {
                _IsGroupPanel = value;
            }
        }
        private bool _IsGroupPanel;

        // Write a separator before this group in context menus
        [Json("menuGroup")]
        public bool MenuGroup
        {
            get
            {
                return _IsMenuGroup;
            }
            set
            {
                _IsMenuGroup = value;
            }
        }
        private bool _IsMenuGroup;



		#pragma warning disable 0219, 1591
        void IJsonLoaded.OnJsonLoaded(IJsonReader r)
        {
            // Only direct children are linked here; nested groups link their own children on their
            // own load, completing the chain RootGroup walks.
            foreach (var i in SubViews)
            {
                i.ParentGroup = this;
            }
        }

        public override bool HasSignificantContent
        {
            get
            {
                // Any returns false for an empty list, so a group with no children, or only hidden
                // leaves, has no significant content.
                return SubViews.Any(x => x.HasSignificantContent);
            }
        }

        /// <summary>
        /// Updates visibility of group panel based on whether childen are visible
        /// </summary>
        public void UpdateGroupVisibility()
        {
            // HasSignificantContent recurses to the leaves rather than reading subgroups' hidden
            // flags, so updating this group before its subgroups gives the same result.
            CompositedView.IsHidden = !HasSignificantContent;

            foreach (var i in SubViews.OfType<ViewGroup>())
                i.UpdateGroupVisibility();
        }

        #pragma warning disable 0219, 1591

        public override void SaveState(IDictionary<string, object> dict)
        {
            // The group's own entry goes first, then each child's into the same flat dictionary,
            // so views sharing a DisplayName share one key.
            base.SaveState(dict);

            foreach (var i in SubViews)
                i.SaveState(dict);
        }
        public override void RestoreState(IDictionary<string, object> dict)
        {
            base.RestoreState(dict);

            foreach (var i in SubViews)
                i.RestoreState(dict);
        }

        public override void SetEditMode(bool editMode)
        {
            // The base does nothing; the loop spreads the flag to every descendant.
            base.SetEditMode(editMode);
            foreach (var i in SubViews)
                i.SetEditMode(editMode);
        }
    }
};
