using System;
using System.IO;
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
}
