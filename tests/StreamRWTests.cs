/*
 * Sends a file and then a message over a loopback TCP connection with StreamRW and reads both back
 * on the client side. It then checks FirstReadLine's errors for a stream that ends mid-line and
 * for a line that is too long, and SendMessage with no stream.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace norriFen.Tests
{
    public class StreamRWTests
    {
        [Fact]
        public void FileAndMessageCrossALoopbackConnection()
        {
            string dir = Helpers.WorkDir();
            string path = Path.Combine(dir, "a.hex");
            byte[] body = new byte[70000];
            // The fixed seed keeps the 70000 random bytes the same on every run.
            new Random(1).NextBytes(body);
            File.WriteAllBytes(path, body);

            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (TcpClient client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                using (TcpClient server = listener.AcceptTcpClient())
                {
                    Stream sending = server.GetStream();
                    StreamRW.SendFile(sending, path, 'F');
                    Assert.True(StreamRW.SendMessage(sending, "done"));

                    Stream receiving = client.GetStream();
                    bool flag = true;
                    string header = StreamRW.FirstReadLine(receiving, ref flag);
                    // SendFile's header line is the type letter, the file name without its folder,
                    // a space and the byte count.
                    Assert.Equal("Fa.hex 70000", header);
                    // The size from the header tells the receiver how many bytes to collect;
                    // ReadToBuffer returns true once all have arrived, however many calls that
                    // takes.
                    StreamRW file = new StreamRW("a.hex", int.Parse(header.Split(' ')[1]));
                    while (!file.ReadToBuffer(receiving))
                    {
                    }
                    Assert.Equal(body, file.readBuffer);
                    // A message arrives as its own line prefixed with M.
                    Assert.Equal("Mdone", StreamRW.FirstReadLine(receiving, ref flag));
                }
            }
            listener.Stop();
        }

        [Fact]
        public void ReadErrorsAndNoStream()
        {
            bool flag = true;
            Assert.False(StreamRW.SendMessage(null, "x"));
            Exception closed = Assert.Throws<Exception>(() =>
                StreamRW.FirstReadLine(new MemoryStream(Encoding.ASCII.GetBytes("abc")), ref flag));
            Assert.Equal("TCP receive stream closed", closed.Message);
            Exception tooLong = Assert.Throws<Exception>(() =>
                StreamRW.FirstReadLine(new MemoryStream(new byte[1001]), ref flag));
            Assert.Equal("TCP receive line too long", tooLong.Message);
        }
    }
}
