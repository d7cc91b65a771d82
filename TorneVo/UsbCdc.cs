/*
 * Turns WM_DEVICECHANGE messages that a window procedure hands to ParseMessage into a
 * DeviceChanged event; all other messages are ignored.
 */
using System;
using System.Windows.Forms;



namespace TorneVo
{
    public class UsbCdc
    {
        private const int WmDevicechange = 0x0219;

        public UsbCdc()
        {
        }

        public event EventHandler DeviceChanged;
        protected virtual void OnDeviceChanged(EventArgs e)
        {
            // Skipped when no handler is subscribed.
            if (DeviceChanged != null)
                DeviceChanged(this, e);
        }

        public void ParseMessage(ref Message m)
        {
            if (m.Msg == WmDevicechange)
            {
                OnDeviceChanged(EventArgs.Empty);
            }
        }
    }
}
