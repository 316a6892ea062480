/*
 * Drives a tempo flash indicator from a periodic animation tick. The constructor registers the
 * instance with AnimationTimer, and each OnAnimationTimer call reads the master transport and sets
 * State to Measure, Beat or Off. While the transport plays, flashes follow its beat position.
 * While it is stopped, RunStoppedFlasher can instead make beats from the system clock and the
 * tempo. Every write goes through the State setter, which forces Off when flashing is disabled and
 * raises OnStateChanged only on a real change.
 */
using System;
using Cantabile.Core;
using Cantabile.Utils;
using Cantabile.Bindable;
using Cantabile.Racks;
using Topten.GuiKit;
using Topten.JsonKit;

namespace Cantabile
{
    public class TempoIndicator : IAnimationTimerListener, ITempoIndicator
    {
        /// <summary>
        /// Measure marks beat 0 of a bar and Beat marks any other beat; the stopped flasher only
        /// ever produces Beat or Off.
        /// </summary>
        public enum IndicatorState
        {
            Off,
            Measure,
            Beat,
        }

        public TempoIndicator()
        {
            AnimationTimer.Register(this);
        }

        public event Action FlashSettingsChanged;

        [JsonAttribute("enableFlashing")]
        private bool _enableFlashing = true;

        public bool EnableFlashing
        {
            get { return _enableFlashing; }
            // The field is updated before State is set, so the State setter already sees flashing
            // as disabled. FlashSettingsChanged fires only when the value actually changes.
            set
            {
                if (_enableFlashing != value)
                {
                    _enableFlashing = value;
                    if (!_enableFlashing)
                    {
                        State = IndicatorState.Off;
                    }

                    FlashSettingsChanged?.Invoke();
                }
            }
        }
       

        [JsonAttribute("flashTempoWhenStopped")]
        bool _flashTempoWhenStopped;

        public bool FlashTempoWhenStopped
        {
            get { return _flashTempoWhenStopped; }
            set 
            { 
                if (_flashTempoWhenStopped!=value)
                {
                    _flashTempoWhenStopped = value;
                    // Resetting to Off on either switch clears any flash left lit by the previous
                    // mode.
                    State = IndicatorState.Off;

                    FlashSettingsChanged?.Invoke();
                }
            }
        }

        /// <summary>
        /// Starts true so the first stopped-flasher tick records a fresh base time. It is set true
        /// again on a tempo change, on every tick while the transport plays, and on every stopped
        /// tick while stopped flashing is off.
        /// </summary>
        bool _stoppedFlasherChanged = true;

        public void OnTapTempo()
        {
            // Update metronome tempo
            var song = CantabileApp.Instance.Song;
            if (song != null)
            {
                var td = CantabileApp.Instance.TempoDetector;
                // The detector is fed seconds, hence the millisecond clock divided by 1000.
                td.Update(CoreEngine.SystemTimeMS() / 1000.0);
                if (td.HasTempo)
                {
                    song.Metronome.Tempo = td.Tempo;
                }
            }

            // Turn off tap indicator
            State = IndicatorState.Off;
        }

        IndicatorState _state;

        public IndicatorState State
        {
            get { return _state; }
            set 
            {
                // With flashing disabled, every requested state becomes Off, so listeners never
                // see a lit state in that mode.
                if (!_enableFlashing)
                {
                    value = IndicatorState.Off;
                }

                if (_state!=value)
                {
                    _state = value;
                    OnStateChanged?.Invoke();
                }
            }
        }

        public event Action OnStateChanged;

        bool _tempoFlashVisible = false;
        int _previousBeat;
        /// <summary>
        /// Holds the millisecond clock at the last beat change; a visible flash is cleared once
        /// more than 120 ms have passed since then.
        /// </summary>
        uint _timeLastTempoFlash;


