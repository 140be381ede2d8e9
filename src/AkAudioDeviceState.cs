/*
 * Flag values for audio device states, each one bit from 1 to 8; All is their union, 15.
 */
using System;

/// <summary>
/// Audio device state.
/// </summary>
[Flags]
public enum AkAudioDeviceState
{
    AkDeviceState_Active = 1 << 0,
    AkDeviceState_Disabled = 1 << 1,
    AkDeviceState_NotPresent = 1 << 2,
    AkDeviceState_Unplugged = 1 << 3,
    AkDeviceState_All = AkDeviceState_Active | AkDeviceState_Disabled | AkDeviceState_NotPresent | AkDeviceState_Unplugged
}
