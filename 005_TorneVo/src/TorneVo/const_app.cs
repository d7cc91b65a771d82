/*
 * Holds the program's fixed strings and build switch as static fields: version and name, a
 * registry key path, a file dialog filter, the About text built from the name and version, help
 * text for the user, and the Tsoft value that other classes compare against to enable or hide
 * features.
 */
namespace TorneVo
{
    static class const_app
    {
        public static string strVersion = "2.11.02";
        public static string strName = "NV Kam";
        public static string strRegKey = @"Software\Zenvofen\CydaZo";
        /// <summary>
        /// Filter text in the Windows Forms dialog format, with description and pattern pairs
        /// separated by '|', so *.hhx files are offered first and all files second.
        /// </summary>
        public static string strFileFilter = "hhx files (*.hhx)|*.hhx|All files (*.*)|*.*";
        /// <summary>
        /// Static initializers run in textual order, so strName and strVersion must stay declared
        /// above this field; placed below it, they would still be null here and would drop out of
        /// the concatenation.
        /// </summary>
        public static string strAbout = const_app.strName+" версия "+const_app.strVersion+
                                           "\r\n\r\nПрограмма предназначена для настройки\r\nкамер, подключаемых к GSM передатчикам\r\nZenvoFen"+
                                           "\r\n\r\nООО «Вендор» \r\nwww.vendor.example"+
                                           "\r\nE-mail: info@vendor.example"+
                                           "\r\nSkype: vendor.tech, vendor.sales" +
                                           "\r\nТел.: (000) 000-000";
        public static string strHelp="\r\n    Для получения снимков от GSM передатчика подключите его к компьютеру.\r\n"+
                                            "Установите на передатчике перемычку JP2. При настройке должна быть \r\n"+
                                            "подключена только одна камера. В зависимости от положения перемычки JP3\r\n"+
                                            "камере будет назначен адрес. \r\n"+
                                            "Перемычки JP1 JP3 сняты - камере будет назначен адрес 1,\r\n"+
                                            "Перемычка JP1 снята, JP3 установлена - камере будет назначен адрес 2,\r\n"+
                                            "Перемычка JP1 установлена, JP3 снята - камере будет назначен адрес 3,\r\n" +
                                            "Перемычки JP1 JP3 установлены - камере будет назначен адрес 4,\r\n" +
                                            "Включите передатчик, выберите нужный COM порт и нажмите кнопку Снимок. \r\n" +
                                            "\r\n"+
                                            "Все полученные снимки сохраняются в указанную в окне настроек папку.\r\n" +
                                            "(папка по умолчанию - Мои документы).\r\n" +
                                            "Для вызова окна настроек нажмите кнопку Настройки или щелкните \r\n" +
                                            "правой кнопкой мыши. \r\n";
        //---switch software---
        public enum Tsoft { PROGHEX, PROG, DGTEST, CydaZo, PROGRF };
        /// <summary>
        /// FormSettings reads this when it loads to decide which optional controls to show.
        /// </summary>
        public static Tsoft typeSoft = Tsoft.CydaZo;
    }
}
