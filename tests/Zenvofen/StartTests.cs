/*
 * Starts the application through its assembly entry point, the way a command line would, and
 * checks the window, settings, log, tips and help that result. Run lets the app's own message loop
 * run, waits on a WinForms timer until the main window is visible with no modal form open, runs
 * the test's callback on the UI thread and then closes the window. Program, DataManager and
 * Settings hold static state across runs. The constructor and Dispose put that state back to
 * defaults, so each test and each Run starts clean.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Tests.Common;
using Xunit;
using Zenvofen.SelvaTec;
using Settings = Zenvofen.SelvaTec.Properties.Settings;

namespace Tests.Zenvofen
{
    // Запуск Zenvofen.SelvaTec через его Program.Main, как из командной строки, с данными рядом с exe.
    public class StartTests : IDisposable
    {
        const string AppName = "Zenvofen SelvaTec";
        static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// A per-instance temporary folder named with a GUID in "N" format (32 hex digits, no
        /// dashes), so instances never share files. Dispose deletes it recursively.
        /// </summary>
        readonly string tmp = Path.Combine(Path.GetTempPath(), "zen-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Captured at construction so that Dispose can undo the invariant culture set by the
        /// language test.
        /// </summary>
        readonly CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
        /// <summary>
        /// Replaced at the end of every Run, so a test must read it right after the Run it checks.
        /// </summary>
        List<string> shown = new List<string>();

        public StartTests()
        {
            Directory.CreateDirectory(tmp);
            // Each test begins from default settings, whatever an earlier test saved.
            Settings.Default.Reset();
        }

        public void Dispose()
        {
            // Program keeps the options parsed from the arguments in static members that outlive a
            // run. These lines return them to the defaults a run without options expects.
            Thread.CurrentThread.CurrentUICulture = culture;
            Program.TemplatesDir = Path.Combine(Dir, "templates");
            Program.ResDir = Path.Combine(Dir, "res");
            Program.DebugTemplateMode = false;
            // The flag is non-public, so it is cleared through reflection. Otherwise the next Run
            // would start with it still set.
            typeof(Program).GetField("resetSettings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            Settings.Default.Reset();
            Directory.Delete(tmp, true);
        }

        // Program.Main(args); act - когда главное окно показано и модальных окон нет; затем окно закрывается.
        void Run(Action<MainForm> act, params string[] args)
        {
            // обработчики прошлых запусков (их окна закрыты)
            foreach (string ev in new[] { "TemplateLoaded", "TemplatesListUpdated" })
                typeof(DataManager).GetField(ev, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // An exception from the callback is raised on the UI thread inside the message loop.
            // It is kept here and rethrown once Main has returned.
            Exception err = null;
            // The timer keeps ticking until the window closes. This flag makes the callback run at
            // most once.
            bool done = false;
            // Only ticks with the window visible and no modal form count, and the count never
            // resets. The callback runs on the fifth such tick, at least about 500 ms at the 100
            // ms interval.
            int ticks = 0;
            using (var ui = new Ui())
            using (var t = new System.Windows.Forms.Timer { Interval = 100 })
            {
                // A Forms timer raises Tick on the thread that runs the message loop, so the
                // callback can touch controls directly.
                t.Tick += (s, e) =>
                {
                    MainForm f = Program.MainForm;
                    if (done || f == null || f.IsDisposed || !f.Visible || Application.OpenForms.Cast<Form>().Any(x => x.Modal && x.Visible))
                        return;
                    // окно показано (Shown и его совет прошли)
                    if (++ticks < 5)
                        return;
                    done = true;
                    try { act(f); } catch (Exception x) { err = x; }
                    // Closing the main form ends the message loop, which lets the Invoke call
                    // below return.
                    f.Close();
                };
                t.Start();
                // Runs Main synchronously on the test thread and blocks until the app exits. The
                // args array is wrapped because Main takes a single string[] parameter.
                typeof(MainForm).Assembly.EntryPoint.Invoke(null, new object[] { args });
                // Taken before Ui is disposed at the end of the using block.
                shown = ui.Shown;
            }
            // The original exception is kept as the inner exception.
            if (err != null) throw new Exception(err.Message, err);
        }

        static void Handler(MainForm f, string name)
        {
            // The handlers are private instance methods with the (sender, EventArgs) signature.
            // The form itself is passed as the sender.
            typeof(MainForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { f, EventArgs.Empty });
        }

        static string LeftButtons(MainForm f)
        {
            // Texts of the left panel's controls, comma-joined in Controls order. With no controls
            // it returns "", which the tests treat as no template loaded.
            return string.Join(",", f.DataLeftPanel.Controls.Cast<Control>().Select(c => c.Text));
        }

        [Fact]
        public void Start_OpensMainWindowWithNameAboutAndLoadedTemplate()
        {
            Run(f =>
            {
                Assert.Equal(AppName + " NV 1025 (новый)", f.Text);
                Assert.StartsWith("Zenvofen SelvaTec: configurator", f.AboutText.Text);
                var list = f.templateComboBox;
                Assert.Equal(new[] { "NV-1025 v2", "NV 1025", "NV 1000 S" }, list.Items.Cast<TemplateFileInfo>().Select(x => x.Display));
                Assert.Equal(TemplateState.TemplateLoaded, DataManager.templateController.State);
                Assert.Equal("Прибор", LeftButtons(f));
                Assert.Contains("Задержка, с", Ui.Text(f.DataRightPanel));
            }, "--ru");
        }

        // Mono писал настройки со значением по умолчанию пустыми: следующий запуск читал пустые
        [Fact]
        public void FirstStart_SavesTheDefaultSettings()
        {
            // как у нового пользователя: файла настроек нет (его путь - самый новый user.config)
            Settings.Default.Save();
            // The Save above guarantees the file exists and was written last. Ordering by write
            // time picks it out from the other user.config files under LocalApplicationData.
            string path = Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "user.config", SearchOption.AllDirectories).OrderBy(File.GetLastWriteTimeUtc).Last();
            File.Delete(path);
            // With the file gone, Reload leaves the in-memory settings at their defaults, as on a
            // first start.
            Settings.Default.Reload();
            Run(f => { }, "--ru");
            var config = new System.Xml.XmlDocument();
            // The file is read after the run, so the values checked here must have been written by
            // the app.
            config.Load(path);
            Assert.Equal(";", config.SelectSingleNode("//setting[@name='CsvSeparator']/value").InnerText);
            Assert.Equal("127.0.0.1", config.SelectSingleNode("//setting[@name='Gserv']/value").InnerText);
        }

        [Fact]
        public void StatusBar_OpensLogWindowWithTheLog()
        {
            Run(f =>
            {
                Assert.False(Program.LogWindow.Visible);
                // The same handler toggles the log window, so a second click hides it again.
                Handler(f, "statusStripClick");
                Assert.True(Program.LogWindow.Visible);
                Assert.Contains("nv1025.xml", Program.LogWindow.textBox.Text);
                Handler(f, "statusStripClick");
                Assert.False(Program.LogWindow.Visible);
            }, "--ru");
        }

        [Fact]
        public void Tips_StartTipAndButtonHint()
        {
            Run(f =>
            {
                Button help = (Button)f.MainMenuTabs.Controls.Find("buttonHelp", true)[0];
                // The hover handler is a private static method on Program. The menu button is
                // passed as the sender, and the handler sets the hint label.
                typeof(Program).GetMethod("MainMenu_MouseEnter", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { help, EventArgs.Empty });
                Assert.Equal("Справка", f.HintLabel.Text);
            }, "--ru");
            // The start tip is recorded by Ui during the run and checked after it ends.
            Assert.Contains(shown, s => s.Contains("Выберите прибор в списке шаблонов"));
        }

        [Fact]
        public void Help_OpensHelpPageWithTheHandler()
        {
            string log = Path.Combine(tmp, "opened");
            string handler = Path.Combine(tmp, "xdg-open");
            File.WriteAllText(handler, "#!/bin/sh\necho \"$1\" > " + log + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + handler).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", tmp + ":" + path);
            try
            {
                Run(f =>
                {
                    Handler(f, "buttonHelp_Click");
                    // The script runs as a separate process, so the test waits for its output file
                    // to appear.
                    Assert.True(Ui.Wait(() => File.Exists(log)));
                }, "--ru");
            }
            finally
            {
                // Restored in finally so that a failure cannot leak the changed PATH into later
                // tests.
                Environment.SetEnvironmentVariable("PATH", path);
            }
            // Trim drops the newline that echo appends.
            Assert.Equal(Path.GetFullPath(Path.Combine(Dir, "res/help/help.html")), File.ReadAllText(log).Trim());
        }

        [Fact]
        public void Languages_EnglishAndRussianAndInvariantCulture()
        {
            Run(f => Assert.Equal("Device", LeftButtons(f)), "--en");
            Assert.Contains(shown, s => s.Contains("Choose the device in the template list"));
            Run(f => Assert.Equal("Прибор", LeftButtons(f)), "--ru");
            // без LANG (инвариантная культура) - английский
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
            // Run with no language argument, so the culture set above decides the language.
            Run(f => Assert.Equal("Device", LeftButtons(f)));
        }

        [Fact]
        public void DebugTemplate_ShowsDebugTab()
        {
            Run(f => Assert.Null(f.MenuTabDebugPage.Parent), "--ru");
            Run(f => Assert.Same(f.MainMenuTabs, f.MenuTabDebugPage.Parent), "--ru", "--debug-template");
        }

        [Fact]
        public void TemplatesDir_ReadsTemplatesFromThatFolder()
        {
            // другая папка шаблонов, без templates_en рядом: английский список берет шаблоны из нее
            string dir = Path.Combine(tmp, "tpl");
            Directory.CreateDirectory(dir);
            // Only the title changes, so the left button text shows which folder the template came
            // from.
            File.WriteAllText(Path.Combine(dir, "nv1025.xml"),
                File.ReadAllText(Path.Combine(Dir, "templates_en/nv1025.xml")).Replace("<title>Device</title>", "<title>Other device</title>"));
            Run(f => Assert.Equal("Other device", LeftButtons(f)), "--en", "--templates-dir:" + dir);
            string empty = Path.Combine(tmp, "empty");
            Directory.CreateDirectory(empty);
            Run(f =>
            {
                Assert.Equal("", LeftButtons(f));
                // The message ends with the folder path, which ties it to this run's folder.
                Assert.Contains("Не найдено ни одного доступного шаблона в папке " + empty, Program.LogWindow.textBox.Text);
            }, "--ru", "--templates-dir:" + empty);
        }

        [Fact]
        public void ResDir_ReadsTipsFromThatFolder()
        {
            // A tips file holding only an app-start tip. Giving tmp as the resource folder makes
            // the start tip come from here.
            File.WriteAllText(Path.Combine(tmp, "tips.xml"), "<Tips><Tip name=\"app-start\">Совет из другой папки</Tip></Tips>");
            Run(f => { }, "--ru", "--res-dir:" + tmp);
            Assert.Contains(shown, s => s.Contains("Совет из другой папки"));
        }

        [Fact]
        public void ResetSettings_ResetsAndExits()
        {
            Settings.Default.MainMenuTab = 2;
            Settings.Default.Save();
            bool opened = false;
            // With this argument Main exits before the main window is shown, so the callback never
            // runs and Run returns once Main has returned.
            Run(f => opened = true, "--reset-settings");
            Assert.False(opened);
            Assert.Contains(shown, s => s.Contains("Settings reset"));
            Settings.Default.Reload();
            // The saved value 2 is gone after Reload.
            Assert.Equal(0, Settings.Default.MainMenuTab);
        }

        [Fact]
        public void BadTemplate_IsRefusedWithItsMessage()
        {
            string src = File.ReadAllText(Path.Combine(Dir, "templates/nv1025.xml"));
            // Keyed by the modified template text, so each case must produce a different text.
            var cases = new Dictionary<string, string>
            {
                // имя поля дважды
                { src.Replace("name=\"corr\"", "name=\"delay\""), "Дублиакат имени 'delay'" },
                // нет поля на обязательную роль
                { src.Replace("role=\"NUMBER_OBJECT\" start=\"8\"", "start=\"8\""), "Не определено поле на роль NUMBER_OBJECT в разделе Settings" },
                // поле за концом дампа
                { src.Replace("<Number name=\"double\" start=\"96\"", "<Number name=\"double\" start=\"255\""), "за пределами дампа" },
            };
            string dir = Path.Combine(tmp, "bad");
            Directory.CreateDirectory(dir);
            foreach (var kv in cases)
            {
                // The same file name is overwritten on each pass, so the folder holds exactly one
                // template per run.
                File.WriteAllText(Path.Combine(dir, "nv1025.xml"), kv.Key);
                Run(f =>
                {
                    Assert.Equal("", LeftButtons(f));
                    Assert.Contains(kv.Value, Program.LogWindow.textBox.Text);
                }, "--ru", "--templates-dir:" + dir);
            }
        }
    }
}
