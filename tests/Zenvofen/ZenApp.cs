using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Tests.Common;
using Zenvofen.SelvaTec;
using Settings = Zenvofen.SelvaTec.Properties.Settings;

namespace Tests.Zenvofen
{
    // Zenvofen.SelvaTec, запущенная через свой Program.Main (как из командной строки), и доступ к полям шаблона.
    static class ZenApp
    {
        public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;

        // act выполняется, когда главное окно показано и модальных окон нет; handler - для окон, открытых в act.
        public static List<string> Run(Action<MainForm> act, Func<Form, bool> handler, params string[] args)
        {
            Settings.Default.Reset();
            Settings.Default.TemplateId = "NV1025";     // шаблон при старте, как у нового пользователя
            foreach (string ev in new[] { "TemplateLoaded", "TemplatesListUpdated" })
                typeof(DataManager).GetField(ev, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // таймер программы (TimerApp) запускается один раз за процесс: для каждого запуска Main - заново
            typeof(TimerApp).GetField("started", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            TimerApp.TimerHandler = null;
            Program.DebugTemplateMode = false;
            Exception err = null;
            bool started = false;
            int quiet = 0;
            using (var ui = new Ui(handler))
            using (var t = new Timer { Interval = 100 })
            {
                t.Tick += (s, e) =>
                {
                    MainForm f = Program.MainForm;
                    // окно совета при старте: действие - когда его модальный цикл уже завершен
                    quiet = f == null || f.IsDisposed || !f.Visible || Application.OpenForms.Cast<Form>().Any(x => x.Modal) ? 0 : quiet + 1;
                    if (started || quiet < 3)
                        return;
                    started = true;
                    try { act(f); } catch (Exception x) { err = x; }
                    // изменения не сохраняются при закрытии; флаг бекапа тоже снят, иначе таймер бекапа (раз в 3 с)
                    // вызывает BeginInvoke у закрытого окна, и исключение в пуле потоков завершает процесс тестов
                    if (DataManager.templateController != null) { DataManager.templateController.ClrChanged(); DataManager.templateController.ClrChangedBak(); }
                    f.Close();
                };
                t.Start();
                typeof(MainForm).Assembly.EntryPoint.Invoke(null, new object[] { args.Length == 0 ? new[] { "--ru" } : args });
                Program.DebugTemplateMode = false;
                if (err != null) throw new Exception(err.Message, err);
                return ui.Shown;
            }
        }

        public static BaseField F(string name)
        {
            return DataManager.templateController.Names[name];
        }

        // первый контрол значения поля
        public static Control C(string name)
        {
            var vc = (List<List<Control>>)typeof(BaseField).GetField("valueControls", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(F(name));
            return vc[0][0];
        }

        // ввод в поле, как пользователь: текст (в поле числа - в его TextBox), затем уход с поля (Validated)
        public static void Type(string name, string text)
        {
            Type(C(name), text);
        }

        public static void Type(Control c, string text)
        {
            TextBox tb = c as TextBox ?? c.Controls.OfType<TextBox>().First();
            tb.Text = text;
            typeof(Control).GetMethod("OnValidated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
        }

        public static byte[] Dump()
        {
            byte[] d = new byte[DataManager.templateController.DumpSize];
            if (!DataManager.templateController.buildDumpFromFields(d)) { string r=""; foreach (var x in DataManager.templateController.FieldList) try { x.TryDump(d); } catch (Exception e) { r += x.Name + e; } throw new Exception("buildDumpFromFields: " + r); }
            return d;
        }

        // конец журнала программы
        public static string Log()
        {
            string t = Program.LogWindow.textBox.Text;
            return t.Substring(Math.Max(0, t.Length - 1500));
        }

        public static void Click(MainForm f, string handler)
        {
            typeof(MainForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { f, EventArgs.Empty });
        }

        // закрытое поле окна (контрол по имени)
        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        // выбрать шаблон в списке, как пользователь
        public static void Template(MainForm f, string display)
        {
            f.templateComboBox.SelectedIndex = f.templateComboBox.FindString(display);
            Click(f, "templateComboBox_SelectionChangeCommitted");
            Xunit.Assert.Equal(display, DataManager.CurrentTemplateInfo.Display);
        }
    }
}
