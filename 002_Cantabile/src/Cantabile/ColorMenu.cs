/*
 * Builds a menu of the basic colors that assigns the clicked color to a target object and then
 * invokes the ColorApplied callback. When the menu opens, each item is enabled and checked against
 * the target's current color.
 */
using System;
using Topten.GuiKit;
using System.Linq;

namespace Cantabile
{
    public class ColorMenu : Menu
    {
        public ColorMenu(IObjectWithBasicColor obj, string name=null, bool hasAuto=false, string autoName=null)
            : base(name ?? Translation.T("Set C&olor"))
        {
            _obj=obj;

            // Values start at -1 only when hasAuto is set, which adds one extra entry before the
            // named colors. An item gets the auto title only if its value equals BasicColor.Auto;
            // otherwise its title comes from BasicColors.Names.
            InitItems = Enumerable.Range(hasAuto ? -1 : 0, BasicColors.Names.Length + (hasAuto ? 1 : 0)).Select(x=>(BasicColor)x).Select(x => new ColorMenuItem(x, x==BasicColor.Auto ? (autoName ?? Translation.T("Auto")) : null));
        }

        public IObjectWithBasicColor TargetObject
        {
            get { return _obj; }
            set { _obj = value; }
        }

        protected override void OnContainedItemClicked(MenuItem item)
        {
            _obj.Color = ((ColorMenuItem)item).Color;
            // Fires after the color is stored, so listeners see the new value.
            if (ColorApplied != null)
                ColorApplied();
        }

        public Action ColorApplied;

        protected override void OnMenuOpening()
        {
            base.OnMenuOpening();
            foreach (var i in Items.OfType<ColorMenuItem>())
            {
                if (_obj == null)
                {
                    i.Enabled = false;
                    i.Checked = false;
                }
                else
                {
                    i.Enabled = true;
                    // Only the item matching the target's current color is checked.
                    i.Checked = i.Color == _obj.Color;
                }
            }
        }

        public class ColorMenuItem : MenuItem
        {
            public ColorMenuItem(BasicColor color, string Name)
                : base(Name==null ? BasicColors.Names[(int)color] : Name )
            {
                Color = color;
            }

            public BasicColor Color
            {
                get;
                private set;
            }
        }

        IObjectWithBasicColor _obj;
    }
}
