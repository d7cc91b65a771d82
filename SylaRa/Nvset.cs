/*
 * Holds one device configuration image in two static byte buffers and exposes field-level getters
 * and setters over it. dump1 is the baseline as received or last committed, and dump2 is the
 * working copy that every setter edits. Each setter ends with CheckChanged, which compares the two
 * buffers and updates DumpChanged. The device type picks the buffer size, the record base offsets
 * and the value-conversion tables. The Current* indices, chosen through SetCurrentSet and
 * CurrentSetNum, select the record that the input, output, user and sensor accessors read or
 * write. CheckTypeDevice must set size_dump before DumpReceived allocates and fills the buffers;
 * CopyDump then commits the edits, or RestoreDump discards them.
 */
using System.Windows.Forms;

namespace SylaRa
{
    /// <summary>
    /// All members are static, so there is one shared image and one current selection for the whole
    /// process.
    /// </summary>
    class Nvset
    {
        /// <summary>
        /// The numeric values 0 to 4 are compared against CurrentSet in CurrentSetNum to decide
        /// which Current* index receives a number.
        /// </summary>
        public enum LeftSet
        {
            COMMON,
            INP,
            OUT,
            USER,
            SENSOR
        }

        /// <summary>
        /// These values are device type codes as read from byte 45 of a received image; the order
        /// of declaration does not follow the numbers.
        /// </summary>
        public enum Tdev 
        {
            Dev8321 = 154,
            Dev8321v3 = 6,
            Dev8331v1 = 5,
            Dev8804 = 148,
            Dev8904v1 = 166,
            Dev8904v2 = 170,
            Dev8904v3 = 171,
            Dev8804v7 = 175
        }

        /// <summary>
        /// Zero-based record indices. Each accessor multiplies its index by the record size for its
        /// section: 64 bytes for inputs and outputs, 8 for users, 1 for sensors.
        /// </summary>
        public static int CurrentInp;
        public static int CurrentOut;
        public static int CurrentUser;
        public static int CurrentSensor;
        public static int CurrentCommon;
        public static int CurrentSet;
        /// <summary>
        /// Baseline image. Setters never write it; CopyDump copies the working buffer into it, and
        /// RestoreDump copies it back out.
        /// </summary>
        public static byte[] dump1;
        /// <summary>
        /// Working image that every Set* method edits and that every Get* method reads.
        /// </summary>
        public static byte[] dump2;
        /// <summary>
        /// While false, getters return empty or default values and setters return without writing
        /// anything.
        /// </summary>
        public static bool DumpExist;
        public static bool DumpChanged;

        /// <summary>
        /// Stays at 100 until CheckTypeDevice recognises a type; an unrecognised type leaves the
        /// previous value in place.
        /// </summary>
        public static int size_dump = 100;
        public static int SIZE_BUF = 262144;
        public static int SIZE_BLOCK = 512;

        /// <summary>
        /// Raw Tdev code of the current device; every IsDev* predicate and branch on the device
        /// family compares against it.
        /// </summary>
        public static int TypeDeviceSet;

        /// <summary>
        /// Number of on-board inputs and outputs. Indices below these counts are treated as
        /// hardware channels, and indices at or above them as extended or radio channels.
        /// </summary>
        public static int hwInp;
        public static int hwOut;

        /// <summary>
        /// Defaults only; FillTypeDevice overwrites them for every recognised type.
        /// </summary>
        public static int MaxInp = 8;
        public static int MaxOut = 4;
        public static int MaxUser = 4;
        public static int MaxSensor = 4;

        /// <summary>
        /// Number of partitions. A value above 16 makes getParts read a 32-bit partition mask
        /// instead of a 16-bit one.
        /// </summary>
        public static int MaxPart;

        /// <summary>
        /// Base byte offsets of the input, output, user and sensor sections inside the image; they
        /// differ between the older and newer layouts.
        /// </summary>
        public static int AddrInpDump;
        public static int AddrOutDump;
        public static int AddrUserDump;
        public static int AddrSensDump;

        /// <summary>
        /// Offset inside a 64-byte input record where that input's partition bitmask starts.
        /// </summary>
        public static int InpPartOffset;
        public static int InpFireOutOffset;

        /// <summary>
        /// A partition byte equal to this value means the input belongs to several partitions,
        /// listed in the bitmask at InpPartOffset.
        /// </summary>
        public static int MoreOnePart;

        public static string SrvCode;

        /// <summary>
        /// Resets the selection and marks the image as absent. It allocates no buffers, so every
        /// accessor stays a no-op until DumpReceived runs.
        /// </summary>
        public static void Nvset_Init()
        {
            CurrentSet = 0;
            CurrentInp = 0;
            DumpExist = false;
            TypeDeviceSet = (int)Tdev.Dev8321;
        }

        /// <summary>
        /// Chooses which LeftSet category a later CurrentSetNum call updates.
        /// </summary>
        public static void SetCurrentSet(int c)
        {
            CurrentSet = c;
        }

        /// <summary>
        /// Sends num to the index of the category chosen by SetCurrentSet. A CurrentSet outside 0
        /// to 4 matches no case, and the call changes nothing.
        /// </summary>
        public static void CurrentSetNum(int num)
        {
            switch (CurrentSet)
            {
                case (int)LeftSet.COMMON:
                    CurrentCommon = num;
                    break;
                case (int)LeftSet.INP:
                    CurrentInp = num;
                    break;
                case (int)LeftSet.OUT:
                    CurrentOut = num;
                    break;
                case (int)LeftSet.USER:
                    CurrentUser = num;
                    break;
                case (int)LeftSet.SENSOR:
                    CurrentSensor = num;
                    break;
            }
        }

        /// <summary>
        /// Function names for hardware outputs on the 8321 family. There are 17 entries, and
        /// convFout_8321_1_4 maps stored codes onto them.
        /// </summary>
        public static string[] strFout_8321_1_4 = {"Выкл", "Статус, охрана и тревога", "Статус, только охрана", "Сирена", "Удаленно управляемый", "Неисправность GSM", "По расписанию", "Включение при значении ниже",  
                                                        "Включение при значении выше", "Включение при постановке на охрану", "Включение при снятии с охраны", "Сброс пожарных извещателей", "Включение при нарушении входа", "Включение при тревоге раздела", "Пожарная табличка",
                                                        "Статус по отчету об охране", "Включение при задержке на выход"};

        /// <summary>
        /// Function names for extended outputs on the 8321 family. There are 15 entries, and stored
        /// code 11 has no entry here, so convFout_8321_5 shifts the codes above it down by one.
        /// </summary>
        public static string[] strFout_8321_5 = { "Выкл", "Статус, охрана и тревога", "Статус, только охрана", "Сирена", "Удаленно управляемый", "Неисправность GSM", "По расписанию", "Включение при значении ниже",  
                                                    "Включение при значении выше", "Включение при постановке на охрану", "Включение при снятии с охраны", "Включение при нарушении входа", "Включение при тревоге раздела", "Пожарная табличка", 
                                                     "Пожар" };

        /// <summary>
        /// There are 24 entries. Stored codes 0 to 23 are used directly as indices here and in
        /// strFout_8804_5.
        /// </summary>
        public static string[] strFout_8804_1_4 = { "Выкл", "Статус, охрана и тревога", "Статус, только охрана", "Сирена", "Удаленно управляемый", "Неисправность GSM", "По расписанию", "Включение при значении ниже",  
                                                        "Включение при значении выше", "Включение при постановке на охрану", "Включение при снятии с охраны", "Сброс пожарных извещателей", "Включение при нарушении входа", "Включение при тревоге раздела", "Пожарная табличка", 
                                                        "Пожар", "Неисправность", "Статус по отчету об охране", "Включение при задержке на выход", "Пожарная сирена", "Бузер", "Пуск", "Авария связи", "Включение при тревоге входа"};

        public static string[] strFout_8804_5 = { "Выкл", "Статус, охрана и тревога", "Статус, только охрана", "Сирена", "Удаленно управляемый", "Неисправность GSM", "По расписанию", "Включение при значении ниже",  
                                                    "Включение при значении выше", "Включение при постановке на охрану", "Включение при снятии с охраны", "Сброс пожарных извещателей", "Включение при нарушении входа", "Включение при тревоге раздела", "Пожарная табличка", 
                                                     "Пожар", "Неисправность", "Статус по отчету об охране", "Включение при задержке на выход", "Пожарная сирена", "Бузер", "Пуск", "Авария связи", "Включение при тревоге входа" };

        /// <summary>
        /// Each predicate checks only the current TypeDeviceSet. Dev8804 has no predicate of its
        /// own; it reaches the branches taken when none of the other types match.
        /// </summary>
        public static bool IsDev8321()
        {
            if (TypeDeviceSet == (int)Tdev.Dev8321)
                return true;
            return false;
        }

