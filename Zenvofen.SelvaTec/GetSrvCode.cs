/*
 * Asks the device for a service code over the shared serial port. A command is written after
 * clearing the input buffer, the reply is skipped up to the "srvcode" marker, and whatever follows
 * is returned once at least two bytes have arrived. Callers may set a temporary read timeout, and
 * the whole request runs inside a lite session that is always ended, retrying up to four times
 * with cancel and progress handling.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace Zenvofen.SelvaTec
{
    static class GetSrvCode
    {
        /// <summary>
        /// Returns "" if the port is closed, null on timeout, or otherwise all bytes buffered after
        /// the marker, with no further parsing.
        /// </summary>
        internal static string ReadSrvCode()
        {
            string devType = "";

            if (SerialPortManager.IsOpen == false)
            {
                return devType;
            }
            try
            {
                // ReadTo discards everything up to and including "srvcode", and throws
                // TimeoutException if the marker does not arrive within ReadTimeout.
                SerialPortManager.serialPort.ReadTo("srvcode");
            }
            catch (TimeoutException)
            {
                return null;
            }

            // ReadTimeout also bounds the wait for the payload. A negative value, such as the
            // port's infinite setting, makes the loop wait indefinitely, and the unchecked
            // subtraction keeps the elapsed time right when TickCount wraps.
            int waitStart = Environment.TickCount;
            int waitLimit = SerialPortManager.serialPort.ReadTimeout;
            while (true)
            {
                try
                {
                    // A payload counts as present once two bytes are buffered, and ReadExisting
                    // then takes whatever has arrived so far, which may be more than two bytes.
                    if (SerialPortManager.serialPort.BytesToRead >= 2)
                    {
                        devType = SerialPortManager.serialPort.ReadExisting();
                        return devType;
                    }
                    if (waitLimit >= 0 && unchecked(Environment.TickCount - waitStart) > waitLimit)
                    {
                        return null;
                    }
                    Thread.Sleep(1);
                }
                catch (TimeoutException)
                {
                    return null;
                }
            }
        }

        internal static string QuerySrvCode(string query)
        {
            if (SerialPortManager.IsOpen)
            {
                try
                {
                    // Stale input is dropped so the marker search sees only the reply to this
                    // query; any exception here is logged and gives null.
                    SerialPortManager.serialPort.DiscardInBuffer();
                    SerialPortManager.WriteDelayed(SerialPortManager.serialPort, query);
                    return ReadSrvCode();
                }
                catch (Exception ex)
                {
                    LogManager.LogError(Lang.Warn5001[Lang.lang], ex.Message);
                }
            }
            return null;
        }

        internal static string QuerySrvCode(string query, int timeout)
        {
            // The port's ReadTimeout is swapped for the call and restored after it; QuerySrvCode
            // catches its own exceptions, so the restore is always reached.
            int savedReadTimeout = SerialPortManager.serialPort.ReadTimeout;
            SerialPortManager.serialPort.ReadTimeout = timeout;
            String rep = QuerySrvCode(query); ;
            SerialPortManager.serialPort.ReadTimeout = savedReadTimeout;
            return rep;
        }

        public static bool CheckSrvCode1(string cmd, ref string reply)
        {
            SerialPortManager.SetDialogCaption(Lang.Warn2007[Lang.lang]);
            // Four attempts, each after a 1 s pause and with a 100 ms read timeout, reporting
            // progress at 25, 50, 75 and 100%. A non-empty reply ends the loop with true.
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
                LogManager.LogInfo("reqcode-> ");
                reply = QuerySrvCode(cmd, 100);
                if (reply != null && reply != "")
                {
                    LogManager.LogInfo(reply);
                    return true;
                }
            }

            LogManager.LogError(Lang.Warn40031[Lang.lang]);
            return false;
        }

        // 0 - none
        // 1 - open & correct
        // 2 - can not open
        public static int ReqSrvCode(string cmd, ref string srvCode)
        {
            srvCode = "";
            int rv = 0;
            try
            {
                // Opens a lite session with the current template; rv stays 0 if the session opens
                // but no code is read, or if an exception is caught.
                if (SerialPortManager.StartSessionLite(DataManager.templateController))
                {
                    SerialPortManager.SetDialogCaption(Lang.Warn2007[Lang.lang]);
                    if (CheckSrvCode1(cmd, ref srvCode))
                    {
                        rv = 1;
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
            // The session is ended on every path, including after a caught exception.
            SerialPortManager.EndSession();
            return rv;
        }
    }
}
