/*
 * Wraps one shared SerialPort for the whole program: it fills Form1's port combo box, opens,
 * closes and reopens the port at the baud rate stored in classSet, writes byte and text frames,
 * and reads incoming bytes from the port's DataReceived event. Each read copies at most 100 bytes
 * into rbuf2, passes them to conn.RecAnswerProg while an answer is awaited and to
 * loggerView.logger, and sends an 'a' byte back when the last byte is 0x0D or 0x14 and
 * conn.send_ack is set. WMI Win32_SerialPort queries and a registry read tell whether ports exist,
 * matching PNPDeviceID against the nvVendor prefix or Name against "Silicon ". check_usb_port uses
 * these results to run a state machine kept in conn.UsbPortOpened and conn.UsbSilicon, closing the
 * port when the device vanishes and reopening it when it returns. Form controls change only
 * through the EvUpdMainForm and EvUpdCboxPort delegates, which are invoked without a null check
 * and so must be assigned before Init or any open or close call.
 */
using System;
using System.IO.Ports;
using System.IO;
using Microsoft.Win32;
using System.Management; 

namespace TorneVo
{
    static class SerPort
    {
        /// <summary>
        /// The single port every method here works on; its PortName and BaudRate are kept in step
        /// with classSet.portName and classSet.BaudOfPort.
        /// </summary>
        public static SerialPort serPort = new SerialPort();
        private static Form1 sp = new Form1();
        /// <summary>
        /// Re-entry guards set to 1 while a WMI query, a registry read or an open/close is running;
        /// GetPortWim, portReg, CloseComPort, CloseComPortOnly and OpenPortFromMsg return early
        /// while their flag is set, whereas portWim and portWim2 set and clear busyWim without
        /// testing it first.
        /// </summary>
        public static int busyWim;
        public static int busyReg;
        public static int busyPortOC;
        /// <summary>
        /// COM name of the first port whose PNPDeviceID starts with nvVendor, written only by
        /// portWim2; an empty string means no such port has been found since cboxPortInit last
        /// cleared it.
        /// </summary>
        private static String nvPort;
        /// <summary>
        /// Compared only as a prefix, over its own length, against each port's PNPDeviceID.
        /// </summary>
        private static String nvVendor = "USB\\VID_2892&PID_00";

        /// <summary>
        /// rbuf1 receives the raw Read and rbuf2 holds the copy handed to the consumers; only the
        /// first 100 bytes of each are used per read.
        /// </summary>
        public static byte[] rbuf1 = new byte[4096];
        public static byte[] rbuf2 = new byte[4096];

        /// <summary>
        /// True only after an open call actually succeeded; check_usb_port looks at it before
        /// auto-selecting the device port.
        /// </summary>
        public static bool opened;


        /// <summary>
        /// In this file the int is a command code: 1 with "open" or "close" reports port state, 5
        /// with text sends that text to the display window.
        /// </summary>
        public delegate void portEvent(int i, string s);                      // обработчик пользовательского события //  для доступа к контролам главной формы из соседних классов
        public static portEvent EvUpdMainForm;

        /// <summary>
        /// Receives the port name that check_usb_port has switched to, so the combo box can show
        /// it.
        /// </summary>
        public delegate void portNameEvent(string s);                          // обработчик пользовательского события //  для доступа к контролам главной формы из соседних классов
        public static portNameEvent EvUpdCboxPort;

        /// <summary>
        /// rcnt1 is the byte count actually read and rcnt2 the count copied to rbuf2; both are
        /// reset at the start of every RecComPort call, and busyD is set to 0 when a read finds
        /// nothing or fails.
        /// </summary>
        private static int rcnt1;
        private static int rcnt2;
        private static int busyD;    

      
//-----------------------------------------

