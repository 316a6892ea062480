/*
 * Edits a media marker's name, number, color and position. The position is stored in the time
 * scale's own units but shown either as a musical position or as seconds, depending on the time
 * format passed in. The displayed text is remembered so that OnOK converts the position back only
 * when the user changed it, and then copies the other fields onto the marker.
 */
using Cantabile.Utils;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    using static Translation;

    public class MediaMarkerDialog : Dialog
    {
        Racks.MediaMarker _marker;
        IMusicalTimeScale _timeScale;
        TimeFormat _timeFormat;
        /// <summary>
        /// Text of the position field right after it was filled; OnOK compares against it to tell
        /// whether the position was edited.
        /// </summary>
        string _originalPositionText;
        TextField _name;
        IntegerField _number;
        BasicColorCombo _color;
        TransportPositionField _position;

        public MediaMarkerDialog(Racks.MediaMarker marker, IMusicalTimeScale timeScale, TimeFormat timeFormat)
        {
            Title = T("Edit Marker");
            _marker = marker;
            _timeScale = timeScale;
            _timeFormat = timeFormat;

            Content = new LinearLayout
            {
                Padding = new EdgeInsets(10),
                Spacing = 8,
                InitSubViews = new View[]
                {
                    new GridLayout
                    {
                        Columns = GridMetrics.Repeat(2, -2),
                        ColumnSpacing = 5,
                        RowSpacing = 5,
                        Height = -2,
                        InitSubViews = new View[]
                        {
                            new Label(T("&Name:")),
                            _name = new TextField() { Text = _marker.Name },
                            new Label(T("N&umber:")),
                            _number = new IntegerField() { Width = -1, MinValue = 0, Value = _marker.Number },
                            new Label(T("&Color:")),
                            _color = new BasicColorCombo() { SelectedItem = _marker.Color },
                            new Label(T("&Position:")),
                            _position = new TransportPositionField()
                        },
                    },

                    new OKCancelButtons(Orientation.Horizontal),
                }
            };

            if (timeFormat == TimeFormat.Musical)
            {
                _position.Value = new TransportPosition(_timeScale.ConvertPositionToMusicalPosition(_marker.Position));
            }
            else
            {
                // Microseconds become seconds for display, so 2,500,000 micros shows as 2.5
                // seconds.
                _position.Value = new TransportPosition(_timeScale.ConvertPositionToMicros(_marker.Position) / 1000000.0);
            }

            _originalPositionText = _position.Text;
        }

        protected override void OnOK()
        {
            // An untouched position keeps its stored value instead of being replaced by one
            // rebuilt from the displayed text.
            if (_originalPositionText != _position.Text)
            {
                // Branches on the kind of value the field now holds, not on _timeFormat. Seconds
                // go back through microseconds, so 2.5 becomes 2,500,000, and the cast drops any
                // fraction of a microsecond.
                if (_position.Value.IsRealTime)
                {
                    _marker.Position = _timeScale.ConvertMicrosToPosition((long)(_position.Value.RealTimeValue * 1000000));
                }
                else
                {
                    _marker.Position = _timeScale.ConvertMusicalPositionToPosition(_position.Value.MusicalValue);
                }
            }

            _marker.Name = _name.Text;
            _marker.Number = _number.Value;
            _marker.Color = _color.SelectedItem;
            base.OnOK();
        }


    }
}
