/*
 * Builds and binds a vertical form for an after-touch filter item: a channel mask, source kind,
 * source note, target controller and target channel. UpdateView copies the item's fields into the
 * controls, and ApplyChanges reads the controls back into the item. Each control's change callback
 * leads to SafeApply. The source note field is enabled only when the source kind is a specific
 * note.
 */
using System;
using System.Linq;

public sealed class MidiMappingPanel : ViewUpdater
{
	public MidiMappingPanel(FilterItemBase parent) : base(parent)
	{
		// The parent must be an AfterTouchFilterItem, or this cast throws InvalidCastException.
		m = (AfterTouchFilterItem)parent;
	}

	public override Topten.GuiKit.View CreateView()
	{
		return new Topten.GuiKit.LinearLayout(Topten.GuiKit.Orientation.Vertical)
		{
			Spacing = 5,
			InitSubViews =
			[
				new Topten.GuiKit.Label(Localizer.Translate(StringDecoder.GetString(1410020171), null)),
				channelMask = new ChannelMaskPicker { ChangedCallback = SafeApply },

				new Topten.GuiKit.GridLayout()
				{
					Columns = Topten.GuiKit.GridMetrics.Repeat(6, Topten.GuiKit.AutoSize.WrapContent),
					ColumnSpacing = 5,
					RowSpacing = 5,
					Height = Topten.GuiKit.AutoSize.WrapContent,
					InitSubViews = 
					[
						new Topten.GuiKit.Label(Localizer.Translate(StringDecoder.GetString(1410020194), null)),
						sourceKind = new Topten.GuiKit.ComboBox<AfterTouchFilterItem.SourceKindType>
						{
							ColumnSpan = 3,
							FormatItem = kind =>
							{
								// Each source kind maps to a localized label; any other value
								// throws ArgumentException. Because LoadItems lists every enum
								// value, a value added without a case would throw here when it is
								// formatted.
								switch (kind)
								{
									case AfterTouchFilterItem.SourceKindType.AnyNoteAverage:
										return Localizer.Translate(StringDecoder.GetString(1410019552), null);
									case AfterTouchFilterItem.SourceKindType.AnyNoteMaximum:
										return Localizer.Translate(StringDecoder.GetString(1410020096), null);
									case AfterTouchFilterItem.SourceKindType.SpecificNote:
										return Localizer.Translate(StringDecoder.GetString(1410020128), null);
									default:
										throw new ArgumentException();
								}
							},
							Width = Topten.GuiKit.AutoSize.FillParent,
							LoadItems = Enum.GetValues(typeof(AfterTouchFilterItem.SourceKindType)).Cast<AfterTouchFilterItem.SourceKindType>(),
							SelectionChanged = OnSourceKindChanged
						},

						new Topten.GuiKit.Label(Localizer.Translate(StringDecoder.GetString(1410020211), null)),
						sourceNote = new IntegerSpinnerField2 { TextChanged = SafeApply },
						new Topten.GuiKit.Label(Localizer.Translate(StringDecoder.GetString(1410020222), null)),
						targetController = new ControllerValueField { TextChanged = SafeApply },

						new Topten.GuiKit.Label(Localizer.Translate(StringDecoder.GetString(1410020244), null)),
						targetChannel = new ChannelComboBox { Width = 65, SelectionChanged = SafeApply },
					]
				}
			]
		};
	}

	protected override void UpdateView()
	{
		// The control fields are assigned inside CreateView, so that method must run before
		// UpdateView or ApplyChanges.
		channelMask.SetChannelMask(m.ChannelMask);
		sourceKind.SelectedItem = m.SourceKind;
		sourceNote.SetIntValue(m.SourceNote);
		targetController.DisplayValue(m.TargetController);
		targetChannel.SelectedItem = m.TargetChannel;
	}

	protected override void ApplyChanges()
	{
		m.ChannelMask = channelMask.GetChannelMask();
		m.SourceKind = sourceKind.SelectedItem;
		m.SourceNote = sourceNote.ParseValue();
		m.TargetController = targetController.ParseValue();
		m.TargetChannel = targetChannel.SelectedItem;
	}

	public override void ApplyViewState(Topten.GuiKit.View v, MidiMessage ev)
	{
		// The target controller field is skipped; all other views go to the base handling.
		if (v == targetController)
			return;

		base.ApplyViewState(v, ev);
	}

	void OnSourceKindChanged()
	{
		// Enables the note field only for SpecificNote and then applies the change, so the item's
		// source kind updates at once.
		sourceNote.Enabled = this.sourceKind.SelectedItem == AfterTouchFilterItem.SourceKindType.SpecificNote;
		SafeApply();
	}

	private AfterTouchFilterItem m;
	private ChannelMaskPicker channelMask;
	private Topten.GuiKit.ComboBox<AfterTouchFilterItem.SourceKindType> sourceKind;
	private IntegerSpinnerField2 sourceNote;
	private ControllerValueField targetController;
	private ChannelComboBox targetChannel;
}
