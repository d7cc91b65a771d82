/*
 * Holds the logging switches and the low-level writers used by RiLog and the transport code.
 * LogEnAll gates everything that goes through WriteLog and RiLog's level methods. LogEn0 to LogEn3
 * enable raw frame dumps, full command traces, filtered command traces and RiLog.Debug3.
 * RiLog0_Init loads the four level switches from application settings, while LogEnAll changes only
 * through LogEnToggle. The LOG helpers format numbers or bytes and hand them to WriteLog, which
 * writes to the serial log port and the file. LogSend0, LogRec0 and LogRec1 decide, per switch,
 * how much of each sent or received command is recorded.
 */
using System.Windows.Forms;
using System.IO.Ports;

namespace SylaRa
{
    class RiLog0
    {
        /// <summary>
        /// Until this runs, the field defaults apply: level 0 off and levels 1 to 3 on. LogEnAll is
        /// not loaded from settings and starts true.
        /// </summary>
        public static void RiLog0_Init()
        {
            LogEn0 = Properties.Settings.Default.LogEn0;
            LogEn1 = Properties.Settings.Default.LogEn1;
            LogEn2 = Properties.Settings.Default.LogEn2;
            LogEn3 = Properties.Settings.Default.LogEn3;
        }

        public static bool LogEn0 = false;
        public static bool LogEn1 = true;
        public static bool LogEn2 = true;
        public static bool LogEn3 = true;
        public static bool LogEnAll = true;

        public static void LogEnToggle()
        {
            // The off message is written before the switch is cleared, and the switch is set
            // before the on message, so both messages reach the log.
            if (LogEnAll)
            {
                RiLog.Info("Журнал выключен");
                LogEnAll = false;
            }
            else
            {
                LogEnAll = true;
                RiLog.Info("Журнал включен");
            }
        }

        #region log
        /// <summary>
        /// Every LOG helper ends here, so LogEnAll alone controls them; the per-level switches are
        /// checked by the callers.
        /// </summary>
        public static void WriteLog(string s1)
        {
            if (LogEnAll == false) return;
            string s11 = Str.AddTime(s1);
            SerPort.LogSendPort(s11);
            RfLog.WriteLogToFile(s11);
        }

        // движковый лог
        public static void TraceLog(string s1, params object[] args)
        {
            if (args.Length != 0) s1 = string.Format(s1, args);
            RfLog.WriteLogToFile(Str.AddTime("\r\n[err] " + s1));
        }

        public static void LOGf(string s)
        {
            WriteLog(s);
        }

        /// <summary>
        /// The number k is accepted but not written; only s is logged.
        /// </summary>
        public static void LOGf(string s, int k)
        {
            WriteLog(s);
        }

        // a1 = {1}
        public static void LOGk(string s, int k)
        {
            WriteLog(string.Format(s, k));
        }

        public static void LOGk(string s, string k)
        {
            WriteLog(string.Format(s, k));
        }

        // a1 = 0xFFFE
        public static void LOGh1_16(string s, int k)
        {
            WriteLog(s + string.Format("{0:X4}", k));
        }

        // a1 = (1 , 0xAAAA)
        public static void LOGh2(string s1, int a, string s2, int k)
        {
            string s1_1 = s1 + string.Format("={0}", a);
            string s2_2 = s2 + string.Format("={0:X4}", k);
            WriteLog(s1_1 + s2_2);
        }

        // a1 = (1, 2)
        public static void LOGk2(string s1, int a, string s2, int k)
        {
            string s1_1 = s1 + string.Format("={0}", a);
            string s2_2 = s2 + string.Format("={0}", k);
            WriteLog(s1_1 + s2_2);
        }

        // a1 = (1, 2, 3)
        public static void LOGk5(string s, int a1, int a2, int a3)
        {
            WriteLog(string.Format(s, a1, a2, a3));
        }

        // a1 = ( FF F1 ... )
        public static void LOGh81(byte[] src, int len)
        {
            string s1 = "";
            for (int i = 0; i < len; i++)
            {
                s1 += string.Format("{0:X2} ", src[i]);
            }
            WriteLog(s1);
        }
        #endregion

        // показывать ли данную команду
        public static int show_log_by_cmd(int cmd)
        {
            int v = 1;
            if (cmd == 0x0f) v = 0;         // getinfo
            else if (cmd == 0x0a) v = 0;    // get_status
            else if (cmd == 0x01) v = 0;    // mode refterm1
            else if (cmd == 0x0c) v = 0;
            else if (cmd == 0x14) v = 0;
            else if (cmd == 0x15) v = 0;
            return v;
        }

