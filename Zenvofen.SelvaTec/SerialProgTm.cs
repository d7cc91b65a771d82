using System;
using System.IO.Ports;
using Zenvofen.SelvaTec.Devices;

namespace Zenvofen.SelvaTec
{
  public static class SerialProgTm
    {
        ///<summary>
        /// Start TM session, show connecting dialog, connect device
        /// returns false if error or device is absent
        /// This method is cancellable.
        ///</summary>
        internal static bool StartSessionTmProg(TemplateController templateController)
        {
            SerialPortManager.writeDelay = 0;
            SerialPortManager.writeDelayed = false;
            SerialPortManager.Close();
            SerialPortManager.CancelSignal = false;

            SerialPortManager.portName = Program.MainForm.ComPortChoice.SelectedItem as string;
            if (SerialPortManager.portName == null) return false;
            SerialPortManager.SetDialogCaption(Lang.Warn50031[Lang.lang]);
            SerialPortManager.ShowDialog();

            return ConnectTm(templateController);
        }
        ///<summary>
        /// Opens serial port, detects speed and connect device.
        /// returns false if error or device is absent
        ///</summary>
        private static bool ConnectTm(TemplateController templateController)
        {
            if (!SerialPortManager.IsOpen)
            {
                // Let close and open port everytime because opened port causes some problems.
                SerialPortManager.serialPort.Dispose();
                try
                {
                    SerialPortManager.serialPort.PortName = SerialPortManager.PortName;
                    if (templateController != null)
                    {
                        SerialPortManager.serialPort.BaudRate = templateController.Info.Baud;
                    }
                    else
                    {
                        SerialPortManager.serialPort.BaudRate = 9600;
                    }
                    SerialPortManager.serialPort.RtsEnable = true;
                    SerialPortManager.serialPort.Open();
                }
                catch (InvalidOperationException)
                {
                    LogManager.LogError(Lang.Warn5005[Lang.lang], SerialPortManager.PortName);
                }
                catch (Exception ex)
                {
                    LogManager.LogError(Lang.Warn5006[Lang.lang], SerialPortManager.PortName, ex.Message);
                }
            }
            if (!SerialPortManager.IsOpen) return false;

            return ModemManager.Connect();
        }
    }
}
