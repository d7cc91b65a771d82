/*
 * Finds the USB serial device through WMI Win32_SerialPort queries by matching each port's
 * PNPDeviceID against the nvVendor prefix, and tracks its connection in UsbPortOpened (0 closed, 1
 * opened, 2 disconnected). NvPort holds the found COM name, and portWim checks for it.
 * CheckUsbPort drives the state: an opened port that vanishes is closed, and a vanished one that
 * reappears is reopened. With nothing open, portWim2 discovers the port and reports its name
 * through ChangePortEvent. GetPortWim sets the opened state only when the found port equals
 * Setts.PortName.
 */
using System;
using System.IO.Ports;
using System.Management;

namespace SylaRa
{
    static class WatchPort
    {
        static String NvPort;
        public static Events.StrHandler ChangePortEvent;
        public static Int32 UsbPortOpened=0;        // new, 0-closed, 1-opened ,2-close usb
        /// <summary>
        /// Only the first nvVendor.Length characters of PNPDeviceID are compared, so any device ID
        /// starting with this text counts, whatever follows it.
        /// </summary>
        static String nvVendor="USB\\VID_2892&PID_00"; 
        public static void WatchPort_Init()
        {
            NvPort = ""; // new
            UsbPortOpened = 0;  // new, 0-closed, 1-opened ,2-close usb
        }
        // ------
        public static void GetPortWim()
        {
            String s3 = "SELECT * FROM Win32_SerialPort", s2 = "";
            String s1, nam = "";
            String sbo = "(COM";
            int ix;
            int nvport = 0;

            NvPort = "";
            UsbPortOpened = 0;

            ManagementObjectSearcher query = new ManagementObjectSearcher(s3);
            PortLog.PrgLog("Get ports info: ",0,1);
            try
            {
                // The first matching port wins and the loop stops; a WMI failure is only logged,
                // leaving nvport at 0 so the state stays closed.
                using (ManagementObjectCollection res = query.Get())
                foreach (ManagementObject mo1 in res)
                {
                    s2 = mo1["Name"].ToString();
                    PortLog.PrgLog(s2,0,1);
                    String s4 = mo1["PNPDeviceID"].ToString();
                    PortLog.PrgLog(s4,0,1);
                    if (String.Compare(s4,0,nvVendor,0,nvVendor.Length)==0)
                    {
                        nam = s2;
                        nvport = 1;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                PortLog.PrgLog("Get ports info error: " + ex.Message,0,1);
                
            }
            query.Dispose();
            if (nvport == 1)
            {   
                s2 = nam;   // Zenvofen
                ix = s2.IndexOf(sbo);
                // Takes the COM name from inside the parentheses of Name: for "Device (COM5)", ix
                // is 7 and Substring(8, 13 - 7 - 2) gives "COM5", dropping both "(" and the
                // closing ")".
                s1 = s2.Substring(ix + 1, s2.Length - ix - 2);
                // A detected port that differs from the configured Setts.PortName leaves NvPort
                // empty and UsbPortOpened at 0.
                if (s1 == Setts.PortName)
                {
                    PortLog.PrgLog("Choise port ZenvoFen ",0,1);
                    UsbPortOpened = 1;
                    NvPort = s1;
                }
            }
        }
        // ------ check port change USB device
        public static Boolean portWim()
        {
            String s3 = "SELECT DeviceID FROM Win32_SerialPort", s2 = "";
            Boolean stt = false;
            using (ManagementObjectSearcher query = new ManagementObjectSearcher(s3))
            try
            {
                using (ManagementObjectCollection res = query.Get())
                foreach (ManagementObject mo1 in res)
                {
                    s2 = mo1["DeviceID"].ToString();
                    // Exact match against NvPort; a WMI error also yields false, which
                    // CheckUsbPort reads as the device being unplugged.
                    if (s2 == NvPort)
                    {
                        stt = true;
                        break;
                    }
                }
            }
            catch
            {

            }
            return stt;
        }
        // ------
        public static String portWim2()
        {
            String s3 = "SELECT * FROM Win32_SerialPort", s1 = "", s2 = "";
            Boolean stt = false;
            String sbo = "(COM";
            int ix;
            ManagementObjectSearcher query = new ManagementObjectSearcher(s3);
            // Cleared first, so a failed search or WMI error leaves NvPort empty and the method
            // returns an empty string.
            NvPort = "";
            try
            {
                using (ManagementObjectCollection res = query.Get())
                foreach (ManagementObject mo3 in res)
                {
                    s2 = mo3["PNPDeviceID"].ToString();
                    if (String.Compare(s2,0,nvVendor,0,nvVendor.Length)==0)
                    {
                        s2 = mo3["Name"].ToString();
                        stt = true;
                        break;
                    }
                }
            }
            catch
            {

            }
            query.Dispose();
            if (stt)
            {
                ix = s2.IndexOf(sbo);
                s1 = s2.Substring(ix + 1, s2.Length - ix - 2);
                NvPort = s1;
            }
            return s1;
        }
        // ------
        public static void CheckUsbPort()
        {
            Boolean stt;
            SerPort.LogSendPort("\r\nMsg.");
            if (UsbPortOpened == 1)
            {
                stt = portWim();
                if (stt != true)
                {
                    // Closing the lost port and moving to state 2 makes later calls wait for the
                    // device to reappear.
                    SerPort.CloseComPort();
                    UsbPortOpened = 2;
                    SerPort.LogSendPort("\r\ndisconnect...");
                }
            }
            else if (UsbPortOpened == 2)
            {
                stt = portWim();
                if (stt)
                {
                    // A failed reopen falls back to state 0, so later calls retry discovery
                    // through portWim2.
                    stt = SerPort.OpenPortFromMsg();
                    if (stt == true)
                        UsbPortOpened = 1;
                    else
                        UsbPortOpened = 0;
                    if (stt)
                        SerPort.LogSendPort("\r\nDevice connect.");
                    else
                        SerPort.LogSendPort("\r\nDevice connect.?");
                }
            }
            else if (UsbPortOpened == 0)    // test usb
            {
                if (!SerPort.opened) // new work, first start
                {
                    String s3 = portWim2();
                    // Discovery only stores the name in the settings and SerPort and raises
                    // ChangePortEvent; it does not open the port or change UsbPortOpened.
                    if (s3 != "")
                    {
                        Setts.PortName = s3;
                        SerPort.SetPortName(s3);
                        if (ChangePortEvent != null)
                        {
                            ChangePortEvent(s3);
                        }
                        SerPort.LogSendPort("\r\nDevice connect...");
                    }
                }
            }
        }

    }// class
}
