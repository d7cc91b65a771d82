/* NV Serial Port unit
 */
using System;
using System.IO.Ports;
using System.Management;
using System.Windows.Forms;
using Microsoft.Win32;

namespace TorneVo
{
    static class SerPort
    {
        public delegate void PortEventHandler(string s);
        public delegate void SendEventHandler(string s);
        public delegate void ChangePortEventHandler(string s);

        public static SerialPort serPort = new SerialPort();
        public static int busyWim;
        public static int busyReg;
        public static int busyPortOC;
        static int wimX;
        static string nvPort;
        public static bool opened;
        public static PortEventHandler PortEvent;
        public static SendEventHandler SendEvent;
        public static ChangePortEventHandler ChangePortEvent;
        static Form1 sp = new Form1();
        static string nvVendor = "USB\\VID_2892&PID_00";

        public static byte[] rbuf1 = new byte[65536];
        public static byte[] rbuf2 = new byte[65536];
        static int rcnt1;
        static int rcnt2;
        static int busyD;

        /// <summary>
        /// Fills the port combo box with the system's port names and picks which one to select.
        /// portWim2 runs first so nvPort already holds the detected device port during the loop.
        /// When several names match, the later one in the list wins. For example, with ports COM1,
        /// COM3 and COM5, a saved portName of COM3 and nvPort COM5, sp becomes 1 at COM3 and then 2
        /// at COM5, so COM5 is selected. With no ports at all, the list gets a single COM1 entry
        /// and index 0.
        /// </summary>
        public static void cboxPortInit(Form1 f1)
        {
            string[] ports = SerialPort.GetPortNames();
            int n = 0;
            int sp = 0;
            nvPort = "";
            portWim2();
            f1.cboxPort1.Items.Clear();
            foreach (string port in ports)
            {
                f1.cboxPort1.Items.Add(port);
                if (port == classSet.portName)
                    sp = n;
                if (nvPort != "" && port == nvPort)
                    sp = n;
                n++;
            }
            if (n == 0)    // there are no ports in system
                f1.cboxPort1.Items.Add("COM1");
            f1.cboxPort1.SelectedIndex = sp;
        }


        /// <summary>
        /// Acts only when the chosen name differs from classSet.portName. An open port is closed
        /// before its name changes, because the name is applied to the SerialPort object while it
        /// is closed. r remembers that it was open, so it is reopened afterwards with the saved
        /// baud rate. A closed port stays closed and is only reported as "close".
        /// </summary>
        public static void cboxPortChanged(string text)
        {
            int r = 0;
            if (classSet.portName != text)
            {
                if (serPort.IsOpen)
                {
                    r = 1;
                    CloseComPort();
                }
                classSet.portName = text;
                serPort.PortName = classSet.portName;
                StatusPort("close");
                if (r == 1)
                    OpenPort(0);
            }
        }

        // инициализация значений порта при старте программы
        public static void Init(Form1 f1)
        {
            // This 1200 is replaced a few lines below by classSet.BaudOfPort once the port list
            // and name have been set up.
            serPort.BaudRate = 1200;
            serPort.RtsEnable = true;
            // The handler is subscribed once here. Calling Init again would add it a second time,
            // and every arrival would then be read twice as often.
            serPort.DataReceived += serPort_DataReceived;
            // под Mono событие DataReceived не приходит: тот же приём вызывает таймер
            if (Type.GetType("Mono.Runtime") != null && monoTimer == null)
                monoTimer = new System.Threading.Timer(MonoTick, null, 20, System.Threading.Timeout.Infinite);
            cboxPortInit(f1);                // список портов перечисляет !!!
            // The name and baud are applied only after cboxPortInit has rebuilt the list and run
            // portWim2.
            serPort.PortName = classSet.portName;
            serPort.BaudRate = classSet.BaudOfPort;
            // All busy guards and the opened flag start cleared, so the first open or close call
            // is not refused.
            busyWim = 0;
            busyReg = 0;
            busyPortOC = 0;
            opened = false;
            wimX = 0;
        }

        /// <summary>
        /// Reports "open" or "close" to whoever subscribed to PortEvent. With no subscriber it does
        /// nothing.
        /// </summary>
        private static void StatusPort(string s)
        {
            if (PortEvent != null) PortEvent(s);
        }

        /// <summary>
        /// Passes echo text or the "xxOpening" and "xxClosing" notices to SendEvent, if a
        /// subscriber is set.
        /// </summary>
        private static void SendPort(string s)
        {
            if (SendEvent != null) SendEvent(s);
        }

