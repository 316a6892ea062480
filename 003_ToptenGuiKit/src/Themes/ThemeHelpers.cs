/*
 * Makes colors, fonts, drawables and geometry available to a Gtl script environment. Register
 * passes this class's static methods to the environment, adds APDimension's custom operators and
 * binds script names to GuiKit types, plus Affine to the identity transform. Methods tagged
 * ImplicitConversion turn script values such as tuple lists, drawable lists and predicate/value
 * pairs into GuiKit objects; tuple conversions check the element count and throw
 * InvalidOperationException on a mismatch. The remaining one-line methods wrap constructors so
 * scripts can call them by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit.Gtl;
using Topten.GuiKit.Primitives;

namespace Topten.GuiKit.Themes
{
    // Gtl helpers for ergonomics and handling the implicit conversions
    internal static class ThemeHelpers
    {
        public static void Register(Gtl.Environment env)
        {
            // Passes the ThemeHelpers type itself, which holds both the conversion methods and the
            // factory methods below.
            env.RegisterStaticMethods(typeof(ThemeHelpers));
            env.Operators.RegisterCustomOperators(typeof(APDimension));
            env.Variables["Color"] = typeof(Color);
            env.Variables["CornerMask"] = typeof(CornerMask);
            // Unlike the other entries, Affine is bound to a value, the identity transform, not to
            // a type.
            env.Variables["Affine"] = Affine.Identity;
            env.Variables["EdgeMask"] = typeof(EdgeMask);
            env.Variables["Gravity"] = typeof(Gravity);
            env.Variables["ControlState"] = typeof(ControlState);
        }

        [ImplicitConversion]
        public static IColor select_color(IList<KeyValuePair<Func<ControlState, bool>, Topten.GuiKit.Color>> select)
        {
            // Each key is a predicate over ControlState paired with a color; each pair becomes a
            // StyleSelector option in list order, and the options are wrapped in a SelectColor.
            return new Topten.GuiKit.SelectColor(select.Select((kv) => new Topten.GuiKit.StyleSelector<Topten.GuiKit.Color>.Option(kv.Key, kv.Value)));
        }

        [ImplicitConversion]
        public static IFont select_font(IList<KeyValuePair<Func<ControlState, bool>, Topten.GuiKit.Font>> select)
        {
            // Same pattern as select_color, with fonts wrapped in a SelectFont.
            return new Topten.GuiKit.SelectFont(select.Select((kv) => new Topten.GuiKit.StyleSelector<Topten.GuiKit.Font>.Option(kv.Key, kv.Value)));
        }

        [ImplicitConversion]
        public static IDrawable select_drawable(IList<KeyValuePair<Func<ControlState, bool>, IDrawable>> select)
        {
            return new Topten.GuiKit.DrawableSelect(select.Select((kv) => new Topten.GuiKit.StyleSelector<IDrawable>.Option(kv.Key, kv.Value)));
        }

        [ImplicitConversion]
        public static IDrawable group_drawable(List<IDrawable> items)
        {
            // The incoming list is assigned as the group's Items.
            return new Topten.GuiKit.DrawableGroup
            { 
                Items = items,
            };
        }

        [ImplicitConversion]
        public static Rectangle rect_from_tuple(TupleList<double> coords)
        {
            // Values are taken in order x, y, width, height, so (10, 20, 100, 50) gives a
            // rectangle at 10,20 sized 100 by 50; three or five values throw.
            if (coords.Count != 4)
            {
                throw new InvalidOperationException($"Expected 4 arguments (x,y,w,h), received {coords.Count}");
            }

            return new Rectangle(
                coords[0],
                coords[1],
                coords[2],
                coords[3]);
        }

        /// <summary>
        /// Same as rect_from_tuple but returns Rectangle?, so a tuple also converts where a
        /// nullable rectangle is expected; it never returns null.
        /// </summary>
        [ImplicitConversion]
        public static Rectangle? nullable_rect_from_tuple(TupleList<double> coords)
        {
            if (coords.Count != 4)
            {
                throw new InvalidOperationException($"Expected 4 arguments (x,y,w,h), received {coords.Count}");
            }

            return new Rectangle(
                coords[0],
                coords[1],
                coords[2],
                coords[3]);
        }

        [ImplicitConversion]
        public static Vector vector_from_tuple(TupleList<double> coords)
        {
            // Exactly two values are required, for example (3, 4) gives a vector with x 3 and y 4.
            if (coords.Count != 2)
            {
                throw new InvalidOperationException($"Expected 2 arguments (x,y), received {coords.Count}");
            }

            return new Vector(coords[0], coords[1]);
        }

        /// <summary>
        /// Nullable counterpart of vector_from_tuple; a valid tuple always yields a non-null value.
        /// </summary>
        [ImplicitConversion]
        public static Vector? nullable_vector_from_tuple(TupleList<double> coords)
        {
            if (coords.Count != 2)
            {
                throw new InvalidOperationException($"Expected 2 arguments (x,y), received {coords.Count}");
            }

            return new Vector(coords[0], coords[1]);
        }

        [ImplicitConversion]
        public static Size size_from_tuple(TupleList<double> coords)
        {
            // The two values go to the Size constructor in the order given.
            if (coords.Count != 2)
            {
                throw new InvalidOperationException($"Expected 2 arguments (x,y), received {coords.Count}");
            }

            return new Size(coords[0], coords[1]);
        }

        [ImplicitConversion]
        public static Size? nullable_size_from_tuple(TupleList<double> coords)
        {
            if (coords.Count != 2)
            {
                throw new InvalidOperationException($"Expected 2 arguments (x,y), received {coords.Count}");
            }

            return new Size(coords[0], coords[1]);
        }

        [ImplicitConversion]
        public static EdgeInsets edgeinsets_from_tuple(TupleList<double> coords)
        {
            // One value is applied to all four edges, two go to the two-argument constructor, and
            // four map to left, top, right, bottom as in the factory below; three or more than
            // four values throw.
            if (coords.Count == 1)
            {
                return new EdgeInsets(coords[0]);
            }
            else if (coords.Count == 2)
            {
                return new EdgeInsets(coords[0], coords[1]);
            }
            else if (coords.Count == 4)
            {
                return new EdgeInsets(coords[0], coords[1], coords[2], coords[3]);
            }
            else
            {
                throw new InvalidOperationException($"Expected 1, 2 or 4 arguments, received {coords.Count}");
            }
        }

        /// <summary>
        /// Overload for a bare number, so a single double also converts to uniform insets without
        /// being written as a tuple.
        /// </summary>
        [ImplicitConversion]
        public static EdgeInsets edgeinsets_from_tuple(double coords)
        {
            return new EdgeInsets(coords);
        }

        /// <summary>
        /// The two Font overloads differ only in the third argument: a bold flag or an integer
        /// weight.
        /// </summary>
        public static Font Font(string familyName, double size, bool bold=false) => new Font(familyName, size, bold);
        public static Font Font(string familyName, double size, int weight) => new Font(familyName, size, weight);
        public static Vector Vector(double x, double y) => new Vector(x, y);
        public static Rectangle Rectangle(double left, double top, double width, double height) => new Rectangle(left, top, width, height);
        public static EdgeInsets EdgeInsets(double left, double top, double right, double bottom) => new EdgeInsets(left, top, right, bottom);
        /// <summary>
        /// Two values expand to left/right and top/bottom, for example EdgeInsets(4, 2) gives left
        /// 4, top 2, right 4, bottom 2.
        /// </summary>
        public static EdgeInsets EdgeInsets(double leftRight, double topBottom) => new EdgeInsets(leftRight, topBottom, leftRight, topBottom);
        public static EdgeInsets EdgeInsets(double allEdges) => new EdgeInsets(allEdges);
        public static DrawableNineSlice NineSliceImage() => new DrawableNineSlice();
        /// <summary>
        /// The provider is tagged ImplicitArgument with the name themePackage and defaults to null;
        /// fixedEdges is used for all four edges.
        /// </summary>
        public static DrawableNineSlice NineSliceImage(string imagename, double fixedEdges, [ImplicitArgument("themePackage")] IResourceProvider provider = null) => new DrawableNineSlice(provider, imagename, new EdgeInsets(fixedEdges));
        /// <summary>
        /// horizontalEdges is used for left and right, verticalEdges for top and bottom.
        /// </summary>
        public static DrawableNineSlice NineSliceImage(string imagename, double horizontalEdges, double verticalEdges, [ImplicitArgument("themePackage")] IResourceProvider provider = null) => new DrawableNineSlice(provider, imagename, new EdgeInsets(horizontalEdges, verticalEdges, horizontalEdges, verticalEdges));
        public static DrawableNineSlice NineSliceImage(string imagename, double left, double top, double right, double bottom, [ImplicitArgument("themePackage")] IResourceProvider provider = null) => new DrawableNineSlice(provider, imagename, new EdgeInsets(left, top, right, bottom));
        public static DrawableBorder BorderFrame(IDrawable background = null, IColor color = null, EdgeMask edges = EdgeMask.Default, double thickness = 1) => new DrawableBorder(background, color, edges, thickness);
        /// <summary>
        /// Without an explicit gravity, Gravity.Default is passed to the TileSetImage constructor.
        /// </summary>
        public static TileSetImage TileSetImage(string imagename, int tilesAcross, int tilesDown, [ImplicitArgument("themePackage")] IResourceProvider provider = null) => new TileSetImage(provider, imagename, tilesAcross, tilesDown, Gravity.Default);
        public static TileSetImage TileSetImage(string imagename, int tilesAcross, int tilesDown, Gravity gravity, [ImplicitArgument("themePackage")] IResourceProvider provider = null) => new TileSetImage(provider, imagename, tilesAcross, tilesDown, gravity);
        /// <summary>
        /// Gravity is set through an object initializer after the image is constructed from the
        /// provider and name.
        /// </summary>
        public static Image Image(string imagename, Gravity gravity, [ImplicitArgument("themePackage")] IResourceProvider provider = null) => new Image(provider, imagename) { Gravity = gravity };
        /// <summary>
        /// The third Gradient argument is true for a top-to-bottom gradient and false for
        /// left-to-right.
        /// </summary>
        public static Gradient VerticalGradient(Color topColor, Color bottomColor) => new Gradient(topColor, bottomColor, true);
        public static Gradient HorizontalGradient(Color leftColor, Color rightColor) => new Gradient(leftColor, rightColor, false);
        public static DrawablePath Path() => new DrawablePath();
        public static DrawableFrame Frame() => new DrawableFrame();
        public static DrawableEllipse Ellipse() => new DrawableEllipse();
        public static DrawableRectangle Rectangle() => new DrawableRectangle();
        public static RasterizedImage Rasterize() => new RasterizedImage();
        public static GradientStop GradientStop(double position, Color color) => new GradientStop(position, color);
        /// <summary>
        /// Converts degrees to radians, for example Degrees(90) = π × 90 / 180 ≈ 1.5708.
        /// </summary>
        public static double Degrees(double value) => Math.PI * value / 180;
    }
}
