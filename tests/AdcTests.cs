using System;
using System.IO;
using Xunit;

namespace norriFen.Tests
{
    public class AdcTests
    {
        /// <summary>Reads a wave file's channel count, data size and samples.</summary>
        private static Tuple<short, int, short[]> ReadWave(string path)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                Assert.Equal("RIFF", new string(reader.ReadChars(4)));
                // Checks that the RIFF size was rewritten on close, rather than left at the
                // placeholder.
                Assert.Equal(reader.BaseStream.Length - 8, reader.ReadInt32());
                Assert.Equal("WAVEfmt ", new string(reader.ReadChars(8)));
                reader.ReadInt32();
                Assert.Equal(1, reader.ReadInt16());
                short channels = reader.ReadInt16();
                // Skips the sample rate, byte rate, block align and bits per sample (4+4+2+2
                // bytes).
                reader.ReadBytes(12);
                Assert.Equal("data", new string(reader.ReadChars(4)));
                int size = reader.ReadInt32();
                short[] samples = new short[size / 2];
                for (int i = 0; i < samples.Length; i++)
                {
                    samples[i] = reader.ReadInt16();
                }
                return Tuple.Create(channels, size, samples);
            }
        }

        [Fact]
        public void TextFrameOfTwoChannelsIsRecordedAsCsvAndWave()
        {
            string dir = Helpers.WorkDir();
            using (Board board = new Board(dir))
            {
                NorriFenForm form = SerialTests.Connect(board);
                string csv = Path.Combine(dir, "adc.csv");
                form.startRecord(csv);

                // A T0004 frame carries four hex words, 10 to 13; with two channels they become
                // two CSV rows and 8 bytes of wave data.
                board.Send("ADC_START\r\nT0004\r\n000A000B000C000D\r\n");

                // Waits until the line is shown, so recording stops only after the frame is
                // handled.
                Assert.True(Helpers.WaitFor(() => form.textBoxCommunication.Text.EndsWith("000A000B000C000D\r\n")));
                form.stopRecord();
                Assert.Equal("1,10,11\r\n2,12,13\r\n", File.ReadAllText(csv));
                Tuple<short, int, short[]> wave = ReadWave(Path.Combine(dir, "adc.wav"));
                Assert.Equal(2, wave.Item1);
                Assert.Equal(8, wave.Item2);
                Assert.Equal(new short[] { 10, 11, 12, 13 }, wave.Item3);
                form.Close();
            }
        }

        [Fact]
        public void BinaryFrameOfOneChannelIsRecorded()
        {
            string dir = Helpers.WorkDir();
            using (Board board = new Board(dir))
            {
                NorriFenForm form = SerialTests.Connect(board);
                string csv = Path.Combine(dir, "adc.csv");
                form.startRecord(csv);

                board.Send("ADC_START1\r\n0003\r\n");
                // These are little-endian 16-bit samples: 0x1234=4660, 0x5678=22136 and 1.
                board.Send(new byte[] { 0x34, 0x12, 0x78, 0x56, 0x01, 0x00 });

                // A null adc_datas with three samples counted means the binary frame has been
                // fully consumed.
                Assert.True(Helpers.WaitFor(() => form.textBoxCommunication.Text == "ADC_START1\r\n0003\r\n"
                    && UmePlotForm.dataCount == 3 && UmePlotForm.adc_datas == null));
                form.stopRecord();
                Assert.Equal("1,4660\r\n2,22136\r\n3,1\r\n", File.ReadAllText(csv));
                Tuple<short, int, short[]> wave = ReadWave(Path.Combine(dir, "adc.wav"));
                Assert.Equal(1, wave.Item1);
                Assert.Equal(new short[] { 4660, 22136, 1 }, wave.Item3);
                form.Close();
            }
        }

        [Fact]
        public void PlotWindowOpensOnceAndTakesFrames()
        {
            string dir = Helpers.WorkDir();
            using (Board board = new Board(dir))
            {
                NorriFenForm form = SerialTests.Connect(board);
                form.toolStripButton_Plot.PerformClick();
                UmePlotForm plot = form.formUmePlot;
                Assert.True(plot.Visible);
                // A second click must activate the existing window, not create another.
                form.toolStripButton_Plot.PerformClick();
                Assert.Same(plot, form.formUmePlot);

                board.Send("ADC_START\r\nT0004\r\n0100020003000400\r\n");

                Assert.True(Helpers.WaitFor(() => form.textBoxCommunication.Text.EndsWith("0100020003000400\r\n")));
                Assert.True(HexCom.mySerialPort.isOpen());
                // Receiving a frame while plotting must keep the port open and print no
                // initialisation message.
                Assert.DoesNotContain("初期化しました", form.textBoxMessage.Text);
                plot.Close();
                Assert.Null(form.formUmePlot);
                form.Close();
            }
        }
    }
}
