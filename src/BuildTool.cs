/*
 * Builds one source file with the xc32 toolchain. It writes a batch file beside the source, runs
 * it through cmd.exe and echoes the output into a TextBox. Do_build picks the batch generator by
 * extension, and that generator sets workingFullDirectory and batchFullPath for the process start
 * that follows. Two reader threads drain standard output and standard error and hand each line to
 * the UI thread; the output thread also watches for the batch's final OK line. On success UmeHex
 * turns the objdump listing a.lst.txt into a .hex file, and checkBuildError later pulls the first
 * line number out of the shown messages.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.Text;
using System.Text.RegularExpressions;

namespace norriFen
{
    public class BuildTool 
    {
        /// <summary>
        /// Every line from the build lands here; Do_build clears it at the start and
        /// checkBuildError reads it back afterwards.
        /// </summary>
        private TextBox textBox_Message;
        /// <summary>
        /// Set by whichever Create_batch method ran last; Do_build uses it, and batchFullPath,
        /// right after.
        /// </summary>
        public string workingFullDirectory;
        public string batchFullPath;
        private Process m_MyProcess;
        private ProcessStartInfo m_MyProcessStartInfo;
        /// <summary>
        /// Entry points made once in the constructor; each Do_build wraps them in fresh Thread
        /// objects, because a started thread cannot be restarted.
        /// </summary>
        private ThreadStart m_RunReadStr;
        private ThreadStart m_RunReadErr;
        /// <summary>
        /// Assigned in Do_build after the process starts and before the threads start; the thread
        /// methods read these fields without checks.
        /// </summary>
        private StreamReader m_StreamReaderStr;
        private StreamReader m_StreamReaderErr;

        /// <summary>
        /// Set by any line on standard error, warnings included; Do_build clears it before each
        /// run.
        /// </summary>
        private bool buildErrFlag;
        /// <summary>
        /// Cleared by Do_build and set by the output thread on a line starting with "OK". The batch
        /// echoes that line only after the compile, assemble and link steps all returned errorlevel
        /// 0.
        /// </summary>
        public bool successFlag = true;

        public BuildTool(TextBox textBox)
        {
            m_RunReadStr = new ThreadStart(run_read_str);
            m_RunReadErr = new ThreadStart(run_read_err);

            textBox_Message = textBox;
        }
        /// <summary>
        /// Control.Invoke needs a delegate; the reader threads use this one so setText runs on the
        /// UI thread that owns the TextBox.
        /// </summary>
        private delegate void delegateSetText(string txt);
        private void setText(String txt)
        {
            // Assigning SelectedText inserts at the caret, replacing any selection, so each call
            // adds one line instead of rewriting Text.
            textBox_Message.SelectedText = txt + "\r\n";
        }
        private void run_read_str()
        {
            string strInfo;
            // ReadLine returns null once the process closes its output, which ends the thread.
            while ((strInfo=m_StreamReaderStr.ReadLine()) != null)
            {
                if (strInfo.StartsWith("OK"))
                {
                    successFlag = true;
                }
                // Invoke blocks until the UI thread runs setText, which is why Do_build keeps
                // pumping messages while it waits.
                textBox_Message.Invoke(new delegateSetText(setText), new object[] {strInfo});
            }
         }
        private void run_read_err()
        {
            string s;
            while ((s = m_StreamReaderErr.ReadLine()) != null)
            {
                textBox_Message.Invoke(new delegateSetText(setText), new object[] {s});
                buildErrFlag = true;
            }
        }

        public void Create_batch_S(string srcFullPath,string sdkpath)
        {
            FileInfo  fi = new FileInfo(srcFullPath);
            DirectoryInfo di = fi.Directory;
            // The batch path is the full source path plus ".bat", e.g. C:\work\start.S gives
            // C:\work\start.S.bat.
            FileInfo bi = new FileInfo(srcFullPath + ".bat");
            workingFullDirectory = di.FullName;
            batchFullPath = bi.FullName;

            using (StreamWriter sw = new StreamWriter(batchFullPath, false, Encoding.GetEncoding(932)))
            {
                // The first batch line is the drive root, such as "C:", which switches drives
                // before the cd, since cd alone does not change the current drive.
                sw.WriteLine(di.Root.ToString().TrimEnd('\\'));
                sw.WriteLine("cd \"" + workingFullDirectory + "\"");
                // Prepending the SDK bin folder lets the xc32 tools be called by bare name.
                String s = @"set PATH="+sdkpath+"\\bin;%PATH%";
                sw.WriteLine(s);
                // Earlier outputs are deleted first, so files left after a failed step cannot be
                // taken for this run's results.
                sw.WriteLine("if exist a.s   del a.s");
                sw.WriteLine("if exist a.lst del a.lst");
                sw.WriteLine("if exist a.o   del a.o");
                sw.WriteLine("if exist a.elf del a.elf");
                sw.WriteLine("if exist a.lst.txt del a.lst.txt");
                s = "xc32-gcc \"" + fi.Name + "\"";
                // The compiler's standard output is redirected into a.s, the file the assembler
                // step reads.
                s += @" -S -mprocessor=32MX270F256B -I""./include"">a.s";
                sw.WriteLine(s);
                // Each checked step jumps past "echo OK" on a nonzero errorlevel; the objdump step
                // is not checked.
                sw.WriteLine("if  %errorlevel% neq 0 goto L_END");
                s = @"xc32-as.exe -aml=""a.lst"" a.s -o a.o -I""./include""";
                sw.WriteLine(s);
                sw.WriteLine("if  %errorlevel% neq 0 goto L_END");
                s = @"xc32-ld.exe a.o -V -o a.elf -mprocessor=32MX270F256B -L """+sdkpath+@"\pic32mx\lib\proc\32MX270F256B""";
                sw.WriteLine(s);
                sw.WriteLine("if  %errorlevel% neq 0 goto L_END");
                s = @"xc32-objdump  -S a.elf>a.lst.txt";
                sw.WriteLine(s);
                sw.WriteLine("echo OK");
                sw.WriteLine(":L_END");
            }
        }

        public void Create_batch_C(string srcFullPath,string sdkpath)
        {
            FileInfo  fi = new FileInfo(srcFullPath);
            // With -S and no -o, gcc names its output after the source, e.g. main.c gives main.s,
            // which is why the assembler step uses this name.
            String fileName =Path.GetFileNameWithoutExtension(srcFullPath);
            DirectoryInfo di = fi.Directory;
            FileInfo bi = new FileInfo(srcFullPath + ".bat");
            workingFullDirectory = di.FullName;
            batchFullPath = bi.FullName;
            // Only a linker script with exactly this name in the source folder is picked up, and
            // it is passed to the linker only when present.
            FileInfo linkerScript = new FileInfo(workingFullDirectory + @"\mylinkerscript.ld");

            using (StreamWriter sw = new StreamWriter(batchFullPath, false, Encoding.GetEncoding(932)))
            {
                sw.WriteLine(di.Root.ToString().TrimEnd('\\'));
                sw.WriteLine("cd \"" + workingFullDirectory + "\"");
                String s = @"set PATH="+sdkpath+"\\bin;%PATH%";
                sw.WriteLine(s);
                sw.WriteLine("if exist a.lst del a.lst");
                sw.WriteLine("if exist a.o   del a.o");
                sw.WriteLine("if exist a.elf del a.elf");
                sw.WriteLine("if exist a.lst.txt del a.lst.txt");
                
                s = "xc32-gcc -G0 -g -mprocessor=32MX270F256B -O0 -falign-functions -mno-mips16 -falign-labels -S -I\"./include\" ";
                s += "\"" + fi.Name + "\"";
                sw.WriteLine(s);
                sw.WriteLine("if  %errorlevel% neq 0 goto L_END");
                s = @"xc32-as.exe -achmls=""a.lst"" -o a.o -I""./include"" """ + fileName+@".s""";
                sw.WriteLine(s);
                sw.WriteLine("if  %errorlevel% neq 0 goto L_END");
                s = @"xc32-ld.exe a.o";
                s += " -V -o a.elf -mprocessor=32MX270F256B";

                // These three -L folders are where -lc, -lm, -lpic32 and -lgcc are searched.
                s += " -L \"" + sdkpath+ @"\pic32mx\lib\proc\32MX270F256B";
                s += "\" -L \"" + sdkpath+ @"\lib\gcc\pic32mx\4.8.3";
                s += "\" -L \"" + sdkpath+ @"\pic32mx\lib";
                s += "\" -lc";
                s += " -lm";
                s += " -lpic32";
                s += " -lgcc";
                s += " -Map a.map";
                if (linkerScript.Exists)
                {
                    s += " --script ./mylinkerscript.ld";
                }
                sw.WriteLine(s);
                sw.WriteLine("if  %errorlevel% neq 0 goto L_END");
                s = @"xc32-objdump -D a.elf>a.lst.txt";
                sw.WriteLine(s);
                sw.WriteLine("echo OK");
                sw.WriteLine(":L_END");
            }
            Console.WriteLine(workingFullDirectory);
        }

        public bool Do_build(string srcPath,string sdkpath)
        {
            // Cleared first, so an unsupported extension or a failed run never leaves an earlier
            // success standing.
            successFlag = false;
            // The extension tests are case-sensitive: only ".S" in capitals gets the assembler
            // batch, ".c" and ".cpp" get the C batch, and anything else returns false without
            // running.
            if (srcPath.EndsWith(".S"))
            {
                Create_batch_S(srcPath,sdkpath);
            }
            else if (srcPath.EndsWith(".c")||srcPath.EndsWith(".cpp"))
            {
                Create_batch_C(srcPath,sdkpath);
            }
            else
            {
                return false;
            }
            textBox_Message.Text = "";
            // cmd /c strips the first and last quote when the command begins with one, so the
            // doubled quotes leave the batch path quoted for paths with spaces.
            string cmd = "/c \"\"" + batchFullPath + "\"\"";

            buildErrFlag = false;
            m_MyProcessStartInfo = new ProcessStartInfo();
            m_MyProcessStartInfo .WorkingDirectory = workingFullDirectory;
            m_MyProcessStartInfo .FileName = @"cmd.exe";
            // Redirecting the output streams requires UseShellExecute to be false.
            m_MyProcessStartInfo .UseShellExecute = false;
            m_MyProcessStartInfo .CreateNoWindow = true;
            m_MyProcessStartInfo .RedirectStandardOutput = true;
            m_MyProcessStartInfo .RedirectStandardError = true;
            m_MyProcessStartInfo .Arguments = cmd;
            textBox_Message.Text = "";
            string s = workingFullDirectory + "の"+ batchFullPath   + "のファイルを実行します" + "\r\n";
            textBox_Message.SelectedText = s + "\r\n";
            m_MyProcess = new Process();
            m_MyProcess.StartInfo = m_MyProcessStartInfo;
            try
            {
                m_MyProcess.Start();
                Thread strdRead = new Thread(m_RunReadStr);
                Thread errRead = new Thread(m_RunReadErr); 
                // The readers must be assigned before the threads start, since the thread methods
                // use these fields directly.
                m_StreamReaderStr = m_MyProcess.StandardOutput;
                m_StreamReaderErr = m_MyProcess.StandardError;
                strdRead.Start();
                errRead.Start();
                // DoEvents keeps the UI thread serving the readers' Invoke calls; a plain wait
                // here would stall them on their first line.
                while (! m_MyProcess.HasExited)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                m_MyProcess.Close();
                // The process has exited, but output may still be unread, so this waits until both
                // threads have reached the end of their streams.
                while (strdRead.IsAlive||errRead.IsAlive)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                // "Build successful" needs both no stderr line and no case-sensitive "error"
                // substring anywhere in the box.
                if (!buildErrFlag)
                {
                        if (textBox_Message.Text.IndexOf("error")==-1)
                    {
                        textBox_Message.SelectedText = "Build successful\r\n";
                    }
                }
                // The listing is read as a.lst.txt from the source's folder, and the hex goes
                // beside the source, e.g. main.c gives main.c.hex.
                if (successFlag)
                {
                    UmeHex.create_lst_to_hex(Path.GetDirectoryName(srcPath) +@"\a.lst.txt", srcPath + ".hex");
                }
            }
            catch (Exception e)
            {
                // Any exception is shown in the box and reported as false.
                textBox_Message.SelectedText = e.ToString();
                return false;
            }
            // True means only that the batch ran; the build result is in successFlag.
            return true;
        }
        
        public int checkBuildError()
        {
            string s = textBox_Message.Text;
            // The first ":digits:" run is taken as the error position: "main.c:42: error" selects
            // ":42:" and returns 42. With no match the result is -1.
            MatchCollection ms = Regex.Matches(s, ":[0-9]+:");
            if (ms.Count>0)
            {
                Match m = ms[0];
                int start = m.Index;
                string errmsg = m.Value;
                textBox_Message.SelectionStart = start;
                textBox_Message.SelectionLength = errmsg.Length;
                return int.Parse(errmsg.Substring(1, errmsg.Length - 2));

            }
            return -1;
        }
    }
}
