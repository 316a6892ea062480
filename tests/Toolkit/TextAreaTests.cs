/*
 * Two TextArea tests, skipped off Windows. One lays out an empty 300 by 200 area, sets two lines
 * of text and checks that the editor inside the area's scroll view grows taller. The other types
 * into a themed area, reloads the theme and checks that one undo still empties the text.
 */
using System;
using Topten.GuiKit;
using Xunit;

namespace Tests.Toolkit
{
    public class TextAreaTests
    {
        [Fact, Trait("Win32", "Wine")]
        public void TextPutIntoAnEmptyTextAreaIsLaidOutToShow()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            var area = new TextArea();
            area.FramePixels = new RectangleI(0, 0, 300, 200);
            // The area is laid out and then its first subview, cast to a scroll view, so the
            // editor has a frame to compare against.
            area.LayoutSubviewsImmediate();
            var scroll = (ScrollView)area.SubViews[0];
            scroll.LayoutSubviewsImmediate();
            var editor = scroll.ContentView;
            var empty = editor.FramePixels;

            // The editor view measures anew; its scroll view lays it out again at the new size
            area.Text = "Hello comments\nLine two";
            area.LayoutSubviews();
            Assert.True(editor.FramePixels.Width > 0 && editor.FramePixels.Height > empty.Height, $"{empty} -> {editor.FramePixels}");
        }

        [Fact, Trait("Win32", "Wine")]
        public void ReloadingAnUnchangedThemeKeepsTheUndoHistory()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            var theme = new Theme();
            theme.LoadPackage(null);
            var area = new TextArea();
            area.LoadTheme(theme);
            area.ReplaceSelection("Hello");

            area.ReloadTheme();
            var editor = (TextEditorView)((ScrollView)area.SubViews[0]).ContentView;
            // The text returns to empty here only if the undo step for "Hello" outlived the
            // reload.
            editor.Document.UndoManager.Undo();
            Assert.Equal("", area.Text);
        }
    }
}
