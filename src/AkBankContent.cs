/// <summary>
/// Types of content in a soundbank.
/// </summary>
public enum AkBankContent
{
    /// <summary>
    /// StructureOnly is zero, so it is the default content type.
    /// </summary>
    AkBankContent_StructureOnly = 0,	///< Only the banks structure.
    AkBankContent_All = 1				///< The banks structrues and media.
}
