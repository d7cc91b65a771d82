/*
 * Turns a block of received bytes into two outputs: a byte buffer for the on-screen log and a char
 * buffer written to file through RecDataLog.LogToFile. In hex mode (Connection.isHex8), each byte
 * is shown via TextConverter.byte2HexStr while the raw byte goes to the file. Otherwise printable
 * bytes pass through to both outputs, CR or 0x14 starts a new line with an optional timestamp, and
 * other control bytes can be shown as <HH>. The finished display buffer then goes to LogViewEvent
 * subscribers. Both buffers are static and shared, and their counters restart at zero on every
 * call.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace TorneVo
{
    static class LoggerView
    {
        /// <summary>
        /// Receives the display buffer and the count of valid bytes at its start.
        /// </summary>
        public delegate void LogViewEventHandler(byte[] b, int len);
        public static LogViewEventHandler LogViewEvent;
        
        /// <summary>
        /// Holds 16384 bytes; one call's output must fit, including timestamps and the four-byte
        /// &lt;HH&gt; forms.
        /// </summary>
        public static byte[] BufTextBox = new byte[1024 * 16];
        private static int BytesBox;
        private static int cyr_enable = 0;
        private static char[] BufCharToFile = new char[1024 * 16];

        public static int logger(byte[] rbuf2, int rcnt2) {
            int i, j;
            byte by;
            string ss;
            char[] sss = new char[64];
            int len;
            byte firstbyte = 0x80;

            BytesBox = 0;
            int logcnt = 0;
            // With cyr_enable at 1, firstbyte is 0xBF. Bytes 0x80 to 0xBF are then handled as
            // control bytes, while 0xC0 to 0xFF pass through as text.
            cyr_enable = 1;
            if (cyr_enable != 0)
                firstbyte = 0xBF;
            else
                firstbyte = 0xFF;

            if (Connection.isHex8) {
                BufCharToFile[logcnt++] = '\r';
                BufCharToFile[logcnt++] = '\n';
                BufTextBox[BytesBox++] = (byte)'\r';
                BufTextBox[BytesBox++] = (byte)'\n';
                // The "HH:mm:ss.fff" stamp is all ASCII, so its UTF-8 byte count equals its char
                // count (12). An example output is "14:03:07.125-".
                if (classSet.TimeView != 0 || classSet.TimeToFile != 0) {
                    ss = DateTime.Now.ToString("HH:mm:ss.fff");
                    sss = ss.ToCharArray();
                    len = Encoding.UTF8.GetByteCount(ss);
                    if (classSet.TimeView != 0) {
                        for (j = 0; j < len; j++) {
                            BufTextBox[BytesBox++] = (byte)sss[j];
                        }
                        BufTextBox[BytesBox++] = (byte)'-';
                    }
                    if (classSet.TimeToFile != 0) {
                        for (j = 0; j < len; j++) {
                            BufCharToFile[logcnt++] = (char)sss[j];
                        }
                        BufCharToFile[logcnt++] = (char)'-';																/* TIME to File          */
                    }
                }
                // In hex mode a block gets a single CR LF and stamp at its start, not one per
                // line.
                for (i = 0; i < rcnt2; i++) {
                    by = rbuf2[i];
                    BytesBox += TextConverter.byte2HexStr(ref BufTextBox, BytesBox, by);
                    BufCharToFile[logcnt++] = (char)by;
                }
            }
            else {
                for (i = 0; i < rcnt2; i++) {
                    by = rbuf2[i];

                    // && binds tighter than ||, so this reads as by < 0x20, or 0x80 <= by <=
                    // firstbyte; 0x7F counts as printable.
                    if (by < 0x20 || by > 0x7F && by <= firstbyte) {
                        // CR is written to the file as CR LF below. LF is dropped from the file.
                        if (by != '\r' && by != '\n') {	/*  переводы строк   */
                            BufCharToFile[logcnt++] = (char)by;
                        }

                        // Only CR or 0x14 breaks the line. A lone LF gives no break on screen.
                        if (by == '\r' || by == 0x14) {
                            BufCharToFile[logcnt++] = '\r';
                            BufCharToFile[logcnt++] = '\n';
                            BufTextBox[BytesBox++] = (byte)'\r';
                            BufTextBox[BytesBox++] = (byte)'\n';

                            if (classSet.TimeView != 0 || classSet.TimeToFile != 0) {
                                ss = DateTime.Now.ToString("HH:mm:ss.fff");
                                sss = ss.ToCharArray();
                                len = Encoding.UTF8.GetByteCount(ss);
                                if (classSet.TimeView != 0) {
                                    for (j = 0; j < len; j++) {
                                        BufTextBox[BytesBox++] = (byte)sss[j];
                                    }
                                    BufTextBox[BytesBox++] = (byte)'-';
                                }

                                if (classSet.TimeToFile != 0) {
                                    for (j = 0; j < len; j++) {
                                        BufCharToFile[logcnt++] = (char)sss[j];
                                    }
                                    BufCharToFile[logcnt++] = (char)'-'; /* TIME to File          */
                                }
                            }
                        }

                        // For example, 0x1B is shown as "<1B>". A CR is shown as "<0D>" after the
                        // new line and stamp it produced.
                        if (classSet.UnPrint != 0)
                        {
                            BufTextBox[BytesBox++] = (byte)'<';
                            // For 0x1B the high nibble 1 gives '1', and the low nibble 11 gives
                            // 'A' + 1 = 'B'.
                            if ((by >> 4) > 9)
                                BufTextBox[BytesBox++] = (byte)(((by >> 4) + 'A') - 10);
                            else
                                BufTextBox[BytesBox++] = (byte)(((by >> 4) + '0'));

                            if ((by & 0xF) > 9)
                                BufTextBox[BytesBox++] = (byte)(((by & 0xF) + 'A') - 10);
                            else
                                BufTextBox[BytesBox++] = (byte)(((by & 0xF) + '0'));
                            BufTextBox[BytesBox++] = (byte)'>';
                        }
                    }
                    else {
                        BufTextBox[BytesBox++] = by;
                        BufCharToFile[logcnt++] = (char)by;     /* весь поток в файл  */
                    }
                }
            }
            // The file receives the char buffer whatever the view flags are.
            RecDataLog.LogToFile(BufCharToFile, logcnt);

            // The event fires only when there is display output and a view flag is set. The count
            // is returned either way.
            if (BytesBox != 0) {
                if (classSet.LogView != 0 || classSet.LogViewProg != 0) {
                    if (LogViewEvent != null)
                        LogViewEvent(BufTextBox, BytesBox);
                }
            }
            return BytesBox;
        }

        /// <summary>
        /// Matches the LogViewEventHandler signature and passes the buffer to the first open form,
        /// cast to Form1.
        /// </summary>
        private static void ShowLogger(byte[] BufTextBox, int BytesBox) {
            if (classSet.LogView != 0 || classSet.LogViewProg != 0) {
                (Application.OpenForms[0] as Form1).AddTextBox(BufTextBox, BytesBox);
            }
        }
    }
}
