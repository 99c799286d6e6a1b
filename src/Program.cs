using System;
using System.Windows.Forms;

namespace norriFen
{
    static class Program
    {
        /// <summary>
        /// WinForms needs a single-threaded apartment for dialogs and the clipboard.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // This must run before any window is created.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new NorriFenForm());
        }
    }
}