        public static bool IsDev8321v3()
        {
            if (TypeDeviceSet == (int)Tdev.Dev8321v3)
                return true;
            return false;
        }
        public static bool IsDev8331v1()
        {
            if (TypeDeviceSet == (int)Tdev.Dev8331v1)
                return true;
            return false;
        }
        public static bool IsDev8904v1()
        {
            if (TypeDeviceSet == (int)Tdev.Dev8904v1)
                return true;
            return false;
        }
        public static bool IsDev8904v2()
        {
            if (TypeDeviceSet == (int)Tdev.Dev8904v2)
                return true;
            return false;
        }
        public static bool IsDev8904v3()
        {
            if (TypeDeviceSet == (int)Tdev.Dev8904v3)
                return true;
            return false;
        }
        public static bool IsDev8804v7()
        {
            if (TypeDeviceSet == (int)Tdev.Dev8804v7)
                return true;
            return false;
        }

        /// <summary>
        /// Records the type and picks the image size, 24576 bytes for the two older types and 73728
        /// for the rest. It must run before FillTypeDevice, because that method allocates the
        /// buffers from size_dump. For example, type 170 (Dev8904v2) gives 73728.
        /// </summary>
        public static int CheckTypeDevice(int type)
        {
            TypeDeviceSet = type;

            if (TypeDeviceSet == (int)Tdev.Dev8321)
                size_dump = 24576;
            else if (TypeDeviceSet == (int)Tdev.Dev8804)
                size_dump = 24576;
            else if (TypeDeviceSet == (int)Tdev.Dev8904v1)
                size_dump = 73728;
            else if (TypeDeviceSet == (int)Tdev.Dev8904v2)
                size_dump = 73728;
            else if (TypeDeviceSet == (int)Tdev.Dev8904v3)
                size_dump = 73728;
            else if (TypeDeviceSet == (int)Tdev.Dev8804v7)
                size_dump = 73728;
            else if (TypeDeviceSet == (int)Tdev.Dev8321v3)
                size_dump = 73728;
            else if (TypeDeviceSet == (int)Tdev.Dev8331v1)
                size_dump = 73728;

            return size_dump;
        }

        /// <summary>
        /// Loads the layout table for the type: channel counts, limits, section offsets and
        /// partition encoding. For an unrecognised type the previous values stay in place, but the
        /// buffers are still reallocated.
        /// </summary>
        public static void FillTypeDevice(int type)
        {
            TypeDeviceSet = type;
            if (TypeDeviceSet == (int)Tdev.Dev8321)
            {
                hwInp = 4;
                hwOut = 4;
                MaxInp = 64;
                MaxOut = 8;
                MaxUser = 64;
                MaxSensor = 32;

                MaxPart = 4;

                AddrInpDump = 4096;
                AddrOutDump = 10240;
                AddrUserDump = 12288;
                AddrSensDump = 3152;

                InpPartOffset = 48;
                InpFireOutOffset = 54;

                MoreOnePart = 16;
            }
            else if (TypeDeviceSet == (int)Tdev.Dev8804)
            {
                hwInp = 8;
                hwOut = 4;
                MaxInp = 64;
                MaxOut = 32;
                MaxUser = 64;
                MaxSensor = 32;

                MaxPart = 16;

                AddrInpDump = 4096;
                AddrOutDump = 10240;
                AddrUserDump = 12288;
                AddrSensDump = 3152;

                InpPartOffset = 48;
                InpFireOutOffset = 54;

                MoreOnePart = 16;
            }
            else if (TypeDeviceSet == (int)Tdev.Dev8904v1)
            {
                hwInp = 8;
                hwOut = 4;
                MaxInp = 64;
                MaxOut = 32;
                MaxUser = 64;
                MaxSensor = 32;

                MaxPart = 32;

                AddrInpDump = 4096;
                AddrOutDump = 57344;
                AddrUserDump = 20480;
                AddrSensDump = 3840;

                InpPartOffset = 56;
                InpFireOutOffset = 3328;

                MoreOnePart = 240;
            }
            else if (TypeDeviceSet == (int)Tdev.Dev8904v2)
            {
                hwInp = 8;
                hwOut = 4;
                MaxInp = 128;
                MaxOut = 128;
                MaxUser = 128;
                MaxSensor = 32;

                MaxPart = 32;

                AddrInpDump = 4096;
                AddrOutDump = 57344;
                AddrUserDump = 20480;
                AddrSensDump = 3840;

                InpPartOffset = 56;
                InpFireOutOffset = 3328;

                MoreOnePart = 240;
            } 
            else if (TypeDeviceSet == (int)Tdev.Dev8904v3)
            {
                hwInp = 8;
                hwOut = 4;
                MaxInp = 192;
                MaxOut = 128;
                MaxUser = 128;
                MaxSensor = 32;

                MaxPart = 32;

                AddrInpDump = 4096;
                AddrOutDump = 57344;
                AddrUserDump = 20480;
                AddrSensDump = 3840;

                InpPartOffset = 56;
                InpFireOutOffset = 3328;

                MoreOnePart = 240;
            }
            else if (TypeDeviceSet == (int)Tdev.Dev8804v7)
            {
                hwInp = 8;
                hwOut = 4;
                MaxInp = 192;
                MaxOut = 32;
                MaxUser = 64;
                MaxSensor = 32;

                MaxPart = 16;

                AddrInpDump = 4096;
                AddrOutDump = 57344;
                AddrUserDump = 20480;
                AddrSensDump = 3840;

                InpPartOffset = 56;
                InpFireOutOffset = 3328;

                MoreOnePart = 240;
            }
            else if (TypeDeviceSet == (int)Tdev.Dev8321v3)
            {
                hwInp = 4;
                hwOut = 4;
                MaxInp = 128;
                MaxOut = 32;
                MaxUser = 64;
                MaxSensor = 32;

                MaxPart = 4;

                AddrInpDump = 4096;
                AddrOutDump = 57344;
                AddrUserDump = 20480;
                AddrSensDump = 3840;

                InpPartOffset = 56;
                InpFireOutOffset = 3328;

                MoreOnePart = 240;
            }
            else if (TypeDeviceSet == (int)Tdev.Dev8331v1)
            {
                hwInp = 4;
                hwOut = 2;
                MaxInp = 128;
                MaxOut = 32;
                MaxUser = 64;
                MaxSensor = 32;

                MaxPart = 8;

                AddrInpDump = 4096;
                AddrOutDump = 57344;
                AddrUserDump = 20480;
                AddrSensDump = 3840;

                InpPartOffset = 56;
                InpFireOutOffset = 3328;

                MoreOnePart = 240;
            }
            
            // A new allocation discards any earlier image, so this has to happen before
            // DumpReceived copies in the received bytes.
            dump1 = new byte[size_dump];
            dump2 = new byte[size_dump];
            

            Tracex.d("TypeDeviceSet = {0}", TypeDeviceSet);
        }

        /// <summary>
        /// Takes the device type from byte 45 of the received buffer, rebuilds the layout and
        /// buffers, and then fills both buffers with identical contents.
        /// </summary>
        public static void DumpReceived(byte[] rbuf)
        {
            //ТИП ЦЕНТРАЛИ
            FillTypeDevice(rbuf[45]);

            // rbuf must hold at least size_dump bytes. size_dump comes from the earlier
            // CheckTypeDevice call, not from the type read here.
            for (int i = 0; i < size_dump; i++)
            {
                dump1[i] = rbuf[i];
                dump2[i] = rbuf[i];
            }
            DumpExist = true;
            DumpChanged = false;
            
            // The baseline is written out as dump1.bin right after reception.
            SaveDump(dump1, size_dump, 0);
        }

