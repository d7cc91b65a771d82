/*
 * Non-modal log window that appends text from SerPort.LogSendPortEvent and lets the user toggle
 * four debug flags in RiLog0. The constructor sets the checkboxes from the flags before attaching
 * handlers. On close it unsubscribes, saves bounds and flags to Settings and clears
 * MainForm.logFormVisible so another log window can be opened.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SylaRa.Properties;

namespace SylaRa
{
    /// <summary>
    /// Журнал (кнопка "Журнал", двойной щелчок по строке порта): строки SerPort.LogSendPortEvent.
    /// Флажки - уровни отладки RiLog0.LogEn0..3. При закрытии снимает MainForm.logFormVisible.
    /// </summary>
    class LogForm : Form
    {
        private TextBox tbLog;
        private Panel panel1;
        private CheckBox cbLogEn0;
        private CheckBox cbLogEn1;
        private CheckBox cbLogEn2;
        private CheckBox cbLogEn3;
        private Button btnClear;

        public LogForm()
        {
            InitializeComponent();
            // Assigned before the handlers are attached below, so these initial values do not go
            // through cbLogEn_CheckedChanged.
            cbLogEn0.Checked = RiLog0.LogEn0;
            cbLogEn1.Checked = RiLog0.LogEn1;
            cbLogEn2.Checked = RiLog0.LogEn2;
            cbLogEn3.Checked = RiLog0.LogEn3;
            cbLogEn0.CheckedChanged += cbLogEn_CheckedChanged;
            cbLogEn1.CheckedChanged += cbLogEn_CheckedChanged;
            cbLogEn2.CheckedChanged += cbLogEn_CheckedChanged;
            cbLogEn3.CheckedChanged += cbLogEn_CheckedChanged;
            LoadParams();
            // Subscribed last, after the controls exist.
            SerPort.LogSendPortEvent += LogEvent;
        }

        private void LoadParams()
        {
            StartPosition = FormStartPosition.Manual;
            Top = Settings.Default.LogFormTop;
            Left = Settings.Default.LogFormLeft;
            Height = Settings.Default.LogFormHeight;
            Width = Settings.Default.LogFormWidth;
            if (Settings.Default.LogFormWinState == FormWindowState.Maximized)
                WindowState = FormWindowState.Maximized;
        }

        private void SaveParams()
        {
            if (WindowState == FormWindowState.Normal)
            {
                Settings.Default.LogFormTop = Top;
                Settings.Default.LogFormLeft = Left;
                Settings.Default.LogFormHeight = Height;
                Settings.Default.LogFormWidth = Width;
            }
            Settings.Default.LogFormWinState = WindowState;
            // Saves the RiLog0 flags, which the shared handler keeps equal to the boxes.
            Settings.Default.LogEn0 = RiLog0.LogEn0;
            Settings.Default.LogEn1 = RiLog0.LogEn1;
            Settings.Default.LogEn2 = RiLog0.LogEn2;
            Settings.Default.LogEn3 = RiLog0.LogEn3;
            Settings.Default.Save();
        }

        // строки приходят и из потока связи
        private void LogEvent(string s)
        {
            // Lines can arrive after the form is closed.
            if (IsDisposed)
                return;
            if (InvokeRequired)
            {
                // Queues the line to the UI thread without waiting; lines keep their arrival
                // order.
                BeginInvoke(new Action<string>(LogEvent), s);
                return;
            }
            // Over 200000 characters, the whole log is dropped before appending, which keeps its
            // size bounded.
            if (tbLog.TextLength > 200000)
                tbLog.Clear();
            // Normalises both \r\n and bare \n to \r\n for the multiline box.
            tbLog.AppendText(s.Replace("\r\n", "\n").Replace("\n", "\r\n"));
        }

        private void LogForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Unsubscribing first stops new lines from arriving while the form closes.
            SerPort.LogSendPortEvent -= LogEvent;
            SaveParams();
            // Lets MainForm.ShowLogForm open a new window.
            MainForm.logFormVisible = false;
        }

        private void cbLogEn_CheckedChanged(object sender, EventArgs e)
        {
            // One handler for all four boxes copies every box, whichever one changed.
            RiLog0.LogEn0 = cbLogEn0.Checked;
            RiLog0.LogEn1 = cbLogEn1.Checked;
            RiLog0.LogEn2 = cbLogEn2.Checked;
            RiLog0.LogEn3 = cbLogEn3.Checked;
        }

        private void btnClear_Click(object sender, EventArgs e)
        {
            tbLog.Clear();
        }

        private void InitializeComponent()
        {
            tbLog = new TextBox();
            panel1 = new Panel();
            cbLogEn0 = new CheckBox();
            cbLogEn1 = new CheckBox();
            cbLogEn2 = new CheckBox();
            cbLogEn3 = new CheckBox();
            btnClear = new Button();
            SuspendLayout();
            tbLog.Multiline = true;
            tbLog.ReadOnly = true;
            tbLog.ScrollBars = ScrollBars.Both;
            tbLog.WordWrap = false;
            tbLog.Dock = DockStyle.Fill;
            tbLog.Font = new Font("Courier New", 9F);
            panel1.Dock = DockStyle.Bottom;
            panel1.Height = 32;
            cbLogEn0.Text = "Debug0";
            cbLogEn0.Location = new Point(8, 6);
            cbLogEn0.AutoSize = true;
            cbLogEn1.Text = "Debug1";
            cbLogEn1.Location = new Point(88, 6);
            cbLogEn1.AutoSize = true;
            cbLogEn2.Text = "Debug2";
            cbLogEn2.Location = new Point(168, 6);
            cbLogEn2.AutoSize = true;
            cbLogEn3.Text = "Debug3";
            cbLogEn3.Location = new Point(248, 6);
            cbLogEn3.AutoSize = true;
            btnClear.Text = "Очистить";
            btnClear.Location = new Point(340, 3);
            btnClear.Size = new Size(90, 26);
            btnClear.Click += btnClear_Click;
            panel1.Controls.Add(cbLogEn0);
            panel1.Controls.Add(cbLogEn1);
            panel1.Controls.Add(cbLogEn2);
            panel1.Controls.Add(cbLogEn3);
            panel1.Controls.Add(btnClear);
            Controls.Add(tbLog);
            Controls.Add(panel1);
            ClientSize = new Size(600, 400);
            Text = "Журнал";
            FormClosed += LogForm_FormClosed;
            ResumeLayout(false);
        }
    }
}
