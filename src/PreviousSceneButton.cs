/*
 * Gives scene objects a public method that loads the previous scene through SceneController.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreviousSceneButton: MonoBehaviour
{
    #region Functions

    public void ReturnToPreviousScene()
    {
        SceneController.LoadPreviousScene();
    }

    #endregion
}
