/*
 * Rewrites the partition layout in Unpack/parameter so that userdata gets one of eight preset
 * sizes, chosen by the first command-line argument. Main reads the whole file into memory and
 * copies every line except those containing CMDLINE unchanged. It splits each CMDLINE line on
 * commas, and SpanSpace rebuilds every segment from userdata onward. Each rebuilt segment starts
 * where the previous one ends. The buffered text is then written back over the same file.
 */
using System;
using System.Text;
using System.IO;

namespace PartitionSpan
{
    class Program
    {
        /// <summary>
        /// 修改分割區大小..
        /// 參數, 你想用途程大小
        /// </summary>
        static long[] partition = new long[]{100000, 182000, 202000, 282000, 302000, 382000, 402000, 482000, };
        
        static void Main(string[] args)
        {
            // Only indexes 0 to 7 into the partition table are acted on; any other number does
            // nothing.
            if (int.Parse(args[0]) >= 0 && int.Parse(args[0]) <= 7 )
            {
                #region 讀分割檔

                StreamReader sr = new StreamReader(Path.Combine("Unpack", "parameter"));
                string msg = sr.ReadLine();

                // The first line is copied without being checked for CMDLINE.
                StringBuilder sb = new StringBuilder(msg + "\r\n" );
                while ((msg = sr.ReadLine()) != null)
                {

                    if (msg.IndexOf("CMDLINE") != -1)
                    {
                        string[] text = msg.Split(',');
                        StringBuilder newsb = new StringBuilder(text[0]);
                        bool modified = false;

                        for (int i = 1; i < text.Length; i++)
                        {
                            //判斷是 物件段 或是已被修改過
                            if (text[i].IndexOf("(userdata)") != -1 || modified == true )
                            {
                                // text[i - 1] has already been rewritten, so each new start is
                                // chained from the previous segment's new size and start.
                                text[i] = SpanSpace(int.Parse(args[0]), text[i - 1], text[i]);
                                modified = true;   
                            }
                            newsb.Append("," + text[i]);
                        }

                        sb.Append(newsb.ToString() + "\r\n");
                    }
                    else
                    {
                        sb.Append(msg + "\r\n");
                    }
                    
                }
                sr.Close();
                #endregion


                #region 寫入分割檔

                // The reader is closed before this point, so the file is overwritten with the
                // buffered copy.
                StreamWriter sw = new StreamWriter(Path.Combine("Unpack", "parameter"));
                sw.Write(sb.ToString());
                sw.Close();
                
                #endregion


                Console.WriteLine("Modify by VeldaRel...");
                Console.WriteLine("Create Partition Complete!!!");
            }
        }
        /// <summary>
        /// 重算每個分割區 起始位置和大小  StartLength@0x00000000(userdata)
        /// </summary>
        /// <param name="arg">模式匹配</param>
        /// <param name="previous">上一段</param>
        /// <param name="current">目前段</param>
        /// <returns></returns>
        static string SpanSpace(int arg, string previous, string current)
        {
            #region 計算上段的End
            string[] sizeAndStart = previous.Split('@');
            string[] initial = sizeAndStart[1].Split('(');
            // Both fields are read as hexadecimal; for example, 0x00002000@0x00004000(misc) gives
            // an end of 0x6000.
            long endadd = Convert.ToInt32(sizeAndStart[0].Replace("0x", ""), 16) + Convert.ToInt32(initial[0].Replace("0x", ""), 16);
            #endregion

            //sb = Data 或 User 只加在size上 endadd  其他則只轉調endadd即可.
            string[] category = current.Split('(');
            StringBuilder sb = new StringBuilder();

            if (category[1].IndexOf("userdata") != -1)
            {
                // The table's decimal digits are written unchanged after 0x; for example, entry
                // 182000 becomes 0x00182000.
                sb.Append("0x" + StringHex(partition[arg].ToString()));
            }
            else if ( category[1].IndexOf("user") != -1)
            {
                // Any other name containing "user" gets the size "-".
                sb.Append("-");
            }
            else
            {
                sb.Append(current.Split('@')[0] );
            }

            return sb.ToString() + "@0x" + StringHex(endadd.ToString("X")) + "(" + category[1];
        }
        static string StringHex(string msg)
        {
            //0x05883d80
            string patternHex = "00000000";
            // Left-pads to eight digits, so "5883D80" becomes "05883D80"; an input longer than
            // eight characters makes Substring throw.
            return patternHex.Substring(0, patternHex.Length - msg.Length) + msg;
        }
    }
}