        // функция смотрит прибыли ли данные в порт
        public static void RecComPort()
        {
            // Takes one chunk of at most 1000 bytes from the port, copies it into rbuf2 and hands
            // it to RfRec.ReceiveBytes. If BytesToRead throws, kk stays 0 and the call only clears
            // busyD. A failed Read still calls ReceiveBytes, with a count of 0. For example, with
            // 1500 bytes waiting, 1000 are read now and 500 stay in the driver for the next call.
            // Read may also return fewer bytes than requested; rcnt1 holds the real count.
            int kk = 0;
            int i;
            byte rb = 0;

            rcnt1 = 0;
            rcnt2 = 0;

            try { kk = serPort.BytesToRead; }
            catch { }

            if (kk == 0)
            {
                busyD = 0;
            }
            else
            {
                // rbuf1 holds 65536 bytes, but each read is capped at 1000.
                if (kk > 1000) rcnt1 = 1000; else rcnt1 = kk;
                try { rcnt1 = serPort.Read(rbuf1, 0, rcnt1); }
                catch { rcnt1 = 0; }
                
                for (i = 0; i < rcnt1; i++)
                {
                    rbuf2[i] = rbuf1[i];
                }
                rcnt2 = rcnt1;

                RfRec.ReceiveBytes(rbuf2, rcnt2);
            }
        }

        /// <summary>
        /// Called on the SerialPort's own event thread, or by MonoTick. The two RecComPort calls
        /// let one event take in up to 2000 bytes.
        /// </summary>
        public static void serPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            RecComPort();
            RecComPort();
        }

        static System.Threading.Timer monoTimer;
        /// <summary>
        /// Polls the port every 20 ms when running under Mono. The timer is one-shot and is rearmed
        /// only after each tick finishes, so ticks never overlap. It keeps rearming even while the
        /// port is closed.
        /// </summary>
        static void MonoTick(object o)
        {
            if (serPort.IsOpen)
                serPort_DataReceived(serPort, null);
            monoTimer.Change(20, System.Threading.Timeout.Infinite);
        }

        // открытие COM порта
        public static void OpenPort(int baud)
        {
            // Opens the port with no parity. A nonzero baud is first stored in
            // classSet.BaudOfPort, and 0 keeps the saved rate. An IOException sets s to "1" and
            // shows the "does not exist" message. Any other caught failure, including
            // InvalidOperationException, leaves s empty and shows the "busy" message. On success,
            // GetPortWim runs before "open" is reported, and opened is set last. The call returns
            // at once if the port is already open.
            string s = "";
            if (serPort.IsOpen)
                return;

            serPort.Parity = Parity.None;

            opened = false;
            if (baud != 0)
            {
                classSet.BaudOfPort = baud;
                serPort.BaudRate = classSet.BaudOfPort;
                StatusPort("close");
            }
            serPort.BaudRate = classSet.BaudOfPort;
            s = "";
            busyPortOC = 1;
            try { serPort.Open(); }
            catch (System.IO.IOException) { s = "1"; }
            catch (UnauthorizedAccessException) { s = "2"; }
            catch (InvalidOperationException) { }

            busyPortOC = 0;
            if (!serPort.IsOpen)
            {
                if (s == "1")
                {
                    MessageBox.Show("Порт не существует, перезапустите устройство. Port don't exist.");
                }
                else
                {
                    MessageBox.Show("Порт занят.\r\nЗакройте COM порт в другой программе\r\nили выберите другой порт. Port busy");
                }
            }
            if (serPort.IsOpen)
            {
                GetPortWim();
                PortLog.PrgLog("\r\n opened port: " + classSet.portName, 0, 1);
                StatusPort("open");
                opened = true;                
            }
        }

