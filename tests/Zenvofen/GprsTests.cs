/*
 * Drives the application's remote (GPRS) jobs end to end: most tests start the stub server process
 * on two loopback ports and then run Program.Main through ZenApp.Run. An act callback presses
 * main-window handlers by reflection, and a handler callback answers each dialog that opens. The
 * tests then check static state in DevManager, GprsManager, DataManager and Dumps, the session log
 * window, the shown messages and the stub's stdout. Server must be called before Run so that the
 * settings Run writes point at a live listener, and Dispose resets the static flags and settings a
 * test touched. The last three tests call the frame builders and parsers directly, with no server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Tests.Common;
using Xunit;
using Zenvofen.SelvaTec;
using Settings = Zenvofen.SelvaTec.Properties.Settings;

namespace Tests.Zenvofen
{
    // Удаленные задания (сервер GPRS): Program.Main, кнопки главного окна и окна GPRS, как их
    // соединяет программа (DevManager, GprsManager), с заменителем сервера stubs/ZenGprs.
    public class GprsTests : IDisposable
    {
        static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Climbs four directories from the test output folder to the stub's build output, so the
        /// stub project must be built before these tests run.
        /// </summary>
        static readonly string Stub = Path.GetFullPath(Path.Combine(Dir, "../../../../stubs/ZenGprs/bin/Debug/net48/ZenGprs.exe"));
        const string Pass = "abcd1234";
        /// <summary>
        /// A fresh directory per test instance, so the dump files of parallel or repeated runs
        /// never collide; Dispose deletes it recursively.
        /// </summary>
        readonly string tmp = Path.Combine(Path.GetTempPath(), "zeng-" + Guid.NewGuid().ToString("N"));
        readonly string dumpFile;
        /// <summary>
        /// The 256 bytes the stub serves as the device dump; read tests compare Dumps.BufferDump's
        /// first 256 bytes against it.
        /// </summary>
        readonly byte[] dump = new byte[256];
        /// <summary>
        /// port serves the first server protocol, port2 the v2 one; both are passed to the stub as
        /// "port,port2".
        /// </summary>
        readonly int port, port2;
        readonly StringBuilder serverLog = new StringBuilder();
        Process server;
        /// <summary>
        /// Texts of the windows shown during the last Run, as returned by ZenApp.Run; assertions
        /// after Run search it.
        /// </summary>
        List<string> shown = new List<string>();

        public GprsTests()
        {
            Directory.CreateDirectory(tmp);
            // Binding to port 0 lets the OS choose two free loopback ports; the listeners are
            // stopped at once so the stub can bind the same numbers.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0), l2 = new TcpListener(IPAddress.Loopback, 0);
            l.Start(); l2.Start();
            port = ((IPEndPoint)l.LocalEndpoint).Port;
            port2 = ((IPEndPoint)l2.LocalEndpoint).Port;
            l.Stop(); l2.Stop();
            // дамп прибора у заменителя: версия, номер объекта, задержка 42
            Encoding.ASCII.GetBytes("N1025.05").CopyTo(dump, 0);
            // Bytes 11 and 12 carry 0x12 0x34 and byte 13 the value 42 that the tests later read
            // back as the template field "delay"; the write test expects byte 13 of this file to
            // become 33 and then 55.
            dump[11] = 0x12; dump[12] = 0x34; dump[13] = 42;
            dumpFile = Path.Combine(tmp, "1234.dump");
            File.WriteAllBytes(dumpFile, dump);
        }

        public void Dispose()
        {
            // Static flags below outlive the test instance, so each one is set back here or it
            // would leak into the next test.
            if (server != null && !server.HasExited) server.Kill();
            Program.Gserver_v2 = false;
            Program.DebugUIMode = false;
            Pa3.G2_enabled = false;
            Settings.Default.Reset();
            Directory.Delete(tmp, true);
        }

        /// <summary>
        /// Starts the stub under mono and blocks until its first stdout line, taking that line as
        /// the sign that it listens; fails after 10 seconds.
        /// </summary>
        void Server(params string[] args)
        {
            var si = new ProcessStartInfo("mono", "\"" + Stub + "\" " + port + "," + port2 + " " + string.Join(" ", args))
            { UseShellExecute = false, RedirectStandardOutput = true };
            server = Process.Start(si);
            var started = new ManualResetEvent(false);
            // The handler runs on a thread-pool thread, so serverLog is locked here and in
            // ServerLog; every line, including the final null at exit, sets the event.
            server.OutputDataReceived += (s, e) => { lock (serverLog) serverLog.AppendLine(e.Data); started.Set(); };
            server.BeginOutputReadLine();
            Assert.True(started.WaitOne(10000));
        }

        string ServerLog() { lock (serverLog) return serverLog.ToString(); }

        /// <summary>
        /// Defaults for Run: loopback with the right password. A test may change them before Run to
        /// start from a wrong or empty entry.
        /// </summary>
        string gserv = "127.0.0.1", gpass = Pass;

        // Program.Main(args) (ZenApp.Run); в act сначала настройки сервера на этой машине, как их сохраняет окно сервера
        void Run(Action<MainForm> act, Func<Form, bool> handler, params string[] args)
        {
            // сокет GprsManager общий для запусков: его события подписывает каждый GprsManager.Init
            object socket = typeof(GprsManager).GetField("socket", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Every delegate field of the shared socket is cleared, so handlers that an earlier
            // run subscribed do not fire again alongside the new ones.
            foreach (FieldInfo fi in typeof(AsyncSocket).GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
                if (typeof(Delegate).IsAssignableFrom(fi.FieldType)) fi.SetValue(socket, null);
            shown = ZenApp.Run(f =>
            {
                Settings.Default.Gserv = gserv;
                // Only the loopback address gets the stub's port; any other server address gets
                // "5021", where no stub listens.
                Settings.Default.Gport = gserv == "127.0.0.1" ? port.ToString() : "5021";
                // Settings keep the password wrapped by Sha.WrP; an empty gpass is stored the same
                // way.
                Settings.Default.Gpass = Sha.WrP(gpass);
                Settings.Default.G2_port = port2.ToString();
                // Reloads Pa3 from the settings just written, so the first job already sees this
                // server.
                Pa3.Pa3_Init();
                try { act(f); }
                finally { foreach (Form x in Application.OpenForms.Cast<Form>().Where(x => x != f).ToList()) x.Close(); }
            }, x =>
            {
                // The test's handler is asked first; only dialogs it declines fall through to the
                // default answer.
                if (handler != null && handler(x)) return true;
                // "сохранить изменения?" перед чтением: читать без сохранения
                if (Ui.Text(x).Contains(W(Lang.Warn2014).TrimEnd('?'))) { x.DialogResult = DialogResult.No; return true; }
                return false;
            }, args);
        }

        static Button Button(Control c, string text)
        {
            // Matches the exact caption; First throws if no such button exists, which fails the
            // test.
            return c.Controls.OfType<Button>().First(b => b.Text == text);
        }

        // кнопка главного окна; ждет конца сеанса DevManager и его сообщений
        static void Click(MainForm f, string name)
        {
            // The handler is private, so it is invoked by reflection with the form as sender; the
            // session itself runs asynchronously and is awaited through DevManager.Busy, up to 90
            // seconds.
            typeof(MainForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { f, EventArgs.Empty });
            Assert.True(Ui.Wait(() => !DevManager.Busy, 90000));
            // The condition never holds, so this always spends the full 400 ms, leaving time for
            // the messages posted at the end of the session.
            Ui.Wait(() => false, 400);
        }

        static string Log()
        {
            // Returns an empty string when no session log window is open, so assertions on it fail
            // with a readable value instead of a null error.
            LOGgprs l = Application.OpenForms.OfType<LOGgprs>().FirstOrDefault();
            return l == null ? "" : Ui.Text(l);
        }

        /// <summary>
        /// Lang messages are string arrays; these tests run with --ru and compare against element
        /// 1.
        /// </summary>
        static string W(string[] m) { return m[1]; }

        // набор с клавиатуры (WM_CHAR), как у пользователя: MaxLength действует
        static void Keys(TextBox t, string s)
        {
            foreach (char ch in s)
                typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(t, new object[] { Message.Create(t.Handle, 0x0102, (IntPtr)ch, IntPtr.Zero) });
        }

        [Fact]
        public void ServerDialog_ChecksEntry_ThenSessionsListed()
        {
            Server("--pass", Pass, "--obj", "1234", "--obj", "5678");
            // Starts from an address and password the stub does not know, so the first dialog pass
            // must not change the saved server.
            gserv = "127.0.0.2";
            gpass = "";
            int step = 0;
            bool pending = false;
            Run(f =>
            {
                Click(f, "buttonSetGprs_Click");
                // After the first opening the entries were refused, so the server is still the
                // starting address.
                Assert.Equal("127.0.0.2", Pa3.G1_server);
                Click(f, "buttonSetGprs_Click");
                Assert.Equal("127.0.0.1", Pa3.G1_server);
                // The saved password is decoded with Sha.GetP to show that the third entry was
                // stored.
                Assert.Equal(Pass, Sha.GetP(Settings.Default.Gpass));
                Click(f, "buttonRemConnect_Click");
                Assert.Contains("1234", Log());
                Assert.Contains("5678", Log());
                // The stub has two objects, and the log line Warn7004 is followed by that count.
                Assert.Contains(W(Lang.Warn7004) + "2", Log());
            }, x =>
            {
                if (!(x is GprsServer)) return false;
                // pending is true while a queued Save click has not run yet, and a set
                // DialogResult means the dialog is closing; both times the dialog is left alone so
                // one entry is filled once.
                if (pending || x.DialogResult != DialogResult.None) return true;
                // 1: пароль короче 8 знаков - предупреждение; 2: короткие адрес и порт не сохраняются;
                // 3 (второе открытие): верные адрес, порт и пароль
                string[][] entry = { new[] { "127.0.0.1", port.ToString(), "abc" }, new[] { "h", "1", Pass }, new[] { "127.0.0.1", port.ToString(), Pass } };
                // step only grows, so the three entries are used in order across both dialog
                // openings; a fourth call would throw IndexOutOfRange.
                string[] v = entry[step++];
                ZenApp.Field<TextBox>(x, "tbGserv").Text = v[0];
                ZenApp.Field<TextBox>(x, "tbGport").Text = v[1];
                ZenApp.Field<TextBox>(x, "tbGpass").Text = v[2];
                pending = true;
                // The click is posted with BeginInvoke so that it runs after the handler returns,
                // once the dialog is in its own message loop.
                x.BeginInvoke(new MethodInvoker(() => { ZenApp.Field<Button>(x, "btnSave").PerformClick(); pending = false; }));
                return true;
            }, "--ru");
            // The short-password entry of step 1 must have shown Warn1001.
            Assert.Contains(shown, s => s.Contains(W(Lang.Warn1001)));
        }

        [Fact]
        public void RemoteRead_ShowsStandInDumpAndLogsExchange()
        {
            // closing limits the handler to the dialog raised by f.Close; all others fall to Run's
            // default.
            bool closing = false;
            Server("--pass", Pass, "--obj", "1234", "--dump", dumpFile);
            Run(f =>
            {
                f.tboxNumObj.Text = "1234";
                Click(f, "buttonRemRead_Click");
                // The application's buffer may be longer than the dump, so only its first 256
                // bytes are compared.
                Assert.Equal(dump, Dumps.BufferDump.Take(256));
                Assert.Equal(42, DataManager.templateController.Names["delay"].Value);
                // журнал сеанса: заголовок, запросы, прочитанный блок, конец сеанса
                string log = Log();
                Assert.Contains(W(Lang.Warn7015), log);
                Assert.Contains("block 0 read", log);
                Assert.Contains(W(Lang.Warn7016).Trim(), log);
                Assert.Contains("OK", log);
                // закрытие, отмененное при несохраненных данных ("Отмена"), оставляет окну его события
                ZenApp.Type("delay", "5");
                closing = true;
                f.Close();
                closing = false;
                Assert.True(f.Visible);
                // Clears the changed mark so the next read does not ask to save; the repeated read
                // then proves the main window's handlers still run after the cancelled close.
                DataManager.templateController.ClrChanged();
                Click(f, "buttonRemRead_Click");
                Assert.Equal(42, DataManager.templateController.Names["delay"].Value);
            }, x =>
            {
                if (!closing) return false;
                x.DialogResult = DialogResult.Cancel;
                x.Close();
                return true;
            }, "--ru");
        }

        [Fact]
        public void RemoteRead_RefusalsGiveTheCodesMessages()
        {
            // Four cases: 1111 is armed, 2222 is a slave, 1234 has the dump and service code 4321,
            // and 4444 is not registered at all.
            Server("--pass", Pass, "--obj", "1111", "--armed", "1", "--obj", "2222", "--slave",
                   "--obj", "1234", "--dump", dumpFile, "--code", "4321");
            Run(f =>
            {
                // Sets the object number and the service-code field, then runs one remote read and
                // waits for it to end.
                Action<string, string> read = (nobj, code) =>
                {
                    f.tboxNumObj.Text = nobj;
                    ZenApp.Field<TextBox>(f, "tbServCode2").Text = code;
                    Click(f, "buttonRemRead_Click");
                };
                read("4444", "");
                read("1111", "");
                read("2222", "");
                // A wrong password with the right server; restored straight after, before the
                // service-code case.
                Settings.Default.Gpass = Sha.WrP("wrongpas");
                read("1111", "");
                Settings.Default.Gpass = Sha.WrP(Pass);
                // Makes the template require a service code, so the read with 9999 stops with
                // ProgResult.ServiceCode and the one with 4321 gets the dump.
                DataManager.templateController.Info.ServiceCode = true;
                read("1234", "9999");
                Assert.Equal(ProgResult.ServiceCode, DataManager.progResult);
                read("1234", "4321");
                Assert.Equal(dump, Dumps.BufferDump.Take(256));
                // запись в прибор на охране: отказ чтения останавливает запись до передачи блоков
                DataManager.templateController.Info.ServiceCode = false;
                f.tboxNumObj.Text = "1111";
                Click(f, "buttonRemWrite_Click");
            }, x =>
            {
                if (!(x is GwritePart)) return false;
                x.DialogResult = DialogResult.No;
                return true;
            }, "--ru");
            // One message per refusal, in call order: unknown object, armed, slave, wrong
            // password, wrong code, then armed again for the write.
            string[] expected = { W(Lang.Warn7008), W(Lang.Warn7009), W(Lang.Warn7027), W(Lang.Warn7023), W(Lang.Warn7010), W(Lang.Warn7009) };
            // Keeps only shown texts that contain one of the expected messages, maps each to the
            // first one it contains, and compares the whole sequence, so order and count both
            // matter.
            Assert.Equal(expected, shown.Where(s => expected.Any(e => s.Contains(e))).Select(s => expected.First(e => s.Contains(e))));
            // u2x is the block-write command, so its absence shows that the write to the armed
            // object stopped before any block was sent.
            Assert.DoesNotContain("u2x", ServerLog());
        }

        [Fact]
        public void RemoteWrite_PartialAndWhole_StandInHoldsTheNewDump()
        {
            Server("--pass", Pass, "--obj", "1234", "--dump", dumpFile);
            // The answer to the GwritePart question; Yes is used for the first write and No for
            // the second.
            var choice = DialogResult.Yes;
            Run(f =>
            {
                f.tboxNumObj.Text = "1234";
                Click(f, "buttonRemRead_Click");
                DataManager.templateController.Names["delay"].ValueAndControl = 33;
                Click(f, "buttonRemWrite_Click");
                // Byte 13 is where the dump keeps "delay", so the stub's file shows the new value.
                Assert.Equal(33, File.ReadAllBytes(dumpFile)[13]);
                Assert.Equal(Dumps.BufferDump.Take(256), File.ReadAllBytes(dumpFile));
                Assert.Contains("u1x=1", ServerLog());       // только измененные блоки и команда конца
                choice = DialogResult.No;
                DataManager.templateController.Names["delay"].ValueAndControl = 55;
                // Counts end commands before the second write; an unchanged count afterwards shows
                // that No wrote every block without the end command.
                int ends = Regex(ServerLog(), "u1x=");
                Click(f, "buttonRemWrite_Click");
                Assert.Equal(55, File.ReadAllBytes(dumpFile)[13]);
                Assert.Equal(ends, Regex(ServerLog(), "u1x="));  // все блоки, без команды конца
            }, x =>
            {
                if (!(x is GwritePart)) return false;
                x.DialogResult = choice;
                return true;
            }, "--ru");
            // Warn7025 is expected once for each of the two writes.
            Assert.Equal(2, shown.Count(s => s.Contains(W(Lang.Warn7025))));
        }

        /// <summary>
        /// Counts non-overlapping occurrences of a plain substring by splitting on it: "a u1x= b
        /// u1x=" splits into 3 parts, giving 2.
        /// </summary>
        static int Regex(string s, string what)
        {
            return s.Split(new[] { what }, StringSplitOptions.None).Length - 1;
        }

        [Fact]
        public void DeviceInfo_AndControlWindow_CommandsReachTheDevice()
        {
            Server("--pass", Pass, "--obj", "1234", "--dump", dumpFile, "--version", "1025v05.01.23");
            Run(f =>
            {
                f.tboxNumObj.Text = "1234";
                Click(f, "buttonDevInfo_Click");
                // The stub's version "1025v05.01.23" comes back with a leading space and the 'v'
                // replaced by a space.
                Assert.Equal(" 1025 05.01.23", GprsManager.NameDevice);

                Click(f, "buttonCmdControl_Click");
                FormGCtrl c = Application.OpenForms.OfType<FormGCtrl>().Single();
                // Selects a command in the control window, presses its send button, waits up to 30
                // seconds for the session and a short pause, then returns the result label's text.
                Func<DevManager.Gctrl, string> send = g =>
                {
                    ZenApp.Field<ComboBox>(c, "cmd").SelectedItem = g;
                    Button(c, "Отправить").PerformClick();
                    Assert.True(Ui.Wait(() => !DevManager.Busy, 30000));
                    Ui.Wait(() => false, 300);
                    return ZenApp.Field<Label>(c, "result").Text;
                };
                ZenApp.Type(ZenApp.Field<NumericUpDown>(c, "part"), "2");       // набор, как у пользователя
                ZenApp.Type(ZenApp.Field<NumericUpDown>(c, "output"), "3");
                ZenApp.Field<TextBox>(c, "phone").Text = "+70001112233";
                ZenApp.Field<TextBox>(c, "address").Text = "10.0.0.1:5021";
                // Warn7022 is the window's answer to a command that returns no status text.
                Assert.Equal(W(Lang.Warn7022), send(DevManager.Gctrl.Arm));
                // Arming used part 2, so the status reports that part; after disarming the armed
                // line is empty and the switched output 3 appears.
                Assert.Contains("armed: 2\r\n", send(DevManager.Gctrl.ReqStat));
                send(DevManager.Gctrl.Disarm);
                send(DevManager.Gctrl.TurnOut);
                Assert.Contains("armed:\r\nout: 3\r\n", send(DevManager.Gctrl.ReqStat));
                send(DevManager.Gctrl.ReqSms);
                send(DevManager.Gctrl.Slave);
                string st = send(DevManager.Gctrl.ReqStat);
                Label r = ZenApp.Field<Label>(c, "result");     // ответ виден целиком
                // Measured with word wrap at the label's width; the text must fit the label's
                // height, and on failure the status is shown as the message.
                Assert.True(TextRenderer.MeasureText(st, r.Font, new System.Drawing.Size(r.Width, 0), TextFormatFlags.WordBreak).Height <= r.Height, st);
                Assert.Contains("sms: +70001112233", st);
                Assert.Contains("server: 10.0.0.1:5021", st);
                Assert.Equal(W(Lang.Warn7022), send(DevManager.Gctrl.Reload));
            }, null, "--ru");
            // тип прибора из ответа: шаблон уже выбран, окно с состоянием прибора
            Assert.Contains(shown, s => s.Contains("1025v05.01.23\r\narmed:"));
        }

        [Fact]
        public void RemoteEvents_ReadAndClear_AndTmKey()
        {
            // The stub serves 20 events and a TM key; the handler confirms the Warn2016 question
            // with OK.
            Server("--pass", Pass, "--obj", "1234", "--dump", dumpFile, "--events", "20", "--tm", "0123456789ABCDEF");
            Run(f =>
            {
                f.tboxNumObj.Text = "1234";
                Click(f, "buttonEventsRemoteRead_Click");
                Assert.Equal(20, GprsManager.number_of_events);
                Assert.Contains("no=20", GprsManager.strEvents);
                // Counts the lines of the event text that contain a colon, one per event,
                // expecting all 20.
                Assert.Equal(20, GprsManager.strEvents.Split('\n').Count(l => l.Contains(':')));
                Click(f, "buttonEventsRemoteClear_Click");
                Click(f, "buttonEventsRemoteRead_Click");
                // After the clear, the second read leaves the session log open; its OK button
                // closes it before the TM key session.
                Button(Application.OpenForms.OfType<LOGgprs>().Single(), "OK").PerformClick();
                Assert.True(DataManager.templateController.Info.RemoteProgTm);     // кнопка "TM ключ" у NV 1025
                Click(f, "btnTmGprs_Click");
                Assert.Contains("0123456789ABCDEF", Log());
                // сеанс ключа ТМ не поднимает EndEvent: окно журнала после него закрывается своей кнопкой
                LOGgprs w = Application.OpenForms.OfType<LOGgprs>().Single();
                Button(w, "Cancel").PerformClick();
                Assert.True(w.IsDisposed);
            }, x =>
            {
                if (!Ui.Text(x).Contains(W(Lang.Warn2016))) return false;
                x.DialogResult = DialogResult.OK;
                return true;
            }, "--ru");
            // Expects Warn7029 among the messages shown during the run.
            Assert.Contains(shown, s => s.Contains(W(Lang.Warn7029)));
        }

        [Fact]
        public void G2_SignUpLoginChangeAndResetPassword_ThenRead()
        {
            // No --pass: this stub is driven through the v2 server, and gpass is emptied so the
            // first server password plays no part.
            Server("--obj", "1234", "--dump", dumpFile);
            gpass = "";
            // Each time a dialog opens, the next queued step is run on it; Click calls are placed
            // after enqueuing the steps their dialogs need.
            var steps = new Queue<Func<Form, bool>>();
            Run(f =>
            {
                Assert.True(Pa3.IsG2Visible());
                Assert.Equal(port2.ToString(), Pa3.G2_port);
                // регистрация
                steps.Enqueue(x => { Button(x, "Регистрация").PerformClick(); return true; });
                steps.Enqueue(x =>
                {
                    TextBox[] t = x.Controls.OfType<TextBox>().ToArray();
                    t[0].Text = "alice"; t[1].Text = "a@x";
                    // The window takes only eight characters of the nine typed, so the stored
                    // password is the first eight; the change step below gives that shorter form
                    // as the old password.
                    Keys(t[2], "alice1234");        // пароль длиннее 8 знаков окно не берет
                    Button(x, "OK").PerformClick();
                    return true;
                });
                Click(f, "buttonSetGprs_Click");
                // вход через сервер v2 (другой порт: первое задание после смены сервера получает свой ответ)
                steps.Enqueue(x =>
                {
                    ZenApp.Field<CheckBox>(x, "enabled").Checked = true;
                    Button(x, "OK").PerformClick();
                    return true;
                });
                Click(f, "buttonSetGprs_Click");
                Assert.True(Pa3.IsG2Enabled());
                Click(f, "buttonRemConnect_Click");
                // One object on the stub, so the count after Warn7004 is 1.
                Assert.Contains(W(Lang.Warn7004) + "1", Log());
                // смена пароля
                steps.Enqueue(x => { Button(x, "Пароль...").PerformClick(); return true; });
                steps.Enqueue(x =>
                {
                    ZenApp.Field<TextBox>(x, "tbPassOld").Text = "alice123";
                    ZenApp.Field<TextBox>(x, "tbPassNew").Text = "alice999";
                    ZenApp.Field<Button>(x, "btnChangePass").PerformClick();
                    return true;
                });
                Click(f, "buttonSetGprs_Click");
                // чтение через сервер v2 с новым паролем
                f.tboxNumObj.Text = "1234";
                Click(f, "buttonRemRead_Click");
                Assert.Equal(dump, Dumps.BufferDump.Take(256));
                // сброс пароля
                steps.Enqueue(x => { Button(x, "Пароль...").PerformClick(); return true; });
                steps.Enqueue(x => { ZenApp.Field<Button>(x, "btnPassRes").PerformClick(); return true; });
                Click(f, "buttonSetGprs_Click");
            }, x =>
            {
                // Message boxes and dialogs with no queued step fall through to Run's default
                // answer.
                if (x.GetType().Name.StartsWith("MessageBox") || steps.Count == 0) return false;
                // A set DialogResult means the dialog is already closing, so it is not given a
                // step.
                return x.DialogResult != DialogResult.None || steps.Dequeue()(x);
            },
               "--ru", "--g2", "--debug-ui");
            Assert.Contains(shown, s => s.Contains(W(Lang.Warn7105)));
            Assert.Contains(shown, s => s.Contains(W(Lang.Warn7109)));
            Assert.Contains(shown, s => s.Contains(W(Lang.Warn7111)));
            // The stub logs the mail it would send for the password reset to the registered user.
            Assert.Contains("mail to alice", ServerLog());
        }

        // Правила, на которых стоят задания: кадры DevCmd, CRC16 блоков, разбор ответов

        static string[] Header(byte[] b, int n, int fields, out int pos)
        {
            // Reads the frame as ASCII and walks past the first fields commas; pos ends on the
            // byte after the last of them, where the payload starts.
            string s = Encoding.ASCII.GetString(b, 0, n);
            pos = 0;
            for (int k = 0; k < fields; k++) pos = s.IndexOf(',', pos) + 1;
            // Returns the header fields without that last comma, e.g. four fields for
            // "procmd,<salt+hash>,1234,<length>,".
            return s.Substring(0, pos - 1).Split(',');
        }

        static string Sha1(string s)
        {
            // Lower-case hex of SHA-1 over the UTF-8 bytes, the form the frames carry after their
            // 8-character salt.
            using (SHA1 sha = SHA1.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(s)).Select(x => x.ToString("x2")));
        }

        [Fact]
        public void DevCmd_FramesCarryHeaderPasswordHashBlockAndCrc16()
        {
            // CRC16 (0x8408, начальное 0xFFFF): одна и та же в DevCmd и str
            byte[] nine = Encoding.ASCII.GetBytes("123456789");
            Assert.Equal(0x6F91, DevCmd.Crc16(nine, 0, 9));
            Assert.Equal(0x6F91, str.GetCrc16(nine, 0, 9));

            Settings.Default.Gpass = Sha.WrP(Pass);
            byte[] src = new byte[512];
            // Distinct values per byte, so taking the wrong half of the source would fail the
            // block comparison.
            for (int i = 0; i < 512; i++) src[i] = (byte)(i * 7);
            byte[] dst = new byte[1024];
            // Writes block 1 of 256 bytes, so the payload must be the second half of src.
            int n = DevCmd.WritePro("1234", 1, 256, src, ref dst);
            int pos;
            string[] h = Header(dst, n, 4, out pos);
            Assert.Equal("procmd", h[0]);
            // The second field is an 8-character salt followed by SHA-1 of the password plus that
            // salt.
            Assert.Equal(Sha1(Pass + h[1].Substring(0, 8)), h[1].Substring(8));
            Assert.Equal("1234", h[2]);
            // The length field counts every byte after the header.
            Assert.Equal(n - pos, int.Parse(h[3]));
            // 264 is the inner length: "u2x=1," (6) + 256 data bytes + 2 CRC bytes.
            string body = "26NV1234:264,u2x=1,";
            Assert.Equal(body, Encoding.ASCII.GetString(dst, pos, body.Length));
            Assert.Equal(src.Skip(256).Take(256), dst.Skip(pos + body.Length).Take(256));
            ushort crc = DevCmd.Crc16(src, 256, 256);
            // The CRC of the source block follows the data, high byte first.
            Assert.Equal(new[] { (byte)(crc >> 8), (byte)crc }, dst.Skip(n - 2).Take(2));

            n = DevCmd.WriteProEnd("1234", 3, 0xBEEF, ref dst);
            Header(dst, n, 4, out pos);
            // The inner length 8 is "u1x=3," (6) plus the 2-byte CRC; Latin-1 maps each byte to
            // one char, so 0xBE 0xEF read back unchanged.
            Assert.Equal("26NV1234:8,u1x=3,\xBE\xEF", Encoding.GetEncoding(28591).GetString(dst, pos, n - pos));
            n = DevCmd.ReadPro0("1234", 0, ref dst);
            Header(dst, n, 4, out pos);
            Assert.Equal("26NV1234:6,u1r=0,", Encoding.ASCII.GetString(dst, pos, n - pos));
            string code = DataManager.GetSrvCode();
            DataManager.SaveSrvCode("4321");                    // длина - у кода сервиса (8 знаков хеша), не у номера блока
            n = DevCmd.ReadProC("1234", 0, ref dst);
            Header(dst, n, 4, out pos);
            // 13 is "u4r=" (4) + the 8-character hash + the comma.
            Assert.Equal("26NV1234:13,u4r=" + Sha.sha8("4321") + ",", Encoding.ASCII.GetString(dst, pos, n - pos));
            // The extra "512," raises the inner length to 17.
            n = DevCmd.ReadProC1("1234", 0, 512, ref dst);
            Header(dst, n, 4, out pos);
            Assert.Equal("26NV1234:17,u4r=" + Sha.sha8("4321") + ",512,", Encoding.ASCII.GetString(dst, pos, n - pos));
            // Puts the saved service code back, as it persists between tests.
            DataManager.SaveSrvCode(code);

            // через сервер v2: заголовок с логином и хешем пароля v2
            Pa3.G2_enabled = true;
            Pa3.G2_login = "bob";
            Pa3.G2_pass = "bobpass1";
            try
            {
                n = DevCmd.ReadPro2("1234", 0, ref dst);
                // The v2 header has six fields: command, "c", login, salted hash of the v2
                // password, object and length.
                h = Header(dst, n, 6, out pos);
                Assert.Equal(new[] { "prosend", "c", "bob" }, h.Take(3));
                Assert.Equal(Sha1("bobpass1" + h[3].Substring(0, 8)), h[3].Substring(8));
                Assert.Equal("26NV1234:6,u3r=0,", Encoding.ASCII.GetString(dst, pos, n - pos));
                n = FormStringCommands.FillStrReqStatus("1234", ref dst);
                Assert.StartsWith("prosend,c,bob,", Encoding.ASCII.GetString(dst, 0, n));
                // Here the length 20 is the whole payload: "25NV1234:" (9) + "reqstatus=0" (11).
                Assert.EndsWith(",1234,20,25NV1234:reqstatus=0", Encoding.ASCII.GetString(dst, 0, n));
            }
            finally
            {
                // The v2 flag is static, so it is cleared even if an assertion above fails.
                Pa3.G2_enabled = false;
            }
        }

        [Fact]
        public void StatusAnswer_FullStatusAndDeviceName_AndTheirRejections()
        {
            // The leading number is the status length: 16 characters after the comma,
            // "1025v05.01.23" (13) + "\r\n" (2) + "x" (1); the rest is cut off.
            Assert.Equal("1025v05.01.23\r\nx", FormStringCommands.GetFullStat("16,1025v05.01.23\r\nxyz"));
            Assert.Equal("", FormStringCommands.GetFullStat("1025v05.01.23"));         // нет длины
            Assert.Equal("", FormStringCommands.GetFullStat("123456,1025v05.01.23"));   // длина не в начале
            Assert.Equal("", FormStringCommands.GetFullStat("9,1025v05.0"));            // короче 10
            // The version must be a whole line ending in "\r\n"; it may follow other lines, and a
            // model of five digits is accepted too.
            Assert.Equal(" 1025 05.01.23", FormStringCommands.GetNameDevice("1025v05.01.23\r\nready"));
            Assert.Equal(" 10255 05.01.23", FormStringCommands.GetNameDevice("10255v05.01.23\r\n"));
            Assert.Equal(" 1025 05.01.23", FormStringCommands.GetNameDevice("status line\r\n1025v05.01.23\r\n"));
            Assert.Equal("", FormStringCommands.GetNameDevice("1025v05.01.23 no line end"));
            Assert.Equal("", FormStringCommands.GetNameDevice("1025-05.01.23\r\nnot a version\r\n"));
        }

        [Fact]
        public void StreamParse_PlacesBlocksAndListsMissingOrBadOnes()
        {
            DevManager.numObj = "1234";
            GprsManager.CheckDisconnect();
            // Sets the geometry by hand: four 256-byte blocks, each answer 270 bytes =
            // "ans1234:OK" (10) + 2-byte block number + 256 data + 2 CRC.
            GprsManager.sizeblock = 256;
            GprsManager.maxblock = 4;
            GprsManager.sizeReadOne = 270;
            var stream = new List<byte>();
            foreach (int b in new[] { 0, 2, 3 })
            {
                // Each block starts with its own number, so the first byte of a placed block shows
                // where it landed.
                byte[] blk = Enumerable.Range(0, 256).Select(i => (byte)(b + i)).ToArray();
                ushort crc = str.GetCrc16(blk, 0, 256);
                if (b == 3) crc++;                                   // блок 3 с ошибкой CRC
                stream.AddRange(Encoding.ASCII.GetBytes("ans1234:OK"));
                // Block number, high byte first.
                stream.Add(0); stream.Add((byte)b);
                stream.AddRange(blk);
                stream.Add((byte)(crc >> 8)); stream.Add((byte)crc);
            }
            byte[] dst = new byte[1024];
            int[] absent = new int[4];
            int n = 0;
            Assert.True(new DumpParse().FormDumpBytes(stream.ToArray(), stream.Count, ref dst, ref absent, ref n));
            // Block 1 was never sent and block 3 failed its CRC; n is set to the number of entries
            // in absent.
            Assert.Equal(new[] { 1, 3 }, absent.Take(n));
            // Block 2 is placed at offset 2 × 256, and the slot of the rejected block 3 stays
            // zero.
            Assert.Equal(2, dst[512]);
            Assert.Equal(0, dst[768]);
        }
    }
}
