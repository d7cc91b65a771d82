/*
 * Window for reading, editing and writing the panel settings dump. A BackgroundWorker runs the
 * serial session off the UI thread and connects through Nvsend. It then either requests the dump
 * and waits up to a minute, or writes the dump block by block, waiting up to five seconds for each
 * acknowledgement by polling Nvrec's flags. The left list picks a category and the second list
 * picks an item number in it. The matching sub-panel is docked in panelSet and filled from Nvset,
 * and editing is enabled only while Nvset holds a dump.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using SylaRa.Forms;
using SylaRa.Properties;

namespace SylaRa
{
    /// <summary>
    /// Настройки панели (кнопка с названием панели): чтение дампа настроек с кодом установщика
    /// (Nvsend, Nvrec), правка по категориям Nvset (общие, входы, выходы, пользователи, сенсоры)
    /// и запись блоками обратно.
    /// </summary>
    class PanelForm : Form
    {
        private TextBox tbCode;
        private Button btnRead;
        private Button btnWrite;
        private Label labelStat;
        private ListBox lbSet;
        private ListBox lbNum;
        private Panel panelSet;
        private BackgroundWorker bgw;
        private CommanPanelForm commanPanel = new CommanPanelForm();
        private ZonePanelForm zonePanel = new ZonePanelForm();
        private OutPanelForm outPanel = new OutPanelForm();
        private UserPanelForm userPanel = new UserPanelForm();
        private SensorPanelForm sensorPanel = new SensorPanelForm();

        public PanelForm()
        {
            InitializeComponent();
            StartPosition = FormStartPosition.Manual;
            Top = Settings.Default.PanelFormTop;
            Left = Settings.Default.PanelFormLeft;
            Height = Settings.Default.PanelFormHeight;
            Width = Settings.Default.PanelFormWidth;
            if (Settings.Default.PanelFormWinState == FormWindowState.Maximized)
                WindowState = FormWindowState.Maximized;
            tbCode.Text = Nvset.SrvCode;
            lbSet.Items.AddRange(new object[] { "Общие", "Входы", "Выходы", "Пользователи", "Сенсоры" });
            // Setting the index raises lbSet_SelectedIndexChanged, because InitializeComponent has
            // already attached the handler.
            lbSet.SelectedIndex = Nvset.CurrentSet;
            ShowDump();
        }

        private void ShowDump()
        {
            btnWrite.Enabled = Nvset.DumpExist;
            panelSet.Enabled = Nvset.DumpExist;
            // Called with nulls to rebuild the right side after a read or write changes DumpExist.
            lbSet_SelectedIndexChanged(null, null);
        }

        private void lbSet_SelectedIndexChanged(object sender, EventArgs e)
        {
            int c = lbSet.SelectedIndex;
            if (c < 0)
                return;
            Nvset.SetCurrentSet(c);
            // max, cur and panels are indexed by category, in the same order as the lbSet items: 0
            // general, 1 inputs, 2 outputs, 3 users, 4 sensors. General has no numbered items, so
            // lbNum is hidden for it.
            int[] max = { 0, Nvset.MaxInp, Nvset.MaxOut, Nvset.MaxUser, Nvset.MaxSensor };
            int[] cur = { 0, Nvset.CurrentInp, Nvset.CurrentOut, Nvset.CurrentUser, Nvset.CurrentSensor };
            lbNum.Items.Clear();
            for (int i = 0; i < max[c]; i++)
                lbNum.Items.Add((i + 1).ToString());
            lbNum.Visible = max[c] > 0;
            Control[] panels = { commanPanel, zonePanel, outPanel, userPanel, sensorPanel };
            panelSet.Controls.Clear();
            panels[c].Dock = DockStyle.Fill;
            panelSet.Controls.Add(panels[c]);
            // After Clear nothing is selected, so setting a valid index always raises
            // lbNum_SelectedIndexChanged, which fills the panel. For example, outputs with MaxOut
            // 8 and CurrentOut 3 select item "4". Otherwise, as for general, FillSet is called
            // directly.
            if (cur[c] < lbNum.Items.Count)
                lbNum.SelectedIndex = cur[c];
            else
                FillSet();
        }

        private void lbNum_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lbNum.SelectedIndex < 0)
                return;
            Nvset.CurrentSetNum(lbNum.SelectedIndex);
            FillSet();
        }

        private void FillSet()
        {
            if (!Nvset.DumpExist)
                return;
            switch (Nvset.CurrentSet)
            {
                case (int)Nvset.LeftSet.COMMON: commanPanel.Fill(); break;
                case (int)Nvset.LeftSet.INP: zonePanel.Fill(); break;
                case (int)Nvset.LeftSet.OUT: outPanel.Fill(); break;
                case (int)Nvset.LeftSet.USER: userPanel.Fill(); break;
                case (int)Nvset.LeftSet.SENSOR: sensorPanel.Fill(); break;
            }
        }

        private void btnRead_Click(object sender, EventArgs e)
        {
            if (bgw.IsBusy)
                return;
            // The code is copied before starting because Nvsend.ReadAll reads Nvset.SrvCode on the
            // worker thread.
            Nvset.SrvCode = tbCode.Text;
            StartWork("Чтение...", false);
        }

        private void btnWrite_Click(object sender, EventArgs e)
        {
            if (bgw.IsBusy || !Nvset.DumpExist)
                return;
            StartWork("Запись...", true);
        }

        private void StartWork(string s, bool write)
        {
            labelStat.Text = s;
            btnRead.Enabled = false;
            btnWrite.Enabled = false;
            bgw.RunWorkerAsync(write);
        }

        // ждать ответа панели на последний запрос
        private static bool WaitAns(int ms)
        {
            // Polls every 50 ms, so 5000 ms allows up to 100 checks. Success needs RecAns set and
            // RecErr clear.
            for (int t = 0; t < ms; t += 50)
            {
                if (Nvrec.RecAns || Nvrec.RecErr)
                    break;
                Thread.Sleep(50);
            }
            return Nvrec.RecAns && !Nvrec.RecErr;
        }

        private void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            if (!Nvsend.Connect())
            {
                Nvsend.EndProgNv();
                e.Result = "Панель не отвечает";
                return;
            }
            // Argument is the write flag given to RunWorkerAsync.
            if (!(bool)e.Argument)
            {
                Nvsend.ReadAll();
                bool ok = WaitAns(60000);
                Nvsend.EndProgNv();
                e.Result = ok ? "Настройки прочитаны" : "Настройки не прочитаны";
                return;
            }
            // Only whole blocks are written. For example, size_dump 1024 with SIZE_BLOCK 256 gives
            // 4 blocks, reported as 0, 25, 50 and 75 percent.
            int n = Nvset.size_dump / Nvset.SIZE_BLOCK;
            for (int i = 0; i < n; i++)
            {
                Nvsend.WriteBlock(i);
                if (!WaitAns(5000))
                {
                    Nvsend.EndProgNv();
                    e.Result = string.Format("Запись не удалась (блок {0})", i);
                    return;
                }
                bgw.ReportProgress(i * 100 / n);
            }
            // Nvset.CopyDump runs only after every block has been acknowledged.
            Nvset.CopyDump();
            Nvsend.EndProgNv();
            e.Result = "Настройки записаны";
        }

        private void bgw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            labelStat.Text = string.Format("Запись... {0}%", e.ProgressPercentage);
        }

        private void bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread. It re-enables reading, and ShowDump decides whether writing
            // is enabled from DumpExist.
            labelStat.Text = (string)e.Result;
            btnRead.Enabled = true;
            ShowDump();
        }

        private void PanelForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is refused while the worker runs, so the form stays open until the session
            // ends.
            if (bgw.IsBusy)
            {
                e.Cancel = true;
                return;
            }
            // Bounds are saved only in the normal state, so a window closed maximized reopens
            // maximized with the last normal bounds behind it.
            if (WindowState == FormWindowState.Normal)
            {
                Settings.Default.PanelFormTop = Top;
                Settings.Default.PanelFormLeft = Left;
                Settings.Default.PanelFormHeight = Height;
                Settings.Default.PanelFormWidth = Width;
            }
            Settings.Default.PanelFormWinState = WindowState;
            Settings.Default.Save();
        }

        /// <summary>
        /// panelSet is added first. WinForms docks the last-added control first, so panelSet fills
        /// whatever panelTop, lbSet and lbNum leave. tbCode accepts at most eight characters.
        /// </summary>
        private void InitializeComponent()
        {
            var panelTop = new Panel();
            var label1 = new Label();
            tbCode = new TextBox();
            btnRead = new Button();
            btnWrite = new Button();
            labelStat = new Label();
            lbSet = new ListBox();
            lbNum = new ListBox();
            panelSet = new Panel();
            bgw = new BackgroundWorker();
            SuspendLayout();
            label1.Text = "Код установщика";
            label1.Location = new Point(10, 12);
            label1.AutoSize = true;
            tbCode.Location = new Point(120, 9);
            tbCode.Size = new Size(80, 20);
            tbCode.MaxLength = 8;
            btnRead.Text = "Прочитать";
            btnRead.Location = new Point(210, 6);
            btnRead.Size = new Size(90, 26);
            btnRead.Click += btnRead_Click;
            btnWrite.Text = "Записать";
            btnWrite.Location = new Point(305, 6);
            btnWrite.Size = new Size(90, 26);
            btnWrite.Click += btnWrite_Click;
            labelStat.Location = new Point(405, 12);
            labelStat.Size = new Size(300, 20);
            panelTop.Dock = DockStyle.Top;
            panelTop.Height = 38;
            panelTop.Controls.Add(label1);
            panelTop.Controls.Add(tbCode);
            panelTop.Controls.Add(btnRead);
            panelTop.Controls.Add(btnWrite);
            panelTop.Controls.Add(labelStat);
            lbSet.Dock = DockStyle.Left;
            lbSet.Width = 120;
            lbSet.SelectedIndexChanged += lbSet_SelectedIndexChanged;
            lbNum.Dock = DockStyle.Left;
            lbNum.Width = 50;
            lbNum.SelectedIndexChanged += lbNum_SelectedIndexChanged;
            panelSet.Dock = DockStyle.Fill;
            bgw.WorkerReportsProgress = true;
            bgw.DoWork += bgw_DoWork;
            bgw.ProgressChanged += bgw_ProgressChanged;
            bgw.RunWorkerCompleted += bgw_RunWorkerCompleted;
            Controls.Add(panelSet);
            Controls.Add(lbNum);
            Controls.Add(lbSet);
            Controls.Add(panelTop);
            ClientSize = new Size(760, 420);
            ShowInTaskbar = false;
            Text = "Настройки панели";
            FormClosing += PanelForm_FormClosing;
            ResumeLayout(false);
        }
    }
}