        /// <summary>
        /// Like OpenPort(int), but a nonzero parity selects even parity, and the port always opens
        /// at 115200. The rate in force before that goes into classSet.RestoreBaud. For example,
        /// with 9600 saved, a call with (0, 1) stores 9600 in RestoreBaud and opens at 115200 with
        /// even parity. If the open fails, BaudOfPort and the port go back to 9600. If it succeeds,
        /// BaudOfPort stays 115200.
        /// </summary>
        public static void OpenPort(int baud, int parity)
        {
            string s = "";
            if (serPort.IsOpen)
                return;
            if (parity != 0) serPort.Parity = Parity.Even; else serPort.Parity = Parity.None;
            opened = false;
            if (baud != 0)
            {
                classSet.BaudOfPort = baud;
                serPort.BaudRate = classSet.BaudOfPort;
                StatusPort("close");
            }
            classSet.RestoreBaud = classSet.BaudOfPort;
            classSet.BaudOfPort = 115200;
            serPort.BaudRate = 115200;
            s = "";
            busyPortOC = 1;
            try { serPort.Open(); }
            catch (System.IO.IOException) { s = "1"; }
            catch (UnauthorizedAccessException) { s = "2"; }
            catch (InvalidOperationException) { }

            busyPortOC = 0;
            if (!serPort.IsOpen)
            {
                if (s == "1")
                {
                    MessageBox.Show("Порт не существует, перезапустите устройство. Port don't exist.");
                }
                else
                {
                    MessageBox.Show("Порт занят.\r\nЗакройте COM порт в другой программе\r\nили выберите другой порт. Port busy");
                }
            }
            if (serPort.IsOpen)
            {
                GetPortWim();
                PortLog.PrgLog("\r\n opened port: " + classSet.portName, 0, 1);
                StatusPort("open");
                opened = true;
            }
            else
            {
                classSet.BaudOfPort = classSet.RestoreBaud;
                serPort.BaudRate = classSet.BaudOfPort;
            }
        }

        // открытие COM порта, без информационных сообщений
        public static void OpenPortWoInfo(int baud)
        {
            // A quiet open: it shows no messages, sets no busy flag and sends no status event, and
            // it swallows every exception. If the port was already open, Open throws, the throw is
            // swallowed, and opened is still set to true.
            if (baud != 0)
            {
                classSet.BaudOfPort = baud;
                serPort.BaudRate = classSet.BaudOfPort;
            }
            serPort.BaudRate = classSet.BaudOfPort;
            try { serPort.Open(); }
            catch { }
            if (serPort.IsOpen)
            {
                opened = true;
            }
        }

        // опрос открыт/закрыт
        public static bool IsOpen()
        {
            // Reads the SerialPort's own state, not the opened flag, so it reflects ports opened
            // by any of the methods here.
            if (serPort.IsOpen)
                return true;
            else return false;
        }

        // закрывает порт и снова его открывает для сброса буфера приема
        public static void CloseAndOpenPortWoInfo(int baud)
        {
            // Close is not wrapped in try here. A failure while closing propagates to the caller
            // before any reopen is tried.
            serPort.Close();
            opened = false;
            if (baud != 0)
            {
                classSet.BaudOfPort = baud;
                serPort.BaudRate = classSet.BaudOfPort;
            }
            serPort.BaudRate = classSet.BaudOfPort;
            try { serPort.Open(); }
            catch { }
            if (serPort.IsOpen)
            {
                opened = true;
            }
        }

        // открыть порт нажав кнопку в сообщении
        public static int OpenPortFromMsg()
        {
            // Returns 1 if the port is open when the call ends, and 0 otherwise. It uses whatever
            // PortName and BaudRate are already set. While an open or close is in progress it
            // sends "xxOpening" and returns 0 without trying. Only a successful open raises
            // "open"; a failure just clears opened.
            int nn = 0;
            if (busyPortOC != 0)
            {
                SendPort("xxOpening");
                return nn;
            }
            else if (serPort.IsOpen)
            {
                nn = 1;
                return nn;
            }
            else
            {
                try{ serPort.Open(); }
                catch { }
            }
            if (serPort.IsOpen)
            {
                StatusPort("open");
                nn = 1;
                opened = true;
            }
            else opened = false;
            return nn;
        }

        // перезапуск порта
        public static void RestartPort()
        {
            // Acts only when classSet.Restart is 1, then clears it. The port is cycled only if it
            // was open, so a closed port stays closed. The final status is sent in either case.
            if (classSet.Restart == 1)
            {
                if (serPort.IsOpen)
                {
                    CloseComPort();
                    OpenPort(0);
                }
                classSet.Restart = 0;
                if(serPort.IsOpen)
                {
                    StatusPort("open");
                } else
                {
                    StatusPort("close");
                }
            }
        }

