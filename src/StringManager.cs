using UnityEngine;

/// <summary>
/// Where saved files live: under Application.persistentDataPath, with one file extension.
/// </summary>
public static class StringManager
{
    public const string fileExt = "json";

    /// <summary>
    /// "saves/level" and "/user" both give a full file path under the data folder, for example
    /// "{persistentDataPath}/saves/level.json".
    /// </summary>
    public static string BuildPath(string relativePath)
    {
        return string.Format("{0}/{1}.{2}", Application.persistentDataPath, relativePath.TrimStart('/'), fileExt);
    }
}
