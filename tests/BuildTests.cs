using System.IO;
using Xunit;

namespace norriFen.Tests
{
    public class BuildTests
    {
        private static NorriFenForm OpenInForm(string name, string text)
        {
            string dir = Helpers.WorkDir();
            // Written before the form is built, since the form loads its config in the
            // constructor; it points the SDK at the stub toolchain.
            File.WriteAllText("appconf.txt", "sdk_path=" + Path.Combine(Helpers.Stubs, "xc32") + "\n");
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            NorriFenForm form = new NorriFenForm();
            // Forces the message box's handle to be created although the form is never shown.
            Assert.NotEqual(System.IntPtr.Zero, form.textBoxMessage.Handle);
            form.openFile(path);
            return form;
        }

        [Fact]
        public void AssemblySourceBuildsToHexRecords()
        {
            NorriFenForm form = OpenInForm("main.S",
                "    .text\n    .globl main\nmain:\n    lui $t0, 0x1234\n    ori $t0, $t0, 0x5678\n    jr $ra\n    nop\n");

            form.toolStripButton_Build.PerformClick();

            Assert.Contains("Build successful", form.textBoxMessage.Text);
            string record = File.ReadAllLines(form.textBaseCtrl.m_CurrentFilePath + ".hex")[0];
            string body = record.Substring(0, record.Length - 2);
            // Each record is "S", a two-digit byte count, an eight-digit address, "00", the data
            // words and a two-digit checksum; 0x10 here means four words.
            Assert.StartsWith("S109D000000003412083C", body);
            Assert.Equal(body + HexCom.checkSum(body), record);
        }

        [Fact]
        public void CompileErrorPutsTheCaretOnItsLine()
        {
            NorriFenForm form = OpenInForm("main.c", "int main(void)\n{\n    return x;\n}\n");

            form.toolStripButton_Build.PerformClick();

            Assert.Contains("main.c:3:", form.textBoxMessage.Text);
            Assert.DoesNotContain("Build successful", form.textBoxMessage.Text);
            Assert.Equal(form.richTextBox1.GetFirstCharIndexFromLine(2), form.richTextBox1.SelectionStart);
            // A failed build leaves no hex file.
            Assert.False(File.Exists(form.textBaseCtrl.m_CurrentFilePath + ".hex"));
        }

        [Fact]
        public void OtherExtensionIsRefused()
        {
            NorriFenForm form = OpenInForm("main.txt", "text\n");

            form.toolStripButton_Build.PerformClick();

            Assert.Contains("ではありません", form.textBoxMessage.Text);
            // A refused file gets no batch file written beside it.
            Assert.False(File.Exists("main.txt.bat"));
        }

        [Fact]
        public void ListingGapsAreZeroFilledAndOutsideLinesSkipped()
        {
            Helpers.WorkDir();
            File.WriteAllText("a.lst.txt",
                "Disassembly of section .text:\n" +
                "9d000000 <main>:\n" +
                "9d000000:\t11111111 \tnop\n" +
                "9d000004:\t22222222 \tnop\n" +
                "9d00000c:\t33333333 \tnop\n" +
                "9d000010:\t44444444 \tnop\n" +
                "9d000014:\t55555555 \tnop\n" +
                "Disassembly of section .data:\n" +
                "80004ffc:\t66666666 \tnop\n" +
                "Disassembly of section .dinit:\n" +
                "9d001000:\t77777777 \tnop\n");

            UmeHex.create_lst_to_hex("a.lst.txt", "a.hex");

            // The missing word at 9d000008 is filled with zeros and a record holds at most four
            // words; the .data and .dinit lines are skipped.
            string first = "S109D0000000011111111222222220000000033333333";
            string second = "S089D000010004444444455555555";
            Assert.Equal(new[] { first + HexCom.checkSum(first), second + HexCom.checkSum(second) },
                File.ReadAllLines("a.hex"));
        }

        [Fact]
        public void LongListingGapIsWrittenInFourWordRecords()
        {
            Helpers.WorkDir();
            File.WriteAllText("a.lst.txt",
                "Disassembly of section .text:\n" +
                "9d000000:\t11111111 \tnop\n" +
                "\t...\n" +
                "9d000800:\t22222222 \tnop\n");

            UmeHex.create_lst_to_hex("a.lst.txt", "a.hex");

            string[] records = File.ReadAllLines("a.hex");
            string second = "S109D00001000" + new string('0', 32);
            string last = "S049D0008000022222222";
            // The gap from 9d000004 to 9d0007fc is zero-filled: 0x800 bytes make 128 four-word
            // records, plus one record for the word at 9d000800.
            Assert.Equal(129, records.Length);
            Assert.Equal(second + HexCom.checkSum(second), records[1]);
            Assert.Equal(last + HexCom.checkSum(last), records[128]);
        }
    }
}
