using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SylaRa.Properties;

namespace SylaRa
{
    /// <summary>
    /// Извещатель (двойной щелчок по строке, меню "Открыть"): данные текущего извещателя и его
    /// настройки. При открытии настройки запрашиваются у извещателя заново (как после
    /// связывания), изменение настройки идет сеттером RfDevices в очередь команд.
    /// </summary>
    class DeviceForm : Form
    {
        private RfDevice dev;
        private bool fillDisable;

        private Label labelInfo;
        private CheckBox cbArm;
        private CheckBox cbBell;
        private CheckBox cbLed;
        private CheckBox cbRecog;
        private CheckBox cbCoding;
        private Label label1;
        private NumericUpDown nudPeriod;
        private Label label2;
        private NumericUpDown nudIndexPeriod;
        private Label label3;
        private ComboBox cboxRecogChan;
        private ComboBox cboxRecogChan2;
        private NumericUpDown nudCounter;
        private Button btnCounter;
        private Button btnOk;

        public DeviceForm()
        {
            InitializeComponent();
            LoadParams();
            dev = RfDevices.GetDeviceByInd(Conn.CurrentDevice);
            if (dev != null)
            {
                RiQueue.AddQueue(CmdRi.C_1, dev.Ri, dev.Cla, dev.Chan, 0, false);
                RiQueue.AddQueue(CmdRi.C_12, dev.Ri, dev.Cla, dev.Chan, 0, false);
                if (dev.Is_cmd12())
                    RiQueue.AddQueue(CmdRi.C_18, dev.Ri, dev.Cla, dev.Chan, 0, false);
            }
            FillDevice();
            RfDevices.EventUpdStat += DeviceUpd;
        }

        private void FillDevice()
        {
            if (dev == null)
            {
                labelInfo.Text = "Нет данных";
                return;
            }
            fillDisable = true;
            Text = dev.StrType;
            labelInfo.Text = string.Format("{0}\r\n{1}\r\nВерсия: {2}  Серийный номер: {3}\r\n{4}: {5}\r\n{6}",
                dev.StrType, dev.Descr, dev.Vers, dev.SerNum, dev.StrNvCla, dev.NvZone, dev.StatEx);
            cbArm.Checked = dev.Armed;
            cbBell.Checked = dev.Bell;
            cbLed.Checked = dev.Led;
            cbRecog.Checked = dev.Recog;
            cbCoding.Checked = dev.Coding;
            nudPeriod.Value = dev.Period & 0x0f;
            nudIndexPeriod.Value = dev.IndexPeriod & 0x0f;
            FillCbox(cboxRecogChan, dev.GetStrRecogChan(), dev.RecogChan);
            FillCbox(cboxRecogChan2, dev.GetStrRecogChan_2(), dev.RecogChan_2);
            cboxRecogChan2.Visible = dev.IsRecogChan2En();
            nudCounter.Visible = dev.IsRiCounter();
            btnCounter.Visible = dev.IsRiCounter();
            fillDisable = false;
        }

        private void FillCbox(ComboBox c, List<string> items, int ind)
        {
            c.Items.Clear();
            foreach (string s in items)
                c.Items.Add(s);
            if (ind >= 0 && ind < c.Items.Count)
                c.SelectedIndex = ind;
        }

        private void DeviceUpd(int stat)
        {
            if (IsDisposed)
                return;
            if (InvokeRequired)
            {
                BeginInvoke(new Action<int>(DeviceUpd), stat);
                return;
            }
            dev = RfDevices.GetDeviceByInd(Conn.CurrentDevice);
            FillDevice();
        }

        private void cbArm_CheckedChanged(object sender, EventArgs e)
        {
            if (fillDisable) return;
            RfDevices.SetArm(cbArm.Checked);
        }

        private void cbBell_CheckedChanged(object sender, EventArgs e)
        {
            if (fillDisable) return;
            RfDevices.SetBell(cbBell.Checked);
        }

        private void cbLed_CheckedChanged(object sender, EventArgs e)
        {
            if (fillDisable) return;
            RfDevices.SetLed(cbLed.Checked);
        }

        private void cbRecog_CheckedChanged(object sender, EventArgs e)
        {
            if (fillDisable) return;
            RfDevices.SetRecog(cbRecog.Checked);
        }

        private void cbCoding_CheckedChanged(object sender, EventArgs e)
        {
            if (fillDisable) return;
            RfDevices.SetCoding(cbCoding.Checked);
        }

        private void nudPeriod_ValueChanged(object sender, EventArgs e)
        {
            if (fillDisable) return;
            RfDevices.SetPeriod((int)nudPeriod.Value);
        }

        private void nudIndexPeriod_ValueChanged(object sender, EventArgs e)
        {
            if (fillDisable) return;
            RfDevices.SetIndexPeriod((int)nudIndexPeriod.Value);
        }

        private void cboxRecogChan_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (fillDisable) return;
            RfDevices.SetRecogChan(cboxRecogChan.SelectedIndex, cboxRecogChan2.SelectedIndex);
        }

