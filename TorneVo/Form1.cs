/*
 * Holds the program's shared settings and its file logging, and hosts the main window that drives
 * a radio device over a serial port. classSet keeps the settings that the logging classes read.
 * PortLog writes a text log of port traffic plus binary dump and read files, and RecDataLog writes
 * received data to timestamped log and image files capped in size; both build their paths from
 * classSet.PathLog. On load, Form1 wires port, worker and device-state callbacks to its controls
 * and routes calls from other threads through OnUi. It starts device commands on a
 * BackgroundWorker, and when the worker finishes it either refreshes the grid or shows the
 * returned text.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.IO.Ports;
using System.Management;
using System.Windows.Forms;
using Microsoft.Win32;

namespace TorneVo
{
    //
    // Класс для работы с лог ротоколом
    //
    internal static class PortLog
    {
        /// <summary>
        /// Set to 1 while fs_log is open. PrgLog opens the file when this is 0 and sets it back to
        /// 0 when it closes the file, so one stream stays open across many calls.
        /// </summary>
        public static int LogOpen = 0;
        public static int ReadOpen = 0;
        public static FileStream fs_log;
        public static FileStream fs_dump;
        public static FileStream fs_read;
        /// <summary>
        /// Set to 1 while PrgLog runs. A call that finds it non-zero drops its line instead of
        /// waiting. SetLogOpen clears it as well.
        /// </summary>
        public static int busy = 0;
        //
        // установка статуса
        //
        public static void SetReadOpen(int val)
        {
            ReadOpen = val;
        }
        public static void SetLogOpen(int val)
        {
            LogOpen = val;
            busy = 0;
        }
        //
        // производит запись строки в лог протокола, start==1 - запись в новый файл, end!=0 - закрытие файла
        //
        public static void PrgLog(string s, int start, int end)
        {
            // The starting size is discarded, because the array is resized below to the UTF-8 byte
            // count of s: 0 for an empty string, 2 for one Cyrillic letter.
            byte[] bb = new byte[512];

            if (busy != 0) return;
            // если не разрешена запись лога, то не делаем
            if (classSet.LogPorts == 0) return;
            busy = 1;
            // открываем файл
            if (LogOpen == 0)
            {
                try
                {
                    // start is read only when the file is not already open. A value of 1 truncates
                    // port.log; any other value appends to it.
                    if (start == 1)
                    {
                        fs_log = new FileStream(classSet.PathLog + "\\port.log", System.IO.FileMode.Create, System.IO.FileAccess.Write);
                    }
                    else
                    {
                        fs_log = new FileStream(classSet.PathLog + "\\port.log", System.IO.FileMode.Append, System.IO.FileAccess.Write);
                    }
                    LogOpen = 1;
                }
                catch (Exception) { ;}
            }
            // если что-то не так, выходим
            if (LogOpen == 0)
            {
                // An open failure is swallowed above, so LogOpen is still 0 here. busy must be
                // released, or every later call would return at the first check.
                busy = 0;
                return;
            }
            // иначе добавляем строку
            try
            {
            Array.Resize(ref bb, System.Text.Encoding.UTF8.GetByteCount(s));
            // The count returned by StrToByte bounds the write loop, so only the bytes it filled
            // are written.
            int len = TextConverter.StrToByte(ref bb, s);
            for (int i = 0; i < len; i++)
            {
                fs_log.WriteByte(bb[i]);
            }
            // Any non-zero end closes the file after this line. The next call reopens it,
            // appending unless start is 1.
            if (end != 0)
            {
                fs_log.Close();
                LogOpen = 0;
            }
            }
            finally
            {
                // The finally releases busy even when a write throws. The exception still reaches
                // the caller, and LogOpen stays 1.
                busy = 0;
            }
        }

        /// <summary>
        /// Writes len bytes of b into dump.bin at offset ind*128, opening and closing the file on
        /// every call. ind 0 recreates the file; other values keep its content. For example, ind 3
        /// writes at byte 384, and a len above 128 runs into the next slot.
        /// </summary>
        public static void SaveDump(byte[] b, int len, int ind)
        {
            int i;
            int res2 = 0;
            try
            {
                if (ind == 0)
                {
                    fs_dump = new FileStream(classSet.PathLog + "\\dump.bin", System.IO.FileMode.Create, System.IO.FileAccess.Write);
                }
                else
                {
                    fs_dump = new FileStream(classSet.PathLog + "\\dump.bin", System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
                }
                res2 = 1;
            }
            catch (Exception) { ;}
            // Open failures are swallowed, so a missing or locked folder makes the call do
            // nothing.
            if (res2 == 0) return;
            try
            {
                fs_dump.Position = ind * 128;
                for (i = 0; i < len; i++) fs_dump.WriteByte(b[i]);
            }
            finally
            {
                fs_dump.Close();
            }
        }

        /// <summary>
        /// Appends raw bytes to read.bin using the same open and close flags as PrgLog, but without
        /// the LogPorts check or the busy guard. start matters only while the file is closed.
        /// </summary>
        public static void SaveRead(byte[] b, int len, int start, int end)
        {
            int i;

            // открываем файл
            if (ReadOpen == 0)
            {
                try
                {
                    if (start == 1)
                    {
                        fs_read = new FileStream(classSet.PathLog + "\\read.bin", System.IO.FileMode.Create, System.IO.FileAccess.Write);
                    }
                    else
                    {
                        fs_read = new FileStream(classSet.PathLog + "\\read.bin", System.IO.FileMode.Append, System.IO.FileAccess.Write);
                    }
                    ReadOpen = 1;
                }
                catch (Exception) { ;}
            }
            // если что-то не так, выходим
            if (ReadOpen == 0) return;
            // иначе добавляем данные
            for (i = 0; i < len; i++) fs_read.WriteByte(b[i]);

            if (end != 0)
            {
                fs_read.Close();
                ReadOpen = 0;
            }
        }
    }

    //
    // Класс для сохранения полученных данных в лог-протокол и в файлы изображений
    //

    internal static class RecDataLog
    {
        public static FileStream fs_log;
        /// <summary>
        /// True while fs_log holds an open file. LogToFile and CheckOpenLogFile open a new one when
        /// it is false.
        /// </summary>
        public static bool LogFileOpened;
        /// <summary>
        /// Set when a log file could not be created. LogToFile then stops retrying, and stops
        /// showing the message, until classSet.SetSave clears it.
        /// </summary>
        public static bool LogFileDenied;

        public static FileStream fs_img;
        public static bool ImageFileOpened;
        /// <summary>
        /// Full path of the image file most recently opened.
        /// </summary>
        public static string ImageFileName;
        //
        // Открывает новый файл лога, при неудаче запрещает дальнейшую запись
        //
        public static bool OpenLogFile()
        {
            bool res = false;

            // The name is the local time formatted as yyyyMMdd_HHmmss plus .log, so each reopen
            // after rotation gets a new name unless it happens within the same second.
            string f = classSet.PathLog + "\\" + System.DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".log";
            try
            {
                // FileShare.Read lets other programs open the log for reading while this stream
                // writes to it.
                fs_log = new FileStream(f, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
                res = true;
            }
            catch (Exception)
            {
                MessageBox.Show("Запись лога невозможна, нет доступа к диску");
            }
            if (res)
            {
                LogFileDenied = false;
            }
            else
            {
                LogFileDenied = true;
            }
            return res;
        }
        //
        // Проверяет и если нужно, то открывает лог файл
        //
        public static void CheckOpenLogFile()
        {
            // Opens a file only when logging to file is on and none is open. Unlike LogToFile, it
            // does not check LogFileDenied.
            if (classSet.LogToFile!=0)
            {
                if (!LogFileOpened)
                {
                    LogFileOpened = OpenLogFile();
                }
            }    
        }
        //
        // Закрывает открытый лог файл
        //
        public static void CloseLogFile()
        {
            // Closes without a null check, so this assumes a file was opened earlier.
            fs_log.Close();
            LogFileOpened = false;
        }
        //
        // Сохраняет полученные данные в лог-протокол
        //
        public static void LogToFile(char[] cc, int len)
        {
            
            if (classSet.LogToFile == 0) return;
            if (LogFileDenied) return;
            // открываем файл, если не открыт - формируем имя
            // из текущей даты и времени
            if (!LogFileOpened)
            {
                LogFileOpened = OpenLogFile();
            }
            if (!LogFileOpened) return;
            for (int i = 0; i < len; i++)
            {
                // The cast keeps only the low 8 bits of each char. Characters up to U+00FF are
                // written unchanged, while U+042F becomes 0x2F.
                fs_log.WriteByte((byte)cc[i]);
            }
            // если длина лог-файла больше 200к - закрываем, полученные данные будут в новом файле
            if (fs_log.Position >= 200000)
            { 
                // The size check runs after the whole chunk is written, so a file can end slightly
                // over the limit: 199990 bytes plus a 50-byte chunk gives 200040. The next call
                // opens a new file.
                fs_log.Close();
                LogFileOpened = false;
            }
        } // LogToFile()
        //
        // Открывает новый файл для сохранения изображения
        //
        public static bool OpenImageFile()
        {
            bool res = false;

            // The ff part adds hundredths of a second, so two image files opened at least 10 ms
            // apart get different names.
            string f = classSet.PathLog + "\\" + System.DateTime.Now.ToString("yyyyMMdd_HHmmssff") + ".jpg";
            try
            {
                fs_img = new FileStream(f, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
                res = true;
            }
            catch (Exception e)
            {
                MessageBox.Show("error: " + e.Message);
            }
            if (res)
            {
                ImageFileName = f;
                ImageFileOpened = true;
            }
            else ImageFileOpened = false;

            return res;
        }
        //
        // Проверяет и если нужно, то открывает файл для сохранения изображения
        //
        public static void CheckOpenImageFile()
        {
            if (!ImageFileOpened)
            {
                ImageFileOpened = OpenImageFile();
            }
        }
        //
        // Закрывает открытый файл изображения
        //
        public static void CloseImageFile()
        {
            // fs_img is still null before the first image is opened, hence the check.
            if (fs_img != null) fs_img.Close();
            ImageFileOpened = false;
        }
        //
        // Сохраняет полученные данные изображения в файл, start==1 - новый файл, start==2 - закрытие файла
        //
        public static void ImageToFile(byte[] cc, int len, int start)
        {
            // start 1 closes any open image and opens a new one before writing, 0 just appends,
            // and 2 writes this chunk and then closes. Calls with start 1, 0 and 2 produce one
            // file holding all three chunks.
            if (start == 1)
            {
                if (ImageFileOpened)
                {
                    fs_img.Close();
                }
                // If the open fails, ImageFileOpened is false and this chunk is dropped.
                ImageFileOpened = OpenImageFile();
            }
            if (ImageFileOpened)
            {
                for (int i = 0; i < len; i++)
                {
                    fs_img.WriteByte(cc[i]);
                }
                // если длина файла больше 200к - закрываем, полученные данные будут в новом файле
                if (fs_img.Position >= 200000)
                {
                    // Data past 200000 bytes continues the same stream in a fresh file, so one
                    // image can be split across several .jpg files.
                    fs_img.Close();
                    ImageFileOpened = OpenImageFile();
                }
            }
            if (start == 2)
            {
                // Closing comes after the write, so the final chunk is saved.
                CloseImageFile();
            }
            
        } // ImageToFile()
    }

    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
    //
    // Набор установок общий для приложения, используется для установок в диалоге
    //
    static class classSet
    {
        public static string portName;
        public static int IndexOfDevice;
        public static string PathLog;

        /// <summary>
        /// Flat copy of the settings used to pass them to and from the settings dialog. SetLoad
        /// fills it from the properties, and SetSave writes it back.
        /// </summary>
        public struct structSet
        {
             public int baud;
             public int logViewProg;
             public int logToFile;
             public int timeView;
             public int timeToFile;
             public int restart;
             public int dg_dbglog;
             public int unprint;
             public string pathlog;
             public int log_ports;
             public int binfile;
             public int CrLfFlag;
        };

        public static int BaudOfPort { get; set; }
        public static int LogView { get; set; }
        public static int LogViewProg { get; set; }
        public static int LogToFile { get; set; }
        public static int TimeView { get; set; }
        public static int TimeToFile { get; set; }
        public static int Restart { get; set; }
        public static int DGDbgLog { get; set;}
        public static int RestoreBaud { get; set; }
        public static int UnPrint { get; set; }
        public static int LogPorts { get; set; }
        public static int BinFile { get; set; }
        public static int CrLf { get; set; }
        /// <summary>
        /// Filled and returned by SetLoad. Because structSet is a value type, callers get a copy,
        /// and changing that copy does not affect this field.
        /// </summary>
        static public structSet CurrentSnapshot;
        //
        // Установка общих для приложения символов при инициализации
        //
        public static void InitDefault()
        {
            portName = "COM1";
            BaudOfPort = 57600;
            IndexOfDevice = 0;
            LogView = 0;
            LogViewProg = 0;
            // The log folder defaults to the user's Personal folder. Properties not set here, such
            // as Restart, CrLf and RestoreBaud, keep the int default of 0 unless something sets
            // them earlier.
            PathLog = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            LogPorts = 0;
            BinFile = 0;
            DGDbgLog = 256;
            LogToFile = 1;
            TimeView = 1;
            TimeToFile = 1;
            UnPrint = 0;
        }
        //
        // Сохранение установок в глобальные символы для использования в приложении
        //
        public static void SetSave(structSet s1)
        {
            // Copies each struct field into the matching property. portName and IndexOfDevice are
            // not in the struct and stay unchanged.
            BaudOfPort = s1.baud;
            LogViewProg = s1.logViewProg;
            LogToFile = s1.logToFile;
            TimeView = s1.timeView;
            TimeToFile = s1.timeToFile;
            Restart = s1.restart;
            UnPrint = s1.unprint;
            DGDbgLog = s1.dg_dbglog;
            PathLog = s1.pathlog;
            LogPorts = s1.log_ports;
            BinFile = s1.binfile;
            CrLf = s1.CrLfFlag;
            // Clearing LogFileDenied lets LogToFile try again, for example after a new PathLog has
            // been chosen.
            RecDataLog.LogFileDenied = false;
        }
        //
        // Запись установок в структуру CurrentSnapshot для последующего отображения
        //
        public static structSet SetLoad()
        {
            CurrentSnapshot.baud = BaudOfPort;
            CurrentSnapshot.logViewProg = LogViewProg;
            CurrentSnapshot.logToFile = LogToFile;
            CurrentSnapshot.timeView = TimeView;
            CurrentSnapshot.timeToFile = TimeToFile;
            // restart is always reported as 0, so passing a snapshot back to SetSave clears
            // Restart.
            CurrentSnapshot.restart = 0x00;
            CurrentSnapshot.dg_dbglog = DGDbgLog;
            CurrentSnapshot.unprint = UnPrint;
            CurrentSnapshot.pathlog = PathLog;
            CurrentSnapshot.log_ports = LogPorts;
            CurrentSnapshot.binfile = BinFile;
            CurrentSnapshot.CrLfFlag = CrLf;
            return CurrentSnapshot;
        }

        //
        // Запись установок в глобальные символы программы из s2
        //
        public static void SetSave2(structSet s2)
        {
            // Only the debug-log setting is taken from s2; all other fields are ignored.
            DGDbgLog = s2.dg_dbglog;
        }
        //
        // Проверяет и если есть восстановление скорости прошитого устройства, то возвращает прошитую скорость и очищает ее
        //
        public static bool CheckRestoreBaud()
        {
            // RestoreBaud is a one-shot value. When set, it becomes BaudOfPort and is cleared, so
            // a second call returns false.
            if (RestoreBaud != 0)
            {
                BaudOfPort = RestoreBaud;
                RestoreBaud = 0;
                return true;
            }
            else return false;
        }
    }

    //
    // Главное окно: порт, связь с модулем Астра-РИ-М РР, радиосеть, таблицы зон, выходов и брелоков
    //
    public partial class Form1 : Form
    {
        /// <summary>
        /// Receives every window message through WndProc. Its DeviceChanged event makes SerPort
        /// recheck the USB port.
        /// </summary>
        UsbCdc usb = new UsbCdc();

        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            Text = const_app.strName + " " + const_app.strVersion;
            FormReg.LoadReg();
            Connection.Init();
            // The delegates are assigned before SerPort.Init, the device and radio-state setup and
            // OpenPort. Anything those calls raise during startup therefore already reaches the
            // controls.
            SerPort.PortEvent = s => OnUi(() => lblPort.Text = s == "open" ? "Порт открыт" : "Порт закрыт");
            SerPort.SendEvent = s => { if (classSet.LogViewProg != 0) OnUi(() => tbLog.AppendText(s + "\r\n")); };
            SerPort.ChangePortEvent = s => OnUi(() => cboxPort1.Text = s);
            RadioProgramWorker.EvHUpdLabel = s => OnUi(() => lblStatus.Text = s);
            // These two change the grid directly, without OnUi. dgv is disabled when a table is
            // handed over and re-enabled on an answer, and RunRow refuses to act while it is
            // disabled.
            RadioDeviceState.EvHRfStart = dt => { dgv.DataSource = dt; dgv.Enabled = false; };
            RadioDeviceState.OnAnswer = dt => dgv.Enabled = true;
            RadioDeviceState.OnComboRefresh = ComboRefresh;
            LoggerView.LogViewEvent = (b, len) => OnUi(() => AddTextBox(b, len));
            usb.DeviceChanged += (o, a) => SerPort.check_usb_port();
            SerPort.Init(this);
            Devices.cboxDeviceInit(this);
            RadioDeviceState.Init();
            SerPort.OpenPort(0);
        }

        private void cboxPort1_SelectedIndexChanged(object sender, EventArgs e)
        {
            SerPort.cboxPortChanged(cboxPort1.Text);
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Cancellation is only requested here. The port is closed and the settings saved
            // straight after, without waiting for the worker to stop.
            bgw.CancelAsync();
            SerPort.CloseComPort();
            FormReg.SaveReg();
        }

        protected override void WndProc(ref Message m)
        {
            // Every message goes to usb first, so device-change notifications are seen, and then
            // on to normal form processing.
            usb.ParseMessage(ref m);
            base.WndProc(ref m);
        }

        // события порта, обработчиков и лога приходят из других потоков
        void OnUi(MethodInvoker a)
        {
            // Handlers may fire before the window handle exists or after disposal, and such calls
            // are dropped. BeginInvoke queues the action without blocking the calling thread.
            if (IsDisposed || !IsHandleCreated) return;
            if (InvokeRequired) BeginInvoke(a); else a();
        }

        public void AddTextBox(byte[] b, int len)
        {
            tbLog.AppendText(TextConverter.ByteToStr(b, len));
        }

        void ComboRefresh()
        {
            // Items.Clear resets SelectedIndex to -1, so the old index is saved and restored,
            // falling back to 0 when nothing was selected.
            int r = cboxRtr.SelectedIndex;
            cboxRtr.Items.Clear();
            for (int i = 0; i < 4; i++)
                cboxRtr.Items.Add("РТР " + (i + 1) + (RadioDeviceState.RtrStates[i] != 0 ? "" : " (нет)"));
            cboxRtr.SelectedIndex = r < 0 ? 0 : r;
            cboxRtr.Enabled = miRegRtr.Enabled = RadioDeviceState.rtrPresent;
            // Protocol and litera are 1-based, and ProgTime is offset by time_min. Each index is
            // clamped into its list: Protocol 0 gives -1 and selects item 0, while Protocol 9 in a
            // 3-item list selects item 2.
            cboxProt.SelectedIndex = Math.Max(0, Math.Min(cboxProt.Items.Count - 1, RadioDeviceState.Protocol - 1));
            cboxTime.SelectedIndex = Math.Max(0, Math.Min(cboxTime.Items.Count - 1, RadioDeviceState.ProgTime - RadioDeviceState.time_min));
            cboxLitera.SelectedIndex = Math.Max(0, Math.Min(cboxLitera.Items.Count - 1, RadioDeviceState.litera - 1));
        }

        void ShowTable()
        {
            // indexTable 0 shows zones, 1 shows outputs, and any other value shows the brelok
            // table.
            if (RadioDeviceState.indexTable == 0) dgv.DataSource = RadioDeviceState.dtZones;
            else if (RadioDeviceState.indexTable == 1) dgv.DataSource = RadioDeviceState.dtOut;
            else dgv.DataSource = RadioDeviceState.dtBrelok;
        }

        void Run(int cmd)
        {
            // A second command while one is running is ignored rather than queued.
            if (bgw.IsBusy) return;
            if (!SerPort.IsOpen()) SerPort.OpenPort(0);
            // The combo selections are pushed to RadioDeviceState before cmd is set and the worker
            // starts, so the run uses the current choices.
            RadioDeviceState.SetNewProt(cboxProt.SelectedIndex, cboxTime.SelectedIndex, cboxRtr.SelectedIndex, cboxLitera.SelectedIndex);
            RadioDeviceState.cmd = cmd;
            progressBar1.Value = 0;
            bgw.RunWorkerAsync();
        }

        // команда над выбранной строкой таблицы
        void RunRow(int cmd)
        {
            // No command runs when no row is selected, or while the grid is disabled between
            // EvHRfStart and OnAnswer.
            if (dgv.CurrentRow == null || !dgv.Enabled) return;
            RadioDeviceState.SetCurrentZone(RadioDeviceState.indexTable, dgv.CurrentRow.Index);
            Run(cmd);
        }

        private void btnConnect_Click(object sender, EventArgs e) { Run(1); }
        private void btnNet_Click(object sender, EventArgs e) { Run(4); }
        /// <summary>
        /// The brelok table (indexTable 2) uses commands 6 and 7 where the other tables use 2 and
        /// 3.
        /// </summary>
        private void miReg_Click(object sender, EventArgs e) { RunRow(RadioDeviceState.indexTable == 2 ? 6 : 2); }
        private void miRegRtr_Click(object sender, EventArgs e) { RunRow(10); }
        private void miDel_Click(object sender, EventArgs e) { RunRow(RadioDeviceState.indexTable == 2 ? 7 : 3); }
        private void miDelAll_Click(object sender, EventArgs e) { Run(5); }

        private void btnToggle_Click(object sender, EventArgs e)
        {
            RadioDeviceState.ToggleBrelok(RadioDeviceState.indexTable + 1);
            ShowTable();
        }

        private void dgv_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A right-click moves the current cell to the clicked row, so the context-menu
            // commands act on that row. RowIndex -1 is the header and is skipped.
            if (e.Button == MouseButtons.Right && e.RowIndex >= 0)
                dgv.CurrentCell = dgv.Rows[e.RowIndex].Cells[0];
        }

        private void bgw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Clamped because ProgressBar.Value throws for values outside Minimum to Maximum, and
            // a worker may report counts larger than 100.
            progressBar1.Value = Math.Min(100, e.ProgressPercentage);
        }

        private void bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            progressBar1.Value = 0;
            // Error and Cancelled are checked before Result because
            // RunWorkerCompletedEventArgs.Result throws after a failed or cancelled run. A result
            // of "OK" refreshes the grid; any other string is shown as the status.
            if (e.Error != null) lblStatus.Text = e.Error.Message;
            else if (e.Cancelled) return;
            else if ((string)e.Result == "OK")
            {
                RadioDeviceState.UpdateGrid();
                ShowTable();
            }
            else lblStatus.Text = (string)e.Result;
        }

        private void miSettings_Click(object sender, EventArgs e)
        {
            // The port is restarted after the dialog closes, whichever button closed it, so
            // changed port settings take effect.
            new FormSettings().ShowDialog();
            SerPort.RestartPort();
        }

        private void miAbout_Click(object sender, EventArgs e)
        {
            MessageBox.Show(const_app.strAbout, const_app.strName);
        }

        private void miHelp_Click(object sender, EventArgs e)
        {
            MessageBox.Show(const_app.strHelp, const_app.strName);
        }
    }
}
