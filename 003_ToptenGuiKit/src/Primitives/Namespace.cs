// The primitives (Vector, Rectangle, Size, ...) stand in Topten.GuiKit itself; files that import
// Topten.GuiKit.Primitives find them there.
namespace Topten.GuiKit.Primitives
{
}
