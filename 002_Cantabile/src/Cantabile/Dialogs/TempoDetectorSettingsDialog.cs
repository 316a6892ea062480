/*
 * Edits the minimum tempo, maximum tempo and mode of the app's shared TempoDetector. The fields
 * start from the detector's current values, and OK writes all three values straight back to it.
 */
using Cantabile.Utils;
using System;
using Topten.GuiKit;
using Topten.GuiKit.Layouts;

namespace Cantabile.Dialogs 
{
    using static Translation;

    public class TempoDetectorSettingsDialog : Dialog
    {
        TempoDetector _tempoDetector;

        public TempoDetectorSettingsDialog()
        {
            this.Title = T("Tap Tempo Settings");
            // This is the app-wide detector, so the changes apply wherever tap tempo is used, not
            // only to this dialog.
            _tempoDetector = CantabileApp.Instance.TempoDetector;

            this.Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = 10,
                Spacing = 8,
                InitSubViews = new View[]
                {
                    new GridLayout() 
                    {
                        Columns = GridMetrics.Repeat(2, -2),
                        ColumnSpacing = 5,
                        RowSpacing = 5,
                        Height = -2,

                        InitSubViews = new View[]
                        {
                            new Label(T("Mi&nimum Tempo:")),
                            _minTempo = new IntegerField() { Value = (int)Math.Round(_tempoDetector.MinTempo), MinValue = 5, MaxValue = 300, DefaultValue = 5 },

                            new Label(T("Ma&ximum Tempo:")),
                            _maxTempo = new IntegerField() { Value = (int)Math.Round(_tempoDetector.MaxTempo), MinValue = 5, MaxValue = 300, DefaultValue = 300 },

                            new Label(T("&Mode:")),
                            _mode = new ComboBox<TempoDetectorMode>() { Width = 150, FormatItem = (x) => {
                                // Only the three modes loaded into the list get a translated name.
                                // Any other value would be shown as "n/a".
                                switch (x)
                                {
                                    case TempoDetectorMode.Dynamic:
                                        return T("Dynamic");
                                    case TempoDetectorMode.MovingAverage:
                                        return T("Moving Average");
                                    case TempoDetectorMode.OverallAverage:
                                        return T("Overall Average");
                                    default:
                                        return "n/a";
                                }
                            }, LoadItems = new TempoDetectorMode[] { TempoDetectorMode.Dynamic, TempoDetectorMode.MovingAverage, TempoDetectorMode.OverallAverage }, SelectedItem = _tempoDetector.Mode  },
                        },
                    },

                    new OKCancelButtons(Orientation.Horizontal),
                }
            };
        }

        IntegerField _minTempo;
        IntegerField _maxTempo;
        ComboBox<TempoDetectorMode> _mode;

        /// <summary>
        /// A reversed range is swapped instead of rejected. For example, min 200 and max 80 are
        /// stored as 80 to 200. The mode is copied unchanged.
        /// </summary>
        protected override void OnOK()
        {
            int min = _minTempo.Value;
            int max = _maxTempo.Value;
            if (min > max)
            {
                var t = min;
                min = max;
                max = t;
            }
            _tempoDetector.MinTempo = min;
            _tempoDetector.MaxTempo = max;
            _tempoDetector.Mode = _mode.SelectedItem;

            base.OnOK();
        }
    }
}
