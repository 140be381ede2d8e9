/// <summary>
/// Dynamic sequence transitions: SampleAccurate is 0 and NormalTransition is 1.
/// </summary>
public enum DynamicSequenceType
{
    DynamicSequenceType_SampleAccurate = 0,
    DynamicSequenceType_NormalTransition = 1
}