        private void btnCounter_Click(object sender, EventArgs e)
        {
            RfDevices.CmdSetCounter((int)nudCounter.Value);
        }

        private void LoadParams()
        {
            StartPosition = FormStartPosition.Manual;
            Top = Settings.Default.DeviceFormTop;
            Left = Settings.Default.DeviceFormLeft;
            Height = Settings.Default.DeviceFormHeight;
            Width = Settings.Default.DeviceFormWidth;
            if (Settings.Default.DeviceFormWinState == FormWindowState.Maximized)
                WindowState = FormWindowState.Maximized;
        }

        private void DeviceForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            RfDevices.EventUpdStat -= DeviceUpd;
            if (WindowState == FormWindowState.Normal)
            {
                Settings.Default.DeviceFormTop = Top;
                Settings.Default.DeviceFormLeft = Left;
                Settings.Default.DeviceFormHeight = Height;
                Settings.Default.DeviceFormWidth = Width;
            }
            Settings.Default.DeviceFormWinState = WindowState;
            Settings.Default.Save();
        }

        private CheckBox NewCheckBox(string text, int y, EventHandler h)
        {
            var c = new CheckBox();
            c.Text = text;
            c.Location = new Point(10, y);
            c.Size = new Size(200, 22);
            c.CheckedChanged += h;
            Controls.Add(c);
            return c;
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            labelInfo = new Label();
            labelInfo.Location = new Point(10, 10);
            labelInfo.Size = new Size(370, 95);
            Controls.Add(labelInfo);
            cbArm = NewCheckBox("На охране", 110, cbArm_CheckedChanged);
            cbBell = NewCheckBox("Звуковая индикация", 135, cbBell_CheckedChanged);
            cbLed = NewCheckBox("Световая индикация", 160, cbLed_CheckedChanged);
            cbRecog = NewCheckBox("Опознавание", 185, cbRecog_CheckedChanged);
            cbCoding = NewCheckBox("Кодирование", 210, cbCoding_CheckedChanged);
            label1 = new Label();
            label1.Text = "Период связи";
            label1.Location = new Point(220, 113);
            label1.AutoSize = true;
            nudPeriod = new NumericUpDown();
            nudPeriod.Maximum = 15;
            nudPeriod.Location = new Point(320, 110);
            nudPeriod.Size = new Size(50, 20);
            nudPeriod.ValueChanged += nudPeriod_ValueChanged;
            label2 = new Label();
            label2.Text = "Индекс периода";
            label2.Location = new Point(220, 138);
            label2.AutoSize = true;
            nudIndexPeriod = new NumericUpDown();
            nudIndexPeriod.Maximum = 15;
            nudIndexPeriod.Location = new Point(320, 135);
            nudIndexPeriod.Size = new Size(50, 20);
            nudIndexPeriod.ValueChanged += nudIndexPeriod_ValueChanged;
            label3 = new Label();
            label3.Text = "Обнаружение";
            label3.Location = new Point(220, 163);
            label3.AutoSize = true;
            cboxRecogChan = new ComboBox();
            cboxRecogChan.DropDownStyle = ComboBoxStyle.DropDownList;
            cboxRecogChan.Location = new Point(220, 183);
            cboxRecogChan.Size = new Size(75, 21);
            cboxRecogChan.SelectedIndexChanged += cboxRecogChan_SelectedIndexChanged;
            cboxRecogChan2 = new ComboBox();
            cboxRecogChan2.DropDownStyle = ComboBoxStyle.DropDownList;
            cboxRecogChan2.Location = new Point(300, 183);
            cboxRecogChan2.Size = new Size(70, 21);
            cboxRecogChan2.SelectedIndexChanged += cboxRecogChan_SelectedIndexChanged;
            nudCounter = new NumericUpDown();
            nudCounter.Maximum = int.MaxValue;
            nudCounter.Location = new Point(10, 240);
            nudCounter.Size = new Size(120, 20);
            btnCounter = new Button();
            btnCounter.Text = "Установить счетчик";
            btnCounter.Location = new Point(140, 237);
            btnCounter.Size = new Size(150, 26);
            btnCounter.Click += btnCounter_Click;
            btnOk = new Button();
            btnOk.Text = "OK";
            btnOk.DialogResult = DialogResult.OK;
            btnOk.Location = new Point(300, 237);
            btnOk.Size = new Size(80, 26);
            AcceptButton = btnOk;
            CancelButton = btnOk;
            Controls.Add(label1);
            Controls.Add(nudPeriod);
            Controls.Add(label2);
            Controls.Add(nudIndexPeriod);
            Controls.Add(label3);
            Controls.Add(cboxRecogChan);
            Controls.Add(cboxRecogChan2);
            Controls.Add(nudCounter);
            Controls.Add(btnCounter);
            Controls.Add(btnOk);
            ClientSize = new Size(390, 270);
            ShowInTaskbar = false;
            Text = "Извещатель";
            FormClosed += DeviceForm_FormClosed;
            ResumeLayout(false);
        }
    }
}