        public static void cboxPortInit(Form1 f1)                             // инициализация комбо-бокса выбора порта
        {
            string[] rsp = SerialPort.GetPortNames();
            int cnt = 0;
            int ind = 0;
            // nvPort is cleared first so that, if portWim2 finds no device, a port name left from
            // an earlier scan does not steer the selection.
            nvPort = "";
            portWim2();           
     
            f1.cboxPort1.Items.Clear();

            // Both matches write ind, so when the saved name and the device port are different
            // entries, the later one in the list wins: with COM1, COM3, COM5, saved COM5 and
            // device COM3, COM3 sets ind to 1 and then COM5 sets it to 2. With no match, ind stays
            // 0 and the first entry is chosen.
            foreach (string s in rsp)
            {
                f1.cboxPort1.Items.Add(s);
                if (s == classSet.portName)
                {
                    ind = cnt;
                }
                if(nvPort != "")
                {
                    if(s == nvPort)
                    {
                        ind = cnt;
                    }
                }
                cnt++;
            }
            // With no ports present, "COM1" is added so that index 0 still exists for the
            // SelectedIndex assignment below.
            if (cnt == 0)
            {
                f1.cboxPort1.Items.Add("COM1");
            }

            f1.cboxPort1.SelectedIndex = ind;         
        }

// ---------------------------------

        public static void cboxPortChanged(string text)         // выбор порта
        {
            int oldopened = 0;

            // Acts only on a real change of name; SerialPort does not allow PortName to change
            // while open, so an open port is closed first and reopened afterwards with
            // OpenPort(0), which keeps the stored baud rate.
            if (classSet.portName != text)
            {
                if (serPort.IsOpen)
                {
                    oldopened = 1;
                    CloseComPort();
                }
                classSet.portName = text;
                serPort.PortName = classSet.portName;
                EvUpdMainForm.Invoke(1, "close");
                if (oldopened == 1)
                {
                    OpenPort(0);
                }
            }
        }

        // ---------------------------------

        public static void Init(Form1 f1)                         // ининциализация порта
        {
            // The 1200 rate set here is replaced by classSet.BaudOfPort below; the handler is
            // attached with +=, so each further call of Init would add another handler and make
            // every receive run twice as often.
            serPort.BaudRate = 1200;
            serPort.RtsEnable = true;
            serPort.DataReceived += new SerialDataReceivedEventHandler(serPort_DataReceived);  
            cboxPortInit(f1);
            serPort.PortName = classSet.portName;
            serPort.BaudRate = classSet.BaudOfPort;      
            busyWim = 0;
            busyReg = 0;
            busyPortOC = 0;
            opened = false;
        }

        public static void RecComPort()
        {
            int n = 0;
            int k;
            byte b = 0;

            rcnt1 = 0;
            rcnt2 = 0;
            try 
            {
                // BytesToRead throws when the port is closed; the exception leaves n at 0, so the
                // method returns without reading.
                n = serPort.BytesToRead;
            }
            catch(Exception)
            {
            }

            if (n == 0)
            {
                busyD = 0;
                return;
            }
            else
            {
                // At most 100 bytes are read per call; any bytes beyond that stay in the driver
                // buffer for the next call.
                if(n > 100)                                                    // возможно, макс - 89
                    rcnt1 = 100;
                else
                    rcnt1 = n;
                try
                {
                    // Read may return fewer bytes than requested, so rcnt1 is replaced with the
                    // count actually delivered.
                    rcnt1 = serPort.Read(rbuf1, 0, rcnt1);
                }
                catch (Exception)
                {
                    busyD = 0;
                    return;
                }

                for (k = 0; k < rcnt1; k++)
                {
                    rbuf2[k] = rbuf1[k];
                }
                rcnt2 = rcnt1;

                // The received bytes go to the protocol handler only while conn.WaitAnswer is
                // nonzero; the logger below gets them either way.
                if (conn.WaitAnswer != 0)
                {
                    conn.RecAnswerProg(rbuf2, rcnt2);
                }
                // Only the final byte of this chunk is checked, so a 0x0D or 0x14 terminator
                // triggers the ack only if it lands last in one read. For a chunk ending ...0x41
                // 0x0D with conn.send_ack true, a single 'a' is written back.
                if ((rcnt2 > 0) && (rcnt2 <= 100))
                {
                    b = rbuf2[rcnt2 - 1];
                }
                if (b == 0x0d)                                      // если послледний байт 0x0d - эмуляция USB+подтверждение приема USB
                {
                    if (conn.send_ack)
                    {
                        sendAck();
                    }
                }
                else if (b == 0x14)                                // если послледний байт 0x14 - так-же, как для ккд 14.
                {
                    if (conn.send_ack)
                    {
                        sendAck();
                    }
                }
                loggerView.logger(rbuf2, rcnt2);                  // логер - вывод на экран + по кнопке "View" в гл. форме в отд. файл
            }
        }

