/// <summary>
/// Positioning source type:
/// </summary>
public enum AkPositionSourceType
{
    /// <summary>
    /// UserDef is zero, the default source type.
    /// </summary>
    AkUserDef = 0,
    AkGameDef = 1,
}
