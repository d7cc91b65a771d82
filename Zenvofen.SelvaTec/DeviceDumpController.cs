/*
 * Reads the device's settings or event record over a serial session into the shared buffer
 * Dumps.BufferDump, and writes a buffer built from the template back to the device. Each exchange
 * takes the same path: StartSession, DeviceDriver.Connect, a read or write through a settings or
 * events driver, then EndSession. Outcomes pass through the shared DataManager.progResult, which
 * the exchange steps fill in and which is then mapped to at most one error box unless it is
 * Cancel. SaveToDevice sends whatever Dumps.BufferDump holds, so the buffer must be filled first,
 * as SaveFromTemplateToDevice does.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Zenvofen.SelvaTec
{
    internal class DeviceDumpController: DumpController
    {
        protected Dictionary<string, string> extra = new Dictionary<string,string>();
        protected int loadedLength = 0;
        protected int tpDev;

        internal DeviceDumpController()
        {
        }
        internal Dictionary<string, string> Extra 
        {
            get { return extra; }
        }
        internal int LoadedLength
        {
            get { return loadedLength; }
        }
        internal int TpDev
        {
            get { return tpDev; }
        }
        internal void CopyFrom(byte[] dump2)
        {
        }

        /// <summary>
        /// Returns true only when a settings read produced a buffer. done is 1 for that case, 2 for
        /// a busy port and 3 for an empty read, and only 1 counts. When Connect fails, done stays 0
        /// and nothing is stored here, so a box appears only if an earlier step stored a result.
        /// </summary>
        public bool LoadFromDevice(TemplateController templateController)
        {
            // Cleared first so that a buffer left from an earlier exchange cannot be taken as this
            // read's result.
            Dumps.BufferDump = null;
            int done = 0;
            Dumps.Reset();

            // Reset so that the checks after the session see only what this read reports.
            DataManager.progResult = ProgResult.None;

            DeviceSettingsDriver devProg = new DeviceSettingsDriver();
            try
            {
                if (SerialPortManager.StartSession(templateController))
                {
                    Tracex.x("start connect device");
                    if (DeviceDriver.Connect())
                    {
                        byte[] t = devProg.ReadSettings(templateController);
                        if (t != null)
                        {
                            Dumps.BufferDump = new byte[t.Length];
                            // Copies byte by byte into a fresh array, so the shared buffer does
                            // not share storage with the array the driver returned.
                            for (int c = 0; c < t.Length; c++) Dumps.BufferDump[c] = t[c];
                            Tracex.x("Dumps_BufferDump, o={0} ", Dumps.BufferDump[22]);
                        }

                        DataManager.ClrTimeBak();
                        if (Dumps.BufferDump != null)
                        {
                            done = 1;
                            // The same buffer is saved twice, once with 0 and once with 1 as the
                            // last argument.
                            Dumps.DumpSave(Dumps.BufferDump, Dumps.BufferDump.Length, 0);
                            Dumps.DumpSave(Dumps.BufferDump, Dumps.BufferDump.Length, 1);
                            DataManager.ClrTimeBak();
                        }
                        else
                        {
                            // The None check keeps a more specific result that a step inside the
                            // session may already have stored. ReadError is only the fallback.
                            if (DataManager.progResult == ProgResult.None)
                                DataManager.progResult = ProgResult.ReadError;
                            done = 3;
                        }
                    }
                }
                else
                {
                    if (DataManager.progResult == ProgResult.None)
                        DataManager.progResult = ProgResult.PortBusy;

                    done = 2;
                }
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex);
            }
            // Runs after the catch, so the session is ended both after success and after a logged
            // exception.
            SerialPortManager.EndSession();

            // A cancelled exchange shows no box. Any other result maps to at most one warning, and
            // results with no branch here, such as None, show nothing.
            if (DataManager.progResult != ProgResult.Cancel)
            {
                if (DataManager.progResult == ProgResult.DeviceAbsent)
                {
                    MessageBox.Show(Lang.Warn2009[Lang.lang], Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (DataManager.progResult == ProgResult.DeviceMismatch)
                {
                    MessageBox.Show(Lang.Warn6004[Lang.lang], Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (DataManager.progResult == ProgResult.PortBusy)
                {
                    MessageBox.Show(Lang.Warn2008[Lang.lang], Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (DataManager.progResult == ProgResult.ReadError)
                {
                    MessageBox.Show(Lang.Warn4016[Lang.lang], Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (DataManager.progResult == ProgResult.ServiceCode)
                {
                    MessageBox.Show(Lang.Warn4013[Lang.lang], Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            return (done == 1);
        }

        /// <summary>
        /// Follows the same flow as LoadFromDevice but goes through the events driver. The driver's
        /// array is stored directly and saved with DumpSaveEv, and success is judged by the buffer
        /// being non-null rather than by a done code.
        /// </summary>
        public bool LoadEventsFromDevice(TemplateController templateController)
        {
            Dumps.BufferDump = null;

            DataManager.progResult = ProgResult.None;

            DeviceEventsDriver devProg = new DeviceEventsDriver();
            try
            {
                if (SerialPortManager.StartSession(templateController))
                {
                    Tracex.x("start connect device");
                    if (DeviceDriver.Connect())
                    {
                        // Assigned without a copy, so Dumps.BufferDump is the driver's own array.
                        Dumps.BufferDump = devProg.ReadSettings(templateController);
                        
                            if (Dumps.BufferDump != null)
                            {
                                Dumps.DumpSaveEv(Dumps.BufferDump, Dumps.BufferDump.Length, 0);
                            }
                            else
                            {
                                if (DataManager.progResult == ProgResult.None)
                                    DataManager.progResult = ProgResult.ReadError;
                            }
                    }
                }
                else
                {
                    if (DataManager.progResult == ProgResult.None)
                        DataManager.progResult = ProgResult.PortBusy;
                }
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex);
            }
            SerialPortManager.EndSession();

            if (DataManager.progResult != ProgResult.Cancel)
            {
                if (DataManager.progResult == ProgResult.DeviceAbsent)
                {
                    MessageBox.Show(Lang.Warn2009[Lang.lang], Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (DataManager.progResult == ProgResult.DeviceMismatch)
                {
                    MessageBox.Show(Lang.Warn6004[Lang.lang], Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (DataManager.progResult == ProgResult.PortBusy)
                {
                    MessageBox.Show(Lang.Warn2008[Lang.lang], Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (DataManager.progResult == ProgResult.ReadError)
                {
                    MessageBox.Show(Lang.Warn4016[Lang.lang], Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (DataManager.progResult == ProgResult.ServiceCode)
                {
                    MessageBox.Show(Lang.Warn4013[Lang.lang], Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            return (Dumps.BufferDump != null);
        }

        /// <summary>
        /// Builds a buffer sized by the template's upper segment border, fills it from the fields,
        /// checks it for conflicts and saves it locally before sending. A failed build or conflict
        /// check returns false before any port is opened, and this method shows no message for it.
        /// </summary>
        public bool SaveFromTemplateToDevice(TemplateController templateController)
        {
            Dumps.BufferDump = new byte[templateController.GetDumpUpperSegmentBorder()];
            // Reset comes after the allocation; the new array is what buildDumpFromFields fills.
            Dumps.Reset();
            if (!templateController.buildDumpFromFields(Dumps.BufferDump)) return false;

            if (!templateController.CheckConflictInDump(Dumps.BufferDump))
            {
                return false;
            }
            Dumps.DumpSave(Dumps.BufferDump, Dumps.BufferDump.Length, 1);
            return SaveToDevice(templateController);
        }

        /// <summary>
        /// Writes Dumps.BufferDump as it stands and returns the driver's own success flag rather
        /// than a done code.
        /// </summary>
        public bool SaveToDevice(TemplateController templateController)
        {
            bool done = false;

            DeviceSettingsDriver devProg = new DeviceSettingsDriver();
            try
            {
                if (SerialPortManager.StartSession(templateController))
                {
                    if (DeviceDriver.Connect())
                    {
                        // A false return becomes WriteError only when no step has already stored a
                        // result.
                        done = devProg.WriteSettings(templateController, Dumps.BufferDump);

                        if (!done)
                        {
                            if (DataManager.progResult == ProgResult.None)
                                DataManager.progResult = ProgResult.WriteError;
                        }
                    }
                }
                else
                {
                    if (DataManager.progResult == ProgResult.None)
                        DataManager.progResult = ProgResult.PortBusy;
                }
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex);
            }
            SerialPortManager.EndSession();

            // Uses the same mapping as the loads, with WriteError and its own warning in place of
            // ReadError.
            if (DataManager.progResult != ProgResult.Cancel)
            {
                if (DataManager.progResult == ProgResult.DeviceAbsent)
                {
                    MessageBox.Show(Lang.Warn2009[Lang.lang], Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (DataManager.progResult == ProgResult.DeviceMismatch)
                {
                    MessageBox.Show(Lang.Warn6004[Lang.lang], Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (DataManager.progResult == ProgResult.PortBusy)
                {
                    MessageBox.Show(Lang.Warn2008[Lang.lang], Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (DataManager.progResult == ProgResult.WriteError)
                {
                    MessageBox.Show(Lang.Warn4001[Lang.lang], Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (DataManager.progResult == ProgResult.ServiceCode)
                {
                    MessageBox.Show(Lang.Warn4013[Lang.lang], Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            return done;
        }
    }
}
