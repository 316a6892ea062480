/*
 * A page for a paged dialog that shows one translated text in a vertical layout at least 540 wide
 * and 300 high.
 */
using Topten.GuiKit;

public sealed class WelcomePage2 : PagedDialog.DialogPage
{
    public WelcomePage2() : base(null, null)
    {
        SetName(Localizer.Translate(StringDecoder.GetString(1410023022), null));
        SetView(new LinearLayout(Orientation.Vertical)
        {
            MinWidth = 540,
            MinHeight = 300,
            InitSubViews = new View[]
            {
                new TextView(Localizer.Translate(StringDecoder.GetString(1409997663), null))
                {
                    // The text fills the layout both ways, so centre gravity places it in the
                    // middle of the page.
                    Width = AutoSize.FillParent,
                    Height = AutoSize.FillParent,
                    Gravity = Gravity.Center,
                },
            },
        });
    }
}
