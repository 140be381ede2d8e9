/// <summary>
/// Music state: notMuted is 0 and muted is 1.
/// </summary>
public enum MusicState
{
    notMuted = 0,
    muted = 1
}
