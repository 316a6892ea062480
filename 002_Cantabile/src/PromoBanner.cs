/*
 * A horizontal banner that shows the current promotion from the shared update checker: an icon,
 * title, subtitle, a call-to-action button and a close button. It subscribes to promo changes at
 * construction and refills its content on each change. It hides itself when there is no promotion,
 * or once the promotion is acknowledged, which the close button sets.
 */
using Topten.GuiKit;

public sealed class PromoBanner : LinearLayout
{
    private TextView _iconText;
    private TextView _titleText;
    private TextView _subTitleText;
    private Button _ctaButton;
    private Button _closeButton;
    private string _ctaLink;

    public PromoBanner() : base(Orientation.Horizontal)
    {
        Id = StringDecoder.GetString(1409939829);
        ThemeClass = StringDecoder.GetString(1409939829);
        Width = AutoSize.FillParent;
        Height = AutoSize.WrapContent;
        Gravity = Topten.GuiKit.Gravity.Fill;
        Padding = new EdgeInsets(0, 7, 0, 7);
        Spacing = 5;
        InitSubViews = new View[]
        {
            _iconText = new TextView(StringDecoder.GetString(1410052408))
            {
                Font = new Font(StringDecoder.GetString(1409939846), 16, false),
            },
            _titleText = new TextView(string.Empty)
            {
                ThemeClass = StringDecoder.GetString(1409994707),
                Width = AutoSize.WrapContent,
            },
            _subTitleText = new TextView(string.Empty)
            {
                ThemeClass = StringDecoder.GetString(1409939860),
                Width = AutoSize.WrapContent,
            },
            _ctaButton = new Button(string.Empty)
            {
                ThemeClass = StringDecoder.GetString(1409939877),
                MarginLeft = 10,
                MinWidth = 100,
                Gravity = Topten.GuiKit.Gravity.Fill,
                TakesFocus = false,
                Click = OnCtaClick,
            },
            _closeButton = new Button(string.Empty)
            {
                ThemeClass = StringDecoder.GetString(1409939897),
                Width = 20,
                Height = 20,
                TakesFocus = false,
                Click = () => UpdateChecker.Instance.SetPromoAcknowledged(true),
            },
        };

        // The handler is registered first, then the direct call fills the banner from any
        // promotion that already exists.
        UpdateChecker.Instance.AddPromoChangedHandler(UpdatePromo);
        UpdatePromo();
    }

    protected override string OnGetThemeContext()
    {
        return StringDecoder.GetString(1409939829);
    }

    protected override void OnLoadTheme()
    {
        base.OnLoadTheme();
        Background = GetThemeClass<ThemeData>().Background;
    }

    private void UpdatePromo()
    {
        UpdatePromo(UpdateChecker.Instance.PromoInfo);
        // Acknowledgement is checked after the content update because UpdatePromo(CardInfo) sets
        // Gone to false for any non-null promo; checking afterwards keeps an acknowledged banner
        // hidden.
        if (UpdateChecker.Instance.IsPromoAcknowledged())
            Gone = true;
    }

    private void UpdatePromo(CardInfo info)
    {
        if (info == null)
        {
            Gone = true;
            return;
        }

        Gone = false;

        // With no icon, the previous icon text and color remain; the title, subtitle and button
        // are hidden instead when their text is missing.
        if (info.Icon != null)
        {
            _iconText.Text = info.Icon;
            _iconText.TextColor = Color.Parse(info.IconColor);
        }

        if (info.Title != null)
            _titleText.Text = info.Title;
        _titleText.Gone = info.Title == null;

        if (info.SubTitle != null)
            _subTitleText.Text = info.SubTitle;
        _subTitleText.Gone = info.SubTitle == null;

        if (info.ctaText != null)
            _ctaButton.Text = info.ctaText;
        _ctaButton.Gone = info.ctaText == null;

        // The link is copied as is, whether or not button text is present.
        _ctaLink = info.ctaLink;
    }

    private void OnCtaClick()
    {
        Platform.OpenURL(_ctaLink);
    }

    /// <summary>
    /// Theme values for the banner, read in OnLoadTheme to set its background.
    /// </summary>
    private class ThemeData
    {
        public IDrawable Background;
    }
}