        public static void serPort_DataReceived(object sender, SerialDataReceivedEventArgs e)      // прием порта
        {
                // SerialPort raises DataReceived on a worker thread, so this handler and the
                // consumers it calls run off the UI thread. The second call picks up bytes left by
                // the 100-byte cap or arriving in between: with 150 bytes waiting, the first call
                // reads 100 and the second reads 50.
                RecComPort();
                RecComPort();
        }

        // ---------------------------------

        public static void OpenPort(int baud)                       // откр. порта,  отправка ПОЛ
        {
            string sname = "";

            // An already open port is left untouched, so a new baud value passed in is neither
            // stored nor applied.
            if (serPort.IsOpen == true)
            {
                return;
            }
            // Parity is reset to None on every open through this overload, undoing Even parity set
            // by the two-argument overload.
            serPort.Parity = Parity.None;
            opened = false;         
            // A nonzero baud becomes the new stored rate and the form is told "close"; 0 means
            // keep classSet.BaudOfPort.
            if (baud != 0)
            {
                classSet.BaudOfPort = baud;            
                serPort.BaudRate = classSet.BaudOfPort;
                EvUpdMainForm.Invoke(1, "close");
            }
            serPort.BaudRate = classSet.BaudOfPort;
            sname = "";
            // busyPortOC stays 1 for the duration of Open so that CloseComPort and OpenPortFromMsg
            // called meanwhile return without acting.
            busyPortOC = 1;
            try
            {
                serPort.Open();
            }
            catch (System.IO.IOException)
            {
                // sname records the failure kind: "1" for IOException, shown as "port does not
                // exist"; "2" for access denied, and an InvalidOperationException, which leaves it
                // empty, both fall to the "port busy" message.
                sname = "1";
            }
            catch (System.UnauthorizedAccessException)
            {
                sname = "2";
            }
            catch (System.InvalidOperationException)
            {
            }
            busyPortOC = 0;
            if (serPort.IsOpen == false)
            {
                if (sname == "1")
                {
                    System.Windows.Forms.MessageBox.Show("Порт не существует, перезапустите устройство. Port don't exist.");
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Порт занят.\r\nЗакройте COM порт в другой программе\r\nили выберите другой порт. Port busy");
                }
            }
            if (serPort.IsOpen == true)
            {
                // After a successful open, GetPortWim decides whether this port is the device or a
                // "Silicon " adapter and sets the conn flags that check_usb_port then follows;
                // conn.msg is reset to 0 before the form is told "open".
                GetPortWim();
                PortLog.PrgLog("\r\n opened port: " + classSet.portName, 0, 1);
                conn.msg = 0;
                EvUpdMainForm.Invoke(1, "open");
                opened = true;
            }
        }