        // функция закрытия порта
        public static void CloseComPort()
        {
            // Refuses to run while another open or close is in progress, and sends "xxClosing"
            // instead. Close is called only when opened is true. It still clears opened, reports
            // "close" and resets Connection.UsbPortOpened and UsbSilicon. check_usb_port relies on
            // this order: it sets UsbPortOpened to 2 after this returns, which overrides the 0
            // written here.
            if (busyPortOC != 0)
            {
                SendPort("xxClosing");
                return;
            }
            busyPortOC = 1;
            if (opened)
            {
                try { serPort.Close(); }
                catch { }
            }
            opened = false;
            StatusPort("close");
            Connection.UsbPortOpened = 0;
            Connection.UsbSilicon = 0;
            PortLog.PrgLog("\r\nPort closed", 0, 1);
            busyPortOC = 0;
        }

        // функция закрытия порта
        public static void CloseComPortOnly()
        {
            // Same guard and close as CloseComPort. It sends no status event, writes no log and
            // leaves the Connection fields untouched.
            if (busyPortOC != 0)
            {
                SendPort("xxClosing2");
                return;
            }
            busyPortOC = 1;
            if (opened)
            {
                try { serPort.Close(); }
                catch { }
            }
            busyPortOC = 0;
            opened = false;
        }

        // функция отслеживание вставки/удаления USB_COM порта
        public static void GetPortWim()
        {
            // Uses WMI to find the first serial port whose PNPDeviceID begins with nvVendor, and
            // logs each port's name and ID. If the port's "COMn" name equals classSet.portName, it
            // marks the connection as a watched USB port with UsbPortOpened = 1. Any nonzero
            // busyWim makes a nested call return at once. Any exception inside the query,
            // including WMI being absent under Mono, stops the scan and leaves n at 0.
            string query = "SELECT * FROM Win32_SerialPort";
            string s = "";
            string n1 = "Silicon ";
            string ss, exs;
            string s2 = "";
            string s3 = "(COM";
            int k;
            int n = 0;
            int n2 = 0;

            if (busyWim != 0) return;
            busyWim = 3;
            Connection.UsbPortOpened = 0;
            Connection.UsbSilicon = 0;
            
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
            PortLog.PrgLog("\r\nGet ports info: ", 0, 1);
            Connection.port_usb = 0;
            Connection.str_id = "";
            try // под Mono WMI не реализован (NotImplementedException)
            {
            using (ManagementObjectCollection coll = searcher.Get())
            foreach (ManagementObject usb in coll)
            using (usb)
            {
                s = usb["Name"].ToString();
                PortLog.PrgLog("\r\n" + s, 0, 1);
                ss = usb["PNPDeviceID"].ToString();
                PortLog.PrgLog("\r\n" + ss, 0, 1);
                if (string.Compare(ss, 0, nvVendor, 0, nvVendor.Length) == 0)
                {
                    s2 = s;
                    n = 1;
                    break;
                }
            }
            }
            catch { }
            searcher.Dispose();
            
            if (n == 1)
            {
                s = s2;
                // Cuts the port name out of the trailing parentheses of the WMI name. For example,
                // "USB Serial (COM7)" has length 17 and k = 11, so Substring(12, 4) gives "COM7".
                k = s.IndexOf(s3);
                exs = s.Substring(k + 1, s.Length - k - 2);
                if (exs == classSet.portName)
                {
                    Connection.port_usb = 1;
                    string sss = "\r\n Choise port ZenvoFen ";
                    PortLog.PrgLog(sss, 0, 1);
                    System.Diagnostics.Debug.WriteLine(sss);
                    Connection.UsbPortOpened = 1;
                }
            }
            busyWim = 0;
        }

        public static bool portReg()
        {
            // Returns true when the registry's SERIALCOMM map has a nonempty value named
            // \Device\USBSER000. If busyReg is set, it returns false without looking.
            string keyName = @"HARDWARE\DEVICEMAP\SERIALCOMM";
            string po = "";
            bool rp = false;

            if (busyReg != 0) return rp;
            busyReg = 1;

            RegistryKey rcom = Registry.LocalMachine;
            RegistryKey com = rcom.OpenSubKey(keyName);

            if (com != null)
            {
                po = (string)com.GetValue(@"\Device\USBSER000", "");
                if (po != "") rp = true;
            }
            try { com.Close(); }
            catch { }

            busyReg = 0;
            return rp;
        }

