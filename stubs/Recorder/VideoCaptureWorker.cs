// Stands in for the Flashback Video Recorder plug-in's encoder: writes the captured frames as a GIF89a file (3-3-2 colour palette, LZW); MP4/WebM/OGG are not written.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace FlashbackVideoRecorder
{
    /// <summary>
    /// Builds a GIF in memory from m_frames and writes it under m_filedir with a timestamped name,
    /// then reports each file and the finish back to m_processor, which must be set before
    /// WriteToDisk. Each frame is scaled to the output size by nearest neighbour, mapped to a 3-3-2
    /// palette index, LZW-packed and split into sub-blocks of at most 255 bytes. The frame delay is
    /// in hundredths of a second, so 15 fps gives 100/15 = 6.
    /// </summary>
    public class VideoCaptureWorker
    {
        public byte[][] m_frames;
        public string m_filedir;
        public int m_inputWidth, m_inputHeight, m_outputWidth, m_outputHeight, m_framerate;
        public bool m_outputToGif, m_outputToMp4, m_outputToWemb, m_outputToOog;
        public string m_audioFile;
        // Watermarks are not drawn here.
        public Texture2D[] m_watermarks;
        internal FlashbackProcessor m_processor;

        public void WriteToDisk()
        {
            Directory.CreateDirectory(m_filedir);
            string name = Path.Combine(m_filedir, "flashback_" + DateTime.Now.ToString("yyyyMMdd_HHmmss"));
            if (m_outputToGif)
            {
                File.WriteAllBytes(name + ".gif", gif());
                m_processor.OnFileCreated(name + ".gif");
            }
            if (m_outputToMp4 || m_outputToWemb || m_outputToOog)
                Debug.LogWarning("Only GIF recordings are written here");
            m_processor.OnAllFilesCreated();
        }

        private byte[] gif()
        {
            int width = Math.Max(1, m_outputWidth > 0 ? m_outputWidth : m_inputWidth);
            int height = Math.Max(1, m_outputHeight > 0 ? m_outputHeight : m_inputHeight);
            var output = new List<byte>();
            output.AddRange(System.Text.Encoding.ASCII.GetBytes("GIF89a"));
            addShort(output, width);
            addShort(output, height);
            output.AddRange(new byte[] { 0xF7, 0, 0 });
            for (int i = 0; i < 256; i++)
                output.AddRange(new byte[] { (byte)((i >> 5) * 255 / 7), (byte)(((i >> 2) & 7) * 255 / 7), (byte)((i & 3) * 255 / 3) });
            // Loop forever.
            output.AddRange(new byte[] { 0x21, 0xFF, 11 });
            output.AddRange(System.Text.Encoding.ASCII.GetBytes("NETSCAPE2.0"));
            output.AddRange(new byte[] { 3, 1, 0, 0, 0 });
            foreach (byte[] frame in m_frames)
            {
                output.AddRange(new byte[] { 0x21, 0xF9, 4, 0 });
                addShort(output, 100 / Math.Max(1, m_framerate));
                output.AddRange(new byte[] { 0, 0, 0x2C, 0, 0, 0, 0 });
                addShort(output, width);
                addShort(output, height);
                output.AddRange(new byte[] { 0, 8 });
                byte[] data = lzw(indices(frame, width, height));
                for (int i = 0; i < data.Length; i += 255)
                {
                    int count = Math.Min(255, data.Length - i);
                    output.Add((byte)count);
                    output.AddRange(new ArraySegment<byte>(data, i, count));
                }
                output.Add(0);
            }
            output.Add(0x3B);
            return output.ToArray();
        }

        private static void addShort(List<byte> output, int value)
        {
            output.Add((byte)value);
            output.Add((byte)(value >> 8));
        }

        // Palette index (rrrgggbb) per output pixel, top row first (the engine's rows start at the bottom); a frame without data is black.
        private byte[] indices(byte[] frame, int width, int height)
        {
            var result = new byte[width * height];
            int bytesPerPixel = frame == null ? 0 : frame.Length / Math.Max(1, m_inputWidth * m_inputHeight);
            if (bytesPerPixel < 3)
                return result;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    // With an input width of 512 and an output width of 256, x = 10 reads source
                    // column 20; with equal heights, output row 0 reads the input's last row.
                    int source = (((height - 1 - y) * m_inputHeight / height) * m_inputWidth + x * m_inputWidth / width) * bytesPerPixel;
                    result[y * width + x] = (byte)((frame[source] & 0xE0) | ((frame[source + 1] >> 3) & 0x1C) | (frame[source + 2] >> 6));
                }
            return result;
        }

        // GIF LZW with 8-bit symbols: clear code 256, end code 257, codes of 9 to 12 bits.
        private static byte[] lzw(byte[] pixels)
        {
            var output = new List<byte>();
            var table = new Dictionary<int, int>();
            int codeSize = 9, next = 258, bits = 0, bitCount = 0;
            void emit(int code)
            {
                bits |= code << bitCount;
                bitCount += codeSize;
                for (; bitCount >= 8; bitCount -= 8, bits >>= 8)
                    output.Add((byte)bits);
            }
            emit(256);
            int prefix = pixels[0];
            for (int i = 1; i < pixels.Length; i++)
            {
                int key = (prefix << 8) | pixels[i];
                if (table.TryGetValue(key, out int code))
                {
                    prefix = code;
                    continue;
                }
                emit(prefix);
                if (next < 4096)
                {
                    table[key] = next++;
                    if (next > (1 << codeSize) && codeSize < 12)
                        codeSize++;
                }
                else
                {
                    emit(256);
                    table.Clear();
                    next = 258;
                    codeSize = 9;
                }
                prefix = pixels[i];
            }
            emit(prefix);
            emit(257);
            if (bitCount > 0)
                output.Add((byte)bits);
            return output.ToArray();
        }
    }
}
