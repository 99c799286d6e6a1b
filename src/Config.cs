/*
 * Keeps application settings as string pairs read from appconf.txt in the current directory, one
 * key=value per line, and writes them back in the same form when the instance is finalized. The
 * constructor stores itself in the static My and makes sure root_directory names an existing
 * folder, falling back to the current directory. setComboBox keeps a ToolStripComboBox as a
 * most-recent-first list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace norriFen
{
    public class Config
    {
        public const string root_directory = "root_directory";
        public const string sdk_path = "sdk_path";
        public static Config My;
        public string get(string key)
        {
            // A missing key yields an empty string rather than an exception.
            if (dic.ContainsKey(key))
            {
                return dic[key];
            }
            return "";
        }
        public void put(string key,string val)
        {
            // Adds or overwrites, so a key repeated in the file keeps its last value.
            dic[key] = val;
        }

        private Dictionary<string, string> dic = new Dictionary<string, string>();
        
        private string filename = "appconf.txt";
        public  Config()
        {
            My=this;
            string path = Directory.GetCurrentDirectory() + @"\" + filename;
            try
            {
                using (StreamReader sr = new StreamReader(path))
                {
                    String line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // A line with no '=' or with more than one is skipped, so values cannot
                        // contain '='.
                        string[] ss = line.Split('=');
                        if (ss.Length != 2){
                            Console.WriteLine(filename + " Format error:" + line);
                            continue;
                        }
                        put(ss[0], ss[1]);
                        Console.WriteLine(string.Format("{0}={1}",ss[0],ss[1]));
                    }
                }
            }
            catch (Exception e)
            {
                // A missing or unreadable file leaves the dictionary empty; the root_directory
                // default below still applies.
                Console.WriteLine(e.Message);
            }
            if (!dic.ContainsKey(root_directory))
            {
                dic[root_directory] = Directory.GetCurrentDirectory();
            }
            else
            {
                path = dic[root_directory];
                DirectoryInfo di = new DirectoryInfo(path);
                if (!di.Exists)
                {
                    dic[root_directory] = Directory.GetCurrentDirectory();
                }
            }
        }
        ~Config()
        {
            // Writes to the current directory as it is at finalization, one key=value line per
            // entry, matching what the constructor reads.
            using (StreamWriter sw = new StreamWriter(Directory.GetCurrentDirectory() + @"\" + filename))
            {
                foreach (string key in dic.Keys)
                {
                    sw.WriteLine(string.Format("{0}={1}",key,dic[key]));
                }
            }
        }
        static public void setComboBox(ToolStripComboBox cbox)
        {
            String val = cbox.Text;
            if (val == "")
            {
                return;
            }
            if (cbox.Items.Count == 0)
            {
                cbox.Items.Add(val);
                return;
            }
            // Items a, b, c with text c become c, a, b; text a, already first, changes nothing;
            // new text d gives d, a, b, c.
            int index = cbox.Items.IndexOf(val);
            if (index == 0)
            {
                return;
            }
            if (index != -1)
            {
                cbox.Items.RemoveAt(index);
            }
            cbox.Items.Insert(0, val);
            cbox.Text = val;
        }
    }
}
