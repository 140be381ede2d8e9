using System;

/// <summary>
/// Type of plug-in to create or query.
/// </summary>
public enum AkPluginType
{
    AkPluginTypeNone = 0,		///< None.
    /// <summary>
    /// A shift by zero leaves each number as it is, so types count 1 to 7 and are not bit flags.
    /// </summary>
    AkPluginTypeCodec = (1 << 0),		///< Codec (hardware or software).
    AkPluginTypeSource = (2 << 0),		///< Audio or motion source.
    AkPluginTypeEffect = (3 << 0),		///< Audio processing plug-in.
    AkPluginTypeMotionDevice = (4 << 0), ///< Motion device plugin.
    AkPluginTypeMotionSource = (5 << 0), ///< Audio-to-motion conversion plug-in.
    AkPluginTypeMixer = (6 << 0),		///< Bus mixer.
    /// <summary>
    /// Every type fits in the low four bits that the mask (0x0F) keeps.
    /// </summary>
    AkPluginTypeSink = (7 << 0),		///< Final bus mixer and sink.

    /// Mask.
    AkPluginTypeMask = (0x0F << 0)
}
