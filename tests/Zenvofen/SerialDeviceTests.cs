/*
 * Drives serial-port jobs of the application against a device on /dev/ttyUSB9, which is a socat
 * pty link. Either the stub device process serves the test's dump and events files, or StartPeer
 * lets a test thread give hand-made answers. Each test writes those files, starts one device, runs
 * Program.Main through ZenApp.Run, and then checks DataManager state, the windows shown, and the
 * files the device changed. The port is shared by the whole machine, so a file lock held from the
 * constructor to Dispose keeps instances apart, and Settings are reset at both ends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Tests.Common;
using Xunit;
using Zenvofen.SelvaTec;
using Settings = Zenvofen.SelvaTec.Properties.Settings;

namespace Tests.Zenvofen
{
    // Работа Zenvofen.SelvaTec с прибором по последовательному порту, через обработчики главного
    // окна, DataManager/DumpManager и драйверы прибора, с заменителем прибора stubs/ZenDevice на /dev/ttyUSB9.
    public class SerialDeviceTests : IDisposable
    {
        const string Port = "/dev/ttyUSB9";
        static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        readonly string tmp = Path.Combine(Path.GetTempPath(), "zen-serial-" + Guid.NewGuid().ToString("N"));
        Process socat;
        List<string> shown = new List<string>();

        // /dev/ttyUSB9 один на машину: прогоны тестов из разных копий репозитория ждут друг друга
        [DllImport("libc")]
        static extern int flock(int fd, int operation);
        readonly FileStream portLock = new FileStream(Path.Combine(Path.GetTempPath(), "zen-ttyUSB9.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);

        public SerialDeviceTests()
        {
            // Operation 2 is LOCK_EX, so the constructor blocks until no other holder of the lock
            // file remains; closing portLock in Dispose releases it.
            flock((int)portLock.SafeFileHandle.DangerousGetHandle(), 2);
            Directory.CreateDirectory(tmp);
            Settings.Default.Reset();
        }

        public void Dispose()
        {
            StopDevice();
            Settings.Default.Reset();
            Directory.Delete(tmp, true);
            portLock.Dispose();
        }

        /// <summary>
        /// Files the stub device reads and changes in place; tests check them after writes and
        /// clears.
        /// </summary>
        string DumpFile { get { return Path.Combine(tmp, "dump.bin"); } }
        string EventsFile { get { return Path.Combine(tmp, "events.bin"); } }

        // Заменитель прибора на Port (args == null: порт без прибора).
        void StartDevice(string args)
        {
            string exe = Path.GetFullPath(Path.Combine(Dir, "../../../../stubs/ZenDevice/bin/Debug/net48/ZenDevice.exe"));
            string script = Path.Combine(tmp, "device.sh");
            // socat's EXEC runs the command through a script written here, so the path and
            // argument quoting go through sh.
            File.WriteAllText(script, "exec mono " + exe + " --dump " + DumpFile + " --events " + EventsFile + " " + args + "\n");
            // With null args the far end is a bare pty, so the port exists but nothing ever
            // answers.
            string peer = args == null ? "pty,raw,echo=0" : "EXEC:\"sh " + script + "\"";
            var psi = new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + Port + " " + peer) { UseShellExecute = false, RedirectStandardError = true };
            socat = Process.Start(psi);
            socat.BeginErrorReadLine();
            // Waits until socat has made the link, then 300 ms more before the application may
            // open it.
            Assert.True(Ui.Wait(() => File.Exists(Port)), "no " + Port);
            Thread.Sleep(300);
        }

        // Прибор, за который отвечает сам тест: ответы, которых заменитель не дает (неверная сумма, CRC, сбой блока).
        // reply получает команду до "\r" (и для progXX - блок с суммой), возвращает ответ или null.
        void StartPeer(Func<string, byte[], byte[]> reply)
        {
            string peer = Path.Combine(tmp, "peer");
            // Two linked ptys: the application opens Port, and the test thread reads and writes
            // the peer path.
            var psi = new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + Port + " pty,raw,echo=0,link=" + peer) { UseShellExecute = false, RedirectStandardError = true };
            socat = Process.Start(psi);
            socat.BeginErrorReadLine();
            Assert.True(Ui.Wait(() => File.Exists(Port) && File.Exists(peer)), "no " + Port);
            var t = new Thread(() =>
            {
                try
                {
                    // Separate read and write streams on the same pty, with 1-byte buffers so
                    // reads do not wait to fill a larger buffer.
                    using (var io = new FileStream(peer, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1))
                    using (var output = new FileStream(peer, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1))
                    {
                        var line = new StringBuilder();
                        int c;
                        while ((c = io.ReadByte()) >= 0)
                        {
                            // Bytes are collected until '\r', which ends one command; the '\r' is
                            // not part of cmd.
                            if (c != '\r') { line.Append((char)c); continue; }
                            string cmd = line.ToString();
                            line.Clear();
                            byte[] block = new byte[130];
                            if (cmd.StartsWith("prog"))
                                for (int n = 0; n < block.Length; ) n += io.Read(block, n, block.Length - n);
                            byte[] a = reply(cmd, block);
                            if (a != null) { output.Write(a, 0, a.Length); output.Flush(); }
                        }
                    }
                }
                catch (Exception) { }
            });
            t.IsBackground = true;
            t.Start();
            Thread.Sleep(300);
        }

        static byte[] Bytes(params object[] parts)
        {
            var b = new List<byte>();
            // Byte arrays are copied as they are, and any other part must be a string and is taken
            // as ASCII.
            foreach (object p in parts) b.AddRange(p as byte[] ?? Encoding.ASCII.GetBytes((string)p));
            return b.ToArray();
        }

        static byte[] Sum(byte[] block)
        {
            // The byte total, high byte first: a block whose only nonzero byte is 42 gives {0,
            // 42}.
            int sum = block.Sum(x => (int)x);
            return new byte[] { (byte)(sum >> 8), (byte)sum };
        }

        void StopDevice()
        {
            if (socat == null) return;
            // Sends socat a kill signal and waits for it to exit, then for the link to disappear
            // so the next device can create it.
            Process.Start("kill", socat.Id.ToString()).WaitForExit();
            socat.WaitForExit(3000);
            socat = null;
            Ui.Wait(() => !File.Exists(Port), 2000);
        }

        static byte[] Dump(int blocks, params int[] byteValues)
        {
            byte[] d = new byte[blocks * 128];
            // Arguments after blocks are offset/value pairs; Dump(2, 13, 42) gives 256 bytes with
            // byte 13 set to 42, and an odd trailing value is ignored.
            for (int i = 0; i + 1 < byteValues.Length; i += 2) d[byteValues[i]] = (byte)byteValues[i + 1];
            return d;
        }

        // Program.Main как из командной строки (ZenApp.Run); seen - окна, показанные до сих пор; answer - ответ теста на них
        void Run(Action<MainForm> act)
        {
            ZenApp.Run(f =>
            {
                // seen is cleared at the start of act so that only windows of this run are
                // counted.
                seen.Clear();
                try { act(f); }
                catch (Exception x) { throw new Exception(x.Message + "\n" + ZenApp.Log(), x); }
            }, w => { seen.Add(Ui.Text(w)); return answer != null && answer(w); });
            // A copy, so later Runs that clear seen do not change shown.
            shown = new List<string>(seen);
        }

        List<string> seen = new List<string>();
        Func<Form, bool> answer;

        // выбрать порт заменителя в списке портов программы
        static void ChoosePort(MainForm f)
        {
            // The port list is refreshed by the combo box's MouseDown handler, which is called
            // with null event arguments.
            typeof(MainForm).GetMethod("ComPortChoice_MouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { f, null });
            f.ComPortChoice.SelectedItem = Port;
            Assert.Equal(Port, f.ComPortChoice.SelectedItem);
        }

        // ответ "Нет" на вопрос о сохранении изменений перед новым чтением
        bool NoSave(Form w)
        {
            if (!Ui.Text(w).Contains("Сохранить изменения")) return false;
            w.DialogResult = DialogResult.No;
            w.Close();
            return true;
        }

        static void Wait(Func<bool> done, string what, int ms = 20000)
        {
            Assert.True(Ui.Wait(done, ms), what);
        }

        // Работа 1: выбор порта заменителя и чтение настроек (Upload) - элементы показывают его дамп.
        // Журнал открыт и полон: под Mono его прокрутка ждала событие X, которое забирал поток окна обмена.
        [Fact]
        public void Upload_ControlsShowTheDevicesDump()
        {
            File.WriteAllBytes(DumpFile, Dump(2, 13, 42));
            StartDevice("");
            Run(f =>
            {
                ChoosePort(f);
                ZenApp.Template(f, "NV 1025");
                Program.LogWindow.UserShow();
                for (int i = 0; i < 300; i++)
                    LogManager.LogInfo("{0}", i);
                ZenApp.Click(f, "buttonSerialRead_Click");
                Assert.Equal(DumpState.Loaded, DataManager.dumpState);
                string log = Program.LogWindow.textBox.Text;       // журнал обмена - после прежних строк
                // The first 20 characters of Warn4008 mark the exchange log, which must come after
                // the 300 lines written before the read.
                Assert.True(log.IndexOf(Lang.Warn4008[1].Substring(0, 20)) > log.IndexOf("Info: 299"), ZenApp.Log());
                Assert.Equal(42, ZenApp.F("delay").Value);
                Assert.Contains("42", Ui.Text(f.DataRightPanel));
            });
            Assert.Empty(shown);
        }

        // Работа 2: запись измененных настроек (Download) - заменитель хранит новый дамп.
        [Fact]
        public void Download_DeviceHoldsTheNewDump()
        {
            File.WriteAllBytes(DumpFile, Dump(2, 13, 42));
            StartDevice("");
            Run(f =>
            {
                ChoosePort(f);
                ZenApp.Template(f, "NV 1025");
                ZenApp.Click(f, "buttonSerialRead_Click");
                DataManager.templateController.Names["delay"].ValueAndControl = 77;
                ZenApp.Click(f, "buttonSerialWrite_Click");
            });
            Assert.Empty(shown);
            byte[] d = File.ReadAllBytes(DumpFile);
            Assert.Equal(77, d[13]);
            // The device still holds exactly two 128-byte blocks after the write.
            Assert.Equal(256, d.Length);
        }

        // Прибор другого типа, чем в шаблоне: запись отказана ("не соответствует"), дамп прибора прежний.
        [Fact]
        public void Download_DeviceOfOtherTypeRefused()
        {
            // Unlike the service-code test's dump, byte 45 is 24 instead of 25 and byte 13 is 5;
            // the refused write leaves byte 13 at 5.
            File.WriteAllBytes(DumpFile, Dump(64, 45, 24, 13, 5));
            StartDevice("--code 1234");
            Run(f =>
            {
                ChoosePort(f);
                ZenApp.Template(f, "NV 1000 S");
                ZenApp.Field<TextBox>(f, "tbServCode1").Text = "1234";
                ZenApp.Click(f, "buttonSerialWrite_Click");
            });
            Assert.Contains("не соответствует", string.Join("|", shown));
            Assert.Equal(5, File.ReadAllBytes(DumpFile)[13]);
        }

        // Число блоков прибора не то, что в шаблоне: чтение отказано тем же сообщением.
        [Fact]
        public void Upload_BlockCountMismatchRefused()
        {
            // Three blocks where the template expects two.
            File.WriteAllBytes(DumpFile, Dump(3, 13, 42));
            StartDevice("");
            Run(f =>
            {
                ChoosePort(f);
                ZenApp.Template(f, "NV 1025");
                ZenApp.Click(f, "buttonSerialRead_Click");
                Assert.NotEqual(DumpState.Loaded, DataManager.dumpState);
            });
            Assert.Contains("не соответствует", string.Join("|", shown));
        }

        // Работа 3: имя прибора ("v") - программа показывает его и предлагает шаблон из devcom.xml.
        [Fact]
        public void DeviceName_OffersTheMappedTemplate()
        {
            StartDevice("--name \"1000.01 v3.7\"");
            string question = null;
            // Answers every dialog with Yes and keeps its text, so the question can be checked
            // after the run.
            answer = w =>
            {
                question = Ui.Text(w);
                w.DialogResult = DialogResult.Yes;
                w.Close();
                return true;
            };
            Run(f =>
            {
                ChoosePort(f);
                ZenApp.Template(f, "NV 1025");
                ZenApp.Click(f, "buttonGetDevice_Click");
                Assert.Equal("NV 1000 S", DataManager.CurrentTemplateInfo.Display);
            });
            Assert.Contains("1000.01", question);
            Assert.Contains("v3.7", question);
            Assert.Contains("NV 1000 S", question);
        }

        // Работа 4: прибор с кодом сервиса - чтение и запись с верным кодом из поля кода; неверный код отказан.
        [Fact]
        public void ServiceCode_RightCodeReadsAndWrites_WrongRefused()
        {
            File.WriteAllBytes(DumpFile, Dump(64, 45, 25, 13, 42));
            StartDevice("--code 1234");
            Run(f =>
            {
                ChoosePort(f);
                ZenApp.Template(f, "NV 1000 S");
                TextBox code = ZenApp.Field<TextBox>(f, "tbServCode1");
                code.Text = "1111";
                ZenApp.Click(f, "buttonSerialRead_Click");
                Assert.NotEqual(DumpState.Loaded, DataManager.dumpState);
                // seen is checked inside act because it still holds this run's windows.
                Assert.Contains("Неправильный пароль установщика", string.Join("|", seen));

                code.Text = "1234";
                ZenApp.Click(f, "buttonSerialRead_Click");
                Assert.Equal(DumpState.Loaded, DataManager.dumpState);
                Assert.Equal(42, ZenApp.F("delay").Value);

                seen.Clear();
                DataManager.templateController.Names["delay"].ValueAndControl = 43;
                code.Text = "1111";
                ZenApp.Click(f, "buttonSerialWrite_Click");
                Assert.Contains("Неправильный пароль установщика", string.Join("|", seen));
                // The refused write leaves the device's byte 13 at 42.
                Assert.Equal(42, File.ReadAllBytes(DumpFile)[13]);

                seen.Clear();
                code.Text = "1234";
                ZenApp.Click(f, "buttonSerialWrite_Click");
                Assert.Empty(seen);
            });
            Assert.Equal(43, File.ReadAllBytes(DumpFile)[13]);
        }

        // Работа 5: журнал событий прибора читается и разбирается полями шаблона, сохраняется в файл
        // (вкладка "События": Сохранить как) и открывается из него при следующем запуске; очистка журнала.
        [Fact]
        public void Events_ReadParsedSavedOpenedAndCleared()
        {
            string evFile = Path.Combine(tmp, "events.nvp");
            File.WriteAllBytes(DumpFile, Dump(2, 13, 42));
            // The test reads the first values back as hour 9, minute 41, user 7 and method 3.
            File.WriteAllBytes(EventsFile, new byte[] { 9, 41, 5, 18, 12, 26, 15, 0, 7, 3, 0, 0, 0, 0, 1, 0 });
            StartDevice("");
            answer = FileTests.Answer(() => evFile, DialogResult.OK);
            Run(f =>
            {
                ChoosePort(f);
                ZenApp.Template(f, "NV 1025");
                ZenApp.Click(f, "buttonEventsSerialRead_Click");
                Assert.Equal(DumpState.Loaded, DataManager.eventsDumpState);
                var ev = DataManager.eventsTemplateController.Names;
                Assert.Equal(9, ev["ev1Hour"].Value);
                Assert.Equal(41, ev["ev1Minute"].Value);
                Assert.Equal(7, ev["ev1User"].Value);
                Assert.Equal(3, ev["ev1Method"].Value);
                ZenApp.Click(f, "buttonEventsSaveAs_Click");
                ZenApp.Click(f, "buttonEventsClear_Click");
            });
            // The clear empties the device's events file.
            Assert.Equal(0, new FileInfo(EventsFile).Length);
            Assert.Equal("NVP?", Encoding.ASCII.GetString(File.ReadAllBytes(evFile), 0, 4));
            // A new run starts without the events, so they come back only from the saved file.
            Run(f =>
            {
                ZenApp.Template(f, "NV 1025");
                Assert.NotEqual(9, DataManager.eventsTemplateController.Names["ev1Hour"].Value);
                ZenApp.Click(f, "buttonEventsOpen_Click");
                Assert.Equal(DumpState.Loaded, DataManager.eventsDumpState);
                Assert.Equal(9, DataManager.eventsTemplateController.Names["ev1Hour"].Value);
                Assert.Equal(7, DataManager.eventsTemplateController.Names["ev1User"].Value);
            });
        }

        // Журнал в стиле 2025 (z25a), где шаблон его просит: записи разобраны в текст и сохранены таблицей .csv; очистка z25b.
        [Fact]
        public void Events2025_ReadAsTextSavedAndCleared()
        {
            string csv = Path.Combine(tmp, "events.csv");
            File.WriteAllBytes(EventsFile, new byte[] { 9, 41, 5, 18, 12, 26, 15, 0, 7, 3, 0, 0, 0, 0, 1, 0 });
            StartDevice("");
            answer = FileTests.Answer(() => csv, DialogResult.OK);
            Run(f =>
            {
                ChoosePort(f);
                ZenApp.Template(f, "NV 1000 S");
                Assert.True(DataManager.eventsTemplateController.Info.EvCsv);
                ZenApp.Click(f, "buttonEventsSerialRead_Click");
                ZenApp.Click(f, "buttonEventsClear_Click");
                // Called again directly to check that the device reports the log cleared.
                Assert.True(new DeviceEventsDriver().Clear2025(DataManager.templateController));  // прибор ответил: очищено
            });
            string text = File.ReadAllText(csv);
            Assert.Contains("time;user;method;out", text);
            // The same event bytes come out as date and time "18-12-26 09:41:05", user 7, method
            // "RF" and output 1.
            Assert.Contains("18-12-26 09:41:05;7;RF;1", text);
            Assert.Equal(0, new FileInfo(EventsFile).Length);
        }

        // Работа 6: ключ ТМ - окно LogTm показывает ключ; его закрытие кончает ожидание.
        [Fact]
        public void TmKey_LogTmShowsKey_ClosingEndsWait()
        {
            StartDevice("--tm 01AB34CD56EF7801");
            Run(f =>
            {
                ChoosePort(f);
                ZenApp.Template(f, "NV 1000 S");
                ZenApp.Click(f, "buttonSerialConnect_Click");
                // The wait stays busy while LogTm is open, and closing the window ends it.
                Assert.True(Prog.Busy);
                Form log = Application.OpenForms.OfType<LogTm>().Single();
                Wait(() => Ui.Text(log).Contains("01AB34CD56EF7801"), "no key in LogTm");
                Assert.True(Prog.Busy);
                log.Close();
                Wait(() => !Prog.Busy, "wait not ended");
            });
        }

        // Работа 7: ConnectDialog показывает ход и отменяет идущее чтение; порт без прибора - "не обнаружено".
        [Fact]
        public void ConnectDialog_CancelsRead_NoDeviceFound()
        {
            File.WriteAllBytes(DumpFile, Dump(64, 45, 25, 13, 42));
            StartDevice("--code 1234");
            Run(f =>
            {
                ChoosePort(f);
                ZenApp.Template(f, "NV 1000 S");
                ZenApp.Field<TextBox>(f, "tbServCode1").Text = "1234";
                // The dialog window is held in a private field of a private static object, so both
                // are read by reflection.
                object cd = typeof(SerialPortManager).GetField("connectDialog", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                FieldInfo window = cd.GetType().GetField("window", BindingFlags.NonPublic | BindingFlags.Instance);
                int progress = 0;
                var canceller = new Thread(() =>
                {
                    Form dialog = null;
                    // Polls every 5 ms, reading the progress bar on the dialog's thread, until the
                    // bar reaches 10; then the dialog's only button is pressed.
                    while (progress < 10)
                    {
                        Thread.Sleep(5);
                        dialog = (Form)window.GetValue(cd);
                        if (dialog != null && dialog.IsHandleCreated) dialog.Invoke((MethodInvoker)delegate { progress = dialog.Controls.OfType<ProgressBar>().Single().Value; });
                    }
                    dialog.Invoke((MethodInvoker)delegate { dialog.Controls.OfType<Button>().Single().PerformClick(); });
                });
                canceller.Start();
                ZenApp.Click(f, "buttonSerialRead_Click");
                canceller.Join();
                Assert.Equal(ProgResult.Cancel, DataManager.progResult);
                Assert.NotEqual(DumpState.Loaded, DataManager.dumpState);
                Assert.Empty(seen);

                StopDevice();
                StartDevice(null);
                ZenApp.Click(f, "buttonSerialRead_Click");
                Assert.Equal(ProgResult.DeviceAbsent, DataManager.progResult);
                Assert.Contains("Устройство не обнаружено", string.Join("|", seen));
            });
        }

        // Правило суммы блока: блок с неверной суммой не принят, чтение кончается "Чтение неудачно".
        [Fact]
        public void BlockSum_WrongSumRefused()
        {
            byte[] block = Dump(1, 13, 42);
            // Answers "M" and rdump, and every read with the block but a sum of {0, 41}, where the
            // block's true sum is {0, 42}.
            StartPeer((cmd, b) => cmd == "M" ? Bytes("MOK\r") : cmd == "rdump" ? Bytes("02")
                : cmd.StartsWith("read") ? Bytes(block, new byte[] { 0, 41 }, "OK\r\n") : null);
            Run(f =>
            {
                ChoosePort(f);
                ZenApp.Template(f, "NV 1025");
                ZenApp.Click(f, "buttonSerialRead_Click");
                Assert.Equal(ProgResult.ReadError, DataManager.progResult);
                Assert.NotEqual(DumpState.Loaded, DataManager.dumpState);
            });
            Assert.Contains("Чтение неудачно", string.Join("|", shown));
        }

        // Быстрое чтение (brred): дамп с его CRC16 принят (заменитель), с чужим CRC16 - нет; неверный код - отказ.
        [Fact]
        public void FastRead_Crc16CheckedAndServiceCodeRefused()
        {
            File.WriteAllBytes(DumpFile, Dump(64, 45, 25, 13, 42));
            StartDevice("--code 1234");
            answer = NoSave;
            Run(f =>
            {
                ChoosePort(f);
                ZenApp.Template(f, "NV 1000 S");
                DataManager.templateController.Info.DumpFast = 1;
                TextBox code = ZenApp.Field<TextBox>(f, "tbServCode1");
                code.Text = "1234";
                ZenApp.Click(f, "buttonSerialRead_Click");
                Assert.Equal(DumpState.Loaded, DataManager.dumpState);
                Assert.Equal(42, ZenApp.F("delay").Value);

                code.Text = "1111";
                ZenApp.Click(f, "buttonSerialRead_Click");
                Assert.Equal(ProgResult.ServiceCode, DataManager.progResult);

                StopDevice();
                StartPeer((cmd, b) => cmd == "M" ? Bytes("MOK\r") : cmd == "rdump" ? Bytes("40")
                    : cmd.StartsWith("brred") ? Bytes(Dump(64, 45, 25, 13, 42), new byte[] { 0, 0 }) : null);
                code.Text = "1234";
                ZenApp.Click(f, "buttonSerialRead_Click");
                Assert.Equal(ProgResult.ReadError, DataManager.progResult);
                Assert.NotEqual(DumpState.Loaded, DataManager.dumpState);
            });
        }

        // Блок, не принятый прибором, пишется снова: третья попытка, как в цикле записи, удается.
        [Fact]
        public void Download_BlockRetriedThreeTimes()
        {
            var tries = new Dictionary<string, int>();
            StartPeer((cmd, b) =>
            {
                if (cmd == "M") return Bytes("MOK\r");
                // Block 00 reads back empty, with its correct sum.
                if (cmd == "read00") { byte[] d = Dump(1); return Bytes(d, Sum(d), "OK\r\n"); }
                if (cmd == "pdum02") return Bytes("OK\r\n");
                if (!cmd.StartsWith("prog")) return null;
                int n;
                tries.TryGetValue(cmd, out n);
                // Tries are counted per prog command, so each block is refused twice and accepted
                // on its third try.
                tries[cmd] = ++n;
                return Bytes(n < 3 ? "Error\r\n" : "OK\r\n");
            });
            Run(f =>
            {
                ChoosePort(f);
                ZenApp.Template(f, "NV 1025");
                ZenApp.Click(f, "buttonSerialWrite_Click");
                Assert.Empty(seen);
            });
        }
    }
}
