/*
 * Asks which build of the program to start, 64-bit or 32-bit, and launches it. Each launch button
 * calls Run with its choice. Run finds the matching Program Files folder, starts the executable
 * there and ends the dialog; any failure is reported in a message box and leaves the dialog open.
 * A third button opens an online guide instead.
 */
using System;
using System.IO;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    class PromptPlatformDialog : Dialog
    {
        public PromptPlatformDialog()
        {
            Title = Translation.T("Choose Platform");
            Content = new LinearLayout(Orientation.Vertical)
            {
                Gravity = Gravity.Center,
                Padding = new EdgeInsets(10),
                Spacing = 10,
                InitSubViews =
                {
                    new TextView(Translation.T("Which version of Cantabile would you like to run?"))
                    {
                        ThemeClass = "TextViewBold",
                    },
                    new TextView(Translation.T("In future you can select which version to run by selecting\nthe appropriate short-cut in the Windows Start menu"))
                    {
                        Gravity= Gravity.Center,
                    },
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Spacing = 10,
                        InitSubViews=
                        {
                            new Button(Translation.T("Cantabile x64 (64-bit)"))
                            {
                                // Makes the 64-bit choice the default button.
                                IsDefault = true,
                                Click = ()=>Run(true),
                            },
                            new Button(Translation.T("Cantabile x86 (32-bit)"))
                            {
                                Click = ()=>Run(false),
                            },
                            new Button(Translation.T("Not sure?"))
                            {
                                Click = ()=>Platform.OpenURL("https://www.vendor.example/guides/understanding64Bit"),
                            }
                        }
                    }
                }
            };
        }

        /// <summary>
        /// ProgramW6432 is a standard Windows environment variable that names the 64-bit Program
        /// Files folder even when read from a 32-bit process, while ProgramFilesX86 gives the
        /// 32-bit folder. If the variable is unset, progFiles is null and Path.Combine throws,
        /// which the catch turns into an error message.
        /// </summary>
        public void Run(bool x64)
        {
            try
            {
                string progFiles;
                if (x64)
                {
                    progFiles = Environment.GetEnvironmentVariable("ProgramW6432");
                }
                else
                {
                    progFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                }
                var fullPath = Path.Combine(progFiles, "Example Vendor", "Cantabile 4.0", "Cantabile.exe");
                // The path is wrapped in double quotes because it is passed as a command line and
                // contains spaces.
                Platform.Exec("\"" + fullPath + "\"", null);
                // Reached only if Exec returned without throwing, so the dialog closes only after
                // a launch that did not throw.
                this.EndModal(false);
            }
            catch (Exception ex)
            {
                MessageBox.Error(ex.Message);
                return;
            }
        }

    }
}
