/*
 * Splits received bytes into a display buffer, where unprintable bytes become <XX> hex codes, and
 * a char buffer for the log file, which keeps every byte unchanged. A carriage return adds CR LF
 * to the display and, per classSet flags, an HH:mm:ss.fff- stamp to either output. logger fills
 * both buffers, writes the file buffer through RecDataLog.LogToFile, then ShowLogger passes the
 * display bytes to the first open form.
 */
using System;
using System.Windows.Forms;

namespace TorneVo
{
    static class loggerView
    {
        public static byte[] BufTextBox = new byte[16384];
        private static char[] BufCharToFile = new char[16384];
        private static int BytesBox = 0;
        private static int cyr_enable;

        public static int logger(byte[] rbuf2, int rcnt2)
        {
            int i;
            int j;
            byte c;
            string tt;
            char[] bt = new char[64];
            byte cyr_start;
            int ll = 0;
            BytesBox = 0;
            cyr_enable = 1;
            // cyr_enable is always set to 1 just above, so bytes 128 to 0xBF count as unprintable
            // and 0xC0 to 0xFF pass through.
            if (cyr_enable != 0)
                cyr_start = 0xBF;
            else
                cyr_start = 0xFF;
            for (i = 0; i < rcnt2; i++)
            {
                c = rbuf2[i];
                if ((c < 32) || ((c > 127) && (c <= cyr_start)))
                {//неопознаный символ
                    // The raw byte goes to the file buffer even when the display shows it as a
                    // code.
                    BufCharToFile[ll++] = (char)c;
                    if (c == 0x0D)
                    {
                        BufTextBox[BytesBox++] = 13;
                        BufTextBox[BytesBox++] = 10;
                        if ((classSet.TimeView != 0) || classSet.TimeToFile != 0)
                        {
                            tt = DateTime.Now.ToString("HH:mm:ss.fff");
                            bt = tt.ToCharArray();
                            j = System.Text.Encoding.UTF8.GetByteCount(tt);
                            if (classSet.TimeView != 0)
                            {
                                for (int k = 0; k < j; k++) BufTextBox[BytesBox++] = (byte)bt[k];
                                BufTextBox[BytesBox++] = 0x2D;
                            }
                            if (classSet.TimeToFile != 0)
                            {
                                for (int k = 0; k < j; k++) BufCharToFile[ll++] = bt[k];
                                BufCharToFile[ll++] = '-';
                            }

                        }
                    }
                    if (classSet.UnPrint != 0)
                    {
                        BufTextBox[BytesBox++] = 0x3C;
                        // Each nibble becomes an uppercase hex digit: 0x1B gives 1 (1+0x30) and B
                        // (11+0x37), so the display shows <1B>.
                        if ((c >> 4) > 9) BufTextBox[BytesBox++] = (byte)((c >> 4) + 0x37);
                        else BufTextBox[BytesBox++] = (byte)((c >> 4) + 0x30);
                        if ((c & 0x0F) > 9) BufTextBox[BytesBox++] = (byte)((c & 0x0F) + 0x37);
                        else BufTextBox[BytesBox++] = (byte)((c & 0x0F) + 0x30);
                        BufTextBox[BytesBox++] = 0x3E;
                    }
                }
                else
                {
                    BufTextBox[BytesBox++] = c;
                    BufCharToFile[ll++] = (char)c;
                }
            }
            // Both buffers are static and rewritten from index zero on each call, so only the
            // first ll and BytesBox entries are valid.
            RecDataLog.LogToFile(BufCharToFile, ll);
            ShowLogger(BufTextBox, BytesBox);
            return BytesBox;
        }

        private static void ShowLogger(byte[] BufTextBox, int BytesBox)
        {
            // Display is skipped only while conn.WaitAnswer is nonzero and LogView is off.
            if (conn.WaitAnswer == 0 || classSet.LogView != 0)
            {
                (Application.OpenForms[0] as Form1).AddTextBox(BufTextBox, BytesBox);
            }
        }
    }
}
