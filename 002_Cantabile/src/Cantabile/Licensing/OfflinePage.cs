/*
 * Shows how to get a license without internet access: the user visits a web page, enters the short
 * machine code displayed here, installs the license they receive and presses Continue. Continue
 * moves the owner to a ChooseLicensePage, and Go Back calls the factory supplied by the page that
 * opened this one.
 */
using System;
using Topten.GuiKit;

namespace Cantabile.Licensing
{
    class OfflinePage : LicensingPage
    {
        /// <summary>
        /// Factory for the page to return to. It is invoked on each Go Back click, so every return
        /// builds a new page instance instead of restoring the previous one.
        /// </summary>
        Func<LicensingPage> _returnPage;
        public OfflinePage(Func<LicensingPage> returnPage)
        {
            _returnPage = returnPage;
            Gravity = Gravity.Center;
            Padding = new EdgeInsets(10);

            // The machine code is read once when the page is built and displayed as large text for
            // the user to copy.
            InitSubViews = new View[] {
                new WelcomeGraphic(),
                new TextView(Translation.T("No Internet Access?"))
                {
                    ThemeClass = "TextViewLarge",
                },
                new TextView()
                {
                    Text = Translation.T("If you don't have internet access on this computer, your can request an offline license by visiting"),
                    MarginTop = 10,
                },
                new Hyperlink(null, "http://www.vendor.example/offline")
                {
                    MarginTop = 10,
                },
                new TextView()
                {
                    Text = Translation.T("and entering the code:"),
                    MarginTop = 10,
                },
                new TextView(MachineId.GetShort())
                {
                    ThemeClass = "TextViewLarge",
                    MarginTop = 10,
                },
                new TextView()
                {
                    Text = Translation.T("Once you've received and installed your license, click Continue."),
                    MarginTop = 10,
                },
                new Button("")
                {
                    Width = 160,
                    IsDefault = true,
                    MarginTop = 25,
                    Text = Translation.T("Continue"),
                    Click = () => _owner.SetPage(new ChooseLicensePage(false))
                },
                new FrameLayout()
                {
                    Height = LayoutSpec.Fill
                },
                new TitleLabel(Translation.T("Alternatively")),
                new LinearLayout(Orientation.Horizontal)
                {
                    Padding = new EdgeInsets(10),
                    Height = 48,
                    Spacing = 10,
                    Width = LayoutSpec.Content,
                    InitSubViews = new View[] {
                        new Button(Translation.T("Go &Back"))
                        {
                            // LoginPage and RegisterPage each pass a factory for a new instance of
                            // themselves, so this button leads back to the kind of page the user
                            // came from.
                            Width = 160,
                            Click = () => _owner.SetPage(_returnPage()),
                        },
                        new Button(Translation.T("&Contact Us"))
                        {
                            Click = () => Platform.OpenURL("http://www.vendor.example/contact"),
                            Width = 160
                        }
                    }
                }
            };
        }
    }
}
