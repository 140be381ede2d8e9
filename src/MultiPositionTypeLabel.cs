/// <summary>
/// Mode labels numbered 0 to 2, matching MultiPositionType's numbering.
/// </summary>
public enum MultiPositionTypeLabel
{
    Simple_Mode = 0,
    Large_Mode = 1,
    MultiPosition_Mode = 2
}
