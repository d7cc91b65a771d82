/*
 * Writes diagnostic lines to System.Diagnostics.Trace, tagging each line by kind: received data,
 * program flow, sent commands, plain formatted messages, or time-stamped messages. Both private
 * flags start false, so every method returns at once until a flag is set. Output happens only
 * under trace_enable.
 */
using System;
using System.Linq;
using System.Text;
using System.Diagnostics;


namespace SylaRa
{
    public static class Tracex
    {
        private static bool trace_enable = false;
        private static bool debug_enable = false;

        public static void Rec(string s)
        {
            // Returns early while both flags are off. debug_enable alone passes this check but
            // writes nothing.
            if (!debug_enable && !trace_enable) return;

            // record a positive received buffer.
            if (trace_enable)
            {
                Trace.WriteLine( $"rec len={s.Length}: {s}");
            }
        }
        public static void Rec(byte[] b, int len)
        {
            if (!debug_enable && !trace_enable) return;

            // record a positive received buffer.
            if (trace_enable)
            {
                // Decodes only the first len bytes with the system default code page. For example,
                // len 3 of a 10-byte buffer of single-byte text logs 3 characters.
                var s = Encoding.Default.GetString(b,0,len);
                Trace.WriteLine($"rec len={len}: {s}");
            }
        }


        public static void Flow(string s)
        {
            if (!debug_enable && !trace_enable) return;

            if (trace_enable)
            {
                Trace.WriteLine($"flow: {s}");
            }
        }

        public static void Send(String s)
        {
            if (!debug_enable && !trace_enable) return;

            if (trace_enable)
            {
                Trace.WriteLine($"send: {s}");
            }
        }

        public static void d(string s, params Object[] args)
        {
            if (!debug_enable && !trace_enable) return;

            // Formats only when args are given, so a lone string containing braces is logged
            // unchanged instead of throwing FormatException.
            if (args.Length > 0)
                s = String.Format(s, args);

            if (trace_enable)
            {
                Trace.WriteLine(s);
            }

        }

        public static void x(string s, params Object[] args)
        {
            if (!debug_enable && !trace_enable) return;

            if (args.Length > 0)
                s = String.Format(s, args);

            StringBuilder sb = new StringBuilder();
            // The time text from Str.AddTime and a dash go before the message, giving
            // "time-message".
            sb.Append(Str.AddTime());
            sb.Append('-');
            sb.Append(s);
            s = sb.ToString();

            if (trace_enable)
            {
                Trace.WriteLine(s);
            }

        }

        public static void h8(string s, byte[] b, int off, int len)
        {
            if (!debug_enable && !trace_enable) return;

            if (trace_enable)
            {
                Trace.WriteLine(s);
            }


        }
    }
}
