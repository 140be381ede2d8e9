/// <summary>
/// Channel ordering choices, numbered 0 for Standard and 1 for RunTime.
/// </summary>
public enum AkChannelOrdering
{
    ChannelOrdering_Standard = 0,
    ChannelOrdering_RunTime = 1,
}
