using UnityEngine;

/// <summary>
/// Wipes the player's progress.
/// </summary>
public static class SettingsManager
{
    /// <summary>
    /// Every unlockable (levels, building parts) is reset and written back to disk, then
    /// DataCleared is raised.
    /// </summary>
    public static void ClearSaveDataStatic()
    {
        foreach (UnlockableObject unlockable in Resources.LoadAll<UnlockableObject>(string.Empty))
        {
            unlockable.ResetUnlockable();
        }
        EventManager.TriggerEvent(GameEvent.DataCleared);
    }
}
