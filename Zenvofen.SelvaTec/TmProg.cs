/*
 * Runs a key-reading exchange on a worker thread. StartTmProg refuses while Prog.Busy is set,
 * opens the port through SerialPortManager.OpenComPort, marks the program busy, and starts a
 * thread that runs ComTmProg and then EndSessionTm. ComTmProg sends "test tm_start", polls for a
 * 16-character key after the "[tmkey]: " marker, reports progress and the key through static
 * events, then sends "test tm_end" and closes the port. The events are raised on the worker
 * thread, so UI handlers must marshal to their own thread.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using Zenvofen.SelvaTec.Devices;

namespace Zenvofen.SelvaTec
{
    internal static class TmProg
    {
        public static int LogView = 0;
        static private Thread ThreadTm = new Thread(TmContinue);

       
        public static event EndEventHandler  EndEvent;
        public static event ReadEventHandler ReadEvent;
        public static event BarEventHandler BarEvent;
        public static event CapEventHandler CapEvent;
        public delegate void EndEventHandler(string s);
        public delegate void ReadEventHandler(string s);
        public delegate void BarEventHandler(int val);
        public delegate void CapEventHandler(string s);
        public static bool busy = false;
        public static bool CancelSignal = false;

        public static void Init()
        {
            LogView = 0;
        }

        /// <summary>
        /// Waits for the "[tmkey]: " marker within the port's current ReadTimeout (100 ms under
        /// ComTmProg). It then spins up to 10001 times without sleeping until 16 bytes are pending
        /// and returns the first 16 characters, so "0123456789ABCDEF\r\n" yields
        /// "0123456789ABCDEF". Any timeout or error returns "".
        /// </summary>
        internal static string ReadTm()
        {
            string ret = "";
            string buf;

            if (!SerialPortManager.IsOpen) return ret;
            try
            {
                SerialPortManager.serialPort.ReadTo("[tmkey]: ");
            }
            catch (TimeoutException) { return ret; }
            catch (Exception) { return ret; }
            for(int i = 0; i <= 10000; i++)
            {
                try 
                {
                    if (SerialPortManager.serialPort.BytesToRead >= 16)
                    {
                        buf = SerialPortManager.serialPort.ReadExisting();
                        if(buf.Length >= 16)
                            ret = buf.Substring(0, 16);
                        return ret;
                    }
                }
                catch (TimeoutException) { return ret; }
                catch (Exception) { return ret; }
            }
            return ret;
        }

        public static string ComTmProg()
        {
            string Key = "";
            int timeoutcopy;
            int tpause = 400;

            if (!SerialPortManager.IsOpen) return Key;
            timeoutcopy = SerialPortManager.serialPort.ReadTimeout;
            SerialPortManager.serialPort.ReadTimeout = 100;

            if (CapEvent != null) CapEvent(Lang.WarnA001[Lang.lang]);
            SerialPortManager.Write2("test tm_start");
            SerialPortManager.ClearBufferWoLog();
            // Makes up to 400 attempts, each taking at least the 100 ms marker timeout when the
            // marker does not arrive. Progress is 100 * (i + 1) / 400 in integer math, so i = 0
            // gives 0, i = 3 gives 1 and i = 399 gives 100.
            for (int i = 0; i < tpause; i++)
            {
                int v = (100 * (i + 1)) / tpause;
                if (BarEvent != null) BarEvent(v);
                if (CancelSignal)
                {
                    break;
                }
                Key = ReadTm();
                if (Key != "")
                {
                    if (ReadEvent != null) ReadEvent(Key);
                    break;
                }
            }
            SerialPortManager.serialPort.ReadTimeout = timeoutcopy;
            System.Threading.Thread.Sleep(100);
            SerialPortManager.Write2("test tm_end");
            System.Threading.Thread.Sleep(1000);
            SerialPortManager.Close();
            // With no key the method returns at once; with a key, the worker thread sleeps in 100
            // ms steps until CancelSignal is set, so EndEvent is raised only after that.
            if(Key == "") return Key;

            while (!CancelSignal) { Thread.Sleep(100); }
            return Key;
        }
        //
        //                             P O R T
        //
        public static bool OpenPort()
        {
            // A false result from OpenComPort shows the Warn2008 message box; an exception is only
            // logged and gives false with no message.
            bool ret = false;
            int done = 0;

            try
            {
                if (SerialPortManager.OpenComPort())
                    ret = true;
                else
                    done = 2;
            }
            catch (Exception exc) { LogManager.LogException(exc); }
            if (done == 2) MessageBox.Show(Lang.Warn2008[Lang.lang], Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return ret;
        }
        private static bool StartSessionTm()
        {
            // The LogTm window appears only when LogView is 0, owned by the main form, which stays
            // disabled meanwhile.
            if (LogView == 0)
            {
                LogTm loggerTm = new LogTm();
                Program.MainForm.Enabled = false;
                loggerTm.Show(Program.MainForm);
            }
            CancelSignal = false;
            LogManager.LogInfo(Lang.WarnA004[Lang.lang]);
            Tracex.X("tm prog has started");
            return true;
        }
        private static void EndSessionTm(string res)
        {
            Prog.Busy = false;
            SerialPortManager.Close();
            if (EndEvent != null) EndEvent("ready");
        }
        private static void TmContinue()
        {
            EndSessionTm(ComTmProg());
        }

        /// <summary>
        ///  Show dialog and run tm bootloader
        /// </summary>
        /// <returns></returns>
        public static int StartTmProg()
        {
            // Returns 0 when busy or when the port fails to open, and 1 once the worker has
            // started; a new Thread is created for each run because a started Thread cannot be
            // restarted.
            if (Prog.Busy) return 0;
            if(!OpenPort()) return 0;
            Prog.Busy = true;
            StartSessionTm();
            ThreadTm = new Thread(TmContinue);
            ThreadTm.Start();
            return 1;
        }
    }
}
