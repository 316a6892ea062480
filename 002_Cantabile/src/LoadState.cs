/// <summary>
/// Whether an object in a rack loaded (a plugin whose file failed to load is Failed).
/// </summary>
public enum LoadState
{
    Loaded,
    Failed,
}
