/*
 * Builds a centred, padded welcome panel from a fixed list of views: localized texts, a link, the
 * machine code, a default close button, a filler frame and a horizontal row of two buttons. The
 * close button hands content a DialogResult of false. The first row button asks the stored factory
 * for a page and passes it to content. The second row button opens a URL.
 */
using System;
using Topten.GuiKit;

internal sealed class WelcomePage : ThemedLinearLayout
{
	private Func<ThemedLinearLayout> _nextPageFactory;

	public WelcomePage(Func<ThemedLinearLayout> nextPageFactory)
	{
		// The factory is stored, not called here, so a new page is built on each click of the
		// next-page button.
		_nextPageFactory = nextPageFactory;
		Gravity = Gravity.CenterHorizontal;
		Padding = new EdgeInsets(10d);
		InitSubViews = new View[]
		{
			new ThemedLinearLayout.ThemedImageView(),
			new TextView(Localizer.Translate(StringDecoder.GetString(1409981641), null))
			{
				ThemeClass = StringDecoder.GetString(1410014517),
			},
			new TextView()
			{
				Text = Localizer.Translate(StringDecoder.GetString(1409981671), null),
				MarginTop = 10d,
			},
			new Hyperlink(null, StringDecoder.GetString(1409982285))
			{
				MarginTop = 10d,
			},
			new TextView()
			{
				Text = Localizer.Translate(StringDecoder.GetString(1409982334), null),
				MarginTop = 10d,
			},
			new TextView(MachineIdentity.GetMachineCode())
			{
				ThemeClass = StringDecoder.GetString(1410014517),
				MarginTop = 10d,
			},
			new TextView(Localizer.Translate(StringDecoder.GetString(1409982361), null))
			{
				MarginTop = 10d,
			},
			new Button(string.Empty)
			{
				Width = 160d,
				IsDefault = true,
				MarginTop = 25d,
				Text = Localizer.Translate(StringDecoder.GetString(1410046953), null),
				Click = OnClose,
			},
			new FrameLayout()
			{
				Height = AutoSize.FillParent,
			},
			new ThemedTextView(Localizer.Translate(StringDecoder.GetString(1410000486), null)),
			new LinearLayout(Orientation.Horizontal)
			{
				Padding = new EdgeInsets(10d),
				Height = 48d,
				Spacing = 10d,
				Width = AutoSize.WrapContent,
				InitSubViews = new View[]
				{
					new Button(Localizer.Translate(StringDecoder.GetString(1409982434), null))
					{
						Width = 160d,
						Click = OnShowNextPage,
					},
					new Button(Localizer.Translate(StringDecoder.GetString(1410000555), null))
					{
						// The lambda looks up the URL string at click time, not when the page is
						// built.
						Click = () => Platform.OpenURL(StringDecoder.GetString(1410000741)),
						Width = 160d,
					},
				},
			},
		};
	}

	private void OnClose()
	{
		content.SetPanel(new DialogResult(false));
	}

	private void OnShowNextPage()
	{
		content.SetPanel(_nextPageFactory());
	}
}
