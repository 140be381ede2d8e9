/*
 * Turns a queue of captured RenderTextures into raw frame bytes and hands them, with the
 * recorder's size, frame rate, format and watermark settings and an optional audio file, to a
 * VideoCaptureWorker. SetRecorder must run before WriteToDisk. Frames are read back over several
 * Unity frames by a coroutine. File-created callbacks go through this object to the recorder, and
 * the object removes itself in Update after OnAllFilesCreated sets its flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FlashbackVideoRecorder
{
	internal class FlashbackProcessor : MonoBehaviour
	{
		bool m_shouldDestroy;
		/// <summary>
		/// Number of textures read back per Unity frame before the coroutine yields.
		/// </summary>
		static int m_framesToProcess = 10;

		public FlashbackRecorder m_recorder;
		AudioCaptureWorker m_audio;
		Queue<RenderTexture> m_queue;
		public int m_inputWidth, m_inputHeight, m_outputWidth, m_outputHeight;
		int m_framerate;
		bool m_saveGif, m_saveMp4, m_saveWebm, m_saveOgg;

		public Action filesCreated;
		public Action<string> beginSaving;
		public Action<string> saveProgress;
		public Action<string> finishSaving;

		#region Unity Methods
		void Start()
		{
			DontDestroyOnLoad (gameObject);
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Copies the recorder's settings into fields. The output width and height are not set
		/// here; they are public fields set from outside.
		/// </summary>
		public void SetRecorder(FlashbackRecorder recorder)
		{
			m_recorder = recorder;
			if (m_recorder!=null) {
				m_inputWidth = m_recorder.GetInputWidth ();
				m_inputHeight = m_recorder.GetInputHeight ();
				m_framerate = m_recorder.GetFrameRate ();
				m_saveGif = m_recorder.SaveGIF ();
				m_saveMp4 = m_recorder.SaveMP4 ();
				m_saveWebm = m_recorder.SaveWebm ();
				m_saveOgg = m_recorder.SaveOGG ();
			}
		}

		public void SetAudioWorker(AudioCaptureWorker audio)
		{
			m_audio = audio;
		}

		public void WriteToDisk(Queue<RenderTexture> q, Texture2D tempTex, System.String outputPath)
		{
			// Without a recorder there are no settings to encode with, so the processor discards
			// itself.
			if (m_recorder == null) {
				Destroy (gameObject);
				return;
			}
			
			m_queue = q;
			StartCoroutine (WriteFilesToDisk (outputPath, tempTex, m_queue));
		}

		System.Collections.IEnumerator WriteFilesToDisk(string outputPath, Texture2D tempTex, Queue<RenderTexture> queue)
		{
			string audioPath = null;
			// Audio is written first so its path can be given to the worker.
			if (m_audio != null && m_recorder.CaptureAudio()) {
				audioPath = m_audio.WriteAudioToFile (outputPath);
			}

			byte[][] framesToWrite = new byte[m_queue.ToArray ().Length][];

			int innerLoop = m_framesToProcess;
			int count = 0, inner = 0;

			RenderTexture[] renderTextureArray = m_queue.ToArray ();

			// The work is batched to spread GPU readback over frames. For example, 25 textures are
			// read as 10, 10 and 5, with a yield after each batch.
			while (count < renderTextureArray.Length) {
				inner = 0;
				while (count < renderTextureArray.Length && inner < innerLoop) {
					RenderTexture rt = renderTextureArray [count];

					framesToWrite [count] = GetBytesFromTexture (rt, tempTex);

					count++;
					inner++;
				}
				yield return null;
			}


			// The worker receives this processor so it can report created files back through it.
			VideoCaptureWorker captureThread = new VideoCaptureWorker (){
				m_frames = framesToWrite,
				m_filedir = outputPath,
				m_inputWidth = m_inputWidth,m_inputHeight = m_inputHeight,
				m_outputWidth = m_outputWidth,m_outputHeight = m_outputHeight,
				m_framerate = m_framerate,
				m_outputToGif = m_saveGif,
				m_outputToMp4 = m_saveMp4,
				m_outputToWemb = m_saveWebm,
				m_outputToOog = m_saveOgg,
				m_audioFile = audioPath,
				m_watermarks = m_recorder.GetWatermarks(),
				m_processor = this
			};
			captureThread.WriteToDisk ();
		}

		byte[] GetBytesFromTexture(RenderTexture source, Texture2D target)
		{
			// Saves the active target and restores it afterwards, because ReadPixels reads from
			// whatever RenderTexture is active.
			RenderTexture active = RenderTexture.active;

			RenderTexture.active = source;
			target.ReadPixels (new Rect (0, 0, m_inputWidth, m_inputHeight), 0, 0);
			byte[] data = target.GetRawTextureData();
			byte[] resultArray = new byte[data.Length];
			// Each frame gets its own array, because the same tempTex is reused for every frame.
			Array.Copy (data, resultArray, data.Length);

			RenderTexture.active = active;

			return resultArray;
		}

		public void OnFileCreated(string filename)
		{
			if (m_recorder != null)
				m_recorder.OnFileCreated (filename);
		}
		#endregion

		#region Internal Methods
		internal void OnAllFilesCreated()
		{
			// Only sets a flag. The object is destroyed later, in Update.
			m_shouldDestroy = true;
		}
		#endregion

		#region Private Methods
		void Update()
		{
			if(m_shouldDestroy)
				Destroy(gameObject);
		}
		#endregion
	}
}
