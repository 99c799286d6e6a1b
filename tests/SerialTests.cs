/*
 * Runs the form's serial features against a board simulated by socat on a pseudo terminal:
 * receiving and logging lines, cutting overlong lines, sending a hex file, the run and read
 * commands, and connecting, reconnecting and losing the port. Connect shows a form and opens the
 * port through its connect button, and the open port is then reached through the static
 * HexCom.mySerialPort. Each test starts in a fresh working folder from Helpers.WorkDir.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace norriFen.Tests
{
    public class SerialTests
    {
        /// <summary>The main window, shown and connected to the board as the user would.</summary>
        internal static NorriFenForm Connect(Board board)
        {
            NorriFenForm form = new NorriFenForm();
            form.Show();
            form.toolStripComboBox_COM.Text = board.Port;
            form.toolStripButton_Connect.PerformClick();
            // The open port is kept in a static rather than in the form, so it is checked there.
            Assert.True(HexCom.mySerialPort.isOpen());
            return form;
        }

        [Fact]
        public void BoardLinesShowAndGoToTheLog()
        {
            string dir = Helpers.WorkDir();
            using (Board board = new Board(dir))
            {
                NorriFenForm form = Connect(board);
                form.startLog(Path.Combine(dir, "com.log"));

                board.Send("hello\r\nworld\r\n");

                Assert.True(Helpers.WaitFor(() => form.textBoxCommunication.Text == "hello\r\nworld\r\n"));
                // Receiving data switches the lower tab control to page 1, the Communication page.
                Assert.Same(form.tabControl_UnderTAB.TabPages[1], form.tabControl_UnderTAB.SelectedTab);
                // The log is stopped before its file is read back, and the file must then hold one
                // line per received line.
                form.stopLog();
                Assert.Equal(new[] { "hello", "world" }, File.ReadAllLines(Path.Combine(dir, "com.log")));
                form.Close();
            }
        }

        [Fact]
        public void OverlongLineIsCutAndTheNextLineKeptWhole()
        {
            // The lines are taken from the port directly: Mono's text box lays out a 4096 character
            // line for half a minute.
            string dir = Helpers.WorkDir();
            NorriFenForm form = new NorriFenForm();
            form.Show();
            // A standalone MySerialPort whose DataReceived events are collected here rather than
            // shown by the form.
            MySerialPort port = new MySerialPort();
            List<string> lines = new List<string>();
            // The list is locked because the handler may run on the port's receive thread while
            // the test thread polls it.
            port.DataReceived += data => { lock (lines) lines.Add(HexCom.get_string(data)); };
            using (Board board = new Board(dir))
            {
                port.StartComPort(board.Port);

                board.Send(new string('a', 4100) + "\r\nabc\r\n");

                Assert.True(Helpers.WaitFor(() => lines.Count == 3));
                // Trace: 4100 a's and a CR LF are cut into a 4096 character line and a line of the
                // remaining 4, and abc after them arrives whole.
                Assert.Equal(new[] { new string('a', 4096), "aaaa", "abc" }, lines);
                port.Stop();
            }
            form.Close();
        }

        [Fact]
        public void WriteSendsTheHexFileLineByLine()
        {
            string dir = Helpers.WorkDir();
            File.WriteAllText(Path.Combine(dir, "main.S"), "nop\n");
            // The hex file is named after the opened source plus .hex; its second line has leading
            // and trailing blanks.
            File.WriteAllText(Path.Combine(dir, "main.S.hex"), "S049D00000000000000F4\n  S049D00000400000000F0  \n");
            using (Board board = new Board(dir))
            {
                NorriFenForm form = Connect(board);
                form.openFile(Path.Combine(dir, "main.S"));

                form.toolStripButton_Write.PerformClick();

                // Both lines must arrive trimmed and ended with CR LF, though the file used bare
                // LF.
                string sent = "S049D00000000000000F4\r\nS049D00000400000000F0\r\n";
                Assert.True(Helpers.WaitFor(() => board.Received == sent), board.Received);
                form.Close();
            }
        }

        [Fact]
        public void RunSendsTheJumpCommandAndKeepsRecentAddresses()
        {
            string dir = Helpers.WorkDir();
            using (Board board = new Board(dir))
            {
                NorriFenForm form = Connect(board);

                form.toolStripComboBox_Address.Text = "9D000000";
                form.toolStripButton_Run.PerformClick();
                form.toolStripComboBox_Address.Text = "9d000100";
                form.toolStripButton_Run.PerformClick();

                // Each command carries the typed address upper-cased, then its checksum, and is
                // echoed into the message box in 【】 brackets.
                string first = "R009D00000000" + HexCom.checkSum("R009D00000000");
                string second = "R009D00010000" + HexCom.checkSum("R009D00010000");
                Assert.True(Helpers.WaitFor(() => board.Received == first + "\r\n" + second + "\r\n"), board.Received);
                Assert.Contains("【" + second + "】", form.textBoxMessage.Text);
                // The address box keeps the newest entry first, in the case it was typed.
                Assert.Equal(new object[] { "9d000100", "9D000000" },
                    form.toolStripComboBox_Address.Items.Cast<object>().ToArray());
                form.Close();
            }
        }

        [Fact]
        public void ReadSendsTheMemoryRequest()
        {
            string dir = Helpers.WorkDir();
            using (Board board = new Board(dir))
            {
                NorriFenForm form = Connect(board);
                form.toolStripComboBox_Address.Text = "80005000";
                form.toolStripTextBox_Size.Text = "20";

                form.toolStripButton_Read.PerformClick();

                // The request holds the size 20 and the address 80005000, followed by its
                // checksum.
                string request = "G208000500000" + HexCom.checkSum("G208000500000");
                Assert.True(Helpers.WaitFor(() => board.Received == request + "\r\n"), board.Received);
                form.Close();
            }
        }

        [Fact]
        public void ConnectFailuresReconnectsAndLostBoards()
        {
            string dir = Helpers.WorkDir();
            NorriFenForm form = new NorriFenForm();
            form.Show();
            form.toolStripComboBox_COM.Text = Path.Combine(dir, "none");
            form.toolStripButton_Connect.PerformClick();
            // A failed open names the port in 【】 in the message box and leaves HexCom without a
            // port.
            Assert.Contains("【" + Path.Combine(dir, "none") + "】", form.textBoxMessage.Text);
            Assert.Null(HexCom.mySerialPort);

            Board board = new Board(dir);
            form.toolStripComboBox_COM.Text = board.Port;
            form.toolStripButton_Connect.PerformClick();
            board.Send("one\r\n");
            Assert.True(Helpers.WaitFor(() => form.textBoxCommunication.Text == "one\r\n"));
            // Connecting again stops the first port, whose waiting receive thread then ends.
            form.toolStripButton_Connect.PerformClick();
            // The wait is for the reconnect's completion message in the message box.
            Assert.True(Helpers.WaitFor(() => form.textBoxMessage.Text.Contains("初期化しました")));
            // A short pause gives the first port's receive thread time to end before the new port
            // is checked.
            System.Threading.Thread.Sleep(200);
            Assert.True(HexCom.mySerialPort.isOpen());

            // The link is read while socat is alive, as killing it removes the link and LinkTarget
            // would then return an empty string.
            string pty = LinkTarget(board.Port);
            board.Dispose();
            // Losing the board makes the program set its port to null and clear the port name box.
            Assert.True(Helpers.WaitFor(() => HexCom.mySerialPort == null));
            Assert.Equal("", form.toolStripComboBox_COM.Text);
            // The lost board's port is closed, not left open.
            Assert.DoesNotContain(pty,
                Directory.GetFiles("/proc/self/fd").Select(fd => LinkTarget(fd).Replace(" (deleted)", "")));
            form.Close();
        }

        /// <summary>
        /// The C library's readlink writes the target without a terminating NUL and returns its
        /// length, or -1 on failure.
        /// </summary>
        [DllImport("libc")]
        private static extern int readlink(string path, byte[] buffer, int size);

        /// <summary>Where a symbolic link points, or "" when it is gone.</summary>
        private static string LinkTarget(string path)
        {
            // A target longer than the 256 byte buffer comes back cut to 256 bytes.
            byte[] buffer = new byte[256];
            int n = readlink(path, buffer, buffer.Length);
            return n < 0 ? "" : Encoding.ASCII.GetString(buffer, 0, n);
        }
    }
}
