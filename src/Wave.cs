using System;
using System.IO;

namespace norriFen
{
    /// <summary>
    /// Writes the recorded ADC samples as a 16-bit PCM wave file. The header is written with zero
    /// sizes when the file opens and rewritten with the real sizes when it closes.
    /// </summary>
    public class Wave
    {
        /// <summary>
        /// The sample rate is fixed; it is not taken from the board.
        /// </summary>
        private const int SampleRate = 8000;
        private static BinaryWriter writer = null;
        /// <summary>
        /// Taken from the last WriteData call, so the header rewritten in Close uses the final
        /// channel count.
        /// </summary>
        private static int channelCount = 1;
        private static object lockObject = new object();

        public static void Open(string path)
        {
            lock (lockObject)
            {
                writer = new BinaryWriter(File.Create(path));
                writeHeader(0);
            }
        }

        public static void WriteData(short data, int channels)
        {
            lock (lockObject)
            {
                if (writer == null)
                {
                    return;
                }
                channelCount = channels;
                writer.Write(data);
            }
        }

        public static void Close()
        {
            lock (lockObject)
            {
                if (writer == null)
                {
                    return;
                }
                // 44 is the header length: 12 for RIFF, 24 for fmt and 8 for the data header.
                int dataSize = (int)writer.BaseStream.Length - 44;
                writer.Seek(0, SeekOrigin.Begin);
                writeHeader(dataSize);
                writer.Close();
                writer = null;
            }
        }

        private static void writeHeader(int dataSize)
        {
            writer.Write("RIFF".ToCharArray());
            // The RIFF size is the file length minus 8, i.e. 36 header bytes plus the data.
            writer.Write(36 + dataSize);
            writer.Write("WAVEfmt ".ToCharArray());
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)channelCount);
            writer.Write(SampleRate);
            // This is the byte rate; for two channels it is 8000 * 2 * 2 = 32000.
            writer.Write(SampleRate * channelCount * 2);
            writer.Write((short)(channelCount * 2));
            writer.Write((short)16);
            writer.Write("data".ToCharArray());
            writer.Write(dataSize);
        }
    }
}
