/*
 * Saves periodic screenshots to a replay folder under persistent data storage. Awake builds that
 * folder path into a static field, creates the folder, and sizes a texture from the replay render
 * texture. Update counts frames and captures a PNG on every Nth frame, naming each file by its
 * frame count.
 */
using UnityEngine;
using System.IO;

namespace CarriedAway.Replay
{
    public class Replay : MonoBehaviour
    {
        /// <summary>
        /// A screenshot is captured every Nth frame
        /// </summary>
        public int captureEveryNthFrame = 5;
        public RenderTexture replayTexture;

        private int mFrameCount;
        private Texture2D mTexture;
        public bool newThreadSave;
        private Rect mSize;

        // used if there is a second thread saving the textures
        private byte[] bytes;

        static private string path;

        private void Awake()
        {
            mSize = new Rect(0, 0, replayTexture.width, replayTexture.height);
            mTexture = new Texture2D((int)mSize.width, (int)mSize.height, TextureFormat.RGB24, false);
            path = Application.persistentDataPath + "/replay/";
            Directory.CreateDirectory(path);
        }

        private void Update()
        {
            mFrameCount++;
            // With the default of 5, frames 5, 10 and 15 are captured; a value of zero makes the
            // modulo throw.
            if (mFrameCount % captureEveryNthFrame == 0)
            {
                // A scale factor of 1 keeps the screen's own resolution.
                ScreenCapture.CaptureScreenshot(path + "frame" + mFrameCount + ".png", 1);
            }
        }

        void saveImage()
        {
            // Writes the buffered bytes under the current frame's file name, then drops the
            // buffer.
            File.WriteAllBytes(path + "frame" + mFrameCount + ".png", bytes);
            bytes = null;
        }
    }
}
