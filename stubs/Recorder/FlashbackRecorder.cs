// Stands in for the Flashback Video Recorder plug-in's recorder: keeps the last seconds of frames (blank textures) and hands them to FlashbackProcessor to save.
using System.Collections.Generic;
using UnityEngine;

namespace FlashbackVideoRecorder
{
    /// <summary>
    /// Every 1/frameRate unscaled seconds LateUpdate queues a new empty RenderTexture, and trim
    /// keeps at most captureSeconds × frameRate of them (at least one), so 10 s at 15 fps keeps
    /// 150. SaveCapturedFrames creates a new FlashbackProcessor object on each call and passes it a
    /// copy of that queue.
    /// </summary>
    public class FlashbackRecorder : MonoBehaviour
    {
        public int inputWidth = 512;
        public int inputHeight = 512;
        public int frameRate = 15;
        public float captureSeconds = 10;
        public bool saveGIF = true;
        public bool captureAudio;
        public Texture2D[] watermarks = new Texture2D[0];
        public List<string> createdFiles = new List<string>();

        private Queue<RenderTexture> frames = new Queue<RenderTexture>();
        private float sinceLastFrame;

        public int GetInputWidth()
        {
            return inputWidth;
        }
        public int GetInputHeight()
        {
            return inputHeight;
        }
        public int GetFrameRate()
        {
            return frameRate;
        }
        public bool SaveGIF()
        {
            return saveGIF;
        }
        // This stand-in writes GIF only.
        public bool SaveMP4()
        {
            return false;
        }
        public bool SaveWebm()
        {
            return false;
        }
        public bool SaveOGG()
        {
            return false;
        }
        public bool CaptureAudio()
        {
            return captureAudio;
        }
        public Texture2D[] GetWatermarks()
        {
            return watermarks;
        }

        public void UpdateCaptureSettings(float seconds, int fps)
        {
            captureSeconds = seconds;
            frameRate = fps;
            trim();
        }

        // Frames of another size are dropped.
        public void SetResolutionByValue(int width, int height)
        {
            inputWidth = width;
            inputHeight = height;
            frames.Clear();
        }

        public void OnFileCreated(string filename)
        {
            createdFiles.Add(filename);
            Debug.Log("Recording saved: " + filename);
        }

        // Writes the frames kept so far into outputFolder.
        public void SaveCapturedFrames(string outputFolder)
        {
            var processor = new GameObject("FlashbackProcessor").AddComponent<FlashbackProcessor>();
            processor.SetRecorder(this);
            processor.SetAudioWorker(GetComponent<AudioCaptureWorker>());
            processor.m_outputWidth = inputWidth;
            processor.m_outputHeight = inputHeight;
            processor.WriteToDisk(new Queue<RenderTexture>(frames), new Texture2D(inputWidth, inputHeight, TextureFormat.RGB24, false), outputFolder);
        }

        void LateUpdate()
        {
            sinceLastFrame += Time.unscaledDeltaTime;
            if (frameRate <= 0 || sinceLastFrame < 1f / frameRate)
                return;
            sinceLastFrame = 0;
            frames.Enqueue(new RenderTexture(inputWidth, inputHeight, 24));
            trim();
        }

        private void trim()
        {
            while (frames.Count > Mathf.Max(1, (int)(captureSeconds * frameRate)))
                frames.Dequeue();
        }
    }
}
