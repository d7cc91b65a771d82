using System;
using System.Windows.Forms;

namespace SylaRa
{
    static class Program
    {
        public static bool ResetSettings;   // при загрузке вернуть настройки по умолчанию
        public static bool DebugMode;       // кнопки Demo, Dump, Upd (Ctrl+D)

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
