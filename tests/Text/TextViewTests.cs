using System.Linq;
using SkiaSharp;
using Topten.GuiKit;
using Topten.RichTextKit;
using Xunit;

namespace Tests.Text
{
    public class TextViewTests
    {
        const string Sentence = "The quick brown fox jumps over the lazy dog and runs on into the woods.";

        [Fact]
        public void TextWrapsToMoreLinesWhenTheWidthShrinks()
        {
            var view = new TextView(Sentence) { Font = new Font("DejaVu Sans", 12), Width = AutoSize.WrapContent, Height = AutoSize.WrapContent };

            // At 2000 pixels the sentence fits on one line, so wide.Height is the height of a
            // single line.
            var wide = view.Measure(1, MeasureKind.Preferred, 2000, int.MaxValue);
            var narrow = view.Measure(1, MeasureKind.Preferred, 120, int.MaxValue);

            // The check allows one pixel past the 120 offered.
            Assert.True(narrow.Width <= 121, $"narrow width {narrow.Width}");
            // The 71-character sentence needs at least three lines at 120 pixels.
            Assert.True(narrow.Height >= 3 * wide.Height, $"wide {wide}, narrow {narrow}");
        }

        [Fact]
        public void RightAlignedTextIsPaintedAgainstTheRightEdgeOfItsRectangle()
        {
            using var surface = SKSurface.Create(new SKImageInfo(300, 40));
            surface.Canvas.Clear(SKColors.White);
            using (var ctx = new SkiaDrawingContext(surface))
                ctx.DrawText("Hello", new Rectangle(0, 0, 300, 40), new Font("DejaVu Sans", 12), Color.Black, Gravity.Right | Gravity.Middle);

            using var image = surface.Snapshot();
            using var bitmap = SKBitmap.FromImage(image);
            // Each index i is pixel x = i % 300, y = i / 300; ink is every pixel whose red is
            // below 128.
            var ink = Enumerable.Range(0, 300 * 40).Where(i => bitmap.GetPixel(i % 300, i / 300).Red < 128).ToList();
            Assert.NotEmpty(ink);
            // Right gravity puts the leftmost ink at 240 or beyond and the rightmost within the
            // last ten pixels.
            Assert.InRange(ink.Min(i => i % 300), 240, 299);
            Assert.InRange(ink.Max(i => i % 300), 290, 299);
            // Middle gravity keeps the top of the ink between 8 and 20 in the 40-pixel height.
            Assert.InRange(ink.Min(i => i / 300), 8, 20);
        }

        /// <summary>
        /// The subclass exposes _editorView so keys reach the view the way typing would.
        /// </summary>
        class Editor : TextEditor
        {
            public TextEditorView View => _editorView;
        }

        [Fact]
        public void TypingIntoAnEditorEditsItsTextAndUndoTakesTheTypingBackAsOneStep()
        {
            var editor = new Editor() { Text = "hello" };
            // The caret sits after "hello", so the typed text is appended.
            editor.Selection = new TextRange(5);

            foreach (var c in " world")
                editor.View.SendKey(new Key { EventKind = KeyEventKind.Characters, Characters = c.ToString() });
            Assert.Equal("hello world", editor.Text);
            Assert.Equal(11, editor.Selection.End);

            // A single Ctrl+Z removes all six typed characters, which shows they were merged into
            // one undo step.
            editor.View.SendKey(new Key { EventKind = KeyEventKind.Press, KeyCode = 'Z', Modifiers = KeyModifier.Control });
            Assert.Equal("hello", editor.Text);
        }
    }
}
