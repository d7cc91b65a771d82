/*
 * Main window of the tool. It lists serial ports, coordinators (dgv2) and detectors (dgv1), and
 * shows the radio parameters of the selected coordinator in four combo boxes. Two
 * BackgroundWorkers run the long jobs: bgw2 runs the connection session through RiProc.Proc, and
 * bgw1 polls Conn once a second, for up to 100 seconds, for the outcome of pairing. Port, device,
 * coordinator and connection events can arrive off the UI thread, so they are marshalled with
 * BeginInvoke before any control is touched. While code fills the combo boxes, the cboxDisable
 * flag mutes their change handlers, so only a user's choice sends a setting. rfFindEnabled and
 * rfRegEnabled turn the connect and pair buttons into start/cancel toggles.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using SylaRa.Forms;
using SylaRa.Properties;

namespace SylaRa
{
	/// <summary>
	/// Form that ties the UI to the static Conn, SerPort, RiKoords and RfDevices objects.
	/// Conn.CurrentKoord and the current device index chosen in the grids decide which coordinator
	/// or detector a menu command acts on.
	/// </summary>
	public class MainForm : Form
	{
		/// <summary>
		/// Settings.Default.Upgrade() pulls values from an earlier user-settings store. The Upgrade
		/// flag is then cleared, so this runs only once per fresh settings file; the cleared flag
		/// is written out by SaveParams when the form closes.
		/// </summary>
		public MainForm()
		{
			InitializeComponent();
			if (Settings.Default.Upgrade)
			{
				Settings.Default.Upgrade();
				Settings.Default.Upgrade = false;
			}
			// KeyPreview lets MainForm_KeyDown see F1, Ctrl+P and Ctrl+D even when a grid or combo
			// box has focus.
			KeyPreview = true;
			// Mono не вызывает *ContextMenuStripNeeded: меню таблиц по правой кнопке;
			// текст шире надписи состояния Mono переносит (видна первая строка): ширина по тексту
			if (Type.GetType("Mono.Runtime") != null)
			{
				toolStripStatusLabel2.AutoSize = true;
				toolStripStatusLabel3.Spring = false;
				dgv1.CellMouseDown += (s, e) => { if (e.Button == MouseButtons.Right && e.RowIndex >= 0) { var a = new DataGridViewRowContextMenuStripNeededEventArgs(e.RowIndex); dgv1_RowContextMenuStripNeeded(dgv1, a); if (a.ContextMenuStrip != null) a.ContextMenuStrip.Show(Cursor.Position); } };
				dgv2.CellMouseDown += (s, e) => { if (e.Button == MouseButtons.Right && e.RowIndex >= 0) { var a = new DataGridViewCellContextMenuStripNeededEventArgs(e.ColumnIndex, e.RowIndex); dgv2_CellContextMenuStripNeeded(dgv2, a); if (a.ContextMenuStrip != null) a.ContextMenuStrip.Show(Cursor.Position); } };
			}
			Init();
			// Handlers are attached after Init. Each handler that can be called from another
			// thread re-posts itself to the UI thread.
			SerPort.StatusPortEvent += SerPort_PortEvent;
			WatchPort.ChangePortEvent += SerPort_ChangePortEvent;
			RfDevices.EventUpdStat += RfDevices_EventUpdStat;
			RiSend.RiConnectEvent += RiSend_ConnectEvent;
			RiKoords.EventUpdStatK += RiKoords_EventUpdStat;
		}

		/// <summary>
		/// Windows message sent when a device is plugged in or removed; WndProc uses it to look for
		/// the USB adapter again.
		/// </summary>
		private const int WM_DEVICECHANGE = 0x0219;

		/// <summary>
		/// One-shot timer that collapses a burst of device-change messages into a single
		/// WatchPort.CheckUsbPort call.
		/// </summary>
		private static System.Windows.Forms.Timer timer22 = new System.Windows.Forms.Timer();

		/// <summary>
		/// One-shot timer that delays the automatic connect by one second after Load.
		/// </summary>
		private static System.Windows.Forms.Timer timer3 = new System.Windows.Forms.Timer();

		/// <summary>
		/// ShowLogForm opens a LogForm only while this is false and then sets it true; Init clears
		/// it at start.
		/// </summary>
		public static bool logFormVisible;

		private bool dgv2selectDisable;

		private IContainer components;
		private ToolStrip toolStrip1;
		private StatusStrip statusStrip1;
		private TableLayoutPanel tableLayoutPanel1;
		private Panel panel1;
		private BackgroundWorker bgw1;
		private ToolStripButton toolStripButton1;
		private ToolStripComboBox cboxPort1;
		private ToolStripLabel toolStripLabel1;
		private ToolStripButton toolStripButton4;
		private ToolStripStatusLabel toolStripStatusLabel1;
		private ToolStripStatusLabel toolStripStatusLabel2;
		private ToolStripStatusLabel toolStripStatusLabel3;
		private ToolStripStatusLabel toolStripStatusLabel4;
		private ToolStripStatusLabel toolStripStatusLabel5;
		private Panel panel5;
		private Label label8;
		private Label label7;
		private Label label6;
		private Label label5;
		private ComboBox cboxIndPeriod;
		private ComboBox cboxPeriod;
		private ComboBox cboxNumNet;
		private ComboBox cboxLitera;
		private ToolStripButton toolStripButton5;
		private ToolStripButton toolStripButton6;
		private Panel panel2;
		private DataGridView dgv1;
		private ToolStripProgressBar toolStripProgressBar1;
		private Button btnAdd;
		private BackgroundWorker bgw2;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem toolStripMenuItem1;
		private ToolStripMenuItem toolStripMenuItem2;
		private ComboBox cboxKoord;
		private Label labelKoord;
		private Button btnConnect;
		private ContextMenuStrip contextMenuStrip2;
		private ToolStripMenuItem toolStripMenuItem3;
		private ToolStripMenuItem toolStripMenuItem4;
		private Panel panel3;
		private DataGridView dgv2;
		private ToolStripMenuItem toolStripMenuItem5;
		private ToolStripButton toolStripButton7;
		private ToolStripMenuItem toolStripMenuItem6;
		private ToolStripMenuItem toolStripMenuItem7;
		private ToolStripButton toolStripButton8;
		private ToolStripButton btnDebugUpd;
		private ToolStripButton toolStripButton2;
		private ToolStripButton tsb_upd;
		/// <summary>
		/// True while code, not the user, is changing combo or grid selection; the
		/// SelectedIndexChanged handlers return at once while it is set.
		/// </summary>
		private bool cboxDisable;
		private bool dgvCreated;
		/// <summary>
		/// Table bound to dgv1; GetData rebuilds its rows and UpdData overwrites them in place.
		/// </summary>
		private DataTable dt;
		private ToolStripMenuItem toolStripMenuItem8;
		/// <summary>
		/// True from RfRegStart until RfRegEnd; RfReg reads it to choose between starting pairing
		/// and cancelling it.
		/// </summary>
		public static bool rfRegEnabled;
		/// <summary>
		/// True from RfFindStart until RfFindEnd; RfFind reads it to choose between connecting and
		/// cancelling.
		/// </summary>
		public static bool rfFindEnabled;

		/// <summary>
		/// Clears the cancel flag that bkgWork2Stop sets, then starts the session worker.
		/// RfFindStart checks IsBusy first, because RunWorkerAsync throws on a busy worker.
		/// </summary>
		private void bkgWork2Start()
		{
			Conn.SetCancel(false);
			bgw2.RunWorkerAsync();
		}

		/// <summary>
		/// Only raises the flag. The session ends when RiProc.Proc returns, and the completed
		/// handler then runs RfFindEnd.
		/// </summary>
		private void bkgWork2Stop()
		{
			Conn.SetCancel(true);
		}

		/// <summary>
		/// Runs on a pool thread. Whatever Proc returns becomes the result, which is only logged on
		/// completion.
		/// </summary>
		private void BkgWork2_DoWork(object sender, DoWorkEventArgs e)
		{
			Tracex.d("BkgWork2_DoWork");
			e.Result = RiProc.Proc();
			Tracex.d("----------- exit from proc");
		}

		/// <summary>
		/// Runs on the UI thread. RfFindEnd restores the disconnected state whatever the result
		/// was.
		/// </summary>
		private void BkgWork2_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			var res = e.Result.ToString();
			Tracex.d("BkgWork2 resul= {0}", res);
			RfFindEnd();
		}

		/// <summary>
		/// The progress bar is reset before the polling worker begins reporting 0..99.
		/// </summary>
		private void bkgWorkStart()
		{
			toolStripProgressBar1.Value = 0;
			bgw1.RunWorkerAsync();
		}

		/// <summary>
		/// Asks Conn to cancel pairing; the polling loop sees IsRfRegAfterCancel on its next pass,
		/// within about one second.
		/// </summary>
		private void bkgWorkStop()
		{
			Conn.SetRfRegCancel();
		}

		/// <summary>
		/// Polls Conn up to 100 times, one second apart, checking success before cancel and cancel
		/// before error. For example, if success shows up on pass i = 37, the last progress
		/// reported was 36 and the result is "OK". If none of the three states appears after 100
		/// passes (about 100 s), the result is "Error", as on a timeout.
		/// </summary>
		private void BkgWork_DoWork(object sender, DoWorkEventArgs e)
		{
			var worker = sender as BackgroundWorker;
			for (var i = 0; i < 100; i++)
			{
				if (Conn.IsRfRegAfterOk())
				{
					RiLog.Debug3("[bkg] do work, RfReg ok");
					e.Result = "OK";
					return;
				}

				if (Conn.IsRfRegAfterCancel())
				{
					RiLog.Debug3("[bkg] do work, RfRegAfterCancel");
					e.Result = "Cancel";
					return;
				}

				if (Conn.IsRfRegAfterError())
				{
					RiLog.Debug3("[bkg] do work, RfReg ok");
					e.Result = "Error";
					return;
				}

				Thread.Sleep(1000);
				worker.ReportProgress(i);
			}

			e.Result = "Error";
		}

		/// <summary>
		/// Raised on the UI thread. Values 0..99 fit the bar's default 0..100 range.
		/// </summary>
		private void BkgWork_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			toolStripProgressBar1.Value = e.ProgressPercentage;
		}

		/// <summary>
		/// Maps the worker's string to the status text: detector added, pairing cancelled, or
		/// pairing failed (timeouts included). RfRegEnd then unlocks the controls and clears the
		/// command.
		/// </summary>
		private void BkgWork_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Result.ToString() == "OK")
				toolStripStatusLabel3.Text = "Извещатель добавлен";
			else if (e.Result.ToString() == "Cancel")
				toolStripStatusLabel3.Text = "Связывание отменено";
			else
				toolStripStatusLabel3.Text = "Связывание не удалось";
			toolStripProgressBar1.Value = 0;
			RfRegEnd();
		}

        /// <summary>
        /// Fills the port list and chooses the start selection. The last port in the loop that
        /// equals either the saved name or the USB port from WatchPort.portWim2 wins. For example,
        /// with COM1, COM3 and COM5, a saved COM5 and USB on COM3, index 2 (COM5) is chosen. With
        /// no ports, "COM1" is added so that index 0 is valid. Setting SelectedIndex raises
        /// SelectedIndexChanged, which runs cboxPortChanged.
        /// </summary>
        public void cboxPortInit()
        {
            var ss = SerialPort.GetPortNames();
            var i = 0;
            var n = 0;
			var usbPortName = WatchPort.portWim2();
            cboxPort1.Items.Clear();
            foreach (var s in ss)
            {
                cboxPort1.Items.Add(s);
                if (s == Setts.PortName)
                    n = i;
				if ((usbPortName != "") && (usbPortName == s))
					n = i;
                i += 1;
            }
            if (i == 0)
                cboxPort1.Items.Add("COM1");
            cboxPort1.SelectedIndex = n;
            toolStripStatusLabel1.Text = Setts.PortName + " closed " + Setts.BaudRate;
        }

        /// <summary>
        /// Re-reads the system port list each time the box is clicked, skipping names that are
        /// already listed.
        /// </summary>
        private void cboxPort1_Click(object sender, EventArgs e)
        {
            var ss = SerialPort.GetPortNames();
            cboxPort1.Items.Clear();
            foreach (var s in ss)
            {
                if (cboxPort1.Items.Contains(s)) continue;
                cboxPort1.Items.Add(s);
            }
        }

        /// <summary>
        /// Ignores a name equal to the current one. Otherwise the port is closed, renamed and
        /// reopened only if it was open before; a remembers that state.
        /// </summary>
        public void cboxPortChanged(string text)
        {
            var a = 0;
            if (Setts.PortName == text) return;
            if (SerPort.IsOpen())
            {
                a = 1;
                SerPort.CloseComPort();
            }
            Setts.PortName = text;
            SerPort.SetPortName(text);
            if (a == 1)
                SerPort.OpenPort(0);
        }

        /// <summary>
        /// WatchPort reports a newly found port. The name is added if missing, and selecting it
        /// goes through SelectedIndexChanged to cboxPortChanged, which switches the serial port.
        /// </summary>
        private void SerPort_ChangePortEvent(string s)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(SerPort_ChangePortEvent), new object[] { s });
                return;
            }
            if (s == cboxPort1.Text) return;
            if (!cboxPort1.Items.Contains(s))
                cboxPort1.Items.Add(s);
            cboxPort1.SelectedItem = s;
        }

		/// <summary>
		/// Public entry that can be called from any thread; the check always runs on the UI thread.
		/// </summary>
		public void CheckUsbPort()
		{
			if (InvokeRequired)
			{
				BeginInvoke(new Action(CheckUsbPort));
				return;
			}
			WatchPort.CheckUsbPort();
		}

        /// <summary>
        /// Only the exact string "open" shows the open state; any other event text shows closed.
        /// </summary>
        private void portEvent(string s)
        {
            if (s == "open")
                toolStripStatusLabel1.Text = Setts.PortName + " open " + Setts.BaudRate;
            else
                toolStripStatusLabel1.Text = Setts.PortName + " closed " + Setts.BaudRate;
        }

        private void SerPort_PortEvent(string s)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(SerPort_PortEvent), new object[] { s });
                return;
            }
            portEvent(s);
        }

        /// <summary>
        /// timer22 is enabled here at the default 100 ms interval, so its first tick checks the USB
        /// port once soon after start and then stops. timer3 is stopped at once and runs only
        /// through timer3_Start. The wheel is blocked on the four parameter boxes so that scrolling
        /// over them cannot send a new setting to a coordinator.
        /// </summary>
        private void Init()
        {
            // timer
            timer22.Enabled = true;
            timer22.Tick += timer22_Tick;
            timer3.Enabled = true;
            timer3.Tick += timer3_Tick;
            timer3.Stop();
            logFormVisible = false;
            rfRegEnabled = false;
            rfFindEnabled = false;
            cboxDisable = false;
            Text = ConstApp.StrName + " v" + ConstApp.StrVersion;
			cboxLitera.MouseWheel += mouseWheelEvent;
			cboxNumNet.MouseWheel += mouseWheelEvent;
			cboxPeriod.MouseWheel += mouseWheelEvent;
			cboxIndPeriod.MouseWheel += mouseWheelEvent;
		}

        /// <summary>
        /// Order matters: window bounds are restored, settings are reset if asked, then settings
        /// and registry values are loaded before the port is initialised and listed, since
        /// selecting a port calls SerPort. The grids and combos are built before the first refresh
        /// can arrive. panel5 stays disabled until a connection succeeds.
        /// </summary>
        private void Form_Load()
        {
            LoadParams();
            if (Program.ResetSettings)
            {
                Setts.InitDefault();
            }
            Setts.Setts_Init();
            SettsReg.LoadReg();

            RiLog0.RiLog0_Init();

            PortLog.PrgLog("--------------", 0, 0);
            PortLog.PrgLog("Start program ", 0, 1);

            SerPort.SerPort_Init();
            cboxPortInit();

            RiProc.RiProc_Init();

            dbvInit();
            dbv2Init();

            CboxsInit();

            Nvset.Nvset_Init();
            Nvrec.Nvrec_Init();

			panel5.Visible = true;
            panel5.Enabled = false;
            btnAdd.Visible = false;

            // The automatic connect runs from a timer tick one second later, not inside Load.
            if (Setts.ConnectAfterStart)
			    timer3_Start();
			toolStripButton1.Text = @"Настройки панели";
			toolStripButton1.Enabled = true;

			if (Program.DebugMode)
			{
				toolStripButton6.Visible = true;
				toolStripButton2.Visible = true;
				btnDebugUpd.Visible = true;
			}
		}

		/// <summary>
		/// When maximized, only the state is restored; a saved Normal or Minimized state ends up
		/// Normal at the saved bounds.
		/// </summary>
		private void LoadParams()
		{
            if (Settings.Default.MainFormWinState == FormWindowState.Maximized)
			{
				WindowState = FormWindowState.Maximized;
			}
			else
			{
				WindowState = FormWindowState.Normal;
                Top = Settings.Default.MainFormTop;
                Left = Settings.Default.MainFormLeft;
                Height = Settings.Default.MainFormHeight;
                Width = Settings.Default.MainFormWidth;
            }
		}

		/// <summary>
		/// Bounds are saved only in Normal state, so closing while maximized keeps the last normal
		/// size. The state itself is always saved.
		/// </summary>
		private void SaveParams()
		{
            SettsReg.SaveReg();
            if (WindowState == FormWindowState.Normal)
			{
                Settings.Default.MainFormHeight = Height;
                Settings.Default.MainFormWidth = Width;
                Settings.Default.MainFormTop = Top;
                Settings.Default.MainFormLeft = Left;
            }
            Settings.Default.MainFormWinState = WindowState;
            Settings.Default.Save();
        }

        /// <summary>
        /// The data log is closed and a close line is logged before settings are saved.
        /// </summary>
        private void Form_Closing()
        {
            RecDataLog.CloseLogFile();
            PortLog.PrgLog("Close program ", 0, 1);
            SaveParams();
        }

		/// <summary>
		/// ComboBox passes HandledMouseEventArgs to MouseWheel; setting Handled stops the wheel
		/// from changing the selection.
		/// </summary>
		private void mouseWheelEvent(object sender, MouseEventArgs e)
		{
			((HandledMouseEventArgs)e).Handled = true;
		}

		/// <summary>
		/// When Setts.DontUpd is set, device status events do not redraw the grid.
		/// </summary>
		private void RfDevices_EventUpdStat(int stat)
		{
			if (Setts.DontUpd)
				return;
			RfUpdStat(stat);
		}
		/// <summary>
		/// Same guard for coordinator events; otherwise the coordinator panel is refilled on the UI
		/// thread.
		/// </summary>
		public void RiKoords_EventUpdStat()
		{
			if (Setts.DontUpd)
				return;
			RfUpdStatKoord();
		}

		private void MainForm_Load(object sender, EventArgs e)
		{
			Form_Load();
		}

		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			Form_Closing();
		}
		
		/// <summary>
		/// Opens the log window without blocking, at most once while logFormVisible is true.
		/// </summary>
		private void ShowLogForm()
		{
			if (logFormVisible)
				return;
			logFormVisible = true;
			var t = new LogForm();
			t.Show();
		}

		private void toolStripStatusLabel1_DoubleClick(object sender, EventArgs e)
		{
			ShowLogForm();
		}

		private void toolStripButton8_Click(object sender, EventArgs e)
		{
			ShowLogForm();
		}

		private void cboxPort1_SelectedIndexChanged(object sender, EventArgs e)
		{
			cboxPortChanged(cboxPort1.Text);
		}

		/// <summary>
		/// The base handler runs first. Each device-change message restarts the 50 ms one-shot, so
		/// a burst of messages leads to one check on the tick instead of one per message.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);
			if (m.Msg != WM_DEVICECHANGE) return;
			timer22.Interval = 50;
			timer22.Start();
		}

		/// <summary>
		/// Stops first, so the check runs once per start.
		/// </summary>
		private void timer22_Tick(object sender, EventArgs e)
		{
			timer22.Stop();
			WatchPort.CheckUsbPort();
		}

        private void timer3_Start()
        {
            Tracex.d("starting connect auto...");
            timer3.Interval = 1000;
            timer3.Start();
        }

		/// <summary>
		/// Also one-shot: it stops and then starts a connect through RfFind.
		/// </summary>
		private void timer3_Tick(object sender, EventArgs e)
		{
			Tracex.d("started connect auto");
			timer3.Stop();
			RfFind();
		}

		private void toolStripButton2_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Rows in the device grid never stay selected; menus and double-clicks take the row index
		/// from their event instead.
		/// </summary>
		private void dgv1_SelectionChanged(object sender, EventArgs e)
		{
			dgv1.ClearSelection();
		}

		private void toolStripButton6_Click(object sender, EventArgs e)
		{
			var f = new RfDebug();
			f.FillDebug();
		}

		private void bgw1_DoWork(object sender, DoWorkEventArgs e)
		{
			BkgWork_DoWork(sender, e);
		}

		private void bgw1_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			BkgWork_ProgressChanged(sender, e);
		}

		private void bgw1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			BkgWork_RunWorkerCompleted(sender, e);
		}

		private void btnAdd_Click(object sender, EventArgs e)
		{
			RfReg();
		}

		/// <summary>
		/// Sets the current device before the menu opens, so Open, Delete and Enable act on the row
		/// under the mouse. A row with no device gets no menu. "Включить" starts disabled and is
		/// enabled here for devices whose NvCla is 2.
		/// </summary>
		private void dgv1_RowContextMenuStripNeeded(object sender, DataGridViewRowContextMenuStripNeededEventArgs e)
		{
			var i = e.RowIndex;
			Conn.SetRfCurrentDevice(i);
			var d = RfDevices.GetDeviceByInd(i);
			if (d == null)
				return;
			toolStripMenuItem7.Enabled = (d.NvCla == 2);
			e.ContextMenuStrip = contextMenuStrip1;
		}

		/// <summary>
		/// Deletes the device set as current by the row menu, after a Yes answer.
		/// </summary>
		private void toolStripMenuItem1_Click(object sender, EventArgs e)
		{
			var r = MessageBox.Show(@"
Вы действительно хотите удалить выбранный извещатель? 
", @"Удаление", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
			if (r != DialogResult.Yes)
				return;

			RfDevices.RiDel();
		}

		private void toolStripMenuItem2_Click(object sender, EventArgs e)
		{
			var f = new DeviceForm();
			f.ShowDialog();
		}

		/// <summary>
		/// Sends CmdOut(1) to the current device.
		/// </summary>
		private void toolStripMenuItem7_Click(object sender, EventArgs e)
		{
			RfDevices.CmdOut(1);
		}

		/// <summary>
		/// Columns 0 and 1 open NvZoneForm; any other column opens DeviceForm. Both first make the
		/// clicked row the current device.
		/// </summary>
		private void dgv1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			var c = e.ColumnIndex;
			var i = e.RowIndex;
			var d = RfDevices.GetDeviceByInd(i);
			if (d == null)
				return;
			if ((c == 0) || (c == 1))
			{
				Conn.SetRfCurrentDevice(i);
				var f = new NvZoneForm();
				f.ShowDialog();
			}
			else
			{
				Conn.SetRfCurrentDevice(i);
				var f = new DeviceForm();
				f.ShowDialog();
			}
		}

		private void toolStripButton1_Click(object sender, EventArgs e)
		{
			var f = new PanelForm();
			f.ShowDialog();
		}

		private void bgw2_DoWork(object sender, DoWorkEventArgs e)
		{
			BkgWork2_DoWork(sender, e);
		}

		private void bgw2_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			BkgWork2_RunWorkerCompleted(sender, e);
		}

		/// <summary>
		/// Toggle: connects when idle and cancels the running session otherwise.
		/// </summary>
		private void btnConnect_Click(object sender, EventArgs e)
		{
			RfFind();
		}

		private void cboxKoord_SelectedIndexChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Warns that changing the channel requires pairing every detector again; only on Yes is
		/// the new channel sent.
		/// </summary>
		private void cboxLitera_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (cboxDisable)
				return;
			var r = MessageBox.Show(@"
Изменение параметров связи требует заново привязать все извещатели.
Продолжить?", @"Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
			if (r != DialogResult.Yes)
				return;

			SetLitera(cboxLitera.SelectedIndex);
		}

		/// <summary>
		/// Same warning and confirmation as for the channel, then the 1-based network number is
		/// sent.
		/// </summary>
		private void cboxNumNet_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (cboxDisable)
				return;
			var r = MessageBox.Show(@"
Изменение параметров связи требует заново привязать все извещатели.
Продолжить?", @"Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
			if (r != DialogResult.Yes)
				return;
			SetNumNet(cboxNumNet.SelectedIndex);
		}

		/// <summary>
		/// The polling period is sent without confirmation.
		/// </summary>
		private void cboxPeriod_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (cboxDisable)
				return;
			SetPeriod(cboxPeriod.SelectedIndex);
		}

		private void cboxIndPeriod_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (cboxDisable)
				return;
			SetIndexPeriod(cboxIndPeriod.SelectedIndex);
		}

		private void toolStripButton5_Click(object sender, EventArgs e)
		{
			var a = new AboutForm();
			a.ShowDialog();
		}

		private void toolStripButton4_Click(object sender, EventArgs e)
		{
			var a = new HelpForm();
			a.ShowDialog();
		}

		private void panel5_MouseDown(object sender, MouseEventArgs e)
		{
		}

		/// <summary>
		/// Shows the coordinator address 1-based (CurrentKoord + 1) and clears its memory only
		/// after Yes.
		/// </summary>
		private void toolStripMenuItem3_Click(object sender, EventArgs e)
		{
			if (cboxDisable)
				return;
			var r = MessageBox.Show(string.Format(@"
Вы действительно хотите очистить память 
координатора {0}? Будут удалены все извещатели, связанные с ним.
", Conn.CurrentKoord + 1), @"Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
			if (r != DialogResult.Yes)
				return;
			KoordClearMem();
		}

		/// <summary>
		/// Restarts the current coordinator after Yes.
		/// </summary>
		private void toolStripMenuItem4_Click(object sender, EventArgs e)
		{
			if (cboxDisable)
				return;
			var r = MessageBox.Show(string.Format(@"
Вы действительно хотите перезапустить 
координатор {0}? 
", Conn.CurrentKoord + 1), @"Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
			if (r != DialogResult.Yes)
				return;
			KoordRestart();
		}

        /// <summary>
        /// After the settings dialog closes, the port is restarted so that changed port settings
        /// take effect.
        /// </summary>
        private void toolStripLabel1_DoubleClick(object sender, EventArgs e)
        {
            var f1 = new SettsForm();
            f1.ShowDialog();
            SerPort.RestartPort();
        }

        private void toolStripButton7_Click(object sender, EventArgs e)
        {
            var f1 = new SettsForm();
            f1.ShowDialog();
            SerPort.RestartPort();
        }

		/// <summary>
		/// One row per coordinator, full-row single select; the first selected row index is turned
		/// into an address by SetKoord.
		/// </summary>
		private void dgv2_SelectionChanged(object sender, EventArgs e)
		{
			if (cboxDisable) return;
            if (dgv2.SelectedRows.Count < 1) return;

			var i = dgv2.SelectedRows[0].Index;
            SetKoord(i);
		}

		/// <summary>
		/// Right-click selects the row first, so the selection handler makes it the current
		/// coordinator before a command runs. The software update item is enabled only when the
		/// grid has two rows or fewer.
		/// </summary>
		private void dgv2_CellContextMenuStripNeeded(object sender, DataGridViewCellContextMenuStripNeededEventArgs e)
		{
			var i = e.RowIndex;
			if (i < 0)
				return;
			dgv2.Rows[i].Selected = true;

			if (dgv2.Rows.Count > 2)
				toolStripMenuItem8.Enabled = false;
			else
				toolStripMenuItem8.Enabled = true;
			e.ContextMenuStrip = contextMenuStrip2;
		}

		private void toolStripMenuItem5_Click(object sender, EventArgs e)
		{
			RfReg();
		}

		private void toolStripMenuItem6_Click(object sender, EventArgs e)
		{
			var f = new KoordForm();
			f.ShowDialog();
		}

		private void cboxLitera_MouseMove(object sender, MouseEventArgs e)
		{
		}

		private void toolStripButton2_Click_1(object sender, EventArgs e)
		{
			RfDevices.UpdStat(true);
		}

		private void toolStripButton2_Click_2(object sender, EventArgs e)
		{
			RiDump.RiDump_Debug();
		}

		/// <summary>
		/// Forces a refresh of both grids; stat 0 updates dgv1 in place when the row count matches.
		/// </summary>
		private void tsb_upd_Click(object sender, EventArgs e)
		{
			RfUpdStat(0);
			RfUpdStatKoord();
		}

		/// <summary>
		/// Opens the boot/update dialog with BootFromKeyP cleared; Ctrl+P opens the same dialog
		/// with it set.
		/// </summary>
		private void toolStripMenuItem8_Click(object sender, EventArgs e)
		{
			Conn.BootFromKeyP = false;
			var f = new BootForm();
			f.ShowDialog();
		}

		/// <summary>
		/// k comes from KeyValue, a virtual-key code. 'p' is 112, which is F1, not the P key, so F1
		/// opens help.
		/// </summary>
		private void CheckKey(char k)
		{

			if (k == 'p')
			{
				var a = new HelpForm();
				a.ShowDialog();
			}
		}

		/// <summary>
		/// 'P' (80) is the P key and 'D' (68) is the D key. Ctrl+D turns on debug mode and shows
		/// the debug buttons for this session.
		/// </summary>
		private void CheckKeyCtrl(char k)
		{
			if (k == 'P')
			{
				Conn.BootFromKeyP = true;
				var f = new BootForm();
				f.ShowDialog();
			}
			else if (k == 'D')
			{
				Program.DebugMode = true;
				toolStripButton6.Visible = true;
				toolStripButton2.Visible = true;
				btnDebugUpd.Visible = true;
			}
		}

		/// <summary>
		/// Without Ctrl the key goes to CheckKey. Ctrl+Alt combinations are ignored, and Ctrl alone
		/// goes to CheckKeyCtrl.
		/// </summary>
		private void MainForm_KeyDown(object sender, KeyEventArgs e)
		{
			var c = (char)e.KeyValue;
			if (!e.Control)
			{
				CheckKey(c);
				return;
			}

			if (e.Alt)
				return;
			CheckKeyCtrl(c);
		}



		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. The parameter combos get items here that CboxsInit replaces at Load.
		/// bgw1 reports progress and supports cancellation; bgw2 does neither, so its cancel goes
		/// through Conn.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
			toolStrip1 = new ToolStrip();
			toolStripButton1 = new ToolStripButton();
			toolStripButton8 = new ToolStripButton();
			toolStripLabel1 = new ToolStripLabel();
			cboxPort1 = new ToolStripComboBox();
			toolStripButton7 = new ToolStripButton();
			tsb_upd = new ToolStripButton();
			toolStripButton4 = new ToolStripButton();
			toolStripButton5 = new ToolStripButton();
			toolStripButton6 = new ToolStripButton();
			toolStripButton2 = new ToolStripButton();
			btnDebugUpd = new ToolStripButton();
			statusStrip1 = new StatusStrip();
			toolStripStatusLabel1 = new ToolStripStatusLabel();
			toolStripStatusLabel2 = new ToolStripStatusLabel();
			toolStripStatusLabel3 = new ToolStripStatusLabel();
			toolStripProgressBar1 = new ToolStripProgressBar();
			toolStripStatusLabel4 = new ToolStripStatusLabel();
			toolStripStatusLabel5 = new ToolStripStatusLabel();
			tableLayoutPanel1 = new TableLayoutPanel();
			panel1 = new Panel();
			btnConnect = new Button();
			btnAdd = new Button();
			panel5 = new Panel();
			contextMenuStrip2 = new ContextMenuStrip(components);
			toolStripMenuItem6 = new ToolStripMenuItem();
			toolStripMenuItem5 = new ToolStripMenuItem();
			toolStripMenuItem4 = new ToolStripMenuItem();
			toolStripMenuItem3 = new ToolStripMenuItem();
			toolStripMenuItem8 = new ToolStripMenuItem();
			cboxKoord = new ComboBox();
			labelKoord = new Label();
			label8 = new Label();
			label7 = new Label();
			label6 = new Label();
			label5 = new Label();
			cboxIndPeriod = new ComboBox();
			cboxPeriod = new ComboBox();
			cboxNumNet = new ComboBox();
			cboxLitera = new ComboBox();
			panel3 = new Panel();
			dgv2 = new DataGridView();
			panel2 = new Panel();
			dgv1 = new DataGridView();
			bgw1 = new BackgroundWorker();
			bgw2 = new BackgroundWorker();
			contextMenuStrip1 = new ContextMenuStrip(components);
			toolStripMenuItem2 = new ToolStripMenuItem();
			toolStripMenuItem1 = new ToolStripMenuItem();
			toolStripMenuItem7 = new ToolStripMenuItem();
			toolStrip1.SuspendLayout();
			statusStrip1.SuspendLayout();
			tableLayoutPanel1.SuspendLayout();
			panel1.SuspendLayout();
			panel5.SuspendLayout();
			contextMenuStrip2.SuspendLayout();
			panel3.SuspendLayout();
			((ISupportInitialize)(dgv2)).BeginInit();
			panel2.SuspendLayout();
			((ISupportInitialize)(dgv1)).BeginInit();
			contextMenuStrip1.SuspendLayout();
			SuspendLayout();
			// 
			// toolStrip1
			// 
			toolStrip1.BackgroundImageLayout = ImageLayout.Stretch;
			toolStrip1.Items.AddRange(new ToolStripItem[] {
            toolStripButton1,
            toolStripButton8,
            toolStripLabel1,
            cboxPort1,
            toolStripButton7,
            tsb_upd,
            toolStripButton4,
            toolStripButton5,
            toolStripButton6,
            toolStripButton2,
            btnDebugUpd});
			toolStrip1.Location = new Point(0, 0);
			toolStrip1.Name = "toolStrip1";
			toolStrip1.Size = new Size(800, 25);
			toolStrip1.TabIndex = 0;
			toolStrip1.Text = "toolStrip1";
			// 
			// toolStripButton1
			// 
			toolStripButton1.AutoSize = false;
			toolStripButton1.DisplayStyle = ToolStripItemDisplayStyle.Text;
			toolStripButton1.DoubleClickEnabled = true;
			toolStripButton1.Enabled = false;
			toolStripButton1.Image = ((Image)(resources.GetObject("toolStripButton1.Image")));
			toolStripButton1.ImageTransparentColor = Color.Magenta;
			toolStripButton1.Margin = new Padding(5, 1, 5, 2);
			toolStripButton1.Name = "toolStripButton1";
			toolStripButton1.Size = new Size(120, 22);
			toolStripButton1.ToolTipText = "Настройки панели";
			toolStripButton1.Click += toolStripButton1_Click;
			// 
			// toolStripButton8
			// 
			toolStripButton8.AutoSize = false;
			toolStripButton8.DisplayStyle = ToolStripItemDisplayStyle.Text;
			toolStripButton8.Image = ((Image)(resources.GetObject("toolStripButton8.Image")));
			toolStripButton8.ImageTransparentColor = Color.Magenta;
			toolStripButton8.Margin = new Padding(5, 1, 5, 2);
			toolStripButton8.Name = "toolStripButton8";
			toolStripButton8.Size = new Size(50, 22);
			toolStripButton8.Text = "Журнал";
			toolStripButton8.Click += toolStripButton8_Click;
			// 
			// toolStripLabel1
			// 
			toolStripLabel1.DoubleClickEnabled = true;
			toolStripLabel1.Margin = new Padding(5, 1, 0, 2);
			toolStripLabel1.Name = "toolStripLabel1";
			toolStripLabel1.Size = new Size(38, 22);
			toolStripLabel1.Text = "Порт:";
			toolStripLabel1.DoubleClick += toolStripLabel1_DoubleClick;
			// 
			// cboxPort1
			// 
			cboxPort1.DropDownStyle = ComboBoxStyle.DropDownList;
			cboxPort1.FlatStyle = FlatStyle.Standard;
			cboxPort1.Margin = new Padding(1, 0, 5, 0);
			cboxPort1.Name = "cboxPort1";
			cboxPort1.Size = new Size(75, 25);
			cboxPort1.SelectedIndexChanged += cboxPort1_SelectedIndexChanged;
			cboxPort1.Click += cboxPort1_Click;
			// 
			// toolStripButton7
			// 
			toolStripButton7.AutoSize = false;
			toolStripButton7.DisplayStyle = ToolStripItemDisplayStyle.Text;
			toolStripButton7.Image = ((Image)(resources.GetObject("toolStripButton7.Image")));
			toolStripButton7.ImageTransparentColor = Color.Magenta;
			toolStripButton7.Margin = new Padding(5, 1, 5, 2);
			toolStripButton7.Name = "toolStripButton7";
			toolStripButton7.Size = new Size(80, 22);
			toolStripButton7.Text = "Настройки";
			toolStripButton7.Click += toolStripButton7_Click;
			// 
			// tsb_upd
			// 
			tsb_upd.DisplayStyle = ToolStripItemDisplayStyle.Text;
			tsb_upd.Image = ((Image)(resources.GetObject("tsb_upd.Image")));
			tsb_upd.ImageTransparentColor = Color.Magenta;
			tsb_upd.Name = "tsb_upd";
			tsb_upd.Size = new Size(33, 22);
			tsb_upd.Text = "Upd";
			tsb_upd.Click += tsb_upd_Click;
			// 
			// toolStripButton4
			// 
			toolStripButton4.DisplayStyle = ToolStripItemDisplayStyle.Text;
			toolStripButton4.Image = ((Image)(resources.GetObject("toolStripButton4.Image")));
			toolStripButton4.ImageTransparentColor = Color.Magenta;
			toolStripButton4.Margin = new Padding(5, 1, 5, 2);
			toolStripButton4.Name = "toolStripButton4";
			toolStripButton4.Size = new Size(60, 22);
			toolStripButton4.Text = "Помощь";
			toolStripButton4.Click += toolStripButton4_Click;
			// 
			// toolStripButton5
			// 
			toolStripButton5.DisplayStyle = ToolStripItemDisplayStyle.Text;
			toolStripButton5.Image = ((Image)(resources.GetObject("toolStripButton5.Image")));
			toolStripButton5.ImageTransparentColor = Color.Magenta;
			toolStripButton5.Margin = new Padding(5, 1, 5, 2);
			toolStripButton5.Name = "toolStripButton5";
			toolStripButton5.Size = new Size(23, 22);
			toolStripButton5.Text = "?";
			toolStripButton5.Click += toolStripButton5_Click;
			// 
			// toolStripButton6
			// 
			toolStripButton6.DisplayStyle = ToolStripItemDisplayStyle.Text;
			toolStripButton6.Image = ((Image)(resources.GetObject("toolStripButton6.Image")));
			toolStripButton6.ImageTransparentColor = Color.Magenta;
			toolStripButton6.Margin = new Padding(5, 1, 5, 2);
			toolStripButton6.Name = "toolStripButton6";
			toolStripButton6.Size = new Size(43, 22);
			toolStripButton6.Text = "Demo";
			toolStripButton6.Visible = false;
			toolStripButton6.Click += toolStripButton6_Click;
			// 
			// toolStripButton2
			// 
			toolStripButton2.DisplayStyle = ToolStripItemDisplayStyle.Text;
			toolStripButton2.Image = ((Image)(resources.GetObject("toolStripButton2.Image")));
			toolStripButton2.ImageTransparentColor = Color.Magenta;
			toolStripButton2.Margin = new Padding(3, 1, 3, 2);
			toolStripButton2.Name = "toolStripButton2";
			toolStripButton2.Size = new Size(44, 22);
			toolStripButton2.Text = "Dump";
			toolStripButton2.Visible = false;
			toolStripButton2.Click += toolStripButton2_Click_2;
			// 
			// btnDebugUpd
			// 
			btnDebugUpd.DisplayStyle = ToolStripItemDisplayStyle.Text;
			btnDebugUpd.Image = ((Image)(resources.GetObject("btnDebugUpd.Image")));
			btnDebugUpd.ImageTransparentColor = Color.Magenta;
			btnDebugUpd.Name = "btnDebugUpd";
			btnDebugUpd.Size = new Size(33, 22);
			btnDebugUpd.Text = "Upd";
			btnDebugUpd.Visible = false;
			btnDebugUpd.Click += toolStripButton2_Click_1;
			// 
			// statusStrip1
			// 
			statusStrip1.Items.AddRange(new ToolStripItem[] {
            toolStripStatusLabel1,
            toolStripStatusLabel2,
            toolStripStatusLabel3,
            toolStripProgressBar1,
            toolStripStatusLabel4,
            toolStripStatusLabel5});
			statusStrip1.Location = new Point(0, 428);
			statusStrip1.Name = "statusStrip1";
			statusStrip1.Size = new Size(800, 22);
			statusStrip1.TabIndex = 1;
			statusStrip1.Text = "statusStrip1";
			// 
			// toolStripStatusLabel1
			// 
			toolStripStatusLabel1.AutoSize = false;
			toolStripStatusLabel1.DoubleClickEnabled = true;
			toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			toolStripStatusLabel1.Size = new Size(140, 17);
			toolStripStatusLabel1.DoubleClick += toolStripStatusLabel1_DoubleClick;
			// 
			// toolStripStatusLabel2
			// 
			toolStripStatusLabel2.AutoSize = false;
			toolStripStatusLabel2.Name = "toolStripStatusLabel2";
			toolStripStatusLabel2.Size = new Size(100, 17);
			// 
			// toolStripStatusLabel3
			// 
			toolStripStatusLabel3.Name = "toolStripStatusLabel3";
			toolStripStatusLabel3.Size = new Size(193, 17);
			toolStripStatusLabel3.Spring = true;
			// 
			// toolStripProgressBar1
			// 
			toolStripProgressBar1.Name = "toolStripProgressBar1";
			toolStripProgressBar1.Size = new Size(250, 16);
			toolStripProgressBar1.Step = 1;
			// 
			// toolStripStatusLabel4
			// 
			toolStripStatusLabel4.AutoSize = false;
			toolStripStatusLabel4.Name = "toolStripStatusLabel4";
			toolStripStatusLabel4.Size = new Size(50, 17);
			// 
			// toolStripStatusLabel5
			// 
			toolStripStatusLabel5.AutoSize = false;
			toolStripStatusLabel5.DisplayStyle = ToolStripItemDisplayStyle.Text;
			toolStripStatusLabel5.Name = "toolStripStatusLabel5";
			toolStripStatusLabel5.Size = new Size(50, 17);
			toolStripStatusLabel5.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// tableLayoutPanel1
			// 
			tableLayoutPanel1.ColumnCount = 3;
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 35F));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 65F));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
			tableLayoutPanel1.Controls.Add(panel1, 0, 0);
			tableLayoutPanel1.Controls.Add(panel2, 1, 0);
			tableLayoutPanel1.Dock = DockStyle.Fill;
			tableLayoutPanel1.Location = new Point(0, 25);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 1;
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			tableLayoutPanel1.Size = new Size(800, 403);
			tableLayoutPanel1.TabIndex = 2;
			// 
			// panel1
			// 
			panel1.Controls.Add(btnConnect);
			panel1.Controls.Add(btnAdd);
			panel1.Controls.Add(panel5);
			panel1.Controls.Add(panel3);
			panel1.Dock = DockStyle.Fill;
			panel1.Location = new Point(3, 3);
			panel1.Name = "panel1";
			panel1.Size = new Size(267, 397);
			panel1.TabIndex = 0;
			// 
			// btnConnect
			// 
			btnConnect.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right));
			btnConnect.FlatStyle = FlatStyle.Popup;
			btnConnect.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			btnConnect.Location = new Point(9, 323);
			btnConnect.Name = "btnConnect";
			btnConnect.Size = new Size(238, 28);
			btnConnect.TabIndex = 3;
			btnConnect.Text = "Подключиться";
			btnConnect.UseVisualStyleBackColor = true;
			btnConnect.Click += btnConnect_Click;
			// 
			// btnAdd
			// 
			btnAdd.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right));
			btnAdd.FlatStyle = FlatStyle.Popup;
			btnAdd.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			btnAdd.Location = new Point(9, 360);
			btnAdd.Name = "btnAdd";
			btnAdd.Size = new Size(238, 28);
			btnAdd.TabIndex = 2;
			btnAdd.Text = "Начать связывание";
			btnAdd.UseVisualStyleBackColor = true;
			btnAdd.Click += btnAdd_Click;
			// 
			// panel5
			// 
			panel5.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
			panel5.ContextMenuStrip = contextMenuStrip2;
			panel5.Controls.Add(cboxKoord);
			panel5.Controls.Add(labelKoord);
			panel5.Controls.Add(label8);
			panel5.Controls.Add(label7);
			panel5.Controls.Add(label6);
			panel5.Controls.Add(label5);
			panel5.Controls.Add(cboxIndPeriod);
			panel5.Controls.Add(cboxPeriod);
			panel5.Controls.Add(cboxNumNet);
			panel5.Controls.Add(cboxLitera);
			panel5.Location = new Point(9, 132);
			panel5.Name = "panel5";
			panel5.Size = new Size(238, 187);
			panel5.TabIndex = 1;
			panel5.Visible = false;
			panel5.MouseDown += panel5_MouseDown;
			// 
			// contextMenuStrip2
			// 
			contextMenuStrip2.Items.AddRange(new ToolStripItem[] {
            toolStripMenuItem6,
            toolStripMenuItem5,
            toolStripMenuItem4,
            toolStripMenuItem3,
            toolStripMenuItem8});
			contextMenuStrip2.Name = "contextMenuStrip2";
			contextMenuStrip2.Size = new Size(181, 136);
			// 
			// toolStripMenuItem6
			// 
			toolStripMenuItem6.Name = "toolStripMenuItem6";
			toolStripMenuItem6.Size = new Size(180, 22);
			toolStripMenuItem6.Text = "Открыть";
			toolStripMenuItem6.Click += toolStripMenuItem6_Click;
			// 
			// toolStripMenuItem5
			// 
			toolStripMenuItem5.Name = "toolStripMenuItem5";
			toolStripMenuItem5.Size = new Size(180, 22);
			toolStripMenuItem5.Text = "Связывание";
			toolStripMenuItem5.Click += toolStripMenuItem5_Click;
			// 
			// toolStripMenuItem4
			// 
			toolStripMenuItem4.Name = "toolStripMenuItem4";
			toolStripMenuItem4.Size = new Size(180, 22);
			toolStripMenuItem4.Text = "Рестарт БРШС";
			toolStripMenuItem4.Click += toolStripMenuItem4_Click;
			// 
			// toolStripMenuItem3
			// 
			toolStripMenuItem3.Name = "toolStripMenuItem3";
			toolStripMenuItem3.Size = new Size(180, 22);
			toolStripMenuItem3.Text = "Очистить память";
			toolStripMenuItem3.Click += toolStripMenuItem3_Click;
			// 
			// toolStripMenuItem8
			// 
			toolStripMenuItem8.Enabled = false;
			toolStripMenuItem8.Name = "toolStripMenuItem8";
			toolStripMenuItem8.Size = new Size(180, 22);
			toolStripMenuItem8.Text = "Обновить ПО";
			toolStripMenuItem8.Click += toolStripMenuItem8_Click;
			// 
			// cboxKoord
			// 
			cboxKoord.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			cboxKoord.DropDownStyle = ComboBoxStyle.DropDownList;
			cboxKoord.FormattingEnabled = true;
			cboxKoord.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4"});
			cboxKoord.Location = new Point(57, 134);
			cboxKoord.Name = "cboxKoord";
			cboxKoord.Size = new Size(79, 21);
			cboxKoord.TabIndex = 9;
			cboxKoord.Visible = false;
			cboxKoord.SelectedIndexChanged += cboxKoord_SelectedIndexChanged;
			// 
			// labelKoord
			// 
			labelKoord.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
			labelKoord.AutoSize = true;
			labelKoord.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			labelKoord.Location = new Point(54, 12);
			labelKoord.Name = "labelKoord";
			labelKoord.Size = new Size(101, 18);
			labelKoord.TabIndex = 8;
			labelKoord.Text = "БРШС, адрес";
			// 
			// label8
			// 
			label8.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
			label8.AutoSize = true;
			label8.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			label8.Location = new Point(3, 148);
			label8.Name = "label8";
			label8.Size = new Size(122, 18);
			label8.TabIndex = 7;
			label8.Text = "Индекс периода";
			// 
			// label7
			// 
			label7.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
			label7.AutoSize = true;
			label7.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			label7.Location = new Point(3, 113);
			label7.Name = "label7";
			label7.Size = new Size(105, 18);
			label7.TabIndex = 6;
			label7.Text = "Период связи";
			// 
			// label6
			// 
			label6.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
			label6.AutoSize = true;
			label6.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			label6.Location = new Point(3, 78);
			label6.Name = "label6";
			label6.Size = new Size(90, 18);
			label6.TabIndex = 5;
			label6.Text = "Номер сети";
			// 
			// label5
			// 
			label5.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
			label5.AutoSize = true;
			label5.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			label5.Location = new Point(3, 43);
			label5.Name = "label5";
			label5.Size = new Size(133, 18);
			label5.TabIndex = 4;
			label5.Text = "Частотная литера";
			// 
			// cboxIndPeriod
			// 
			cboxIndPeriod.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			cboxIndPeriod.DropDownStyle = ComboBoxStyle.DropDownList;
			cboxIndPeriod.FormattingEnabled = true;
			cboxIndPeriod.Items.AddRange(new object[] {
            "5",
            "6",
            "7",
            "8"});
			cboxIndPeriod.Location = new Point(156, 148);
			cboxIndPeriod.Name = "cboxIndPeriod";
			cboxIndPeriod.Size = new Size(79, 21);
			cboxIndPeriod.TabIndex = 3;
			cboxIndPeriod.SelectedIndexChanged += cboxIndPeriod_SelectedIndexChanged;
			// 
			// cboxPeriod
			// 
			cboxPeriod.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			cboxPeriod.DropDownStyle = ComboBoxStyle.DropDownList;
			cboxPeriod.FormattingEnabled = true;
			cboxPeriod.Items.AddRange(new object[] {
            "30",
            "60",
            "90",
            "120",
            "150",
            "180"});
			cboxPeriod.Location = new Point(156, 113);
			cboxPeriod.Name = "cboxPeriod";
			cboxPeriod.Size = new Size(79, 21);
			cboxPeriod.TabIndex = 2;
			cboxPeriod.SelectedIndexChanged += cboxPeriod_SelectedIndexChanged;
			// 
			// cboxNumNet
			// 
			cboxNumNet.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			cboxNumNet.DropDownStyle = ComboBoxStyle.DropDownList;
			cboxNumNet.FormattingEnabled = true;
			cboxNumNet.Items.AddRange(new object[] {
            "70",
            "80",
            "90"});
			cboxNumNet.Location = new Point(156, 78);
			cboxNumNet.Name = "cboxNumNet";
			cboxNumNet.Size = new Size(79, 21);
			cboxNumNet.TabIndex = 1;
			cboxNumNet.SelectedIndexChanged += cboxNumNet_SelectedIndexChanged;
			// 
			// cboxLitera
			// 
			cboxLitera.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			cboxLitera.DropDownStyle = ComboBoxStyle.DropDownList;
			cboxLitera.FormattingEnabled = true;
			cboxLitera.Items.AddRange(new object[] {
            "AXSEM-1"});
			cboxLitera.Location = new Point(156, 43);
			cboxLitera.Name = "cboxLitera";
			cboxLitera.Size = new Size(79, 21);
			cboxLitera.TabIndex = 0;
			cboxLitera.SelectedIndexChanged += cboxLitera_SelectedIndexChanged;
			// 
			// panel3
			// 
			panel3.Controls.Add(dgv2);
			panel3.Dock = DockStyle.Top;
			panel3.Location = new Point(0, 0);
			panel3.Name = "panel3";
			panel3.Padding = new Padding(5, 0, 0, 0);
			panel3.Size = new Size(267, 112);
			panel3.TabIndex = 4;
			// 
			// dgv2
			// 
			dgv2.BackgroundColor = SystemColors.Control;
			dgv2.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dgv2.Dock = DockStyle.Fill;
			dgv2.Location = new Point(5, 0);
			dgv2.Name = "dgv2";
			dgv2.Size = new Size(262, 112);
			dgv2.TabIndex = 0;
			dgv2.CellContextMenuStripNeeded += dgv2_CellContextMenuStripNeeded;
			dgv2.SelectionChanged += dgv2_SelectionChanged;
			// 
			// panel2
			// 
			panel2.Controls.Add(dgv1);
			panel2.Dock = DockStyle.Fill;
			panel2.Location = new Point(276, 3);
			panel2.Name = "panel2";
			panel2.Size = new Size(501, 397);
			panel2.TabIndex = 1;
			// 
			// dgv1
			// 
			dgv1.BackgroundColor = SystemColors.Control;
			dgv1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dgv1.Dock = DockStyle.Fill;
			dgv1.Location = new Point(0, 0);
			dgv1.Name = "dgv1";
			dgv1.Size = new Size(501, 397);
			dgv1.TabIndex = 0;
			dgv1.CellDoubleClick += dgv1_CellDoubleClick;
			dgv1.RowContextMenuStripNeeded += dgv1_RowContextMenuStripNeeded;
			dgv1.SelectionChanged += dgv1_SelectionChanged;
			// 
			// bgw1
			// 
			bgw1.WorkerReportsProgress = true;
			bgw1.WorkerSupportsCancellation = true;
			bgw1.DoWork += bgw1_DoWork;
			bgw1.ProgressChanged += bgw1_ProgressChanged;
			bgw1.RunWorkerCompleted += bgw1_RunWorkerCompleted;
			// 
			// bgw2
			// 
			bgw2.DoWork += bgw2_DoWork;
			bgw2.RunWorkerCompleted += bgw2_RunWorkerCompleted;
			// 
			// contextMenuStrip1
			// 
			contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
            toolStripMenuItem2,
            toolStripMenuItem1,
            toolStripMenuItem7});
			contextMenuStrip1.Name = "contextMenuStrip1";
			contextMenuStrip1.Size = new Size(130, 70);
			// 
			// toolStripMenuItem2
			// 
			toolStripMenuItem2.Name = "toolStripMenuItem2";
			toolStripMenuItem2.Size = new Size(129, 22);
			toolStripMenuItem2.Text = "Открыть";
			toolStripMenuItem2.Click += toolStripMenuItem2_Click;
			// 
			// toolStripMenuItem1
			// 
			toolStripMenuItem1.Name = "toolStripMenuItem1";
			toolStripMenuItem1.Size = new Size(129, 22);
			toolStripMenuItem1.Text = "Удалить";
			toolStripMenuItem1.Click += toolStripMenuItem1_Click;
			// 
			// toolStripMenuItem7
			// 
			toolStripMenuItem7.Enabled = false;
			toolStripMenuItem7.Name = "toolStripMenuItem7";
			toolStripMenuItem7.Size = new Size(129, 22);
			toolStripMenuItem7.Text = "Включить";
			toolStripMenuItem7.Click += toolStripMenuItem7_Click;
			// 
			// MainForm
			// 
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(800, 450);
			Controls.Add(tableLayoutPanel1);
			Controls.Add(statusStrip1);
			Controls.Add(toolStrip1);
			Icon = ((Icon)(resources.GetObject("$this.Icon")));
			Name = "MainForm";
			Text = "NV ProgRF3";
			FormClosing += MainForm_FormClosing;
			Load += MainForm_Load;
			KeyDown += MainForm_KeyDown;
			toolStrip1.ResumeLayout(false);
			toolStrip1.PerformLayout();
			statusStrip1.ResumeLayout(false);
			statusStrip1.PerformLayout();
			tableLayoutPanel1.ResumeLayout(false);
			panel1.ResumeLayout(false);
			panel5.ResumeLayout(false);
			panel5.PerformLayout();
			contextMenuStrip2.ResumeLayout(false);
			panel3.ResumeLayout(false);
			((ISupportInitialize)(dgv2)).EndInit();
			panel2.ResumeLayout(false);
			((ISupportInitialize)(dgv1)).EndInit();
			contextMenuStrip1.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();

		}

        #region for Cboxs

        /// <summary>
        /// Each init sets cboxDisable around its change, so filling the boxes sends nothing to a
        /// coordinator.
        /// </summary>
        private void CboxsInit()
        {
            CboxIndPeriodInit();
            CboxLiteraInit();
            CboxPeriodInit();
            CboxNumberNetInit();
        }

        /// <summary>
        /// Twelve channels: four MRF entries, then eight AXSEM entries. Index 4 (AXSEM-1) is the
        /// default until a coordinator's value is loaded.
        /// </summary>
        private void CboxLiteraInit()
        {
            cboxDisable = true;
            var ss = new[]
                {
                    "MRF-1", "MRF-2", "MRF-3", "MRF-4", 
                    "AXSEM-1", "AXSEM-2", "AXSEM-3", "AXSEM-4", "AXSEM-5", "AXSEM-6", "AXSEM-7", "AXSEM-8"
                };

            cboxLitera.Items.Clear();
            for (var i = 0; i < ss.Length; i++)
                cboxLitera.Items.Add(ss[i]);
            cboxLitera.SelectedIndex = 4;
            cboxDisable = false;
        }

        /// <summary>
        /// Turns a coordinator channel code into a list index: codes 1..4 map to 0..3 and codes
        /// 17..24 map to 4..11, so 19 gives 6 (AXSEM-3). Any other code gives 0.
        /// </summary>
        private int GetIndLit(int lit)
        {
            var k = 0;
            if ((lit >= 1) && (lit <= 4))
            {
                k = lit - 1;
            }
            else if ((lit >= 17) && (lit <= 24))
            {
                k = 4 + (lit - 17);
            }
            return k;
        }

        /// <summary>
        /// Seven polling periods; index 2 (30 s) is the default.
        /// </summary>
        private void CboxPeriodInit()
        {
            cboxDisable = true;
            var ss = new[]
                {
                    "10 сек", "15 сек", "30 сек",
                    "1 мин", "2 мин", "5 мин",
                    "10 мин"
                };
            cboxPeriod.Items.Clear();
            for (var i = 0; i < ss.Length; i++)
                cboxPeriod.Items.Add(ss[i]);
            cboxPeriod.SelectedIndex = 2;
            cboxDisable = false;
        }

        /// <summary>
        /// Period code to list index: codes 1..4 map to 0..3, code 7 maps to 4 ("2 мин"), and codes
        /// 5 and 6 keep their value as index ("5 мин", "10 мин"). Codes above 7 fall back to 0.
        /// </summary>
        private int GetIndPeriod(int period)
        {
            var k = 0; // 10 сек
            if (period <= 4)
            {
                k = period - 1;
            }
            else if (period == 7)
            {
                k = 4;
            }
            else if (period < 7)
            {
                k = period;
            }
            return k;
        }

        /// <summary>
        /// Inverse of GetIndPeriod: indices 0..3 give codes 1..4, index 4 gives 7, and indices 5
        /// and 6 give 5 and 6. A round trip holds, for example 4 → 7 → 4.
        /// </summary>
        private int GetPeriodFromInd(int ind)
        {
            var k = 1; // 10 сек
            if (ind < 4)
            {
                k = ind + 1;
            }
            else if (ind == 4)
            {
                k = 7;
            }
            else
            {
                k = ind;
            }
            return k;
        }

        /// <summary>
        /// Index period values 0..15, where the index equals the value; 5 is the default.
        /// </summary>
        private void CboxIndPeriodInit()
        {
            cboxDisable = true;
            cboxIndPeriod.Items.Clear();
            for (var i = 0; i < 16; i++)
                cboxIndPeriod.Items.Add(i.ToString());
            cboxIndPeriod.SelectedIndex = 5;
            cboxDisable = false;
        }

        /// <summary>
        /// Network numbers 1..126 stored at index number − 1; default index 79 is network 80.
        /// </summary>
        private void CboxNumberNetInit()
        {
            cboxDisable = true;
            cboxNumNet.Items.Clear();
            for (var i = 0; i < 126; i++)
                cboxNumNet.Items.Add((i + 1).ToString());
            cboxNumNet.SelectedIndex = 79;
            cboxDisable = false;
        }

        #endregion

        #region for Koordinator

        /// <summary>
        /// Turns a grid row into a coordinator address; a negative address is ignored. A valid one
        /// becomes the current coordinator, and its parameters and the device grid are redrawn.
        /// </summary>
        private void SetKoord(int ind)
        {
            var addr = RiKoords.GetKoordByInd(ind);
            if (addr < 0)
                return;
            Conn.CurrentKoord = addr;
            FillKoord();
            FillPanelDevice(0);
        }

        /// <summary>
        /// Inverse of GetIndLit: indices 0..3 give codes 1..4 and indices 4..11 give 17..24, so
        /// index 6 gives 19.
        /// </summary>
        private int GetLitFromInd(int ind)
        {
            var lit = 0; 
            if (ind < 4)
            {
                lit = 1 + ind;
            }
            if ((ind >= 4) && (ind <= 12))
            {
                lit = 17 + (ind - 4);
            }
            return lit;
        }

        private void SetLitera(int ind)
        {
            var lit = GetLitFromInd(ind);
            Tracex.d("litera={0}",lit);
            RiKoords.SetLitera(lit);
        }

        /// <summary>
        /// The list index is 0-based and the network number is 1-based, so index 79 sends 80.
        /// </summary>
        private void SetNumNet(int ind)
        {
            var num = ind + 1;
            Tracex.d("numNet={0}", num);
            RiKoords.SetNumNet(num);
        }

        private void SetPeriod(int ind)
        {
            var period = GetPeriodFromInd(ind);
            Tracex.d("period={0}",period);
            RiKoords.SetPeriod(period);
        }

        /// <summary>
        /// The list index is the value itself.
        /// </summary>
        private void SetIndexPeriod(int ind)
        {
            var indexPeriod = ind;
            Tracex.d("indexPeriod={0}",indexPeriod);
            RiKoords.SetIndexPeriod(indexPeriod);
        }

        private void KoordClearMem()
        {
            Tracex.d("KoordClearMem");
            RiKoords.CmdClearMem();
        }

        private void KoordRestart()
        {
            Tracex.d("KoordRestart");
            RiKoords.CmdRestart();
        }
        #endregion

        #region for Devices

        /// <summary>
        /// Creates the six-column table later bound to dgv1 and styles the grid as read-only,
        /// auto-sized and header-centred. EmptyData then shows headers with no rows.
        /// </summary>
        private void dbvInit()
        {
            dt = new DataTable();
            var caption = new[] { @" ", @"ZenvoFen", @"Тип", @"Адрес", @"Уровень", @"Статус" };
            for (var i = 0; i < caption.Length; i++)
            {
                dt.Columns.Add(caption[i]);
            }
            dgv1.ReadOnly = true;
            dgv1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgv1.RowHeadersVisible = false;
            dgv1.ColumnHeadersVisible = true;
            dgv1.CellBorderStyle = DataGridViewCellBorderStyle.None;
            dgv1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            dgv1.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            dgv1.CellBorderStyle = DataGridViewCellBorderStyle.Single;
            dgv1.GridColor = Color.LightGray;
            dgv1.DefaultCellStyle.Font = new Font("Arial", 10, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            dgv1.EnableHeadersVisualStyles = false;
            dgv1.ColumnHeadersDefaultCellStyle.Font = new Font("Arial", 11f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            dgv1.ColumnHeadersDefaultCellStyle.BackColor = Color.LightGray;
            dgv1.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            EmptyData();
        }

        /// <summary>
        /// Adds unbound header columns before any data arrives. The loop greys out rows whose first
        /// cell is empty.
        /// </summary>
        private void EmptyData()
        {
            dgv1.ColumnCount = 0;
            var caption = new[] { @" ", @"ZenvoFen", @"Тип", @"Адрес", @"Уровень", @"Статус" };
            for (var i = 0; i < caption.Length; i++)
            {
                dgv1.Columns.Add("", caption[i]);
            }

            dgv1.DataSource = null;
            for (var i = 0; i < dgv1.RowCount; i++)
            {
                if (dgv1.Rows[i].Cells[0].Value == null)
                {
                    dgv1.Rows[i].DefaultCellStyle.BackColor = SystemColors.Control;
                }
            }
        }

        /// <summary>
        /// With no devices, dgv1 is unbound and shows one "Нет данных" row in a single column.
        /// Returning true tells createDgvDevice to stop.
        /// </summary>
        private bool checkEmpty()
        {
            var data = RfDevices.listRfDevice;
            if ((data == null) || (data.Count == 0))
            {
                dgv1.DataSource = null;
                dgv1.ColumnCount = 0;
                dgv1.Columns.Add("", "");
                dgv1.Rows.Add("Нет данных");
                for (var i = 0; i < dgv1.RowCount; i++)
                {
                    if (dgv1.Rows[i].Cells[0].Value == null)
                    {
                        dgv1.Rows[i].DefaultCellStyle.BackColor = SystemColors.Control;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Colours per device row: the status cell takes the device's RColor, the type cell is
        /// LightCyan for devices on the current coordinator, and the ZenvoFen cell is Tomato when
        /// Mis is set. Grid rows past the device count only get the grey check.
        /// </summary>
        private void updColor()
        {
            var data = RfDevices.listRfDevice;
            var rowcnt = dgv1.RowCount;
            for (var i = 0; i < dgv1.RowCount; i++)
            {
                if (dgv1.Rows[i].Cells[0].Value == null)
                {
                    dgv1.Rows[i].DefaultCellStyle.BackColor = SystemColors.Control;
                }

                if (i >= data.Count) continue;

                dgv1.Rows[i].Cells[5].Style.BackColor = data[i].RColor;
                if (data[i].Ri == Conn.CurrentKoord)
                    dgv1.Rows[i].Cells[2].Style.BackColor = Color.LightCyan;
                else
                    dgv1.Rows[i].Cells[2].Style.BackColor = SystemColors.Window;

                if (data[i].Mis)
                    dgv1.Rows[i].Cells[1].Style.BackColor = Color.Tomato;
                else
                    dgv1.Rows[i].Cells[1].Style.BackColor = SystemColors.Window; 
            }
        }

        /// <summary>
        /// Overwrites the existing dt rows in place by index. It relies on dt having no more rows
        /// than the device list, which FillPanelDevice checks before choosing this path.
        /// </summary>
        private DataTable UpdData()
        {
            var data = RfDevices.listRfDevice;
            var rowcnt = dgv1.RowCount;
            for (var i = 0; i < dt.Rows.Count; i++)
            {
                var row = dt.Rows[i];
                row[0] = data[i].StrNvCla;
                row[1] = data[i].NvZone;
                row[2] = data[i].StrType;
                row[3] = data[i].Descr;
                row[4] = data[i].Rssi;
                row[5] = data[i].Stat;
            }
            return dt;
        }

        /// <summary>
        /// Rebuilds every dt row from the current device list, in list order, so row i matches
        /// device index i.
        /// </summary>
        private DataTable GetData()
        {
            var data = RfDevices.listRfDevice;
            dt.Rows.Clear();
            for (var i = 0; i < data.Count; i++)
            {
                var row = dt.NewRow();
                row[0] = data[i].StrNvCla;
                row[1] = data[i].NvZone;
                row[2] = data[i].StrType;
                row[3] = data[i].Descr;
                row[4] = data[i].Rssi;
                row[5] = data[i].Stat;
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>
        /// Rebinds the same table so the new values show, then reapplies colours.
        /// </summary>
        private void updateDgvDevice()
        {
            dgv1.DataSource = UpdData();
            updColor();
        }

        /// <summary>
        /// Full rebuild. The grid is unbound and its columns removed so that binding generates them
        /// from dt. Columns are made unsortable, because row order must match device indices.
        /// Column 1 is sized to its content.
        /// </summary>
        private void createDgvDevice()
        {
            if (checkEmpty())
                return;

            dgv1.DataSource = null;
            dgv1.ColumnCount = 0;
            dgv1.DataSource = GetData();

            foreach (DataGridViewColumn c in dgv1.Columns)
            {
                c.SortMode = DataGridViewColumnSortMode.NotSortable;
                c.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            }

            dgv1.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            updColor();
            dgvCreated = true;
        }

        /// <summary>
        /// For stat 0, the grid is updated in place only when RowCount − 1 equals the device count
        /// (with 3 devices, the grid must show 4 rows); otherwise it is rebuilt. Any other stat
        /// always rebuilds.
        /// </summary>
        private void FillPanelDevice(int stat)
        {
            if (stat == 0)
            {
                if (((dgv1.RowCount-1) != RfDevices.listRfDevice.Count) || (dt.Rows.Count != RfDevices.listRfDevice.Count))
                    createDgvDevice();
                else
                    updateDgvDevice();
            }
            else
            {
                createDgvDevice();
            }
        }

        /// <summary>
        /// Full-row single selection gives SelectionChanged exactly one coordinator row to pass to
        /// SetKoord.
        /// </summary>
        private void dbv2Init()
        {
            dgv2.ReadOnly = true;
            dgv2.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgv2.RowHeadersVisible = false;
            dgv2.ColumnHeadersVisible = true;
            dgv2.CellBorderStyle = DataGridViewCellBorderStyle.None;
            dgv2.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            dgv2.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            dgv2.CellBorderStyle = DataGridViewCellBorderStyle.Single;
            dgv2.GridColor = Color.LightGray;

            dgv2.DefaultCellStyle.Font = new Font("Arial", 10, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            dgv2.EnableHeadersVisualStyles = false;
            dgv2.ColumnHeadersDefaultCellStyle.Font = new Font("Arial", 11f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            dgv2.ColumnHeadersDefaultCellStyle.BackColor = Color.LightGray;
            dgv2.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dgv2.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgv2.MultiSelect = false;
            dgv2.EnableHeadersVisualStyles = false;
            dgv2.ColumnHeadersDefaultCellStyle.SelectionBackColor = dgv2.ColumnHeadersDefaultCellStyle.BackColor;
            EmptyKoordData();
        }

        /// <summary>
        /// Shows the two coordinator headers with no data rows.
        /// </summary>
        private void EmptyKoordData()
        {
            var caption = new[] {"Адрес", "Версия"};
            dgv2.DataSource = null;
            dgv2.ColumnCount = 0;
            for (var i = 0; i < caption.Length; i++)
            {
                dgv2.Columns.Add("", caption[i]);
            }
            for (var i = 0; i < dgv2.RowCount; i++)
            {
                if (dgv2.Rows[i].Cells[0].Value == null)
                {
                    dgv2.Rows[i].DefaultCellStyle.BackColor = SystemColors.Control;
                }
            }
        }

        /// <summary>
        /// Builds a new table on each call. The address is shown 1-based and the version with its
        /// serial number; for example, Addr 0, Vers "1.2" and SerNum "7" give "БРШС-1" and "1.2
        /// (сер.7)". An empty or null list shows a single "Нет данных" row.
        /// </summary>
        private void FillKoordData(ObservableCollection<RiKoord> data)
        {
            var caption = new[] { "Адрес", "Версия" };
            if ((data == null) || (data.Count == 0))
            {
                dgv2.DataSource = null;
                dgv2.ColumnCount = 0;
                dgv2.Columns.Add("", "");
                dgv2.Rows.Add("Нет данных");
                for (var i = 0; i < dgv2.RowCount; i++)
                {
                    if (dgv2.Rows[i].Cells[0].Value == null)
                    {
                        dgv2.Rows[i].DefaultCellStyle.BackColor = SystemColors.Control;
                    }
                }
                return;
            }

            var dataTable = new DataTable();
            for (var i = 0; i < caption.Length; i++)
            {
                dataTable.Columns.Add(caption[i]);
            }

            for (var i = 0; i < data.Count; i++)
            {
                var row = dataTable.NewRow();
                row[0] = string.Format("БРШС-{0}",data[i].Addr + 1);
				row[1] = string.Format("{0} (сер.{1})", data[i].Vers, data[i].SerNum);
                dataTable.Rows.Add(row);
            }

            cboxDisable = true;
            dgv2.DataSource = null;
            dgv2.ColumnCount = 0;
            dgv2.DataSource = dataTable;
            dgv2.ClearSelection();
            for (var i = 0; i < data.Count; i++)
            {
                if (RiKoords.GetKoordByInd(i) == Conn.CurrentKoord)
                    dgv2.Rows[i].Selected = true;
            }
            cboxDisable = false;

            foreach (DataGridViewColumn c in dgv2.Columns)
            {
                c.SortMode = DataGridViewColumnSortMode.NotSortable;
                c.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            }

            var rowcnt = dgv2.RowCount;
            for (var i = 0; i < dgv2.RowCount; i++)
            {
                if (dgv2.Rows[i].Cells[0].Value == null)
                {
                    dgv2.Rows[i].DefaultCellStyle.BackColor = SystemColors.Control;
                }
            }
        }
        
        private void FillKoordDebug()
        {
            panel5.Visible = true;
            btnAdd.Visible = true;
            cboxKoord.SelectedIndex = 0;
            cboxLitera.SelectedIndex = 0;
            cboxNumNet.SelectedIndex = 1;
            cboxPeriod.SelectedIndex = 0;
            cboxIndPeriod.SelectedIndex = 1;
        }
        #endregion

        #region Control

        /// <summary>
        /// Receives connection state codes from the sender thread and applies them on the UI
        /// thread.
        /// </summary>
        private void RiSend_ConnectEvent(int c)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<int>(RiSend_ConnectEvent), new object[] { c });
                return;
            }
            ControlsFind(c);
        }

        /// <summary>
        /// 1 means connecting: everything except the cancel button is locked. 2 means connected:
        /// everything is unlocked and the pairing controls are reset. Any other code means
        /// disconnected.
        /// </summary>
        private void ControlsFind(int connResult)
        {
            if (connResult == 1)
            {
                toolStripStatusLabel2.BackColor = Color.LightCyan;
                toolStripStatusLabel2.Text = @"Подключение...";
                btnAdd.Enabled = false;
                btnConnect.Text = "Отмена";
                btnConnect.BackColor = Color.LightCyan;
                dgv1.Enabled = false;
                dgv2.Enabled = false;
                dgv1.ForeColor = Color.Gray;
                dgv2.ForeColor = Color.Gray;
                panel5.Visible = true;
                panel5.Enabled = false;
                btnAdd.Visible = false;
            }
            else if (connResult == 2)
            {
                toolStripStatusLabel2.BackColor = Color.Aqua;
                toolStripStatusLabel2.Text = @"Подключен";
                btnAdd.Enabled = true;
                btnConnect.Text = "Отключиться";
                btnConnect.BackColor = Color.Aqua;
                dgv1.Enabled = true;
                dgv2.Enabled = true;
                dgv1.ForeColor = SystemColors.ControlText;
                dgv2.ForeColor = SystemColors.ControlText;
                panel5.Visible = true;
                panel5.Enabled = true;
                btnAdd.Visible = true;
                ControlsReg(0);
            }
            else
            {
                toolStripStatusLabel2.BackColor = SystemColors.Control;
                toolStripStatusLabel2.Text = @"Не подключен";
                btnAdd.Enabled = false;
                btnConnect.Text = "Подключиться";
                btnConnect.BackColor = SystemColors.Control;
                dgv1.Enabled = false;
                dgv2.Enabled = false;
                dgv1.ForeColor = Color.Gray;
                dgv2.ForeColor = Color.Gray;
                panel5.Visible = true;
                panel5.Enabled = false;
                btnAdd.Visible = false;
            }
        }

        /// <summary>
        /// The toolbar button shows the version text from RiKoords. The current coordinator's
        /// parameters are filled before the coordinator grid.
        /// </summary>
        private void FillPanelKoord()
        {
            var vers = RiKoords.NvVers;
            toolStripButton1.Text = vers;
            toolStripButton1.Enabled = true;
            FillKoord();
            FillKoordData(RiKoords.listKoords);
        }

        /// <summary>
        /// With no current coordinator, the panel keeps its old values. Each Fill call mutes the
        /// combo handlers while it selects.
        /// </summary>
        private void FillKoord()
        {
            var koord = RiKoords.GetCurrentKoord();
            if (koord == null)
                return;
            labelKoord.Text = "БРШС адрес " + (Conn.CurrentKoord + 1);
            FillLitera(koord.Litera);
            FillPeriod(koord.Period);
            FillIndexPeriod(koord.IndexPeriod);
            FillNumberNet(koord.NumNet);
            FillVers(koord.Vers, koord.SerNum);
        }

        private void FillCboxKoord()
        {
            cboxDisable = true;
            cboxKoord.Items.Clear();
            var buf = new System.Collections.Generic.List<string>();
            buf = RiKoords.GetListKoord();
            for (var i = 0; i < buf.Count; i++)
                cboxKoord.Items.Add(buf[i]);
            if (cboxKoord.Items.Count < 1)
            {
                cboxDisable = false;
                return;
            }
            cboxKoord.SelectedIndex = 0;
            for (var i = 0; i < buf.Count; i++)
            {
                int addr;
                try { addr = Convert.ToInt32(cboxKoord.Items[i].ToString()); }
                catch { addr = 0; }
                if (addr == (Conn.CurrentKoord + 1))
                    cboxKoord.SelectedIndex = i;
            }
            cboxDisable = false;
        }

        /// <summary>
        /// The index is applied only if it exists in the list; otherwise the selection is left
        /// unchanged.
        /// </summary>
        private void FillLitera(int lit)
        {
            cboxDisable = true;
            var ind = GetIndLit(lit);
            if (cboxLitera.Items.Count > ind)
            {
                cboxLitera.SelectedIndex = ind;
            }
            cboxDisable = false;
        }

        private void FillPeriod(int period)
        {
            cboxDisable = true;
            var ind = GetIndPeriod(period);
            if (cboxPeriod.Items.Count > ind)
            {
                cboxPeriod.SelectedIndex = ind;
            }
            cboxDisable = false;
        }

        private void FillIndexPeriod(int indexPeriod)
        {
            cboxDisable = true;
            if (cboxIndPeriod.Items.Count > indexPeriod)
            {
                cboxIndPeriod.SelectedIndex = indexPeriod;
            }
            cboxDisable = false;
        }

        /// <summary>
        /// The number is 1-based and the list 0-based, so 80 selects index 79.
        /// </summary>
        private void FillNumberNet(int num)
        {
            cboxDisable = true;
            num--;
            if (cboxNumNet.Items.Count > num)
            {
                cboxNumNet.SelectedIndex = num;
            }
            cboxDisable = false;
        }

		private void FillVers(string vers, string ser)
		{
		}

        #endregion

        #region async

        /// <summary>
        /// Can be called from any thread. BeginInvoke queues the redraw without waiting for it.
        /// </summary>
        public void RfUpdStat(int stat)
        {
			if (InvokeRequired)
			{
				BeginInvoke(new Action<int>(RfUpdStat), stat);
				return;
			}
			FillPanelDevice(stat);
		}
		
		public void RfUpdStatKoord()
        {
			if (InvokeRequired)
			{
				BeginInvoke(new Action(RfUpdStatKoord));
				return;
			}
			FillPanelKoord();
        }

        #endregion

        #region Control after Reg


        /// <summary>
        /// 1 locks everything during pairing and turns btnAdd into a cancel button; any other value
        /// restores the connected layout.
        /// </summary>
        private void ControlsReg(int en)
        {
            if (en == 1)
            {
                btnConnect.Enabled = false;
                dgv1.Enabled = false;
                dgv2.Enabled = false;
                dgv1.ForeColor = Color.Gray;
                dgv2.ForeColor = Color.Gray;
                panel5.Enabled = false;
                btnAdd.Text = "Отмена";
                btnAdd.BackColor = Color.LightSalmon;
                toolStripProgressBar1.Value = 0;
                toolStripStatusLabel3.Text = "Связывание";
                btnConnect.Enabled = false;
                btnConnect.BackColor = SystemColors.Control;
            }
            else
            {
                btnConnect.Enabled = true;
                dgv1.Enabled = true;
                dgv2.Enabled = true;
                dgv1.ForeColor = SystemColors.ControlText;
                dgv2.ForeColor = SystemColors.ControlText;
                panel5.Enabled = true;
                btnAdd.Text = "Начать связывание";
                btnAdd.BackColor = Color.CornflowerBlue;
                btnConnect.Enabled = true;
                btnConnect.BackColor = Color.Aqua;
            }
        }

        /// <summary>
        /// Does nothing while the polling worker is busy. The flag and locked UI are set first,
        /// then the REG command goes to Conn, then the worker starts watching Conn for the outcome.
        /// </summary>
        private void RfRegStart()
        {
            if (bgw1.IsBusy)
                return;
            rfRegEnabled = true;
            ControlsReg(1);
            Conn.SetRfCmd(CmdRi.REG, 0);
            bkgWorkStart();
            RiLog.Info("Начато связывание");
        }

        /// <summary>
        /// Runs from the worker's completion. It clears the flag, unlocks the controls and sets the
        /// command back to NONE.
        /// </summary>
        private void RfRegEnd()
        {
            rfRegEnabled = false;
            ControlsReg(0);
            Conn.SetRfCmd(CmdRi.NONE);
        }

        /// <summary>
        /// A second press while pairing only requests a cancel; the worker then ends and RfRegEnd
        /// runs.
        /// </summary>
        private void RfReg()
        {
            if (!rfRegEnabled)
            {
                RfRegStart();
            }
            else
            {
                bkgWorkStop();
                RiLog.Info("Отмена связывания");
            }
        }
        #endregion


        #region connect
        /// <summary>
        /// Returns early if a session worker is running or Conn already reports a connection. A
        /// port opened here sets CloseAfterProg, so RfFindEnd closes it again. If the port still
        /// will not open, the method returns and the UI stays unchanged.
        /// </summary>
        private void RfFindStart()
        {
            if (bgw2.IsBusy)
                return;
            RiLog.Info("Подключение к панели...");
            if (Conn.IsRfConnect())
                return;

			Conn.CloseAfterProg = false;
            if (!SerPort.IsOpen())
            {
                SerPort.OpenPort(0);
				Conn.CloseAfterProg = true;
			}
            if (!SerPort.IsOpen()) return;
            RiProc.RiProc_Init();
            Conn.SetRfConnect();
            ControlsFind(1);
            rfFindEnabled = true;
            bkgWork2Start();
        }

        /// <summary>
        /// Closes the port only if RfFindStart opened it. It then clears the connection, shows the
        /// disconnected state and asks devices and coordinators to refresh their status.
        /// </summary>
        private void RfFindEnd()
        {
            RiLog.Info("Отключение от панели");
            if (Conn.CloseAfterProg) 
				SerPort.CloseComPort();
			Tracex.d("RfFindEnd, close com port");
			Conn.ClrRfConnect();
            rfFindEnabled = false;
            ControlsFind(0);
            RfDevices.UpdStat(true);
            RiKoords.UpdStat();
        }

        private void RfFind()
        {
            if (!rfFindEnabled)
            {
                RfFindStart();
            }
            else
            {
                bkgWork2Stop();
            }
        }


        private void RfDel()
        {
            RfDevices.RiDel();
        }

        #endregion
    }
}
