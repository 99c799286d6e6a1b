/*
 * Frames data over a byte stream in UTF-8 without a byte order mark. Each message starts with a
 * text line ending in CR LF. SendFile writes a command character, the file name and the byte
 * count, then the raw file bytes, and SendMessage writes "M" plus the text. FirstReadLine reads
 * one such line byte by byte, and an instance collects a payload of known size through repeated
 * ReadToBuffer calls.
 */
using System;
using System.IO;

namespace norriFen
{
    public class StreamRW
    {
        public static StreamRW requestFile = null;
        /// <summary>
        /// Sized at construction to the expected payload length; ReadToBuffer fills it from
        /// offsetReadBuff onward.
        /// </summary>
        public  byte[] readBuffer;
        private int offsetReadBuff;
        private string fileName;
        public bool actionFlag;
        private static System.Text.Encoding encoding = new  System.Text.UTF8Encoding(false);
        public StreamRW(string fileName,int size)
        {
            this.fileName = fileName;
            readBuffer = new byte[size];
            offsetReadBuff = 0;
        }

        public static void SendFile(Stream stream,string fileName,char cmdChar)
        { 
            FileInfo fi = new FileInfo(fileName);
            // For example, cmdChar 'F' and a 1234-byte file a.hex give the header "Fa.hex 1234"
            // followed by CR LF.
            string message = cmdChar + fi.Name + " " + fi.Length + "\r\n" ;
            try
            {
                byte[] rbuff = encoding.GetBytes(message);
                stream.Write(rbuff, 0, rbuff.Length);
                rbuff = new byte[fi.Length];
                FileStream fis = new FileStream(fi.FullName, FileMode.Open, FileAccess.Read);
                int offset = 0;
                // Read may return fewer bytes than asked for, so this loops until the whole file
                // is in rbuff.
                do
                {
                    int n = fis.Read(rbuff, offset, rbuff.Length - offset);
                    offset += n;
                } while (offset < rbuff.Length);
                fis.Close();                
                stream.Write(rbuff, 0, rbuff.Length);
                stream.Flush();
            }
            catch (Exception)
            {
                // Any failure while sending is replaced by an exception with a fixed message.
                throw new Exception("TCP送信失敗！");
            }
        }

        public static bool SendMessage(Stream stream, string text)
        {
            if (stream == null)
            {
                return false;
            }
            text = "M" + text;
            byte[] rbuff = encoding.GetBytes(text + "\r\n");
            stream.Write(rbuff, 0, rbuff.Length);
            stream.Flush();
            return true;
        }
        
        public static string FirstReadLine(Stream stream,ref bool flag)
        {
            byte[] buf = new byte[1000];
            int offset = 0;
            int b = 0;
            // Reading stops early when flag turns false or the stream is null, and returns
            // whatever was collected.
            while (stream != null&&flag)
            {
                b = stream.ReadByte();
                if (b == -1)
                {
                    throw new Exception("TCP receive stream closed");
                }
                if (offset >= buf.Length)
                {
                    throw new Exception("TCP receive line too long");
                }
                buf[offset++] = (byte)b;
                // A line ends only on LF preceded by CR; a lone LF is kept as data.
                if (b == 0X0A && offset - 2 >= 0 && buf[offset - 2] == 0X0D)
                {
                    break;
                }
            }
            // Trim removes the CR LF and any surrounding blanks.
            return encoding.GetString(buf, 0, offset).Trim();
        }

        public bool ReadToBuffer(Stream stream)
        {
            {
                int rwSize = readBuffer.Length - offsetReadBuff;
                if (rwSize == 0)
                {
                    return true;
                }
                // One Read per call: for a 100-byte buffer, a call that gets 60 bytes returns
                // false, and a later one that gets the remaining 40 returns true.
                int len = stream.Read(readBuffer, offsetReadBuff, rwSize);
                offsetReadBuff +=  len;
                rwSize = readBuffer.Length - offsetReadBuff;
                return rwSize == 0;
            }
        }
    }
}