        public static void OpenPort(int baud, int parity)                       // откр. порта,  отправка ПОЛ
        {
            string sname = "";

            if (serPort.IsOpen == true)
            {
                return;
            }
            // Same sequence as OpenPort(int), except that any nonzero parity selects Even parity
            // and 0 selects None.
            if (parity != 0)
            {
                serPort.Parity = Parity.Even;
            }
            else
            {
                serPort.Parity = Parity.None;
            }
            opened = false;
            if (baud != 0)
            {
                classSet.BaudOfPort = baud;
                serPort.BaudRate = classSet.BaudOfPort;
                EvUpdMainForm.Invoke(1, "close");
            }
            serPort.BaudRate = classSet.BaudOfPort;
            sname = "";
            busyPortOC = 1;
            try
            {
                serPort.Open();
            }
            catch (System.IO.IOException)
            {
                sname = "1";
            }
            catch (System.UnauthorizedAccessException)
            {
                sname = "2";
            }
            catch (System.InvalidOperationException)
            {
            }
            busyPortOC = 0;
            if (serPort.IsOpen == false)
            {
                if (sname == "1")
                {
                    System.Windows.Forms.MessageBox.Show("Порт не существует, перезапустите устройство. Port don't exist.");
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Порт занят.\r\nЗакройте COM порт в другой программе\r\nили выберите другой порт. Port busy");
                }
            }
            if (serPort.IsOpen == true)
            {
                GetPortWim();
                PortLog.PrgLog("\r\n opened port: " + classSet.portName, 0, 1);
                conn.msg = 0;
                EvUpdMainForm.Invoke(1, "open");
                opened = true;
            }
        }

        public static void OpenPortWoInfo(int baud)       // откр. порта, без информации о процедуре
        {
            // Unlike OpenPort, this shows no dialogs, raises no form events, sets no busy flag and
            // runs no WMI check. Any exception from Open is swallowed, including the one thrown
            // when the port is already open, and opened then keeps its previous value.
            if (baud != 0)
            {
                classSet.BaudOfPort = baud;
                serPort.BaudRate = classSet.BaudOfPort;
            }
            serPort.BaudRate = classSet.BaudOfPort; 
            try
            {
                serPort.Open();
            }
            catch
            {
            }
            if (serPort.IsOpen == true)
            {
                opened = true;
            }
        }

        public static bool IsOpen()
        {
            if (serPort.IsOpen == true)
            {
                return true;
            }
            return false;
        }

        public static void CloseAndOpenPortWoInfo(int baud)       // закр. порта, откр. порта, без информации о процедуре
        {
            // Closing first lets the new baud rate take effect on the fresh open; opened stays
            // false if the reopen fails.
            serPort.Close();
            opened = false;
            if (baud != 0)
            {
                classSet.BaudOfPort = baud;
                serPort.BaudRate = classSet.BaudOfPort;
            }
            serPort.BaudRate = classSet.BaudOfPort;
            try
            {
                serPort.Open();
            }
            catch
            {
            }
            if (serPort.IsOpen == true)
            {
                opened = true;
            }
        }

        public static int OpenPortFromMsg()    // открыть порт по WM... - плюс отмена кнопок главной формы... - нет!?
        {
            // Returns 1 when the port is open after the call, whether already or newly; returns 0
            // while an open or close is in progress or when Open fails. Baud rate and parity are
            // left as they are.
            int ret = 0;

            if (busyPortOC != 0)
            {
                return ret;
            }
            if (serPort.IsOpen == true)
            {
                ret = 1;
                return ret;
            }
            try
            {
                serPort.Open();
            }
            catch
            {
            }
            if (serPort.IsOpen == true)
            {
                EvUpdMainForm.Invoke(1, "open");
                ret = 1;
                opened = true;
            }
            else
            {
                opened = false;
            }
            return ret;
        }

        // ---------------------------------

        public static void RestartPort()            // перезапустить порт          
        {
            // Runs only when classSet.Restart is 1 and always clears it; the port is cycled only
            // if it was open, and the form is told the final state, after the "close" and "open"
            // already sent by CloseComPort and OpenPort.
            if (classSet.Restart == 1)
            {
                if (serPort.IsOpen == true)
                {
                    CloseComPort();
                    OpenPort(0);
                }
                classSet.Restart = 0;
                if(serPort.IsOpen == true)
                {             
                    EvUpdMainForm.Invoke(1, "open");
                }
                else
                {
                    EvUpdMainForm.Invoke(1, "close");
                }
            }
        }

