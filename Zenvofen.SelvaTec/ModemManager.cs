/*
 * Dials the device through an AT-command modem on the serial port. Connect first checks that the
 * modem answers "AT" with "OK", turns echo off, hangs up, then polls network registration and
 * signal quality, logging the replies only. It then dials the number stored under the template
 * role DEVICE_PHONE_NUMBER and waits up to 40 s for "CONNECT". The static connected flag records a
 * successful dial, so Disconnect only escapes and hangs up after Connect has succeeded.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Management;
using System.Threading;

namespace Zenvofen.SelvaTec
{
    static class ModemManager
    {
        /// <summary>
        /// NONE means no reply line arrived in time, OK means a line began with the expected text,
        /// and ERROR means a line contained one of the errorReply tokens.
        /// </summary>
        private enum QueryResult { NONE = 0, OK = 1, ERROR = 2 };

        private const int DialConnectTimeout = 40000; // 40 s

        private const int DialConnectQuant = 2000; // 2 s

        private static bool connected = false;

        /// <summary>
        /// ReadAndCheck matches these modem failure replies as substrings anywhere in a reply line.
        /// </summary>
        private static String[] errorReply = { "ERROR", "BUSY", "NO CARRIER", "NO DIALTONE", "NO ANSWER" };

        // Чтение ответа и проверка
        private static QueryResult Query(string to, string query, string result)
        {
            QueryResult ret = QueryResult.NONE;
            // The command is resent up to 5 times until it gets the expected reply; an ERROR on
            // one try does not stop the retries.
            int sendCount = 5;
            String answ = "";
            while (ret != QueryResult.OK && sendCount!=0)
            {
                SerialPortManager.Write(query);
                ret = ReadAndCheck(to, result);
                sendCount--;
            }

            // The setup commands below run only after a successful reply, and their answers are
            // only logged, never checked.
            if (ret != QueryResult.OK)
            {
                return ret;
            }

            // отключить эхо
            SerialPortManager.Write("ATE0\r");
            Thread.Sleep(500);
            answ = SerialPortManager.ReadExisting(1000);
            LogManager.LogInfo("Answer:: {0}", answ);

            // положить трубку
            SerialPortManager.Write("ATH\r");
            Thread.Sleep(500);
            answ = SerialPortManager.ReadExisting(1000);
            LogManager.LogInfo("Answer:: {0}", answ);

            // Состояние регистрации в сети GSM
            sendCount = 10;
            // AT+CREG? is sent 10 times, 2 s apart, so this step alone takes about 20 s.
            while (sendCount-- != 0)
            {
                SerialPortManager.Write("AT+CREG?\r");
                Thread.Sleep(DialConnectQuant);
                answ = SerialPortManager.ReadExisting(1000);
                LogManager.LogInfo("Answer:: {0}", answ);
            }

            // Индикатор сигнала
            SerialPortManager.Write("AT+CSQ\r");
            Thread.Sleep(500);
            answ = SerialPortManager.ReadExisting(1000);
            LogManager.LogInfo("Answer:: {0}", answ);

            return ret;
        }

        private static QueryResult ReadAndCheck(string to, string result)
        {
            return ReadAndCheck(to, result, SerialPortManager.ReadTimeout);
        }

        /// <summary>
        /// Reads reply lines until one decides the result. Lines that neither start with the
        /// expected text nor contain an error token, such as an echoed command, are logged and
        /// skipped, so the call can last longer than one timeout.
        /// </summary>
        private static QueryResult ReadAndCheck(string to, string result, int timeout)
        {
            while (true)
            {
                string answ = SerialPortManager.ReadTo(to, timeout);
                if (answ == null)
                {
                    return QueryResult.NONE;
                }

                // Успех
                if (answ.StartsWith(result))
                {
                    return QueryResult.OK;
                }

                // Ошибка
                foreach (String errRep in errorReply)
                {
                    if (answ.IndexOf(errRep) >= 0)
                    {
                        // CR and LF are turned into backslashes so the logged reply stays on one
                        // line.
                        answ = answ.Replace('\r', '\\');
                        answ = answ.Replace('\n', '\\');
                        LogManager.LogError("Answer:: {0}", answ);
                        return QueryResult.ERROR;
                    }
                }
                LogManager.LogInfo("Answer:: {0}", answ);
            }
        }


        internal static bool Connect()
        {
            connected = false;
            if (Query("\r\n", "AT\r", "OK") != QueryResult.OK)
            {
                LogManager.LogError(Lang.Warn5007[Lang.lang], SerialPortManager.PortName);
                return false;                
            }

            // Only the first value of the role is used, and it must be a non-empty string;
            // otherwise no dial is attempted.
            List<object> l = DataManager.GetTemplateRoleValues("DEVICE_PHONE_NUMBER");
            string number = null;
            if (l != null && l.Count > 0)
            {
                number = l[0] as string;
            }

            if (number == null || number == "")
            {
                LogManager.LogError(Lang.Warn5008[Lang.lang]);
                return false;                
            }

            SerialPortManager.SetDialogCaption(String.Format(Lang.Warn5009[Lang.lang], number));
            if (SerialPortManager.Write(String.Format("ATD{0}\r", number)))
            {
                int interval = 0;

                // The 40 s dial wait is split into 20 rounds of 2 s. Progress is raised before
                // each read, so it reads 5% in the first round and 100% in the last.
                while (interval < DialConnectTimeout)
                {
                    if (SerialPortManager.CancelSignal)
                    {
                        LogManager.LogInfo(Lang.Warn5010[Lang.lang]);
                        return false;
                    }
                    interval += DialConnectQuant;
                    SerialPortManager.SetProgress(100 * interval / DialConnectTimeout);

                    // A "CONNECT" line sets the connected flag for Disconnect; an error reply such
                    // as "BUSY" or "NO CARRIER" ends the dial at once, while a silent round just
                    // moves on to the next.
                    QueryResult res = ReadAndCheck("\r\n", "CONNECT", DialConnectQuant);

                    if (res == QueryResult.OK)
                    {
                        connected = true;
                        LogManager.LogInfo("Connected {0}", number);
                        return true;
                    }
                    else if (res == QueryResult.ERROR)
                    {
                        return false;
                    }
                }
                LogManager.LogError("Not connect {0}", number);
                return false;
            }

            return false;
        }

        internal static void Disconnect()
        {
            // Does nothing unless Connect succeeded; the flag is cleared afterwards, so a second
            // call sends nothing.
            if (connected)
            {
                Thread.Sleep(500);
                // "+++" with half-second pauses around it switches the modem from data mode back
                // to command mode so that "ATH" can hang up; the pair is sent twice.
                SerialPortManager.Write("+++");
                Thread.Sleep(500);
                SerialPortManager.Write("ATH\r");

                Thread.Sleep(500);
                SerialPortManager.Write("+++");

                Thread.Sleep(500);
                SerialPortManager.Write("ATH\r");
                connected = false;
            }
        }
    }
}
