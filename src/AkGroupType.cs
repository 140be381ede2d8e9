/// <summary>
/// Switch is zero, so the default group type is a switch group.
/// </summary>
public enum AkGroupType
{
    /// Switch group.
    AkGroupType_Switch = 0,
    /// State group
    AkGroupType_State = 1
}
