/*
 * Wraps one serial port shared by the whole program. Init configures it from classSet and selects
 * a combo box entry, the OpenPort variants open it and report "open" or "close" through PortEvent,
 * and the WrPort family writes bytes to it. Received bytes go from the DataReceived handler
 * through RecComPort to conn.RecAnswerProg, an optional acknowledgement and LoggerView. WMI
 * queries on Win32_SerialPort find the port whose PNPDeviceID starts with nvVendor, and
 * check_usb_port uses them to step conn.UsbPortOpened through closing, searching for and reopening
 * that port. The busy fields stop open, close and query calls from overlapping.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Management;
using Microsoft.Win32;

namespace TorneVo
{
    static class SerPort
    {
      //PUBLIC DATA MEMBERS =========================================

        public static SerialPort serPort = new SerialPort();

        /// <summary>
        /// Set to 3 when GetPortWim starts and back to 0 when it ends, so a call made while one is
        /// running returns at once.
        /// </summary>
        public  static int busyWim;
        /// <summary>
        /// Nonzero only while portReg runs; a call during that time returns false without reading
        /// the registry.
        /// </summary>
        public static int busyReg;
        /// <summary>
        /// Set to 1 while the OpenPort variants or a close call run; the close methods and
        /// OpenPortFromMsg report through SendEvent and do nothing while it is set.
        /// </summary>
        public static int busyPortOC;
        private static int wimX;

      //PRIVATE DATA MEMBERS =========================================
        private static Form1 sp = new Form1();

        /// <summary>
        /// Prefix that is compared with the start of each PNPDeviceID to pick out the device's
        /// port.
        /// </summary>
        private static string nvVendor = "USB\\VID_2892&PID_00";
        /// <summary>
        /// Port name found by portWim2, such as "COM7"; an empty string means none has been found
        /// since cboxPortInit cleared it.
        /// </summary>
        private static string nvPort;
        /// <summary>
        /// Records whether this class opened the port; CloseComPort and CloseComPortOnly call Close
        /// only when it is true.
        /// </summary>
        public static bool opened;



      //PUBLIC EVENTS HANDLERS ====================================

        public delegate void PortEventHandler(string s);
        /// <summary>
        /// Receives "open" or "close" for the connection indicator; SendEvent receives echoed text,
        /// and ChangePortEvent receives a newly chosen port name.
        /// </summary>
        public static PortEventHandler PortEvent;
        public delegate void SendEventHandler(string s);
        public static SendEventHandler SendEvent;
        public delegate void ChangePortEventHandler(string s);
        public static ChangePortEventHandler ChangePortEvent;


        /// <summary>
        /// rbuf1 takes the raw read and rbuf2 holds the copy passed on; each read is capped at 1000
        /// bytes, well inside the 65536-byte size.
        /// </summary>
        public static byte[] rbuf1 = new byte[65536];
        public static byte[] rbuf2 = new byte[65536];
        private static int rcnt1;
        private static int rcnt2;

        private static int busyD;
    
        
        private static object lockerPortWim = new object();
    
       
      //PUBLIC FUNCTIONS =========================================

    //инициализация combobox порт
        public static void cboxPortInit(Form1 f1)
    {
       // Adds the system's port names to the combo box and selects the saved classSet.portName,
       // unless the device port nvPort is present. Example: ports COM1, COM3 and COM5, saved COM3,
       // device on COM5 gives z = 2. With no match z stays 0, and with no ports at all a COM1
       // entry is added so that index 0 exists.
       string[] ComPortName; int i = 0; int z = 0;

      
        ComPortName = SerialPort.GetPortNames();

        // Cleared first so that a name from an earlier search cannot win the selection when
        // portWim2 finds nothing.
        nvPort = "";

        portWim2();

        f1.cboxPort1.Items.Clear(); 
      
        foreach (string portName in ComPortName)
        {
            f1.cboxPort1.Items.Add(portName);
            if (portName == classSet.portName) z = i;
            if (nvPort != "") if (portName == nvPort) z = i;
            i++;
        }
        if (i == 0) f1.cboxPort1.Items.Add("COM1");
  
        f1.cboxPort1.SelectedIndex = z;
        }


    public static void cboxPortChanged(string text)
    {
       // Acts only when the name really changes: an open port is closed, renamed and reopened at
       // the saved baud, because OpenPort(0) keeps that baud; a closed port is only renamed.
       int closed = 0;

       if (classSet.portName != text)
       {
          if (serPort.IsOpen)
          {
             closed = 1;
             CloseComPort();
          }
           classSet.portName = text;
           // SerialPort refuses a new PortName while it is open, which is why the close has to
           // happen first.
           serPort.PortName = classSet.portName;

           SerPort.StatusPort("close");

           if (closed == 1) OpenPort(0);
        }

    }
    
   //инициализация serialPort и cbox
    public static void Init(Form1 f1)
    {
        // The 1200 baud set here is replaced by classSet.BaudOfPort below. The handler is attached
        // on every call, so each extra call to Init adds another subscription.
        serPort.BaudRate = 1200;
        serPort.RtsEnable = true;
        serPort.DataReceived += new SerialDataReceivedEventHandler(serPort_DataReceived);
        
        
        cboxPortInit(f1);

       //окончание инициализации set
        serPort.PortName = classSet.portName;
        serPort.BaudRate = classSet.BaudOfPort;
        // A true classSet.Parity gives even parity and false gives none; OpenPort applies the same
        // rule again before opening.
        if (classSet.Parity) serPort.Parity = Parity.Even; else serPort.Parity = Parity.None;

        busyWim = 0;
        busyReg = 0;
        busyPortOC = 0;

        opened = false;

        wimX = 0;
    }


    private static void StatusPort(string s)
        {
      
            if (PortEvent != null)
               PortEvent(s);
           
        }

    public static void SendPort(string s)
        {
            if (SendEvent != null)
                SendEvent(s);
        }

    /// <summary>
    /// Reads up to 1000 waiting bytes. Example: with 1500 waiting, one call takes at most 1000 and
    /// leaves the rest for the next call. Read may return fewer bytes than asked for, so rcnt1
    /// takes the actual count, and an exception makes it 0. The copy in rbuf2 goes to
    /// conn.RecAnswerProg only while an answer is awaited, but it always reaches the logger.
    /// </summary>
    public static void RecComPort()
      {
        int i;
        int n=0;
        byte rb = 0;

        rcnt1 = 0;
        rcnt2 = 0;
        
        try { n = serPort.BytesToRead; }
        catch { }
        
        if (n == 0)
        {
           busyD = 0; return; 
        }
                             
        if (n > 1000)
        {
           rcnt1 = 1000;
        }
        else
        {
           rcnt1 = n;
        }
  
        try { rcnt1 = serPort.Read(rbuf1, 0, rcnt1); }
        catch { rcnt1 = 0; }

        for (i = 0; i < rcnt1; i++)
        {
           rbuf2[i] = rbuf1[i];
        }

        rcnt2 = rcnt1;
   
        if (conn.WaitAnswer!=0)   conn.RecAnswerProg(rbuf2, rcnt2);

     //отправка подтверждения
        if (conn.send_ack == true)
        { 
            // The last byte is checked only when 1 to 100 bytes arrived; otherwise rb stays 0 and
            // no ack is sent. A final 13 (CR) or 20 triggers sendAck.
            if ((rcnt2 > 0) && (rcnt2 <= 100)) rb = rbuf2[rcnt2 - 1];
            if ((rb == 13) || (rb == 20)) 
                sendAck();    //232
        }
        
        //отображение полученного в log-окне
        LoggerView.logger(rbuf2, rcnt2);
      }



        /// <summary>
        /// SerialPort raises this on a worker thread, not the UI thread. The second RecComPort call
        /// takes a further batch, such as bytes past the 1000 cap or ones that came in during the
        /// first read.
        /// </summary>
        public static void serPort_DataReceived(object sender,SerialDataReceivedEventArgs e)
        {
      
            RecComPort();
            RecComPort();
        }
      
    
    /// <summary>
    /// A nonzero baud is first saved in classSet.BaudOfPort, and 0 keeps the saved one. An already
    /// open port is only reported as "open". On success GetPortWim checks whether this is the
    /// device's port, and the opening is logged.
    /// </summary>
    public static void OpenPort(int baud)
      {
         string sList = "";
     
         if (serPort.IsOpen)
         {
            StatusPort("open");
            opened = true;
            return;
         }
      
        //порт X device USB ========================================
  
         if (classSet.Parity) serPort.Parity = Parity.Even; else serPort.Parity = Parity.None;
     
         opened = false;

        //высветить имя открытого
         {
             if (baud != 0)
             {
               classSet.BaudOfPort = baud;
               serPort.BaudRate = classSet.BaudOfPort;
               StatusPort("close");
             }
         }
       

       //открыть компорт
        serPort.BaudRate = classSet.BaudOfPort;
      
        sList = "";
        // Marks the open as in progress so that the close methods and OpenPortFromMsg back off
        // until it finishes.
        busyPortOC = 1;
        try { serPort.Open(); }
        catch (System.IO.IOException) {sList="1";}
        catch (System.UnauthorizedAccessException) {sList="2";}
        catch (System.InvalidOperationException) {} 
        busyPortOC = 0;

        if (serPort.IsOpen == false)
        {
            // IOException is taken as a missing port. UnauthorizedAccessException, and an
            // InvalidOperationException swallowed above, both lead to the busy message.
            if (sList == "1")
                MessageBox.Show("Порт не существует, перезапустите устройство. Port don't exist.");
            else
                MessageBox.Show("Порт занят.\r\nЗакройте COM порт в другой программе\r\nили выберите другой порт. Port busy");
        }

        

      //если удалось - высветить индикатор "связь есть"
        if (serPort.IsOpen == true)
        {
            GetPortWim();
            
           //запись в лог признака содинения с устройством
            PortLog.PrgLog("\r\n opened port: " + classSet.portName, 0, 1);
            StatusPort("open");
            opened = true;
        }
        return;
      
    }
      


    

    /// <summary>
    /// Parity comes from the argument, and the port is always opened at 115200. The baud in force
    /// before that is kept in classSet.RestoreBaud. Example: baud 0 with BaudOfPort 9600 gives
    /// RestoreBaud 9600. A successful open leaves BaudOfPort at 115200, and a failed one puts 9600
    /// back. An already open port returns with no status.
    /// </summary>
    public static void OpenPort(int baud, int parity)
    {
        string sList = "";

        if (serPort.IsOpen)
        {
            return;
        }
      
        
      
        //порт устройства USB ========================
        if (parity!=0) serPort.Parity = Parity.Even; else serPort.Parity = Parity.None;

        opened = false;

        //высветить имя открытого
        {
            if (baud != 0)
            {
                classSet.BaudOfPort = baud;
                serPort.BaudRate = classSet.BaudOfPort;
                StatusPort("close");
            }
        }



        //открыть компорт
        classSet.RestoreBaud = classSet.BaudOfPort;

        classSet.BaudOfPort = 115200;
        serPort.BaudRate = 115200;

        sList = "";
        busyPortOC = 1;
        try { serPort.Open(); }
        catch (System.IO.IOException) { sList = "1"; }
        catch (System.UnauthorizedAccessException) { sList = "2"; }
        catch (System.InvalidOperationException) { }
        busyPortOC = 0;

        if (serPort.IsOpen == false)
        {
            if (sList == "1")
                MessageBox.Show("Порт не существует, перезапустите устройство. Port don't exist.");
            else
                MessageBox.Show("Порт занят.\r\nЗакройте COM порт в другой программе\r\nили выберите другой порт. Port busy");
        }



        //если удалось - высветить индикатор "связь есть"
        if (serPort.IsOpen == true)
        {
            GetPortWim();

            //запись в лог признака содинения с устройством
            PortLog.PrgLog("\r\n opened port: " + classSet.portName, 0, 1);
            StatusPort("open");
            opened = true;
            return;
        }
        //если не удалось
        classSet.BaudOfPort = classSet.RestoreBaud;
        serPort.BaudRate = classSet.BaudOfPort;
        return;
    }

//открытие порта без выдачи информации о нем
    public static void OpenPortWoInfo(int baud)
       {
      
         // Opens with no status event, message or log entry. A nonzero baud is saved first, open
         // errors are swallowed, and opened is only ever set to true here.
         if (baud != 0)
            {
               classSet.BaudOfPort = baud;
               serPort.BaudRate = classSet.BaudOfPort;
           }
            
            serPort.BaudRate = classSet.BaudOfPort;
      
            try { serPort.Open(); }         
            catch {}

            if (serPort.IsOpen == true) opened = true;           
           
            return;      
    }

 //true - если порт открыт
    public static bool IsOpen()
    {
         if (serPort.IsOpen) return(true);
         return (false);
    }

    /// <summary>
    /// Closes without checking busyPortOC or opened, then reopens silently at the new or saved
    /// baud; if the reopen fails, opened stays false.
    /// </summary>
    public static void CloseAndOpenPortWoInfo(int baud)
    {
      
        serPort.Close();
        opened = false;

        if (baud != 0)
            {
               classSet.BaudOfPort = baud;
               serPort.BaudRate = classSet.BaudOfPort;
           }
            
            serPort.BaudRate = classSet.BaudOfPort;
      
            try { serPort.Open(); }         
            catch {}

            if (serPort.IsOpen == true) opened = true;           
           
     return;      
    }


    public static bool OpenPortFromMsg()
    {
        bool result = false;
        
        // While another open or close is running, this reports "xxOpening" and returns false
        // instead of waiting.
        if (busyPortOC != 0)
        {
            SendPort("xxOpening");
            return (result);
        }

        {
            if (serPort.IsOpen)
            {
              result=true; return (result);
            }

            {
                // A failed open is followed by one more attempt below. Either success reports
                // "open" and sets opened; after two failures the result is false.
                try { serPort.Open(); }
                catch { }

                if (serPort.IsOpen == true)
                {
                    StatusPort("open");
                    result = true;
                    opened = true;
                    return (result);
                }
                else { opened = false; if (serPort.IsOpen) { result = true; return (result); } }
            }

            try { serPort.Open(); }
            catch { }

            if (serPort.IsOpen == true)
            {
                StatusPort("open");
                result = true;
                opened = true;
            }
            else { opened = false; }
        }

        return (result);
    }

    public static void RestartPort()
 {
    // Acts only when classSet.Restart is 1. An open port is closed and reopened through
    // OpenPort(0), which reapplies classSet parity and baud. The flag is then cleared and the
    // actual state reported.
    if (classSet.Restart == 1)
    { 
       if (serPort.IsOpen)
       {
         CloseComPort();
         OpenPort(0); 
       }
      classSet.Restart = 0;

      if (serPort.IsOpen==true)
      {
         StatusPort("open");
      } 
      else 
      {
         StatusPort("close");
      }
    }
     return;
 }


    
   //закрыть порт
    public static void CloseComPort()
    {
        // Skipped while another open or close runs. Otherwise the port is closed only if opened is
        // set, but "close" is always reported, both conn USB flags are reset to 0 and the close is
        // logged; callers such as check_usb_port set the state they need after this call.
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
       
       //выключить индикатор
            StatusPort("close");

            
          conn.UsbPortOpened = 0; 
          conn.UsbSilicon = 0;

        //запись в лог
          PortLog.PrgLog("\r\nPort closed", 0, 1);

        busyPortOC = 0;
    }

    public static void CloseComPortOnly()
    {
        // Same guarded close, but it sends no status, leaves the conn flags alone and writes no
        // log; opened is cleared even when the close was skipped.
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
 
   //Попытка получить информацию по портам Windows (WIM)
    public static void GetPortWim()
     {
      string query = "SELECT * FROM Win32_SerialPort";
      string ss = ""; string vendstr; string str1 = "";
      string ee = "(COM"; int i; int f = 0;

      // Logs every Win32_SerialPort name and PNPDeviceID until the first one matching nvVendor.
      // Only when that port is the selected classSet.portName do conn.port_usb and
      // conn.UsbPortOpened become 1; otherwise both keep the 0 set below.
      if (busyWim != 0) return;

      busyWim = 3;

      conn.UsbPortOpened = 0;
      conn.UsbSilicon = 0;
      
      ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(query);
      PortLog.PrgLog("\r\nGet ports info: ", 0, 1);

        conn.port_usb = 0; conn.str_id = "";

        foreach (ManagementObject s in managementObjectSearcher.Get())
      {
          ss = s["Name"].ToString();
          
          PortLog.PrgLog("\r\n" + ss, 0, 1);
            
          vendstr = s["PNPDeviceID"].ToString();

          PortLog.PrgLog("\r\n" + vendstr, 0, 1);
          
          if (string.Compare(vendstr, 0, nvVendor, 0, nvVendor.Length) == 0)
          {
              str1 = ss; f = 1;
              break;
          }
      }


      if (f == 1)
      {
          ss = str1;

          i = ss.IndexOf(ee);

          // Takes the name inside the trailing parentheses, as in the portWim2 example, and
          // compares it with the selected port.
          if (ss.Substring(i + 1, ss.Length - i - 2) == classSet.portName)
          {
              conn.port_usb = 1;
              PortLog.PrgLog("\r\n Choise port ZenvoFen ", 0, 1);

              conn.UsbPortOpened = 1;
          }

      }

      busyWim = 0;

    }


//Попытка получить информацию о портах из реестра(REG)
    public static bool portReg()
    {
      // Returns true only when the registry serial map holds a non-empty value named
      // \Device\USBSER000; a missing value reads as "" and gives false.
      string keyPath = @"HARDWARE\DEVICEMAP\SERIALCOMM";
      bool flag = false;

      if (busyReg != 0) return (flag);
      busyReg = 1;


      RegistryKey hardwareKey = Registry.LocalMachine.OpenSubKey(keyPath);

      if (hardwareKey != null)
      {
         if ((string)hardwareKey.GetValue(@"\Device\USBSER000", "") != "")
         {
            flag = true;
         }
      }

      try { hardwareKey.Close(); }
      catch { }
     
      busyReg = 0;

      return (flag);

    }


//Попытка получить информацию о портах из Windows (WIM)
    public static bool portWim()
    {
      // Returns true when WMI lists a port whose DeviceID equals classSet.portName. Any WMI error
      // counts as not found, and each object and the collection are disposed as the loop runs.
      string query = "SELECT DeviceID FROM Win32_SerialPort";
      bool flag = false;
      
      using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(query))
      
      try
      {
         using (ManagementObjectCollection coll = managementObjectSearcher.Get())
         foreach (ManagementObject s in coll)
         using (s)
         {
            if (s["DeviceID"].ToString() == classSet.portName)
            {
               flag = true; break;
            }
         }
      }
      catch { }

      return (flag);
    }

    public static bool portWim4()
    {
        // Runs the same query and test as portWim; check_usb_port calls it in state 2.
        string query = "SELECT DeviceID FROM Win32_SerialPort";
        bool flag = false;

        using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(query))

        try
        {
            using (ManagementObjectCollection coll = managementObjectSearcher.Get())
            foreach (ManagementObject s in coll)
            using (s)
            {
                if (s["DeviceID"].ToString() == classSet.portName)
                {
                    flag = true; break;
                }
            }
        }
        catch { }

        return (flag);
    }
    
   
    public static bool portWim5()
    {
        // Runs the same query and test again; check_usb_port calls it in state 3, on a later pass
        // than state 2.
        string query = "SELECT DeviceID FROM Win32_SerialPort";
        bool flag = false;

        using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(query))

        try
        {
            using (ManagementObjectCollection coll = managementObjectSearcher.Get())
            foreach (ManagementObject s in coll)
            using (s)
            {
                if (s["DeviceID"].ToString() == classSet.portName)
                {
                    flag = true; break;
                }
            }
        }
        catch { }

        return (flag);
    }
    
//Попытка получить информацию о портах из Windows (WIM) - второй вариант
    public static bool portWim2()
     {
      // Finds the first port whose PNPDeviceID starts with nvVendor, stores its COM name in nvPort
      // and returns true. If there is none, or WMI fails, nvPort is unchanged and the result is
      // false.
      string query = "SELECT * FROM Win32_SerialPort";
      bool flag = false;
    
      string vendstr; string str1 = "";
      
      using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(query))
      try
      {
         using (ManagementObjectCollection coll = managementObjectSearcher.Get())
         foreach (ManagementObject s in coll)
         using (s)
         {
             vendstr = s["PNPDeviceID"].ToString();
          
             if (string.Compare(vendstr, 0, nvVendor, 0, nvVendor.Length) == 0)
             {
                str1 = s["Name"].ToString();
               flag = true;
               break;
             }
         }
      }  
      catch {}


      if (flag)
      {
        
         int i;
         
      string ee="(COM";
      
          string ss=str1;

        i = ss.IndexOf(ee);

          // Example: Name "USB Serial Device (COM7)" has "(COM" at index 18, so Substring(19, 24 -
          // 18 - 2) gives "COM7", dropping the closing parenthesis.
          nvPort = ss.Substring(i + 1, ss.Length - i - 2);
      
      }
      
      return (flag);
    }




    //запись в порт из буфера
    public static void WrPort(byte[] b, int n, int show, int p)
      {
         // show picks the echo sent through SendEvent before the write. 1 sends the bytes as text,
         // and 2 sends only the number p, and only when classSet.LogViewProg is nonzero. 3 sends
         // two hex digits and a space per byte, so {0x0D, 0xA5} gives "0D A5 " followed by CRLF.
         // Write errors are ignored.
         if (show == 1)
         {
           SendPort(str.ByteToStr(b, n));
         }
         else if (show == 2)
         {
             if (classSet.LogViewProg != 0)
             {
                 SendPort(p.ToString() + "\r\n");
             }
         }
         else if (show == 3)  // вывод кодов с пробелами - 07.03.2012 - для syst32
           {
               string ss = "";

               for (int i = 0; i < n; i++)
               {
                   ss = ss + String.Format("{0:X2} ", b[i]);
               }

               ss = ss + "\r\n";
               SendPort(ss);  
           }

         if (serPort.IsOpen == true)
         {
             try
             {
                 serPort.Write(b, 0, n);
             }
             catch { }
         }
      }



   //запись в порт из строки с конвертацией
    public static void WrPort(string s, int show)
    {
      
      // CR is always appended, and LF as well when classSet.CrLf is 1. The number of bytes written
      // is the count that str.StrToByte returns, and show 1 echoes the text together with its line
      // ending.
      byte[] b=new byte[544];
      int n;
      string s1;
      
      s1 = s + '\r';
      
      if (classSet.CrLf == 1) s1 = s1 +'\n';
      
      n = str.StrToByte(ref b, s1);

     if (show == 1)
     {
       SendPort(s1);
     }
           
      if (serPort.IsOpen == true)
      {
          try
          {
              serPort.Write(b, 0, n);
          }
          catch { }
      }
    }

    public static void WrPort(string s)
    {

        // Sends s as it is, with no line ending and no echo.
        byte[] b = new byte[544];
        int n;
        n = str.StrToByte(ref b, s);

        if (serPort.IsOpen == true)
        {
            try
            {
                serPort.Write(b, 0, n);
            }
            catch { }
        }
    }
    
    
    
    public static void CheckOpenPort()
    { 
          // Opens a closed port with its current settings. Unlike OpenPort it shows no message,
          // ignores busyPortOC and reports only success.
          if (serPort.IsOpen == false)
          {
              try
              {
                    serPort.Open();
              }
              catch { }
               
              if (serPort.IsOpen == true)
              {
                  opened = true;
                  StatusPort("open");
              }
          }
    }


    public static void WrPortWoR(string s, int show)
    {
        byte[] b = new byte[544];
        byte[] b1 = new byte[544];
        // Turns typed escapes into control bytes. \r gives 13 and \n gives 10, and any other
        // escaped character is dropped together with its backslash. Example: bytes 97 98 92 114
        // ("ab\r") become 97 98 13. No CR is appended, unlike WrPort(string, int).
        bool slash = false; int i1 = 0;

        int n;
        int i;
        int tc;

        n = str.StrToByte(ref b, s);

        for (i = 0; i < n; i++)
        {
            tc = b[i];
            
            if (slash)
            {
                if (tc == 114) b1[i1++] = 13;  //r...CR
                else if (tc == 110) b1[i1++] = 10;
                slash = false;
            }
            else if (tc == 92) slash = true;
            else b1[i1++] = (byte)tc;
        }

        string s1 = str.ByteToStr(b1, i1);

        if (show == 1)
        {
            SendPort(s1);
        }

        if (serPort.IsOpen == true)
        {
            try
            {
                serPort.Write(b1, 0, i1);
            }
            catch { }
        }
    }

    public static void SendCmdGetStatus()
    {
     
       // Opens the port at the saved baud only if it is closed, then sends the command with no
       // line ending.
       if (IsOpen() == false) SerPort.OpenPort(0);
       SerPort.WrPort("test 35");
    }

    public static void sendAck()
    {
      byte[] b1 = new byte[1];

      // RecComPort calls this after a received line ends in 13 or 20 while conn.send_ack is true.
      b1[0] = 0x61;
      
      if (serPort.IsOpen == true)
      {
          try
          {
              serPort.Write(b1, 0, 1);
          }
          catch { }
      }
    }

    public static void sendBus27()
    {
        byte[] b1 = new byte[64];
        
        b1[0] = 0x55;
        // Bytes 0 to 19 are filled, but only the first 13 are written, after the text "aaa" is
        // echoed.
        for (int i = 1; i < 20; i++) b1[i] = 0x55;
        
        if (serPort.IsOpen == true)
        {
            SerPort.SendPort("aaa");
            try
            {
                serPort.Write(b1, 0, 13);
            }
            catch { }
        }
    }


    public static void check_usb_port()
    {

        // Moves conn.UsbPortOpened one step per call. In state 1 the open device port is closed
        // once WMI stops listing it, and the state goes to 2. State 2 moves to 3 and reopens at
        // once if the port is listed again. State 3 repeats that check on each later call. In
        // state 0 with the port not opened, portWim2 looks for the device port and switches to it.
        // conn.msg becomes 1 after a loss and 2 after a reopen or switch.
        if (conn.UsbPortOpened == 1)
        {
            if (SerPort.portWim() == false)
            {
                CloseComPort();

                conn.UsbPortOpened = 2; //режим - поиск в системе     

                conn.msg = 1; //послать в перекидку

                wimX = 0;
            }
        }
        else if (conn.UsbPortOpened == 2) //режим - поиск в системе 
        {
            conn.UsbPortOpened = 3;
            if (SerPort.portWim4() == true)
            {
                if (SerPort.OpenPortFromMsg()) conn.UsbPortOpened = 1; else conn.UsbPortOpened = 0;

                conn.msg = 2; //послать в перекидку
                return;
            }
        } 
        else if (conn.UsbPortOpened == 3) //режим - поиск в системе - после задержки
        {
            if (SerPort.portWim5() == true)
            {
                if (SerPort.OpenPortFromMsg()) conn.UsbPortOpened = 1; else conn.UsbPortOpened = 0;

                conn.msg = 2; //послать в перекидку
                return;
            }
        }
        else if (conn.UsbPortOpened == 0)
        {

            if (opened == false)
            {
                if (SerPort.portWim2() == true)
                {
                    classSet.portName = nvPort;
                    serPort.PortName = classSet.portName;
                    // ChangePortEvent is called without a null check, so a handler has to be
                    // attached before this state is reached.
                    ChangePortEvent(nvPort);

                    StatusPort("close");

                    conn.msg = 2; //послать в перекидку
                }
            }

        }




    }

  }
}
