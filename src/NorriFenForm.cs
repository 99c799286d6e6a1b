using System;
using System.Windows.Forms;

namespace norriFen
{
    public partial class NorriFenForm : Form
    {
        public static NorriFenForm My;
        public UmePlotForm formUmePlot = null;

        public NorriFenForm()
        {
            InitializeComponent();
            My = this;
            HexCom.mainForm = this;
            new Config();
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
