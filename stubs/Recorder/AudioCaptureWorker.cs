// Stands in for the Flashback Video Recorder plug-in's audio capture: no sound plays here, so it records silence and writes it as a WAV file.
using System.IO;
using UnityEngine;

namespace FlashbackVideoRecorder
{
    /// <summary>
    /// Counts unscaled time, capped at the sibling FlashbackRecorder's captureSeconds, and sizes
    /// the zero-filled data from it: 2 s at 44100 Hz gives 176400 bytes.
    /// </summary>
    public class AudioCaptureWorker : MonoBehaviour
    {
        public int sampleRate = 44100;
        private float recordedSeconds;

        void Update()
        {
            var recorder = GetComponent<FlashbackRecorder>();
            recordedSeconds += Time.unscaledDeltaTime;
            if (recorder != null)
                recordedSeconds = Mathf.Min(recordedSeconds, recorder.captureSeconds);
        }

        // 16-bit mono PCM.
        public string WriteAudioToFile(string outputPath)
        {
            Directory.CreateDirectory(outputPath);
            string path = Path.Combine(outputPath, "audio.wav");
            int dataBytes = (int)(recordedSeconds * sampleRate) * 2;
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write("RIFF".ToCharArray());
                writer.Write(36 + dataBytes);
                writer.Write("WAVEfmt ".ToCharArray());
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(sampleRate);
                writer.Write(sampleRate * 2);
                writer.Write((short)2);
                writer.Write((short)16);
                writer.Write("data".ToCharArray());
                writer.Write(dataBytes);
                writer.Write(new byte[dataBytes]);
            }
            return path;
        }
    }
}
