using System;

/// <summary>
/// The tempo flash settings and state as the application object and the metronome and transport
/// bindings reach them (FlashController implements it).
/// </summary>
public interface FlashSource
{
    bool GetFlashEnabled();
    void SetFlashEnabled(bool value);
    bool GetFlashTempoWhenStopped();
    void SetFlashTempoWhenStopped(bool value);
    event Action SettingsChanged;
    FlashController.FlashState GetState();
    void AddStateChanged(Action handler);
    void RemoveStateChanged(Action handler);
}
