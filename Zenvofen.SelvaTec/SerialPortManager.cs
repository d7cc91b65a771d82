/*
 * Owns one process-wide SerialPort and the connection dialog, and wraps each write, query and read
 * on that port in calls that return false or null instead of throwing. A session closes the port,
 * takes the port name from the main form's port selector, shows the dialog with the main form
 * disabled, and opens at the template's baud rate or 9600. EndSession closes the port and
 * re-enables the form. Queries discard pending input, write the command through WriteDelayed, then
 * read up to a terminator, a fixed byte count or a matched answer. Overloads that take a timeout
 * change ReadTimeout for one call and restore it afterwards.
 */
using System;
using System.Text;
using System.IO.Ports;
using System.Threading;
using System.Management;
using System.Windows.Forms;
using Zenvofen.SelvaTec.Forms;

namespace Zenvofen.SelvaTec
{
    internal static class SerialPortManager
    {
        private delegate void DialogDelegate();
        internal delegate void ShowCallback();

        /// <summary>
        /// A single dialog instance is reused across sessions, so ShowDialog and HideDialog act on
        /// the same window and HideDialog can store its last location.
        /// </summary>
        private static ConnectDialog connectDialog = new ConnectDialog();

        /// <summary>
        /// Shared by every method here and by other classes that use it directly, so ReadTimeout
        /// and the open state carry over from one call to the next.
        /// </summary>
        public static SerialPort serialPort = new SerialPort();
        /// <summary>
        /// Milliseconds to sleep before and after each character or byte when writeDelayed is true;
        /// the session starters here set it to 0.
        /// </summary>
        public static int writeDelay = 1;
        /// <summary>
        /// Reset to false by StartSession, StartSessionLite and SerialProgTm before each session.
        /// </summary>
        public static bool CancelSignal = false;
        /// <summary>
        /// Filled from the main form's port selector by each opener here; null means no port is
        /// selected, and the openers return without touching the port.
        /// </summary>
        public static string portName = null;
        /// <summary>
        /// The session starters derive it from writeDelay (true only when writeDelay &gt; 0), and
        /// both WriteDelayed overloads check it.
        /// </summary>
        public static bool writeDelayed = false;
        public static bool IsOpen 
        {
            get { return serialPort.IsOpen; }
        }

        /// <summary>
        /// Refreshes the port list through ChkUsbPort, then sets the 3000 ms default ReadTimeout
        /// that the timeout overloads restore after their temporary change.
        /// </summary>
        internal static void Init() 
        {
            ChkUsbPort.RefreshPorts();
            ReadTimeout = 3000;
        }

        /// <summary>
        /// Reads the pending byte count, treating any exception as 0, and passes it to Tracex.x.
        /// </summary>
        private static void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            int size = 0;

            try 
            {
                size = serialPort.BytesToRead; 
            } 
            catch(Exception) 
            { 
                
            }

            Tracex.x("rec: {0}", size);
        }

