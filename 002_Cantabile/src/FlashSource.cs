using System;

/// <summary>
/// The tempo flash settings and state changes as the application object and the metronome and
/// transport bindings reach them (FlashController implements it).
/// </summary>
public interface FlashSource
{
    bool GetFlashEnabled();
    void SetFlashEnabled(bool value);
    bool GetFlashTempoWhenStopped();
    void SetFlashTempoWhenStopped(bool value);
    event Action SettingsChanged;
    void AddStateChanged(Action handler);
    void RemoveStateChanged(Action handler);
}
