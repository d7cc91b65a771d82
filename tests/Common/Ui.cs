using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Tests.Common
{
    // Помощник тестов окон: закрывает модальные окна (MessageBox, диалоги), которые
    // открывает код программы, и запоминает их текст.
    public class Ui : IDisposable
    {
        public readonly List<string> Shown = new List<string>();
        readonly Timer timer = new Timer { Interval = 50 };
        readonly Func<Form, bool> handler;
        Exception error;

        // handler: true — окно обработано тестом; иначе окно закрывается (Cancel).
        public Ui(Func<Form, bool> handler = null)
        {
            this.handler = handler;
            timer.Tick += Tick;
            timer.Start();
        }

        void Tick(object sender, EventArgs e)
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!f.Modal || !f.Visible)
                    continue;
                Shown.Add(Text(f));
                bool handled = false;
                try { handled = handler != null && handler(f); }
                catch (Exception x) { error = error ?? x; }     // окно закрывается, тест завершается ошибкой (Dispose)
                if (!handled)
                {
                    f.DialogResult = DialogResult.Cancel;
                    f.Close();
                }
            }
        }

        // Весь текст окна: заголовок и надписи его элементов (текст MessageBox в Mono
        // рисуется самим окном и лежит в его поле msgbox_text).
        public static string Text(Control c)
        {
            string s = c.Text;
            FieldInfo msg = c.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            if (msg != null)
                s += "\n" + msg.GetValue(c);
            foreach (Control x in c.Controls)
                s += "\n" + Text(x);
            return s;
        }

        // Обработка сообщений окон, пока условие не выполнится (или не выйдет время).
        public static bool Wait(Func<bool> done, int ms = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!done())
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            return true;
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
            if (error != null)
                throw new Exception("Обработчик окна: " + error.Message, error);
        }
    }
}
