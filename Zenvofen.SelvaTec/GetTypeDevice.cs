/*
 * Asks the device for its type string over the shared serial port. The "v" command is written
 * after clearing the input buffer, the reply is skipped up to "device:", and up to 16 characters
 * that follow are returned. Timeouts are applied around the query by swapping the port's
 * ReadTimeout, and the top-level call opens a full session, retries four times and always ends the
 * session.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace Zenvofen.SelvaTec
{
    static class GetTypeDevice
    {
        /// <summary>
        /// Returns "" if the port is closed or too few bytes arrive, null on any exception, and
        /// otherwise the text after the "device:" marker.
        /// </summary>
        internal static string ReadType()
        {
            string devType = "";

            if (SerialPortManager.IsOpen == false)
            {
                return devType;
            }

            try
            {
                SerialPortManager.serialPort.ReadTo("device:");
            }
            catch (TimeoutException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
            // This poll has no sleep or clock check: it is bounded only by 10001 iterations, and
            // if fewer than 14 bytes have arrived by then, "" is returned.
            for (int fff = 0; fff <= 10000; ++fff)
            {
                try
                {
                    // At least 14 bytes must be buffered; ReadExisting may return more, so the
                    // result is cut to its first 16 characters.
                    if (SerialPortManager.serialPort.BytesToRead >= 14)
                    {
                        devType = SerialPortManager.serialPort.ReadExisting();
                        if (devType.Length > 16)
                        {
                            devType = devType.Substring(0, 16);
                        }
                        return devType;
                    }
                }
                catch (TimeoutException)
                {
                    return null;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return devType;
        }

        internal static string QueryType(string query)
        {
            if (SerialPortManager.IsOpen)
            {
                try
                {
                    // Clearing stale input keeps an old reply from matching "device:"; exceptions
                    // are logged and give null.
                    SerialPortManager.serialPort.DiscardInBuffer();
                    SerialPortManager.WriteDelayed(SerialPortManager.serialPort, query);
                    return ReadType();
                }
                catch (Exception ex)
                {
                    LogManager.LogError(Lang.Warn5001[Lang.lang], ex.Message);
                }
            }
            return null;
        }

        public static string QueryTypeDevice(string query, int timeout)
        {
            // The port's ReadTimeout is replaced for this query and restored afterwards; QueryType
            // handles its own exceptions, so the restore always runs.
            int savedReadTimeout = SerialPortManager.serialPort.ReadTimeout;
            SerialPortManager.serialPort.ReadTimeout = timeout;
            String rep = QueryType(query); ;
            SerialPortManager.serialPort.ReadTimeout = savedReadTimeout;
            return rep;
        }

        private static bool CheckTypeDevice(ref string reply)
        {
            SerialPortManager.SetDialogCaption(Lang.Warn2007[Lang.lang]);
            for (int progress = 0; progress < 4; progress++)
            {
                if (SerialPortManager.CancelSignal)
                {
                    LogManager.LogInfo(Lang.Warn0012[Lang.lang]);
                    return false;
                }
                reply = "";
                SerialPortManager.SetProgress(100 * (progress + 1) / (4)); //Read model
                Thread.Sleep(1000);
                LogManager.LogInfo("v-> ");
                // Each of the four rounds waits 1 s and then sends "v" with a 100 ms timeout. The
                // first non-empty reply is logged and returned through the ref argument.
                reply = QueryTypeDevice("v", 100);
                if (reply != null && reply != "")
                {
                    LogManager.LogInfo(reply);
                    return true;
                }
            }

            LogManager.LogError(Lang.Warn4003[Lang.lang]);
            return false;
        }
        // 0 - none
        // 1 - open & correct
        // 2 - can not open
        public static int SerialGetDevice(ref string dev)
        {
             // dev is reset first, so a caller sees "" whenever no type is read.
             dev = "";
            int rv = 0;
            try
            {
                // Unlike ReqSrvCode, this uses a full StartSession; a failed start returns 2, and
                // an exception leaves rv at 0.
                if (SerialPortManager.StartSession(DataManager.templateController))
                {
                    SerialPortManager.SetDialogCaption(Lang.Warn2007[Lang.lang]);
                    if (CheckTypeDevice(ref dev))
                    {
                        rv=1;
                    }
                }
                else
                {
                    rv = 2;
                }
            }
            catch (Exception exc)
            {
                LogManager.LogException(exc);
            }
            // The session is ended whatever the outcome, including after a caught exception.
            SerialPortManager.EndSession();
            return rv;
        }
    }
}
