/*
 * Binds to a text box, sets a change flag on every text change, and saves or loads the box's text
 * as code page 932 (Shift_JIS) bytes at m_CurrentFilePath, clearing the flag after each. It also
 * reads and toggles the rich edit dual-font language option with EM_GETLANGOPTIONS and
 * EM_SETLANGOPTIONS, either for any given control or for the bound one.
 */
using System;
using System.Text;

using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;

namespace norriFen
{
    public class TextBaseCtrl
    {
        /// <summary>
        /// The rich edit language-option bit that the getters test and the setters change; both
        /// message codes are offsets from WM_USER.
        /// </summary>
        const uint IMF_DUALFONT = 0x80;
        const uint WM_USER = 0x400;
        const uint EM_SETLANGOPTIONS = (WM_USER + 120);
        const uint EM_GETLANGOPTIONS = (WM_USER + 121);

        [DllImport("user32.dll", EntryPoint = "SendMessageA")]
        private static extern uint SendMessage(
            IntPtr hWnd,
            uint wMsg,
            uint wParam,
            uint lParam
        );

        /// <summary>
        /// テキストコントロールボックスのコンストラクタ
        /// </summary>
        /// <param name="textCtrl"></param>
        public TextBaseCtrl(TextBoxBase textCtrl)
        {
            text = textCtrl;
            // Every change, including those made by LoadFile, sets m_changeFlag; LoadFile and
            // SaveFile clear it afterwards.
            text.TextChanged += new EventHandler(richTextBox1_TextChanged);
        }

        //テキストボックスのタイプを保持
        public TextBoxBase text = null;
        public void SaveFile()
        {
            // An empty path throws here, whereas LoadFile returns quietly; File.Create replaces
            // any existing file.
            if (m_CurrentFilePath == "")
            {
                throw new Exception("保存ファイル名が設定されていません。");
            }
            byte[] byteDataText = System.Text.Encoding.GetEncoding(932).GetBytes(text.Text);
            //以下の２文は、StreamWriterと交換で使える（ファイルのクリエイト）
            using (FileStream fs = System.IO.File.Create(m_CurrentFilePath))
            {
                fs.Write(byteDataText, 0, byteDataText.Length);
                // The flag is cleared only after the write succeeds, so an exception leaves it
                // set.
                m_changeFlag = false;
            }
        }
        /// <summary>
        /// ファイルを読み込んでテキストボックスにセットする
        /// </summary>
        public void LoadFile()
        {
            if (m_CurrentFilePath == "")
            {
                return;
            }
            FileInfo fi = new FileInfo(m_CurrentFilePath);
            byte[] data = new byte[fi.Length];
            using (FileStream fs = System.IO.File.OpenRead(m_CurrentFilePath))
            {
                // The buffer is sized from the file length taken before opening, and the bytes are
                // then decoded from code page 932.
                fs.Read(data, 0, (int)fi.Length);

            }
            string tmp_s = System.Text.Encoding.GetEncoding(932).GetString(data, 0, (int)fi.Length);

            ((RichTextBox)text).SelectionFont = font;

            // The font goes to the selection and the control before any text does; the text is
            // inserted as SelectedText into an emptied box so it takes that font, and the cast
            // above requires the bound control to be a RichTextBox.
            text.Font = font;
            {
                text.Text = "";
                text.SelectedText = tmp_s;
            }

            // Emptying and inserting text both fire TextChanged, so the flag is reset after them.
            m_changeFlag = false;
        }

        //テキスト変更フラグ（変更されたら他処理させてきれいにこのフラグを元に戻す）
        public bool m_changeFlag = false;
        public string m_CurrentFilePath = "";

        //フォント情報
        public System.Drawing.Font font = new System.Drawing.Font("ＭＳ ゴシック", 11.5f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)128));

        /// <summary>
        /// テキスト変更コールバック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void richTextBox1_TextChanged(object sender, EventArgs e)
        {
            m_changeFlag = true;
        }


        /// <summary>
        /// Asks the control for its current language options and reports whether the dual-font bit
        /// is set; reading Handle creates the window handle if it does not exist yet.
        /// </summary>
        public static bool isDualFont(TextBoxBase txt)
        {
            uint val = SendMessage(txt.Handle, EM_GETLANGOPTIONS, 0, 0);

            return ((val & IMF_DUALFONT) > 0);
        }
        /// <summary>
        /// Reads, changes and writes back the options, so only the dual-font bit changes and the
        /// other bits stay as they were.
        /// </summary>
        public static void isDualFont(TextBoxBase txt, bool val)
        {
            uint nVal = SendMessage(txt.Handle, EM_GETLANGOPTIONS, 0, 0);

            if (val)
            {
                nVal |= IMF_DUALFONT;
            }
            else
            {
                nVal &= (~IMF_DUALFONT);
            }
            SendMessage(txt.Handle, EM_SETLANGOPTIONS, 0, nVal);
        }

        /// <summary>
        /// RichTextBoxのDualFontプロパティの設定
        /// </summary>
        public bool DualFont
        {
            get
            {
                // Same read and bit test as the static overloads, applied to the bound control.
                uint nVal = SendMessage(text.Handle, EM_GETLANGOPTIONS, 0, 0);
                return ((nVal & IMF_DUALFONT) > 0);
            }
            set
            {
                uint nVal = SendMessage(text.Handle, EM_GETLANGOPTIONS, 0, 0);

                if (value)
                {
                    nVal |= IMF_DUALFONT;
                }
                else
                {
                    nVal &= (~IMF_DUALFONT);
                }
                SendMessage(text.Handle, EM_SETLANGOPTIONS, 0, nVal);
            }
        }


    }
}
