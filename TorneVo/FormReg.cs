/*
 * Keeps the classSet settings in the current user's registry under const_app.strRegKey. LoadReg
 * runs first: if the key is missing it resets classSet to its defaults and writes them out,
 * storing the user's Documents folder as the log path; otherwise it reads each value back into
 * classSet, with a fixed fallback for any value that is absent. SaveReg writes the same thirteen
 * values, but only into a key that already exists, so it relies on LoadReg having created it.
 */
using System;
using Microsoft.Win32;

namespace TorneVo
{
    static class FormReg
    {
        public static void LoadReg()
        {
            // Documents folder path, used both as the first-run log path and as the fallback when
            // "pathLog" is absent.
            string str = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // Opened read-only; a missing key comes back as null, which selects the first-run
            // branch.
            RegistryKey key = Registry.CurrentUser.OpenSubKey(const_app.strRegKey);
            if (key == null)
            {
                classSet.InitDefault();
                // CreateSubKey can still return null, so nothing is written in that case and
                // classSet keeps only its defaults.
                key = Registry.CurrentUser.CreateSubKey(const_app.strRegKey);
                if (key != null)
                {
                    key.SetValue("port", classSet.portName, RegistryValueKind.String);
                    key.SetValue("speed", classSet.BaudOfPort, RegistryValueKind.DWord);
                    key.SetValue("logViewProg", classSet.LogViewProg, RegistryValueKind.DWord);
                    key.SetValue("logToFile", classSet.LogToFile, RegistryValueKind.DWord);
                    key.SetValue("timeView", classSet.TimeView, RegistryValueKind.DWord);
                    key.SetValue("timeToFile", classSet.TimeToFile, RegistryValueKind.DWord);
                    key.SetValue("indlastDevice", classSet.IndexOfDevice, RegistryValueKind.DWord);
                    key.SetValue("dgdiag", classSet.DGDbgLog, RegistryValueKind.DWord);
                    key.SetValue("unprint", classSet.UnPrint, RegistryValueKind.DWord);
                    // Writes the Documents path directly rather than classSet.PathLog.
                    key.SetValue("pathLog", str, RegistryValueKind.String);
                    key.SetValue("portlog", classSet.LogPorts, RegistryValueKind.DWord);
                    key.SetValue("binfile", classSet.BinFile, RegistryValueKind.DWord);
                    key.SetValue("crlf", classSet.CrLf, RegistryValueKind.DWord);
                }
            }
            else
            {
                // Fallbacks apply only to a single missing value; a value stored with another
                // registry type makes the cast throw InvalidCastException, which nothing here
                // catches.
                classSet.portName = (string)key.GetValue("port", "COM1");
                classSet.BaudOfPort = (int)key.GetValue("speed", 57600);
                classSet.LogViewProg = (int)key.GetValue("logViewProg", 0);
                classSet.LogToFile = (int)key.GetValue("logToFile", 0);
                classSet.TimeView = (int)key.GetValue("timeView", 0);
                classSet.TimeToFile = (int)key.GetValue("timeToFile", 0);
                classSet.IndexOfDevice = (int)key.GetValue("indlastDevice", 0);
                classSet.DGDbgLog = (int)key.GetValue("dgdiag", 0x100);
                classSet.UnPrint = (int)key.GetValue("unprint", 0);
                classSet.PathLog = (string)key.GetValue("pathLog", str);
                classSet.LogPorts = (int)key.GetValue("portlog", 0);
                classSet.BinFile = (int)key.GetValue("binfile", 0);
                classSet.CrLf = (int)key.GetValue("crlf", 0);
            }
            // If both opening and creating failed, key is null and Close throws
            // NullReferenceException, which the empty catch discards.
            try
            {
                key.Close();
            }
            catch { }
        }

        public static void SaveReg()
        {
            // Opened writable; if the key is absent nothing is saved and no error is raised.
            RegistryKey key = Registry.CurrentUser.OpenSubKey(const_app.strRegKey, true);
            if (key != null)
            {
                key.SetValue("port", classSet.portName, RegistryValueKind.String);
                key.SetValue("speed", classSet.BaudOfPort, RegistryValueKind.DWord);
                key.SetValue("logViewProg", classSet.LogViewProg, RegistryValueKind.DWord);
                key.SetValue("logToFile", classSet.LogToFile, RegistryValueKind.DWord);
                key.SetValue("timeView", classSet.TimeView, RegistryValueKind.DWord);
                key.SetValue("timeToFile", classSet.TimeToFile, RegistryValueKind.DWord);
                key.SetValue("indlastDevice", classSet.IndexOfDevice, RegistryValueKind.DWord);
                key.SetValue("dgdiag", classSet.DGDbgLog, RegistryValueKind.DWord);
                key.SetValue("unprint", classSet.UnPrint, RegistryValueKind.DWord);
                key.SetValue("pathLog", classSet.PathLog, RegistryValueKind.String);
                key.SetValue("portlog", classSet.LogPorts, RegistryValueKind.DWord);
                key.SetValue("binfile", classSet.BinFile, RegistryValueKind.DWord);
                key.SetValue("crlf", classSet.CrLf, RegistryValueKind.DWord);
            }
            // Same as in LoadReg: a null key makes Close throw, and the empty catch discards it.
            try
            {
                key.Close();
            }
            catch { }
        }
    }
}
