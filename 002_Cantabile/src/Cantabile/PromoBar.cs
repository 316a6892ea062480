/*
 * Shows a horizontal promotion bar whose icon, title, subtitle and call-to-action button are
 * filled from UpdateService.Instance.PromoInfo. The constructor builds the child views, subscribes
 * UpdateInfo to PromoInfoChanged and calls it once so the bar starts in the correct state. The
 * action button opens the stored link. The close button marks the promotion acknowledged, which
 * hides the bar the next time UpdateInfo runs.
 */
using Topten.GuiKit;

namespace Cantabile
{
    public class PromoBar : LinearLayout
    {
        TextView _icon;
        TextView _title;
        TextView _subTitle;
        Button _cta;
        Button _closeButton;
        /// <summary>
        /// Link opened by the action button. It is replaced on every update with non-null info,
        /// even when the new link is null.
        /// </summary>
        string _ctaLink;

        public PromoBar() : base(Orientation.Horizontal)
        {
            Id = "PromoBar";
            ThemeClass = "PromoBar";
            Width = Length.Fill;
            Height = Length.Content;
            Gravity = Gravity.Left | Gravity.Centre;
            Padding = new EdgeInsets(0, 7, 0, 7);
            Spacing = 5;
            InitSubViews = new View[]
            {
                _icon = new TextView("X")
                {
                    Font = new Font("FontAwesome", 16),
                },
                _title = new TextView("")
                {
                    ThemeClass = "TextViewBold",
                    Width = Length.Content,
                },
                _subTitle = new TextView("")
                {
                    ThemeClass = "TextView",
                    Width = Length.Content,
                },
                _cta = new Button("")
                {
                    ThemeClass = ".ActionButton",
                    MarginLeft = 10,
                    MinWidth = 100,
                    Gravity = Gravity.Left | Gravity.Centre,
                    TakesFocus = false,
                    Click = () =>
                    {
                        Platform.OpenURL(_ctaLink);
                    }
                },
                _closeButton = new Button("")
                {
                    ThemeClass = ".CloseButton",
                    Width = 20,
                    Height = 20,
                    TakesFocus = false,
                    Click = () =>
                    {
                        UpdateService.Instance.PromoAcknowledged = true;
                    },
                }
            };

            // Watch for updates
            UpdateService.Instance.PromoInfoChanged += UpdateInfo;
            // Called directly here because subscribing alone leaves the bar untouched until the
            // first change event fires.
            UpdateInfo();
        }

        protected override string OnGetThemeContext()
        {
            return "PromoBar";
        }

        protected override void OnLoadTheme()
        {
            base.OnLoadTheme();
            // The bar's background is read from the nested ThemeData for this view's theme class,
            // after the base theme has loaded.
            Background = GetThemeClass<ThemeData>().Background;
        }

        class ThemeData
        {
            public IDrawable Background;
        }

        void UpdateInfo()
        {
            UpdateInfo(UpdateService.Instance.PromoInfo);

            // Checked after applying the info because UpdateInfo(info) sets Gone to false for any
            // non-null info. If the steps were reversed, an acknowledged promotion would show
            // again.
            if (UpdateService.Instance.PromoAcknowledged)
            {
                Gone = true;
            }
        }

        void UpdateInfo(PromoInfo info)
        {
            if (info == null)
            {
                Gone = true;
                return;
            }

            Gone = false;

            // When Icon is null, the icon keeps its previous text and colour (initially "X") and
            // stays visible, unlike the other parts.
            if (info.Icon != null)
            {
                _icon.Text = info.Icon;
                _icon.TextColor = Color.Parse(info.IconColor);
            }

            if (info.Title!=null)
            {
                _title.Text = info.Title;
            }
            // Text is set only when present, and the view is hidden when it is absent, so a null
            // title hides the view rather than showing stale text. The subtitle and button follow
            // the same pattern.
            _title.Gone = info.Title == null;

            if (info.SubTitle != null)
            {
                _subTitle.Text = info.SubTitle;
            }
            _subTitle.Gone = info.SubTitle == null;

            if (info.ctaText != null)
            {
                _cta.Text = info.ctaText;
            }
            _cta.Gone = info.ctaText == null;
            // Assigned even when ctaText is null; the button is hidden in that case, so the link
            // cannot be clicked.
            _ctaLink = info.ctaLink;
        }
    }
}
