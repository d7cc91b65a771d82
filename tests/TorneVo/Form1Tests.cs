/*
 * Drives the TorneVo main window end to end against an external radio module stub. Each test runs
 * Start, which has socat link a pseudo-terminal at the fixed port path to the stub run under mono,
 * then creates and shows Form1. By that point the constructor has already pointed Form1's registry
 * settings at that port and at a fresh temporary log directory. Buttons and menu items are reached
 * through reflection on the form's fields. Do blocks until the form's BackgroundWorker raises
 * RunWorkerCompleted, so each assertion sees the state after one finished exchange. The port path
 * and registry key are shared by every test, and Dispose releases both.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using TorneVo;
using Tests.Common;
using Xunit;

namespace Tests.TorneVo
{
    // Задания главного окна TorneVo через его обработчики и RadioProgramWorker,
    // с заглушкой радиомодуля stubs/RadioModule на /dev/ttyUSB7.
    public class Form1Tests : IDisposable
    {
        /// <summary>
        /// Path of the link socat creates. The registry "port" value sends Form1 to it, and Dispose
        /// waits for it to disappear so the next test can create it again.
        /// </summary>
        const string Port = "/dev/ttyUSB7";
        /// <summary>
        /// Wiped and recreated by the constructor, so LogToFile_HoldsExchange can expect exactly
        /// one .log file here.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "tornevo-test");
        Process socat;
        Form1 f;
        /// <summary>
        /// Set by the RunWorkerCompleted handler attached in Start and cleared by Do before each
        /// action.
        /// </summary>
        bool done;

        public Form1Tests()
        {
            // Deleting first means no log file from an earlier test remains.
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            // Passing false means an absent key raises no exception. Clearing the key stops values
            // saved by another test, such as the logging flags from Settings_KeptAfterRestart,
            // from carrying over.
            Registry.CurrentUser.DeleteSubKeyTree(const_app.strRegKey, false);
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(const_app.strRegKey))
            {
                k.SetValue("port", Port);
                k.SetValue("pathLog", dir);
            }
        }

        public void Dispose()
        {
            // f stays null when a test fails before Start creates the form.
            if (f != null) { f.Close(); f.Dispose(); }
            if (socat != null)
            {
                // socat is stopped with SIGTERM rather than killed outright, so it can remove its
                // link; the wait below relies on the link being removed.
                Process.Start("kill", "-TERM " + socat.Id).WaitForExit();
                // Bounded to 5 seconds, and the result is not checked.
                socat.WaitForExit(5000);
                Ui.Wait(() => !File.Exists(Port));
            }
            // Same removal as in the constructor, so no test settings stay under the current user.
            Registry.CurrentUser.DeleteSubKeyTree(const_app.strRegKey, false);
        }

        // заглушка модуля (args - типы следующих регистрируемых устройств) и главное окно
        void Start(string args = "")
        {
            // Walks four directories up from the test binaries to the folder that holds stubs/.
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            string exe = Path.Combine(root, "stubs/RadioModule/bin/Debug/net48/RadioModule.exe");
            // socat makes a raw, echo-free pty linked at Port and runs the stub on a second raw
            // pty, so bytes Form1 writes to the port reach the stub. args gives the stub the types
            // of the devices it will register next. Trim drops the trailing space when args is
            // empty.
            socat = Process.Start(new ProcessStartInfo("socat",
                "pty,raw,echo=0,link=" + Port + " EXEC:\"mono " + (exe + " " + args).Trim() + "\",pty,raw,echo=0") { UseShellExecute = false });
            // Form1 must not be created before the link exists, because its settings name that
            // path. The assert fails the test if socat never creates the link.
            Assert.True(Ui.Wait(() => File.Exists(Port)));
            f = new Form1();
            using (new Ui()) f.Show();
            // The handler is attached to the form's own worker, so every exchange that worker runs
            // ends by setting done.
            Get<BackgroundWorker>("bgw").RunWorkerCompleted += (s, e) => done = true;
        }

        T Get<T>(string name)
        {
            // Looks up public and non-public instance fields by name. A misspelled name makes
            // GetField return null, and the call then throws NullReferenceException.
            return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(f);
        }

        string Status { get { return Get<Label>("lblStatus").Text; } }

        // нажатие и ожидание конца работы RadioProgramWorker
        void Do(Action a)
        {
            // Reset before the action; otherwise a completion left over from the previous exchange
            // would satisfy the wait at once.
            done = false;
            a();
            // Fails the test if the worker has not completed within 30 seconds.
            Assert.True(Ui.Wait(() => done, 30000));
        }

        /// <summary>
        /// Only for buttons that start the worker. The btnToggle clicks in these tests call
        /// PerformClick directly and do not wait.
        /// </summary>
        void Click(string button) { Do(() => Get<Button>(button).PerformClick()); }

        void RowMenu(int row, string item)
        {
            DataGridView dgv = Get<DataGridView>("dgv");
            // The context-menu handlers act on the current row. Row indexes start at 0, while the
            // zone number in column 0 starts at 1.
            dgv.CurrentCell = dgv.Rows[row].Cells[0];
            Do(() => Get<ToolStripMenuItem>(item).PerformClick());
        }

        string Cell(int row, int col)
        {
            // Reads the bound DataTable rather than grid cells. ToString turns DBNull into "",
            // which is why empty signal cells compare as "".
            return ((DataTable)Get<DataGridView>("dgv").DataSource).Rows[row][col].ToString();
        }

        [Fact]
        public void Connect_FillsZoneTable()
        {
            Start();
            // The grid stays disabled until a connect exchange has finished.
            Assert.False(Get<DataGridView>("dgv").Enabled);
            Click("btnConnect");
            Assert.True(Get<DataGridView>("dgv").Enabled);
            Assert.Same(RadioDeviceState.dtZones, Get<DataGridView>("dgv").DataSource);
            // Sixteen zone rows. A zone row with nothing registered shows "---" in the type
            // column.
            Assert.Equal(16, RadioDeviceState.dtZones.Rows.Count);
            Assert.Equal("1", Cell(0, 0));
            Assert.Equal("---", Cell(0, 1));
            Assert.Equal("Порт открыт", Get<Label>("lblPort").Text);
        }

        [Fact]
        public void RadioNetwork_CreatedWithChosenSettings()
        {
            Start();
            Click("btnConnect");
            // The combo indexes 1, 10 and 2 come back from the stub as Protocol 2, ProgTime 15 and
            // litera 3.
            Get<ComboBox>("cboxProt").SelectedIndex = 1;
            Get<ComboBox>("cboxTime").SelectedIndex = 10;
            Get<ComboBox>("cboxLitera").SelectedIndex = 2;
            Click("btnNet");
            Assert.Equal("Радиосеть создана", Status);
            Assert.Equal(1, RadioDeviceState.netCreated);
            Assert.Equal(new[] { 2, 15, 3 }, new[] { RadioDeviceState.Protocol, RadioDeviceState.ProgTime, RadioDeviceState.litera });
        }

        [Fact]
        public void RadioNetwork_RefusedWhileDevicesRegistered_ShowsError()
        {
            Start();
            Click("btnConnect");
            // The first network creation succeeds. Once a zone is registered, a second creation
            // reports an error.
            Click("btnNet");
            RowMenu(0, "miReg");
            Click("btnNet");
            Assert.Equal("Ошибка при создании сети", Status);
        }

        [Fact]
        public void RegisterZone()
        {
            Start();
            Click("btnConnect");
            Click("btnNet");
            // Row 2 is zone 3. It takes type "РИМ ИК" with signal 3, while row 1 stays "---".
            RowMenu(2, "miReg");
            Assert.Equal("Регистрация успешна", Status);
            Assert.Equal("РИМ ИК", Cell(2, 1));
            Assert.Equal("3", Cell(2, 2));
            Assert.Equal("---", Cell(1, 1));
        }

        [Fact]
        public void RegisterZone_WithoutNetwork_ShowsError()
        {
            Start();
            Click("btnConnect");
            // Without btnNet having run first, registration fails and the row is left unchanged.
            RowMenu(0, "miReg");
            Assert.Equal("Регистрация неудачна", Status);
            Assert.Equal("---", Cell(0, 1));
        }

        [Fact]
        public void RegisterKeyFob()
        {
            Start();
            Click("btnConnect");
            Click("btnNet");
            // Two toggles move the grid from zones through outputs to key fobs, so miReg acts on
            // the key fob table.
            Get<Button>("btnToggle").PerformClick();
            Get<Button>("btnToggle").PerformClick();
            RowMenu(1, "miReg");
            Assert.Same(RadioDeviceState.dtBrelok, Get<DataGridView>("dgv").DataSource);
            Assert.Equal("2", Cell(1, 0));
            Assert.Equal("РИМ РПДУ", Cell(1, 1));
        }

        [Fact]
        public void RegisterZone_ThroughRelay()
        {
            // The stub argument lists the types of the next devices it registers. Here the first
            // one registered shows as a relay ("РИМ РТР").
            Start("235");
            Click("btnConnect");
            Click("btnNet");
            // The relay combo stays disabled until a relay is registered, then offers "РТР 1".
            Assert.False(Get<ComboBox>("cboxRtr").Enabled);
            RowMenu(0, "miReg");
            Assert.Equal("РИМ РТР", Cell(0, 1));
            Assert.True(Get<ComboBox>("cboxRtr").Enabled);
            Assert.Equal("РТР 1", Get<ComboBox>("cboxRtr").Text);
            // miRegRtr registers zone 4 (row 3) through the selected relay, and its signal column
            // reads "2".
            RowMenu(3, "miRegRtr");
            Assert.Equal("Регистрация успешна", Status);
            Assert.Equal("РИМ ИК", Cell(3, 1));
            Assert.Equal("2", Cell(3, 2));
        }

        [Fact]
        public void DeleteOne()
        {
            Start();
            Click("btnConnect");
            Click("btnNet");
            RowMenu(0, "miReg");
            RowMenu(1, "miReg");
            // Deleting row 0 clears only zone 1; zone 2 keeps its type.
            RowMenu(0, "miDel");
            Assert.Equal("Удаление завершено успешно", Status);
            Assert.Equal("---", Cell(0, 1));
            Assert.Equal("РИМ ИК", Cell(1, 1));
        }

        [Fact]
        public void DeleteAll()
        {
            Start();
            Click("btnConnect");
            Click("btnNet");
            RowMenu(0, "miReg");
            // A key fob is registered as well, so miDelAll runs from the key fob view while the
            // list holds devices of both kinds.
            Get<Button>("btnToggle").PerformClick();
            Get<Button>("btnToggle").PerformClick();
            RowMenu(0, "miReg");
            Assert.False(RadioDeviceState.emptyList);
            RowMenu(0, "miDelAll");
            Assert.Equal("Удаление завершено успешно", Status);
            Assert.True(RadioDeviceState.emptyList);
            Assert.Equal("---", Cell(0, 1));
            // After miDelAll every zone row is back to "---", not just the first.
            Assert.All(RadioDeviceState.dtZones.Rows.Cast<DataRow>(), r => Assert.Equal("---", r[1]));
        }

        [Fact]
        public void ZonesOutputsKeyFobs_Switch()
        {
            Start();
            Click("btnConnect");
            // Each toggle advances the view: zones, then outputs (4 rows, with a hint in the
            // status label), then key fobs, then zones again.
            Get<Button>("btnToggle").PerformClick();
            Assert.Same(RadioDeviceState.dtOut, Get<DataGridView>("dgv").DataSource);
            Assert.Equal(4, RadioDeviceState.dtOut.Rows.Count);
            Assert.StartsWith("В таблице отображаются только те выходы", Status);
            Get<Button>("btnToggle").PerformClick();
            Assert.Same(RadioDeviceState.dtBrelok, Get<DataGridView>("dgv").DataSource);
            Get<Button>("btnToggle").PerformClick();
            Assert.Same(RadioDeviceState.dtZones, Get<DataGridView>("dgv").DataSource);
        }

        [Fact]
        public void Settings_KeptAfterRestart()
        {
            Start();
            var seen = new System.Collections.Generic.List<string>();
            // Keeps the current handler and wraps it, so every port event is recorded and still
            // forwarded. The handler is restored once the first dialog is done.
            SerPort.PortEventHandler shown = SerPort.PortEvent;
            SerPort.PortEvent = s => { seen.Add(s); shown(s); };
            // The window handler acts only on FormSettings, pressing Save without changing
            // anything.
            using (new Ui(w =>
            {
                if (!(w is FormSettings)) return false;
                ((Button)w.Controls.Cast<Control>().First(x => x.Name == "btnSave")).PerformClick();
                return true;
            }))
                Get<ToolStripMenuItem>("miSettings").PerformClick();
            SerPort.PortEvent = shown;
            Assert.Empty(seen); // сохранение без изменений не перезапускает порт
            using (new Ui(w =>
            {
                if (!(w is FormSettings)) return false;
                Control[] c = w.Controls.Cast<Control>().ToArray();
                ((CheckBox)c.First(x => x.Name == "cboxLogToFile")).Checked = true;
                ((CheckBox)c.First(x => x.Name == "cboxLogView")).Checked = true;
                ((Button)c.First(x => x.Name == "btnSave")).PerformClick();
                return true;
            }))
                Get<ToolStripMenuItem>("miSettings").PerformClick();
            Assert.Equal("Порт открыт", Get<Label>("lblPort").Text);
            f.Close();
            f.Dispose();
            // The static values are zeroed first, so the asserts below can pass only if the new
            // Form1 reads them back from the registry.
            classSet.LogToFile = classSet.LogViewProg = 0;
            f = new Form1();
            f.Show();
            Assert.Equal(1, classSet.LogToFile);
            Assert.Equal(1, classSet.LogViewProg);
        }

        [Fact]
        public void LogToFile_HoldsExchange()
        {
            // Logging is enabled in the registry before Start, so Form1 has it on from launch.
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(const_app.strRegKey))
            {
                k.SetValue("logToFile", 1);
                k.SetValue("logViewProg", 1);
            }
            Start();
            Click("btnConnect");
            // The log file is closed before reading, so everything written so far is in it.
            RecDataLog.CloseLogFile();
            // Single fails if the log directory holds anything other than one .log file.
            string log = File.ReadAllText(Directory.GetFiles(dir, "*.log").Single());
            // The reply header from connect appears both in the file and in the log box, and the
            // box also shows the RFA:1 request.
            Assert.Contains("RF A0945 FF FF 00", log);
            Assert.Contains("RFA:1", Get<TextBox>("tbLog").Text);
            Assert.Contains("RF A0945 FF FF 00", Get<TextBox>("tbLog").Text);
        }

        [Fact]
        public void AboutAndHelp_Open()
        {
            Start();
            using (Ui ui = new Ui())
            {
                Get<ToolStripMenuItem>("miAbout").PerformClick();
                Get<ToolStripMenuItem>("miHelp").PerformClick();
                // Shown is indexed in the order the two menu items were clicked: About first, then
                // Help.
                Assert.Contains(const_app.strAbout, ui.Shown[0]);
                Assert.Contains("Зоны/брелоки", ui.Shown[1]);
            }
        }
    }
}
