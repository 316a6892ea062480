/*
 * Wraps a GuiKit ColorObject so layout views can hold a colour; ParseJson turns a text literal
 * into one through ColorUtils.Parse.
 */
using GuiKit;
using System.Linq;

namespace Cantabile.Layout
{
    public struct Color
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Color(ColorObject value)
        {
            Value = value;
        }

        // Parse from a JSON value.
		#pragma warning disable 0219, 1591
        private static Color ParseJson(string literal)
        {
            return new Color(ColorUtils.Parse(literal));
        }

        public ColorObject Value;
    };
};
