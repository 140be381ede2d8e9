/// <summary>
/// Node type.
/// </summary>
public enum AkNodeType
{
    /// <summary>
    /// Default is zero, the actor-mixer node type.
    /// </summary>
    AkNodeType_Default = 0,		///< Node is an Actor-Mixer.
    AkNodeType_Bus = 1,        ///< Node is a Bus.
}
