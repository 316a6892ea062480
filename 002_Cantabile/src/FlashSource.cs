using System;

/// <summary>
/// The tempo flash settings as the application object and the metronome bindings reach them
/// (FlashController implements it).
/// </summary>
public interface FlashSource
{
    bool GetFlashEnabled();
    void SetFlashEnabled(bool value);
    bool GetFlashTempoWhenStopped();
    void SetFlashTempoWhenStopped(bool value);
    event Action SettingsChanged;
}
