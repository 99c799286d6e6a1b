/*
 * Drives the editor form through opening, editing and saving a Shift JIS source file, saving with
 * no file open, and switching the dual font on and off.
 */
using System.IO;
using System.Text;
using Xunit;

namespace norriFen.Tests
{
    public class EditTests
    {
        [Fact]
        public void OpensEditsAndSavesAShiftJisFile()
        {
            string dir = Helpers.WorkDir();
            Encoding sjis = Encoding.GetEncoding(932);
            string path = Path.Combine(dir, "main.c");
            // Code page 932 bytes go in, so the text assertion below shows that openFile decodes
            // them as Shift JIS.
            File.WriteAllBytes(path, sjis.GetBytes("// 日本語 text\n"));
            NorriFenForm form = new NorriFenForm();

            form.openFile(path);
            Assert.Equal("// 日本語 text\n", form.richTextBox1.Text);
            Assert.False(form.textBaseCtrl.m_changeFlag);
            Assert.Contains(path, form.Text);
            // Opening a file also records the file's folder as the root directory in the shared
            // Config.My settings.
            Assert.Equal(dir, Config.My.get(Config.root_directory));

            form.richTextBox1.AppendText("int 変数;\n");
            Assert.True(form.textBaseCtrl.m_changeFlag);
            // Saving writes the whole text back as Shift JIS bytes and clears the change flag that
            // the edit set.
            form.toolStripButton_Save.PerformClick();
            Assert.False(form.textBaseCtrl.m_changeFlag);
            Assert.Equal(sjis.GetBytes("// 日本語 text\nint 変数;\n"), File.ReadAllBytes(path));
        }

        [Fact]
        public void SaveWithNoOpenFileSaysSo()
        {
            Helpers.WorkDir();
            NorriFenForm form = new NorriFenForm();
            form.toolStripButton_Save.PerformClick();
            // With no file open, saving only prints the expected message, ended by CR LF.
            Assert.Equal("保存ファイル名が設定されていません。\r\n", form.textBoxMessage.Text);
        }

        [Fact]
        public void DualFontTurnsOffAndOn()
        {
            Helpers.WorkDir();
            NorriFenForm form = new NorriFenForm();
            foreach (bool on in new[] { true, false, true })
            {
                // The button starts unchecked, so the clicks give on, off, on; after each click
                // the button, the control's flag and the text box's own font state must agree.
                form.toolStripButton_DualFont.PerformClick();
                Assert.Equal(on, form.toolStripButton_DualFont.Checked);
                Assert.Equal(on, form.textBaseCtrl.DualFont);
                Assert.Equal(on, TextBaseCtrl.isDualFont(form.richTextBox1));
            }
        }
    }
}
