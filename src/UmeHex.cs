/*
 * Converts an objdump listing into a hex file of text records. create_lst_to_hex walks the listing
 * line by line, tracks the current section name and gathers words with consecutive addresses into
 * a buffer of up to four. hexWrite writes each group as one record and resets the start address to
 * the sentinel 0xffffffff. A record may only open at an address inside two fixed ranges, and word
 * lines in .dinit sections are ignored.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace norriFen
{
    public class UmeHex
    {
        /// <summary>
        /// Reverses the byte order of the eight-digit hex text, e.g. 0x12345678 becomes "78563412".
        /// </summary>
        private static string getLittleEndianHexString(uint u32)
        {
            String s = string.Format("{0,8:X8}", u32);
            char[] sc = s.ToCharArray();
            return sc[6].ToString() + sc[7] + sc[4] + sc[5] + sc[2] + sc[3] + sc[0] + sc[1];
        }

        private static void hexWrite(StreamWriter sw, ref uint start_addr,uint[] datas,ref int count)
        {
            // A record is "S", the byte count in two hex digits (four per word), the eight-digit
            // start address, "00", the byte-reversed words, then whatever HexCom.checkSum returns
            // for that text. Two words at 0x9D000000 begin "S089D00000000".
            string outStr = "S";
            outStr +=  string.Format("{0,2:X2}",count*4);
            outStr += string.Format("{0,8:X8}",start_addr);
            outStr += "00";
            for (int i = 0; i < count; i++)
            {
                outStr += getLittleEndianHexString(datas[i]);
            }
            outStr += HexCom.checkSum(outStr);
            sw.WriteLine(outStr);
            // The sentinel makes the next stored word open a new record; the gap fill in
            // create_lst_to_hex overrides it to keep filling.
            start_addr = 0xffffffff;
            count = 0;
        }

        public static void create_lst_to_hex( string lstPath, string hexPath)
        {
            // Each pattern is an address, a colon and one to four 8-digit lowercase hex words; a
            // pattern with fewer words also matches longer lines, because its trailing group takes
            // the rest.
            Regex oneWord = new Regex(@"([0-9a-f]{8}):\s+([0-9a-f]{8})\s+(.+)");
            Regex twoWords = new Regex(@"([0-9a-f]{8}):\s+([0-9a-f]{8})\s+([0-9a-f]{8})\s+(.+)");
            Regex threeWords = new Regex(@"([0-9a-f]{8}):\s+([0-9a-f]{8})\s+([0-9a-f]{8})\s+([0-9a-f]{8})\s+(.+)");
            Regex fourWords = new Regex(@"([0-9a-f]{8}):\s+([0-9a-f]{8})\s+([0-9a-f]{8})\s+([0-9a-f]{8})\s+([0-9a-f]{8})\s+(.+)");
            // A line such as "... section NAME:" sets head_type to NAME, from group 3.
            Regex head = new Regex(@"(.+)\s+(.+)\s+section\s+(.+):");
            Regex symbol = new Regex(@"([0-9a-f]{8}) <(.+)>:");

            string head_type = "";

            uint next_addr = 0;
            uint start_addr = 0xffffffff;
            // count never exceeds four, because full buffers are written before each line and
            // inside the gap fill.
            uint [] buf = new uint[256];
            int count = 0;
            StreamReader sr = new StreamReader(lstPath);
            StreamWriter sw = new StreamWriter(hexPath);
            while (sr.Peek() != -1)
            {
                // Flushing before a line is read keeps a record at four words; a gap fill below
                // flushes on its own.
                if (count >= 4)
                {
                    hexWrite(sw, ref start_addr, buf, ref count); 
                }
                string str = sr.ReadLine();
                Match m;
                m = head.Match(str);
                // A section header ends any pending record, so records never span sections.
                if (m != null && m.Success)
                {
                    if (count > 0)
                    {
                        hexWrite(sw, ref start_addr, buf, ref count); 
                    }
                    head_type = m.Groups[3].Value;
                    continue;
                }
                // In .dinit sections symbol and word lines are ignored; only section headers are
                // still acted on.
                if (head_type!=".dinit")
                {
                    m = symbol.Match(str);
                    // A symbol label such as "9d000000 <main>:" closes the pending record, so each
                    // symbol's code starts a record of its own.
                    if (m != null && m.Success)
                    {
                        if (count > 0)
                        {
                            hexWrite(sw, ref start_addr, buf, ref count);
                        }
                        continue;
                    }
                }
                if (head_type != ".dinit")
                {
                    m = oneWord.Match(str);
                    if (m != null && m.Success)
                    {
                        UInt32 line_addr = Convert.ToUInt32(m.Groups[1].Value, 16);
                        Group hex = m.Groups[2];
                        // No record is open. A word opens one only if its address is from
                        // 0x80005000 to 0x80009FC0 inclusive, or from 0x9D000000 up to but not
                        // including 0x9D03F000; other words are dropped.
                        if (start_addr == 0xffffffff)
                        {
                            bool condition = false;
                            if (line_addr >= 0x80005000 && line_addr <= 0x80009FC0)
                            {
                                condition = true;
                            }
                            if (line_addr >= 0x9D000000 && line_addr < 0x9D03F000)
                            {
                                condition = true;
                            }
                            if (condition)
                            {
                                start_addr = next_addr = line_addr;
                                buf[count++] = Convert.ToUInt32(m.Groups[2].Value, 16);
                                // Only when a record opens are the extra words on the same line
                                // taken, each nested match adding one more, up to four.
                                m = twoWords.Match(str);
                                if (m != null && m.Success)
                                {
                                    buf[count++] = Convert.ToUInt32(m.Groups[3].Value, 16);
                                    m = threeWords.Match(str);
                                    if (m != null && m.Success)
                                    {
                                        buf[count++] = Convert.ToUInt32(m.Groups[4].Value, 16);
                                        m = fourWords.Match(str);
                                        if (m != null && m.Success)
                                        {
                                            buf[count++] = Convert.ToUInt32(m.Groups[5].Value, 16);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // next_addr is the address of the last stored word, so the next
                            // contiguous word is at next_addr + 4; words that match neither branch
                            // are dropped.
                            if (next_addr + 4 == line_addr)
                            {
                                next_addr += 4;
                                // Once a record is open, only the first word of each line is
                                // stored; later words on that line are not read.
                                buf[count++] = Convert.ToUInt32(hex.Value, 16);
                            }
                            else if (next_addr < line_addr)
                            {
                                // A forward gap is filled with zero words until the new address,
                                // four words a record; addresses at or behind next_addr are ignored.
                                while (next_addr + 4 < line_addr)
                                {
                                    // Example: next_addr 0x9D000000 and line_addr 0x9D000010 add
                                    // zero words at 0x9D000004, 0x9D000008 and 0x9D00000C, then
                                    // the new word at 0x9D000010.
                                    next_addr += 4;
                                    buf[count++] = 0;
                                    if (count >= 4)
                                    {
                                        hexWrite(sw, ref start_addr, buf, ref count);
                                        // After a flush in the middle of a gap, the next record
                                        // starts at the following word address instead of the
                                        // sentinel, so filling goes on without a range check.
                                        start_addr = next_addr + 4;
                                    }
                                }
                                next_addr = line_addr;
                                buf[count++] = Convert.ToUInt32(hex.Value, 16);
                            }
                        }
                    }
                }
            }
            if (head_type!=".dinit")
            {
                // The last partial record is written here, since no further line triggers a flush.
                if (count > 0)
                {
                    hexWrite(sw, ref start_addr, buf, ref count);
                }
            }
            sr.Close();
            sw.Close();
        }
    }
}
