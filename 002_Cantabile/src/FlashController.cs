using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Topten.GuiKit;
using Topten.JsonKit;

public sealed class FlashController : IAnimationTimerListener, FlashSource
{
    public enum FlashState
    {
        None = 0,
        Downbeat = 1,
        Beat = 2,
    }

    [Json("flashTempoWhenStopped")]
    private bool flashTempoWhenStopped;
    private FlashState state;
    private Action stateChanged;
    private bool flashing;
    private int lastBeat;
    private uint lastBeatTime;
    private double lastTempo;
    private uint tempoStartTime;
    [Json("enableFlashing")]
    private bool flashEnabled = true;
    private bool resetTempoTiming = true;

    public FlashController()
    {
        AnimationTimer.Register(this);
    }

    public event Action SettingsChanged;

    public bool GetFlashEnabled()
    {
        return flashEnabled;
    }

    public void SetFlashEnabled(bool value)
    {
        if (flashEnabled != value)
        {
            flashEnabled = value;
            if (!flashEnabled)
            {
                SetState(FlashState.None);
            }
            SettingsChanged?.Invoke();
        }
    }

    public bool GetFlashTempoWhenStopped()
    {
        return flashTempoWhenStopped;
    }

    public void SetFlashTempoWhenStopped(bool value)
    {
        if (flashTempoWhenStopped != value)
        {
            flashTempoWhenStopped = value;
            SetState(FlashState.None);
            SettingsChanged?.Invoke();
        }
    }

    public void SyncMetronome()
    {
        Song song = AppHost.GetInstance().GetCurrentSong();
        if (song != null)
        {
            TempoDetector detector = AppHost.GetInstance().tempoDetector;
            detector.AddBeat(Clock.GetTickCount() / 1000d);
            if (detector.HasMultipleBeats())
            {
                song.Metronome.SetTempo(detector.GetRoundedTempo());
            }
        }
        SetState(FlashState.None);
    }

    public FlashState GetState()
    {
        return state;
    }

    public void SetState(FlashState value)
    {
        // While flashing is disabled, every requested state becomes None, so listeners never see a
        // flash.
        if (!flashEnabled)
        {
            value = FlashState.None;
        }

        if (state != value)
        {
            state = value;
            stateChanged?.Invoke();
        }
    }

    public void AddStateChanged(Action handler)
    {
        stateChanged += handler;
    }

    public void RemoveStateChanged(Action handler)
    {
        stateChanged -= handler;
    }

    private void UpdateStoppedFlash()
    {
        TransportController transport = AppHost.GetInstance().GetTransport();
        if (transport.GetCurrentItem() == null)
        {
            SetState(FlashState.None);
            resetTempoTiming = true;
            return;
        }

        double tempo = transport.GetSongPosition().Tempo;
        if (lastTempo != tempo)
        {
            resetTempoTiming = true;
        }

        if (resetTempoTiming)
        {
            resetTempoTiming = false;
            tempoStartTime = Clock.GetTickCount();
            lastTempo = tempo;
            SetState(FlashState.None);
            return;
        }

        // A zero tempo would mean dividing by zero for the beat length, so nothing is updated.
        if (tempo == 0d)
            return;

        // Tick values are unsigned, so this subtraction still gives the right elapsed time when
        // the tick counter wraps around.
        uint elapsed = Clock.GetTickCount() - tempoStartTime;
        // No flash is shown during the first full beat after the tempo changes. At 120 BPM, a beat
        // is 500 ms, so flashing starts after 500 ms.
        if (elapsed / (60000d / tempo) < 1d)
        {
            SetState(FlashState.None);
            return;
        }

        // The flash stays lit for the first 120 ms of each beat period. At 120 BPM that is ticks 0
        // to 119 of every 500 ms.
        double phase = elapsed % (60000d / tempo);
        SetState(phase < 120d ? FlashState.Beat : FlashState.None);
    }

    void IAnimationTimerListener.OnAnimationTimer()
    {
        TransportController transport = AppHost.GetInstance().GetTransport();
        if (transport.GetTransportState() != Cantabile.Core.TransportState.Playing)
        {
            if (flashTempoWhenStopped)
            {
                UpdateStoppedFlash();
                return;
            }
            resetTempoTiming = true;
            lastBeat = -1;
            SetState(FlashState.None);
            flashing = false;
            return;
        }

        // This is set during playback so stopped-mode timing starts fresh the next time the
        // transport stops.
        resetTempoTiming = true;
        int beat = (int)transport.GetSongPosition().position.Column;
        bool withinTapWindow = AppHost.GetInstance().tempoDetector.IsWithinBeatWindow(Clock.GetTickCount() / 1000d);
        if (lastBeat != beat)
        {
            if (!flashing)
            {
                flashing = true;
                // Inside the tap-tempo window the flash is held back, but the beat is still
                // recorded, so taps are not visually doubled.
                if (!withinTapWindow)
                {
                    if (beat == 0)
                    {
                        SetState(FlashState.Downbeat);
                    }
                    else
                    {
                        SetState(FlashState.Beat);
                    }
                }
            }
            lastBeatTime = Clock.GetTickCount();
            lastBeat = beat;
            return;
        }

        // A beat flash is cleared 120 ms after the beat changed, the same width used in stopped
        // mode.
        if (Clock.GetTickCount() - lastBeatTime > 120u && flashing)
        {
            SetState(FlashState.None);
            flashing = false;
        }
    }
}
