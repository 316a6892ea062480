using System.Linq;
using Topten.GuiKit;
using Topten.JsonKit;

// A view for showing the current beat in the transport editor
internal sealed class BeatBarView : View
{
	/// <summary>
	/// Filled from the theme class named in the constructor; the field defaults apply where the
	/// theme gives no value.
	/// </summary>
	class ThemeData
	{
		// The colour of the first beat in a bar
		public Color FirstBeatColor =  Color.Green;

		// The colour of other beats
		public Color OtherBeatsColor = Color.Red;
	}

	// Attributes
	ThemeData m_Theme;
	/// <summary>
	/// Zero means nothing is drawn and the measured width is zero.
	/// </summary>
	int m_BeatCount;
	/// <summary>
	/// Index of the beat drawn at the higher alpha; when it is zero, beat 0 takes the first-beat
	/// colour instead.
	/// </summary>
	int m_StrongBeat;

	// Properties
	Size m_BeatSize;
	public Size GetBarSize()
	{
		return m_BeatSize;
	}

	public void SetBarSize(Size value)
	{
		// The bar size feeds the measured size, so a new size forces a new measure.
		m_BeatSize=value; InvalidateMeasure();
	}

	double m_BeatSpacing;
	public double GetSpacing()
	{
		return m_BeatSpacing;
	}

	public void SetSpacing(double value)
	{
		// Spacing changes the total width, so it also forces a new measure.
		m_BeatSpacing=value; InvalidateMeasure();
	}

	// The counter providing the beat state
	ICounterRange m_pTransport;
	public ICounterRange GetCounter()
	{
		return m_pTransport;
	}

	public void SetCounter(ICounterRange value)
	{
		m_pTransport = value;
	}

	// Constructor
	public BeatBarView()
	{
		// Goes through the setter so the first measure already sees the default size.
		SetBarSize(new Size(20, 4));
		ThemeClass = "TransportBeatsView";
		// Set directly rather than through SetSpacing, so no extra measure is requested during
		// construction.
		m_BeatSpacing = 1;

		// Without the animation timer Update would never run, and the beat state would never
		// refresh.
		WantsAnimationTimer = true;
	}


	// Draw the control
	protected override void OnDraw(DrawingContext dc)
	{
		// Base class
		base.OnDraw(dc);

		// Nothing to draw?
		if (m_BeatCount==0)
			return;

		// Setup
		var scaleFactor = DpiContent;
		// Centres the beats horizontally; the width is worked out in pixels and the offset turned
		// back into points.
		double x = scaleFactor.ToPoints((scaleFactor.ToPixels(ContentBounds.Width) - CalculateWidth(DpiContent))/2);

		// Draw each beat
		for (int i=0; i<m_BeatCount; i++)
		{
			// Only beat 0 can get the first-beat colour, and only while the strong beat is 0.
			if (i==0 && m_StrongBeat==0)
			{
				// Draw first beat
				dc.FillRectangle(new Rectangle(x, 0, GetBarSize().Width, ContentBounds.Height), m_Theme.FirstBeatColor);
			}
			else
			{
				// Draw other beats
				dc.FillRectangle(new Rectangle(x, 0, GetBarSize().Width, ContentBounds.Height), m_Theme.OtherBeatsColor.WithAlpha(i == m_StrongBeat ? 0.7f : 0.2f));
			}

			// Next
			x+=GetBarSize().Width + m_BeatSpacing;
		}
	}

	// Get theme specific data
	protected override void OnLoadTheme()
	{
		base.OnLoadTheme();
		// The theme object is read on every draw, so it must be loaded before the first paint.
		m_Theme = GetThemeClass<ThemeData>();
	}


	// Measure the control
	protected override SizeI OnMeasureContent(ScaleFactor scaleFactor, MeasureKind kind, int hintWidth, int hintHeight)
	{
		// Height is just the bar height; the hint sizes are ignored.
		return new SizeI(CalculateWidth(scaleFactor), scaleFactor.ToPixels(GetBarSize()).Height);
	}

	// Animation timer - this is invoked from the UI thread
	protected override void OnAnimationTimer()
	{
		Update();
	}

	// Calculate the controls width in pixels
	int CalculateWidth(ScaleFactor scaleFactor)
	{
		// Uses DpiContent, not the scaleFactor argument. For example, 4 beats at 20 px with 1 px
		// spacing give 80 + 3 = 83.
		int width = DpiContent.ToPixels(GetBarSize()).Width * m_BeatCount;
		if (m_BeatCount>1)
		{
			// There are only gaps between beats, hence count minus one.
			width += (m_BeatCount-1) * DpiContent.ToPixels(m_BeatSpacing);
		}
		return width;
	}

	// Update the view periodically
	void Update()
	{
		// Set state
		if (m_pTransport==null)
		{
			// Sets the count to zero without invalidating, so stale beats stay on screen until the
			// next redraw.
			m_BeatCount=0;
		}
		else
		{
			// The beat count is read from the minimum and the strong beat from the maximum.
			int beatCount = m_pTransport.GetMinimum();
			int strongBeat = m_pTransport.GetMaximum();
			// Redraws only when something changed, to avoid repainting on every timer tick.
			if (beatCount!=m_BeatCount || strongBeat!=m_StrongBeat)
			{
				// Update state
				m_BeatCount = beatCount;
				m_StrongBeat = strongBeat;

				// Redraw control
				Invalidate();
			}
		}
	}
}
