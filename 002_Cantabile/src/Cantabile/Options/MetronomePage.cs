/*
 * Builds the options page for the metronome as a vertical stack of titled groups: measure and beat
 * each get a sound combo box and a volume slider, followed by a checkbox for playing the beat
 * sound on both, and a MIDI clock sensitivity chooser.
 */
using Topten.GuiKit;

namespace Cantabile.Options
{
    class MetronomePage : OptionsPage
    {
        public MetronomePage() : base("Metronome")
        {

        }

        public override View CreateLayout()
        {
            // Every row label is 70 wide, so the combo boxes and sliders line up in one column.
            // The letter after each & is that control's access key. The labels use distinct
            // letters (S, V, o, l, P, e) even where the text repeats, so the two Sound rows and
            // the two Volume rows don't share a key.
            return new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(20, -5, 10, 10),

                InitSubViews =
                {
                    new OutsetTitleLabel("Measure"),
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Height = AutoSize.WrapContent,

                        InitSubViews =
                        {
                            new Label("&Sound:") { Width = 70 },
                            new ComboBox<string>() { Width = AutoSize.FillParent },
                        },
                    },
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Height = AutoSize.WrapContent,
                        MarginTop = 5,

                        InitSubViews =
                        {
                            new Label("&Volume:") { Width = 70 },
                            new Slider() { Width = 180, ShowValueOnChange=false },
                        }
                    },
                    new OutsetTitleLabel("Beat"),
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Height = AutoSize.WrapContent,

                        InitSubViews =
                        {
                            new Label("S&ound:") { Width = 70 },
                            new ComboBox<string>() { Width = AutoSize.FillParent },
                        },
                    },
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Height = AutoSize.WrapContent,
                        MarginTop = 5,

                        InitSubViews =
                        {
                            new Label("Vo&lume:") { Width = 70 },
                            new Slider() { Width = 180, ShowValueOnChange=false },
                        }
                    },
                    new CheckBox("&Play the beat sound on both measure and beat") { MarginTop=15 },
                    new OutsetTitleLabel("MIDI Clock"),
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Height = AutoSize.WrapContent,

                        InitSubViews =
                        {
                            new Label("S&ensitivity:") { Width = 70 },
                            new ComboBox<string>() 
                            {
                                Width=250,
                                LoadItems = new[]
                                {
                                    "Sensitive (but less stable)",
                                    "Balanced",
                                    "Stable (but slower to respond to changes)",
                                }
                            },
                        }
                    },

                }
            };
        }

        public override void ApplyChanges()
        {

        }
    }
}
