using UnityEngine;
using System.Runtime.InteropServices;

/// <summary>
/// Output Type.
/// </summary>
public enum AkAudioOutputType
{
    AkOutput_None = 0,				///< Unspecified output type.
    AkOutput_Dummy = 1,             ///< Dummy output
    AkOutput_Main = 2,              ///< Primary audio output bus (dry signal bus).
    AkOutput_Secondary = 3,         ///< Secondary audio output bus (dry signal bus).
    /// <summary>
    /// NumBuiltInOutputs is a count, not an output type; Plugin follows it at 5.
    /// </summary>
    AkOutput_NumBuiltInOutputs = 4,	///< Number of Built-In output buses.
    AkOutput_Plugin = 5				///< Other sound bank Bus determines output type.
}
