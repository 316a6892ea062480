/*
 * Integer IDs for slot controls in which many names share a value. The values 2, 3, 4, 6, 7, 9 and
 * 10 each appear more than once. A number alone therefore cannot tell those controls apart.
 */
namespace Cantabile
{
    static class SlotControlID
    {
        public const int PlayButton = 2;
        public const int BypassButton = 2;
        public const int RunModeRunning = 3;
        public const int PauseButton = 3;
        public const int RouteEnabled = 3;
        public const int RunModeSuspended = 4;
        public const int StopButton = 4;
        public const int SoloButton = 5;
        public const int DefaultColumn = 6;
        public const int AddButton = 6;
        public const int ObjectName = 6;
        public const int Source = 6;
        public const int Destination = 7;
        public const int PresetPicker = 7;
        public const int MidiFilters = 8;
        public const int GainSlider = 9;
        /// <summary>
        /// The knob IDs run consecutively from 10 to 12, so knob n is Knob1 + n - 1. Knob1 shares
        /// 10 with TransposeButton.
        /// </summary>
        public const int Knob1 = 10;
        public const int Knob2 = 11;
        public const int Knob3 = 12;
        public const int MidiSettingsButton = 9;
        public const int TransposeButton = 10;
        public const int UserNotes = 13;

    }
}
