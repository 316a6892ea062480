/// <summary>
/// The name uses a getter and setter method pair, while the other settings are properties.
/// </summary>
public interface IAudioDevice
{
  string GetName();
  void SetName (string p0);

  string Aliases { get; set; }
  bool Enabled { get; set; }
  bool Default { get; set; }
  bool ConnectToMetronome { get; set; }
  bool EnableLoopback { get; set; }
}
