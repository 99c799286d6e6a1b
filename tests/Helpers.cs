using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The program keeps its state in statics (HexCom.mainForm, UmePlotForm, Config.My).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace norriFen.Tests
{
    static class Helpers
    {
        public static readonly string Stubs =
            Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));

        /// <summary>A new empty folder, made the working folder as the program would run in it.</summary>
        public static string WorkDir()
        {
            // Settings left by earlier tests are written out before the folder changes.
            Config.My = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            string dir = Path.Combine(Path.GetTempPath(), "norriFen-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Directory.SetCurrentDirectory(dir);
            return dir;
        }

        /// <summary>Pumps the UI thread's messages until the condition holds or ten seconds pass.</summary>
        public static bool WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }
    }

    /// <summary>
    /// The board's end of a pseudo terminal made by socat: the program connects to Port, and what
    /// it sends comes out of socat's standard output.
    /// </summary>
    sealed class Board : IDisposable
    {
        public readonly string Port;
        private readonly Process socat;
        private readonly MemoryStream received = new MemoryStream();

        public Board(string dir)
        {
            Port = Path.Combine(dir, "ttyUSB0");
            ProcessStartInfo info = new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + Port + " stdio");
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            socat = Process.Start(info);
            Thread reader = new Thread(() =>
            {
                byte[] buffer = new byte[4096];
                int n;
                while ((n = socat.StandardOutput.BaseStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    lock (received)
                    {
                        received.Write(buffer, 0, n);
                    }
                }
            });
            reader.IsBackground = true;
            reader.Start();
            Assert.True(Helpers.WaitFor(() => File.Exists(Port)));
        }

        public string Received
        {
            get
            {
                lock (received)
                {
                    return Encoding.ASCII.GetString(received.ToArray());
                }
            }
        }

        public void Send(byte[] bytes)
        {
            socat.StandardInput.BaseStream.Write(bytes, 0, bytes.Length);
            socat.StandardInput.BaseStream.Flush();
        }

        public void Send(string text)
        {
            Send(Encoding.ASCII.GetBytes(text));
        }

        public void Dispose()
        {
            socat.Kill();
            socat.WaitForExit();
        }
    }
}
