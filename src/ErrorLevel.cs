using System;

/// <summary>
/// AkCommonLogger error level.
/// </summary>
[Flags]
public enum ErrorLevel
{
    ErrorLevel_Message = (1 << 0),     ///< Message level
    ErrorLevel_Error = (1 << 1),     ///< Error level
    /// <summary>
    /// All is 1 | 2 = 3, with both levels set.
    /// </summary>
    ErrorLevel_All = ErrorLevel_Message | ErrorLevel_Error
}
