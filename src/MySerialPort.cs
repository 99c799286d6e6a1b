/*
 * Wraps a SerialPort set to 8 data bits, no parity and one stop bit, and reads it on its own
 * thread. That thread gathers bytes into LF-terminated lines and raises DataReceived with each
 * one. StartComPort opens the port and starts the thread, and Stop closes and disposes it. While
 * the plotting form has an ADC buffer, each byte is offered to it first. The line that follows an
 * ADC start keyword picks text or binary mode and gives the buffer size. Any read error or
 * end-of-data result tears the port down and clears HexCom.mySerialPort when that reference points
 * to this instance.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

namespace norriFen
{
    public class MySerialPort
    {
        private SerialPort myPort;  // Serial Port

        //RS232C Speed
        public static int com_rate;// 通信速度	

        private Thread receiveThread = null;

        /// <summary>
        /// Receives a fresh array for each completed line, so each raised event gets its own copy
        /// of the bytes.
        /// </summary>
        private byte[] eventRecBuffer;

        public string myPortName ="";
        public MySerialPort()
        {

        }


        /// <summary>
        /// Closes the port if the object is collected while still holding it.
        /// </summary>
        ~MySerialPort()
        {
            Stop();
        }


        //COMポートXX ドロップアウトの一覧
        static public List<string> getComList()
        {
            // The dictionary drops any repeated names returned by GetPortNames, keeping first-seen
            // order.
            List<string> comList = new List<string>();
            Dictionary<string, string> comDic = new Dictionary<string, string>();

            foreach (string comPortName in SerialPort.GetPortNames())
            {
                if (!comDic.ContainsKey(comPortName))
                {
                    comList.Add(comPortName);
                    comDic.Add(comPortName, comPortName);
                }
            }
            return comList;
        }

        //PortがOpenしているか？
        public bool isOpen()
        {
            if (myPort == null) return false;

            return myPort.IsOpen;
        }

        public void StartComPort(string comPort)    //start serial port was selected
        {
            try
            {
                // The rate comes from the form's rate combo box text; a non-numeric value throws
                // FormatException, which the catch below rewraps with the port name.
                com_rate = int.Parse(HexCom.mainForm.toolStripComboBox_USB_Rate.Text);

                myPort = new SerialPort(comPort, com_rate, Parity.None, 8, StopBits.One);
                myPort.Open();      //Serial Portを開く

                myPortName = comPort;
                //受信スレッドを起動する
                receiveThread = new Thread(ReceiveData);
                receiveThread.Start();
            }
            catch (Exception ex)
            {
                // On any failure the port reference is cleared and a new exception is thrown whose
                // message starts with the port name in brackets, so callers see which port failed.
                myPort = null;  //受信スレッドを作成時に例外が出たMySserialPortをNULLにする

                throw new Exception("【"+comPort+"】"  + ex.Message);
            }
        }
        /// <summary>
        /// シリアルポートのストップ
        /// </summary>
        public void Stop()
        {
            // Close and Dispose are tried separately so a failure in Close still lets Dispose run,
            // and both swallow exceptions; a second call does nothing because myPort is null after
            // the first.
            if (myPort != null)
            {
                try
                {
                    if (myPort.IsOpen)
                    {
                        myPort.Close();     //Serial Portを閉じる
                    }
                }
                catch (Exception e) { }

                try
                {
                    myPort.Dispose();
                }
                catch (Exception e) {; }

                myPort = null;
                myPortName = "";
            }
        }



        //シリアルキュートで受信したデータをデータ受信イベント（delegate）に引き渡す
        public void DataReceived_thread()
        {
            // Raises the event on the calling thread with the last stored line.
            DataReceived(eventRecBuffer);
        }

        //データ受信処理スレッド
        public void ReceiveData()
        {
            // Lines longer than this buffer are split by the overflow branch below.
            byte[] buffThread = new byte[4096];
            int counter = 0;

            bool receiveDone = false;
            bool bufferOverFlag = false;
            int byteData = -1;
            // Runs until receiveThread is cleared or the port goes away; after an error, Stop sets
            // myPort to null and the check below ends the loop.
            while (receiveThread != null)
            {
                if ((myPort == null) || (!myPort.IsOpen)) break;

                try
                {
                    while (true)
                    {
                        // A -1 result is handled like an LF: the partial line is delivered and
                        // then turned into a TimeoutException.
                        byteData = myPort.ReadByte();

                        //ＡＤＣのデータ処理
                        if (byteData != -1 && UmePlotForm.adc_datas != null && UmePlotForm.setADC_data(byteData))
                        {
                            // Once setADC_data accepts a byte in binary mode, it is consumed here
                            // and never reaches the line buffer; in text mode it also goes into
                            // the line.
                            if (UmePlotForm.TextMode == false) continue;                    //バイナリモードなら処理継続
                        }

                        //受信完了
                        if (byteData == 10 || byteData == -1)   //LFまたは受信データ無しのとき
                        {
                            // A CR just before the LF is dropped, so "OK\r\n" is delivered as the
                            // two bytes "OK".
                            if (counter > 0)
                            {
                                if (buffThread[counter - 1] == 13)
                                {
                                    counter--;
                                }
                            }

                            //ADC受信処理が始まらなかったとき
                            if (UmePlotForm.adc_start_flag == true)
                            {
                                // The line after an ADC start keyword holds the buffer size in
                                // hex, with an optional T prefix for text mode. "T1F4" gives
                                // TextMode true and 0x1F4 = 500 shorts, while "100" gives binary
                                // mode and 256. Non-hex text makes Convert.ToInt32 throw, which
                                // the catch below turns into a port reset.
                                UmePlotForm.adc_start_flag = false; //処理が始まるのでflagは落とす

                                //ADCデータのサイズを取得
                                string asciiByte = ""; // ASCII buffのサイズ取得用
                                UmePlotForm.TextMode = buffThread[0] == 'T';
                                for (int i = UmePlotForm.TextMode ? 1 : 0; i < counter; i++)
                                {
                                    asciiByte += ((char)buffThread[i]).ToString();      //文字列だけコピー
                                }
                                //受信用ADCバッファのサイズ決定
                                UmePlotForm.adc_datas = new short[Convert.ToInt32(asciiByte, 16)];

                            }

                            eventRecBuffer = new byte[counter];
                            Array.Copy(buffThread, eventRecBuffer, eventRecBuffer.Length);  //bufferの中て'Lf'まで受信したのでcopy

                            receiveDone = true;
                            break;
                        }
                        //受信タイムアウトと同じ処理のデータ受信バッファが一杯になって強制出力したとき
                        else if (counter >= buffThread.Length)   //規定バイト数を受信していた場合、強制処理終了
                        {
                            eventRecBuffer = new byte[counter];
                            Array.Copy(buffThread, eventRecBuffer, eventRecBuffer.Length);  //bufferの中て'Lf'まで受信したのでcopy

                            receiveDone = true;

                            //スレッド内からUIラベルの変更
                            HexCom.mainForm.Invoke(new MethodInvoker(delegate
                                    {
                                        HexCom.mainForm.clearListUpCOM();
                                        HexCom.mainForm.print_message("USB受信バッファが一杯なの強制出力！");
                                    }));
                            bufferOverFlag = true;
                            break;
                        }
                        buffThread[counter++] = (byte)byteData;

                    }
                    //受信完了した時
                    if (receiveDone)
                    {
                        // DataReceived is raised on this receive thread, not the UI thread, so
                        // handlers must move UI work to the UI thread themselves;
                        // HexCom.dataReceived does this through its queue.
                        receiveDone = false;
                        //受信完了イベント
                        DataReceived(eventRecBuffer);//受信したデータをイベント（delegte）に渡す

                        //受信完了後の初期化処理
                        //UMEframの仕様っぽい
                        counter = 0;
                        // counter restarts at 0; after an overflow, the pending byte becomes index
                        // 0 of the next line.
                        if (bufferOverFlag)
                        {
                            buffThread[counter++] = (byte)byteData;
                            bufferOverFlag = false;
                        }
                    }
                    //受信タイムアウトの時（the operation is not completed before the time-out period ends）
                    if (byteData == -1)
                    {
                        // Turns the end-of-data result into an exception so that the catch below
                        // resets the port.
                        throw (new TimeoutException());
                    }
                }
                catch (Exception e)
                {
                    // The UI notice is wrapped because Invoke can throw, for example when the
                    // form's handle is gone. The port is then closed and, if HexCom still points
                    // at this instance, the shared reference is cleared so that the senders stop
                    // using it.
                    try
                    {
                        //スレッド内からUIラベルの変更
                        HexCom.mainForm.Invoke(new MethodInvoker(delegate
                                {
                                    HexCom.mainForm.clearListUpCOM();
                                    HexCom.mainForm.print_message("受信スレッド内通信エラーでシリアルポートを初期化しました");
                                }));
                    }
                    catch (Exception ex) { }
                    Stop();
                    myPortName = "";
                    if (HexCom.mySerialPort == this)
                    {
                        HexCom.mySerialPort.Stop();
                        HexCom.mySerialPort = null;
                    }
                }
            }
            // Marks the thread as finished once the loop exits.
            receiveThread = null;

        }

        //春パケットの送信(LFEnd)
        public void SendDataCRLF(byte[] buffer)
        {
            try
            {
                // Writes the packet, then CR LF as a second write; on failure the user is told to
                // reconnect and the exception is rethrown to the caller.
                int len = buffer.Length;
                myPort.Write(buffer, 0, len);
                byte[] c = { 0x0d, 0x0a };
                myPort.Write(c, 0, 2);
            }
            catch (Exception ex)
            {
                MessageBox.Show("USBを接続し直して、再接続すてください。USB送信エラー例外：" + ex.Message);
                throw;
            }

        }

        public void SendDataCRLF2(byte[] buffer)
        {


            // Sends one byte at a time with a 10 ms pause after each, then CR LF; unlike
            // SendDataCRLF, errors are shown but not rethrown.
            try
            {
                int len = buffer.Length;
                for (int i = 0; i < len; i++)
                {
                    myPort.Write(buffer, i, 1);
                    Thread.Sleep(10);
                }
                byte[] c = { 0x0d, 0x0a };
                myPort.Write(c, 0, 2);
            }
            catch (Exception ex)
            {
                MessageBox.Show("USBを接続し直して、再接続すてください。USB送信エラー例外：" + ex.Message);
            }

        }



        //シリアルポートからの受信イベント デリゲート
        public delegate void DataReceivedHandler(byte[] data);

        //シリアルポートからの受信完了イベント
        public event DataReceivedHandler DataReceived;
    }
}
