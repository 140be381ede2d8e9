/// <summary>
/// Panning rule.
/// </summary>
public enum AkPanningRule
{
    /// <summary>
    /// Speakers is zero, so it is the default panning rule.
    /// </summary>
    AkPanningRule_Speakers = 0,			///< Direct Speaker Panning.
    AkPanningRule_Headphones = 1			///< Stereophonic Panning.
}
