/*
 * Keeps one string value named "port" under the current user's Software\SelvaTec3 registry key,
 * moving it to and from the static portName field or a string the caller passes in. Each method
 * opens the key, reads or writes the value, and then closes the key inside a try block that
 * swallows any exception.
 */
using System;
using Microsoft.Win32;

internal static class FormReg {
    static String strreg = "Software\\SelvaTec3";
    static String portName = "sdx";

    public static void LoadReg() {
        RegistryKey key = Registry.CurrentUser.OpenSubKey(strreg);

        if (key == null) {
            key = Registry.CurrentUser.CreateSubKey(strreg);
            if (key != null) {
                key.SetValue("port", portName, RegistryValueKind.String);

            }
		} else {
			// An existing key with no "port" value yields "COM1". A newly created key instead gets
			// the current portName written into it.
			portName = (String)key.GetValue("port", "COM1");
        }
        try {
            key.Close();
        } catch {
        }
    }
    //---------------------------------------------------------------------------
    public static String GetB2(String def) {
        String s = def;
        RegistryKey key = Registry.CurrentUser.OpenSubKey(strreg);

        if (key == null)
        {
            key = Registry.CurrentUser.CreateSubKey(strreg);
            if (key != null)
            {
                key.SetValue("port", def, RegistryValueKind.String);
            }
        }
        else
        {
            s = (String)key.GetValue("port", def);
            // An empty stored value counts as unset. The read-only handle is closed and the key is
            // reopened writable so that def can be stored and also returned.
            if (s == "")
            {
                s = def;
                key.Close();
                key = Registry.CurrentUser.OpenSubKey(strreg, true);
                key.SetValue("port", def, RegistryValueKind.String);

            }
        }
        try
        {
            key.Close();
        }
        catch {}
        return (s);
    }



    //---------------------------------------------------------------------------
    public static void SaveReg() {

        // Opened writable. If the key does not exist, nothing is written and no key is created.
        RegistryKey key = Registry.CurrentUser.OpenSubKey(strreg, true);
		if (key != null) {
			key.SetValue("port", portName, RegistryValueKind.String);
		}
        try {
            key.Close();
        } catch {
        }
    }
    //---------------------------------------------------------------------------
    public static void SetB2(String s) {
        RegistryKey key = Registry.CurrentUser.OpenSubKey(strreg, true);
        if (key != null) {
            key.SetValue("port", s, RegistryValueKind.String);
        }
        try {
            key.Close();
        } catch {
        }
    }

    //---------------------------------------------------------------------------
}
