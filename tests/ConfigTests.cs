/*
 * Checks that Config reads key=value lines from appconf.txt in the working folder, and that
 * setComboBox keeps a combo box's history newest first.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace norriFen.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void ReadsKeyValueLinesAndSkipsMalformedOnes()
        {
            Helpers.WorkDir();
            File.WriteAllText("appconf.txt", "sdk_path=C:\\xc32\nno equals sign\na=b=c\nroot_directory=/no/such/folder\n");

            Config config = new Config();

            Assert.Equal("C:\\xc32", config.get(Config.sdk_path));
            // Neither a line with two equals signs nor one without any gives a setting, and a
            // missing key reads as an empty string.
            Assert.Equal("", config.get("a"));
            Assert.Equal("", config.get("no equals sign"));
            // A root directory naming a folder that does not exist reads back as the current
            // directory.
            Assert.Equal(Directory.GetCurrentDirectory(), config.get(Config.root_directory));
        }

        [Fact]
        public void SetCombBoxKeepsRecentEntriesFirst()
        {
            ToolStripComboBox box = new ToolStripComboBox();
            foreach (string text in new[] { "A", "B", "", "C", "A", "A" })
            {
                box.Text = text;
                Config.setComboBox(box);
            }
            // Trace: A, B and the skipped blank give B,A; C gives C,B,A; the next A moves to the
            // front as A,C,B; the last A changes nothing.
            Assert.Equal(new object[] { "A", "C", "B" }, box.Items.Cast<object>().ToArray());
        }
    }
}
