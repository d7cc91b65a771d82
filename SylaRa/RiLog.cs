/*
 * Formats log messages with a level tag and writes each one to the serial log port and the log
 * file, subject to the switches in RiLog0. Every level wrapper feeds the private Log. It checks
 * the global switch first, then, for debug levels only, the matching per-level switch, and only
 * then builds the line.
 */
using System;
using System.Linq;
using System.Text;

namespace SylaRa
{
    class RiLog
    {
        enum LogType
        {
            DEBUG0 = 0,
            DEBUG1,
            DEBUG2,
            DEBUG3,
            INFO,
            WARNING,
            ERROR,
            EXCEPTION,
        };

        static void Log(LogType t, string s, params object[] args)
        {
            if (RiLog0.LogEnAll == false) return;
            // Formatting is applied only when arguments are given, so a message with braces and no
            // arguments passes through literally.
            if (args.Length != 0) s = string.Format(s, args);
            StringBuilder sb = new StringBuilder();
            // The line begins with whatever Str.AddTime returns for a line break, followed by the
            // level tag.
            sb.Append(Str.AddTime("\r\n"));
            switch (t)
            {
                case LogType.DEBUG0:
                    // Each debug level has its own RiLog0 switch; Info, Warning, Error and
                    // Exception are only gated by LogEnAll.
                    if (RiLog0.LogEn0 == false) return;
                    sb.Append("[Debug0]: ");
                    break;
                case LogType.DEBUG1:
                    if (RiLog0.LogEn1 == false) return;
                    sb.Append("[Debug1]: ");
                    break;
                case LogType.DEBUG2:
                    if (RiLog0.LogEn2 == false) return;
                    sb.Append("[Debug2]: ");
                    break;
                case LogType.DEBUG3:
                    if (RiLog0.LogEn3 == false) return;
                    sb.Append("[Debug3]: ");
                    break;
                case LogType.INFO:
                    sb.Append("[Info]: ");
                    break;
                case LogType.WARNING:
                    sb.Append("[Warning]: ");
                    break;
                case LogType.ERROR:
                    sb.Append("[Error]: ");
                    break;
                case LogType.EXCEPTION:
                    sb.Append("Except: ");
                    break;
            }
            sb.Append(s);
            string s1 = sb.ToString();
            SerPort.LogSendPort(s1);
            RfLog.WriteLogToFile(s1);
        }

        /// <summary>
        /// Writes the text as given: no level tag, no time prefix, and no LogEnAll check.
        /// </summary>
        public static void Log(string s, params object[] args)
        {
            if (args.Length != 0) s = string.Format(s, args);
            SerPort.LogSendPort(s);
            RfLog.WriteLogToFile(s);
        }

        public static void Debug0(string s, params object[] args)
        {
            Log(LogType.DEBUG0, s, args);
        }

        public static void Debug1(string s, params object[] args)
        {
            Log(LogType.DEBUG1, s, args);
        }

        public static void Debug2(string s, params object[] args)
        {
            Log(LogType.DEBUG2, s, args);
        }

        public static void Debug3(string s, params object[] args)
        {
            Log(LogType.DEBUG3, s, args);
        }

        // common messages
        public static void Info(string s, params object[] args)
        {
            Log(LogType.INFO, s, args);
        }

        public static void Warning(string s, params object[] args)
        {
            Log(LogType.WARNING, s, args);
        }

        public static void Error(string s, params object[] args)
        {
            Log(LogType.ERROR, s, args);
        }

        public static void Exception(Exception e)
        {
            // Only the exception message is logged, passed without arguments so any braces in it
            // stay literal.
            Log(LogType.EXCEPTION, e.Message);
        }

        /// <summary>
        /// Appends len bytes as two-digit hex separated by spaces; len must not exceed src.Length.
        /// The prefix s is itself used as a format string, so braces in it must be escaped.
        /// </summary>
        public static void Debug0buf(string s, byte[] src, int len)
        {
            string s1 = "";
            for (int i = 0; i < len; i++)
            {
                s1 += string.Format("{0:X2} ", src[i]);
            }
            Debug0(s + "{0}", s1);
        }

        public static void Debug3buf(string s, byte[] src, int len)
        {
            string s1 = "";
            for (int i = 0; i < len; i++)
            {
                s1 += string.Format("{0:X2} ", src[i]);
            }
            Debug3(s + "{0}", s1);
        }
    }
}
