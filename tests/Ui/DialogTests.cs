using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests.Ui
{
    // A dialog's OK with its required field empty: the dialog's own message is shown in a message
    // box. Win32 windows: this runs under Wine (.ci/run) and is skipped here.
    public class DialogTests
    {
        [Fact, Trait("Win32", "Wine")]
        public void OkWithTheReplaceNameEmptyShowsTheNameRequiredMessage()
        {
            Assert.SkipUnless(OperatingSystem.IsWindows(), "Win32: runs under Wine in .ci/run");
            Toolkit.EnsureRun();
            var dialog = new TextAndChoiceDialog(true, true);
            string shown = null;
            var reader = new Thread(() => shown = ReadAndCloseMessageBox());
            reader.Start();

            dialog.InvokeOK();

            reader.Join();
            Assert.Equal(TextIDs.T0G_REPLACE_NAME_REQUIRED.ManagedText(), shown);
        }

        // Waits for the message box (a dialog window of class #32770 with a static text in it),
        // reads its text (the longest static text) and presses its OK button.
        internal static string ReadAndCloseMessageBox()
        {
            for (int i = 0; i < 200; i++)
            {
                for (var box = FindWindowExW(IntPtr.Zero, IntPtr.Zero, "#32770", null); box != IntPtr.Zero; box = FindWindowExW(IntPtr.Zero, box, "#32770", null))
                {
                    string longest = MessageText(box);
                    if (longest.Length > 0)
                    {
                        PostMessageW(box, 0x0111, 1, IntPtr.Zero);
                        return longest;
                    }
                }
                Thread.Sleep(50);
            }
            return null;
        }

        // A message box's text: the longest static text in it.
        internal static string MessageText(IntPtr box)
        {
            string longest = "";
            for (var child = FindWindowExW(box, IntPtr.Zero, "Static", null); child != IntPtr.Zero; child = FindWindowExW(box, child, "Static", null))
            {
                var text = new StringBuilder(1024);
                GetWindowTextW(child, text, text.Capacity);
                if (text.Length > longest.Length)
                    longest = text.ToString();
            }
            return longest;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr FindWindowExW(IntPtr parent, IntPtr after, string className, string title);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern int GetWindowTextW(IntPtr window, StringBuilder text, int capacity);

        [DllImport("user32.dll")]
        internal static extern bool PostMessageW(IntPtr window, int message, nint wParam, IntPtr lParam);
    }
}
