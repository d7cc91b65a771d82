/*
 * Writes protocol and debug trace lines through System.Diagnostics.Trace, and every method returns
 * at once until TraceInit(true) turns tracing on. Rec, Flow and Send add a prefix to their text, x
 * formats its arguments and flushes, and h8 writes bytes as hex.
 */
using System;
using System.Text;
using System.Diagnostics;

namespace Zenvofen.SelvaTec
{
    public static class Tracex
    {
        private static bool trace_enable = false;

        public static void TraceInit(bool en)
        {
            trace_enable = en;
        }

        public static void Rec(string s)
        {
            if (!trace_enable) return;
            Trace.WriteLine("rec len=" + s.Length + ": " + s);
        }

        public static void Rec(byte[] b, int len)
        {
            if (!trace_enable) return;
            // Decodes only the first len bytes, using the system default code page.
            string s = Encoding.Default.GetString(b, 0, len);
            Trace.WriteLine("rec len=" + len + ": " + s);
        }

        public static void Flow(string s)
        {
            if (!trace_enable) return;
            Trace.WriteLine("flow: " + s);
        }

        public static void Send(string s)
        {
            if (!trace_enable) return;
            Trace.WriteLine("send: " + s);
        }

        public static void X(string s)
        {
            if (!trace_enable) return;
            Trace.WriteLine(s);
        }

        public static void x(string s, params Object[] args)
        {
            if (!trace_enable) return;

            s = "\r\n" + string.Format(s, args) + " ";

            if (trace_enable) Trace.WriteLine(s);
            Trace.Flush();
        }

        /// <summary>
        /// Writes the label on a new line, then len bytes starting at off as two-digit uppercase
        /// hex, each preceded by a space, so bytes 10 and 255 print as " 0A FF".
        /// </summary>
        public static void h8(string s, byte[] b, int off, int len)
        {
            if (!trace_enable) return;
            if (trace_enable)
            {
                Trace.Write("\r\n" + s);
                for (int i = 0; i < len; i++)
                {
                    Trace.Write(string.Format(" {0:X2}", b[off + i]));
                }
            }
        }


    }
}
