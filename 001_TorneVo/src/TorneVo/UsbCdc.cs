/*
 * Turns a Windows WM_DEVICECHANGE message, passed in through ParseMessage, into a DeviceChanged
 * event raised on the caller's thread; any other message is ignored.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Management;

namespace TorneVo
{
    public class UsbCdc
    {
        public UsbCdc()
        {
        }
      
      
        public event EventHandler DeviceChanged;

        protected virtual void OnDeviceChanged(EventArgs e)
        {
            if (DeviceChanged != null)
                DeviceChanged(this, e);
        }

        public void ParseMessage(ref System.Windows.Forms.Message m)
        {
          if (m.Msg == WinMsg.WM_DEVICECHANGE)
          {
             OnDeviceChanged(EventArgs.Empty);
          }
        }
    }
}
