using System;
using System.IO;
using System.Windows.Forms;

namespace norriFen
{
    public partial class NorriFenForm : Form
    {
        public static NorriFenForm My;
        public UmePlotForm formUmePlot = null;
        internal TextBaseCtrl textBaseCtrl;
        private BuildTool buildTool;

        public NorriFenForm()
        {
            InitializeComponent();
            My = this;
            HexCom.mainForm = this;
            new Config();
            textBaseCtrl = new TextBaseCtrl(richTextBox1);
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
            textBaseCtrl.m_CurentFilePath = path;
            textBaseCtrl.LoadFile();
            Text = "norriFen " + path;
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
            textBaseCtrl.DualFont = toolStripButton_DualFont.Checked;
        }

        private void toolStripButton_Build_Click(object sender, EventArgs e)
        {
            if (textBaseCtrl.m_changeFlag)
            {
                toolStripButton_Save_Click(sender, e);
            }
            tabControl_UnderTAB.SelectedTab = tabControl_UnderTAB.TabPages[0];
            string srcPath = textBaseCtrl.m_CurentFilePath;
            if (!buildTool.Do_build(srcPath, Config.My.get(Config.sdk_path)))
            {
                print_message("【" + srcPath + "】 .S, .c, .cppのファイルではありません。");
                return;
            }
            int line = buildTool.checkBuildError();
            if (line > 0)
            {
                richTextBox1.SelectionStart = richTextBox1.GetFirstCharIndexFromLine(line - 1);
                richTextBox1.SelectionLength = 0;
                richTextBox1.ScrollToCaret();
            }
        }

        public void print_message(string message)
        {
            textBoxMessage.AppendText(message + "\r\n");
        }

        //COMポートの一覧をクリアする
        public void clearListUpCOM()
        {
            toolStripComboBox_COM.Items.Clear();
            toolStripComboBox_COM.Text = "";
        }
    }
}