        // транспортный лог отправка
        public static void LogSend0(int cmd, byte[] src, int len)
        {
            // Level 0 dumps the raw frame passed in. Levels 1 and 2 instead print the command
            // code, the RiSend0 data buffer and RiSend0.TrAddress.
            if (RiLog0.LogEn0 == true)
            {
                RiLog0.LOGf("\r\n[rie] --> ");
                RiLog0.LOGh81(src, len);
            }
            // Level 1 takes precedence and traces every command; the filtered level-2 path runs
            // only when level 1 is off.
            if (RiLog0.LogEn1 == true)
            {
                RiLog0.LOGh1_16("\r\n[ri] -> cmd: ", cmd);
                if (RiSend0.RiLenSend != 0)
                {
                    RiLog0.LOGf(" data: ");
                    RiLog0.LOGh81(RiSend0.RiBufSend, RiSend0.RiLenSend);
                }
                RiLog0.LOGk(" (a:{0})", (int)RiSend0.TrAddress);
            }
            else if (RiLog0.LogEn2 == true)
            {
                // Only the low five bits pick the filter entry: 0x2A & 0x1F = 0x0A is hidden. 0x69
                // masks to 0x09, which is not listed, so it is hidden explicitly.
                int s_cmd = cmd & 0x1f;
                int v = show_log_by_cmd(s_cmd);
                if (cmd == 0x69) v = 0;
                if (v != 0)
                {
                    RiLog0.LOGh1_16("\r\n[ri] -> cmd: ", cmd);
                    if (RiSend0.RiLenSend != 0)
                    {
                        RiLog0.LOGf(" data: ");
                        RiLog0.LOGh81(RiSend0.RiBufSend, RiSend0.RiLenSend);
                    }
                    RiLog0.LOGk(" (a:{0})", (int)RiSend0.TrAddress);
                }
            }
        }

        // транспортный лог получение
        public static void LogRec0(byte[] src, int len)
        {
            if (RiLog0.LogEn0 == true)
            {
                RiLog0.LOGf("\r\n[rie] <-- ");
                RiLog0.LOGh81(src, len);
            }
        }
        // транспортный лог получение
        public static void LogRec1(byte[] src, int len)
        {
            // The command code comes from RiSend0.TrCmd rather than the received bytes; src
            // supplies only the data part.
            if (RiLog0.LogEn1 == true)
            {
                RiLog0.LOGh1_16("\r\n[ri] <- cmd: ", RiSend0.TrCmd);
                if (len != 0)
                {
                    RiLog0.LOGf(" data: ");
                    RiLog0.LOGh81(src, len);
                }
                RiLog0.LOGk(" (a:{0})", (int)RiSend0.TrAddress);
            }
            else if (RiLog0.LogEn2 == true)
            {
                int cmd = RiSend0.TrCmd;
                int v = show_log_by_cmd(cmd & 0x1f);
                // Unlike the send side, 0x69 replies are hidden only when they carry fewer than 3
                // bytes.
                if (cmd == 0x69 && len < 3) v = 0;
                if (v != 0)
                {
                    RiLog0.LOGh1_16("\r\n[ri] <- cmd: ", cmd);
                    if (len != 0)
                    {
                        RiLog0.LOGf(" data: ");
                        RiLog0.LOGh81(src, len);
                    }
                    RiLog0.LOGk(" (a:{0})", (int)RiSend0.TrAddress);
                }
            }
        }

        // отметка принятой версии
        public static void LogVersion(int addr, string vers, string ser)
        {
            RiLog.Debug3("[ri] ri={0} vers: {1} serial: {2} ", addr + 1, vers, ser);
        }

        // получим сроку описания команды
        public static string GetStrCmd(int cmd, int mes)
        {
            string s = "";

            // mes is clamped to 1 so any nonzero value selects the on text; mes must not be
            // negative. Commands not listed return an empty string.
            if (mes > 1) mes = 1;
            string[] onoff = new string[2] { " выкл", " вкл" };
            if (cmd == (int)CmdRi.SET_RECOG)
            {
                s = "опознавание" + onoff[mes];
            }
            if (cmd == (int)CmdRi.SET_CODING)
            {
                s = "кодирование" + onoff[mes];
            }
            else if (cmd == (int)CmdRi.SET_ARM)
            {
                s = "на охране" + onoff[mes];
            }
            else if (cmd == (int)CmdRi.SET_BELL)
            {
                s = "звуковая индикация" + onoff[mes];
            }
            else if (cmd == (int)CmdRi.SET_LED)
            {
                s = "световая индикация" + onoff[mes];
            }
            else if (cmd == (int)CmdRi.SET_OUT)
            {
                s = "включение выхода";
            }
            else if (cmd == (int)CmdRi.SET_COUNTER)
            {
                s = "установка счетчика";
            }
            else if (cmd == (int)CmdRi.SET_PERIOD)
            {
                s = "период связи";
            }
            else if (cmd == (int)CmdRi.SET_RECOGC)
            {
                s = "обнаружение";
            }
            else if (cmd == (int)CmdRi.SET_RECOGPRE)
            {
                s = "предварительно обнаружение";
            }
            return s;
        }
    }
}
