/// RTPC type
public enum RTPCValue_type
{
    /// <summary>
    /// Members take implicit values 0 to 4 in declaration order.
    /// </summary>
    RTPCValue_Default,
    RTPCValue_Global,
    RTPCValue_GameObject,
    RTPCValue_PlayingID,
    RTPCValue_Unavailable
};
