/*
 * Настройки пользователя программы (ApplicationSettingsBase): окна, порт, шаблон, папки, сервер GPRS.
 */
using System.Collections.Specialized;
using System.Configuration;
using System.Drawing;

namespace Zenvofen.SelvaTec.Properties
{
    /// <summary>
    /// Per-user settings backed by ApplicationSettingsBase: each property reads and writes its
    /// value through the base indexer under its own name, and the attribute text on it is the value
    /// returned until a user value is stored.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Created once when the type is first used; Synchronized wraps the instance so that reads
        /// and writes from several threads go through a lock on the same object.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Every caller gets this one shared instance, so a change made in one window is seen
        /// everywhere and written out by any later Save.
        /// </summary>
        public static Settings Default { get { return defaultInstance; } }

        // Mono пишет настройку со значением по умолчанию пустой (при следующем запуске она пуста):
        // значения задаются явно
        public override void Save()
        {
            // Type.GetType returns non-null only when running on Mono; reading each property
            // yields its current or default value, and assigning it back stores that value as set,
            // so the provider writes it out.
            if (System.Type.GetType("Mono.Runtime") != null)
                foreach (SettingsProperty p in Properties)
                    this[p.Name] = this[p.Name];
            // Must run after the loop, so the re-assigned values are included in what gets
            // written.
            base.Save();
        }

        /// <summary>
        /// Reads as true in any store where it has never been saved as false.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool Upgrade { get { return (bool)this["Upgrade"]; } set { this["Upgrade"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool Fatal { get { return (bool)this["Fatal"]; } set { this["Fatal"] = value; } }

        [UserScopedSetting, DefaultSettingValue("1.0")]
        public string AppVersion { get { return (string)this["AppVersion"]; } set { this["AppVersion"] = value; } }

        /// <summary>
        /// The port name is kept as plain text, so any name the system accepts can be stored here.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("COM1")]
        public string ComPort { get { return (string)this["ComPort"]; } set { this["ComPort"] = value; } }

        /// <summary>
        /// Kept as a string although its default is the number zero, so readers must convert it,
        /// unlike MainMenuTab, which is a typed int.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public string CurrentPage { get { return (string)this["CurrentPage"]; } set { this["CurrentPage"] = value; } }

        [UserScopedSetting, DefaultSettingValue("NV1025")]
        public string TemplateId { get { return (string)this["TemplateId"]; } set { this["TemplateId"] = value; } }

        /// <summary>
        /// An empty default, like the other empty ones below, is the value that the Mono branch of
        /// Save writes back explicitly.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string NvpPath { get { return (string)this["NvpPath"]; } set { this["NvpPath"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FileBak { get { return (string)this["FileBak"]; } set { this["FileBak"] = value; } }

        [UserScopedSetting, DefaultSettingValue("users.csv")]
        public string FileNameCsv { get { return (string)this["FileNameCsv"]; } set { this["FileNameCsv"] = value; } }

        /// <summary>
        /// A string rather than a char, so the separator may be longer than one character; the
        /// default is a semicolon.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue(";")]
        public string CsvSeparator { get { return (string)this["CsvSeparator"]; } set { this["CsvSeparator"] = value; } }

        /// <summary>
        /// The default text is converted with the invariant culture, so the decimal point reads as
        /// 8.25 under any regional settings.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("8.25")]
        public float FontSizeText { get { return (float)this["FontSizeText"]; } set { this["FontSizeText"] = value; } }

