/*
 * Each dialog getter lazily creates its dialog from the prefab as a child of the singleton's own
 * transform, then returns that same instance on every later call. ExitToMainMenu goes through the
 * shared yes/no box, so the title and callbacks it sets replace whatever an earlier caller left
 * there.
 */
using CarriedAway.Core;
using CarriedAway.Lang;
using UnityEngine;

namespace CarriedAway.UI
{
    /// <summary>
    /// Hands out the dialogs. Each is made from its prefab, under this object, the first time it
    /// is asked for, and reused after that.
    /// </summary>
    public class UIPopupManager : SingletonA<UIPopupManager>
    {
        public YesNoDialog yesNoDialogPrefab;
        public LoadDialog loadDialogPrefab;
        public SaveDialog saveDialogPrefab;

        public StringSet.LanguageKey exitToMainMenuAreYouSureString;

        private YesNoDialog mYesNoDialog;
        private LoadDialog mLoadDialog;
        private SaveDialog mSaveDialog;

        public static YesNoDialog GiveMeYesNoBox()
        {
            // Unity's == also reports a destroyed object as null, so a box that has been destroyed
            // is rebuilt from the prefab on the next call.
            if (instance.mYesNoDialog == null)
            {
                instance.mYesNoDialog = Instantiate(instance.yesNoDialogPrefab, instance.transform);
            }
            return instance.mYesNoDialog;
        }

        public static LoadDialog GiveMeLoadBox()
        {
            if (instance.mLoadDialog == null)
            {
                instance.mLoadDialog = Instantiate(instance.loadDialogPrefab, instance.transform);
            }
            return instance.mLoadDialog;
        }

        public static SaveDialog GiveMeSaveBox()
        {
            if (instance.mSaveDialog == null)
            {
                instance.mSaveDialog = Instantiate(instance.saveDialogPrefab, instance.transform);
            }
            return instance.mSaveDialog;
        }

        /// <summary>
        /// Asks first; yes goes to the main menu.
        /// </summary>
        public static void ExitToMainMenu()
        {
            YesNoDialog yesNo = GiveMeYesNoBox();
            yesNo.title = instance.exitToMainMenuAreYouSureString.Get();
            // Both callbacks hide the box first, because the same instance is handed to the next
            // caller.
            yesNo.yesCallback = delegate
            {
                yesNo.Hide();
                GameModeManager.SetGameMode(GameModeType.MainMenu);
            };
            yesNo.noCallback = delegate
            {
                yesNo.Hide();
            };
            yesNo.OnShow();
        }
    }
}
