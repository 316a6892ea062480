/*
 * Edits the recording options and writes them back to the app's default recording set and to the
 * recorder. ApplyChanges first checks the filename pattern, with variables stripped, for
 * characters such as '/', ':' and '*', and throws a ValidationError tied to that field before
 * writing anything, so a bad name leaves every setting as it was. BrowseRecordingsFolder fills the
 * location field from a folder dialog; nothing is saved until ApplyChanges.
 */
using Cantabile.Core;
using Cantabile.Recordings;
using System;
using Topten.GuiKit;

namespace Cantabile.Options
{
    class RecordingPage : OptionsPage
    {
        public RecordingPage() : base(T("Recording"))
        {
        }

        CheckBox _perSongRecSets;
        TextField _location;
        TextField _filename;
        ComboBox<MidiRecorderTimeFormat> _midiTimeFormat;
        ComboBox<SampleType> _audioFormat;
        ComboBox<WaveWriterFormat> _waveFormat;
        DoubleField _autoRecordTimeout;
        DoubleField _minRecordingLength;
        DoubleField _audioNoiseThreshold;

        CheckBox _pinNewRecordings;
        IntegerField _maxPinnedAge;
        IntegerField _maxUnpinnedAge;

        public override void OnDidLoad()
        {
            base.OnDidLoad();
        }

        public override void ApplyChanges()
        {
            // The recorder is fetched once and then receives all the audio, MIDI and cleanup
            // settings below.
            var rec = CantabileApp.Instance.Recorder;

            // Make sure no invalid characters in file name
            if (CantabileApp.Instance.Environment.VariableResolver.StripVariables(_filename.Text).IndexOfAny(new char[] { '/', ':', '?', '*', '<', '>', '\"', '|' }) > 0)
                throw new ValidationError(T("Filename contains invalid characters"), _filename);

            // The folder and name pattern go to the default recording set, not to the recorder.
            CantabileApp.Instance.UsePerSongRecordingSets = _perSongRecSets.Checked;
            CantabileApp.Instance.DefaultRecordingSet.RecordingFolder = _location.Text;
            CantabileApp.Instance.DefaultRecordingSet.RecordingFileNameFormat = _filename.Text;

            rec.AudioFormat = _audioFormat.SelectedItem;
            rec.WaveFormat = _waveFormat.SelectedItem;
            rec.MidiTimeFormat = _midiTimeFormat.SelectedItem;
            rec.AutoRecordTimeout = (float)_autoRecordTimeout.Value;
            rec.MinimumRecordingLength = (float)_minRecordingLength.Value;
            // The field holds a percentage while the recorder takes a fraction, so an entry of 5
            // is stored as 0.05.
            rec.AudioNoiseThreshold = (float)_audioNoiseThreshold.Value / 100.0f;

            rec.PinNewRecordings = _pinNewRecordings.Checked;
            rec.MaximumUnpinnedAge = _maxUnpinnedAge.Value;
            rec.MaximumPinnedAge = _maxPinnedAge.Value;
        }

        /// <summary>
        /// Only the text field changes here; the folder is stored when ApplyChanges runs.
        /// </summary>
        private void BrowseRecordingsFolder()
        {
            FolderDialog fd = new FolderDialog();
            fd.Title = T("Please select recordings folder:");
            if (fd.Prompt())
            {
                _location.Text = fd.Folder;
                _location.TakeFocus(false);
            }

        }

        /// <summary>
        /// Returns the filename pattern field.
        /// </summary>
        TextField getFileFormatField()
        {
            return _filename;
        }
    }
}
