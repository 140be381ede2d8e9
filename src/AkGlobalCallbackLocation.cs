/// <summary>
/// Callback location.
/// </summary>
/// <remarks>
/// \e Register - Called when a new gameobject is registered with the SoundEngine.
/// <para> \e Begin - Called by the SoundEngine at the very start of the frame. Useful for last-minute priority loads. </para>
/// <para> \e PreProcessMessageQueueForRender - Called by the SoundEngine immediately before processing its command queue. Useful for preparing RTPCs for processing. </para>
/// <para> \e PostMessagesProcessed -  Called by the SoundEngine immediately after processing its command queue. </para>
/// <para> \e BeginRender - Called by the SoundEngine at the start of audio frame processing. Useful for RTPCing a bus directly from gameplay information, or for last-moment lookaheads. </para>
/// <para> \e EndRender - Called by the SoundEngine at the end of audio frame processing. Useful for processing profiling information. </para>
/// <para> \e End - Called by the SoundEngine at the very end of the frame. Useful for postprocessing tasks. </para>
/// </remarks>
public enum AkGlobalCallbackLocation
{
    /// <summary>
    /// Each location is a distinct bit, from 0x1 up to 0x80, so locations can be combined in one
    /// mask.
    /// </summary>
    AkGlobalCallbackLocation_Register = 0x1,					///< Executed when a new game object is register with the SoundEngine
    AkGlobalCallbackLocation_Begin = 0x2,                       ///< Executed by the SoundEngine at the very start of the frame.  Useful for last-minute priority loads
    AkGlobalCallbackLocation_PreProcessMessageQueueForRender= 0x4,  ///<  Executed by the SoundEngine immediately before processing its command queue -  Useful to prepare RTPCs for processing
    AkGlobalCallbackLocation_PostMessagesProcessed= 0x8,            ///< Executed by the SoundEngine immediately after processing its command queue
    AkGlobalCallbackLocation_BeginRender = 0x10,                ///< Executed by the SoundEngine at the start of audio frame processing.  Useful for RTPCing a bus directly from gameplay information, or for last-moment lookaheads
    AkGlobalCallbackLocation_EndRender = 0x20,                  ///< Executed by the SoundEngine at the end of audio frame processing.  Useful for processing profiling information
    AkGlobalCallbackLocation_End = 0x40,                        ///< Executed by the SoundEngine at the very end of the frame.  Useful for postprocessing tasks
    /// <summary>
    /// Term has no entry in the summary above; it takes the last bit, 0x80.
    /// </summary>
    AkGlobalCallbackLocation_Term = 0x80,
    /// <summary>
    /// Num counts the eight bit locations and is not a bit itself. Its value 8 equals
    /// PostMessagesProcessed (0x8), so ORing Num into a mask adds that location.
    /// </summary>
    AkGlobalCallbackLocation_Num = 8
};
