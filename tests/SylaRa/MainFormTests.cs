/*
 * Exercises SylaRa's main window by calling its private handlers through reflection, and checks
 * the windows and static classes those handlers reach. The constructor deletes the program's
 * registry key and clears DebugMode before it opens a new MainForm, so settings saved by an
 * earlier test can't change the next one. The program keeps its connection state in static
 * classes, so Dispose clears those static events and deletes the key again. Together with the
 * assembly-wide ban on parallel tests, this gives each test the same starting state. Modal windows
 * are closed or filled in by the Ui helper.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using SylaRa;
using Tests.Common;
using Xunit;

namespace Tests.SylaRa
{
    // Главное окно SylaRa и окна, которые оно открывает, через его собственные обработчики.
    public class MainFormTests : IDisposable
    {
        readonly MainForm f;

        public MainFormTests()
        {
            // With false as the second argument, DeleteSubKeyTree does not throw when the key is
            // already absent.
            Registry.CurrentUser.DeleteSubKeyTree(ConstApp.strRegKey, false);
            Program.DebugMode = false;
            f = Open();
        }

        public void Dispose()
        {
            f.Close();
            f.Dispose();
            // главное окно одно на процесс: его подписки на события связи уходят с ним
            SerPort.StatusPortEvent = null;
            WatchPort.ChangePortEvent = null;
            RfDevices.EventUpdStat = null;
            RiSend.RiConnectEvent = null;
            RiKoords.EventUpdStatK = null;
            Registry.CurrentUser.DeleteSubKeyTree(ConstApp.strRegKey, false);
        }

        static MainForm Open()
        {
            var m = new MainForm();
            m.Show();
            // Processes the messages posted while the form was shown before any test looks at its
            // controls.
            Application.DoEvents();
            return m;
        }

        static T Get<T>(Form m, string name)
        {
            // A renamed field makes GetField return null, and the test then fails with a
            // NullReferenceException instead of reading a wrong value.
            return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m);
        }

        static void Call(Form m, string handler, EventArgs e = null)
        {
            // The form is passed as the sender. EventArgs.Empty is used unless the caller supplies
            // arguments, as the KeyDown call does with KeyEventArgs.
            typeof(MainForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(m, new object[] { m, e ?? EventArgs.Empty });
        }

        [Fact]
        public void MainWindow_OpensAndListsPorts()
        {
            Assert.Equal("NV Prog RF v3.01.34", f.Text);
            var ports = Get<ToolStripComboBox>(f, "cboxPort1").Items.Cast<string>().ToArray();
            var sys = SerialPort.GetPortNames();
            // On a machine with no serial ports, the list must hold the single entry COM1.
            Assert.Equal(sys.Length == 0 ? new[] { "COM1" } : sys, ports);
            Assert.Contains("closed", Get<ToolStripStatusLabel>(f, "toolStripStatusLabel1").Text);
        }

        [Fact]
        public void HelpAndAbout_OpenAndClose()
        {
            using (var ui = new Ui())
            {
                Call(f, "toolStripButton4_Click");
                Call(f, "toolStripButton5_Click");
                // Help is opened before About, and Ui records windows in the order it meets them,
                // so Shown[0] is the help text.
                Assert.Equal(2, ui.Shown.Count);
                Assert.Contains("Начать связывание", ui.Shown[0]);
                Assert.Contains(ConstApp.StrVersion, ui.Shown[1]);
            }
        }

        [Fact]
        public void PortSettings_ChangeKeptAfterRestart()
        {
            Assert.Equal(57600, Setts.BaudRate);
            using (var ui = new Ui(w =>
            {
                // Sets the first combo box to 115200, ticks the box whose text starts with
                // "Подключаться" and presses OK; returning true keeps Ui from cancelling the
                // dialog.
                var cb = w.Controls.OfType<ComboBox>().First();
                cb.Text = "115200";
                w.Controls.OfType<CheckBox>().First(c => c.Text.StartsWith("Подключаться")).Checked = true;
                w.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
                return true;
            }))
            {
                Call(f, "toolStripButton7_Click");
                Assert.Single(ui.Shown);
            }
            Assert.Equal(115200, Setts.BaudRate);
            Assert.False(Setts.Restart);
            f.Width = 777;
            f.Close();

            // These values are overwritten first, so reading 115200 and true after a new Open
            // shows they were loaded from storage.
            Setts.BaudRate = 0;
            Setts.ConnectAfterStart = false;
            // Reload reads the stored settings again, which confirms that closing the form saved
            // the width of 777.
            global::SylaRa.Properties.Settings.Default.Reload();
            Assert.Equal(777, global::SylaRa.Properties.Settings.Default.MainFormWidth);
            using (var g = Open())
            {
                Assert.Equal(115200, Setts.BaudRate);
                Assert.True(Setts.ConnectAfterStart);
                Assert.Equal(777, g.Width);
                g.Close();
            }
        }

        [Fact]
        public void LogWindow_OpensClosesAndOpensAgain()
        {
            Call(f, "toolStripButton8_Click");
            // A second click still leaves one LogForm, which the assertion below checks.
            Call(f, "toolStripButton8_Click");
            var logs = Application.OpenForms.OfType<LogForm>().ToList();
            Assert.Single(logs);
            Assert.True(MainForm.logFormVisible);
            RiLog.Info("проверка журнала");
            // The text can reach the log window later, so Wait processes messages for up to 5
            // seconds.
            Assert.True(Ui.Wait(() => Ui.Text(logs[0]).Contains("проверка журнала")));
            RiLog0.WriteLog("\r");                         // строка из одного CR и CR без LF: время, текст целиком
            RiLog0.WriteLog("\rпосле CR");
            Assert.True(Ui.Wait(() => Ui.Text(logs[0]).Contains(" после CR")));
            logs[0].Close();
            Assert.False(MainForm.logFormVisible);
            // Double-clicking the status label opens the log again after it was closed.
            Call(f, "toolStripStatusLabel1_DoubleClick");
            logs = Application.OpenForms.OfType<LogForm>().ToList();
            Assert.Single(logs);
            logs[0].Close();
        }

        [Fact]
        public void DebugMode_ShowsButtonsAndDemoFillsGrids()
        {
            Assert.False(Get<ToolStripButton>(f, "toolStripButton6").Visible);
            // Ctrl+D turns on DebugMode and shows the debug buttons.
            Call(f, "MainForm_KeyDown", new KeyEventArgs(Keys.Control | Keys.D));
            Assert.True(Program.DebugMode);
            Assert.True(Get<ToolStripButton>(f, "toolStripButton6").Visible);
            Assert.True(Get<ToolStripButton>(f, "toolStripButton2").Visible);
            Assert.True(Get<ToolStripButton>(f, "btnDebugUpd").Visible);

            Call(f, "toolStripButton6_Click");
            // Lets the demo's grid and toolbar updates be processed before the asserts.
            Application.DoEvents();
            var dgv2 = Get<DataGridView>(f, "dgv2");
            var dgv1 = Get<DataGridView>(f, "dgv1");
            Assert.Equal("БРШС-1", dgv2.Rows[0].Cells[0].Value);
            // The new-row placeholder is left out, so the row count must equal the number of
            // entries in listRfDevice.
            Assert.Equal(RfDevices.listRfDevice.Count, dgv1.Rows.Cast<DataGridViewRow>().Count(r => !r.IsNewRow));
            Assert.Contains(dgv1.Rows.Cast<DataGridViewRow>(), r => (string)r.Cells[2].Value == "Пирон-8 (ИК)");
            Assert.Equal("NV8804 v01.02.03", Get<ToolStripButton>(f, "toolStripButton1").Text);

            string log = "";
            // Collects all text sent to the port log so the version line sent by the next handler
            // can be found.
            SerPort.LogSendPortEvent += s => log += s;
            Call(f, "toolStripButton2_Click_2");
            Assert.Contains("БРШС-1 версия 01.05", log);
        }
        // Журнал порта port.log: строка длиннее 512 байт пишется целиком, и запись идет дальше.
        [Fact]
        public void PortLog_LongLineWrittenAndLoggingGoesOn()
        {
            string dir = Path.Combine(Path.GetTempPath(), "sylara_log_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string pathLog = Setts.PathLog;
            Setts.PathLog = dir;
            Setts.LogPorts = true;
            try
            {
                // 400 copies of Ж take 800 bytes in UTF-8.
                string line = new string('Ж', 400);
                PortLog.PrgLog(line, 1, 1);
                PortLog.PrgLog("после длинной строки", 0, 1);
                string log = File.ReadAllText(Path.Combine(dir, "port.log"));
                Assert.Contains(line, log);
                Assert.Contains("после длинной строки", log);
            }
            finally
            {
                // Restores the log folder and turns port logging off before the folder is deleted,
                // so later tests don't write to a folder that no longer exists.
                Setts.LogPorts = false;
                Setts.PathLog = pathLog;
                Directory.Delete(dir, true);
            }
        }

        // Второй байт состояния датчика: 4 - неисправность обнаружительного канала, 1 - доп. питания.
        [Fact]
        public void DeviceStatus_ChannelFaultIsNotExtraPowerFault()
        {
            var d = new RfDevice();
            // The second argument is the second status byte described above.
            d.DeviceUpdStat(0, 4, 0);
            Assert.Contains("Неисправность обнаружительного канала", d.StatEx);
            Assert.DoesNotContain("доп.питания", d.StatEx);
            d.DeviceUpdStat(0, 1, 0);
            Assert.Contains("Неиспр.доп.питания", d.StatEx);
        }

        // Новое связывание сбрасывает итог прошлого: без этого окно сразу сообщило бы "добавлен".
        [Fact]
        public void Pairing_NewCommandClearsLastResult()
        {
            // Sets a leftover success result that the new pairing command has to clear.
            Conn.RfRegAfterOk = true;
            Call(f, "btnAdd_Click");
            Assert.True(Conn.IsRfCmdReg());
            Assert.False(Conn.IsRfRegAfterOk());
            var status = Get<ToolStripStatusLabel>(f, "toolStripStatusLabel3");
            Assert.Equal("Связывание", status.Text);
            // A second click while pairing is under way cancels it, as IsRfRegCancel shows.
            Call(f, "btnAdd_Click");
            Assert.True(Conn.IsRfRegCancel());
            // Sets the cancel result, and Wait then processes messages until the status label
            // reports the cancellation.
            Conn.RfRegAfterCancel = true;
            Assert.True(Ui.Wait(() => status.Text == "Связывание отменено", 5000));
            Assert.False(Conn.IsRfCmdReg());
        }
    }
}
