/*
 * Settings dialog that edits a local copy of the stored settings. Load fetches the struct from
 * classSet.SetLoad and fills the controls from it. Each control handler writes its value back into
 * that copy and sets setChanged. Save writes the copy through classSet.SetSave only when
 * setChanged is true, while Cancel and the command and test buttons close without saving.
 * const_app.typeSoft decides which optional controls are shown.
 */
using System;
using System.Windows.Forms;

namespace TorneVo
{
    public partial class FormSettings : Form
    {
        /// <summary>
        /// True once any control has changed a value in set since loading; it decides whether
        /// btnSave_Click writes anything.
        /// </summary>
        private bool setChanged;
        classSet.structSet set = new classSet.structSet();
        //----------
        public FormSettings()
        {
            InitializeComponent();
        }
        //---btn cancel-----
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
        //----btn save----
        private void btnSave_Click(object sender, EventArgs e)
        {
            // With nothing changed, the dialog closes without touching the stored settings;
            // otherwise restart is stored as 1 along with the edits.
            if (setChanged)
            {
                set.restart = 1;
                classSet.SetSave(set);
            }
            Close();
        }
        //----form load-------------
        private void FormSettings_Load(object sender, EventArgs e)
        {
            setChanged = false;
            int i;
            bool bb =false;
            int count = comboBox1.Items.Count;

            set = classSet.SetLoad();

            // Matches the stored baud against the item texts, so 115200 selects index 3. With no
            // match the index falls back to 1, which is 9600 in the designer list.
            for (i = 0; i < count; i++)
            {
                if (comboBox1.Items[i].ToString() == set.baud.ToString())
                {
                    bb = true;
                    break;
                }
            }
            if (bb) comboBox1.SelectedIndex = i;
            else comboBox1.SelectedIndex = 1;

            // Flags are stored as ints: any nonzero value checks the box, and the handlers write
            // back 1 or 0.
            if (set.unprint != 0)  cboxLog.Checked = true;
            else  cboxLog.Checked = false;

            if (set.logToFile != 0) cboxLogToFile.Checked = true;
            else cboxLogToFile.Checked = false;

            if (set.timeView != 0)  cboxTime.Checked = true;
            else  cboxTime.Checked = false;


            if (set.timeToFile != 0)  cboxTimeToFile.Checked = true;
            else  cboxTimeToFile.Checked = false;

            if (set.log_ports != 0)  cboxLogPorts.Checked = true;
            else cboxLogPorts.Checked = false;

            if (set.binfile != 0)  cboxBin.Checked = true;
            else cboxBin.Checked = false;

            if (set.CrLfFlag != 0)  cboxLF.Checked = true;
            else cboxLF.Checked = false;

            if (set.logViewProg != 0)  cboxLogView.Checked = true;
            else  cboxLogView.Checked = false;

            // Only the folder dialog changes pathlog; text typed into tb1 is not read back into
            // set.
            tb1.Text = set.pathlog;

            // The PROGHEX build reveals the bin, port-log, CR+LF and command controls, which the
            // designer creates hidden.
            if (const_app.typeSoft == const_app.Tsoft.PROGHEX)
            {
                cboxBin.Visible = true;
                cboxLogPorts.Visible = true;
                cboxLF.Visible = true;
                bnSend.Visible = true;
            }

            if (const_app.typeSoft == const_app.Tsoft.NVKAM)
            {
                comboBox1.Visible = false;
                cboxLog.Visible = false;
                cboxLogToFile.Visible = false;
                cboxTime.Visible = false;
                cboxTimeToFile.Visible = false;
                label1.Visible = false;
                label2.Text="Папка для фото:";
            }
            // Setting the controls above ran their change handlers and marked the copy as changed.
            // The flag is cleared here so that Save does not write settings nobody edited.
            setChanged = false;
        }
        //----change baud rate----------
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            setChanged = true;
            // The item text is parsed to get the baud, so every list entry must be a plain
            // integer.
            string s = comboBox1.Items[comboBox1.SelectedIndex].ToString();
            set.baud=Convert.ToInt32(s);
        }
        //----log view all--------
        private void cboxLog_CheckedChanged(object sender, EventArgs e)
        {
            if (cboxLog.Checked) set.unprint = 1;
            else set.unprint = 0;
            setChanged = true;
        }
        //-------log to file---------
        private void cboxLogToFile_CheckedChanged(object sender, EventArgs e)
        {
            if (cboxLogToFile.Checked) set.logToFile = 1;
            else set.logToFile = 0;
            setChanged = true;
        }
        //----time in log -------
        private void cboxTime_CheckedChanged(object sender, EventArgs e)
        {
            if (cboxTime.Checked) set.timeView = 1;
            else set.timeView = 0;
            setChanged = true;
        }
        //------time in log file-----
        private void cboxTimeToFile_CheckedChanged(object sender, EventArgs e)
        {
            if (cboxTimeToFile.Checked) set.timeToFile = 1;
            else set.timeToFile = 0;
            setChanged = true;
        }
        //=== btn folder ============
        private void btnFolder_Click(object sender, EventArgs e)
        {
            folderBrowserDialog1.SelectedPath = set.pathlog;
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                set.pathlog = folderBrowserDialog1.SelectedPath;
                tb1.Text = set.pathlog;
                // Clears RecDataLog.LogFileDenied whenever a new folder is chosen.
                RecDataLog.LogFileDenied = false;
                setChanged = true;
            }
        }
        //--------файл bin -----------------
        private void cboxBin_CheckedChanged(object sender, EventArgs e)
        {
            if (cboxBin.Checked) set.binfile = 1;
            else set.binfile = 0;
            setChanged = true;
        }
        //--log ports---------
        private void cboxLogPorts_CheckedChanged(object sender, EventArgs e)
        {
            if (cboxLogPorts.Checked) set.log_ports = 1;
            else set.log_ports = 0;
            setChanged = true;
        }
        //----btnSend-----
        private void bnSend_Click(object sender, EventArgs e)
        {
            // Opens port 0, and only on success shows FormSend without blocking and closes this
            // dialog. Any edits still held in set are dropped, because SetSave is not called.
            SerPort.OpenPort(0);
            if (SerPort.IsOpen())
            {
                FormSend fs = new FormSend();
                fs.Show();
                Close();
            }
        }
        //---crlf---
        private void cbLf_CheckedChanged(object sender, EventArgs e)
        {
            if (cboxLF.Checked) set.CrLfFlag = 1;
            else set.CrLfFlag = 0;
            setChanged = true;
        }
        //-----view exchange----
        private void cboxRecView_CheckedChanged(object sender, EventArgs e)
        {
            if (cboxLogView.Checked) set.logViewProg = 1;
            else set.logViewProg = 0;
            setChanged = true;
        }
        //----test commands---
        private void btnTest_Click(object sender, EventArgs e)
        {
            // Same steps as bnSend_Click.
            SerPort.OpenPort(0);
            if (SerPort.IsOpen())
            {
                FormSend fs = new FormSend();
                fs.Show();
                Close();
            }
        }
    }
}