        [UserScopedSetting, DefaultSettingValue("9.75")]
        public float FontSizeHeader { get { return (float)this["FontSizeHeader"]; } set { this["FontSizeHeader"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool UndumpErrorWarn { get { return (bool)this["UndumpErrorWarn"]; } set { this["UndumpErrorWarn"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int MainMenuTab { get { return (int)this["MainMenuTab"]; } set { this["MainMenuTab"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool RemoteDevice { get { return (bool)this["RemoteDevice"]; } set { this["RemoteDevice"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MainFormMaximized { get { return (bool)this["MainFormMaximized"]; } set { this["MainFormMaximized"] = value; } }

        /// <summary>
        /// The default text is parsed by the Point converter as X = 100, Y = 100; Size values below
        /// are read the same way, for example 1000, 700 gives Width 1000 and Height 700.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("100, 100")]
        public Point MainFormLocation { get { return (Point)this["MainFormLocation"]; } set { this["MainFormLocation"] = value; } }

        [UserScopedSetting, DefaultSettingValue("1000, 700")]
        public Size MainFormSize { get { return (Size)this["MainFormSize"]; } set { this["MainFormSize"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool LogWindowMaximized { get { return (bool)this["LogWindowMaximized"]; } set { this["LogWindowMaximized"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool LogWindowVisible { get { return (bool)this["LogWindowVisible"]; } set { this["LogWindowVisible"] = value; } }

        [UserScopedSetting, DefaultSettingValue("150, 150")]
        public Point LogWindowLocation { get { return (Point)this["LogWindowLocation"]; } set { this["LogWindowLocation"] = value; } }

        [UserScopedSetting, DefaultSettingValue("600, 400")]
        public Size LogWindowSize { get { return (Size)this["LogWindowSize"]; } set { this["LogWindowSize"] = value; } }

        [UserScopedSetting, DefaultSettingValue("100, 100")]
        public Point PrintPreviewLocation { get { return (Point)this["PrintPreviewLocation"]; } set { this["PrintPreviewLocation"] = value; } }

        [UserScopedSetting, DefaultSettingValue("800, 600")]
        public Size PrintPreviewSize { get { return (Size)this["PrintPreviewSize"]; } set { this["PrintPreviewSize"] = value; } }

        [UserScopedSetting, DefaultSettingValue("200, 200")]
        public Point ConnectDialogLocation { get { return (Point)this["ConnectDialogLocation"]; } set { this["ConnectDialogLocation"] = value; } }

        [UserScopedSetting, DefaultSettingValue("200, 200")]
        public Point G2setLocation { get { return (Point)this["G2setLocation"]; } set { this["G2setLocation"] = value; } }

        /// <summary>
        /// No default value is declared, so this reads as null until something assigns a
        /// collection; code that adds entries has to create it first.
        /// </summary>
        [UserScopedSetting]
        public StringCollection TipDontShow { get { return (StringCollection)this["TipDontShow"]; } set { this["TipDontShow"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FtpServ { get { return (string)this["FtpServ"]; } set { this["FtpServ"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FtpUser { get { return (string)this["FtpUser"]; } set { this["FtpUser"] = value; } }

        /// <summary>
        /// Stored as plain text in the user settings file, like every other value here.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string FtpPass { get { return (string)this["FtpPass"]; } set { this["FtpPass"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FtpPath { get { return (string)this["FtpPath"]; } set { this["FtpPath"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FtpNobj { get { return (string)this["FtpNobj"]; } set { this["FtpNobj"] = value; } }

        /// <summary>
        /// Host text with a default of the loopback address; the port that goes with it is a
        /// separate setting.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("127.0.0.1")]
        public string Gserv { get { return (string)this["Gserv"]; } set { this["Gserv"] = value; } }

        /// <summary>
        /// The port is kept as a string, not a number, so it must be parsed before use; a
        /// non-numeric value is not rejected here.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("5021")]
        public string Gport { get { return (string)this["Gport"]; } set { this["Gport"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string Gpass { get { return (string)this["Gpass"]; } set { this["Gpass"] = value; } }

        /// <summary>
        /// Boolean switch for the second server connection, off by default, so reading it does not
        /// depend on the server, port or login values below being filled in.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool G2_en { get { return (bool)this["G2_en"]; } set { this["G2_en"] = value; } }

        [UserScopedSetting, DefaultSettingValue("127.0.0.1")]
        public string G2_server { get { return (string)this["G2_server"]; } set { this["G2_server"] = value; } }

        /// <summary>
        /// Default port is 5022, one above the Gport default, so both defaults can be used on the
        /// same host.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("5022")]
        public string G2_port { get { return (string)this["G2_port"]; } set { this["G2_port"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string G2_login { get { return (string)this["G2_login"]; } set { this["G2_login"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string G2_pass { get { return (string)this["G2_pass"]; } set { this["G2_pass"] = value; } }

        /// <summary>
        /// Only a stored boolean; nothing in this class clears G2_pass when it is false.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool G2_savepass { get { return (bool)this["G2_savepass"]; } set { this["G2_savepass"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string TelephonSms { get { return (string)this["TelephonSms"]; } set { this["TelephonSms"] = value; } }

        /// <summary>
        /// Empty by default and, like every string here, passed through without validation.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string SlaveAddress { get { return (string)this["SlaveAddress"]; } set { this["SlaveAddress"] = value; } }
    }
}
