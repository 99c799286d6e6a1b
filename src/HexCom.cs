/*
 * Turns each received serial line into a string and, on three ADC start keywords, switches the
 * plotting form into ADC mode. Each line is then queued for a single background task, which echoes
 * it to the console, to an optional log writer and to the main form's communication text box.
 * Outgoing text commands end in a two-digit hex checksum and go out through the shared
 * MySerialPort, which appends CR LF; whole hex files are sent line by line the same way.
 * mySerialPort and mainForm are static and must be set before dataReceived or the send methods
 * run; dataReceived starts the consumer task the first time it is needed.
 */
using System;
using System.IO;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace norriFen
{
    /// <summary>
    ///  Com関係制御のクラス
    /// </summary>
    public class HexCom
    {
        /// <summary>
        /// Holds the consumer task while it runs; dataReceived starts a new one only when this is
        /// null, and the consumer sets it back to null when its loop ends.
        /// </summary>
        static Task task = null;      //19/02/10 表示スレッドが取りこぼす事があったのでQueueに保存ための.net 4.0 Taskを作成。
        public static StreamWriter streamWriter = null;     // 通信ログファイル格納

        /// <summary>
        /// Bound given to the BlockingCollection, so adding waits once this many lines are queued
        /// and not yet shown.
        /// </summary>
        private static int MAX_QUE = 65535;     //データQueueのMAX量
        //受信テータキュー
        private static BlockingCollection<string> queue = new BlockingCollection<string>(MAX_QUE);


        /// <summary>
        /// .net 4.0 受信Queueを監視してデータを取りこぼさない様に表示する
        /// </summary>
        public static void SetRecDataWithQueTaskRun()
        {
            // GetConsumingEnumerable blocks while the queue is empty and yields each line once, in
            // arrival order; the loop ends only if the collection is marked complete for adding.
            foreach (var sv in queue.GetConsumingEnumerable())
            {
                Console.Write(sv + "\n");
                if(streamWriter!=null)
                {
                    streamWriter.WriteLine(sv);
                }
                //コントロールのスレッド外から操作があったら呼ばれる delegateでスレッド安全に関数を実行する。
                mainForm.Invoke(new MethodInvoker(delegate
                {
                    mainForm.textBoxCommunication.AppendText(sv + "\r\n");
                    //20190709 変更、現状のタブがテキスト表示じゃないときは、切り替える。
                    if(mainForm.tabControl_UnderTAB.SelectedTab != mainForm.tabControl_UnderTAB.TabPages[1])
                    {
                        mainForm.tabControl_UnderTAB.SelectedTab = mainForm.tabControl_UnderTAB.TabPages[1];
                        mainForm.tabControl_UnderTAB.TabPages[1].Select();
                    }
                }));
            }

            task = null;
        }


        public static MySerialPort mySerialPort;
        public static NorriFenForm mainForm;

        /// <summary>
        /// Maps each byte to the char with the same code, so bytes 0 to 255 become U+0000 to U+00FF
        /// with no decoding; an empty array gives an empty string.
        /// </summary>
        static public string get_string(byte[] data)
        {
            string strMessage = "";
            foreach (byte byteData in data)
            {
                strMessage += ((char)byteData).ToString();
            }
            return strMessage;
        }


        static public void dataReceived(byte[] data )
        {
            string strMessage = get_string(data);

            //20190617 プログラムの通信からOnOFFしたときのリアルタイムモードの切り替え
            if (strMessage == "ADC_START")
            {
                // Matching is on the whole line, exactly. The plain keyword sets channel bits 3
                // (both channels); the 0 and 1 suffixes set 1 or 2. The receive thread sees
                // adc_start_flag on the next completed line and uses that line to size the ADC
                // buffer.
                UmePlotForm.adc_start_flag = true;
                UmePlotForm.out_channel_bits = 3;
            }
            else if (strMessage == "ADC_START0")
            {
                UmePlotForm.adc_start_flag = true;
                UmePlotForm.out_channel_bits = 1;
            }
            else if (strMessage == "ADC_START1")
            {
                UmePlotForm.adc_start_flag = true;
                UmePlotForm.out_channel_bits = 2;
            }

            // A timeout of -1 makes TryAdd wait without limit for room in the bounded queue, so a
            // full queue holds up this receive thread until the consumer catches up.
            if (!queue.TryAdd(strMessage, -1) || queue.Count > MAX_QUE)
            {
                //受信バッファが溢れた時
                mainForm.print_message("受信スレッド内　Queue記憶数：" + queue.Count);
            }
            // The consumer is started on the first received line; later lines are only queued,
            // since the running task picks them up.
            if (task == null)
            {
                task = Task.Run(() =>
                {
                    SetRecDataWithQueTaskRun();
                });
            }
        }
        /// <summary>
        ///  チェックサムの計算
        /// </summary>
        /// <param name="s">文字コード</param>
        /// <returns>計算されたCheckSum</returns>
        static public string checkSum(string s)
        {
            // Adds the character codes of s, keeps the low byte and takes 256 minus it, so all
            // codes plus the checksum sum to 0 modulo 256. For "AB" the sum is 65+66=131, and
            // 256-131=125 gives "7D". A low byte of 0 gives 256, whose masked nibbles print as
            // "00".
            char[] cks = { '0', '0' };
            int ck = 0;
            for (int i = 0; i < s.Length; i++)
            {
                ck += s[i];
            }
            ck &= 0xff;
            ck = 256 - ck;
            int nibble = (ck & 0xf0) >> 4;
            cks[0] = nibble < 10 ? (char)(nibble + '0') : (char)(nibble - 10 + 'A');
            nibble = (ck & 0xf);
            cks[1] = nibble < 10 ? (char)(nibble + '0') : (char)(nibble - 10 + 'A');
            return cks[0].ToString() + cks[1].ToString();
        }

        /// <summary>
        /// Skips index 0 as a leading marker, reads the rest as pairs of upper-case hex digits,
        /// sums the byte values and returns the same two-digit complement as checkSum. For ":0102"
        /// the bytes 1 and 2 sum to 3, and 256-3=253 gives "FD".
        /// </summary>
        static private string checkSum2(string s)
        {
            char[] cks = { '0', '0' };
            int ck = 0;
            for (int i = 1; i < s.Length; i++)
            {
                int big;
                int small;
                big=(s[i] < 'A') ? s[i] - '0' : s[i] - 'A' + 10;
                // The index advances here and again in the loop header, so each pass consumes two
                // characters.
                i++;
                small=(s[i] < 'A') ? s[i] - '0' : s[i] - 'A' + 10;
                int num = (big << 4) + small;
                ck += num;
            }
            ck &= 0xff;
            ck = 256 - ck;
            int nibble = (ck & 0xf0) >> 4;
            cks[0] = nibble < 10 ? (char)(nibble + '0') : (char)(nibble - 10 + 'A');
            nibble = (ck & 0xf);
            cks[1] = nibble < 10 ? (char)(nibble + '0') : (char)(nibble - 10 + 'A');
            return cks[0].ToString() + cks[1].ToString();
        }



        //uMeHoexファイルをSerialPortにパケット送信
        public static void send_umeHex(string hexFullPath)
        {
            //HEX file を読んでUmeDriveに送る
            StreamReader sr = new StreamReader(hexFullPath);

            // Peek returns -1 at end of stream, so every line is trimmed and sent as one ASCII
            // packet; sending stops early if the shared port reference has been cleared, as the
            // receive thread does after an error.
            while (sr.Peek() != -1)
            {
                string buff = sr.ReadLine().Trim();

                byte[] buffer = Encoding.ASCII.GetBytes(buff);// ".\r\n"

                if (mySerialPort == null) break;
                mySerialPort.SendDataCRLF(buffer);
            }
            sr.Close();
        }

        //メモリの内容を取得要求する指令送信
        public static void send_GetUmeHex(uint start_addr, ushort size)
        {

            //書き込みデータ送信
            string cmd_fl = string.Format("{0,8:X8}", start_addr);
            // {0,2:X2} pads to at least two hex digits; a size above 0xFF gives more digits and
            // lengthens the command. Example: address 0x1000 and size 16 build "G100000100000",
            // whose character codes sum to 649, low byte 137, and 256-137=119 appends "77".
            string value_fl = string.Format("{0,2:X2}", size);
            string command = "G" + value_fl + cmd_fl + "00";
            command = command + checkSum(command);

            if (mySerialPort != null && mySerialPort.isOpen())
            {
                byte[] buffer = Encoding.ASCII.GetBytes(command);// ".\r\n"

                mySerialPort.SendDataCRLF(buffer);
            }
        }


        public static void send_JUMP_command(uint start_addr)
        {

            //書き込みデータ送信
            string cmd_fl = string.Format("{0,8:X8}", start_addr);
            // Layout is "R", a fixed "00" field, the eight-digit address, "00" and the checksum;
            // the command is echoed to the console and the message box even when the port is
            // closed.
            string command = "R00" + cmd_fl + "00";
            command = command + checkSum(command);
            Console.WriteLine(command);
            NorriFenForm.My.textBoxMessage.Text += "Excecute Command【"+ command +"】\r\n";
            if (mySerialPort != null && mySerialPort.isOpen())
            {
                byte[] buffer = Encoding.ASCII.GetBytes(command);// ".\r\n"

                mySerialPort.SendDataCRLF(buffer);
            }

        }




        /// <summary>
        /// Prints to the console the checksum that checkSum2 computes for a fixed upper-cased
        /// record.
        /// </summary>
        public static void test1()
        {
            string s;
            s = ":1022340000FF083488BF013C106128AC0100082469";
            Console.WriteLine(checkSum2(s.ToUpper()));
        }

    }

}