        /// <summary>
        /// Closes only when the port is open, so it does nothing on a closed port; close errors are
        /// swallowed so session setup and teardown can always go on.
        /// </summary>
        public static void Close()
        {
            if (serialPort.IsOpen) 
            {
                try { serialPort.Close(); }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Passes straight through to the port; the value is in milliseconds and limits blocking
        /// reads such as ReadTo, ReadByte and Read.
        /// </summary>
        internal static int ReadTimeout 
        {
            get { return serialPort.ReadTimeout; }
            set { serialPort.ReadTimeout = value; }
        }

        /// <summary>
        /// Logs the text, then sends it through WriteDelayed; true means the write returned without
        /// an exception, not that the device answered. A closed port gives false, and a failed
        /// write gives false after a Warn5001 log entry.
        /// </summary>
        internal static bool Write(string s)
        {
            if (IsOpen)
            {               
                try
                {
                    LogManager.LogInfo("write port: {0} ", s);
                    WriteDelayed(serialPort, s);
                    return true;
                }
                catch (Exception ex)
                {
                    LogManager.LogError(Lang.Warn5001[Lang.lang], ex.Message);
                }
            }
            return false;
        }

        /// <summary>
        /// Byte version of Write(string) without the info log entry; it sends count bytes starting
        /// at buffer[offset].
        /// </summary>
        internal static bool Write(byte[] buffer, int offset, int count)
        {
            if (IsOpen)
            {               
                try
                {
                    WriteDelayed(serialPort, buffer, offset, count);
                    return true;
                }
                catch (Exception ex)
                {
                    LogManager.LogError(Lang.Warn5001[Lang.lang], ex.Message);
                }
            }
            return false;
        }

        /// <summary>
        /// Writes straight to the port, skipping WriteDelayed and logging, and drops any exception,
        /// so the caller gets no result.
        /// </summary>
        internal static void Write2(string s)
        {
            if (!IsOpen) return;
            try
            {
                serialPort.Write(s); 
            }
            catch (Exception) { }
        }

        /// <param name="to">
        /// For example. Reading(":Ok") stops reading when append ":Ok".
        /// </param>
        /// <param name="query">String of query</param>
        internal static string Query(string to, string query)
        {
            // Pending input is discarded first so that an earlier reply cannot satisfy ReadTo. The
            // result is the text before the terminator, which SerialPort.ReadTo strips, or null on
            // timeout, on a closed port or on error.
            if (IsOpen)
            {
                try
                {
                    serialPort.DiscardInBuffer();
                    WriteDelayed(serialPort, query);
                    return ReadTo(to);
                }
                catch (Exception ex)
                {
                    LogManager.LogError(Lang.Warn5001[Lang.lang], ex.Message);
                }
            }
            return null;
        }

        /// <param name="to">
        /// For example. Reading(":Ok") stops reading when append ":Ok".
        /// </param>
        /// <param name="query">String of query</param>
        /// <param name="timeout">
        /// Change serial port's timeout temporarily, and then rollback it.
        /// </param>
        internal static string Query(string to, string query, int timeout) 
        {
            // change timeout and rollback it
            int timeoutcopy = ReadTimeout;
            // With the 3000 ms default from Init, Query(to, q, 500) waits at most 500 ms for each
            // blocking read and leaves ReadTimeout at 3000 afterwards.
            ReadTimeout = timeout;
            string ret = Query(to, query);
            ReadTimeout = timeoutcopy;
            return ret;
        }

        /// <summary>
        /// Polls the port in 100 ms rounds. Each round reads at most 256 pending bytes into serbuf
        /// and scans only that chunk for the bytes of ans in the system default encoding. It
        /// returns true as soon as a chunk holds a match. The loop ends with false at the first
        /// round that finds no pending bytes, so the reply must keep arriving within each 100 ms
        /// pause.
        /// </summary>
        public static bool WaitAns(string ans)
        {
            bool send = false;
            int read = 1;
            int i, k;
            byte[] serbuf = new byte[8192];
            int lenans = System.Text.Encoding.Default.GetByteCount(ans);
            byte[] buffans = System.Text.Encoding.Default.GetBytes(ans);
            
            if (!IsOpen) return false;
            try
            {
                while (read != 0)
                {
                    LogManager.LogInfo("wait r: ");
                    System.Threading.Thread.Sleep(100);
                    read = serialPort.BytesToRead;
                    if (read > 256) read = 256;
                    for (i = 0; i < read; i++) 
                        serbuf[i] = (byte)serialPort.ReadByte();
                    // A candidate starts where a byte equals the first byte of ans; the inner loop
                    // clears send at the first mismatch, and the outer loop stops once send stays
                    // true. When bytes are pending and ans is empty, buffans has no first byte, so
                    // buffans[0] throws; the catch below logs it and the result is false.
                    for (i = 0; i < read && !send; i++) 
                    {
                        if (serbuf[i] == buffans[0])
                        {
                            send = true;
                            for (k = 1; k < lenans; k++)
                            {
                                if (serbuf[i + k] != buffans[k])
                                {
                                    send = false;
                                    break;
                                }
                            }
                        }
                    }
                    // The cap applies only to the log line, after matching, so at most 20 bytes of
                    // the chunk are logged. A nonzero count stays nonzero, so the cap does not end
                    // the loop.
                    if (read > 20) read = 20;
                    LogManager.LogInfo("r ans: " + System.Text.Encoding.Default.GetString(serbuf, 0, read));
                    if (true == send) return send;
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(Lang.Warn5001[Lang.lang], ex.Message);
            }
            return send;
        }       

        /// <summary>
        /// New port operations with checking ans
        /// </summary>
        /// <param name="to">string to wait after message</param>
        /// <param name="query">string to sent message</param>
        /// <returns></returns>
        internal static bool QueryX(string to, string query)
        {
            // Uses the same discard-then-write order as Query, but success depends on WaitAns
            // finding the answer bytes rather than on reading to a terminator; the received text
            // is not returned.
            bool send = false;
            if (!IsOpen) return false;

            try
            {
                serialPort.DiscardInBuffer();
                WriteDelayed(serialPort, query);
                send = WaitAns(to);
            }
            catch (Exception ex)
            {
                LogManager.LogError(Lang.Warn5001[Lang.lang], ex.Message);
            }
            return send;
        }

        /// <param name="to">
        /// For example. Reading(":Ok") stops reading when append ":Ok".
        /// </param>
        /// <param name="query">String of query</param>
        /// <param name="timeout">
        /// Change serial port's timeout temporarily, and then rollback it.
        /// </param>
        internal static bool QueryX(string to, string query, int timeout)
        {
            // change timeout and rollback it
            int timeoutcopy = ReadTimeout;
            ReadTimeout = timeout;
            bool ret = QueryX(to, query);
            ReadTimeout = timeoutcopy;
            return ret;
        }

        /// <summary>
        /// Drains whatever is pending in chunks of up to 256 bytes until BytesToRead reports 0,
        /// throwing the data away; errors are logged with Warn5001.
        /// </summary>
        public static bool ClearBuffer()
        {
            int read = 1;
            byte[] serbuf = new byte[8192];

            if (IsOpen)
            {
                try
                {
                    while (read != 0)
                    {
                        read = serialPort.BytesToRead;
                        if (read > 256) read = 256;
                        for (int i = 0; i < read; i++)
                            serbuf[i] = (byte)serialPort.ReadByte();
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogError(Lang.Warn5001[Lang.lang], ex.Message);
                }
            }
            return false;
        }

        /// <summary>
        /// Same drain as ClearBuffer, but errors are dropped silently; ComTmProg calls it right
        /// after sending its start command.
        /// </summary>
        public static bool ClearBufferWoLog()
        {
            int read = 1;
            byte[] serbuf = new byte[8192];

            if (IsOpen)
            {
                try
                {
                    while (read != 0)
                    {
                        read = serialPort.BytesToRead;
                        if (read > 256) read = 256;
                        for (int i = 0; i < read; i++)
                            serbuf[i] = (byte)serialPort.ReadByte();
                    }
                }
                catch (Exception) { }
            }
            return false;
        }

        /// <summary>
        /// Clear serial port's buffer
        /// </summary>
        internal static void ClearBuf()
        {
            // DiscardInBuffer empties the driver buffer first. The loop then reads bytes one at a
            // time with a 200 ms timeout, so it also swallows bytes that arrive after the discard,
            // and it stops at the first 200 ms gap. The caller's ReadTimeout is restored
            // afterwards.
            serialPort.DiscardInBuffer();
            int i;
            int cnt = 0;
            int t = ReadTimeout;
            ReadTimeout = 200;
            try
            {
                // ReadBufferSize is the capacity of the driver's input buffer, not the number of
                // bytes waiting, so it only sets an upper bound on the loop.
                i = serialPort.ReadBufferSize;
                if (i > 0)
                {
                    byte[] buffer = new byte[i];
                    for (int c = 0; c < i; c++)
                        buffer[cnt++] = (byte)serialPort.ReadByte();
                }
            }
            catch (TimeoutException) { }
            ReadTimeout = t;
        }

        /// <param name="buffer">
        /// Read data from serial port to buffer
        /// </param>
        /// <param name="offset">
        /// Offset of the buffer where starts to write into
        /// </param>
        /// <param name="count">
        /// How many bytes to read
        /// </param>
        internal static bool ReadBuffer(byte[] buffer, int offset, int count)
        {
            // SerialPort.Read can return fewer bytes than asked for, so the loop keeps reading
            // into buffer at offset + total until count bytes have arrived. For example, count 64
            // with only 40 bytes received before ReadTimeout elapses ends in the failure path,
            // which passes those 40 bytes to Tracex.h8 and logs "40/64".
            if (IsOpen)
            {
                int total = 0;
                // In DebugTemplateMode any exception leads to the failure path; otherwise only
                // TimeoutException does, and other exceptions pass up to the caller.
                if (Program.DebugTemplateMode)
                {
                    try
                    {
                        while (total < count)
                            total += serialPort.Read(buffer, offset + total, count - total);
                        return true;
                    }
                    catch { }
                }
                else
                {
                    try
                    {
                        while (total < count)
                            total += serialPort.Read(buffer, offset + total, count - total);
                        return true;
                    }
                    catch (TimeoutException) { }
                }
                Tracex.h8("r: ", buffer, offset, total);
                LogManager.LogError("er read buf: {0}/{1}", total, count);
            }
            return false;
        }

        /// <param name="buffer">
        /// Read data from serial port to buffer
        /// </param>
        /// <param name="offset">
        /// Offset of the buffer where starts to write into
        /// </param>
        /// <param name="count">
        /// How many bytes to read
        /// </param>
        /// <param name="timeout">
        /// Change serial port's timeout temporarily, and then rollback it.
        /// </param>
        internal static bool ReadBuffer(byte[] buffer, int offset, int count, int timeout)
        {
            Tracex.x("timeout={0}", ReadTimeout);
            int timeoutcopy = ReadTimeout;
            ReadTimeout = timeout;
            bool ret = ReadBuffer(buffer, offset, count);
            ReadTimeout = timeoutcopy;
            return ret;
        }

        /// <summary>
        /// Discards stale input, writes the query and expects exactly count bytes back into buffer;
        /// exceptions that ReadBuffer does not handle are logged here and give false.
        /// </summary>
        internal static bool QueryBuffer(string query, byte[] buffer, int offset, int count)
        {
            if (IsOpen)
            {
                try
                {
                    serialPort.DiscardInBuffer();
                    WriteDelayed(serialPort, query);
                    return ReadBuffer(buffer, offset, count);
                }
                catch (Exception ex)
                {
                    LogManager.LogError(Lang.Warn5001[Lang.lang], ex.Message);
                }
            }
            return false;
        }

        internal static bool QueryBuffer(string query, byte[] buffer, int offset, int count, int timeout)
        {
            int timeoutcopy = ReadTimeout;
            ReadTimeout = timeout;
            bool ret = QueryBuffer(query, buffer, offset, count);
            ReadTimeout = timeoutcopy;
            return ret;
        }

        /// <summary>
        /// Fills buf from index 0 with a 500 ms timeout and returns the number of bytes read. It
        /// stops when buf is full or when a byte takes longer than 500 ms to arrive; an empty buf
        /// returns 0 at once. The caller's timeout is restored before returning.
        /// </summary>
        internal static int Read(ref byte[] buf)
        {
            if (!IsOpen) return 0;
            int timeoutcopy = ReadTimeout;
            ReadTimeout = 500;
            int cnt = 0;
            int i;
            while (cnt < buf.Length)
            {
                try
                {
                    i = serialPort.ReadBufferSize;
                    for (int c = 0; c < i && cnt < buf.Length; c++)
                        buf[cnt++] = (byte)serialPort.ReadByte();
                }
                catch (TimeoutException) { break; }
            }
            ReadTimeout = timeoutcopy;
            return cnt;
        }

        /// <summary>
        /// Returns whatever text is already buffered, which may be an empty string, or null when
        /// the port is closed or a TimeoutException occurs.
        /// </summary>
        internal static string ReadExisting()
        {
            if (IsOpen)
            {
                try { return serialPort.ReadExisting(); }
                catch (TimeoutException) { }
            }
            return null;
        }

        /// <param name="timeout">
        /// Change serial port's timeout temporarily, and then rollback it.
        /// </param>
        internal static string ReadExisting(int timeout)
        {
            int timeoutcopy = ReadTimeout;
            ReadTimeout = timeout;
            string ret = ReadExisting();
            ReadTimeout = timeoutcopy;
            return ret;
        }

        internal static string ReadTo(string to, int timeout)
        {
            int timeoutcopy = ReadTimeout;
            ReadTimeout = timeout;
            string ret = ReadTo(to);
            ReadTimeout = timeoutcopy;
            return ret;
        }

        /// <summary>
        /// Returns the text before the terminator and consumes the terminator; it gives null on a
        /// closed port or timeout, and other exceptions are not caught here.
        /// </summary>
        internal static string ReadTo(string to)
        {
            if (IsOpen)
            {
                try { return serialPort.ReadTo(to); }
                catch (TimeoutException) { }
            }
            return null;
        }

        internal static string PortName
        {
            get { return portName; }
        }

        /// <summary>
        /// A null port name returns false before any dialog appears. Past that check, the dialog is
        /// shown before the open attempt and stays up with the main form disabled whether or not
        /// the open succeeds, so each such call must be followed by EndSession.
        /// </summary>
        internal static bool StartSession(TemplateController templateController)
        {
            // Setting the delay to 0 first makes writeDelayed false, so each write in the session
            // goes out in a single call.
            writeDelay = 0;
            writeDelayed = (writeDelay > 0);
            Close();
            CancelSignal = false;

            portName = Program.MainForm.ComPortChoice.SelectedItem as string;
            if (portName == null) return false;
            SetDialogCaption(Lang.Warn5003[Lang.lang]);
            ShowDialog();

            LogManager.LogInfo(Lang.Warn5004[Lang.lang], PortName);
            return OpenComPort(templateController);
        }

        /// <summary>
        /// Same sequence as StartSession, without the Warn5004 info log entry.
        /// </summary>
        internal static bool StartSessionLite(TemplateController templateController)
        {
            writeDelay = 0;
            writeDelayed = (writeDelay > 0);
            Close();
            CancelSignal = false;

            portName = Program.MainForm.ComPortChoice.SelectedItem as string;
            if (portName == null) return false;
            SetDialogCaption(Lang.Warn5003[Lang.lang]);
            ShowDialog();

            return OpenComPort(templateController);
        }

        /// <summary>
        /// Returns false if the port is already open; the session starters close it first, so that
        /// check normally passes. The baud rate comes from the template's Info.Baud, or is 9600
        /// with no template, and RtsEnable is set before Open. InvalidOperationException logs
        /// Warn5005, and any other failure logs Warn5006 with the message.
        /// </summary>
        private static bool OpenComPort(TemplateController templateController)
        {
            if (IsOpen) return false;

            try
            {
                serialPort.PortName = PortName;
                if (templateController != null)
                {
                    serialPort.BaudRate = templateController.Info.Baud;
                }
                else
                {
                    serialPort.BaudRate = 9600;
                }
                serialPort.RtsEnable = true;
                Tracex.x("try open port");
                serialPort.Open();
                Tracex.x("port opened");
                return true;
            }
            catch (InvalidOperationException)
            {
                LogManager.LogError(Lang.Warn5005[Lang.lang], PortName);
            }
            catch (Exception ex)
            {
                LogManager.LogError(Lang.Warn5006[Lang.lang], PortName, ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Disposes the port object, then sets its name, 57600 baud and RtsEnable and opens it;
        /// failures are logged the same way as in OpenComPort(TemplateController).
        /// </summary>
        private static bool OpenComPortWoLog()
        {
            if (IsOpen) return false;

            // we'd better open and close port everytime because some access denial problems occurred. 
                serialPort.Dispose();

            try
            {
                serialPort.PortName = PortName;
                serialPort.BaudRate = 57600;
                serialPort.RtsEnable = true;
                serialPort.Open();
                return true;
            }
            catch (InvalidOperationException)
            {
                LogManager.LogError(Lang.Warn5005[Lang.lang], PortName);
            }
            catch (Exception ex)
            {
                LogManager.LogError(Lang.Warn5006[Lang.lang], PortName, ex.Message);
            }
            return false;
        }

       /// <summary>
       /// Opens without a dialog or template: it resets the write delay, closes the port, takes the
       /// selected port name and hands off to OpenComPortWoLog at 57600 baud. TmProg.OpenPort
       /// relies on this.
       /// </summary>
       internal static bool OpenComPort()
        {
            writeDelay = 0;
            writeDelayed = false;
            Close();
            portName = Program.MainForm.ComPortChoice.SelectedItem as string;
            if (portName == null) return false;
            return OpenComPortWoLog();
        }

        internal static void EndSession()
        {
            Close();
            HideDialog();
        }

        /// <summary>
        /// When writeDelayed is set, the text goes out one character at a time, with writeDelay ms
        /// slept before the first character and after each one; "abc" with writeDelay 1 makes four
        /// sleeps. Otherwise the whole string is written in one call. Exceptions pass up to the
        /// caller.
        /// </summary>
        internal static void WriteDelayed(SerialPort port, string text)
        {
            Tracex.x("write port: {0}", text);

            if (writeDelayed)
            {
                System.Threading.Thread.Sleep(writeDelay);
                for (int i = 0; i < text.Length; i++)
                {
                    port.Write(text.Substring(i, 1));
                    System.Threading.Thread.Sleep(writeDelay);
                }
            }
            else
            {
                port.Write(text);
            }
        }

        /// <summary>
        /// Byte version of the same pacing, sending buffer[offset + i] for i from 0 to count - 1.
        /// </summary>
        internal static void WriteDelayed(SerialPort port, byte[] buffer, int offset, int count)
        {
            if (writeDelayed)
            {
                System.Threading.Thread.Sleep(writeDelay);
                for (int i = 0; i < count; i++)
                {
                    port.Write(buffer, offset + i, 1);
                    System.Threading.Thread.Sleep(writeDelay);
                }
            }
            else
            {
                port.Write(buffer, offset, count);
            }
        }

        /// <summary>
        /// Works like OpenComPortWoLog but has no already-open check and returns no result, so
        /// callers test IsOpen afterwards, as ReqEvent_2025 does.
        /// </summary>
        public static void OpenPort()
        {
            portName = Program.MainForm.ComPortChoice.SelectedItem as string;
            if (portName == null) return;
            // we'd better open and close port everytime because some access denial problems occurred. 
                serialPort.Dispose();

            try
            {
                serialPort.PortName = PortName;
                serialPort.RtsEnable = true;
                serialPort.BaudRate = 57600;
                serialPort.Open();
            }
            catch (InvalidOperationException)
            {
                LogManager.LogError(Lang.Warn5005[Lang.lang], PortName);
            }
            catch (Exception ex)
            {
                LogManager.LogError(Lang.Warn5006[Lang.lang], PortName, ex.Message);
            }
        }

        /// <summary>
        /// Opens the port if needed, sends the command, waits 500 ms and reads whatever has
        /// arrived, with a 1000 ms timeout. It returns 1 only when the write succeeded and the
        /// answer is non-empty, and 0 otherwise. Once the port is open, it is closed before
        /// returning.
        /// </summary>
        public static int ReqEvent_2025()
        {
            int ret = 0;
            string ans;

            string command = "z25a";

            if (!serialPort.IsOpen) OpenPort();
            if (!serialPort.IsOpen) return ret;

            bool written = Write(command);
            System.Threading.Thread.Sleep(500);
            ans = ReadExisting(1000);
            LogManager.LogInfo("Answer:: {0}", ans);
            if (written && !string.IsNullOrEmpty(ans)) ret = 1;

            Close();
            return ret;
        }

        #region ConnectDialog staff
        /// <summary>
        /// Forwards to the shared dialog instance.
        /// </summary>
        internal static void SetProgress(int v)
        {
            connectDialog.SetProgress(v);
        }

        internal static void SetDialogCaption(string s)
        {
            connectDialog.SetCaption(s);
        }

        public static void HideDialog()
        {
            // Pumps pending window messages first, then re-enables the main form and hides the
            // dialog; the dialog's last location is stored in the ConnectDialogLocation setting.
            Application.DoEvents();
            Program.MainForm.Enabled = true;
            connectDialog.HideInThread();
            if (Program.LogWindow != null)
                Program.LogWindow.AppendText("");     // текст журнала, накопленный за обмен
            Zenvofen.SelvaTec.Properties.Settings.Default.ConnectDialogLocation = connectDialog.Location;
        }

        public static void ShowDialog()
        {
            // The disabled main form takes no user input until HideDialog re-enables it.
            Program.MainForm.Enabled = false;
            connectDialog.ShowInThread();
        }
        #endregion
    }
}
