/// <summary>
/// Channel Config type
/// </summary>
public enum AkChannelConfigType
{
    /// <summary>
    /// Anonymous is zero and is therefore the default config type.
    /// </summary>
    AK_ChannelConfigType_Anonymous = 0x0,
    AK_ChannelConfigType_Standard = 0x1,
    AK_ChannelConfigType_Ambisonic = 0x2
}
