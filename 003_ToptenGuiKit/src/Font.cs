using System;

namespace Topten.GuiKit
{
    /// <summary>
    /// A font: a family, a size in points and a weight (400 normal, 700 bold)
    /// </summary>
    public class Font : IFont
    {
        public Font(string familyName, double size, bool bold = false)
            : this(familyName, size, bold ? 700 : 400)
        {
        }

        public Font(string familyName, double size, int weight)
        {
            FamilyName = familyName;
            Size = size;
            Weight = weight;
        }

        public string FamilyName { get; set; }

        /// <summary>
        /// Size in points
        /// </summary>
        public double Size { get; set; }

        public int Weight { get; set; }

        /// <summary>
        /// True for weights of semi-bold (600) and heavier
        /// </summary>
        public bool Bold => Weight >= 600;

        public Font Clone() => new Font(FamilyName, Size, Weight);

        Font IFont.GetFont() => this;

        public override bool Equals(object obj) => obj is Font f && f.FamilyName == FamilyName && f.Size == Size && f.Weight == Weight;
        public override int GetHashCode() => HashCode.Combine(FamilyName, Size, Weight);
        public override string ToString() => $"{FamilyName} {Size}pt weight {Weight}";
    }
}
