using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene changes that remember where they came from, so a back button can return.
/// </summary>
public static class SceneController
{
    private static Stack<string> mPreviousScenes = new Stack<string>();

    public static void ChangeScene(string sceneName)
    {
        mPreviousScenes.Push(SceneManager.GetActiveScene().name);
        SceneManager.LoadScene(sceneName);
    }

    /// <summary>
    /// With no earlier scene recorded this does nothing.
    /// </summary>
    public static void LoadPreviousScene()
    {
        if (mPreviousScenes.Count == 0)
        {
            return;
        }
        SceneManager.LoadScene(mPreviousScenes.Pop());
    }
}