        public static bool portWim()
        {
            // Returns true if WMI lists a serial port whose DeviceID equals classSet.portName. Any
            // WMI failure gives false, so the port then counts as absent.
            string query = "SELECT DeviceID FROM Win32_SerialPort";
            bool result = false;

            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            try
            {
                using (ManagementObjectCollection coll = searcher.Get())
                foreach (ManagementObject usb in coll)
                using (usb)
                {
                    if (usb["DeviceID"].ToString() == classSet.portName)
                    {
                        result = true;
                        break;
                    }
                }
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Same presence test as portWim. check_usb_port uses it in state 2.
        /// </summary>
        public static bool portWim4()
        {
            string query = "SELECT DeviceID FROM Win32_SerialPort";
            bool result = false;

            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            try
            {
                using (ManagementObjectCollection coll = searcher.Get())
                foreach (ManagementObject usb in coll)
                using (usb)
                {
                    if (usb["DeviceID"].ToString() == classSet.portName)
                    {
                        result = true;
                        break;
                    }
                }
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Same presence test again. check_usb_port uses it in state 3.
        /// </summary>
        public static bool portWim5()
        {
            string query = "SELECT DeviceID FROM Win32_SerialPort";
            bool result = false;

            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            try
            {
                using (ManagementObjectCollection coll = searcher.Get())
                foreach (ManagementObject usb in coll)
                using (usb)
                {
                    if (usb["DeviceID"].ToString() == classSet.portName)
                    {
                        result = true;
                        break;
                    }
                }
            }
            catch { }
            return result;
        }

        public static bool portWim2()
        {
            // Looks for the first serial port whose PNPDeviceID begins with nvVendor. If one is
            // found, nvPort gets its "COMn" name, cut out the same way as in GetPortWim. If none
            // is found, nvPort keeps its previous value and the result is false.
            string query = "SELECT * FROM Win32_SerialPort";
            bool result = false;
            string ss = "";

            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            try
            {
                using (ManagementObjectCollection coll = searcher.Get())
                foreach (ManagementObject usb in coll)
                using (usb)
                {
                    ss = usb["PNPDeviceID"].ToString();
                    if (string.Compare(ss, 0, nvVendor, 0, nvVendor.Length) == 0)
                    {
                        ss = usb["Name"].ToString();
                        result = true;
                        break;
                    }
                }
            }
            catch { }
            if (result)
            {
                int k = ss.IndexOf("(COM");
                nvPort = ss.Substring(k + 1, ss.Length - k - 2);
            }
            return result;
        }

        // подготовка данных для записи в выходной буфер и вызов записи в порт
        // вызов для показа выводимых данных (показывается переданное в порт)
            // show=1 - показать на основной форме
        public static void WrPort(byte[] b, int n, int show, int p)
        {
            // Echoes the bytes according to show, then writes n bytes from b if the port is open.
            // show 1 echoes the bytes as text. show 2 echoes only the number p, followed by a
            // newline, and only when classSet.LogViewProg is nonzero. show 3 echoes a hex dump, so
            // {0x41, 0x0D} becomes "41 0D \r\n". Any other value echoes nothing. A closed port or
            // a failed write is silently skipped.
            char[] s = new char[544];
            string sh;
            if (show == 1)
            {
                sh = TextConverter.ByteToStr(b, n);
                SendPort(sh);
            }
            else if(show == 2)
            {
                if (classSet.LogViewProg != 0)
                {
                    sh = p.ToString() + "\r\n";
                    SendPort(sh);
                }
            }
            else if(show == 3)
            {
                string ss = "";
                for (int i = 0; i < n; i++)
                {
                    ss += string.Format("{0:X2} ", b[i]);
                }
                ss += "\r\n";
                SendPort(ss);
            }

            if (serPort.IsOpen)
            {
                try { serPort.Write(b, 0, n); }
                catch { }
            }
        }

        // подготовка данных для записи в выходной буфер и вызов записи в порт
        // вызов для показа выводимых данных (показывается переданное в порт)
        public static void WrPort(string s, int show)
        {
            // Sends a text command ending in CR, plus LF when classSet.CrLf is 1. k is the byte
            // count produced by the conversion. The text is echoed only when show is 1.
            byte[] b = new byte[544];
            string s2 = s + "\r";
            if(classSet.CrLf == 1) s2 += "\n";
            int k = TextConverter.StrToByte(ref b, s2);
            if (show == 1)
            {
                SendPort(s2);
            }
            if (serPort.IsOpen)
            {
                try { serPort.Write(b, 0, k); }
                catch { }
            }
        }

        public static void WrPort(string s)
        {
            // Sends the string exactly as converted, with no line ending and no echo.
            byte[] b = new byte[544];
            int k = TextConverter.StrToByte(ref b, s);
            if (serPort.IsOpen)
            {
                try { serPort.Write(b, 0, k); }
                catch { }
            }
        }

        // запись строки без добавления \r: \r и \n в тексте заменяются на CR и LF
        public static void WrPortWoR(string s, int show)
        {
            // Turns the two-character escapes backslash-r and backslash-n into bytes 13 and 10.
            // For example, the text A, T, backslash, r becomes the bytes 'A', 'T', 13. A backslash
            // followed by any other character drops both characters. A trailing single backslash
            // is dropped. The echo shows the converted bytes.
            byte[] b = new byte[544];
            byte[] b1 = new byte[544];
            bool slash = false;
            int i1 = 0;
            int n = TextConverter.StrToByte(ref b, s);
            for (int i = 0; i < n; i++)
            {
                int tc = b[i];
                if (slash)
                {
                    if (tc == 114) b1[i1++] = 13;  //r...CR
                    else if (tc == 110) b1[i1++] = 10;
                    slash = false;
                }
                else if (tc == 92) slash = true;
                else b1[i1++] = (byte)tc;
            }
            if (show == 1)
            {
                SendPort(TextConverter.ByteToStr(b1, i1));
            }
            if (serPort.IsOpen)
            {
                try { serPort.Write(b1, 0, i1); }
                catch { }
            }
        }

        public static void SendCmdGetStatus()
        {
            // Opens the port with the saved baud if needed, then sends "test 35" with no line
            // ending. If the open fails, the write is skipped.
            if (!IsOpen())
                OpenPort(0);
            WrPort("test 35");
        }

        public static void sendAck()
        {
            // Writes the single byte 'a' with no echo. Nothing is sent if the port is closed.
            byte[] b = new byte[1];
            b[0] = (byte)'a';
            if (serPort.IsOpen)
            {
                try { serPort.Write(b, 0, 1); }
                catch { }
            }
        }

        // processing usb-port
        static object lockerPortWim = new object();
        public static void check_usb_port()
        {
            // Advances a small state machine kept in Connection.UsbPortOpened, at most one step
            // per call. 1 means the watched port is open; if WMI no longer lists it, the port is
            // closed, the state moves to 2 and MessageCode becomes 1. State 2 moves straight to 3,
            // and reopens at once if the port is already back. State 3 keeps waiting until the
            // port reappears. In both, a successful reopen sets state 1 and MessageCode 2, and a
            // failed one sets state 0. In state 0 with no open port, a detected device becomes the
            // selected port but is not opened.
            int oo = 0;

            System.Diagnostics.Debug.WriteLine("UsbPortOpened={0}", Connection.UsbPortOpened);
            //checking the usb-port
            if (Connection.UsbPortOpened == 1)
            {
                if (!portWim())
                {
                    // Порт стал отсутствовать
                    SerPort.CloseComPort();     // just close, already opened
                    Connection.UsbPortOpened = 2;
                    Connection.MessageCode = 1;
                    wimX = 0;
                }
            }
            else if (Connection.UsbPortOpened == 2)
            {
                Connection.UsbPortOpened = 3;
                bool u = portWim4();
                if(u)
                {
                    oo = SerPort.OpenPortFromMsg();
                    if (oo != 0) Connection.UsbPortOpened = 1;
                    else Connection.UsbPortOpened = 0;
                    if (oo != 0) Connection.MessageCode = 2;
                }
            }
            else if (Connection.UsbPortOpened == 3)
            {
                bool u = portWim5();
                if (u)
                {
                    oo = SerPort.OpenPortFromMsg();
                    if (oo != 0) Connection.UsbPortOpened = 1;
                    else Connection.UsbPortOpened = 0;
                    if (oo != 0) Connection.MessageCode = 2;
                }
            }
            else if(Connection.UsbPortOpened == 0 && !opened)
            {
                if (portWim2())
                {
                    // порт подключён
                    classSet.portName = nvPort;
                    serPort.PortName = classSet.portName;
                    // ChangePortEvent is invoked without a null test, so a subscriber must be set
                    // before this branch can run.
                    ChangePortEvent(nvPort);
                    StatusPort("close");
                }
            }
            System.Diagnostics.Debug.WriteLine("exit, UsbPortOpened={0}, msg={1}", 
                Connection.UsbPortOpened, Connection.MessageCode);
            System.Diagnostics.Debug.WriteLine("port opened={0}", serPort.IsOpen);
        }
    }
}
