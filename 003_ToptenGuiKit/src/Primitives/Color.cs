using System;
using System.Globalization;

namespace Topten.GuiKit
{
    /// <summary>
    /// A 32-bit ARGB colour; also a drawable that fills its area
    /// </summary>
    public struct Color : IColor, IEquatable<Color>
    {
        public uint ARGB;

        public Color(uint argb)
        {
            ARGB = argb;
        }

        public Color(byte r, byte g, byte b, byte a = 255)
        {
            ARGB = ((uint)a << 24) | ((uint)r << 16) | ((uint)g << 8) | b;
        }

        /// <summary>
        /// Components from 0 to 1
        /// </summary>
        public Color(float r, float g, float b, float a)
            : this(ToByte(r), ToByte(g), ToByte(b), ToByte(a))
        {
        }

        /// <summary>
        /// The colour with another alpha
        /// </summary>
        public Color(Color color, byte alpha)
        {
            ARGB = (color.ARGB & 0x00FFFFFF) | ((uint)alpha << 24);
        }

        public static Color FromARGB(uint argb) => new Color(argb);

        /// <summary>
        /// The packed ARGB value
        /// </summary>
        public uint Value => ARGB;

        public byte A => (byte)(ARGB >> 24);
        public byte R => (byte)(ARGB >> 16);
        public byte G => (byte)(ARGB >> 8);
        public byte B => (byte)ARGB;

        /// <summary>
        /// The colour with its alpha set (0 to 1)
        /// </summary>
        public Color WithAlpha(float alpha) => new Color(this, ToByte(alpha));

        public static readonly Color Clear = new Color(0x00000000);
        public static readonly Color Black = new Color(0xFF000000);
        public static readonly Color White = new Color(0xFFFFFFFF);
        public static readonly Color Red = new Color(0xFFFF0000);
        public static readonly Color Green = new Color(0xFF00FF00);
        public static readonly Color Blue = new Color(0xFF0000FF);
        public static readonly Color Yellow = new Color(0xFFFFFF00);
        public static readonly Color Orange = new Color(0xFFFFA500);
        public static readonly Color Gray = new Color(0xFF808080);

        /// <summary>
        /// Each channel moves from a to b by the fraction t (0 gives a, 1 gives b)
        /// </summary>
        public static Color Interpolate(Color a, Color b, double t)
        {
            byte lerp(byte x, byte y) => (byte)Math.Round(x + (y - x) * Math.Clamp(t, 0, 1));
            return new Color(lerp(a.R, b.R), lerp(a.G, b.G), lerp(a.B, b.B), lerp(a.A, b.A));
        }

        /// <summary>
        /// Paints colour b over colour a, b's alpha saying how much of it covers a
        /// </summary>
        public static Color Blend(Color a, Color b)
        {
            double t = b.A / 255.0;
            byte mix(byte x, byte y) => (byte)Math.Round(x + (y - x) * t);
            byte alpha = (byte)Math.Round(b.A + a.A * (1 - t));
            return new Color(mix(a.R, b.R), mix(a.G, b.G), mix(a.B, b.B), alpha);
        }

        /// <summary>
        /// Parses "#RGB", "#RRGGBB" or "#AARRGGBB" (the '#' may be left out)
        /// </summary>
        public static Color Parse(string str)
        {
            var hex = str.Trim().TrimStart('#');
            if (hex.Length == 3)
                hex = new string(new[] { hex[0], hex[0], hex[1], hex[1], hex[2], hex[2] });
            if (hex.Length == 6)
                hex = "FF" + hex;
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var argb))
                throw new FormatException($"Invalid color '{str}'");
            return new Color(argb);
        }

        static byte ToByte(float value) => (byte)Math.Round(Math.Clamp(value, 0, 1) * 255);

        Color IColor.GetColor() => this;

        Size? IDrawable.PointSize => null;

        public static bool operator ==(Color a, Color b) => a.ARGB == b.ARGB;
        public static bool operator !=(Color a, Color b) => a.ARGB != b.ARGB;

        public bool Equals(Color other) => this == other;
        public override bool Equals(object obj) => obj is Color c && this == c;
        public override int GetHashCode() => ARGB.GetHashCode();
        public override string ToString() => $"#{ARGB:X8}";

        /// <summary>
        /// The colour as CSS writes it, "rgba(r,g,b,a)" with the alpha from 0 to 1 (for web clients)
        /// </summary>
        public string ToRGBAString() => string.Format(CultureInfo.InvariantCulture, "rgba({0},{1},{2},{3})", R, G, B, Math.Round(A / 255.0, 3));
    }
}
