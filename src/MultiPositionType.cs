/// <summary>
/// AkAudioPosition type used for emitter.
/// </summary>
public enum MultiPositionType
{
    /// <summary>
    /// SingleSource is zero, so an unset value means a single source.
    /// </summary>
    MultiPositionType_SingleSource = 0,	///< Single source, corresponds to x1 AkChannelEmitter in the EmittersArray @akpub
    MultiPositionType_MultiSources = 1,	///< Multiple sources, correspond to each AkChannelEmitter in the EmittersArray @akpub
    MultiPositionType_MultiDirections = 2	///< Multiple directions, correspond to each AkChannelEmitter in the EmittersArray @akpub
}
