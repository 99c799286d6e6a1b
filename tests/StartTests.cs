/*
 * Checks that building the main form registers it in HexCom.mainForm, loads appconf.txt from the
 * working folder and sets its default tabs and baud rate, and that the settings are saved once
 * Config.My is collected.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace norriFen.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainWindowLoadsSettingsAndSavesThemAtExit()
        {
            string dir = Helpers.WorkDir();
            File.WriteAllText("appconf.txt", "sdk_path=/opt/xc32\n");

            NorriFenForm form = new NorriFenForm();
            Assert.Same(form, HexCom.mainForm);
            Assert.Equal("/opt/xc32", Config.My.get(Config.sdk_path));
            Assert.Equal("Message", form.tabControl_UnderTAB.TabPages[0].Text);
            Assert.Equal("Communication", form.tabControl_UnderTAB.TabPages[1].Text);
            Assert.Equal("115200", form.toolStripComboBox_USB_Rate.Text);
            form.print_message("one");
            form.print_message("two");
            // print_message appends each message followed by CR LF.
            Assert.Equal("one\r\ntwo\r\n", form.textBoxMessage.Text);

            Config.My.put(Config.root_directory, "/tmp");
            // Clearing Config.My and forcing a collection with finalizers is what writes
            // appconf.txt, keeping the old key and adding the new root directory.
            Config.My = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            string[] saved = File.ReadAllLines(Path.Combine(dir, "appconf.txt"));
            Assert.Contains("sdk_path=/opt/xc32", saved);
            Assert.Contains("root_directory=/tmp", saved);
        }
    }
}
