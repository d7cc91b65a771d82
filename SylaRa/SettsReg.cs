/*
 * Moves the program's settings between the static fields of Setts and StrForSendCmd and one key
 * under Registry.CurrentUser named by ConstApp.strRegKey. LoadReg takes one of two paths. When the
 * key is absent, it resets Setts to defaults and writes those defaults into a newly created key.
 * When the key exists, it reads every value back and uses a built-in default for any name that is
 * missing. SaveReg writes the current field values into the same key but never creates it, so it
 * stores nothing unless the key already exists, which LoadReg makes sure of when it runs first.
 * Flags are stored as DWORDs holding 1 or 0 and read back with non-zero tests, while ports, paths
 * and command strings are stored as strings.
 */
using System;
using System.IO.Ports;
using System.Security.Principal;
using System.Windows.Forms;
using Microsoft.Win32;
namespace SylaRa
{
    /// <summary>
    /// Static helpers only; every value lives in Setts, StrForSendCmd or the registry key, never in
    /// this class.
    /// </summary>
    internal class SettsReg
    {
        /// <summary>
        /// Fills Setts and StrForSendCmd from the registry, or on first run seeds both the fields
        /// and the key with defaults; it has to run before SaveReg for SaveReg to find a key to
        /// write into.
        /// </summary>
        public static void LoadReg()
        {
            // The log path default is taken from ConstApp before the branch so both paths use the
            // same value: it is written into the new key on first run, or used as the fallback
            // when an existing key has no pathLog.
            string pathlog = ConstApp.PathLog;
            // OpenSubKey without the writable flag gives a read-only handle, which is enough
            // because this branch only reads; null means the key does not exist yet.
            RegistryKey ReadWork = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(ConstApp.strRegKey);
            if (ReadWork is null)
            {
                // Defaults go into Setts first so that the values written below are the defaults
                // and not whatever the fields held before.
                Setts.InitDefault();
                // CreateSubKey returns a writable handle, which the SetValue calls below need.
                ReadWork = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(ConstApp.strRegKey);
                // If creation failed, nothing is written and the program carries on with the
                // defaults just set.
                if (!(ReadWork is null))
                {
                // With RegistryValueKind.DWord the value is converted to a 32-bit integer, so a
                // true flag is stored as 1 and false as 0; the non-zero tests in the other branch
                // turn these back into true and false.
                ReadWork.SetValue("port", ( object )Setts.PortName, RegistryValueKind.String);
                ReadWork.SetValue("speed", ( object )Setts.BaudRate, RegistryValueKind.DWord);
                ReadWork.SetValue("logViewProg", ( object )Setts.LogViewProg, RegistryValueKind.DWord);
                ReadWork.SetValue("logToFile", ( object )Setts.LogToFile, RegistryValueKind.DWord);
                ReadWork.SetValue("timeView", ( object )Setts.TimeView, RegistryValueKind.DWord);
                ReadWork.SetValue("timeToFile", ( object )Setts.TimeToFile, RegistryValueKind.DWord);
                ReadWork.SetValue("unprint", ( object )Setts.UnPrint, RegistryValueKind.DWord);
                ReadWork.SetValue("pathLog", ( object )pathlog, RegistryValueKind.String);
                ReadWork.SetValue("crlf", ( object )Setts.CrLf, RegistryValueKind.DWord);
                ReadWork.SetValue("dark", ( object )Setts.Dark, RegistryValueKind.DWord);
                ReadWork.SetValue("connstart", ( object )Setts.ConnectAfterStart, RegistryValueKind.DWord);
                ReadWork.SetValue("dontupd", ( object )Setts.DontUpd, RegistryValueKind.DWord);
                // The names run from tb01 to tb14 and then from tb21 to tb34, with no tb15 to
                // tb20; the same list appears here, in the read branch and in SaveReg, so adding
                // or renaming one means changing all three places.
                ReadWork.SetValue("str_for_send_cmd_tb01", ( object )StrForSendCmd.tb01, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb02", ( object )StrForSendCmd.tb02, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb03", ( object )StrForSendCmd.tb03, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb04", ( object )StrForSendCmd.tb04, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb05", ( object )StrForSendCmd.tb05, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb06", ( object )StrForSendCmd.tb06, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb07", ( object )StrForSendCmd.tb07, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb08", ( object )StrForSendCmd.tb08, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb09", ( object )StrForSendCmd.tb09, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb10", ( object )StrForSendCmd.tb10, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb11", ( object )StrForSendCmd.tb11, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb12", ( object )StrForSendCmd.tb12, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb13", ( object )StrForSendCmd.tb13, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb14", ( object )StrForSendCmd.tb14, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb21", ( object )StrForSendCmd.tb21, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb22", ( object )StrForSendCmd.tb22, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb23", ( object )StrForSendCmd.tb23, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb24", ( object )StrForSendCmd.tb24, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb25", ( object )StrForSendCmd.tb25, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb26", ( object )StrForSendCmd.tb26, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb27", ( object )StrForSendCmd.tb27, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb28", ( object )StrForSendCmd.tb28, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb29", ( object )StrForSendCmd.tb29, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb30", ( object )StrForSendCmd.tb30, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb31", ( object )StrForSendCmd.tb31, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb32", ( object )StrForSendCmd.tb32, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb33", ( object )StrForSendCmd.tb33, RegistryValueKind.String);
                ReadWork.SetValue("str_for_send_cmd_tb34", ( object )StrForSendCmd.tb34, RegistryValueKind.String);
                }
            }
            else
            {
                // GetValue returns the given default when the name is absent, so a key missing
                // some values still loads; with no port value, for example, the port becomes COM1.
                Setts.PortName = (string)ReadWork.GetValue("port", "COM1"); // Имя порта
                // A stored DWORD comes back boxed as an int, so the cast works for values this
                // class wrote; a value of another kind under this name makes the cast throw, and
                // nothing here catches it.
                Setts.BaudRate = (int)ReadWork.GetValue("speed", 57600); // Скорость передачи
                Setts.PathLog = (string)ReadWork.GetValue("pathLog", pathlog); // Путь к файлу
                // Dark is copied as a number rather than tested for non-zero, and it becomes 0
                // when the name is missing.
                Setts.Dark = (int)ReadWork.GetValue("dark", 0);
                // Any non-zero DWORD reads as true, so the 1 this class writes and any other
                // non-zero value both give true, while a missing name gives false.
                if ((int)ReadWork.GetValue("logViewProg", 0) != 0)
                  Setts.LogViewProg = true;
                else
                  Setts.LogViewProg = false;
                if ((int)ReadWork.GetValue("logToFile", 0) != 0)
                  Setts.LogToFile = true;
                else
                  Setts.LogToFile = false;
                if ((int)ReadWork.GetValue("timeView", 0) != 0)
                  Setts.TimeView = true;
                else
                  Setts.TimeView = false;
                if ((int)ReadWork.GetValue("timeToFile", 0) != 0)
                  Setts.TimeToFile = true;
                else
                  Setts.TimeToFile = false;
                if ((int)ReadWork.GetValue("unprint", 0) != 0)
                  Setts.UnPrint = true;
                else
                  Setts.UnPrint = false;
                // portlog is written only by SaveReg and not by the first-run branch, so until the
                // first save it is absent and LogPorts loads as false.
                if ((int)ReadWork.GetValue("portlog", 0) != 0)
                  Setts.LogPorts = true;
                else
                  Setts.LogPorts = false;
                if ((int)ReadWork.GetValue("crlf", 0) != 0)
                  Setts.CrLf = true;
                else
                  Setts.CrLf = false;
                if ((int)ReadWork.GetValue("connstart", 0) != 0)
                  Setts.ConnectAfterStart = true;
                else
                  Setts.ConnectAfterStart = false;
                if ((int)ReadWork.GetValue("dontupd", 0) != 0)
                  Setts.DontUpd = true;
                else
                  Setts.DontUpd = false;
                // A missing command string loads as an empty string rather than null.
                StrForSendCmd.tb01 = (string)ReadWork.GetValue("str_for_send_cmd_tb01", "");
                StrForSendCmd.tb02 = (string)ReadWork.GetValue("str_for_send_cmd_tb02", "");
                StrForSendCmd.tb03 = (string)ReadWork.GetValue("str_for_send_cmd_tb03", "");
                StrForSendCmd.tb04 = (string)ReadWork.GetValue("str_for_send_cmd_tb04", "");
                StrForSendCmd.tb05 = (string)ReadWork.GetValue("str_for_send_cmd_tb05", "");
                StrForSendCmd.tb06 = (string)ReadWork.GetValue("str_for_send_cmd_tb06", "");
                StrForSendCmd.tb07 = (string)ReadWork.GetValue("str_for_send_cmd_tb07", "");
                StrForSendCmd.tb08 = (string)ReadWork.GetValue("str_for_send_cmd_tb08", "");
                StrForSendCmd.tb09 = (string)ReadWork.GetValue("str_for_send_cmd_tb09", "");
                StrForSendCmd.tb10 = (string)ReadWork.GetValue("str_for_send_cmd_tb10", "");
                StrForSendCmd.tb11 = (string)ReadWork.GetValue("str_for_send_cmd_tb11", "");
                StrForSendCmd.tb12 = (string)ReadWork.GetValue("str_for_send_cmd_tb12", "");
                StrForSendCmd.tb13 = (string)ReadWork.GetValue("str_for_send_cmd_tb13", "");
                StrForSendCmd.tb14 = (string)ReadWork.GetValue("str_for_send_cmd_tb14", "");
                StrForSendCmd.tb21 = (string)ReadWork.GetValue("str_for_send_cmd_tb21", "");
                StrForSendCmd.tb22 = (string)ReadWork.GetValue("str_for_send_cmd_tb22", "");
                StrForSendCmd.tb23 = (string)ReadWork.GetValue("str_for_send_cmd_tb23", "");
                StrForSendCmd.tb24 = (string)ReadWork.GetValue("str_for_send_cmd_tb24", "");
                StrForSendCmd.tb25 = (string)ReadWork.GetValue("str_for_send_cmd_tb25", "");
                StrForSendCmd.tb26 = (string)ReadWork.GetValue("str_for_send_cmd_tb26", "");
                StrForSendCmd.tb27 = (string)ReadWork.GetValue("str_for_send_cmd_tb27", "");
                StrForSendCmd.tb28 = (string)ReadWork.GetValue("str_for_send_cmd_tb28", "");
                StrForSendCmd.tb29 = (string)ReadWork.GetValue("str_for_send_cmd_tb29", "");
                StrForSendCmd.tb30 = (string)ReadWork.GetValue("str_for_send_cmd_tb30", "");
                StrForSendCmd.tb31 = (string)ReadWork.GetValue("str_for_send_cmd_tb31", "");
                StrForSendCmd.tb32 = (string)ReadWork.GetValue("str_for_send_cmd_tb32", "");
                StrForSendCmd.tb33 = (string)ReadWork.GetValue("str_for_send_cmd_tb33", "");
                StrForSendCmd.tb34 = (string)ReadWork.GetValue("str_for_send_cmd_tb34", "");
            }
            // Close runs after both branches; if CreateSubKey returned null, ReadWork is still
            // null here and the call throws, which the empty catch absorbs so that loading
            // finishes quietly.
            try
            {
                ReadWork.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes every setting from Setts and StrForSendCmd back into the key and overwrites each
        /// value; it only opens an existing key and never creates one, so it depends on LoadReg
        /// having run first.
        /// </summary>
        public static void SaveReg()
        {
            // The true argument asks for a writable handle, without which SetValue would throw;
            // null means the key is missing or could not be opened, and then the whole write is
            // skipped.
            RegistryKey WriteWork = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(ConstApp.strRegKey, true);
            if (!(WriteWork is null))
            {
                WriteWork.SetValue("port", ( object )Setts.PortName, RegistryValueKind.String);
                WriteWork.SetValue("speed", ( object )Setts.BaudRate, RegistryValueKind.DWord);
                WriteWork.SetValue("logViewProg", ( object )Setts.LogViewProg, RegistryValueKind.DWord);
                WriteWork.SetValue("logToFile", ( object )Setts.LogToFile, RegistryValueKind.DWord);
                WriteWork.SetValue("timeView", ( object )Setts.TimeView, RegistryValueKind.DWord);
                WriteWork.SetValue("timeToFile", ( object )Setts.TimeToFile, RegistryValueKind.DWord);
                WriteWork.SetValue("unprint", ( object )Setts.UnPrint, RegistryValueKind.DWord);
                // Unlike the first-run branch, this stores Setts.PathLog, the path currently in
                // use.
                WriteWork.SetValue("pathLog", ( object )Setts.PathLog, RegistryValueKind.String);
                WriteWork.SetValue("portlog", ( object )Setts.LogPorts, RegistryValueKind.DWord);
                WriteWork.SetValue("crlf", ( object )Setts.CrLf, RegistryValueKind.DWord);
                WriteWork.SetValue("dark", ( object )Setts.Dark, RegistryValueKind.DWord);
                WriteWork.SetValue("connstart", ( object )Setts.ConnectAfterStart, RegistryValueKind.DWord);
                WriteWork.SetValue("dontupd", ( object )Setts.DontUpd, RegistryValueKind.DWord);
                // Each name must match its read in LoadReg exactly, or the value loads as an empty
                // string on the next start.
                WriteWork.SetValue("str_for_send_cmd_tb01", ( object )StrForSendCmd.tb01, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb02", ( object )StrForSendCmd.tb02, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb03", ( object )StrForSendCmd.tb03, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb04", ( object )StrForSendCmd.tb04, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb05", ( object )StrForSendCmd.tb05, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb06", ( object )StrForSendCmd.tb06, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb07", ( object )StrForSendCmd.tb07, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb08", ( object )StrForSendCmd.tb08, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb09", ( object )StrForSendCmd.tb09, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb10", ( object )StrForSendCmd.tb10, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb11", ( object )StrForSendCmd.tb11, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb12", ( object )StrForSendCmd.tb12, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb13", ( object )StrForSendCmd.tb13, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb14", ( object )StrForSendCmd.tb14, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb21", ( object )StrForSendCmd.tb21, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb22", ( object )StrForSendCmd.tb22, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb23", ( object )StrForSendCmd.tb23, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb24", ( object )StrForSendCmd.tb24, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb25", ( object )StrForSendCmd.tb25, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb26", ( object )StrForSendCmd.tb26, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb27", ( object )StrForSendCmd.tb27, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb28", ( object )StrForSendCmd.tb28, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb29", ( object )StrForSendCmd.tb29, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb30", ( object )StrForSendCmd.tb30, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb31", ( object )StrForSendCmd.tb31, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb32", ( object )StrForSendCmd.tb32, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb33", ( object )StrForSendCmd.tb33, RegistryValueKind.String);
                WriteWork.SetValue("str_for_send_cmd_tb34", ( object )StrForSendCmd.tb34, RegistryValueKind.String);
            }
            // As in LoadReg, a null handle makes Close throw and the empty catch absorbs it, so a
            // failed open ends the save without any error.
            try
            {
                WriteWork.Close();
            }
            catch (Exception)
            {
            }
        }

    }
}
