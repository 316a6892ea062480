/*
 * Provides a vertical layout base that keeps the SwappablePanelDialog passed to SetContent. It
 * also holds a full-width image view that picks a dark or light welcome graphic to match the
 * theme's background. The graphic is loaded from a settings path when one is configured, and
 * otherwise from a built-in image.
 */
using Topten.GuiKit;

internal abstract class ThemedLinearLayout : LinearLayout
{
    protected SwappablePanelDialog content;

    public ThemedLinearLayout() : base(Orientation.Vertical)
    {
    }

    public virtual void SetContent(SwappablePanelDialog dialog)
    {
        content = dialog;
    }

    public sealed class ThemedImageView : ImageView
    {
        public ThemedImageView() : base(null, Gravity.Center)
        {
            this.Width = AutoSize.FillParent;
            this.Height = AutoSize.WrapContent;
            base.MarginTop = 20d;
            base.MarginBottom = 20d;
            base.Image = LoadThemeImage();
        }

        public static Image LoadThemeImage()
        {
            var theme = Application.DefaultTheme.GetClass<ThemeClass>(StringDecoder.GetString(1409981861));
            // The weights 0.299, 0.587 and 0.114 sum to 1, so a grey of 127 scores 127 and counts
            // as light, while 126 counts as dark; a black background scores 0.
            if (theme.Background.R * 0.299 + theme.Background.G * 0.587 + theme.Background.B * 0.114 < 127d)
            {
                // A configured file name is combined with the Settings.Ports directory; without
                // settings or a file name, the built-in image is used.
                if (AppEnvironment.Settings?.WelcomeGraphicDark != null)
                    return Image.FromFile(System.IO.Path.Combine(AppEnvironment.Settings.Ports, AppEnvironment.Settings.WelcomeGraphicDark));
                return new Image(StringDecoder.GetString(1409981874));
            }

            if (AppEnvironment.Settings?.WelcomeGraphicLight != null)
                return Image.FromFile(System.IO.Path.Combine(AppEnvironment.Settings.Ports, AppEnvironment.Settings.WelcomeGraphicLight));
            return new Image(StringDecoder.GetString(1409981900));
        }

        internal sealed class ThemeClass
        {
            /// <summary>
            /// Defaults to black, which selects the dark graphic.
            /// </summary>
            public Color Background = Color.Black;

            public ThemeClass()
            {
            }
        }
    }
}
