using FlashbackVideoRecorder;
using UnityEngine;

namespace CarriedAway.GIF
{
    /// <summary>
    /// The level-complete screen's replay panel. Opening it saves the recorder's last seconds of
    /// play into the recordings folder chosen in the options.
    /// </summary>
    public class GIFRecorderManager : MonoBehaviour
    {
        public FlashbackRecorder recorder;

        public void Toggle()
        {
            if (gameObject.activeSelf)
            {
                ClosePanel();
                return;
            }

            gameObject.SetActive(true);
            // The options panel stores the folder the first time it opens.
            string folder = PlayerPrefs.GetString("SaveFolder");
            if (folder == string.Empty)
            {
                folder = Application.persistentDataPath + "/Recordings/";
            }
            recorder.SaveCapturedFrames(folder);
        }

        public void ClosePanel()
        {
            gameObject.SetActive(false);
        }
    }
}
