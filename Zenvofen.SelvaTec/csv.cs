/*
 * Converts between user lists in delimited text files and a byte dump made of fixed-size per-user
 * records, whose layout depends on the device model. CheckCsv must first accept a model name and
 * store it. FileInit then derives from that name the shared static layout: record count, start
 * offset, record size, field offsets, column flags and the out adjustment. Every parser and writer
 * reads this layout. Csv2Nvp picks a model-specific parser that fills records in the caller's
 * buffer, and Nvp2Csv picks a model-specific writer whose text is then saved with WriteToFile.
 * Because the layout is static shared state, each conversion follows the last name accepted by
 * CheckCsv.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

using Zenvofen.SelvaTec;

internal static class Csv {

    /// <summary>
    /// Field separator. Writers append the whole string, while parsers split on its first character
    /// only and fall back to ';' when it is empty.
    /// </summary>
    static String separator = ";";
    static String fileCsvExt = "CSV";
    //---------------------------------------------------------------------------
	private static String deviceName;
    /// <summary>
    /// Number of user records in the current layout. Zero makes every parser and writer return at
    /// once without touching the buffer or building text.
    /// </summary>
    private static int maxUser = 0;
    /// <summary>
    /// Byte offset of the first user record inside the dump buffer.
    /// </summary>
    private static int indDump = 0;
    /// <summary>
    /// indTel and the other ind fields after indMul are byte offsets inside a single record, added
    /// to the record's start address.
    /// </summary>
    private static int indTel = 0;
    /// <summary>
    /// Size of one record in bytes. The record for CSV id k starts at indDump + (k - 1) * indMul,
    /// so for a 64-byte layout id 3 starts at 5120 + 2 * 64 = 5248.
    /// </summary>
    private static int indMul = 16;
    private static int indBrelok = 0;
    private static int indOut = 0;
    private static int indDescr = 0;
    private static int indTm = 0;
    private static int indAdmin = 0;
    private static int indDebt = 0;
    private static int indGrp = 0;

    /// <summary>
    /// Column flags, set to 0 or 1 by FileInit. The 2025v8 parser and writer and Nvp2Csv_1025 test
    /// them to decide which optional columns to read or emit.
    /// </summary>
    private static int fieldDescr = 0;
    private static int fieldBrelok = 0;
    private static int fieldTm = 0;
    private static int fieldAdmin = 0;
    private static int fieldDebt = 0;
    private static int fieldGrp = 0;

    /// <summary>
    /// When nonzero, out is stored one lower than it appears in the CSV. Parsers decrement and
    /// writers increment, so CSV values 1 to 5 become stored 0 to 4.
    /// </summary>
    private static int ctrlInc = 0;
    //---------------------------------------------------------------------------
    public static void Init(String fileCsv1, String separ)
    {
        // Changes the separator for every later parse and write.
        fileCsvExt = fileCsv1;
        separator = separ;
    }

    //---------------------------------------------------------------------------
    public static String FileInit(String file, int max_users) {

        // Derives the record layout from the name that CheckCsv stored, not from the file. The
        // result is written into the static fields that the converters read. It returns the first
        // eight characters of the name, or null when the file name ends in NVP. deviceName must
        // hold at least eight characters, otherwise the Substring calls throw.
        String s = GetFileExt(file);
        String dev_name = deviceName.Substring(0, 6);
        String dev_name2 = deviceName.Substring(0, 8);
        // Only maxUser is reset here. The other layout fields keep their values from an earlier
        // call unless the chosen branch assigns them.
        maxUser = 0;
        // An NVP extension returns null before any layout is chosen, and Csv2Nvp and Nvp2Csv treat
        // null as failure.
        if (s == "NVP") {
            return null;
        }

        // 1020 records of 16 bytes, using only phone at offset 0 and out at offset 8. All column
        // flags and ctrlInc are cleared.
        if (dev_name == "NV1025")
        {
            maxUser = 1020;
            indDump = 5120;
            indMul = 16;
            indTel = 0;
            indOut = 8;
            indDescr = 0;
            fieldDescr = 0;
            fieldBrelok = 0;
            fieldTm = 0;
            fieldAdmin = 0;
            fieldDebt = 0;
            fieldGrp = 0;
            ctrlInc = 0;
        } else if (dev_name == "NV2025")
        {
            Tracex.x("dev_name = {0}, {1}",dev_name, deviceName);
            // The record count comes from the caller's max_users rather than a fixed number. With
            // 64-byte records the phone of id 2 starts at 5120 + 1 * 64 + 48 = 5232. indAdmin and
            // indDebt share byte 58 so that admin and block pack into one byte.
            if (dev_name2 == "NV2025v9")
            {
                maxUser = max_users;
                indDump = 5120;
                indMul = 64;
                indTel = 48;
                indOut = 56;
                indTm = 33;
                indAdmin = 58;
                indDebt = 58;
                indGrp = 57;
                indBrelok = 43;
                indDescr = 0;
                fieldDescr = 1;
                fieldBrelok = 1;
                fieldTm = 0;
                fieldAdmin = 1;
                fieldDebt = 1;
                fieldGrp = 1;
                ctrlInc = 1;
            }
            else
            {
                // Every other NV2025 name gets 2040 records and a tm field at offset 33 in place
                // of admin and grp. indAdmin, indDebt and indGrp are not assigned in this branch.
                maxUser = 2040;
                indDump = 5120;
                indMul = 64;
                indTel = 48;
                indOut = 56;
                indTm = 33;
                indBrelok = 43;
                indDescr = 0;
                fieldDescr = 1;
                fieldBrelok = 1;
                fieldTm = 1;
                fieldAdmin = 0;
                fieldDebt = 0;
                fieldGrp = 0;
                ctrlInc = 0;
            }

        }
        else if (dev_name == "NV1035")
        {
            Tracex.x("dev_name = {0}, {1}", dev_name, deviceName);
            // All four NV1035 versions use the same offsets: phone 0, out 8, grp 9 and description
            // 32. They differ only in maxUser and, for v4, a cleared fieldGrp. A version other
            // than v1 to v4 matches no branch, so maxUser stays 0.
            if (dev_name2 == "NV1035v1")
            {
                maxUser = 3000;
                indDump = 5120;
                indMul = 64;
                indTel = 0;
                indOut = 8;
                indGrp = 9;
                indDescr = 32;
                fieldDescr = 1;
                fieldBrelok = 0;
                fieldTm = 0;
                fieldAdmin = 0;
                fieldDebt = 0;
                fieldGrp = 1;
                ctrlInc = 1;
            }
            else if (dev_name2 == "NV1035v2")
            {
                maxUser = 5000;
                indDump = 5120;
                indMul = 64;
                indTel = 0;
                indOut = 8;
                indDescr = 32;
                indGrp = 9;
                fieldDescr = 1;
                fieldBrelok = 0;
                fieldTm = 0;
                fieldAdmin = 0;
                fieldDebt = 0;
                fieldGrp = 1;
                ctrlInc = 1;
            }
            else if (dev_name2 == "NV1035v3")
            {
                maxUser = 3000;
                indDump = 5120;
                indMul = 64;
                indTel = 0;
                indOut = 8;
                indDescr = 32;
                indGrp = 9;
                fieldDescr = 1;
                fieldBrelok = 0;
                fieldTm = 0;
                fieldAdmin = 0;
                fieldDebt = 0;
                fieldGrp = 1;
                ctrlInc = 1;
            }
            else if (dev_name2 == "NV1035v4")
            {
                maxUser = 5000;
                indDump = 5120;
                indMul = 64;
                indTel = 0;
                indOut = 8;
                indDescr = 32;
                indGrp = 9;
                fieldDescr = 1;
                fieldBrelok = 0;
                fieldTm = 0;
                fieldAdmin = 0;
                fieldDebt = 0;
                fieldGrp = 0;
                ctrlInc = 1;
            }

        }
        else if (dev_name == "NV1045")
        {
            Tracex.x("dev_name = {0}, {1}", dev_name, deviceName);
            // Same layout as NV1035v1. Any other NV1045 version matches no branch and leaves
            // maxUser at 0.
            if (dev_name2 == "NV1045v1")
            {
                maxUser = 3000;
                indDump = 5120;
                indMul = 64;
                indTel = 0;
                indOut = 8;
                indDescr = 32;
                indGrp = 9;
                fieldDescr = 1;
                fieldBrelok = 0;
                fieldTm = 0;
                fieldAdmin = 0;
                fieldDebt = 0;
                fieldGrp = 1;
                ctrlInc = 1;
            }

        }
        
        // Returned even when no branch matched. Callers then stop because maxUser is zero.
        return dev_name2;
    }
    //---------------------------------------------------------------------------
	public static String GetFileExt(String fileName) {

        // Takes the last three characters, upper-cased, as the extension; for example "users.csv"
        // gives "CSV". Names shorter than four characters give "".
        String extension = "";
        int n = fileName.Length;
        if (n < 4) {
            extension = "";
        } else {
            n -= 3;
            extension = fileName.Substring(n);
            extension = extension.ToUpper();
        }
        return (extension);
    }
    //---------------------------------------------------------------------------
    public static String CreateFileNvp(String fileName) {
        String s;
        // Replaces the last four characters with ".nvp", so "a.csv" becomes "a.nvp". A name
        // shorter than four characters makes Substring throw.
        int n = fileName.Length;
        n -= 4;
        s = fileName.Substring(0, n) + ".nvp";
        return s;
    }
    //---------------------------------------------------------------------------
	public static bool CheckCsv(String devName) {
        // Accepts names of at least eight characters whose first six are one of the four known
        // models, and saves the full name in deviceName for FileInit. A rejected name clears
        // deviceName, so any later FileInit call throws on its Substring.
        bool ret = false;
        deviceName = "";
        if (devName.Length < 8)
        {
            return false;
        }
        String s = devName.Substring(0,6);
        if (s == "NV1025")
        {
            ret = true;
        }
        else if (s == "NV2025")
        {
            ret = true;
        }
        else if (s == "NV1035")
        {
            ret = true;
        }
        else if (s == "NV1045")
        {
            ret = true;
        }
        if (ret)
        {
            deviceName = devName;
        }
        return ret;
    }
    //---------------------------------------------------------------------------
    public static void WriteToFile(String file, Byte[] buf, int len)
    {
        // Creates or truncates the file, then writes the first len bytes one at a time. Any
        // exception, including a len larger than buf, is swallowed and can leave a partly written
        // file.
        try
        {
            using (FileStream stream = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                for (int i = 0; i < len; i++)
                {
                    stream.WriteByte(buf[i]);
            
                }
            }
        }
        catch { }

    }
    public static String ReadFromFile(String file)
    {
        // Returns "" when the file cannot be read, so a missing file and an empty one look alike.
        String s = "";
        try
        {
            s = File.ReadAllText(file);
        }
        catch { }
        return s;
    }
    public static void WriteToFile(String file, String s)
    {
        // Encodes with the system default code page, the same encoding the parsers read with, so
        // text written here reads back unchanged through Csv2Nvp.
        int len = Encoding.Default.GetByteCount(s);
        Byte[] buf = new Byte[len];

        buf = Encoding.Default.GetBytes(s);

        try
        {
            using (FileStream stream = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                for (int i = 0; i < len; i++)
                {
                    stream.WriteByte(buf[i]);

                }
            }
        }
        catch { }
        return;
    }

    public static int Save(String file, Byte src, int len_src)
    {
        return 0;


    }


    //---------------------------------------------------------------------------
    public static void Str2Tel(ref Byte[] buf, int offset, String tel)
    {
        // Packs a phone string of 1 to 15 bytes into 8 bytes, two 4-bit codes per byte with the
        // first character in the high nibble. Digits become 0 to 9, '+' becomes 10, and 11 ends
        // the number. An empty string or one longer than 15 bytes leaves buf unchanged.
        int len = Encoding.Default.GetByteCount(tel);
        if (len == 0 || len > 15)
        {
            return;
        }
        Byte[] buf1 = Encoding.Default.GetBytes(tel);

        Byte[] dst = new Byte[16];
        int i;
        int D;
        int N = 0;

        int ex = 0;
        // Clearing the staging bytes makes every nibble after the terminator 0.
        for (i = 0; i < 16; i++)
        {
            dst[i] = 0;
        }
        for (i = 0; i < len; i++)
        {
            ex = 0;
            N = (int)buf1[i];
            if (N == 43)
            {
                D = 10;
            }
            else if (N >= 48 && N <= 57)
            {
                D = N - 48;
            }
            else
            {
                // Any other character is stored as the terminator 11 and stops packing. For
                // example, "12a3" stores 0x12, 0xB0 and then zeros.
                D = 11;
                ex = 1;
            }
            if ((i & 1) == 0)
            {
                dst[i / 2] = (Byte)(D << 4);
            }
            else
            {
                dst[i / 2] = (Byte)(dst[i / 2] + (Byte)D);
            }

            if (ex != 0)
            {
                break;
                
            }

        }
        // After a full string, i equals len and the terminator goes into the next nibble. "+12"
        // gives 0xA1, 0x2B and then zeros. The 15-byte limit keeps this terminator within the 8
        // bytes copied out.
        if (ex == 0)
        {
            D = 11;
            if ((i & 1) == 0)
            {
                dst[i / 2] = (Byte)(D << 4);
            }
            else
            {
                dst[i / 2] = (Byte)(dst[i / 2] + (Byte)D);
            }

        }
        // Only 8 of the 16 staging bytes are copied, so offset + 8 must not exceed buf's length.
        for (i = 0; i < 8; i++)
        {
            buf[offset + i] = dst[i];
        }
    }

    public static String Tel2Str(Byte[] buf, int offset) {
        // Reverses Str2Tel by reading up to 16 nibbles, high before low, and stopping at the first
        // 11. 10 becomes '+' and any other value becomes '0' plus the value. Text is returned only
        // when a terminator was found after at least one character. An all-zero record contains no
        // 11 nibble and therefore reads as "", and so does a record whose first nibble is 11.
        int a, d;
        int n = 0;
        Byte[] dst = new Byte[16];
        String f;
        int p = 0;
        for(int i = 0 ; i < 8; i++)
        {
            p = 0;
            a = buf[i + offset] >> 4;
            if (a == 0xb)
            {
                p = 1;
                break;
            }
            if (a == 10)
            {
                d = 0x2b;
            }
            else
            {
                d = a + 48;
            }
            dst[n++] = (Byte)d;
            a = buf[i + offset] & 0xF;
            if (a == 0xb)
            {
                p = 1;
                break;
            }
            if (a == 10)
            {
                d = 0x2b;
            }
            else
            {
                d = a + 48;
            }
            dst[n++] = (Byte)d;
        }
        if (p != 0 && n != 0)
        {
             f = Encoding.Default.GetString(dst, 0, n);
        }
        else{
            f = "";
        }
        return f;
    }

    public static int Csv2Nvp_2025v9(String fileSrc, ref Byte[] dst, int max_users)
    {
        // Fills NV2025v9 records in dst from the CSV. It returns 0 if the layout is empty, the
        // file cannot be read, or the first non-empty line's first field is not "id". It returns 1
        // once any later line with two or more fields is seen.
        int n = 0;
        // Recomputes the layout from deviceName; fileSrc only matters for the NVP check.
        FileInit(fileSrc, max_users);
        if (maxUser == 0)
        {
            return (0);
        }
        // RemoveEmptyEntries drops blank lines, so i counts only non-empty lines and i == 0 is the
        // header line.
        String[] separatingStrings = { "\r\n", "\r", "\n" };

        char sp = separator.Length > 0 ? separator[0] : ';';
        char[] del_char = { sp };

        int f = 0;
        Byte b;
        string[] words;

        int cnt = 0;
        Byte[] old = new Byte[32];
        int brelok;
        int admin = 0;
        int block = 0;
        int grp = 1;

        try
        {
            words = File.ReadAllText(fileSrc, Encoding.Default).Split(separatingStrings, StringSplitOptions.RemoveEmptyEntries);
            cnt = words.Length;
        }
        catch
        { return 0; }
        for (int i = 0; i < cnt; i++)
        {
            string[] words2 = { "" };
            try
            {
                words2 = words[i].Split(del_char, StringSplitOptions.None);
            }
            catch
            {
            }
            // Lines with fewer than two fields are skipped. When the first line is one of them, no
            // "id" check takes place.
            if (words2.Length >= 2)
            {
                if (i == 0)
                {
                    if (words2[0] != "id")
                    {
                        return (0);
                    }
                }
                else
                {
                    f = 0;
                    int ind1 = 0;
                    try
                    {
                        ind1 = Convert.ToInt32(words2[0]);
                        f = 1;
                    }
                    catch
                    {
                    }

                    // Ids are 1-based. A non-numeric id, an id outside 1..maxUser, or a record
                    // whose end, indDump + id * indMul, lies beyond dst is skipped, yet the line
                    // still sets the result to 1.
                    if (f != 0 && ind1 > 0 && ind1 <= maxUser && indDump + ind1 * indMul <= dst.Length)
                    {
                        ind1--;
                        // Column order is phone, out, descript, rf, admin, block, grp. A missing
                        // description or rf column leaves those bytes as they were in dst.
                        Str2Tel(ref dst, indDump + ind1 * indMul + indTel, words2[1]);
                        b = 1;
                        // out defaults to 1. Values of 0, values above 5 and text that is not a
                        // byte all store 1 before the ctrlInc adjustment.
                        if (words2.Length > 2)
                        {
                            try
                            {
                                b = Convert.ToByte(words2[2]);
                                if (b == 0 || b > 5)
                                {
                                    b = 1;
                                }
                            }
                            catch
                            {
                            }
                        }
                        if (ctrlInc != 0)
                        {
                            b--;
                        }
                        dst[indDump + ind1 * indMul + indOut] = b;
                        if (words2.Length > 3)
                        {
                            // The description column goes to str.StrToByteB with a width of 32.
                            str.StrToByteB(ref dst, indDump + ind1 * indMul + indDescr, 32, words2[3]);
                        }
                        if (words2.Length > 4)
                        {
                            try
                            {
                                brelok = Convert.ToInt32(words2[4]);
                                // Values above 65535 store 0. The number is kept low byte first,
                                // so 1000 stores 0xE8 at indBrelok and 0x03 after it. A value that
                                // fails to parse leaves both bytes untouched.
                                if (brelok > 65535)
                                {
                                    brelok = 0;
                                }
                                dst[indDump + ind1 * indMul + indBrelok + 1] = (Byte)((brelok >> 8) & 0xff);
                                dst[indDump + ind1 * indMul + indBrelok] = (Byte)(brelok & 0xff);
                            }
                            catch
                            {
                            }
                        }


                        // Reset on each line, so a row without these columns stores admin 0, block
                        // 0 and grp 1 rather than values from the previous row.
                        admin = 0;
                        block = 0;
                        grp = 1;
                        if (words2.Length > 5)
                        {
                            try
                            {
                                admin = Convert.ToByte(words2[5]);
                                if (admin != 1)
                                {
                                    admin = 0;
                                }
                            }
                            catch
                            {
                            }
                        }

                        if (words2.Length > 6)
                        {
                            try
                            {
                                block = Convert.ToByte(words2[6]);
                                if (block != 1)
                                {
                                    block = 0;
                                }
                            }
                            catch
                            {
                            }
                        }


                        // admin and block share one byte, with admin as value 2 and block as value
                        // 1. admin 1 with block 1 stores 3, and any admin or block other than 1
                        // counts as 0.
                        b = 0;
                        if (admin != 0)
                        {
                            b |= 2;
                        }
                        if (block != 0) 
                        {
                            b |= 1;
                        }
                        dst[indDump + ind1 * indMul + indAdmin] = b;

                        
                        if (words2.Length > 7)
                        {
                            try
                            {
                                grp = Convert.ToByte(words2[7]);
                                // grp values 0 to 8 are stored as given, 9 to 255 store 0, and
                                // non-numeric text keeps the default 1.
                                if (grp > 8)
                                {
                                    grp = 0;
                                }
                            }
                            catch
                            {
                            }
                        }
                        dst[indDump + ind1 * indMul + indGrp] = (Byte)grp;

                    }
                    // Set for any data line with two or more fields, even when its id was
                    // rejected.
                    n = 1;
                }
            }
        }
        return (n);

    }

    public static int Csv2Nvp_1035v3(String fileSrc, ref Byte[] dst, int max_users)
    {
        // Uses the same line and id handling as the v9 parser, but with only the columns phone,
        // out, descript and grp. Csv2Nvp sends every NV1035 and NV1045 name here.
        int n = 0;
        FileInit(fileSrc, max_users);
        if (maxUser == 0)
        {
            return (0);
        }
        String[] separatingStrings = { "\r\n", "\r", "\n" };

        char sp = separator.Length > 0 ? separator[0] : ';';
        char[] del_char = { sp };

        int f = 0;
        Byte b;
        string[] words;

        int cnt = 0;
        Byte[] old = new Byte[32];
        int grp = 1;

        try
        {
            words = File.ReadAllText(fileSrc, Encoding.Default).Split(separatingStrings, StringSplitOptions.RemoveEmptyEntries);
            cnt = words.Length;
        }
        catch
        { return 0; }
        for (int i = 0; i < cnt; i++)
        {
            string[] words2 = { "" };
            try
            {
                words2 = words[i].Split(del_char, StringSplitOptions.None);
            }
            catch
            {
            }
            if (words2.Length >= 2)
            {
                if (i == 0)
                {
                    if (words2[0] != "id")
                    {
                        return (0);
                    }
                }
                else
                {
                    f = 0;
                    Int32 ind1 = 0;
                    try
                    {
                        ind1 = Convert.ToInt32(words2[0]);
                        f = 1;
                    }
                    catch
                    {
                    }

                    if (f != 0 && ind1 > 0 && ind1 <= maxUser && indDump + ind1 * indMul <= dst.Length)
                    {
                        ind1--;
                        Str2Tel(ref dst, indDump + ind1 * indMul + indTel, words2[1]);
                        b = 1;
                        if (words2.Length > 2)
                        {
                            try
                            {
                                b = Convert.ToByte(words2[2]);
                                if (b == 0 || b > 5)
                                {
                                    b = 1;
                                }
                            }
                            catch
                            {
                            }
                        }
                        if (ctrlInc != 0)
                        {
                            b--;
                        }
                        dst[indDump + ind1 * indMul + indOut] = b;
                        if (words2.Length > 3)
                        {
                            str.StrToByteB(ref dst, indDump + ind1 * indMul + indDescr, (int)32, words2[3]);
                        }

                        // grp is reset to 1 on each line. Values over 8 in the fifth column store
                        // 0, and unparsable text keeps 1.
                        grp = 1;
                        if (words2.Length > 4)
                        {
                            try
                            {
                                grp = Convert.ToByte(words2[4]);
                                if (grp > 8)
                                {
                                    grp = 0;
                                }
                            }
                            catch
                            {
                            }
                        }
                        dst[indDump + ind1 * indMul + indGrp] = (Byte)grp;

                    }
                    n = 1;
                }
            }
        }
        return (n);
    }

    public static int Csv2Nvp_2025v8(String fileSrc, ref Byte[] dst, int max_users)
    {
        // Parser for NV2025 names other than v9. The descript, rf and tm columns are read only
        // when their flags are set, and FileInit sets all three flags for these names.
        int n = 0;
        FileInit(fileSrc, max_users);
        if (maxUser == 0)
        {
            return (0);
        }
        String[] separatingStrings = { "\r\n", "\r", "\n" };

        char sp = separator.Length > 0 ? separator[0] : ';';
        char[] del_char = { sp };

        int f = 0;
        Byte b;
        string[] words;

        int cnt = 0;
        Byte[] old = new Byte[32];
        int brelok;
        try
        {
            words = File.ReadAllText(fileSrc, Encoding.Default).Split(separatingStrings, StringSplitOptions.RemoveEmptyEntries);
            cnt = words.Length;
        }
        catch
        { return 0; }
        for (int i = 0; i < cnt; i++)
        {
            string[] words2 = { "" };
            try
            {
                words2 = words[i].Split(del_char, StringSplitOptions.None);
            }
            catch
            {
            }
            if (words2.Length >= 2)
            {
                if (i == 0)
                {
                    if (words2[0] != "id")
                    {
                        return (0);
                    }
                }
                else
                {
                    f = 0;
                    int ind1 = 0;
                    try
                    {
                        ind1 = Convert.ToInt32(words2[0]);
                        f = 1;
                    }
                    catch
                    {
                    }
                    if (f != 0 && ind1 > 0 && ind1 <= maxUser && indDump + ind1 * indMul <= dst.Length)
                    {
                        ind1--;
                        Str2Tel(ref dst, indDump + ind1 * indMul + indTel, words2[1]);
                        b = 1;
                        if (words2.Length > 2)
                        {
                            try
                            {
                                b = Convert.ToByte(words2[2]);
                                if (b == 0 || b > 5)
                                {
                                    b = 1;
                                }
                            }
                            catch
                            {
                            }
                        }
                        if (ctrlInc != 0)
                        {
                            b--;
                        }
                        dst[indDump + ind1 * indMul + indOut] = b;
                        if (fieldDescr != 0)
                        {
                            if (words2.Length > 3)
                            {
                                str.StrToByteB(ref dst, indDump + ind1 * indMul + indDescr, (int)32, words2[3]);
                            }
                        }
                        if (fieldBrelok != 0)
                        {
                            if (words2.Length > 4)
                            {
                                try
                                {
                                    brelok = Convert.ToInt32(words2[4]);
                                    if (brelok > 65535)
                                    {
                                        brelok = 0;
                                    }
                                    dst[indDump + ind1 * indMul + indBrelok + 1] = (Byte)((brelok >> 8) & 0xff);
                                    dst[indDump + ind1 * indMul + indBrelok] = (Byte)(brelok & 0xff);
                                }
                                catch
                                {
                                }
                            }
                        }

                        if (fieldTm != 0)
                        {
                            if (words2.Length > 5)
                            {
                                String s6 = words2[5];
                                // An empty tm column or sixteen zeros leaves the stored bytes
                                // untouched. Any other text goes to str.strhex2byte with a length
                                // of 16.
                                if (s6 != "" && s6 != "0000000000000000")
                                {
                                    str.strhex2byte(ref dst, indDump + ind1 * indMul + indTm, s6, 16);
                                }
                            }
                        }
                    }
                    n = 1;
                }
            }
        }
        return (n);

    }

    public static int Csv2Nvp_1025(String fileSrc, ref Byte[] dst, int max_users) {
        // NV1025 parser that stores only phone and out. Extra columns are ignored, and out stays
        // unshifted because ctrlInc is 0 for this model.
        int n = 0;
        FileInit(fileSrc, max_users);
        if (maxUser == 0)
        {
            return (0);
        }
        String[] separatingStrings = { "\r\n", "\r", "\n" };

        char sp = separator.Length > 0 ? separator[0] : ';';
        char[] del_char = { sp };

        int f = 0;
        Byte b;
        string[] words;

        int cnt = 0;
        Byte[] old = new Byte[32];
        try
        {
            words = File.ReadAllText(fileSrc, Encoding.Default).Split(separatingStrings, StringSplitOptions.RemoveEmptyEntries);
            cnt = words.Length;
        }
        catch
        { return 0; }
        for (int i = 0; i < cnt; i++)
        {
            string[] words2 = { "" };
            try
            {
                words2 = words[i].Split(del_char, StringSplitOptions.None);
            }
            catch
            {
            }
            if (words2.Length >= 2)
            {
                if (i == 0)
                {
                    if (words2[0] != "id")
                    {
                        return (0);
                    }
                }
                else
                {
                    f = 0;
                    int ind1 = 0;
                    try
                    {
                        ind1 = Convert.ToInt32(words2[0]);
                        f = 1;
                    }
                    catch
                    {
                    }
                    if (f != 0 && ind1 > 0 && ind1 <= maxUser && indDump + ind1 * indMul <= dst.Length)
                    {
                        ind1--;
                        Str2Tel(ref dst, indDump + ind1 * indMul + indTel, words2[1]);
                        b = 1;
                        if (words2.Length > 2)
                        {
                            try
                            {
                                b = Convert.ToByte(words2[2]);
                                if (b == 0 || b > 5)
                                {
                                    b = 1;
                                }
                            }
                            catch
                            {
                            }
                        }
                        if (ctrlInc != 0)
                        {
                            b--;
                        }
                        dst[indDump + ind1 * indMul + indOut] = b;
                    }
                    n = 1;
                }
            }

        }
        return (n);
    
    }

	public static int Csv2Nvp(String fileSrc, ref Byte[] dst, int max_users) {
        //----------
        int n = 0;

        // FileInit here only supplies the eight-character model name, or null for an NVP file, to
        // choose a parser. Each parser calls FileInit again itself.
        String s = FileInit(fileSrc, max_users);
        if (s == null)
        {
            return (0);
        }
        String dev_name = s.Substring(0, 6);
        if (dev_name == "NV2025")
        {
            if (s == "NV2025v9")
            {
                n = Csv2Nvp_2025v9(fileSrc, ref dst, max_users);
            }
            else
            {
                n = Csv2Nvp_2025v8(fileSrc, ref dst, max_users);
            }

        }
        else if (dev_name == "NV1035")
        {
            if (s == "NV1035v3")
            {
                n = Csv2Nvp_1035v3(fileSrc, ref dst, max_users);
            }
            else
            {
                n = Csv2Nvp_1035v3(fileSrc, ref dst, max_users);
            }

        }
        else if (dev_name == "NV1025")
        {
            n = Csv2Nvp_1025(fileSrc, ref dst, max_users);
        }
        else if (dev_name == "NV1045")
        {
            n = Csv2Nvp_1035v3(fileSrc, ref dst, max_users);
        }

        // A prefix that matches none of the branches leaves 0.
        return n;
    }



    public static int Nvp2Csv(String fileDst, Byte[] buf_dump, int max_users)
    {

        int n = 0;

        // Builds the CSV text for the model and overwrites fileDst with it. Returns 0 for an NVP
        // target or when the writer returned "", otherwise 1. WriteToFile swallows its own errors,
        // so a result of 1 does not prove the file was written.
        String s = FileInit(fileDst, max_users);
        if (s == null)
        {
            return (0);
        }
        String dev_name = s.Substring(0, 6);
        Tracex.x("uuu = {0}, {1}", dev_name, s);
        String f = "";
        if (dev_name == "NV2025")
        {
            if (s == "NV2025v9")
            {
                f = Nvp2Csv_2025v9(fileDst, buf_dump, max_users);
            }
            else
            {
                f = Nvp2Csv_2025v8(fileDst, buf_dump, max_users);
            }

        }
        else if (dev_name == "NV1035")
        {
            if (s == "NV1035v3")
            {
                f = Nvp2Csv_1035v3(fileDst, buf_dump, max_users);
            }
            else
            {
                f = Nvp2Csv_1035v3(fileDst, buf_dump, max_users);
            }

        }
        else if (dev_name == "NV1025")
        {
            f = Nvp2Csv_1025(fileDst, buf_dump, max_users);
        }
        else if (dev_name == "NV1045")
        {
            f = Nvp2Csv_1035v3(fileDst, buf_dump, max_users);
        }
        // Every writer emits at least the header once maxUser is nonzero, so "" means only that no
        // layout was found.
        if (f == "")
        {
            return (0);
        }
        WriteToFile(fileDst, f);
        n = 1;
        return(n);
    }


    public static String Nvp2Csv_2025v9(String fileDst, Byte[] buf_dump, int max_users) {
        // Writes the header, then one line for each record that has a phone or a nonzero rf value.
        // Ids are written 1-based, and out is shifted back up by ctrlInc.
        String s = "";
        FileInit(fileDst, max_users);
        if (maxUser == 0)
        {
            return s;
        }

        StringBuilder strbuild = new StringBuilder();
        strbuild.Append("id");
        strbuild.Append(separator);
        strbuild.Append("telephon");
        strbuild.Append(separator);
        strbuild.Append("out");
        strbuild.Append(separator);
        strbuild.Append("descript");
        strbuild.Append(separator);
        strbuild.Append("rf");
        strbuild.Append(separator);
        strbuild.Append("admin");
        strbuild.Append(separator);
        strbuild.Append("block");
        strbuild.Append(separator);
        strbuild.Append("grp");

        strbuild.Append("\r\n");

        for (int i1 = 0; i1 < maxUser; i1++)
        {
            String t = Tel2Str(buf_dump, indDump + i1 * indMul + indTel);
            int b = 0;
            String d ="";
            int block = 0;
            int admin = 0;
            int grp = 0;

            int a = buf_dump[indDump + i1 * indMul + indOut];
            if (ctrlInc != 0)
            {
                a++;
            }
            d = str.ByteToStrB(buf_dump, indDump + i1 * indMul + indDescr, 32);
            // rf is read low byte first, matching the parser, so 0xE8 followed by 0x03 gives 1000.
            b = (buf_dump[indDump + i1 * indMul + indBrelok + 1] << 8) + buf_dump[indDump + i1 * indMul + indBrelok];
            // admin is value 2 read at indAdmin and block is value 1 read at indDebt. Both offsets
            // are 58 in this layout, the byte the parser packs.
            if ((buf_dump[indDump + i1 * indMul + indAdmin] & 2) != 0)
            {
                admin = 1;
            }
            if ((buf_dump[indDump + i1 * indMul + indDebt] & 1) != 0)
            {
                block = 1;
            }
            grp = buf_dump[indDump + i1 * indMul + indGrp];

            if (t != "" || b != 0)
            {
                strbuild.Append(i1 + 1);
                strbuild.Append(separator);
                strbuild.Append(t);
                strbuild.Append(separator);
                strbuild.Append(a);
                strbuild.Append(separator);
                strbuild.Append(d);
                strbuild.Append(separator);
                strbuild.Append(b);
                strbuild.Append(separator);
                strbuild.Append(admin);
                strbuild.Append(separator);
                strbuild.Append(block);
                strbuild.Append(separator);
                strbuild.Append(grp);
                strbuild.Append("\r\n");
            }
        }
        s = strbuild.ToString();
        return s;
    }


    public static String Nvp2Csv_1035v3(String fileDst, Byte[] buf_dump, int max_users)
    {
        // Writes phone, out, descript and grp for records with a non-empty phone. A record without
        // a phone is omitted even if its other bytes are set.
        String s = "";
        FileInit(fileDst, max_users);
        if (maxUser == 0)
        {
            return s;
        }

        StringBuilder strbuild = new StringBuilder();
        strbuild.Append("id");
        strbuild.Append(separator);
        strbuild.Append("telephon");
        strbuild.Append(separator);
        strbuild.Append("out");
        strbuild.Append(separator);
        strbuild.Append("descript");
        strbuild.Append(separator);
        strbuild.Append("grp");

        strbuild.Append("\r\n");

        for (int i1 = 0; i1 < maxUser; i1++)
        {
            String t = Tel2Str(buf_dump, indDump + i1 * indMul + indTel);
            String d = "";
            int grp = 0;

            int a = buf_dump[indDump + i1 * indMul + indOut];
            if (ctrlInc != 0)
            {
                a++;
            }
            d = str.ByteToStrB(buf_dump, indDump + i1 * indMul + indDescr, 32);
            grp = buf_dump[indDump + i1 * indMul + indGrp];

            if (t != "")
            {
                strbuild.Append(i1 + 1);
                strbuild.Append(separator);
                strbuild.Append(t);
                strbuild.Append(separator);
                strbuild.Append(a);
                strbuild.Append(separator);
                strbuild.Append(d);
                strbuild.Append(separator);
                strbuild.Append(grp);
                strbuild.Append("\r\n");
            }
        }
        s = strbuild.ToString();
        return s;
    }

    public static String Nvp2Csv_2025v8(String fileDst, Byte[] buf_dump, int max_users)
    {
        // The header always lists descript, rf and tm, while each data line adds those columns
        // only when their flags are set. A record is written if it has a phone, a nonzero rf or a
        // nonzero tm.
        String s = "";
        FileInit(fileDst, max_users);
        if (maxUser == 0)
        {
            return s;
        }

        StringBuilder strbuild = new StringBuilder();
        strbuild.Append("id");
        strbuild.Append(separator);
        strbuild.Append("telephon");
        strbuild.Append(separator);
        strbuild.Append("out");
        strbuild.Append(separator);
        strbuild.Append("descript");
        strbuild.Append(separator);
        strbuild.Append("rf");
        strbuild.Append(separator);
        strbuild.Append("tm");

        strbuild.Append("\r\n");

        for (int i1 = 0; i1 < maxUser; i1++)
        {
            String t = Tel2Str(buf_dump, indDump + i1 * indMul + indTel);
            int b = 0;
            String d = "";
            String f = "";

            int a = buf_dump[indDump + i1 * indMul + indOut];
            if (ctrlInc != 0)
            {
                a++;
            }
            if (fieldDescr != 0)
            {
                d = str.ByteToStrB(buf_dump, indDump + i1 * indMul + indDescr, 32);
            }
            if (fieldBrelok != 0)
            {
                b = (buf_dump[indDump + i1 * indMul + indBrelok + 1] << 8) + buf_dump[indDump + i1 * indMul + indBrelok];
            }
            if (fieldTm != 0)
            {
                // tm is the 8 bytes at indTm, rendered by str.byte2strhex. Sixteen zeros print as
                // empty, matching the parser, which ignores that value.
                f = str.byte2strhex(buf_dump, indDump + i1 * indMul + indTm, 8);
                if (f == "0000000000000000")
                {
                    f = "";
                }

            }

            if (t != "" || b != 0 || f != "")
            {
                strbuild.Append(i1 + 1);
                strbuild.Append(separator);
                strbuild.Append(t);
                strbuild.Append(separator);
                strbuild.Append(a);
                if (fieldDescr != 0)
                {
                    strbuild.Append(separator);
                    strbuild.Append(d);
                }
                if (fieldBrelok != 0)
                {
                    strbuild.Append(separator);
                    strbuild.Append(b);
                }
                if (fieldTm != 0)
                {
                    strbuild.Append(separator);
                    strbuild.Append(f);
                }
                strbuild.Append("\r\n");
            }
        }
        s = strbuild.ToString();
        return s;
    }
    //---------------------------------------------------------------------------


    //---------------------------------------------------------------------------
    public static String Nvp2Csv_1025(String fileDst, Byte[] buf_dump, int max_users)
    {
        // Writes id, phone and out for records with a phone. The flag checks would add empty or
        // zero columns, but FileInit clears every flag for NV1025, so none appear.
        String s = "";
        FileInit(fileDst, max_users);
        if (maxUser == 0)
        {
            return s;
        }

        StringBuilder strbuild = new StringBuilder();
        strbuild.Append("id");
        strbuild.Append(separator);
        strbuild.Append("telephon");
        strbuild.Append(separator);
        strbuild.Append("out");

        strbuild.Append("\r\n");

        for (int i1 = 0; i1 < maxUser; i1++)
        {
            String t = Tel2Str(buf_dump, indDump + i1 * indMul + indTel);
            int b = 0;
            String d = "";
            String f = "";

            int a = buf_dump[indDump + i1 * indMul + indOut];
            if (ctrlInc != 0)
            {
                a++;
            }
            if (t != "")
            {
                strbuild.Append(i1 + 1);
                strbuild.Append(separator);
                strbuild.Append(t);
                strbuild.Append(separator);
                strbuild.Append(a);
                if (fieldDescr != 0)
                {
                    strbuild.Append(separator);
                    strbuild.Append(d);
                }
                if (fieldBrelok != 0)
                {
                    strbuild.Append(separator);
                    strbuild.Append(b);
                }
                if (fieldTm != 0)
                {
                    strbuild.Append(separator);
                    strbuild.Append(f);
                }
                strbuild.Append("\r\n");
            }
        }
        s = strbuild.ToString();
        return s;
    }
    //---------------------------------------------------------------------------
}
