/*
 * Decides whether a firmware file fits the connected device by comparing the device's reported
 * identity with the file's target name, both read from conn. CheckDevAndFile returns 1 when the
 * file fits, or shows a message box and returns 0 when it does not.
 */
using System;
using System.Windows.Forms;

static class CheckDevice{

    public static int CheckDevAndFile()
    {
        // Each entry is 14 characters: a four-character type, eight spaces and a two-character
        // code, the same layout as the first 14 characters of conn.strDeviceFact.
        string[] DevType= { "2127        14","2128        12","2025        01","21xx        11","21xx        12","21xx        13","21xx        14","8516        01","8516        02","8516        03","PB46        02","boot        06",
                            "212P        11","212P        12","212P        13","212P        14","2025        02","PB46        01" };
        // Stays "unknown" unless the device string is longer than 18 characters. "unknown" matches
        // no table entry, so the file then passes only if conn.strNameDevice is identical to it.
        string strDevFact = "unknown";
        int ok = 1;
        if ((conn.strDeviceFact != "")&&(conn.strDeviceFact.Length>18))
        {
            strDevFact = conn.strDeviceFact.Substring(0,14);
        }
        // When conn.dg2010 is nonzero the check is skipped and the file is accepted.
        if ((conn.dg2010 == 0)&&(strDevFact != conn.strNameDevice))
        {
            // Because && binds tighter than ||, each line is one (device, file) pair that differs
            // yet is accepted. A device reporting DevType[11] accepts any file.
            if (!(
                (strDevFact == DevType[4]) && (conn.strNameDevice == DevType[1])  ||
                (strDevFact == DevType[3]) && (conn.strNameDevice == DevType[12]) ||
                (strDevFact == DevType[4]) && (conn.strNameDevice == DevType[13]) ||
                (strDevFact == DevType[5]) && (conn.strNameDevice == DevType[14]) ||
                (strDevFact == DevType[6]) && (conn.strNameDevice == DevType[15]) ||
                (strDevFact == DevType[0]) && (conn.strNameDevice == DevType[15]) ||
                (strDevFact == DevType[2]) && (conn.strNameDevice == DevType[16]) ||
                (strDevFact == DevType[7]) && (conn.strNameDevice == DevType[8]) ||
                (strDevFact == DevType[8]) && (conn.strNameDevice == DevType[7]) ||
                (strDevFact == DevType[8]) && (conn.strNameDevice == DevType[9]) ||
                (strDevFact == DevType[9]) && (conn.strNameDevice == DevType[8]) ||
                (strDevFact == DevType[10]) && (conn.strNameDevice == DevType[17]) ||
                (strDevFact == DevType[11]) 
                ))
            {
                ok = 0;
            }  
        }

        if (ok == 0)
        {
            string strDev;
            string strProg;
            // Turns "2127        14" into "2127v14": the text before the first space, then "v",
            // then the characters from index 12.
            if (strDevFact != "unknown")
            {
                int q = strDevFact.IndexOf(' ');
                strDev = strDevFact.Substring(0, q);
                strDev = strDev + "v";
                strDev = strDev + strDevFact.Substring(12);
            }
            else
            {
                strDev = strDevFact;
            }
            // Assumes conn.strNameDevice has the same 14-character layout, with a space after the
            // type.
            int  k = conn.strNameDevice.IndexOf(' ');
            strProg = conn.strNameDevice.Substring(0, k);
            strProg = strProg + "v";
            strProg = strProg + conn.strNameDevice.Substring(12);
            MessageBox.Show("Этот файл прошивки не подходит. Файл для "+strProg+", устройство - "+strDev );

            return 0;
        }
        return 1;
        }


}
