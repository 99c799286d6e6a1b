namespace norriFen
{
    partial class NorriFenForm
    {
        private System.ComponentModel.IContainer components = null;
        internal System.Windows.Forms.ToolStrip toolStrip1;
        internal System.Windows.Forms.ToolStripButton toolStripButton_Open;
        internal System.Windows.Forms.ToolStripButton toolStripButton_Save;
        internal System.Windows.Forms.ToolStripButton toolStripButton_DualFont;
        internal System.Windows.Forms.ToolStripButton toolStripButton_Build;
        internal System.Windows.Forms.ToolStripComboBox toolStripComboBox_COM;
        internal System.Windows.Forms.ToolStripComboBox toolStripComboBox_USB_Rate;
        internal System.Windows.Forms.ToolStripButton toolStripButton_Connect;
        internal System.Windows.Forms.ToolStripButton toolStripButton_Disconnect;
        internal System.Windows.Forms.ToolStripButton toolStripButton_Log;
        internal System.Windows.Forms.ToolStripButton toolStripButton_Write;
        internal System.Windows.Forms.ToolStripComboBox toolStripComboBox_Address;
        internal System.Windows.Forms.ToolStripTextBox toolStripTextBox_Size;
        internal System.Windows.Forms.ToolStripButton toolStripButton_Run;
        internal System.Windows.Forms.ToolStripButton toolStripButton_Read;
        internal System.Windows.Forms.ToolStripButton toolStripButton_Plot;
        internal System.Windows.Forms.ToolStripButton toolStripButton_Record;
        internal System.Windows.Forms.RichTextBox richTextBox1;
        internal System.Windows.Forms.TabControl tabControl_UnderTAB;
        private System.Windows.Forms.TabPage tabPage_Message;
        private System.Windows.Forms.TabPage tabPage_Communication;
        internal System.Windows.Forms.TextBox textBoxMessage;
        internal System.Windows.Forms.TextBox textBoxCommunication;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton_Open = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_Save = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_DualFont = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_Build = new System.Windows.Forms.ToolStripButton();
            this.toolStripComboBox_COM = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripComboBox_USB_Rate = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripButton_Connect = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_Disconnect = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_Log = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_Write = new System.Windows.Forms.ToolStripButton();
            this.toolStripComboBox_Address = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripTextBox_Size = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripButton_Run = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_Read = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_Plot = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_Record = new System.Windows.Forms.ToolStripButton();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.tabControl_UnderTAB = new System.Windows.Forms.TabControl();
            this.tabPage_Message = new System.Windows.Forms.TabPage();
            this.textBoxMessage = new System.Windows.Forms.TextBox();
            this.tabPage_Communication = new System.Windows.Forms.TabPage();
            this.textBoxCommunication = new System.Windows.Forms.TextBox();
            this.toolStrip1.SuspendLayout();
            this.tabControl_UnderTAB.SuspendLayout();
            this.tabPage_Message.SuspendLayout();
            this.tabPage_Communication.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton_Open,
            this.toolStripButton_Save,
            this.toolStripButton_DualFont,
            this.toolStripButton_Build,
            this.toolStripComboBox_COM,
            this.toolStripComboBox_USB_Rate,
            this.toolStripButton_Connect,
            this.toolStripButton_Disconnect,
            this.toolStripButton_Log,
            this.toolStripButton_Write,
            this.toolStripComboBox_Address,
            this.toolStripTextBox_Size,
            this.toolStripButton_Run,
            this.toolStripButton_Read,
            this.toolStripButton_Plot,
            this.toolStripButton_Record});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1100, 25);
            this.toolStrip1.TabIndex = 0;
            // 
            // toolStripButton_Open
            // 
            this.toolStripButton_Open.Name = "toolStripButton_Open";
            this.toolStripButton_Open.Text = "Open";
            this.toolStripButton_Open.Click += new System.EventHandler(this.toolStripButton_Open_Click);
            // 
            // toolStripButton_Save
            // 
            this.toolStripButton_Save.Name = "toolStripButton_Save";
            this.toolStripButton_Save.Text = "Save";
            this.toolStripButton_Save.Click += new System.EventHandler(this.toolStripButton_Save_Click);
            // 
            // toolStripButton_DualFont
            // 
            this.toolStripButton_DualFont.CheckOnClick = true;
            this.toolStripButton_DualFont.Name = "toolStripButton_DualFont";
            this.toolStripButton_DualFont.Text = "DualFont";
            this.toolStripButton_DualFont.Click += new System.EventHandler(this.toolStripButton_DualFont_Click);
            // 
            // toolStripButton_Build
            // 
            this.toolStripButton_Build.Name = "toolStripButton_Build";
            this.toolStripButton_Build.Text = "Build";
            this.toolStripButton_Build.Click += new System.EventHandler(this.toolStripButton_Build_Click);
            // 
            // toolStripComboBox_COM
            // 
            this.toolStripComboBox_COM.Name = "toolStripComboBox_COM";
            this.toolStripComboBox_COM.Size = new System.Drawing.Size(120, 25);
            this.toolStripComboBox_COM.DropDown += new System.EventHandler(this.toolStripComboBox_COM_DropDown);
            // 
            // toolStripComboBox_USB_Rate
            // 
            this.toolStripComboBox_USB_Rate.Items.AddRange(new object[] {
            "9600",
            "19200",
            "38400",
            "57600",
            "115200",
            "230400",
            "460800",
            "921600"});
            this.toolStripComboBox_USB_Rate.Name = "toolStripComboBox_USB_Rate";
            this.toolStripComboBox_USB_Rate.Size = new System.Drawing.Size(75, 25);
            this.toolStripComboBox_USB_Rate.Text = "115200";
            // 
            // toolStripButton_Connect
            // 
            this.toolStripButton_Connect.Name = "toolStripButton_Connect";
            this.toolStripButton_Connect.Text = "Connect";
            this.toolStripButton_Connect.Click += new System.EventHandler(this.toolStripButton_Connect_Click);
            // 
            // toolStripButton_Disconnect
            // 
            this.toolStripButton_Disconnect.Name = "toolStripButton_Disconnect";
            this.toolStripButton_Disconnect.Text = "Disconnect";
            this.toolStripButton_Disconnect.Click += new System.EventHandler(this.toolStripButton_Disconnect_Click);
            // 
            // toolStripButton_Log
            // 
            this.toolStripButton_Log.Name = "toolStripButton_Log";
            this.toolStripButton_Log.Text = "Log";
            this.toolStripButton_Log.Click += new System.EventHandler(this.toolStripButton_Log_Click);
            // 
            // toolStripButton_Write
            // 
            this.toolStripButton_Write.Name = "toolStripButton_Write";
            this.toolStripButton_Write.Text = "Write";
            this.toolStripButton_Write.Click += new System.EventHandler(this.toolStripButton_Write_Click);
            // 
            // toolStripComboBox_Address
            // 
            this.toolStripComboBox_Address.Name = "toolStripComboBox_Address";
            this.toolStripComboBox_Address.Size = new System.Drawing.Size(90, 25);
            this.toolStripComboBox_Address.Text = "9D000000";
            // 
            // toolStripTextBox_Size
            // 
            this.toolStripTextBox_Size.Name = "toolStripTextBox_Size";
            this.toolStripTextBox_Size.Size = new System.Drawing.Size(30, 25);
            this.toolStripTextBox_Size.Text = "10";
            // 
            // toolStripButton_Run
            // 
            this.toolStripButton_Run.Name = "toolStripButton_Run";
            this.toolStripButton_Run.Text = "Run";
            this.toolStripButton_Run.Click += new System.EventHandler(this.toolStripButton_Run_Click);
            // 
            // toolStripButton_Read
            // 
            this.toolStripButton_Read.Name = "toolStripButton_Read";
            this.toolStripButton_Read.Text = "Read";
            this.toolStripButton_Read.Click += new System.EventHandler(this.toolStripButton_Read_Click);
            // 
            // toolStripButton_Plot
            // 
            this.toolStripButton_Plot.Name = "toolStripButton_Plot";
            this.toolStripButton_Plot.Text = "Plot";
            this.toolStripButton_Plot.Click += new System.EventHandler(this.toolStripButton_Plot_Click);
            // 
            // toolStripButton_Record
            // 
            this.toolStripButton_Record.Name = "toolStripButton_Record";
            this.toolStripButton_Record.Text = "Record";
            this.toolStripButton_Record.Click += new System.EventHandler(this.toolStripButton_Record_Click);
            // 
            // richTextBox1
            // 
            this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBox1.Location = new System.Drawing.Point(0, 25);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(1100, 455);
            this.richTextBox1.TabIndex = 1;
            this.richTextBox1.Text = "";
            this.richTextBox1.WordWrap = false;
            // 
            // tabControl_UnderTAB
            // 
            this.tabControl_UnderTAB.Controls.Add(this.tabPage_Message);
            this.tabControl_UnderTAB.Controls.Add(this.tabPage_Communication);
            this.tabControl_UnderTAB.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tabControl_UnderTAB.Location = new System.Drawing.Point(0, 480);
            this.tabControl_UnderTAB.Name = "tabControl_UnderTAB";
            this.tabControl_UnderTAB.SelectedIndex = 0;
            this.tabControl_UnderTAB.Size = new System.Drawing.Size(1100, 220);
            this.tabControl_UnderTAB.TabIndex = 2;
            // 
            // tabPage_Message
            // 
            this.tabPage_Message.Controls.Add(this.textBoxMessage);
            this.tabPage_Message.Name = "tabPage_Message";
            this.tabPage_Message.Text = "Message";
            // 
            // textBoxMessage
            // 
            this.textBoxMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxMessage.Multiline = true;
            this.textBoxMessage.Name = "textBoxMessage";
            this.textBoxMessage.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxMessage.WordWrap = false;
            // 
            // tabPage_Communication
            // 
            this.tabPage_Communication.Controls.Add(this.textBoxCommunication);
            this.tabPage_Communication.Name = "tabPage_Communication";
            this.tabPage_Communication.Text = "Communication";
            // 
            // textBoxCommunication
            // 
            this.textBoxCommunication.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxCommunication.Multiline = true;
            this.textBoxCommunication.Name = "textBoxCommunication";
            this.textBoxCommunication.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxCommunication.WordWrap = false;
            // 
            // NorriFenForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1100, 700);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.tabControl_UnderTAB);
            this.Controls.Add(this.toolStrip1);
            this.Name = "NorriFenForm";
            this.Text = "norriFen";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NorriFenForm_FormClosing);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.tabControl_UnderTAB.ResumeLayout(false);
            this.tabPage_Message.ResumeLayout(false);
            this.tabPage_Message.PerformLayout();
            this.tabPage_Communication.ResumeLayout(false);
            this.tabPage_Communication.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