        /// <summary>
        /// Writes len bytes of b to dump{n+1}.bin under Setts.PathLog: n = 0 gives dump1.bin and n
        /// = 1 gives dump2.bin.
        /// </summary>
        private static void SaveDump(byte [] b, int len, int n)
        {
            string s = Setts.PathLog + string.Format("\\dump{0}.bin", n+1);
            // Any I/O failure is swallowed, so a failed save never interrupts editing.
            try
            {
                System.IO.FileStream fileStream1 = new System.IO.FileStream(s, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                fileStream1.Write(b, 0, len);
                fileStream1.Close();
            }
            catch
            {
               
            }
        }

        /// <summary>
        /// Discards edits by copying the baseline back over the working buffer and clearing
        /// DumpChanged.
        /// </summary>
        public static void RestoreDump()
        {
            if (!DumpExist)
                return;

            for (int i = 0; i < size_dump; i++)
            {
                dump2[i] = dump1[i];
            }

            DumpChanged = false;
        }

        /// <summary>
        /// Commits the edits: the working buffer becomes the new baseline, is saved as dump1.bin,
        /// and the change flag is cleared.
        /// </summary>
        public static void CopyDump()
        {
            if (!DumpExist)
                return;

            for (int i = 0; i < size_dump; i++)
            {
                dump1[i] = dump2[i];
            }
            SaveDump(dump1, size_dump, 0);
            DumpChanged = false;
        }

        // Check and Set Changed

        public static void CheckChanged()
        {
            // Compares the first size_dump bytes of both buffers through Str.strncmp3. When they
            // differ, the working copy is saved as dump2.bin and DumpChanged is set; when they
            // match, DumpChanged is cleared.
            if (!Str.strncmp3(dump1, dump2, size_dump))
            {
                SaveDump(dump2, size_dump, 1);
                DumpChanged = true;
            }
            else
                DumpChanged = false;
        }

        //  ============================================ COMMON

        public static string GetNumObj()
        {
            // Returns the two bytes at offset 0x16 as hex text from Str.byte2strhex.
            if (!DumpExist)
                return "";
            string s = "";
            int addr = 0x16;
            s = Str.byte2strhex(dump2, addr, 2);
            Tracex.d(" get numobj, s={0}. ", s);
            return s;
        }

        /// <summary>
        /// Writes the two parsed bytes to offset 0x16 and then repeats them in sixteen 2-byte slots
        /// from 0x60 to 0x7F, so every copy matches.
        /// </summary>
        public static void SetNumObj(string s)
        {
            int addr;
            if (!DumpExist)
                return;
            // Input shorter than four characters is ignored, as is input that Str.strhex2byte
            // cannot convert (a null result).
            if (s.Length < 4)
                return;
            addr = 0x16;
            byte[] b = Str.strhex2byte(s);
            if (b == null)
                return;

            dump2[addr + 0] = b[0];
            dump2[addr + 1] = b[1];

            // The last pass, i = 15, writes offsets 0x7E and 0x7F.
            for (int i = 0; i < 16; i++)
            {
                addr = 0x60 + i * 2;
                dump2[addr + 0] = b[0];
                dump2[addr + 1] = b[1];
            }

            Tracex.d(" set numobj, s={0} c1={1:X2} c2={2:X2}. ", s, b[0], b[1]);
            CheckChanged();
        }

        /// <summary>
        /// Writes a fixed-width text field into dump2. An empty string zero-fills all len bytes;
        /// otherwise len bytes come from Str.StrToByte0. A null conversion result leaves the field
        /// untouched.
        /// </summary>
        private static void setStrToDump(string s, int addr, int len)
        {
            byte[] a;
            if (s == "")
            {
                for (int i = 0; i < len; i++)
                    dump2[i + addr] = 0;
                return;
            }

            // Every one of the len bytes is copied from the converted array, so Str.StrToByte0 is
            // expected to return at least len bytes.
            a = Str.StrToByte0(s, len);
            if (a == null)
                return;

            for (int i = 0; i < len; i++)
                dump2[i + addr] = a[i];
        }

        /// <summary>
        /// Each numbered slot is a 64-byte block at 0x500 + ind*64, holding a 32-byte name followed
        /// by a 32-byte password.
        /// </summary>
        public static string GetWfApn(int ind)
        {
            if (!DumpExist)
                return "";

            string s = "";
            // For example, ind = 1 gives name offset 0x540 and password offset 0x560.
            int addr = 0x500 + ind * 64;
            int len = 32;
            s = Str.ByteToStr(dump2, addr, len);
            Tracex.d(" get apn1, s={0}. ", s);
            return s;
        }

        /// <summary>
        /// Writes the 32-byte name field of slot ind, zero-filling it when s is empty.
        /// </summary>
        public static void SetWfApn(int ind, string s)
        {
            if (!DumpExist)
                return;
            int addr = 0x500 + ind * 64;
            setStrToDump(s, addr, 32);
            Tracex.d(" set apn1, s={0}. ", s);
            CheckChanged();
        }

        public static string GetWfPass(int ind)
        {
            if (!DumpExist)
                return "";

            string s = "";
            // The password field starts 32 bytes into the slot's 64-byte block.
            int addr = 0x500 + ind * 64 + 32;
            int len = 32;
            s = Str.ByteToStr(dump2, addr, len);
            Tracex.d(" get wf pass, s={0}. ", s);
            return s;
        }

        public static void SetWfPass(int ind, string s)
        {
            if (!DumpExist)
                return;
            int addr = 0x500 + ind * 64 + 32;
            setStrToDump(s, addr, 32);
            Tracex.d(" set wf pass, s={0}. ", s);
            CheckChanged();
        }

        //  ============================================ OUTPUT

        public static int GetFout()
        {
            // Returns byte 0 of the current output's 64-byte record exactly as stored, with no
            // convFout conversion.
            if (!DumpExist)
                return 0;

            int cur = CurrentOut;
            int addr = AddrOutDump + cur * 64;
            return (int)dump2[addr];
        }

        /// <summary>
        /// Takes a list index from the current function list, translates it through unconvFout into
        /// the stored code, and writes it to byte 0 of the output record.
        /// </summary>
        public static void SetFout(int val)
        {
            if (!DumpExist)
                return;

            int cur = CurrentOut;
            int addr = AddrOutDump + cur * 64;
            dump2[addr] = (byte)unconvFout(val);
            CheckChanged();
        }

        /// <summary>
        /// Sets byte 7 of the output record to 5 (radio) or 0. Hardware outputs and the 8321 family
        /// are left unchanged, and CheckChanged is not called in those cases.
        /// </summary>
        public static void SetOutBelong(bool val)
        {
             if (!DumpExist)
                return;

            int cur = CurrentOut;

            int addr = AddrOutDump + cur * 64 + 7;
            if (cur < hwOut)
                return;

            if (IsDev8321() | IsDev8321v3() || IsDev8331v1())
                return;
            
            if (val)
                dump2[addr] = 5;
            else
                dump2[addr] = 0;
            CheckChanged();
        }

        /// <summary>
        /// Converts a stored function code into an index in the list that GetStrFout returns, using
        /// the device family and whether CurrentOut is a hardware output.
        /// </summary>
        private static int convFout(int t)
        {
            int r = 0;
            int cur = CurrentOut;

            if (IsDev8321() | IsDev8321v3() || IsDev8331v1())
                r = convFout_8321(t, cur);
            else
                r = convFout_8804(t, cur);

            return r;
        }

        /// <summary>
        /// Inverse of convFout; the result is always taken from the family-specific helper.
        /// </summary>
        private static int unconvFout(int t1)
        {
            int r = 1;
            int cur = CurrentOut;

            if (IsDev8321() | IsDev8321v3() || IsDev8331v1())
                r = unconvFout_8321(t1, cur);
            else
                r = unconvFout_8804(t1, cur);
            return r;
        }

        /// <summary>
        /// Returns the function list that matches the family and the hardware/extended position of
        /// CurrentOut, so list indices and convFout results refer to the same entries.
        /// </summary>
        public static string[] GetStrFout()
        {
            string[] s;
            int cur = CurrentOut;

            if (IsDev8321() | IsDev8321v3() || IsDev8331v1())
            {
                if (cur < hwOut)
                    s = strFout_8321_1_4;
                else
                    s = strFout_8321_5;
            }
            else
            {
                if (cur < hwOut)
                    s = strFout_8804_1_4;
                else
                    s = strFout_8804_5;
            }
            return s;
        }

        /// <summary>
        /// Stored codes 0 to 14 keep their value, 17 and 18 become 15 and 16, and any other code
        /// (15, 16 or above 18) becomes index 0.
        /// </summary>
        private static int convFout_8321_1_4(int t)
        {
            int v = 0;
            if (t < 15)
                v = t;
            else if (t == 17)
                v = 15;
            else if (t == 18)
                v = 16;
            return v;
        }

        /// <summary>
        /// Inverse mapping: index 15 is stored as 17 and index 16 as 18. Indices above 16 are
        /// stored as 0.
        /// </summary>
        private static int unconvFout_8321_1_4(int t1)
        {
            int v = 0;
            if (t1 < 15)
                v = t1;
            else if (t1 == 15)
                v = 17;
            else if (t1 == 16)
                v = 18;
            return v;
        }

        /// <summary>
        /// Code 11 is skipped: codes 12 to 15 move down to indices 11 to 14, and code 11 or
        /// anything unmatched gives index 0.
        /// </summary>
        private static int convFout_8321_5(int t)
        {
            int v = 0;
            if (t < 11)
                v = t;
            else if (t == 12)
                v = 11;
            else if (t == 13)
                v = 12;
            else if (t == 14)
                v = 13;
            else if (t == 15)
                v = 14;

            return v;
        }

        /// <summary>
        /// Example: list index 12 is stored as code 13, and index 14 as 15.
        /// </summary>
        private static int unconvFout_8321_5(int t1)
        {
            int v = 0;
            if (t1 < 11)
                v = t1;
            else if (t1 == 11)
                v = 12;
            else if (t1 == 12)
                v = 13;
            else if (t1 == 13)
                v = 14;
            else if (t1 == 14)
                v = 15;

            return v;
        }

        /// <summary>
        /// z is the output index; below hwOut it uses the hardware table, otherwise the extended
        /// one.
        /// </summary>
        private static int convFout_8321(int t, int z)
        {
            int v = 0;
            if (z < hwOut)
                v = convFout_8321_1_4(t);
            else
                v = convFout_8321_5(t);
            return v;
        }

        private static int unconvFout_8321(int t1, int z)
        {
            int v = 0;

            if (z < hwOut)
                v = unconvFout_8321_1_4(t1);
            else
                v = unconvFout_8321_5(t1);
            return v;
        }

        /// <summary>
        /// The same identity mapping is used for both hardware and extended outputs: 0 to 23 pass
        /// through, and anything larger becomes 0.
        /// </summary>
        private static int convFout_8804_1_4(int t)
        {
            int v = 0;
            if (t < 24)
                v = t;
            return v;
        }

        private static int unconvFout_8804_1_4(int t1)
        {
            int v = 0;
            if (t1 < 24)
                v = t1;
            return v;
        }

        private static int convFout_8804_5(int t)
        {
            int v = 0;
            if (t < 24)
                v = t;
            return v;
        }

        private static int unconvFout_8804_5(int t1)
        {
            int v = 0;
            if (t1 < 24)
                v = t1;
            return v;
        }

        /// <summary>
        /// Chooses between the two 8804 tables by output position, even though both map the same
        /// way.
        /// </summary>
        private static int convFout_8804(int t, int z)
        {
            int v = 0;
            if (z < hwOut)
                v = convFout_8804_1_4(t);
            else
                v = convFout_8804_5(t);
            return v;
        }

        private static int unconvFout_8804(int t1, int z)
        {
            int v = 0;

            if (z < hwOut)
                v = unconvFout_8804_1_4(t1);
            else
                v = unconvFout_8804_5(t1);
            return v;
        }

        /// <summary>
        /// Fills the Out* fields for the 8321 family. The radio flag depends only on the output's
        /// position here, not on byte 7.
        /// </summary>
        private static void getOutInfo_8321()
        {
            OutSetFoutEnable = true;
            OutRfEnable = false;
            OutDescr = "";
            OutFunctInd = 0;
            OutRf = false;

            if (!DumpExist)
                return;
   
            string s = "";
            int cur = CurrentOut;
            int addr = AddrOutDump + cur * 64;
            // The stored byte is converted, so OutFunctInd is an index into the list from
            // GetStrFout.
            OutFunctInd = convFout(dump2[addr]);
            // Every output at or above hwOut counts as radio for this family.
            if (cur >= hwOut)
                OutRf = true;
            // An index of 0 is the first list entry, which counts as inactive. OutAct is not reset
            // when no image exists, so it then keeps its previous value.
            OutAct = !(OutFunctInd == 0);

            if (OutRf)
                s = "Находится на Риэлте";
            else
                s = "Находится на плате";

            // The inactive text replaces any position text, so it takes precedence.
            if (!OutAct)
                s = "Выход не активирован";

            OutDescr = s;
        }

        /// <summary>
        /// Results published by GetOutInfo for the caller to read after each call; their defaults
        /// are reset at the start of each getOutInfo_* method.
        /// </summary>
        public static bool OutSetFoutEnable;
        public static bool OutActEnable;
        public static bool OutRfEnable;
        public static bool OutActVisible;

        /// <summary>
        /// Index into the list from GetStrFout for the current output.
        /// </summary>
        public static int OutFunctInd;
        public static bool OutAct;
        public static bool OutRf;
        public static string OutDescr;

        // Выходы стандартные разные только для 8321. У 8804 стандартные.
        // все выходы могут быть радио. Маркер, который указывает на радио это байт 7 = 05, тип работы нормальн, стандартный.

        private static void getOutInfo_8804()
        {
            // Marker 5 in byte 7 makes an output radio regardless of position. The radio switch is
            // offered only to outputs at or above hwOut that are inactive or already radio.
            OutSetFoutEnable = true;
            OutRfEnable = false;
            OutDescr = "";
            OutFunctInd = 0;
            OutRf = false;

            if (!DumpExist)
                return;

            string s = "";
            int cur = CurrentOut;
            int addr = AddrOutDump + cur * 64;
            OutFunctInd = convFout(dump2[addr]);

            OutAct = !(OutFunctInd == 0);

            if (dump2[addr + 7] == 0x05)
                OutRf = true;

            // Hardware outputs never get OutRfEnable, even when byte 7 carries the marker.
            if (cur >= hwOut)
            {
                if (!OutAct)
                    OutRfEnable = true;   
               
                if (OutRf)
                    OutRfEnable = true;
            }

            // There are three location texts: radio, on-board for hardware indices, and not radio
            // for extended indices without the marker.
            if (OutRf)
                s = "Находится на Риэлте";
            else if (cur < hwOut)
                s = "Находится на плате";
            else
                s = "Не находится на Риэлте";

            if (!OutAct)
                s = "Выход не активирован";

            OutDescr = s;
        }

        /// <summary>
        /// Runs the same steps as getOutInfo_8804 and is used for the 8904 types and for Dev8804v7.
        /// </summary>
        private static void getOutInfo_8904()
        {
            OutSetFoutEnable = true;
            OutRfEnable = false;
            OutDescr = "";
            OutFunctInd = 0;
            OutRf = false;

            if (!DumpExist)
                return;

            string s = "";
            int cur = CurrentOut;
            int addr = AddrOutDump + cur * 64;
            OutFunctInd = convFout(dump2[addr]);

            OutAct = !(OutFunctInd == 0);

            if (dump2[addr + 7] == 0x05)
                OutRf = true;

            if (cur >= hwOut)
            {
                if (!OutAct)
                    OutRfEnable = true;

                if (OutRf)
                    OutRfEnable = true;
            }

            if (OutRf)
                s = "Находится на Риэлте";
            else if (cur < hwOut)
                s = "Находится на плате";
            else
                s = "Не находится на Риэлте";

            if (!OutAct)
                s = "Выход не активирован";

            OutDescr = s;
        }

        /// <summary>
        /// Dispatches by device type. Dev8804 and any unrecognised type fall through to
        /// getOutInfo_8804.
        /// </summary>
        public static void GetOutInfo()
        {
            if (IsDev8321() | IsDev8321v3() || IsDev8331v1())
                getOutInfo_8321();
            else if (IsDev8904v1())
                getOutInfo_8904();
            else if (IsDev8904v2())
                getOutInfo_8904();
            else if (IsDev8904v3())
                getOutInfo_8904();
            else if (IsDev8804v7())
                getOutInfo_8904();

            else
                getOutInfo_8804();
        }

        //  ============================================ USER

        public static string GetHomeLogin()
        {
            // The login is a 32-byte text field at 0xA50, directly followed by the 32-byte
            // password field at 0xA70.
            if (!DumpExist)
                return "";

            string s = "";
            int addr = 0xA50;
            int len = 32;
            s = Str.ByteToStr(dump2, addr, len);
            Tracex.d(" get home login, s={0}. ", s);
            return s;
        }

        /// <summary>
        /// Tests bit 0 of byte 0x22.
        /// </summary>
        private static bool Is_gprs_or()
        {
            int addr = 0x22;
            if ((dump2[addr] & 1) == 0)
                return false;
            return true;
        }

        /// <summary>
        /// Clears bit 0 of byte 0x22 and leaves the other bits as they are.
        /// </summary>
        private static void clr_gprs_or()
        {
            int addr = 0x22;
            byte a = dump2[addr];
            a = (byte)(a & ~1);
            dump2[addr] = a;
        }

        /// <summary>
        /// Sets bit 1 of byte 0x3C and leaves the other bits as they are.
        /// </summary>
        private static void set_gprs_12_or()
        {
            int addr = 0x3C;
            byte a = dump2[addr];
            a = (byte)(a | 2);
            dump2[addr] = a;
        }

        /// <summary>
        /// Runs only when bit 0 of 0x22 is set: it clears that bit and then sets bit 1 of 0x3C. If
        /// the bit is already clear, neither byte changes.
        /// </summary>
        private static void setConditionIpAnd()
        {
            if (Is_gprs_or())
            {
                clr_gprs_or();
                set_gprs_12_or();
            }
        }

        /// <summary>
        /// Address slots are 32-byte text fields from 0x3A0; slot 2 starts at 0x3E0.
        /// </summary>
        private static void setIp(int ip, string s)
        {
            int addr = 0x3A0 + ip * 32;
            setStrToDump(s, addr, 32);
        }

        /// <summary>
        /// Each slot has a 4-byte record at 0x388 + ip*4 with the port little-endian at offsets 2
        /// and 3. For slot 2, port 2083 (0x0823) writes 0x23 to 0x392 and 0x08 to 0x393.
        /// </summary>
        private static void setIpPort(int ip, int val)
        {
            int addr = 0x38A + ip * 4;
            dump2[addr] = (byte)(val & 0xFF);
            dump2[addr + 1] = (byte)((val >> 8) & 0xFF);
        }

        /// <summary>
        /// Writes byte 0 of the same 4-byte record, for example offset 0x390 for slot 2.
        /// </summary>
        private static void setTypeIp(int ip, int val)
        {
            int addr = 0x388 + ip * 4;
            dump2[addr] = (byte)val;
        }

        /// <summary>
        /// A non-empty login first fills address slot 2 with a fixed host name, port 2083 and type
        /// 3, and adjusts the flags in setConditionIpAnd. Clearing the login does not undo those
        /// settings.
        /// </summary>
        public static void SetHomeLogin(string s)
        {
            if (!DumpExist)
                return;
            if (!string.IsNullOrEmpty(s))
            {
                setIp(2, "home.alarmcloud.example");
                setIpPort(2, 2083);
                setConditionIpAnd();
                setTypeIp(2, 3);
            }

            // The login field is written after the slot setup, and CheckChanged runs once to cover
            // every byte changed by this call.
            int addr = 0xA50;
            setStrToDump(s, addr, 32);
            Tracex.d(" set home, s={0}. ", s);
            CheckChanged();
        }

        public static string GetHomePass()
        {
            if (!DumpExist)
                return "";

            string s = "";
            int addr = 0xA70;
            int len = 32;
            s = Str.ByteToStr(dump2, addr, len);
            Tracex.d(" get home pass, s={0}. ", s);
            return s;
        }

        /// <summary>
        /// Writes the 32-byte password field at 0xA70, zero-filling it for an empty string.
        /// </summary>
        public static void SetHomePass(string s)
        {
            if (!DumpExist)
                return;

            int addr = 0xA70;
            setStrToDump(s, addr, 32);
            Tracex.d(" set home pass, s={0}. ", s);
            CheckChanged();
        }

        //  ============================================ SENSOR

        public static int GetSensorType()
        {
            // Each sensor uses one byte at AddrSensDump + index, with the type in bits 3 and 4,
            // giving values 0 to 3.
            if (!DumpExist)
                return 0;

            int cur = CurrentSensor;
            int addr = AddrSensDump + cur;
            int r = (int)dump2[addr];
            // Example: a stored byte 0x10 gives (0x10 >> 3) & 3 = 2.
            int s = (r >> 3) & 3;

            if (cur < 3)
            {
                if (s > 3)
                    s = 0;
            }
            else
            {
                // For the 8321 family, sensors from index 3 upward store the type as 1 to 3, so
                // the list index is one less; a stored 0 is read as 1 and gives index 0.
                if (IsDev8321() | IsDev8321v3() || IsDev8331v1())
                {
                    if (s < 1 || s > 3)
                        s = 1;
                    s--;
                }
                else
                {
                    if (s > 3)
                        s = 0;
                }
            }

            Tracex.d(" get sensor type s={0} c={1:X2}", s, r);
            return s;
        }

        /// <summary>
        /// Replaces only bits 3 and 4 of the sensor byte and leaves the other bits as they are.
        /// </summary>
        public static void SetSensorType(int val)
        {
            if (!DumpExist)
                return;

            int cur = CurrentSensor;
            int addr = AddrSensDump + cur;
            // The mask 0xE7 clears bits 3 and 4 before the new type is merged in.
            int r = (int)dump2[addr] & 0xE7;

            if (cur < 3)
            {
                if (val > 3)
                    val = 0;
            }
            else
            {
                // This mirrors GetSensorType: index 1 is stored as 2 (0x10). An index that would
                // go past 3 is stored as 1.
                if (IsDev8321() | IsDev8321v3() || IsDev8331v1())
                {
                    val += 1;
                    if (val < 1 || val > 3)
                        val = 1;
                }
                else
                {
                    if (val > 3)
                        val = 0;
                }
            }

            // val is shifted before it is logged, so the trace shows the bit pattern rather than
            // the list index.
            val = val << 3;
            r |= val;
            dump2[addr] = (byte)r;

            Tracex.d(" set sensor type s={0}, c={1:X2} ", val, r);
            CheckChanged();
        }

        //  ============================================ INPUT

       

        public static void SetTypezone(int tz)
        {
            // Converts a list index from GetStrTzone into the stored zone-type code and writes it
            // to byte 1 of the current input record.
            if (!DumpExist)
                return;

            int cur = CurrentInp;
            int addr = AddrInpDump + cur * 64 + 1;
            int n = 0;
            
            n = unconvTz(tz);
            dump2[addr] = (byte)n;
            CheckChanged();
        }

        /// <summary>
        /// Looks only at bits 3 to 5 and reports a double zone when they hold 6 (0x30). For
        /// example, 0x31 masks to 0x30 and returns true.
        /// </summary>
        private static bool IsDouble(int c)
        {
            c &= 0x38;
            if (c == 0x30)
                return true;
            return false;
        }

        /// <summary>
        /// Changes only the 8321 family. Hardware inputs toggle bit 2; extended inputs set or clear
        /// bits 0 and 2 together. CheckChanged runs for every family.
        /// </summary>
        public static void SetZoneBelong(bool val)
        {
            if (!DumpExist)
                return;

            int cur = CurrentInp;
            if (IsDev8321() || IsDev8321v3() || IsDev8331v1())
            {
                int addr = AddrInpDump + cur * 64;
                int c = dump2[addr];
                if (cur < hwInp)
                {
                    c &= 0xFB;
                    if (val)
                        c |= 0x04;
                }
                else
                {
                    // The mask 0xFA clears bits 0 and 2, so on an extended input the enabled and
                    // radio flags always change together.
                    c &= 0xFA;
                    if (val)
                        c |= 0x05;
                }
                dump2[addr] = (byte)c;
            }
            CheckChanged();
        }

        /// <summary>
        /// Hardware inputs, and every input outside the 8321 family, toggle bit 0 only. For
        /// extended 8321-family inputs, bits 0 and 2 change together.
        /// </summary>
        public static void SetZoneEn(bool val)
        {
            if (!DumpExist)
                return;

            int cur = CurrentInp;
            int addr = AddrInpDump + cur * 64;
            int c = (int)dump2[addr];
            
            if (IsDev8321() || IsDev8321v3() || IsDev8331v1())
            {
                if (cur < hwInp)
                {
                    c &= 0xFE;
                    if (val)
                        c |= 0x01;
                }
                else
                {
                    c &= 0xFA;
                    if (val)
                        c |= 0x05;
                }
                dump2[addr] = (byte)c;
            }
            else
            {
                c &= 0xFE;
                if (val)
                    c |= 0x01;

                dump2[addr] = (byte)c;

                // Enabling an input on the other families also writes the radio marker 0x39 to
                // byte 6, which getZoneInfo_8804 reads. Disabling leaves byte 6 unchanged.
                if (val)
                {
                    addr = AddrInpDump + cur * 64 + 6;
                    dump2[addr] = 0x39;
                }
            }
            CheckChanged();
        }

        /// <summary>
        /// Converts a stored zone-type code into an index in the list from GetStrTzone, using the
        /// device family and whether CurrentInp is a hardware input.
        /// </summary>
        private static int convTz(int t)
        {
            int r = 0;
            int cur = CurrentInp;

            if (IsDev8321() || IsDev8321v3() || IsDev8331v1())
                r = convTz_8321(t, cur);
            else
                r = convTz_8804(t, cur);

            return r;
        }

        /// <summary>
        /// Inverse of convTz; the result is always taken from the family-specific helper.
        /// </summary>
        private static int unconvTz(int t1)
        {
            int r = 1;
            int cur = CurrentInp;

            if (IsDev8321() || IsDev8321v3() || IsDev8331v1())
                r = unconvTz_8321(t1, cur);
            else
                r = unconvTz_8804(t1, cur);
            return r;
        }

        /// <summary>
        /// Returns the zone-type list for the family and the hardware/extended position of
        /// CurrentInp, so it lines up with the indices from convTz.
        /// </summary>
        public static string[] GetStrTzone()
        {
            string[] s;
            int cur = CurrentInp;

            if (IsDev8321() || IsDev8321v3() || IsDev8331v1())
            {
                if (cur < hwInp)
                    s = strTzone_8321_1_4;
                else
                    s = strTzone_8321_5;
            }
            else
            {
                if (cur < hwInp)
                    s = strTzone_8804_1_8;
                else
                    s = strTzone_8804_9;
            }
            return s;
        }

        // Зоны 8321 и 8804 различаются!!! А порядок нумерации 0x00 тоже разный.
        public static string[] strTzone_8321_1_4 = { "Вход-Выход", "круглосуточная", "периметр", "мгновенная", "проходная", "постановка-снятие", "пожарная" };
        /// <summary>
        /// The extended-input list for the 8321 family has one entry fewer than the hardware list
        /// above it, which is why stored code 16 has an index only in the hardware table.
        /// </summary>
        public static string[] strTzone_8321_5 = { "Вход-Выход", "круглосуточная", "периметр", "мгновенная", "проходная", "пожарная" };
        /// <summary>
        /// Both 8804 lists have 19 entries, indices 0 to 18, and index 18 corresponds to stored
        /// code 32.
        /// </summary>
        public static string[] strTzone_8804_1_8 = { "Вход-Выход", "круглосуточная", "звонок", "периметр", "пожарная 4х", "мгновенная", "пуск", "проходная", "пожарное реле", "пожарная неисправность", "пожарная (тревога после переопроса)", "пожарная (тревога при сработке двух датчиков)", "пожарная Риэлта,тревога при первой сработке", "пожарная Риэлта,тревога после переопроса", "пожарная Риэлта,тревога при сработке двух датчиков", "постановка-снятие", "Постановка/Снятие (импульсом)", "Постановка/Снятие (замкнуто-снят)", "пожарная" };
        public static string[] strTzone_8804_9 = { "Вход-Выход", "круглосуточная", "звонок", "периметр", "пожарная 4х", "мгновенная", "пуск", "проходная", "пожарное реле", "пожарная неисправность", "пожарная (тревога после переопроса)", "пожарная (тревога при сработке двух датчиков)", "пожарная Риэлта,тревога при первой сработке", "пожарная Риэлта,тревога после переопроса", "пожарная Риэлта,тревога при сработке двух датчиков", "постановка-снятие", "Постановка/Снятие (импульсом)", "Постановка/Снятие (замкнуто-снят)", "пожарная" };

        /// <summary>
        /// Indexed by getInpSignal. Only the second and fifth entries are ever chosen, so the empty
        /// entries just fill the index positions.
        /// </summary>
        private static string[] inpSig = { "Нормально замкнуты", 
                                           "Нормально разомкнуты",
                                           "",
                                           "",
                                           "Шлейфовый резистор",
                                           "" };

        /// <summary>
        /// Stored codes 2, 4, 6, 8, 16 and 32 become indices 1 to 6. Any other code, including 1,
        /// becomes index 0.
        /// </summary>
        private static int convTz_8321_1_4(int t)
        {
            int v = 0;
            if (t == 2)
                v = 1;
            else if (t == 4)
                v = 2;
            else if (t == 6)
                v = 3;
            else if (t == 8)
                v = 4;
            else if (t == 16)
                v = 5;
            else if (t == 32)
                v = 6;
            return v;
        }

        /// <summary>
        /// Index 0, or any unknown index, is stored as 1. For example, index 5 is stored as 16.
        /// </summary>
        private static int unconvTz_8321_1_4(int t1)
        {
            int v = 1;
            if (t1 == 1)
                v = 2;
            else if (t1 == 2)
                v = 4;
            else if (t1 == 3)
                v = 6;
            else if (t1 == 4)
                v = 8;
            else if (t1 == 5)
                v = 16;
            else if (t1 == 6)
                v = 32;
            return v;
        }

        /// <summary>
        /// Same as the hardware table except that code 16 has no entry, and code 32 becomes index
        /// 5.
        /// </summary>
        private static int convTz_8321_5(int t)
        {
            int v = 0;
            if (t == 2)
                v = 1;
            else if (t == 4)
                v = 2;
            else if (t == 6)
                v = 3;
            else if (t == 8)
                v = 4;
            else if (t == 32)
                v = 5;
            return v;
        }

        /// <summary>
        /// Example: index 5 is stored as 32; indices outside 1 to 5 are stored as 1.
        /// </summary>
        private static int unconvTz_8321_5(int t1)
        {
            int v = 1;
            if (t1 == 1)
                v = 2;
            else if (t1 == 2)
                v = 4;
            else if (t1 == 3)
                v = 6;
            else if (t1 == 4)
                v = 8;
            else if (t1 == 5)
                v = 32;
            return v;
        }

        private static int convTz_8321(int t, int z)
        {
            int v = 0;
            if (z < hwInp)
                v = convTz_8321_1_4(t);
            else
                v = convTz_8321_5(t);
            return v;
        }

        private static int unconvTz_8321(int t1, int z)
        {
            int v = 0;

            if (z < hwInp)
                v = unconvTz_8321_1_4(t1);
            else
                v = unconvTz_8321_5(t1);
            return v;
        }

        /// <summary>
        /// The index is the stored code minus one, except that 32 becomes 18. For example, stored 1
        /// gives index 0, and a stored 0 gives -1.
        /// </summary>
        private static int convTz_8804_1_8(int t)
        {
            int v = 0;
            v = t - 1;
            if (t == 32)
                v = 18;
            return v;
        }

        /// <summary>
        /// The stored code is the index plus one, except that index 18 is stored as 32.
        /// </summary>
        private static int unconvTz_8804_1_8(int t1)
        {
            int v = 1;
            v = t1 + 1;
            if (t1 == 18)
                v = 32;
            return v;
        }

        /// <summary>
        /// Applies the same code mapping as the hardware 8804 table, for inputs at or above hwInp.
        /// </summary>
        private static int convTz_8804_9(int t)
        {
            int v = 0;
            v = t - 1;
            if (t == 32)
                v = 18;
            return v;
        }

        private static int unconvTz_8804_9(int t1)
        {
            int v = 1;
            v = t1 + 1;
            if (t1 == 18)
                v = 32;
            return v;
        }

        private static int convTz_8804(int t, int z)
        {
            int v = 0;
            if (z < hwInp)
                v = convTz_8804_1_8(t);
            else
                v = convTz_8804_9(t);
            return v;
        }

        private static int unconvTz_8804(int t1, int z)
        {
            int v = 0;

            if (z < hwInp)
                v = unconvTz_8804_1_8(t1);
            else
                v = unconvTz_8804_9(t1);
            return v;
        }

        /// <summary>
        /// Extended inputs have no contact-type text. Hardware inputs read bits 3 to 5 of the flag
        /// byte.
        /// </summary>
        private static string getInpSignal(int c, int z)
        {
            if (z >= hwInp)
                return "";

            int r = 0;
            // A field value of 2 selects the second inpSig entry, and any other value selects the
            // fifth. For example, c = 0x10 gives 2.
            r = (c >> 3) & 7;
            if (r == 2)
                r = 1;
            else
                r = 4;
            return "Контакты входа:" + inpSig[r];
        }

        /// <summary>
        /// Builds the partition text for input zone from its partition byte p.
        /// </summary>
        private static string getParts(int p, int zone)
        {
            string s = "";

            // A partition byte of 0 is shown as partition 1.
            if (p == 0)
                p = 1;

            if (IsDev8321() || IsDev8321v3() || IsDev8331v1())
                s = string.Format("Раздел {0}", p);
            else
            {
                // Only the byte MoreOnePart (16 or 240, depending on the layout) switches to
                // reading the bitmask; any other value is shown as a single partition number.
                if (p == MoreOnePart)
                {
                    int addr = AddrInpDump + zone * 64 + InpPartOffset;
                    // The mask is little-endian. Bytes 0x05, 0x00 give 5, which lists partitions 1
                    // and 3 as "Разделы: 1, 3".
                    int c = ((int)dump2[addr + 1] << 8) + dump2[addr];
                    // Layouts with more than 16 partitions add bytes 2 and 3 as the upper 16 bits
                    // of a 32-bit mask.
                    if (MaxPart>16)
                        c = c + ((int)dump2[addr + 3] << 24) + ((int)dump2[addr + 2] << 16); 
                    
                    // Checks bits 0 to MaxPart - 1 and prints each set bit as a 1-based partition
                    // number.
                    for (int i = 0; i < MaxPart; i++)
                    {
                        if ((c & (1 << i)) != 0)
                        {
                            if (s.Length > 0)
                                s += ", ";
                            else
                                s += "Разделы: ";
                            s += string.Format("{0}", i + 1);
                        }
                    }
                }
                else
                    s = string.Format("Раздел {0}", p);
            }

            return s;
        }

        /// <summary>
        /// Hardware inputs and paired double zones get no text; otherwise byte 6 equal to 0x39
        /// selects the radio text.
        /// </summary>
        private static string getStrBelong(int belong, int z, bool dbl)
        {
            string s = "";
            if (z < hwInp)
                return s;
            if (dbl)
                return s;

            if (belong == 0x39)
                s = "Находится на Риэлте";
            else
                s = "Не находится на Риэлте";
            return s;
        }

        /// <summary>
        /// Results published by GetZoneInfo: which controls are enabled, the type index, the active
        /// and radio flags, and the description text.
        /// </summary>
        public static bool ZoneSetTzEnable;
        public static bool ZoneActEnable;
        public static bool ZoneRfEnable;
        public static bool ZoneActVisible;

        public static int ZonetypeInd;
        public static bool ZoneAct;
        public static bool ZoneRf;

        public static string ZoneDescr;

        /// <summary>
        /// Flags for the last zone inspected: inpDouble means this hardware input is double, and
        /// inpDouble2 means this extended input is the partner of a double one.
        /// </summary>
        private static bool inpDouble = false;
        private static bool inpDouble2 = false;


        /// <summary>
        /// Fills the Zone* fields for the 8321 family from the input's flag, type and partition
        /// bytes. Hardware, paired and remaining extended inputs each get their own enable rules.
        /// </summary>
        private static void getZoneInfo_8321()
        {
            ZoneSetTzEnable = true;
            ZoneActEnable = true;
            ZoneRfEnable = true;
            ZoneActVisible = true;
            ZoneDescr = "";
            ZonetypeInd = 0;

            if (!DumpExist)
                return;

            string s = "";
            int cur = CurrentInp;
            int addr = AddrInpDump + cur * 64;

            inpDouble = false;
            inpDouble2 = false;

            byte c = dump2[addr];

            string sg1 = getInpSignal(c, cur);
            // For this family the radio flag is bit 2 and the active flag is bit 0 of byte 0.
            ZoneRf = (c & 0x04) != 0;
            ZoneAct = (c & 0x01) != 0;
            ZonetypeInd = convTz(dump2[addr + 1]);
            string sg3 = getParts(dump2[addr + 2], cur);

            // A double hardware input is locked: none of its settings can be edited, and it is
            // always shown as active and not radio.
            if (cur < hwInp)
            {
                if (IsDouble(dump2[addr]))
                    inpDouble = true;
                if (inpDouble)
                {
                    ZoneSetTzEnable = false;
                    ZoneActEnable = false;
                    ZoneRfEnable = false;
                    ZoneActVisible = true;
                    ZoneAct = true;
                    ZoneRf = false;
                }
                else
                {
                    ZoneSetTzEnable = true;
                    ZoneActEnable = true;
                    ZoneRfEnable = true;
                    ZoneActVisible = true;
                }
            }
            else if (cur >= hwInp && cur < hwInp * 2)
            {
                // Inputs from hwInp to 2*hwInp - 1 pair with input cur - hwInp. For example, with
                // hwInp = 4, input 5 pairs with input 1, and if that one is double, input 5 is
                // locked.
                int addr1 = AddrInpDump + (cur - hwInp) * 64;
                if (IsDouble(dump2[addr1]))
                    inpDouble2 = true;

                if (inpDouble2)
                {
                    ZoneSetTzEnable = false;
                    ZoneActEnable = false;
                    ZoneRfEnable = false;
                    ZoneActVisible = true;
                    ZoneAct = true;
                    ZoneRf = false;
                }
                else
                {
                    ZoneActEnable = true;
                    ZoneRfEnable = false;
                    ZoneActVisible = true;
                    // On extended inputs active and radio are one state: if either flag is set,
                    // both are forced on.
                    if (ZoneAct)
                        ZoneRf = true;
                    if (ZoneRf)
                        ZoneAct = true;
                }
            }
            else
            {
                // Inputs beyond the paired range keep the zone-type control but always lose the
                // radio switch.
                ZoneSetTzEnable = true;
                ZoneActEnable = true;
                ZoneRfEnable = false;
                ZoneActVisible = true;
                if (ZoneAct)
                    ZoneRf = true;
                if (ZoneRf)
                    ZoneAct = true;
            }

            // The zone type can be chosen only for an active input.
            if (!ZoneAct)
                ZoneSetTzEnable = false;
                

            // The first line is the double or paired text, the radio text, or the contact-type
            // text, in that order of precedence. The paired text numbers the partner 1-based as
            // cur - hwInp + 1.
            if (inpDouble)
                s = "Двойная зона";
            else if (inpDouble2)
                s = string.Format("Вход совмещен со входом {0} (двойная зона) ", cur-hwInp+1);
            else if (ZoneRf)
                s = "Радиозона";
            else
                s = sg1;

            if (s != "")
                s += "\r\n";
            s += sg3;
            // An inactive input shows only the inactive text; the partition line is dropped.
            if (!ZoneAct)
                s = "Вход не активирован";

            ZoneDescr = s;
        }

        /// <summary>
        /// Fills the Zone* fields for the families outside 8321. The radio flag comes from byte 6
        /// instead of a flag bit, and hardware inputs cannot be edited at all.
        /// </summary>
        private static void getZoneInfo_8804()
        {
            ZoneSetTzEnable = true;
            ZoneActEnable = true;
            ZoneRfEnable = true;
            ZoneActVisible = true;
            ZoneRf = false;
            ZoneDescr = "";
            ZonetypeInd = 0;

            if (!DumpExist)
                return;

            string s = "";
            int cur = CurrentInp;
            int addr = AddrInpDump + cur * 64;

            inpDouble = false;

            byte c = dump2[addr];

            string sg1 = getInpSignal(c, cur);
            ZoneAct = (c & 0x01) != 0;
            ZonetypeInd = convTz(dump2[addr + 1]);
            string sg3 = getParts(dump2[addr + 2], cur);

            // Byte 6 equal to 0x39 marks a radio input; SetZoneEn writes this marker when an input
            // is enabled.
            byte belong = dump2[addr + 6];

            if (belong == 0x39)
                ZoneRf = true;
          
            // Hardware inputs keep their stored state, but all of their controls are disabled.
            if (cur < hwInp)
            {
                ZoneSetTzEnable = false;
                ZoneActEnable = false;
                ZoneRfEnable = false;
                ZoneActVisible = true;
            }
            else if (cur >= hwInp && cur < hwInp*2)
            {
                // Here inpDouble means the hardware partner cur - hwInp is double, which locks
                // this input as active and not radio.
                int addr1 = AddrInpDump + (cur-hwInp) * 64;
                if (IsDouble(dump2[addr1]))
                    inpDouble = true;

                if (inpDouble)
                {
                    ZoneSetTzEnable = false;
                    ZoneActEnable = false;
                    ZoneRfEnable = false;
                    ZoneActVisible = true;
                    ZoneAct = true;
                    ZoneRf = false;
                }
                else if (ZoneRf)
                {
                    ZoneSetTzEnable = true;
                    ZoneActEnable = true;
                    ZoneRfEnable = false;
                    ZoneActVisible = true;
                }
                else
                {
                    ZoneSetTzEnable = false;
                    ZoneActEnable = false;
                    ZoneRfEnable = false;
                    ZoneActVisible = true;

                    // A non-radio extended input can only be switched on; once it is active, no
                    // control remains enabled.
                    if (!ZoneAct)
                        ZoneActEnable = true;
                    
                }

               
            }
            else
            {
               
                // Inputs beyond the paired range follow the same radio and non-radio rules, with
                // no pairing check.
                if (ZoneRf)
                {
                    ZoneSetTzEnable = true;
                    ZoneActEnable = true;
                    ZoneRfEnable = false;
                    ZoneActVisible = true;
                }
                else
                {
                    ZoneSetTzEnable = false;
                    ZoneActEnable = false;
                    ZoneRfEnable = false;
                    ZoneActVisible = true;

                    if (!ZoneAct)
                        ZoneActEnable = true;
                
                }
                
            }
            if (!ZoneAct)
                ZoneSetTzEnable = false;

            // Radio inputs get no contact-type line, so their description starts with the
            // partition text.
            if (inpDouble)
                s = string.Format("Вход совмещен со входом {0} (двойная зона) ", cur - hwInp + 1);
            else if (!ZoneRf)
                s = sg1;

            if (s != "")
                s += "\r\n";
            s += sg3;

            // The location line is appended after the partition text, except for hardware inputs
            // and paired double zones.
            string sg4 = getStrBelong(belong, cur, inpDouble);
            if (sg4 != "")
                s += "\r\n" + sg4;

            if (!ZoneAct)
                s = "Вход не активирован";

            ZoneDescr = s;
        }

        /// <summary>
        /// Dispatches to getZoneInfo_8321 for the 8321 family and to getZoneInfo_8804 for every
        /// other type.
        /// </summary>
        public static void GetZoneInfo()
        {
            if (IsDev8321() || IsDev8321v3() || IsDev8331v1())
                getZoneInfo_8321();
            else
                getZoneInfo_8804();
        }

        // ========================================== USERS

        private static byte[] GetBytesFromDump(int addr, int len)
        {
            // Returns a new array holding len bytes copied from dump2 at addr.
            byte [] b = new byte[len];
            for (int i = 0; i < len; i++)
            {
                b[i] = dump2[addr + i];
            }
            return b;
        }

        private static byte[] SaveBytesToDump(byte [] b, int addr, int len)
        {

            // Copies the first len bytes of b into dump2 at addr and returns b unchanged.
            for (int i = 0; i < len; i++)
            {
                dump2[addr + i] = b[i];
            }
            return b;
        }

        private static byte [] xor_code = new byte[]{ 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Converts a 4-byte user code in either direction: the same XOR step decodes stored bytes
        /// and encodes typed digits. It returns null when all of the first four bytes are 0 or 48
        /// (the character '0'), meaning no code.
        /// </summary>
        private static byte [] GetCodeFromDump(byte [] src, int len)
        {
            byte[] b = new byte[len];
            byte a;
            bool isCode1 = false;

            // src must hold at least four bytes whatever len is, because this check always reads
            // four.
            for (int i = 0; i < 4; i++ )
            {
                if (src[i] != 0 && src[i] != (byte)48) 
                    isCode1 = true;
            }

            if (!isCode1)
                return null;

            for (int i = 0; i < len; i++)
            {
                a = src[i];
                if (isCode1)
                {
                    // A zero byte is first turned into 48, and bytes equal to 48 skip the XOR, so
                    // zeros and '0' characters come out as '0'.
                    if (a == 0)
                        a = 48;

                    // Each position has its own XOR constant, and positions after the third share
                    // the last one.
                    if (i == 0)
                    {
                        if (a != (byte)48)
                            a = (byte)(a ^ 202);
                    }
                    else if (i == 1)
                    {
                        if (a != (byte)48)
                            a = (byte)(a ^ 165);
                    }
                    else if (i == 2)
                    {
                        if (a != (byte)48)
                            a = (byte)(a ^ 83);
                    }
                    else
                    {
                        if (a != (byte)48)
                            a = (byte)(a ^ 222);
                    }
                }
                b[i] = a;
            }
            return b;
        }

        /// <summary>
        /// Returns the 1-based number of the first user slot whose decoded code matches the first
        /// four bytes of src, or 0 when src is empty or no slot matches.
        /// </summary>
        public static int CodeCompare(string src)
        {
            if (src == "")
                return 0;

            int ret = 0;
            byte[] a;
            byte[] b = Str.StrToByte(src);

            for(int i=0; i<Ri.NV_MAX_USER; i++)
            {
                // User records are 8 bytes apart, and the code occupies the first four bytes of
                // each; empty slots, which decode to null, are skipped.
                a = GetCodeFromDump(GetBytesFromDump(AddrUserDump + i * 8, 4), 4);
                if (a == null)
                    continue;
                if (Str.strncmp3(b, a, 4))
                {
                    ret = i+1;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Accepts an empty string. Otherwise each of the first four bytes must be an ASCII digit,
        /// codes 48 to 57.
        /// </summary>
        public static bool CheckCode(string src)
        {
            if (src == "")
                return true;

            byte a;
            byte[] b = Str.StrToByte(src);
            for (int i = 0; i < 4; i++)
            {
                a = b[i];
                if (a >= 48 && a <= 57)
                    continue;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Decodes the current user's code. Both an empty slot and a code that decodes to "0000"
        /// are returned as an empty string.
        /// </summary>
        public static string GetUserCode()
        {
            if (!DumpExist)
                return "";

            string s = "";
            int cur = CurrentUser;
            byte [] a = GetCodeFromDump(GetBytesFromDump(AddrUserDump + cur * 8, 4), 4);     

            if (a == null)
                s = "";
            else
            {
                s = Str.ByteToStr(a, 4);
                if (s == "0000")
                    s = "";
            }

            Tracex.d(" get user code s={0} ", s);
            return s;
        }

        /// <summary>
        /// Writes the encoded code into the first four bytes of the current user's record. An empty
        /// string writes four zero bytes, and input shorter than four characters is ignored.
        /// </summary>
        public static void SetUserCode(string s)
        {
            if (!DumpExist)
                return;

            int cur = CurrentUser;
            int addr = AddrUserDump + cur * 8;
            
            if (s == "")
            {
                SaveBytesToDump(new byte[4], addr, 4);
                Tracex.d(" del user code {0}. ", cur+1);
                CheckChanged();
                return;
            }

            if (s.Length < 4)
                return;

            // A code of all '0' characters encodes to null, and the fallback stores four zero
            // bytes, exactly as deleting the code does.
            SaveBytesToDump(GetCodeFromDump(Str.StrToByte(s), 4) ?? new byte[4], addr, 4);

            Tracex.d(" set user code {0} {1}. ", cur+1, s);
            CheckChanged();
        }

        /// <summary>
        /// The master flag is bit 0 of byte 4 in the user's 8-byte record.
        /// </summary>
        public static bool GetUserMaster()
        {
            if (!DumpExist)
                return false;

            bool v = false;
            int cur = CurrentUser;
            int addr = AddrUserDump + cur * 8 + 4;

            if ((dump2[addr] & 1) != 0)
                v = true;

            Tracex.d(" get user master s={0} ", v);
            return v;
        }

        /// <summary>
        /// The bypass flag is bit 6 (0x40) of the same byte 4.
        /// </summary>
        public static bool GetUserBypass()
        {
            if (!DumpExist)
                return false;

            bool v = false;
            int cur = CurrentUser;
            int addr = AddrUserDump + cur * 8 + 4;
            byte a = dump2[addr];
            if ((a & 0x40) != 0)
                v = true;

            Tracex.d(" get user bypass s={0} d={1:X2} ", v, a);
            return v;
        }

        /// <summary>
        /// Rewrites only bit 0 of byte 4 and leaves the bypass bit and the other bits as they are.
        /// </summary>
        public static void SetUserMaster(bool val)
        {
            if (!DumpExist)
                return;

            int cur = CurrentUser;
            int addr = AddrUserDump + cur * 8 + 4;

            int c = dump2[addr] & ~1;
            if (val)
                c |= 1;

            dump2[addr] = (byte)c;
            Tracex.d(" set user master s={0} ", val);
            CheckChanged();
        }

        /// <summary>
        /// Rewrites only bit 6 of byte 4.
        /// </summary>
        public static void SetUserBypass(bool val)
        {
            if (!DumpExist)
                return;

            int cur = CurrentUser;
            int addr = AddrUserDump + cur * 8 + 4;
            int c = dump2[addr] & ~0x40;
            if (val)
                c |= 0x40;

            dump2[addr] = (byte)c;
            Tracex.d(" set user bypass s={0} d={1:X2} ", val, c);
            CheckChanged();
        }

        /// <summary>
        /// Partitions are a 16-bit little-endian mask in bytes 5 and 6 of the user record, and p is
        /// zero-based. For example, p = 2 tests 0x0004 and is logged as partition 3.
        /// </summary>
        public static bool GetUserPart(int p)
        {
            if (!DumpExist)
                return false;

            bool v = false;
            int cur = CurrentUser;
            int addr = AddrUserDump + cur * 8 + 5;

            int c = ((int)dump2[addr + 1] << 8) + dump2[addr];
            if ((c & (1 << p)) != 0)
                v = true;

            Tracex.d(" get user part p={0} s={1} c={2:X4} ", p + 1, v, c);
            return v;
        }

        /// <summary>
        /// Reads the mask, clears bit p, sets it again if val is true, and writes both bytes back
        /// so the other partitions are kept.
        /// </summary>
        public static void SetUserPart(int p, bool val)
        {
            if (!DumpExist)
                return;

            int cur = CurrentUser;
            int addr = AddrUserDump + cur * 8 + 5;

            int c = ((int)dump2[addr + 1] << 8) + dump2[addr];
            c &= ~(1 << p);
            if (val)
                c |= (1 << p);
               
            dump2[addr] = (byte)(c & 0xFF);
            dump2[addr+1] = (byte)((c >> 8) & 0xFF);

            Tracex.d(" set user part p={0} s={1} d={2:X4} ", p + 1, val, c);
            CheckChanged();
        }

        public Nvset()
        {
        }
    }
}
