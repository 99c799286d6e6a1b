/*
 * Collects ADC samples that arrive one received byte at a time and plots them in a window. A
 * receiver arms a capture by assigning adc_datas, then feeds each byte to setADC_data, which in
 * TextMode hands it to setADC_data_ascii. Each completed sample is stored at idx_set, and also
 * sent to CSV and Wave output when streamCSVWriter is set. When the array is full it becomes the
 * open form's draw_datas and is drawn if visible, and adc_datas returns to null so further bytes
 * are ignored. DoubleBuffer renders an off-screen drawing onto pictureBox1, and a 20 ms timer
 * keeps the picture redrawn.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace norriFen
{
    public partial class UmePlotForm : Form
    {
        static public bool adc_start_flag = false;

        /// <summary>
        /// The form made by the NorriFenForm constructor; the static receive methods reach the
        /// window through it.
        /// </summary>
        static UmePlotForm My;
        /// <summary>
        /// Next write position in adc_datas; reset to 0 when a capture completes.
        /// </summary>
        static public int idx_set = 0;
        private NorriFenForm norriFenForm;
        private DoubleBuffer myDoubleBuffer;
        private System.Windows.Forms.Timer timer;
        /// <summary>
        /// Null means no capture is armed; the receive methods then drop the byte and return true.
        /// </summary>
        static public short[] adc_datas;
        /// <summary>
        /// 3 means two interleaved channels, even indexes one and odd the other; any other value
        /// plots a single channel.
        /// </summary>
        static public int  out_channel_bits = 3;
        static public bool TextMode=false;
        static private char[] tmp_char=new char[4];
        static private short[] tmp_byte=new short[2];
        /// <summary>
        /// Counts the bytes or characters of the sample being assembled; both receive modes share
        /// it.
        /// </summary>
        static private int tmp_cnt=0;
        private short[] draw_datas;
        static public StreamWriter streamCSVWriter = null;
        static public int dataCount = 0;
        static public string writeCSVstring = "";
        public UmePlotForm()
        {
            InitializeComponent();
        }

        public UmePlotForm(NorriFenForm form)
        {
            InitializeComponent();
            norriFenForm = form;
             My = this;
            timer = new System.Windows.Forms.Timer();
            // Every 20 ms the form is invalidated, which runs OnPaint and so plot.
            timer.Interval = 20;
            timer.Tick += new System.EventHandler(this.timer_Tick);
            timer.Enabled = true;
        }
        
        static private void csv_file_output(short data)
        {
            if (streamCSVWriter == null)
            {
                return;
            }
            dataCount++;
            // Each sample goes to Wave.WriteData with a channel count of 2 when out_channel_bits
            // is 3, else 1.
            Wave.WriteData(data,out_channel_bits==3 ? 2 : 1);
            if (out_channel_bits==3)
            {
                // Row number for interleaved pairs: dataCount 1 and 2 give row 1, and 3 and 4 give
                // row 2. An odd count starts "row,first," and the even one completes and writes
                // it, e.g. "1,100,200".
                int cnt = (dataCount - 1) / 2 + 1;
                if (dataCount % 2 == 1)
                {
                    writeCSVstring = string.Format("{0},{1},", cnt, data);
                }
                else
                {
                    writeCSVstring += data + "\r\n";
                    streamCSVWriter.Write(writeCSVstring);
                    
                }
            }
            else
            {
                // One row per sample, e.g. a fifth sample of 300 writes "5,300".
                writeCSVstring = string.Format("{0},{1}\r\n",dataCount , data);
                streamCSVWriter.Write(writeCSVstring);
            }
        }

        static public bool setADC_data_ascii(int code)
        {
            if (adc_datas == null)
            {
                return true;
            }
            // CR and LF between samples are skipped and do not count toward the four characters.
            if (code == 13 || code == 10)
            {
                return true;
            }
            tmp_char[tmp_cnt++] = (char) code;
            if (tmp_cnt>=4)
            {
                tmp_cnt = 0;
                string s = new string(tmp_char);
               // Four hex digits form one sample, e.g. "03FF" gives 1023, while "FFFF" gives
               // 65535, which the short cast turns into -1.
               adc_datas[idx_set++] = (short)Convert.ToInt32(s,16);
                    
                csv_file_output((short)Convert.ToInt32(s, 16));
                if (idx_set >= adc_datas.Length)
                {
                    if (My!=null)
                    {
                        My.draw_datas = adc_datas;
                        if (My.Visible)
                        {
                            My.plot();
                        }
                    }
                    adc_datas = null;
                    idx_set = 0;

                    // False tells the caller the capture is complete; true means more data is
                    // expected or no capture is armed.
                    return false;
                }
            }
            return true;
        }
        static public bool setADC_data(int code)
        {
            if (TextMode)
            {
                return setADC_data_ascii(code);
            }
            if (adc_datas == null)
            {
                return true;
            }
            
                tmp_byte[tmp_cnt++] = (short)code;
                if (tmp_cnt>=2)
                {
                    tmp_cnt = 0;
                    // Two bytes per sample, low byte first: 0x34 then 0x12 give 0x1234, which is
                    // 4660.
                    int tmp = tmp_byte[0] + (tmp_byte[1] << 8);

                    adc_datas[idx_set++] = (short)tmp;
                    csv_file_output((short)tmp);

                    if (idx_set >= adc_datas.Length)
                    {
                        if (My!=null)
                        {
                            My.draw_datas = adc_datas;
                            if (My.Visible)
                            {
                                My.plot();
                            }
                        }
                        adc_datas = null;
                        idx_set = 0;
                        return false;
                    }
                }
            return true;
        }
        public void  plot()
        {
            try
            {
                // Invoke runs the drawing on the form's own thread, whichever thread calls plot.
                // Any exception is caught and dropped, so a failed redraw does not reach the
                // caller.
                Invoke((MethodInvoker)(() =>
                {
                    if (out_channel_bits == 3)
                    {
                        plot2();
                    }
                    else
                    {
                        // out_channel_bits 1 draws the green trace moved into the upper half; any
                        // other single-channel value draws the red trace unmoved.
                        plot1(out_channel_bits == 1 ? 0 : 1);
                    }
                }));
            }
            catch (Exception )
            {
            }
        }

        public void plot2()
        {
            int w = pictureBox1.Width;
            int h = pictureBox1.Height;
            // Nothing is drawn before the buffer exists, since it is made on Load, or with fewer
            // than two samples.
            if (myDoubleBuffer == null || draw_datas == null || draw_datas.Length < 2)
            {
                return;
            }
            Graphics g = myDoubleBuffer.Graphics;
            Pen aPen = Pens.Red;
            Pen bPen = Pens.Green;
            Pen zeroPen = Pens.Blue;
            try
            {
                {
                    
                    g.Clear(pictureBox1.BackColor);
                    g.DrawLine(zeroPen, 0, h / 2, w, h / 2);

                    // x spreads all samples across the width, and y maps 1024 counts to half the
                    // height measured up from the bottom: with h of 400, a value of 512 lies at y
                    // 300.
                    float dspx = 1f * w / draw_datas.Length;
                    float dspy = (1f*h/ 2)/1024f;

                    float zero = h / 2f;
                    float x1 =0*dspx,y10 = h- (draw_datas[0])*dspy,y20=h-(draw_datas[1])*dspy;
                    float x2, y11, y21;
                    // Samples are taken in pairs: even indexes draw the red trace, moved up by
                    // half the height, and odd ones the green trace, unmoved.
                    for (int i = 2; i < draw_datas.Length; i+=2)
                    {
                        x2 = i * dspx;
                        y11 = h - (draw_datas[i ]) * dspy;
                        y21 = h - (draw_datas[i + 1]) * dspy;
                        g.DrawLine(aPen, x1, y10-zero, x2, y11-zero);
                        g.DrawLine(bPen, x1, y20, x2, y21);
                        x1 = x2;
                        y10 = y11;
                        y20 = y21;
                    }
                    // Copies the finished frame from the buffer onto the picture box.
                    myDoubleBuffer.Refresh();
                }
                    
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        //ADCの結果を表示します。
        // adcNo=1: CADC0 赤
        // adcNo=0: CADC1　緑
        public void plot1(int adcNo)
        {
            int w = pictureBox1.Width;
            int h = pictureBox1.Height;
            if (myDoubleBuffer == null || draw_datas == null || draw_datas.Length < 2)
            {
                return;
            }
            Graphics g = myDoubleBuffer.Graphics;
            Pen aPen = adcNo == 1 ? Pens.Red : Pens.Green;
            Pen zeroPen = Pens.Blue;
            try
            {
                {

                    g.Clear(pictureBox1.BackColor);
                    g.DrawLine(zeroPen, 0, h / 2, w, h / 2);

                    float dspx = 1f * w / draw_datas.Length;
                    float dspy = (1f * h / 2) / 1024f;

                    float zero = h / 2f;
                    float x1 = 0 * dspx, y10 = h - (draw_datas[0]) * dspy;
                    float x2, y11;
                    // Only adcNo 0 is moved up by half the height; for values 0 to 1024, adcNo 1
                    // stays in the lower half.
                    zero = adcNo == 0 ? zero : 0f;
                    for (int i = 1; i < draw_datas.Length; i++)
                    {
                        x2 = i * dspx;
                        y11 = h - (draw_datas[i]) * dspy;
                        g.DrawLine(aPen, x1, y10 - zero, x2, y11 - zero);
                        x1 = x2;
                        y10 = y11;
                    }
                    myDoubleBuffer.Refresh();
                }

            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        private void timer_Tick(object sender, System.EventArgs e)
        {
            Invalidate();
        }

        // 自動再描画の指示
        protected override void OnPaint(PaintEventArgs e)
        {
            plot();
        }


        private void UmePlotForm_Load(object sender, EventArgs e)
        {
            // The buffer can only be made once the picture box exists; until then plot does
            // nothing.
            myDoubleBuffer = new DoubleBuffer(pictureBox1);
        }

        private void pictureBox1_Resize(object sender, EventArgs e)
        {
            if (myDoubleBuffer != null)
            {
                // The buffer is sized to the picture box when allocated, so a resize replaces it
                // and redraws.
                myDoubleBuffer.Dispose();
            }
            myDoubleBuffer = new DoubleBuffer(pictureBox1);
            plot();
        }

        private void UmePlotForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Also clears the main form's formUmePlot reference to this window.
            myDoubleBuffer.Dispose();
            timer.Dispose();
            norriFenForm.formUmePlot = null;
        }
    }
    
    class DoubleBuffer : IDisposable
    {
        private BufferedGraphics myBuffer;
        private Graphics myGraphics;
        private Control _Control;
        public DoubleBuffer(Control control)
        {
            _Control = control;
            // Runs while myBuffer is still null, so it only removes a Paint handler that is not
            // yet attached.
            Dispose();
            BufferedGraphicsContext context = BufferedGraphicsManager.Current;
            myGraphics = control.CreateGraphics();
            // The buffer matches the control's DisplayRectangle at this moment, which is why a
            // resize needs a new DoubleBuffer.
            myBuffer = context.Allocate(myGraphics, control.DisplayRectangle);
            // Each repaint of the control renders the buffer again, so the last drawing survives
            // being covered.
            _Control.Paint+=new PaintEventHandler(Paint);
        }
        void Paint(object sender, PaintEventArgs e)
        {
            Refresh();
        }
        ~DoubleBuffer()
        {
            Dispose();
        }
        #region IDisposable メンバ
        public void Dispose()
        {
            if (myBuffer != null)
            {
                myBuffer.Dispose();
                myBuffer = null;
                myGraphics.Dispose();
            }
            // Removing a newly made delegate works because delegates compare equal by target and
            // method, so this detaches the handler the constructor added.
            _Control.Paint-=new PaintEventHandler(Paint);
        }
        #endregion

        // bufferに描かれた図形をコントロールに描く
        public void Refresh()
        {
            if (myBuffer != null)
            {
                myBuffer.Render();
            }
        }

        // bufferのGraphicsを返す
        public Graphics Graphics
        {
            get
            {
                return myBuffer.Graphics;
            }
        }
    }
}
