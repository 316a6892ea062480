/*
 * Holds one layout dimension as a double; ParseJson maps wrapcontent to -1 and matchparent to -2,
 * ignoring case, and parses any other literal as an invariant-culture number.
 */
using System;
using System.Globalization;

namespace Cantabile.Layout
{
    public struct LayoutSize
    {
        public LayoutSize(double value)
        {
            Value = value;
        }

        private static LayoutSize ParseJson(string literal)
        {
            if (literal.ToLowerInvariant() == "wrapcontent")
                return new LayoutSize(-1);
            if (literal.ToLowerInvariant() == "matchparent")
                return new LayoutSize(-2);
            return new LayoutSize(double.Parse(literal, CultureInfo.InvariantCulture));
        }

        public Double Value;
    }
};
