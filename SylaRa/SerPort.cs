/*
 * Owns the one serial port: it opens and closes it, writes commands and bytes, and turns incoming
 * bytes into framed messages. Received bytes arrive through DataReceived, or under Mono through a
 * 10 ms polling timer, and RecComPort reads them. While Nvrec waits for an answer they go straight
 * to Nvrec; otherwise timerStart appends them to rbuf2, and a 5 ms timer hands the frame to RiRec0
 * once the line goes quiet. The open and close helpers share the opened and busyPortOC flags, and
 * StatusPortEvent and LogSendPortEvent carry state and log text to the form.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.IO.Ports;
using System.Timers;
using System.Threading;
using System.Management;


namespace SylaRa
{
    static class SerPort
    {
        // --- --- --- --- --- --- -| serial port polling and receive |- --- --- --- --- --- --- 
        static SerialPort serPort = new SerialPort();
        /// <summary>
        /// Size of both receive buffers (65536 bytes). A single read is clamped to it, and bytes
        /// past it in one frame are dropped.
        /// </summary>
        public static int MAX_REC_PORT = 0x10000;
        /// <summary>
        /// Raw bytes of the latest read from the port; rcnt1 holds how many were read.
        /// </summary>
        public static byte[] rbuf1 = new byte[MAX_REC_PORT];
        static int rcnt1;
        /// <summary>
        /// Frame being assembled across reads; rcnt2 is its length. Both are guarded by recLock
        /// together with delivery to RiRec0.
        /// </summary>
        public static byte[] rbuf2 = new byte[MAX_REC_PORT];
        static int rcnt2;

        /// <summary>
        /// Nonzero while OpenPort or a close routine is running. OpenPortFromMsg, CloseComPort and
        /// CloseComPortOnly return at once when it is set, logging xxOpening, xxClosing or
        /// xxClosing2.
        /// </summary>
        public static int busyPortOC;
        /// <summary>
        /// Set after a successful open and cleared on close; the close routines call Close only
        /// when it is true.
        /// </summary>
        public static Boolean opened;
        public static Boolean close_after_prog;

        // ------
        static System.Timers.Timer timer = new System.Timers.Timer();
        static System.Timers.Timer timerMono;
        /// <summary>
        /// Guards cntPort, which both the receive path and the timer thread change.
        /// </summary>
        static Mutex mutex = new Mutex();
        /// <summary>
        /// Serializes frame building in timerStart with delivery in Tm_Tick, so a frame is not
        /// handed over while bytes are being appended to it.
        /// </summary>
        static readonly Object recLock = new Object();

        // ------
        static int busyD;

        public static Events.StrHandler StatusPortEvent;
        public static Events.StrHandler LogSendPortEvent;
        // ------  port init
        public static void SerPort_Init()
        {
            WatchPort.WatchPort_Init();
            Conn.Conn_Init();
            // ------
            serPort.RtsEnable = true;
            // The handler runs on the port's own event thread, not on the UI thread.
            serPort.DataReceived += new SerialDataReceivedEventHandler(serPort_DataReceived);
            serPort.PortName = Setts.PortName;
            serPort.BaudRate = Setts.BaudRate;
            serPort.Parity = System.IO.Ports.Parity.None;
            // ------
            busyPortOC = 0;
            opened = false;
            timerInit();
            // под Mono событие DataReceived не приходит: тот же прием еще и по таймеру
            if (Type.GetType("Mono.Runtime") != null && timerMono == null)
            {
                timerMono = new System.Timers.Timer(10);
                // AutoReset is off and the handler restarts the timer only after RecComPort
                // returns, so polls never overlap. The null check keeps a repeated init from
                // creating a second poller.
                timerMono.AutoReset = false;
                timerMono.Elapsed += (s, e) => { RecComPort(); timerMono.Start(); };
                timerMono.Start();
            }
        }

        // ------
        public static void timerInit()
        {
            timer.Elapsed += Tm_Tick;
            // The timer starts enabled, but its first tick stops it again while cntPort is 0;
            // timerStart restarts it when bytes arrive.
            timer.Interval = 5; /* ms */
            timer.AutoReset = true;
            timer.Enabled = true;
        }

        // ------
        public static void SetPortName(String portName)
        {
            serPort.PortName = portName;
        }

        // ------
        static void StatusPort(String s)
        {
            // Carries state words such as open and close to the form; with no subscriber nothing
            // happens.
            if (StatusPortEvent != null)
            {
                StatusPortEvent(s); // send signal to main form
            }
        }

        // ------
        public static void LogSendPort(String s)
        {
            if (LogSendPortEvent != null)
                LogSendPortEvent(s); // send signal to main form
        }

        // ------
        public static void LogSendPort(Byte[] buf, Int32 len)
        {
            String s = Str.ByteToStr(buf, len);
            if (LogSendPortEvent != null)
                LogSendPortEvent(s); // send signal to log window
        }
        // ------ check receive flag
        static int cntPort;
        /// <summary>
        /// Delivers the frame after two ticks with no new bytes. Example: a chunk sets cntPort to
        /// 1, the next tick makes it 2, and the following tick makes it 3, which resets it to 0,
        /// stops the timer and calls RecComTimer. A chunk arriving in between puts it back to 1 and
        /// the wait starts over.
        /// </summary>
        static void Tm_Tick(Object sender, ElapsedEventArgs e)
        {
            Boolean tend = false;
            // -----
            if (cntPort == 0)
            {
                timer.Stop();
                return;
            }
            // ----- semaphore
            mutex.WaitOne();
            cntPort++;
            if (cntPort >= 3)
            {
                tend = true;
                cntPort = 0;
            }
            // -----
            mutex.ReleaseMutex();
            // -----
            if (tend)
            {
                timer.Stop();
                lock (recLock)
                {
                    RecComTimer();
                }
            }
        }

        // ------
        public static void timerStart(Byte[] rbuf1, Int32 rcnt1)
        {
            // Appends a chunk to the frame in rbuf2 and restarts the idle count. If no frame was
            // in progress (cntPort was 0), the buffer is emptied first and the timer is started
            // after the copy; otherwise the bytes continue the current frame.
            Int32 stt, i;
            Byte by;
            // -----
            stt = 0;
            // -----
            mutex.WaitOne();
            // -----
            if (cntPort != 0)
                stt = 1;
            cntPort = 1;
            // -----
            mutex.ReleaseMutex();
            // -----
            lock (recLock)
            {
            if (stt==0)
                rcnt2 = 0;
            // ------
            for (i = 0; i < rcnt1; i++)
            {
                by = rbuf1[i];
                // A start byte closes any frame already buffered: 0xFA while Conn.FlagRfBoot is
                // set, 0xC2 otherwise. The buffered frame is delivered at once, and the new frame
                // begins with this byte.
                if (Conn.FlagRfBoot)
                {
                    if ((by == 0xFA) && (rcnt2 != 0))
                    {
                        RecComTimer();
                        rcnt2 = 0;
                    }
                }
                else
                    if ((by == 0xC2) && (rcnt2 != 0))
                    {
                        RecComTimer();
                        rcnt2 = 0;
                    }
                // ------
                if (rcnt2 < MAX_REC_PORT)
                    rbuf2[rcnt2++] = by; 
            }
            }
            if (stt == 0)
            {
                timer.Enabled = true;
                timer.Start();
            }
        }
        // ------
        public static void RecComTimer()
        {
            // The frame goes to RiRec0.ReadMessage only while RiRec0.WaitAns is nonzero and the
            // frame starts with 0xC2 or 0xFA; otherwise it is ignored and the next frame
            // overwrites it. Both start bytes are accepted here, whatever FlagRfBoot is.
            if (RiRec0.WaitAns != 0)
            {
                if ((rbuf2[0] == 0xC2) || (rbuf2[0] == 0xFA))
                {
                    RiRec0.ReadMessage(rbuf2, rcnt2);
                }
            }
        }
        // ------
        public static void RecComPort()
        {
            // Reads whatever the driver holds into rbuf1. If BytesToRead throws, for example on a
            // closed port, that counts as no data. A read is clamped to MAX_REC_PORT, and the
            // remainder is picked up by the next event or poll.
            Int32 len;
            // ------
            len = 0;
            rcnt1 = 0;
            try
            {
                len = serPort.BytesToRead;
            }
            catch
            {
            }
            if (len == 0)
                return;
            // ------
            if (len > MAX_REC_PORT)
                rcnt1 = MAX_REC_PORT;
            else
                rcnt1 = len;
            // ------
            try
            {
                // Read may return fewer bytes than requested, so rcnt1 is replaced by the actual
                // count; a read error discards the chunk.
                rcnt1 = serPort.Read(rbuf1, 0, rcnt1);
            }
            catch
            {
                rcnt1 = 0;
                return;
            }
            // ------
            if (Nvrec.WaitAnsNv)
            {
                Nvrec.ReadMessage(rbuf1, rcnt1);
                return;
            }
            timerStart(rbuf1, rcnt1);

        }
        // ------
        public static void serPort_DataReceived(Object sender, SerialDataReceivedEventArgs e)
        {
            // Called on the port's event thread each time the driver reports data.
            RecComPort();
        }
        // ------
        public static void OpenPort(Int32 baud)
        {
            // Opens the port with the saved name and Setts.BaudRate and reports the outcome. If
            // the port is already open, it only reports open.
            String sterr = "";
            Tracex.d("[port] ---- Is_port_open? ");
            if (serPort.IsOpen)
            {
                StatusPort("open"); // send message to main window
                opened = true;
                return;
            }
            opened = false;
            serPort.BaudRate = Setts.BaudRate;
            sterr = "";
            // busyPortOC stays set for the whole Open call, so the message-driven open and the
            // close routines back off in the meantime.
            busyPortOC = 1;
            // ------
            serPort.Dispose();
            // ------
            Tracex.d("[port] ---- opening port... ");
            try
            {
                serPort.Open();
            }
            catch (IOException)
            {
                sterr = "1";
            }
            catch (UnauthorizedAccessException)
            {
                sterr = "2";
            }
            catch (InvalidOperationException)
            {
            }
            busyPortOC = 0;
            // ------
            Tracex.d("[port] ---- 2,Is_port_open? ");
            // An IOException leads to the not-exist message. UnauthorizedAccessException,
            // InvalidOperationException, or a port that stays closed with no exception all show
            // the busy message. Other exception types are not caught here and reach the caller.
            if (!serPort.IsOpen)
            {
                if (sterr == "1")
                    MessageBox.Show("Порт не существует, перезапустите устройство. Port don't exist.");
                else
                    MessageBox.Show("Порт занят.\r\nЗакройте COM порт в другой программе\r\nили выберите другой порт. Port busy");
            }
            // ------
            Tracex.d("[port] ---- 3, Is_port_open? ");
            if (serPort.IsOpen)
            {
                Tracex.d("[port] ---- port opened, get ports ");
                // On success the port list is refreshed through WatchPort, the opening is logged
                // to PortLog with the port name, and the form is told the port is open.
                WatchPort.GetPortWim();
                Tracex.d("[port] ---- get ports ok ");
                PortLog.PrgLog("opened port: " + Setts.PortName, 0, 1);
                Tracex.d("[port] ---- opened, update status ");
                StatusPort("open"); // send message to main window
                opened = true;
            }
        }
        // ------
        public static void OpenPortWoInfo(Int32 baud)
        {
            // Opens with no dialogs or status events. A nonzero baud is first saved to
            // Setts.BaudRate, while 0 keeps the saved rate. Open failures are swallowed, and
            // opened is only set here, never cleared.
            if (baud != 0)
            {
                Setts.BaudRate = baud;
                serPort.BaudRate = Setts.BaudRate;
            }
            serPort.BaudRate = Setts.BaudRate;
            serPort.Dispose();
            Tracex.d("[port] OpenPortWoInfo, opening port... ");
            try
            {
                serPort.Open();
            }
            catch
            {
            }
            if (serPort.IsOpen)
                opened = true;
        }
        /// <summary>
        /// Reflects the real port state, which the opened flag may not match.
        /// </summary>
        public static Boolean IsOpen()
        {
            if (serPort.IsOpen)
                return true;
            return false;
        }
        // ------
        public static void CloseAndOpenPortWoInfo(Int32 baud)
        {
            // Closes the port, applies the new or saved baud rate and reopens it the same way as
            // OpenPortWoInfo. The caller sees the result only through opened or IsOpen.
            serPort.Close();
            opened = false;
            if (baud != 0)
            {
                Setts.BaudRate = baud;
                serPort.BaudRate = Setts.BaudRate;
            }
            serPort.BaudRate = Setts.BaudRate;
            serPort.Dispose();
            Tracex.d("[port] CloseAndOpenPortWoInfo, opening port... ");
            try
            {
                serPort.Open();
            }
            catch
            {
            }
            if (serPort.IsOpen)
                opened = true;
        }
        // ------
        public static Boolean OpenPortFromMsg()
        {
            // Returns true when the port is open afterwards. It returns false without trying while
            // busyPortOC is set; otherwise it makes up to two open attempts, sending open status
            // on success.
            Boolean stt = false;
            // ------
            if (busyPortOC != 0)
            {
                LogSendPort("xxOpening");
                return stt;
            }
            if (serPort.IsOpen)
            {
                stt = true;
                return stt;
            }
            // ----------- ком порт е открываетсяс первого раза
            serPort.Dispose();
            Tracex.d("[port] OpenPortFromMsg, opening port... ");
            try
            {
                serPort.Open();
            }
            catch
            {
            }
            if (serPort.IsOpen)
            {
                StatusPort("open"); // send message to main window
                stt = true;
                opened = true;
                return stt;
            }
            opened = false;
            // ------
            if (serPort.IsOpen)
            {
                stt = true;
                return stt;
            }
            // ------
            serPort.Dispose();
            Tracex.d("[port] OpenPortFromMsg2, opening port... ");
            try
            {
                serPort.Open();
            }
            catch
            {
            }
            if (serPort.IsOpen)
            {
                StatusPort("open"); // send message to main window
                stt = true;
                opened = true;
            }
            else
                opened = false;
            return stt;
        }


        // ------
        public static void RestartPort()
        {
            // Acts only when Setts.Restart is set. An open port is closed and reopened through
            // OpenPort, with its messages; a closed port stays closed. Either way the flag is
            // cleared and the current state is sent to the form.
            if (Setts.Restart != true)
                return;
            if (serPort.IsOpen)
            {
                CloseComPort();
                OpenPort(0);
            }
            Setts.Restart = false;
            if (serPort.IsOpen)
                StatusPort("open"); // send message to main window
            else
                StatusPort("close"); // send message to main window
        }
        //---------------------------------------
        public static void CloseComPort()
        {
            // Closes the port, then sends close status, resets WatchPort.UsbPortOpened to 0 and
            // writes a PortLog entry. The form is told closed even when opened was already false.
            if (busyPortOC != 0)
            {
                LogSendPort("xxClosing");
                return;
            }
            busyPortOC = 1;
            // ------------
            if (opened)
            {
                try
                {
                    serPort.Close();
                }
                catch
                {
                }
            }
            opened = false;
            StatusPort("close"); // send message to main window
            WatchPort.UsbPortOpened = 0;
            PortLog.PrgLog("Port closed", 0, 1);
            busyPortOC = 0;
        }
        //---------------------------------------
        public static void CloseComPortOnly()
        {
            // Same as CloseComPort, but without the status event, the UsbPortOpened reset and the
            // log entry.
            if (busyPortOC != 0)
            {
                LogSendPort("xxClosing2");
                return;
            }
            busyPortOC = 1;
            // ------------
            if (opened)
            {
                try
                {
                    serPort.Close();
                }
                catch
                {
                }
            }
            busyPortOC = 0;

            opened = false;
        }
        /// <summary>
        /// Logs the outgoing bytes in the form chosen by show, then always writes them. Show 1 logs
        /// Str.ByteToStr text; 2 logs only the number p, and only when Setts.LogViewProg is on; 3
        /// logs hex pairs; any other value logs nothing.
        /// </summary>
        public static void WrPort(Byte[] b, Int32 len, Int32 show, Int32 p)
        {
            Char[] c = new Char[2 * 256 + 32];
            Int32 j;
            // ------------
            if (show == 1)
            { // порт и ств моделей
                LogSendPort(Str.ByteToStr(b, len));
            }
            else if (show == 2)
            {
                if (Setts.LogViewProg == true)
                {
                    LogSendPort(p.ToString() + "\r\n");
                }

            }
            else if (show == 3)
            { // программирование
                String s2 = "";
                for (j = 0; j < len; j++)
                {
                    s2 += String.Format("{0:X2} ", b[j]);
                }
                s2 += "\r\n";
                LogSendPort(s2);
            }
            // ------
            WrPort(b, len);
        }
        /// <summary>
        /// Sends a text command ended with CR, plus LF when Setts.CrLf is on, so AT becomes AT\r\n.
        /// The ended text is converted by Str.StrToByte into a 544-byte buffer and is also what
        /// gets logged when show is 1.
        /// </summary>
        public static void WrPort(String s, Int32 show)
        {
            Byte[] b = new Byte[2 * 256 + 32];
            String s2;
            // ---- get byte array
            s2 = s + "\r";
            if (Setts.CrLf)
                s2 += "\n";
            Int32 j = Str.StrToByte(ref b, s2);

            if (show == 1)
            {
                LogSendPort(s2);
            }
            // ------
            WrPort(b, j);
        }
        /// <summary>
        /// Sends the text as given, with no line ending. It does nothing while the port is closed,
        /// and write errors are ignored.
        /// </summary>
        public static void WrPort(String s)
        {
            if (!serPort.IsOpen)
                return;
            Byte[] b = new Byte[2 * 256 + 32];
            // ---- get byte array
            Int32 j = Str.StrToByte(ref b, s);
            try
            {
                serPort.Write(b, 0, j);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Write byte array to port
        /// </summary>
        /// <param name="buf">buffer</param>
        /// <param name="len">lenght</param>
        public static void WrPort(Byte[] buf, Int32 len)
        {
            // Nothing is sent while the port is closed, and write exceptions are swallowed, so
            // callers get no sign of failure.
            if (!serPort.IsOpen)
                return;
            try
            {
                serPort.Write(buf, 0, len);
            }
            catch
            {
            }
        }
        //---------------------
        public static void WrPortWoR(String s, Int32 show)
        {
            // Sends text after turning the two-character escapes \r and \n into CR and LF bytes. A
            // backslash followed by any other character drops both characters, and a trailing
            // backslash is dropped. Example: the four characters AT\r become the three bytes 41 54
            // 0D.
            Byte[] b1 = new Byte[2 * 256 + 32], b2 = new Byte[2 * 256 + 32];
            Int32 i, cnt, n1, n2;
            Boolean cc = false;

            String s2;

            cnt = 0;
            n1 = Str.StrToByte(ref b1, s);
            for (i = 0; i < n1; i++)
            {
                Int32 j = b1[i];
                if (cc)
                {
                    if (j == 0x72)// \r
                    {
                        b2[cnt++] = 0x0d;
                    }
                    else if (j == 0x6E)// \n
                    {
                        b2[cnt++] = 0x0a;
                    }
                    cc = false;
                }
                else
                {
                    if (j == 0x5C) // '\\'
                    {
                        cc = true;
                    }
                    else
                    {
                        b2[cnt++] = (Byte)j;
                    }
                }
            }
            // The converted bytes, not the original text, are what gets logged and written.
            n2 = cnt;
            s2 = Str.ByteToStr(b2, n2); ;
            if (show == 1)
            {
                LogSendPort(s2);
            }
            if (serPort.IsOpen)
            {
                try
                {
                    serPort.Write(b2, 0, n2);
                }
                catch
                {
                }
            }
        }
        // ------ кнопка записать лог кнопка на форме
        public static void BtnLogClick()
        {
            // Toggles both the port and the data log file from the form button, and does nothing
            // while Conn.IsRfConnect returns true.
            if (Conn.IsRfConnect())
                return;
            if (SerPort.IsOpen())
            {
                SerPort.CloseComPort();
                RecDataLog.CloseLogFile();
            }
            else
            {
                SerPort.OpenPort(0);
                if (SerPort.IsOpen())
                {
                    // The log file is opened only if the port really opened.
                    RecDataLog.CheckOpenLogFile();
                }
            }
        }

    } // class
} // namespace
