/*
 * Lays out a centred panel built from a content model. At the top are an image, two text lines
 * taken from LicenseManager.EncodeData, and a localized note. Below them is a button labelled by
 * LicenseManager.DecodeData that calls SendData when clicked. An empty FrameLayout separates this
 * from a localized caption and a row of three 160-wide buttons. Those buttons switch the panel to
 * a DialogResult or a PasswordChangeScreen, or open a URL.
 */
using Topten.GuiKit;

sealed class InfoPanel : ThemedLinearLayout
{
	private readonly LicenseInfo _licenseInfo;
	private readonly ContentModel _contentModel;

	public InfoPanel(LicenseInfo licenseInfo, ContentModel contentModel)
	{
		_licenseInfo = licenseInfo;
		_contentModel = contentModel;
		// The encoded text is split on '\n', and the first two pieces fill the first two text
		// views, so the string must hold at least two lines or v[1] throws
		// IndexOutOfRangeException.
		var v = LicenseManager.EncodeData(contentModel).Split('\n');
		Gravity = Gravity.Center;
		Padding = new EdgeInsets(10);
		// Children stack in the order listed, and the empty FrameLayout sits between the upper
		// content and the bottom button row.
		InitSubViews = new View[]
		{
			new ThemedLinearLayout.ThemedImageView(),
			new TextView{ThemeClass = StringDecoder.GetString(1410014517), Text = v[0], MarginTop = 15},
			new TextView{Text = v[1], MarginTop = 15},
			new TextView{Text = Localizer.Translate(StringDecoder.GetString(1409980715), null), MarginTop = 15, Gravity = Gravity.VCenter | Gravity.Center},
			new Button(string.Empty)
			{
				Text = LicenseManager.DecodeData(contentModel), MarginTop = 40, Click = delegate()
				{
					LicenseManager.SendData(contentModel);
				}
			},
			new FrameLayout{Height = -1},
			new ThemedTextView(Localizer.Translate(StringDecoder.GetString(1410000486), null)),
			new LinearLayout(Orientation.Horizontal)
			{
				InitSubViews = new View[]
				{
					new Button(Localizer.Translate(StringDecoder.GetString(1409980829), null))
					{
						Width = 160,
						Click = delegate()
						{
							content.SetPanel(new DialogResult(true));
						}
					},
					new Button(Localizer.Translate(StringDecoder.GetString(1410000529), null))
					{
						Click = delegate()
						{
							content.SetPanel(new PasswordChangeScreen());
						},
						Width = 160
					},
					new Button(Localizer.Translate(StringDecoder.GetString(1410000555), null))
					{
						Click = delegate()
						{
							// The URL comes from StringDecoder at click time, so nothing is
							// fetched when the panel is built.
							Platform.OpenURL(StringDecoder.GetString(1410000741));
						},
						Width = 160
					}
				},
				Height = 48,
				Spacing = 10,
				Width = -2,
				Padding = new EdgeInsets(10)
			}
		};
	}
}
