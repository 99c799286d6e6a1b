using System;
using System.IO;
using System.Windows.Forms;

namespace norriFen
{
    public partial class NorriFenForm : Form
    {
        /// <summary>
        /// Set in the constructor, so it refers to the most recently created form.
        /// </summary>
        public static NorriFenForm My;
        public UmePlotForm formUmePlot = null;
        internal TextBaseCtrl textBaseCtrl;
        private BuildTool buildTool;

        public NorriFenForm()
        {
            InitializeComponent();
            My = this;
            // HexCom and My are both set before any other setup, so the form is reachable from the
            // moment the config and editor are created.
            HexCom.mainForm = this;
            // The instance is not kept here; every later read goes through Config.My.
            new Config();
            textBaseCtrl = new TextBaseCtrl(richTextBox1);
            // Brings the toggle in line with the editor's stored setting, since CheckOnClick alone
            // would start it unchecked.
            toolStripButton_DualFont.Checked = textBaseCtrl.DualFont;
            buildTool = new BuildTool(textBoxMessage);
        }

        private void toolStripButton_Open_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.InitialDirectory = Config.My.get(Config.root_directory);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                openFile(dialog.FileName);
            }
        }

        internal void openFile(string path)
        {
            textBaseCtrl.m_CurrentFilePath = path;
            textBaseCtrl.LoadFile();
            Text = "norriFen " + path;
            // Remembers the folder so the next open or save dialog starts there.
            Config.My.put(Config.root_directory, Path.GetDirectoryName(path));
        }

        private void toolStripButton_Save_Click(object sender, EventArgs e)
        {
            try
            {
                textBaseCtrl.SaveFile();
            }
            catch (Exception ex)
            {
                print_message(ex.Message);
            }
        }

        private void toolStripButton_DualFont_Click(object sender, EventArgs e)
        {
            // CheckOnClick has already flipped Checked by the time Click is raised, so this reads
            // the new state.
            textBaseCtrl.DualFont = toolStripButton_DualFont.Checked;
        }

        private void toolStripButton_Build_Click(object sender, EventArgs e)
        {
            // Unsaved edits are written first so the build sees the editor's text; if saving fails
            // the message is printed and the build still runs on the file on disk.
            if (textBaseCtrl.m_changeFlag)
            {
                toolStripButton_Save_Click(sender, e);
            }
            // Tab 0 is the Message tab, where the build output goes.
            tabControl_UnderTAB.SelectedTab = tabControl_UnderTAB.TabPages[0];
            string srcPath = textBaseCtrl.m_CurrentFilePath;
            if (!buildTool.Do_build(srcPath, Config.My.get(Config.sdk_path)))
            {
                print_message("【" + srcPath + "】 .S, .c, .cppのファイルではありません。");
                return;
            }
            // The line is 1-based and 0 or less means no error line was found;
            // GetFirstCharIndexFromLine is 0-based, so an error at main.c:3 puts the caret at line
            // index 2.
            int line = buildTool.checkBuildError();
            if (line > 0)
            {
                richTextBox1.SelectionStart = richTextBox1.GetFirstCharIndexFromLine(line - 1);
                richTextBox1.SelectionLength = 0;
                richTextBox1.ScrollToCaret();
                richTextBox1.Focus();
            }
        }

        //COMポートの一覧をドロップダウンに表示する
        private void toolStripComboBox_COM_DropDown(object sender, EventArgs e)
        {
            // Rebuilt on every drop-down so ports plugged in after start-up appear.
            toolStripComboBox_COM.Items.Clear();
            toolStripComboBox_COM.Items.AddRange(MySerialPort.getComList().ToArray());
        }

        private void toolStripButton_Connect_Click(object sender, EventArgs e)
        {
            // Any open port is closed first, so reconnecting never leaves two ports open.
            toolStripButton_Disconnect_Click(sender, e);
            MySerialPort port = new MySerialPort();
            port.DataReceived += HexCom.dataReceived;
            try
            {
                port.StartComPort(toolStripComboBox_COM.Text);
                // Published only after a successful start; on failure HexCom.mySerialPort stays
                // null.
                HexCom.mySerialPort = port;
            }
            catch (Exception ex)
            {
                print_message(ex.Message);
            }
        }

        private void toolStripButton_Disconnect_Click(object sender, EventArgs e)
        {
            if (HexCom.mySerialPort != null)
            {
                HexCom.mySerialPort.Stop();
                HexCom.mySerialPort = null;
            }
        }

        private void NorriFenForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            toolStripButton_Disconnect_Click(sender, e);
        }

        //通信ログファイルの開始と終了
        private void toolStripButton_Log_Click(object sender, EventArgs e)
        {
            // A non-null writer means logging is on, so the button toggles it.
            if (HexCom.streamWriter != null)
            {
                stopLog();
                return;
            }
            string path = askSaveFileName("");
            if (path != null)
            {
                startLog(path);
            }
        }

        //保存ファイル名をroot_directoryから選ぶ。キャンセルのときはnull
        private string askSaveFileName(string filter)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.InitialDirectory = Config.My.get(Config.root_directory);
            dialog.Filter = filter;
            return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
        }

        internal void startLog(string path)
        {
            HexCom.streamWriter = new StreamWriter(path);
            toolStripButton_Log.Checked = true;
        }

        internal void stopLog()
        {
            StreamWriter writer = HexCom.streamWriter;
            // The shared field is cleared before Close, so later readers get null rather than a
            // closed writer.
            HexCom.streamWriter = null;
            writer.Close();
            toolStripButton_Log.Checked = false;
        }

        private void toolStripButton_Write_Click(object sender, EventArgs e)
        {
            try
            {
                // The hex file sits beside the source with ".hex" appended, e.g. main.S.hex.
                HexCom.send_umeHex(textBaseCtrl.m_CurrentFilePath + ".hex");
            }
            catch (Exception ex)
            {
                print_message(ex.Message);
            }
        }

        private void toolStripButton_Run_Click(object sender, EventArgs e)
        {
            try
            {
                Config.setComboBox(toolStripComboBox_Address);
                // The address is hex text; a parse error or overflow is caught and printed.
                HexCom.send_JUMP_command(Convert.ToUInt32(toolStripComboBox_Address.Text, 16));
            }
            catch (Exception ex)
            {
                print_message(ex.Message);
            }
        }

        private void toolStripButton_Read_Click(object sender, EventArgs e)
        {
            try
            {
                Config.setComboBox(toolStripComboBox_Address);
                HexCom.send_GetUmeHex(Convert.ToUInt32(toolStripComboBox_Address.Text, 16),
                    Convert.ToUInt16(toolStripTextBox_Size.Text, 16));
            }
            catch (Exception ex)
            {
                print_message(ex.Message);
            }
        }

        private void toolStripButton_Plot_Click(object sender, EventArgs e)
        {
            // The field goes back to null when the plot window closes, so a later click makes a
            // new window.
            if (formUmePlot == null)
            {
                formUmePlot = new UmePlotForm(this);
                formUmePlot.Show();
            }
            else
            {
                formUmePlot.Activate();
            }
        }

        //ADCデータのCSVとWAVEファイルへの記録の開始と終了
        private void toolStripButton_Record_Click(object sender, EventArgs e)
        {
            if (UmePlotForm.streamCSVWriter != null)
            {
                stopRecord();
                return;
            }
            string path = askSaveFileName("CSV|*.csv");
            if (path != null)
            {
                startRecord(path);
            }
        }

        internal void startRecord(string path)
        {
            // The wave file and count are ready before the CSV writer is set, because a non-null
            // writer means recording is on.
            Wave.Open(Path.ChangeExtension(path, ".wav"));
            UmePlotForm.dataCount = 0;
            UmePlotForm.streamCSVWriter = new StreamWriter(path);
            toolStripButton_Record.Checked = true;
        }

        internal void stopRecord()
        {
            StreamWriter writer = UmePlotForm.streamCSVWriter;
            UmePlotForm.streamCSVWriter = null;
            writer.Close();
            Wave.Close();
            toolStripButton_Record.Checked = false;
        }

        public void print_message(string message)
        {
            textBoxMessage.AppendText(message + "\r\n");
        }

        //COMポートの一覧をクリアする
        public void clearListUpCOM()
        {
            toolStripComboBox_COM.Items.Clear();
            // Clears the text too, so a stale port name is not left behind.
            toolStripComboBox_COM.Text = "";
        }
    }
}