        double _prevStoppedFlasherTempo;
        uint _baseStoppedFlasherTime;
        /// <summary>
        /// On the first tick after a reset or a tempo change, this only records the base time. It
        /// then counts beats from that base, skips the first beat, and lights Beat for the first
        /// 120 ms of each later beat. At 120 BPM a beat lasts 500 ms: at 1540 ms past the base,
        /// beats is 3.08 and 1540 % 500 is 40, so Beat; at 1730 ms the remainder is 230, so Off.
        /// </summary>
        void RunStoppedFlasher()
        {
            var masterTransport = CantabileApp.Instance.Environment.MasterTransport;
            if (masterTransport == null)
            {
                State = IndicatorState.Off;
                _stoppedFlasherChanged = true;
                return;
            }

            var currentTempo = masterTransport.TimeInfo.tempo;
            if (_prevStoppedFlasherTempo != masterTransport.TimeInfo.tempo)
            {
                _stoppedFlasherChanged = true;
            }

            if (_stoppedFlasherChanged)
            {
                _stoppedFlasherChanged = false;
                _baseStoppedFlasherTime = CoreEngine.SystemTimeMS();
                _prevStoppedFlasherTempo = currentTempo;
                State = IndicatorState.Off;
                return;
            }

            // A zero tempo would make the beat length infinite, so nothing changes.
            if (currentTempo == 0)
                return;

            // Work out how many ms since last beat
            uint msSinceFlashStart = CoreEngine.SystemTimeMS() - _baseStoppedFlasherTime;

            // Number of beats
            double beats = ((double)msSinceFlashStart) / (60000.0 / currentTempo);
            if (beats < 1.0)
            {
                State = IndicatorState.Off;
                return;
            }

            // MS since last beat
            double msSinceLastBeat = msSinceFlashStart % (60000.0 / currentTempo);

            State = msSinceLastBeat < 120.0 ? IndicatorState.Beat : IndicatorState.Off;
        }

        void IAnimationTimerListener.OnAnimationTimer()
        {
            var transport = CantabileApp.Instance.Environment.MasterTransport;
            if (transport == null || transport.State != TransportState.Playing)
            {
                if (_flashTempoWhenStopped)
                {
                    RunStoppedFlasher();
                }
                else
                {
                    _stoppedFlasherChanged = true;

                    _previousBeat = -1;
                    State = IndicatorState.Off;
                    _tempoFlashVisible = false;
                }
                return;
            }

            // Marking the stopped flasher as changed while playing makes it restart from a new
            // base time as soon as the transport stops.
            _stoppedFlasherChanged = true;

            // Get current beat in bar
            var ti=transport.TimeInfo;
            // Beat index within the bar, counted in denominator units from a position in quarter
            // notes. 2.5 quarters into a 6/8 bar gives 2.5 * 8 / 4 = 5; in 4/4 it gives 2.5,
            // truncated to 2.
            int thisBeat = (int)((ti.ppqPos - ti.barStartPos) * ti.timeSigDenominator / 4.0);

            // Are we tapping tempo?
            bool tappingTempo = CantabileApp.Instance.TempoDetector.IsDetecting(CoreEngine.SystemTimeMS() / 1000.0);

            // Did the beat change?
            if (_previousBeat!=thisBeat)
            {
                if (!_tempoFlashVisible)
                {
                    _tempoFlashVisible = true;

                    // While tempo is being tapped, a beat change still marks the flash visible and
                    // restarts its timer, but State is left unchanged.
                    if (!tappingTempo)
                    {
                        if (thisBeat==0)
                        {
                            State = IndicatorState.Measure;
                        }
                        else
                        {
                            State = IndicatorState.Beat;
                        }
                    }
                }

                // Update last flash time
                _timeLastTempoFlash = CoreEngine.SystemTimeMS();

                // The timestamp is refreshed on every beat change, even if the flash was still
                // visible, so the 120 ms window restarts.
                _previousBeat = thisBeat;
            }
            else
            {
                if ((CoreEngine.SystemTimeMS() - _timeLastTempoFlash) > 120)
                {
                    // Checking the flag keeps State from being rewritten on every tick between
                    // beats.
                    if (_tempoFlashVisible)
                    {
                        State = IndicatorState.Off;
                        _tempoFlashVisible = false;
                    }
                }
            }
        }
    }
}
