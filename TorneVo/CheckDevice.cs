/*
 * Checks that the firmware file fits the connected device by comparing the identity string the
 * device reported (Connection.strDeviceFact) with the one expected for the file
 * (Connection.strNameDevice). It first sets a family flag for the 206–209 family, then walks a
 * fixed list of accepted reported/expected pairs. On a mismatch it shows a message box naming both
 * sides in short form and returns 0; otherwise it returns 1.
 */
using System.Windows.Forms;

// checkes device in a file with a device number

static class CheckDevice
{
    /// <summary>
    /// Connection.strNameDevice must be at least 14 characters, or the Substring calls throw. When
    /// Device2010Flag is nonzero, the comparison is skipped and the method returns 1.
    /// </summary>
    public static int CheckDevAndFile()
    {
        // Placeholder kept when nothing usable was reported. It is 7 characters long, so
        // Substring(0, 4) still works on it.
        string str = "unknown";
        int res = 0;
        bool f_206x = false;
        if (Connection.strDeviceFact != "")
        {
            if (Connection.strDeviceFact.Length > 18)
            {
                // Only a reported string longer than 18 characters is used, cut to its first 14. A
                // shorter one leaves str as "unknown".
                str = Connection.strDeviceFact.Substring(0, 14);
            }
        }
        string prGet = str.Substring(0, 4);
        string prNeed = Connection.strNameDevice.Substring(0, 4); ;
        // The key is made of characters 0–1, 3 and 12–13. It ignores the third digit and the
        // middle, e.g. "206         02" gives "20 02". For "unknown" the key stays 7 characters,
        // so it never equals a 5-character expected key.
        string checksumGet = (str.Length >= 14) ? str.Substring(0, 2) + str.Substring(3, 1) + str.Substring(12, 2) : str;
        string checksumNeed = Connection.strNameDevice.Substring(0, 2) + Connection.strNameDevice.Substring(3, 1) + Connection.strNameDevice.Substring(12, 2);
        
        // The family rule only applies when both reported and expected prefixes are one of
        // 206–209, each followed by a space.
        if( ((prGet == "206 ") || (prGet == "207 ") || (prGet == "208 ") || (prGet == "209 ")) &&
            ((prNeed == "206 ") || (prNeed == "207 ") || (prNeed == "208 ") || (prNeed == "209 ")))
        {
            // A matching key accepts, e.g., a 207 device with a 209 file when their last two
            // characters agree. A 206 device whose key is "20 02" or "20 03" is accepted against
            // any family member.
            if (checksumGet == checksumNeed) f_206x = true;
            else if((prGet == "206 ") && (checksumGet == "20 02")) f_206x = true;
            else if ((prGet == "206 ") && (checksumGet == "20 03")) f_206x = true;
        }
		
        if ((Connection.Device2010Flag == 0) && (str != Connection.strNameDevice))
        {
            // Each empty branch is an accepted (reported, expected) pair. The pairs are one-way
            // unless listed both ways, as for 8516 01/02. A reported "boot        06" accepts any
            // file.
            if ((str == "21xx        12") && (Connection.strNameDevice == "2128        12")) ;
            else if ((str == "21xx        11") && (Connection.strNameDevice == "212P        11")) ;
            else if ((str == "21xx        12") && (Connection.strNameDevice == "212P        12")) ;
            else if ((str == "21xx        13") && (Connection.strNameDevice == "212P        13")) ;
            else if ((str == "21xx        14") && (Connection.strNameDevice == "212P        14")) ;
            else if ((str == "2127        14") && (Connection.strNameDevice == "212P        14")) ;
            else if ((str == "2025        01") && (Connection.strNameDevice == "2025        02")) ;
            else if ((str == "206         01") && (Connection.strNameDevice == "206         02")) ;
            else if ((str == "206         01") && (Connection.strNameDevice == "206         03")) ;
            else if ((str == "206         02") && (Connection.strNameDevice == "206         03")) ;
            else if ((str == "8516        01") && (Connection.strNameDevice == "8516        02")) ;
            else if ((str == "8516        02") && (Connection.strNameDevice == "8516        01")) ;
            else if ((str == "8516        02") && (Connection.strNameDevice == "8516        03")) ;
            else if ((str == "8516        03") && (Connection.strNameDevice == "8516        02")) ;
            else if ((str == "PB46        02") && (Connection.strNameDevice == "PB46        01")) ;
            else if( (str == "boot        06")) ;
            else if (f_206x) ;
            else
            {
                res = 1;
            }
        }
        if (res != 0)
        {
            string strUnknown;
            if (str != "unknown")
            {
                // Short form is the first four characters, a 'v', then the characters from index
                // 12, e.g. "206         02" becomes "206 v02".
                strUnknown = str.Substring(0, 4);
                strUnknown += 'v';
                strUnknown += str.Substring(12);
            }
            else
            {
                strUnknown = str;
            }
            string prgft = Connection.strNameDevice.Substring(0, 4);
            prgft += 'v';
            prgft += Connection.strNameDevice.Substring(12);
            string err1 = "Этот файл прошивки не подходит.";
            string err2 = " Файл для " + prgft;
            string err3 = ", устройство - " + strUnknown;
            MessageBox.Show(err1+err2 + err3);
            return 0;
        }
        else 
            return 1;
    }
}
