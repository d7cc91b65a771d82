/*
 * Tests the SylaRa main window and the windows it opens against the panel stub, which socat joins
 * to the program's serial port through pseudo-terminal links; other tests build and parse frames
 * directly. The constructor clears the registry key and the static event handlers, and Dispose
 * cancels the connection, closes the window and port, kills socat and deletes the link and image
 * files. Private fields and event handlers are reached by reflection, so a test calls handlers as
 * a click would. Most UI tests begin with Connect. Frame tests compute the expected bytes with
 * local CRC and escaping helpers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using SylaRa;
using Tests.Common;
using Xunit;

namespace Tests.SylaRa
{
    // Работа SylaRa с панелью через её заглушку stubs/SylaRaPanel (socat на /dev/ttyUSB8):
    // обработчики главного окна и окон, которые оно открывает, и классы Ri*/Mes_*, как их связывает программа.
    public class PanelJobsTests : IDisposable
    {
        /// <summary>
        /// Path of the link that socat creates for the program's side; the program is pointed at it
        /// by name, and Dispose deletes it like a file.
        /// </summary>
        const string Port = "/dev/ttyUSB8";
        /// <summary>
        /// Four directories above the test output directory; StartPanel finds the stub executable
        /// from here.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        /// <summary>
        /// A fresh temp name per test instance, passed to the stub as --boot-image; the update test
        /// compares this file's bytes with the image it sent.
        /// </summary>
        readonly string image = Path.Combine(Path.GetTempPath(), "sylara_image_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Collects socat's stderr lines, which is where the stub's trace lines such as "dest=6
        /// addr=1 cmd=6F" arrive. It is written from the process reader thread, so reads and writes
        /// lock it.
        /// </summary>
        readonly StringBuilder panelLog = new StringBuilder();
        /// <summary>
        /// Kept so Dispose can stop it, and so a test can kill it partway through and start another
        /// pairing.
        /// </summary>
        Process socat;
        /// <summary>
        /// Set only by tests that open the main window; Dispose skips the window cleanup when it is
        /// null.
        /// </summary>
        MainForm f;

        public PanelJobsTests()
        {
            // The false argument makes a missing key a no-op, so a first run does not throw and
            // settings left by earlier runs cannot leak into this test.
            Registry.CurrentUser.DeleteSubKeyTree(ConstApp.strRegKey, false);
            // главное окно одно на программу: обработчики окон прежних тестов снимаются
            SerPort.StatusPortEvent = null;
            WatchPort.ChangePortEvent = null;
            RfDevices.EventUpdStat = null;
            RiSend.RiConnectEvent = null;
            RiKoords.EventUpdStatK = null;
        }

        public void Dispose()
        {
            if (f != null)
            {
                // The connection is cancelled before the window closes. The wait for rfFindEnabled
                // to fall has a 10 s limit and its result is ignored, so the window is closed
                // either way.
                Conn.SetCancel(true);
                Ui.Wait(() => !MainForm.rfFindEnabled, 10000);
                f.Close();
                f.Dispose();
            }
            // Covers the frame test, which opened the port directly without the connect button.
            if (SerPort.IsOpen())
                SerPort.CloseComPort();
            if (socat != null && !socat.HasExited)
            {
                // WaitForExit makes sure socat has ended before its link files are deleted below.
                socat.Kill();
                socat.WaitForExit();
            }
            // File.Delete does not throw when the file is absent, so a test that never created the
            // link or image is fine.
            File.Delete(Port);
            File.Delete(image);
            Registry.CurrentUser.DeleteSubKeyTree(ConstApp.strRegKey, false);
        }

        // socat: порт программы и заглушка панели (или второй конец пары, где никто не отвечает)
        void StartPanel(string peer = null)
        {
            // socat, убитый сигналом, оставляет свою ссылку
            File.Delete(Port);
            // With a peer path, socat links a second pty there and the test itself holds that end.
            // Without one, socat runs the stub under mono and feeds it the port traffic.
            if (peer != null) File.Delete(peer);
            string other = peer != null ? "pty,raw,echo=0,link=" + peer
                : "EXEC:mono " + Path.Combine(Root, "stubs/SylaRaPanel/bin/Debug/net48/SylaRaPanel.exe") + " --boot-image " + image;
            // The second address is wrapped in double quotes because the EXEC form contains
            // spaces.
            var si = new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + Port + " \"" + other + "\"");
            si.UseShellExecute = false;
            si.RedirectStandardError = true;
            socat = Process.Start(si);
            // The handler is attached before BeginErrorReadLine so no early stderr line is lost.
            socat.ErrorDataReceived += (s, e) => { lock (panelLog) panelLog.AppendLine(e.Data); };
            socat.BeginErrorReadLine();
            // The program can open Port only after socat has made the link, and a peer test also
            // needs the second link, so both are waited for.
            Assert.True(Ui.Wait(() => File.Exists(Port) && (peer == null || File.Exists(peer))));
        }

        string PanelLog()
        {
            lock (panelLog) return panelLog.ToString();
        }

        /// <summary>
        /// Reads a private instance field by name. A renamed field makes GetField return null,
        /// which fails here with a NullReferenceException, and a type mismatch fails the cast.
        /// </summary>
        static T Get<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// Invokes a private handler with the usual (sender, e) pair, using o as the sender; a null
        /// e becomes EventArgs.Empty. Exceptions from the handler arrive wrapped in
        /// TargetInvocationException.
        /// </summary>
        static void Call(object o, string handler, EventArgs e = null)
        {
            o.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(o, new object[] { o, e ?? EventArgs.Empty });
        }

        // MessageBox с вопросом: ответ "Да"
        static bool Yes(Form w)
        {
            // Recognised by type name only; every other window returns false untouched.
            if (!w.GetType().Name.Contains("MessageBox"))
                return false;
            w.DialogResult = DialogResult.Yes;
            w.Close();
            return true;
        }

        /// <summary>
        /// Tests compare this label with "Подключен", "Подключение..." and "Не подключен".
        /// </summary>
        string Status { get { return Get<ToolStripStatusLabel>(f, "toolStripStatusLabel2").Text; } }

        static RfDevice Dev(string type)
        {
            // Returns the first device of that type, or null; tests use null to check that a
            // device was removed.
            return RfDevices.listRfDevice.FirstOrDefault(d => d.StrType == type);
        }

        // главное окно, выбор порта заглушки из списка и "Подключиться"
        void Connect()
        {
            StartPanel();
            f = new MainForm();
            f.Show();
            Application.DoEvents();
            // cboxPort1_Click runs first so the list holds the available ports, including Port,
            // before it is selected; the next assert checks that the selection reached
            // Setts.PortName.
            var cb = Get<ToolStripComboBox>(f, "cboxPort1");
            Call(f, "cboxPort1_Click");
            cb.SelectedItem = Port;
            Assert.Equal(Port, Setts.PortName);
            Call(f, "btnConnect_Click");
            // Up to 60 s is allowed because the panel's device lists are read during connecting.
            Assert.True(Ui.Wait(() => Status == "Подключен", 60000), Status);
        }

        // строка извещателя делается текущей, как перед контекстным меню
        void RowMenu(RfDevice d)
        {
            // d.Ind is used as the grid row index, so this relies on Ind matching the device's row
            // in dgv1.
            Call(f, "dgv1_RowContextMenuStripNeeded", new DataGridViewRowContextMenuStripNeededEventArgs(d.Ind));
        }

        [Fact]
        public void Connect_FillsGridsFromPanelAndDisconnects()
        {
            Connect();
            var dgv2 = Get<DataGridView>(f, "dgv2");
            var dgv1 = Get<DataGridView>(f, "dgv1");
            Application.DoEvents();
            // The new-row placeholder is skipped so only coordinator rows are compared.
            Assert.Equal(new[] { "БРШС-1", "БРШС-2" }, dgv2.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => (string)r.Cells[0].Value).ToArray());
            Assert.Equal("02.05 (сер.1201)", dgv2.Rows[0].Cells[1].Value);
            // Column 2 holds the device type; rows without a string there are dropped.
            var types = dgv1.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[2].Value as string).Where(s => s != null).ToArray();
            Assert.Equal(new[] { "Пирон-4", "Пирон-8 (ИК)", "Пирон-8 (температура)", "Розетка", "КТС", "Цельсий", "Счетчик", "МК-РК" }, types);
            Assert.Equal("NV8321 v02.10.05", Get<ToolStripButton>(f, "toolStripButton1").Text);
            // уровень связи и датчики - из опроса в цикле связи
            Assert.True(Ui.Wait(() => Dev("Цельсий").StrSensValue == "T=-5°C" && Dev("Счетчик").SensValue == 1234, 40000));
            Assert.Equal(78, Dev("Розетка").Rssi);
            Assert.Equal(25, Dev("МК-РК").Rssi);
            Assert.Equal(1, Dev("Пирон-4").NvZone);
            // Column 5 joins the status and the sensor reading with CRLF.
            Assert.True(Ui.Wait(() => dgv1.Rows.Cast<DataGridViewRow>().Any(r => (string)r.Cells[5].Value == "Норма\r\nT=-5°C")));

            // A second click on the same button disconnects.
            Call(f, "btnConnect_Click");
            Assert.True(Ui.Wait(() => Status == "Не подключен", 15000));
        }

        [Fact]
        public void KoordParams_ShownAndChangedInPanel()
        {
            Connect();
            // Fills the four combo boxes from the selected coordinator row.
            Call(f, "dgv2_SelectionChanged");
            var lit = Get<ComboBox>(f, "cboxLitera");
            var net = Get<ComboBox>(f, "cboxNumNet");
            var per = Get<ComboBox>(f, "cboxPeriod");
            var ind = Get<ComboBox>(f, "cboxIndPeriod");
            Assert.Equal("AXSEM-2", lit.Text);
            Assert.Equal("12", net.Text);
            Assert.Equal("1 мин", per.Text);
            Assert.Equal("2", ind.Text);
            RiKoord k = RiKoords.GetKoordByAddr(0);
            using (var ui = new Ui(Yes))
            {
                // Index 6 gives Litera 19, shown later as "AXSEM-3"; index 49 gives NumNet 50,
                // shown as "50".
                lit.SelectedIndex = 6;
                Assert.True(Ui.Wait(() => k.Litera == 19, 10000));
                Ui.Wait(() => false, 500);  // окно обновляется по ответу
                net.SelectedIndex = 49;
                Assert.True(Ui.Wait(() => k.NumNet == 50, 10000));
                Ui.Wait(() => false, 500);
                Assert.Equal(2, ui.Shown.Count);
            }
            // Index 4 gives Period 7 and index 9 gives IndexPeriod 9, made after the Yes-answering
            // block has closed.
            per.SelectedIndex = 4;
            Assert.True(Ui.Wait(() => k.Period == 7, 10000));
            Ui.Wait(() => false, 500);
            ind.SelectedIndex = 9;
            Assert.True(Ui.Wait(() => k.IndexPeriod == 9, 10000));
            // Checks that the later changes did not undo the first two.
            Assert.Equal(19, k.Litera);
            Assert.Equal(50, k.NumNet);
            Assert.Equal("AXSEM-3", lit.Text);
            Assert.Equal("50", net.Text);
        }

        [Fact]
        public void Pairing_AddsNewDetectorAndCancelStopsIt()
        {
            Connect();
            // The first click starts pairing; the status label reports when the stub's new
            // detector has been added.
            Call(f, "btnAdd_Click");
            var st = Get<ToolStripStatusLabel>(f, "toolStripStatusLabel3");
            Assert.True(Ui.Wait(() => st.Text == "Извещатель добавлен", 30000), st.Text);
            Assert.True(Ui.Wait(() => Dev("Фотон-12") != null));
            Assert.Equal("К.1 Класс:1 Адрес:3", Dev("Фотон-12").Descr);
            // The stub's serial number is expected to equal 33000 plus the device's Oug.
            Assert.Equal((33000 + Dev("Фотон-12").Oug).ToString(), Dev("Фотон-12").SerNum);

            // A second pairing is started and the same button clicked again 300 ms later, which
            // cancels it.
            Call(f, "btnAdd_Click");
            Thread.Sleep(300);
            Call(f, "btnAdd_Click");
            Assert.True(Ui.Wait(() => st.Text == "Связывание отменено", 15000), st.Text);
            // The pause gives a late detector time to appear, so the null check below would catch
            // it.
            Thread.Sleep(2000);
            Assert.Null(Dev("Трубач (Звук)"));
            Assert.Equal("Начать связывание", Get<Button>(f, "btnAdd").Text);
        }

        [Fact]
        public void DeleteDetectorAndSwitchOutputOn()
        {
            Connect();
            // Makes the КТС row current, then the delete item runs with its question answered Yes.
            RowMenu(Dev("КТС"));
            using (var ui = new Ui(Yes))
                Call(f, "toolStripMenuItem1_Click");
            Assert.True(Ui.Wait(() => Dev("КТС") == null, 15000));

            RfDevice s = Dev("Розетка");
            RowMenu(s);
            // The switch item is enabled for the socket device once its row is current.
            Assert.True(Get<ToolStripMenuItem>(f, "toolStripMenuItem7").Enabled);
            Call(f, "toolStripMenuItem7_Click");
            Assert.True(Ui.Wait(() => s.TurnOn, 15000));
            Assert.Contains("Включен", s.Stat);
            // реле включено на 4 с, затем панель сообщает выключение
            Assert.True(Ui.Wait(() => !s.TurnOn, 15000));
        }

        [Fact]
        public void KoordMenu_WindowRestartAndClearMemory()
        {
            Connect();
            string text = null;
            // Copies the text of the coordinator window as it opens; other windows are ignored.
            using (var ui = new Ui(w => { if (w is KoordForm) text = Ui.Text(w); return false; }))
                Call(f, "toolStripMenuItem6_Click");
            Assert.Contains("Версия: 02.05", text);
            Assert.Contains("Серийный номер: 1201", text);
            Assert.Contains("Норма", text);

            using (var ui = new Ui(Yes))
                Call(f, "toolStripMenuItem4_Click");
            // After restart is confirmed, the stub must log command 6F and then 60 for this
            // coordinator.
            Assert.True(Ui.Wait(() => PanelLog().Contains("dest=6 addr=1 cmd=6F"), 10000));
            Assert.True(Ui.Wait(() => PanelLog().Contains("dest=6 addr=1 cmd=60"), 20000));

            using (var ui = new Ui(Yes))
                Call(f, "toolStripMenuItem3_Click");
            // After clearing memory, no device with Ri 0 remains and the connection is back, so
            // МК-РК, which survives, has a nonzero Ri.
            Assert.True(Ui.Wait(() => !RfDevices.listRfDevice.Any(d => d.Ri == 0) && Status == "Подключен", 20000));
            Assert.NotNull(Dev("МК-РК"));
        }

        [Fact]
        public void DeviceWindow_ReadsAndChangesSettings()
        {
            Connect();
            RfDevice p = Dev("Пирон-8 (ИК)");
            RfDevice c = Dev("Счетчик");
            bool done = false;
            using (var ui = new Ui(w =>
            {
                // The done flag ignores other windows and any second DeviceForm.
                if (!(w is DeviceForm) || done) return true;
                done = true;
                // настройки прочитаны заново при открытии
                Assert.True(Ui.Wait(() => Get<ComboBox>(w, "cboxRecogChan").Text == "10м", 10000));
                Get<CheckBox>(w, "cbArm").Checked = true;
                Get<CheckBox>(w, "cbLed").Checked = true;
                Get<NumericUpDown>(w, "nudPeriod").Value = 5;
                Get<ComboBox>(w, "cboxRecogChan").SelectedIndex = 2;
                // извещатель спит: первый ответ 7, команда повторяется из очереди
                Assert.True(Ui.Wait(() => p.Armed && p.Led && p.Period == 5 && p.RecogChan == 2, 40000));
                Assert.True(Get<CheckBox>(w, "cbArm").Checked);
                w.Close();
                return true;
            }))
            {
                RowMenu(p);
                Call(f, "toolStripMenuItem2_Click");
            }
            // Checks the first cmd=02 line the stub logged, the one whose answer was 7.
            Assert.Contains("7", PanelLog().Split('\n').First(l => l.Contains("cmd=02")));

            done = false;
            using (var ui = new Ui(w =>
            {
                if (!(w is DeviceForm) || done) return true;
                done = true;
                // The counter button is visible for the counter device, and a new value is written
                // through it.
                Assert.True(Get<Button>(w, "btnCounter").Visible);
                Get<NumericUpDown>(w, "nudCounter").Value = 4321;
                Call(w, "btnCounter_Click");
                Assert.True(Ui.Wait(() => c.SensValue == 4321, 40000));
                w.Close();
                return true;
            }))
            {
                RowMenu(c);
                Call(f, "toolStripMenuItem2_Click");
            }
        }

        [Fact]
        public void NvZone_AssignsDetectorToPanelZone()
        {
            Connect();
            RfDevice p = Dev("Пирон-8 (ИК)");
            Assert.Equal(0, p.NvZone);
            string[] items = null;
            using (var ui = new Ui(w =>
            {
                // Any other window, such as a question, is answered Yes.
                if (!(w is NvZoneForm)) return Yes(w);
                var lb = Get<ListBox>(w, "lbZones");
                items = lb.Items.Cast<string>().ToArray();
                // Item indexes match zone numbers; item 5 reads "5 (проходная)", so zone 5 is
                // chosen.
                lb.SelectedIndex = 5;
                Call(w, "btnOk_Click");
                return true;
            }))
            {
                // Double-click on column 1 of the detector's row opens the zone window.
                Call(f, "dgv1_CellDoubleClick", new DataGridViewCellEventArgs(1, p.Ind));
            }
            Assert.Equal("1 (! Вход-Выход)", items[1]);
            Assert.Equal("5 (проходная)", items[5]);
            Assert.True(Ui.Wait(() => p.NvZone == 5, 15000));
            Assert.Contains("dest=57 addr=1 cmd=14 data=05 01 01 02 01 12 11 00 02", PanelLog());
            var dgv1 = Get<DataGridView>(f, "dgv1");
            // Column 1 of the row shows the new zone.
            Assert.True(Ui.Wait(() => (string)dgv1.Rows[p.Ind].Cells[1].Value == "5"));
        }

        // окно настроек панели: одно действие в обработчике модального окна
        void InPanelForm(Action<PanelForm> job)
        {
            // done stops the job from running on a second PanelForm, and the final assert fails if
            // the form never opened.
            bool done = false;
            using (var ui = new Ui(w =>
            {
                if (!(w is PanelForm) || done) return true;
                done = true;
                job((PanelForm)w);
                w.Close();
                return true;
            }))
                Call(f, "toolStripButton1_Click");
            Assert.True(done);
        }

        static string Work(PanelForm w, string button)
        {
            var st = Get<Label>(w, "labelStat");
            Call(w, button);
            // btnRead being enabled again marks the end of a read or write; on timeout the status
            // text is the failure message.
            Assert.True(Ui.Wait(() => Get<Button>(w, "btnRead").Enabled, 60000), st.Text);
            return st.Text;
        }

        static void Category(PanelForm w, int set, int num)
        {
            // set picks the category in lbSet; a negative num leaves lbNum alone.
            Get<ListBox>(w, "lbSet").SelectedIndex = set;
            if (num >= 0) Get<ListBox>(w, "lbNum").SelectedIndex = num;
        }

        [Fact]
        public void PanelSettings_ReadChangeWriteAndReadAgain()
        {
            // The port is chosen but not connected; the settings window works over the port on its
            // own.
            StartPanel();
            f = new MainForm();
            f.Show();
            Application.DoEvents();
            Call(f, "cboxPort1_Click");
            Get<ToolStripComboBox>(f, "cboxPort1").SelectedItem = Port;
            var log = new StringBuilder();
            // Collects the program's port log so the wrong-code message can be found.
            global::SylaRa.Events.StrHandler h = x => { lock (log) log.Append(x); };
            SerPort.LogSendPortEvent += h;
            InPanelForm(w =>
            {
                // A wrong code: the read fails, the refusal is logged and writing stays disabled.
                Get<TextBox>(w, "tbCode").Text = "11111111";
                Assert.Equal("Настройки не прочитаны", Work(w, "btnRead_Click"));
                Assert.Contains("неправильный пароль установщика", log.ToString());
                Assert.False(Get<Button>(w, "btnWrite").Enabled);

                Get<TextBox>(w, "tbCode").Text = "12345678";
                Assert.Equal("Настройки прочитаны", Work(w, "btnRead_Click"));
                Category(w, 0, -1);
                Assert.Equal("1234", Get<TextBox>(Get<object>(w, "commanPanel"), "tbNumObj").Text);
                Get<TextBox>(Get<object>(w, "commanPanel"), "tbNumObj").Text = "5678";
                Get<TextBox[]>(Get<object>(w, "commanPanel"), "tbApn")[0].Text = "Дача";     // кириллица: два байта на букву
                Category(w, 1, 5);
                Get<CheckBox>(Get<object>(w, "zonePanel"), "cbAct").Checked = true;
                Get<ComboBox>(Get<object>(w, "zonePanel"), "cboxType").SelectedIndex = 2;
                Category(w, 2, 0);
                Get<ComboBox>(Get<object>(w, "outPanel"), "cboxFout").SelectedIndex = 3;
                Category(w, 3, 1);
                Get<CheckBox>(Get<object>(w, "userPanel"), "cbMaster").Checked = true;
                Category(w, 4, 0);
                Get<ComboBox>(Get<object>(w, "sensorPanel"), "cboxType").SelectedIndex = 2;
                // Every edit above must mark the dump as changed before writing.
                Assert.True(Nvset.DumpChanged);
                Assert.Equal("Настройки записаны", Work(w, "btnWrite_Click"));

                // Byte 0x16 of dump2 is cleared before the second read; everything checked after
                // it must come from that read.
                Nvset.dump2[0x16] = 0;
                Assert.Equal("Настройки прочитаны", Work(w, "btnRead_Click"));
                Assert.Equal("5678", Nvset.GetNumObj());
                Assert.Equal("Дача", Nvset.GetWfApn(0).TrimEnd('\0'));
                Category(w, 1, 5);
                Assert.True(Get<CheckBox>(Get<object>(w, "zonePanel"), "cbAct").Checked);
                Assert.Equal(2, Get<ComboBox>(Get<object>(w, "zonePanel"), "cboxType").SelectedIndex);
                Category(w, 2, 0);
                Assert.Equal(3, Get<ComboBox>(Get<object>(w, "outPanel"), "cboxFout").SelectedIndex);
                Category(w, 3, 1);
                Assert.True(Get<CheckBox>(Get<object>(w, "userPanel"), "cbMaster").Checked);
                Category(w, 4, 0);
                Assert.Equal(2, Get<ComboBox>(Get<object>(w, "sensorPanel"), "cboxType").SelectedIndex);
                Category(w, 3, 1);
                Get<TextBox>(Get<object>(w, "userPanel"), "tbCode").Text = "0000";
                // Validating is called directly because no focus change happens; an all-zero code
                // is stored as no code.
                Call(Get<object>(w, "userPanel"), "tbCode_Validating", new System.ComponentModel.CancelEventArgs());
                Assert.Equal("", Nvset.GetUserCode()); // код из нулей - "нет кода"
            });
            SerPort.LogSendPortEvent -= h;
            // The stub reports that it kept the written dump.
            Assert.Contains("write: dump kept", PanelLog());
        }

        // образ .hhx: первые два байта - число блоков по 128 байт
        static byte[] Image(int blocks)
        {
            // The last block is 50 bytes short. Image(20) is 2 + 2560 - 50 = 2512 bytes with
            // header 00 14; Image(400) has header 01 90.
            byte[] img = new byte[2 + blocks * 128 - 50];
            img[0] = (byte)(blocks >> 8);
            img[1] = (byte)blocks;
            // Filled with i*31 cut to a byte, so the content varies and a misplaced block changes
            // the comparison.
            for (int i = 2; i < img.Length; i++) img[i] = (byte)(i * 31);
            return img;
        }

        // окно обновления ПО: файл выбран, "Обновить"; cancelAt - ход, на котором нажать "Отмена"
        string Boot(string hhx, int cancelAt, out int progress)
        {
            string stat = null;
            int pr = 0;
            bool done = false;
            using (var ui = new Ui(w =>
            {
                if (!(w is BootForm) || done) return true;
                done = true;
                // Setting fileName through reflection skips the file dialog.
                typeof(BootForm).GetField("fileName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(w, hhx);
                Call(w, "btnStart_Click");
                var bar = Get<ProgressBar>(w, "progressBar1");
                // With cancelAt above zero, Cancel is clicked once the progress bar reaches that
                // value.
                if (cancelAt > 0)
                {
                    Assert.True(Ui.Wait(() => bar.Value >= cancelAt, 60000));
                    Call(w, "btnCancel_Click");
                }
                // Waits for the status to leave "Обновление...", whether it finished or was
                // cancelled.
                Assert.True(Ui.Wait(() => Get<Label>(w, "labelStat").Text != "Обновление...", 60000));
                stat = Get<Label>(w, "labelStat").Text;
                pr = bar.Value;
                w.Close();
                return true;
            }))
            {
                // The cancel run opens the window with Ctrl+P, the other run through the menu
                // item.
                if (cancelAt > 0)
                    Call(f, "MainForm_KeyDown", new KeyEventArgs(Keys.Control | Keys.P));
                else
                    Call(f, "toolStripMenuItem8_Click");
            }
            progress = pr;
            return stat;
        }

        [Fact]
        public void KoordUpdate_SendsImageAndCancelStops()
        {
            Connect();
            string hhx = image + ".hhx";
            byte[] img = Image(20);
            File.WriteAllBytes(hhx, img);
            int progress;
            Assert.Equal("Обновление завершено", Boot(hhx, 0, out progress));
            Assert.Equal(100, progress);
            // The stub wrote the received image to its --boot-image file, which must match the
            // sent bytes exactly.
            Assert.Equal(img, File.ReadAllBytes(image));
            Assert.True(Ui.Wait(() => Status == "Не подключен", 15000));

            // Ctrl+P: прямо в порт, без цикла связи; отмена на ходу
            File.WriteAllBytes(hhx, Image(400));
            Assert.Equal("Обновление отменено", Boot(hhx, 20, out progress));
            // Cancelled partway, so progress is at least the cancel point and below 100.
            Assert.InRange(progress, 20, 99);
            // The file still holds the first image, so the cancelled upload did not replace it.
            Assert.Equal(img, File.ReadAllBytes(image));
            File.Delete(hhx);
        }

        [Fact]
        public void Upd_RefreshesAndPortWithoutDeviceEndsWithoutConnection()
        {
            Connect();
            var dgv1 = Get<DataGridView>(f, "dgv1");
            // The grid is unbound first, so the refresh button must rebind it with all 8 devices.
            dgv1.DataSource = null;
            Call(f, "tsb_upd_Click");
            Assert.Equal(8, RfDevices.listRfDevice.Count);
            Assert.Equal("Пирон-4", dgv1.Rows[0].Cells[2].Value);
            Call(f, "btnConnect_Click");
            Assert.True(Ui.Wait(() => Status == "Не подключен", 15000));
            // This panel is stopped, and a peer pair with nothing on the far end is started
            // instead.
            socat.Kill();
            socat.WaitForExit();

            StartPanel("/tmp/sylara_nodevice");
            using (var ui = new Ui())
            {
                Call(f, "btnConnect_Click");
                // No window may appear while the attempt times out; the shown windows are joined
                // into the message if the status never changes.
                Assert.True(Ui.Wait(() => Status == "Подключение..."), string.Join("|", ui.Shown));
                Assert.True(Ui.Wait(() => Status == "Не подключен", 60000), Status);
                Assert.Empty(ui.Shown);
            }
            // A failed connect leaves ResultConnect at 0 and no coordinators.
            Assert.Equal(0, Conn.ResultConnect);
            Assert.Empty(RiKoords.listKoords);
        }

        // CRC-16 кадров: полином 0x8408 (отраженный), начало 0xFFFF
        static ushort Crc(byte[] b, int off, int len)
        {
            // Reflected CRC-16: each byte is XORed into the low bits, then eight shifts, XORing
            // 0x8408 when bit 0 was set. An empty range returns 0xFFFF.
            ushort c = 0xffff;
            for (int i = off; i < off + len; i++)
            {
                c ^= b[i];
                for (int j = 0; j < 8; j++)
                    c = (ushort)((c & 1) != 0 ? (c >> 1) ^ 0x8408 : c >> 1);
            }
            return c;
        }

        static byte[] WithCrc(params byte[] b)
        {
            ushort c = Crc(b, 0, b.Length);
            // The CRC is appended low byte first, unlike the dump checksum below, which is high
            // byte first.
            return b.Concat(new[] { (byte)c, (byte)(c >> 8) }).ToArray();
        }

        static byte[] ReadAll(SerialPort p, int n)
        {
            var b = new byte[n];
            int k = 0;
            // Stops after 5 s and returns only what arrived, so a short frame shows up in the
            // comparison.
            DateTime end = DateTime.Now.AddSeconds(5);
            while (k < n && DateTime.Now < end)
            {
                if (p.BytesToRead > 0) k += p.Read(b, k, n - k);
                else Thread.Sleep(10);
            }
            return b.Take(k).ToArray();
        }

        [Fact]
        public void SentFrames_CrcAndEscapingAndBootFrame()
        {
            StartPanel("/tmp/sylara_peer");
            f = new MainForm();
            f.Show();
            Application.DoEvents();
            // Sets the port and opens it directly, without the connect loop, so only the frames
            // sent below reach the peer.
            f.cboxPortChanged(Port);
            SerPort.OpenPort(0);
            Assert.True(SerPort.IsOpen());
            using (var peer = new SerialPort("/tmp/sylara_peer"))
            {
                peer.Open();
                RiSend0.TrDest = 6;
                RiSend0.TrAddress = 1;
                RiSend0.TrRepeat = 0;
                RiSend0.TrCmd = 0x7f15;
                RiSend0.RiLenSend = 3;
                RiSend0.RiBufSend[0] = 0xC0;
                RiSend0.RiBufSend[1] = 0xC1;
                RiSend0.RiBufSend[2] = 0xC2;
                RiSend0.SendRfRi();
                // The length byte 5 matches two command bytes (7F 15) plus three data bytes.
                byte[] raw = WithCrc(0xC1, 6, 1, 0, 5, 0x7f, 0x15, 0xC0, 0xC1, 0xC2);
                var esc = new System.Collections.Generic.List<byte> { 0xC1 };
                // The start byte stays raw; any later byte from C0 to C2, CRC included, becomes C0
                // then the byte XOR C0. So C0 C1 C2 become C0 00 C0 01 C0 02.
                foreach (byte b in raw.Skip(1))
                    esc.AddRange(b >= 0xC0 && b <= 0xC2 ? new[] { (byte)0xC0, (byte)(b ^ 0xC0) } : new[] { b });
                Assert.Equal(esc.ToArray(), ReadAll(peer, esc.Count));

                RiSend0.TrCmd = 5;
                RiSend0.RiLenSend = 2;
                RiSend0.RiBufSend[0] = 7;
                RiSend0.RiBufSend[1] = 0xC1;
                // The boot frame is expected with an FA prefix and no escaping, so C1 is sent raw.
                RiSend0.SendRfRiBoot();
                byte[] boot = WithCrc(5, 5, 7, 0xC1);
                Assert.Equal(new byte[] { 0xFA }.Concat(boot).ToArray(), ReadAll(peer, boot.Length + 1));
            }
        }

        static byte[] Reply(byte dest, byte addr, params byte[] payload)
        {
            // Same layout as a sent frame but starting with C2; the length byte counts only the
            // payload.
            byte[] raw = WithCrc(new byte[] { 0xC2, dest, addr, 0, (byte)payload.Length }.Concat(payload).ToArray());
            var esc = new System.Collections.Generic.List<byte> { 0xC2 };
            foreach (byte b in raw.Skip(1))
                esc.AddRange(b >= 0xC0 && b <= 0xC2 ? new[] { (byte)0xC0, (byte)(b ^ 0xC0) } : new[] { b });
            return esc.ToArray();
        }

        [Fact]
        public void ReceivedFrames_EscapingDestAddrAndCrcChecked()
        {
            // Runs without a port or window; the reply is matched against the TrDest, TrAddress
            // and TrCmd set here.
            RiProc.RiProc_Init();
            RiKoords.AddRiKoord(0, "01.00", "1");
            RiKoord k = RiKoords.GetKoordByAddr(0);
            RiSend0.TrDest = 6;
            RiSend0.TrAddress = 1;
            RiSend0.TrCmd = 0x6c;
            Ri.ri_addr_for_req = 0;

            byte[] ok = Reply(6, 1, 0, 0xC1, 0xC2, 0xC0);
            // The payload's C0–C2 bytes must be escaped.
            Assert.Contains((byte)0xC0, ok.Skip(1));
            // Three rejects: wrong dest 57, wrong addr 2, and a correct header whose last CRC byte
            // is spoiled below.
            foreach (byte[] bad in new[] { Reply(57, 1, 0, 9, 1, 1), Reply(6, 2, 0, 9, 1, 1), Reply(6, 1, 0, 9, 1, 1) })
            {
                if (bad[2] == 1 && bad[1] == 6) bad[bad.Length - 1] ^= 0x55;   // испорченная CRC
                // ScWait runs before every read so each frame is judged on its own.
                RiRec0.ScWait();
                RiRec0.ReadMessage(bad, bad.Length);
                Assert.Equal(0, RiRec0.RecAns);
                Assert.Equal(0, k.NumNet);
            }
            RiRec0.ScWait();
            RiRec0.ReadMessage(ok, ok.Length);
            Assert.Equal(1, RiRec0.RecAns);
            Assert.Equal(0xC1, k.NumNet);
            // Litera keeps the low five bits: 0xC2 & 0x1F = 2.
            Assert.Equal(0xC2 & 0x1f, k.Litera);
            Assert.Equal(0x0C, k.IndexPeriod);
            Assert.Equal(0, k.Period);
        }

        [Fact]
        public void DumpReply_SizeChecksumAndCodeRefusalChecked()
        {
            // размер дампа - по типу панели в байте 45; CRC всего дампа - старшим байтом вперед
            byte[] d = new byte[24576 + 2];
            // 154 in byte 45 picks the 24576-byte size; byte 100 is a marker to find in dump1.
            d[45] = 154;
            d[100] = 7;
            ushort c = Crc(d, 0, 24576);
            d[24576] = (byte)(c >> 8);
            d[24577] = (byte)c;
            Nvset.size_dump = 100;      // как при запуске программы
            Nvrec.ScRec(2);
            // Only 46 bytes, with byte 45 changed to 77, are sent; this ends in an error and stops
            // the wait.
            Nvrec.ReadMessage(d.Take(46).Select(b => b == 154 ? (byte)77 : b).ToArray(), 46);
            Assert.True(Nvrec.RecErr);
            Assert.False(Nvrec.WaitAnsNv);

            Nvrec.ScRec(2);
            // 24578 bytes arrive in 4000-byte chunks: six full ones and a last one of 578.
            for (int i = 0; i < d.Length; i += 4000)
                Nvrec.ReadMessage(d.Skip(i).Take(4000).ToArray(), Math.Min(4000, d.Length - i));
            Assert.True(Nvrec.RecAns);
            Assert.False(Nvrec.RecErr);
            Assert.Equal(24576, Nvset.size_dump);
            Assert.Equal(7, Nvset.dump1[100]);

            // Byte 100 is changed without a new checksum; the dump is refused and dump1 keeps 7.
            d[100] = 8;
            Nvrec.ScRec(2);
            Nvrec.ReadMessage(d, d.Length);
            Assert.True(Nvrec.RecErr);
            Assert.False(Nvrec.RecAns);
            Assert.Equal(7, Nvset.dump1[100]);

            // In mode 2, "ee22o" is an error; in mode 3, "e22o" is an error and "OK\r\n" is an
            // answer.
            Nvrec.ScRec(2);
            Nvrec.ReadMessage(Encoding.ASCII.GetBytes("ee22o"), 5);
            Assert.True(Nvrec.RecErr);
            Nvrec.ScRec(3);
            Nvrec.ReadMessage(Encoding.ASCII.GetBytes("e22o"), 4);
            Assert.True(Nvrec.RecErr);
            Assert.False(Nvrec.RecAns);
            Nvrec.ScRec(3);
            Nvrec.ReadMessage(Encoding.ASCII.GetBytes("OK\r\n"), 4);
            Assert.True(Nvrec.RecAns);
            // Nvrec is static and shared, so it is put back to mode 0 for other tests.
            Nvrec.ScRec(0);
        }
    }
}
