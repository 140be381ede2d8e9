/// <summary>
/// Types of actions that can be performed on events.
/// </summary>
public enum AkActionOnEventType
{
    /// Stops the action on an event.
    AkActionOnEventType_Stop,
    /// Pauses the action on an event.
    AkActionOnEventType_Pause,
    /// Resumes the action on an event.
    AkActionOnEventType_Resume,
    /// Breaks out of the currrent loop.
    AkActionOnEventType_Break,
    /// <summary>
    /// Implicit values count from zero, so ReleaseEnvelope is 4; reordering renumbers every member.
    /// </summary>
    AkActionOnEventType_ReleaseEnvelope
}
