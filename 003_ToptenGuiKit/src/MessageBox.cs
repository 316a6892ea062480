/*
 * Shows Win32 message boxes owned by the active window and returns which button closed them. The
 * public helpers all funnel through impl_Show, filling in the application name as the title and a
 * preset button and icon pair; the Error overloads that take an exception also write it to the log
 * first. The enum values are Win32 flag and result values, so they pass straight through the
 * native call.
 */
using System;
using Topten.GuiKit.Interop;
using Topten.GuiKit.Logging;

namespace Topten.GuiKit
{
    public static class MessageBox
    {
        public enum Button : int
        {
            Ok = 0x00000000,
            OkCancel = 0x00000001,
            AbortRetryIgnore = 0x00000002,
            YesNoCancel = 0x00000003,
            YesNo = 0x00000004,
            RetryCancel = 0x00000005
        }

        public enum Icon : int
        {
            None = 0,
            Error = 0x00000010,
            Warning = 0x00000030,
            Question = 0x00000020,
            Information = 0x00000040,
            /// <summary>
            /// Adds bit 13 to the Error value, so the flag sent to Windows keeps the error icon
            /// plus that extra bit.
            /// </summary>
            Fatal = 1 << 13 | Error
        }

        /// <summary>
        /// Values match what the native call returns, so its result is cast straight to this enum.
        /// </summary>
        public enum Result
        {
            Ok = 1,
            Cancel = 2,
            Abort = 3,
            Retry = 4,
            Ignore = 5,
            Yes = 6,
            No = 7
        }

        internal static Result impl_Show(string title, string message, Button buttons, Icon icon)
        {
            // The dialog is shown under the per-monitor context so it is laid out for the DPI of
            // its monitor.
            using (DpiContext.EnterMode(DpiMode.Window))
            {
                // Capture is cancelled first, before the modal dialog takes over input.
                WinApi.CancelCapture();

                // Buttons and icon occupy separate bits, so OR-ing them builds one style value;
                // the active window becomes the owner.
                return (Result)WinApi.MessageBox(WinApi.GetActiveWindow(), message, title, (int)buttons | (int)icon);
            }
        }

        public static Result Show(string message, Button buttons = Button.Ok, Icon icon = Icon.Information)
        {
            return Show(Application.Name, message, buttons, icon);
        }

        public static Result Show(string title, string message, Button buttons = Button.Ok, Icon icon = Icon.Information)
        {
            return impl_Show(title, message, buttons, icon);
        }

        public static Result Error(string message)
        {
            return Show(Application.Name, message, Button.Ok, Icon.Error);
        }

        public static Result Error(string message, Exception exception)
        {
            // Logs the message, the exception's message and stack trace, and a second stack trace
            // taken here with file info, so both where it was thrown and where it was caught are
            // recorded.
            Log.WriteLine("{0}\n{1}\n{2}\nCaught\n{3}\n", message, exception.Message, exception.StackTrace, new System.Diagnostics.StackTrace(true).ToString());
            return Show(Application.Name, string.Format("{0}\n\n{1}", message, exception.Message), Button.Ok, Icon.Error);
        }

        public static Result Error(Exception exception)
        {
            Log.WriteLine("{0}\n{1}\nCaught\n{2}\n", exception.Message, exception.StackTrace, new System.Diagnostics.StackTrace(true).ToString());
            return Show(Application.Name, exception.Message, Button.Ok, Icon.Error);
        }

        public static Result Fatal(string message)
        {
            return Show(Application.Name, message, Button.Ok, Icon.Fatal);
        }

        public static Result Warning(string message)
        {
            return Show(Application.Name, message, Button.Ok, Icon.Warning);
        }

        public static Result Information(string message)
        {
            return Show(Application.Name, message, Button.Ok, Icon.Information);
        }

        public static bool PromptYesNo(string message)
        {
            // Any result other than Yes, including No, counts as false.
            return Show(Application.Name, message, Button.YesNo, Icon.Question) == Result.Yes;
        }

        public static Result PromptYesNoCancel(string message)
        {
            return Show(Application.Name, message, Button.YesNoCancel, Icon.Question);
        }
    }
}
