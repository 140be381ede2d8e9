using System;

/// <summary>
/// Backend audio API that the audio output device to use.
/// </summary>
[Flags]
public enum AkAudioAPI
{
    AkAPI_Wasapi = 1 << 0,
    AkAPI_XAudio2 = 1 << 1,
    AkAPI_DirectSound = 1 << 2,
    /// <summary>
    /// Default sets all three bits: 1 | 2 | 4 = 7.
    /// </summary>
    AkAPI_Default = AkAPI_Wasapi | AkAPI_XAudio2 | AkAPI_DirectSound
}
