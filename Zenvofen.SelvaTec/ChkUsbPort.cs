/*
 * Looks through the system's serial ports via WMI for one whose Plug and Play id begins with a
 * fixed prefix, and fills the main form's port combo box with that port preselected. portWim2 runs
 * the query, and when it finds a match it stores the port name in the shared field nvPort. The
 * RefreshPorts overloads rebuild the combo box from SerialPort.GetPortNames, trimming each name.
 * They then select the found port if it is listed, otherwise the saved ComPort setting, otherwise
 * the first entry. check_usb_port does nothing while the port manager reports an open port.
 */
using System;
using System.Linq;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;
using System.Management;

namespace Zenvofen.SelvaTec
{
    static class ChkUsbPort
    {
        /// <summary>
        /// Prefix matched against the start of each serial port's PNPDeviceID. String.Compare here
        /// is case-sensitive, so the id must match it exactly, including case.
        /// </summary>
        static string nvVendor = @"USB\VID_2892&PID_00";
        /// <summary>
        /// Set to 1 while portWim2 runs its WMI query, and back to 0 when it returns.
        /// </summary>
        public static int busyWim = 0;
        
		public static int UsbPortOpened = 0; //флаг открытия подключения

		static string nvPort="";
	
		public static bool portWim2() {
			string WMIQuery = @"SELECT * FROM Win32_SerialPort";
			bool bExist = false;
			string PNPDevice_ID = "";

			busyWim = 1;
			// The using statement covers the whole try below. Any exception while querying or
			// enumerating is swallowed, so a failed query looks the same as no device found.
			using (ManagementObjectSearcher MosResults = new ManagementObjectSearcher(WMIQuery))

			try
			{
				using (ManagementObjectCollection mocResults = MosResults.Get())
				foreach (ManagementObject mObj2 in mocResults)
				{
					PNPDevice_ID = mObj2["PNPDeviceID"].ToString();
					// Only the first nvVendor.Length characters are compared, so any id that
					// begins with the prefix matches. The first matching port wins.
					if (String.Compare(PNPDevice_ID, 0, nvVendor, 0, nvVendor.Length) == 0)
					{
						PNPDevice_ID = mObj2["Name"].ToString();
						bExist = true;
						break;
					}
				}
			}
			catch { };

			if (bExist)
			{
				// Cuts the port name out of a display name such as "USB Serial Device (COM5)": p
				// is 18, and Substring(19, 24 - 18 - 2) gives "COM5", dropping both parentheses.
				// This relies on the name ending in ")".
				int p = PNPDevice_ID.IndexOf("(COM");
				nvPort = PNPDevice_ID.Substring(p + 1, PNPDevice_ID.Length - p - 2);
			}
			busyWim = 0;
			return bExist;
		}

		public static void check_usb_port()
		{
			// Leaves the list alone while a connection is open. Otherwise the list is rebuilt only
			// when the device is found, with its port preselected.
			if (SerialPortManager.IsOpen)
				return;
			if (portWim2())
			{
				RefreshPorts(nvPort);
			}
		} 
		
		internal static void RefreshPorts()
		{
			ComboBox comboBoxPorts = Program.MainForm.ComPortChoice;
			comboBoxPorts.Items.Clear();

			char[] s = new char[64];
			byte[] p = new byte[64];
			// Cleared first so that a name from an earlier search is not selected once the device
			// is gone. The return value of portWim2 is not needed here, only nvPort.
			nvPort = "";
			portWim2();
			string[] portNames = SerialPort.GetPortNames();

			foreach (string port in portNames)
			{
				// For names starting with COM, copies characters up to the first non-digit after
				// position 3, so "COM12x" becomes "COM12". Other names are copied whole. The UTF-8
				// byte count equals the character count only for ASCII names.
				s = port.ToCharArray();
				int lens = System.Text.Encoding.UTF8.GetByteCount(port);
				int j=0;
				for (; j<lens; j++)
				{					
					char c=s[j];
					if(j>3 && (c<'0' || c>'9') && port.StartsWith("COM"))
						break;
					p[j]=(byte)s[j];
				}
				
				string n2 = System.Text.Encoding.UTF8.GetString(p, 0,j);
				// Names that become equal after trimming are listed once.
				if (!comboBoxPorts.Items.Contains(n2))
				{					
					comboBoxPorts.Items.Add(n2);
				}
			}

			//если нет соотв. устройства среди всех , выбираем первый в списке или значение из настроек
			if (nvPort != "" && comboBoxPorts.Items.Contains(nvPort))
			{
				comboBoxPorts.SelectedItem = nvPort;
				return;
			}
            // Fallback when the found port is not listed: the saved ComPort setting, else the
            // first entry. An empty list leaves nothing selected.
            if (comboBoxPorts.Items.Contains(Properties.Settings.Default.ComPort))
                comboBoxPorts.SelectedItem = Properties.Settings.Default.ComPort;
            else if (comboBoxPorts.Items.Count > 0)
                comboBoxPorts.SelectedIndex = 0;
		}
		
        /// <summary>
        /// Builds the same trimmed list as the parameterless overload, but without a WMI search,
        /// and preselects portName when it is listed.
        /// </summary>
        internal static void RefreshPorts(string portName)
        {
            ComboBox comboBoxPorts = Program.MainForm.ComPortChoice;
            comboBoxPorts.Items.Clear(); 

			char[] s = new char[64];
			byte[] p = new byte[64];

            string[] portNames = SerialPort.GetPortNames();
            foreach (string port in portNames)
            {
                s = port.ToCharArray();
                int lens = System.Text.Encoding.UTF8.GetByteCount(port);
                int j=0;
                for (; j<lens; j++)
                {					
                    char c=s[j];
                    if(j>3 && (c<'0' || c>'9') && port.StartsWith("COM"))
                        break;
                    p[j]=(byte)s[j];
                }
                string n2 = System.Text.Encoding.UTF8.GetString(p, 0,j);
                if (!comboBoxPorts.Items.Contains(n2))
                {					
                    comboBoxPorts.Items.Add(n2);
                }
            }

            if (comboBoxPorts.Items.Contains(portName))
            {
                comboBoxPorts.SelectedItem = portName;
                return;
            }
            if (comboBoxPorts.Items.Contains(Properties.Settings.Default.ComPort))
                comboBoxPorts.SelectedItem = Properties.Settings.Default.ComPort;
            else if (comboBoxPorts.Items.Count > 0)
                comboBoxPorts.SelectedIndex = 0;
	    }
    }
} 
