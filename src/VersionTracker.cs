using UnityEngine;

/// <summary>
/// The version of the running game, as the build states it.
/// </summary>
public static class VersionTracker
{
    public static string version
    {
        get { return Application.version; }
    }
}