        public static void CloseComPort()                               // закрыть порт, + устройство + кнопки главной формы
        {
            // Apart from closing, this tells the form "close", logs it and resets
            // conn.UsbPortOpened and conn.UsbSilicon to 0; check_usb_port calls it first and sets
            // its state to 2 afterwards, and that order matters because the reset here would
            // otherwise wipe the new state.
            if (busyPortOC != 0)
            {
                return;
            }
            busyPortOC = 1;
            if (serPort.IsOpen == true)
            {
                try
                {
                    serPort.Close();
                }
                catch
                {
                }
            }
            EvUpdMainForm.Invoke(1, "close");
            conn.UsbPortOpened = 0;
            conn.UsbSilicon = 0;
            PortLog.PrgLog("\r\nPort closed", 0, 1);
            busyPortOC = 0;
            opened = false; 
        }

        public static void CloseComPortOnly()                // закрыть порт, только
        {
            // Closes the port and clears opened only: no form event, no log entry, and the conn
            // flags are left as they are.
            if (busyPortOC != 0)
            {
                return;
            }
            busyPortOC = 1;
            if (serPort.IsOpen == true)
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


        //         ------------------------------------

        public static void GetPortWim()
        {
            string query = "SELECT * FROM Win32_SerialPort";
            string str = "";
            string s = "Silicon ";
            string snm = "";

            string ss;
            string com = "(COM";
            int i;
            int n = 0;
            int n1 = 0;

            if (busyWim != 0)
            {
                return;
            }
            busyWim = 1;
            // The conn flags are cleared before the query so that a port matching nothing leaves
            // them all at 0.
            conn.UsbPortOpened = 0;
            conn.UsbSilicon = 0;
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
            PortLog.PrgLog("\r\nGet ports info: ", 0, 1);
            conn.port_usb = 0;
            conn.str_id = "";

            foreach (ManagementObject queryObj in searcher.Get())
            {
                str = queryObj["Name"].ToString();                     // описание порта
                PortLog.PrgLog("\r\n" + str, 0, 1);

                ss = queryObj["PNPDeviceID"].ToString();               // device ID
                PortLog.PrgLog("\r\n" + ss, 0, 1);

                // A port with the device prefix ends the scan at once; otherwise each port whose
                // Name begins with "Silicon " overwrites snm, so the last such port in enumeration
                // order is kept.
                if (string.Compare(ss, 0, nvVendor, 0, nvVendor.Length) == 0)
                {
                    snm = str;
                    
                    n = 1; 
                    break;
                }
                else
                {
                    if (string.Compare(str, 0, s, 0, s.Length) == 0)
                    {
                        snm = str;
                        n1 = 1;
                    }
                }
            }
            if(n == 1)
            {
                str = snm;
                i = str.IndexOf(com);
                // The COM name is cut from the parenthesised tail of the WMI Name, which must end
                // in ')': for "USB Serial (COM7)", length 17, "(COM" is at 11, so Substring(12, 4)
                // yields "COM7".
                snm = str.Substring(i + 1, str.Length - i - 2);     // имя порта
                // The flags are set only when that port is the one currently selected;
                // UsbPortOpened = 1 starts check_usb_port's watch for the device going away.
                if (snm == classSet.portName)
                {
                    conn.port_usb = 1;
                    PortLog.PrgLog("\r\n Choise port ZenvoFen ", 0, 1);
                    conn.UsbPortOpened = 1;                         // первое открытие после загрузки флежки
                }
            }
            else if (n1 == 1)
            {
                str = snm;
                i = str.IndexOf(com);
                snm = str.Substring(i + 1, str.Length - i - 2);     // имя порта
                if (snm == classSet.portName)
                {
                    PortLog.PrgLog("\r\n Choise port 1425 ", 0, 1);
                    conn.UsbSilicon = 1;
                }              
            }
            busyWim = 0;
        }

        // ---------------------------------

        public static bool portReg()
        {
            String keyName = "HARDWARE\\DEVICEMAP\\SERIALCOMM";
            String hostname = "";
            bool bl = false;

            if (busyReg != 0)
            {
                return bl;
            }
            busyReg = 1;

            // Returns true only when the SERIALCOMM key holds a non-empty value named
            // "\Device\USBSER000"; a missing key or value, or a call made while busyReg is set,
            // gives false.
            RegistryKey currentUserKey = Registry.LocalMachine.OpenSubKey(keyName);
            if (currentUserKey != null)
            {
                hostname = (String)currentUserKey.GetValue("\\Device\\USBSER000", "");       // HARDWARE\DEVICEMAP\SERIALCOMM - порт, часть ветки - имя устройства может меняться
                if (hostname != "")                                                          // порт существует
                {
                    bl = true;
                }
                try
                {
                    currentUserKey.Close();
                }
                catch
                {
                }
            }
            busyReg = 0;
            return bl;
        }

        // ---------------------------------

        public static bool portWim()
        {
            // Returns true when a port whose DeviceID equals classSet.portName is present; any WMI
            // exception counts as not present. Both the result collection and the searcher are
            // disposed before returning.
            String query = "SELECT DeviceID FROM Win32_SerialPort";
            bool bl = false;

            busyWim = 1;

            ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
            ManagementObjectCollection results = null;
            try
            {
                results = searcher.Get();
                foreach (ManagementObject queryObj in results)        // перебор порта по имени
                {
                    if (queryObj["DeviceID"].ToString() == classSet.portName)
                    {
                        bl = true;
                        break;
                    }
                }
            }
            catch
            {
            }
            if (results != null)
            {
                results.Dispose();
            }
            searcher.Dispose();

            busyWim = 0;
            return bl;
        }

        // ---------------------------------

        public static bool portWim2()
        {
            String query = "SELECT * FROM Win32_SerialPort";
            bool bl = false;
            string s = "";

            busyWim = 1;

            ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
            ManagementObjectCollection results = null;
            try
            {
                results = searcher.Get();
                foreach (ManagementObject queryObj in results)        // перебор порта по имени
                {
                    s = queryObj["PNPDeviceID"].ToString();                 // device ID
                    // Stops at the first port whose PNPDeviceID has the nvVendor prefix and takes
                    // its Name for the COM extraction below.
                    if (string.Compare(s, 0, nvVendor, 0, nvVendor.Length) == 0)
                    {
                        s = queryObj["Name"].ToString(); 
                        bl = true;
                        break;
                    }
                }
            }
            catch
            {
            }
            if (results != null)
            {
                results.Dispose();
            }
            searcher.Dispose();
            // nvPort is overwritten only when the device was found; otherwise it keeps whatever it
            // held before.
            if(bl)
            {
                int i = s.IndexOf("(COM");
                nvPort = s.Substring(i + 1, s.Length - i - 2);     // имя порта
            }

            busyWim = 0;
            return bl;
        }

        // ---------------------------------

        public static void WrPort(byte[] b, int n, int show, int p)         // выдача буфера в порт
        {
            int result;
            string s;            

            // show selects the echo: 1 shows the bytes as text via str.ByteToStr, 2 shows only the
            // number p and only when classSet.LogView is nonzero, 3 shows hex, and any other value
            // shows nothing.
            if (show == 1)                                                 // если избранно - показать ответ в окне 
            {
                s = str.ByteToStr(b, n);
                EvUpdMainForm.Invoke(5, s);
            }
            else if (show == 2)                                            // если избранно - показать номер команды в окне 
            {
                if (classSet.LogView != 0)
                {
                    s = p.ToString() + "\r\n";
                    EvUpdMainForm.Invoke(5, s);
                }
            }

            else if (show == 3)                                            // если избранно - показать без 0x00 в окне 
            {
                s = "";
                // For b = {0x41, 0x0D} and n = 2 this builds "41 0D " followed by CR LF.
                for (result = 0; result < n; result++)
                {
                    s += String.Format("{0:X2} ", b[result]);
                }
                s += "\r\n";
                EvUpdMainForm.Invoke(5, s);
            }

            // Only the first n bytes are sent; a closed port or a write error is silent, so
            // callers get no failure signal.
            if (serPort.IsOpen == true)
            {
                try
                {
                    serPort.Write(b, 0, n);
                }
                catch
                {
                }
            }
        }

        public static void WrPort(string s, int show)                       // выдача стр. символов
        {
            byte[] buf = new byte[544];
            // A CR is always appended and an LF too when classSet.CrLf is 1, so "AT" goes out as
            // "AT\r" or "AT\r\n"; with show 1 the echoed text includes these terminators.
            string s1 = (s + '\r');

            if(classSet.CrLf == 1)
            {
                s1 += '\n';
            }
            // str.StrToByte fills the 544-byte buffer and returns how many bytes to send.
            int n = str.StrToByte(ref buf, s1);

            if (show == 1)                                                 // если избранно - показать в окне 
            {
                EvUpdMainForm.Invoke(5, s1);
            }

            if (serPort.IsOpen == true)
            {
                try
                {
                    serPort.Write(buf, 0, n);
                }
                catch
                {                
                }
            }
        }

        public static void WrPort(string s)                       // выдача стр. символов
        {
            byte[] buf = new byte[544];

            // Unlike the two-argument overload, no line terminator is added.
            int n = str.StrToByte(ref buf, s);
 
            if (serPort.IsOpen == true)
            {
                try
                {
                    serPort.Write(buf, 0, n);
                }
                catch
                {
                }
            }
        }

        // ---------------------------------

        public static void sendAck()
        {
            // The acknowledgement is the single byte 'a' (0x61), sent only when the port is open
            // and with any write error ignored.
            byte[] b = new byte[1];
            b[0] = ((byte)'a');

            if (serPort.IsOpen == true)
            {
                try
                {
                    serPort.Write(b, 0, 1);
                }
                catch
                {
                }
            }
        }

        // -------------------------------------

        public static void check_usb_port()
        {
            int ret;
            // UsbPortOpened states: 1 means the device port is open and watched for removal; on
            // removal the port is closed, the state becomes 2 and conn.msg becomes 1.
            if (conn.UsbPortOpened == 1)                 // если устроуйство вошло в режим и порт был откры, следим за отключением устройства
            {
                if (portWim() == false)
                {
                    CloseComPort();                      // закрыть порт, + устройство + кнопки главной формы
                    conn.UsbPortOpened = 2;
                    conn.msg = 1;                        // конец работы устройства, уведомление (из-за него г. ф. может запретить доступ к устр.)
                }
            }
            else if (conn.UsbPortOpened == 2)
            {
                // In state 2 the port is reopened when it reappears; success returns to 1 with
                // conn.msg = 2, while failure drops to 0, which stops the watch.
                if (portWim() == true)
                {
                    ret = OpenPortFromMsg();
                    if (ret != 0)
                    {
                        conn.UsbPortOpened = 1;
                    }
                    else
                    {
                        conn.UsbPortOpened = 0;
                    }
                    if (ret != 0)
                    {
                        conn.msg = 2;                        // новый вход в устройство
                    }
                }
            }
            else if(conn.UsbPortOpened == 0 && opened == false && conn.UsbSilicon != 2)
            {
                if(portWim2() == true)
                {
                    // The device port found by portWim2 becomes the selected port, and the combo
                    // box and form are updated; the port itself is not opened here.
                    classSet.portName = nvPort;
                    serPort.PortName = classSet.portName;
                    EvUpdCboxPort.Invoke(nvPort);
                    EvUpdMainForm.Invoke(1, "close");
                }
            }
            else if (conn.UsbSilicon == 1)
            {
                if (portWim() == false)
                {
                    CloseComPort();                      // закрыть порт, + устройство + кнопки главной формы
                    conn.UsbSilicon = 2;
                }
            }
            else if (conn.UsbSilicon == 2)
            {
                // When the "Silicon " port returns it is reopened and marked 1 again, or reset to
                // 0 if the open fails.
                if (portWim() == true)
                {
                    ret = OpenPortFromMsg();
                    if (ret != 0)
                    {
                        conn.UsbSilicon = 1;
                    }
                    else
                    {
                        conn.UsbSilicon = 0;
                    }
                }
            }
        }
    }
}
