/// \enum AkCurveInterpolation
/// Specifies one of several predefined curve types that can be used for making attenuation curves.
/// \sa 
/// - <tt>\ref AK::SoundEngine::SetGameObjectOutputBusVolume()</tt>
/// - <tt>\ref AK::SoundEngine::SetBusEffect()</tt>
/// - <tt>\ref AK::SoundEngine::SetGameObjectAuxSendValues()</tt>
/// - <tt>\ref AK::SoundEngine::SetDistanceProbe()</tt>
/// - \ref soundengine_fades
public enum AkCurveInterpolation
{
    AkCurveInterpolation_Log3 = 0,				///< Log3
    AkCurveInterpolation_Sine = 1,				///< Sine
    AkCurveInterpolation_Log1 = 2,				///< Log1
    AkCurveInterpolation_InvSCurve = 3,			///< InvSCurve
    AkCurveInterpolation_Linear = 4,			///< Linear
    AkCurveInterpolation_SCurve = 5,			///< SCurve
    AkCurveInterpolation_Exp1 = 6,				///< Exp1
    AkCurveInterpolation_SineRecip = 7,			///< SineRecip
    AkCurveInterpolation_Exp3 = 8,				///< Exp3

    /// <summary>
    /// This is a bound, not a curve: it shares 8 with Exp3, so ToString on 8 may give either name.
    /// </summary>
    AkCurveInterpolation_LastFadeCurve = 8,		///< Fades are defined by any curve with a value <= 8

    /// <summary>
    /// Constant, at 9, lies above the fade bound.
    /// </summary>
    AkCurveInterpolation_Constant = 9			///< Constant
}
