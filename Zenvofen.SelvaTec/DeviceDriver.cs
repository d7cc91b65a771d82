/*
 * Reads a device's settings memory over the serial link and checks that the device answers.
 * ReadSettingData fetches 128-byte blocks one read command at a time. Each block is followed by a
 * two-byte sum and an "OK" line. When the template has a service code, block 0 comes through
 * ReadBlock0, which also sends a hash of that code. ReadSettingFast instead sends one command,
 * takes the whole dump in 512-byte chunks, and checks it against a trailing CRC16. On failure both
 * paths set DataManager.progResult, usually only if it is still None, and return null. Connect
 * polls for a reply up to ten times.
 */
using System.Text;
using System.Threading;

namespace Zenvofen.SelvaTec
{
    abstract class DeviceDriver
    {
        /// <summary>
        /// Size in bytes of one block in the block-by-block read; the events driver also uses it
        /// for event blocks.
        /// </summary>
        internal const int BlockSize = 128;
        /// <summary>
        /// Chunk size in bytes of the streamed read in ReadSettingFast.
        /// </summary>
        internal const int BlockSizeFast = 512;

        internal abstract byte[] ReadSettings(TemplateController templateController);  // реализует DeviceTotalDriver
        internal abstract bool Write(TemplateController templateController, byte[] buffer);

        /// <summary>
        /// Returns a buffer of blockCount * 128 bytes, or null after recording a result. countDigit
        /// of 3 makes block numbers three hex digits in the read command; any other value makes
        /// them two.
        /// </summary>
        internal static byte[] ReadSettingData(TemplateController templateController, int blockCount, int countDigit)
        {
            byte[] binBuffer = new byte[blockCount * BlockSize];
            int i0 = 0;

            // With a service code, block 0 is read and version-checked here, so the loop starts at
            // block 1 and skips its own check of block 0.
            if(templateController.Info.ServiceCode)
            {
                Tracex.x(" r0 with service code");
                if (!ReadBlock0(0, binBuffer, 0, BlockSize, blockCount, countDigit))
                {
                    if (DataManager.progResult == ProgResult.None)
                        DataManager.progResult = ProgResult.ReadError;
                    return null;
                }


                if (!templateController.CheckVersion(binBuffer, 0, BlockSize))
                {
                    if (DataManager.progResult == ProgResult.None)
                        DataManager.progResult = ProgResult.DeviceMismatch;
                    return null;
                }
                i0 = 1;
            }

            Thread.Sleep(10);

            for (int i = i0; i < blockCount; i++)
            {
                if (SerialPortManager.CancelSignal)
                {
                    LogManager.LogInfo(Lang.Warn4010[Lang.lang]);
                    if (DataManager.progResult == ProgResult.None)
                        DataManager.progResult = ProgResult.Cancel;
                    return null;
                }

                // Progress after each block, e.g. with 4 blocks: 25, 50, 75, 100. It is set before
                // the read, so a failing block still shows its step.
                SerialPortManager.SetProgress(100 * (i + 1) / blockCount);

                int j = i * BlockSize;
                if (!ReadBlock(i, binBuffer, j, BlockSize, blockCount, countDigit))
                {
                    if (DataManager.progResult == ProgResult.None)
                        DataManager.progResult = ProgResult.ReadError;
                    return null;
                }

                // Reached only without a service code. This path sets DeviceMismatch even when an
                // earlier result is already recorded.
                if (i == 0)
                {
                    if (!templateController.CheckVersion(binBuffer, j, BlockSize))
                    {
                        DataManager.progResult = ProgResult.DeviceMismatch;
                        return null;
                    }
                }

            }

            LogManager.LogInfo(Lang.Warn4008[Lang.lang], blockCount, BlockSize);
            return binBuffer;
        }

        /// <summary>
        /// dsize comes from the template. blocksq counts whole 512-byte chunks, e.g. a dsize of
        /// 4096 gives 8. Only blocksq chunks are read, but the CRC check covers dsize bytes.
        /// </summary>
        internal static byte[] ReadSettingFast(TemplateController templateController)
        {
            int dsize= templateController.DumpSize;
            int blocksq = dsize/BlockSizeFast;
            int cnt = 0, i;
            byte[] binBuffer = new byte[dsize];

            StringBuilder stb = new StringBuilder();
            string srvCode = DataManager.GetSrvCode();
            // Command: "brred", then the sha8 hash of the service code, then a carriage return. It
            // is sent once, and the chunks that follow arrive with no further command.
            stb.Append("brred");
            stb.Append(Sha.sha8(srvCode));
            stb.Append("\r");
            string str = stb.ToString();

            Tracex.x(" read fast ");

            SerialPortManager.Write2(str);

            for (i = 0; i<blocksq; i++)
            {
                int j = i * BlockSizeFast;
                if (SerialPortManager.CancelSignal)
                {
                    LogManager.LogInfo(Lang.Warn4010[Lang.lang]);
                    if (DataManager.progResult == ProgResult.None)
                        DataManager.progResult = ProgResult.Cancel;
                    return null;
                }

                // Progress before each chunk: with 8 chunks of 4096 bytes it runs 0, 12, 25 … 87.
                SerialPortManager.SetProgress(100 * j / dsize);

                if (!SerialPortManager.ReadBuffer(binBuffer, j, BlockSizeFast))
                {
                    Tracex.x(" err, i={0} ", i);
                    // If the first chunk fails and the bytes received so far begin with "ee22o",
                    // the failure is reported as a service-code error rather than a read error.
                    if (i == 0 && Str.Strncmp(binBuffer, "ee22o", 5))
                    {
                        LogManager.LogError(Lang.Warn4013[Lang.lang]);
                        if (DataManager.progResult == ProgResult.None)
                            DataManager.progResult = ProgResult.ServiceCode; 
                    }
                    else
                    {
                        LogManager.LogError(Lang.Warn4016[Lang.lang], i, blocksq);
                        if (DataManager.progResult == ProgResult.None)
                            DataManager.progResult = ProgResult.ReadError;
                    }
                    return null;
                }

                if (i == 0)
                {
                    if (!templateController.CheckVersion(binBuffer, 0, 0))
                    {
                        if (DataManager.progResult == ProgResult.None)
                            DataManager.progResult = ProgResult.DeviceMismatch;
                        return null;
                    }
                }
                cnt += BlockSizeFast;
            }
            Tracex.x("read dump ok, {0:X4} {1:X4}", cnt, dsize);
            // Only the first 2 bytes are used; they hold the CRC sent after the dump.
            byte[] bcrc = new byte[16];
            if (!SerialPortManager.ReadBuffer(bcrc, 0, 2))
            {
                Tracex.x(" err, i={0:X2} ", 0xff);
                LogManager.LogError(Lang.Warn4016[Lang.lang], blocksq, blocksq);
                if (DataManager.progResult == ProgResult.None)
                    DataManager.progResult = ProgResult.ReadError;
                return null;
            }
            Tracex.x("crc= {0:X2}{1:X2} ", bcrc[0], bcrc[1]);

            if (!checkDumpCrc(binBuffer, bcrc, dsize))
            {
                LogManager.LogError(Lang.Warn4016[Lang.lang], blocksq, blocksq);
                if (DataManager.progResult == ProgResult.None)
                    DataManager.progResult = ProgResult.ReadError;
                return null;
            }

            Tracex.x("read crc ok");
            LogManager.LogInfo(Lang.Warn4008[Lang.lang], blocksq, BlockSize);
            return binBuffer;
        }

        private static bool checkDumpCrc(byte[] rbuf, byte[] crc, int len)
        {
            // The device sends the CRC high byte first, so bytes 0x12, 0x34 read as 0x1234. It is
            // compared with the CRC16 computed over the first len bytes.
            ushort crcCalc = str.GetCrc16(rbuf, 0, len);
            ushort crcRead = (ushort)((crc[0] << 8) + crc[1]);
            if (crcCalc != crcRead)
            {
                LogManager.LogInfo(Lang.Warn40161[Lang.lang], crcCalc, crcRead);
                Tracex.x("check crc dump, crc1={0:X4} crc2={1:X4}", crcCalc, crcRead); 
                return false;
            }

            return true;
        }

        /// <summary>
        /// Up to 10 tries. Each try clears the input buffer and calls QueryX with "MOK\r", "M\r"
        /// and 2000; the first true result ends with success. Progress runs 10, 20 … 100. Cancel
        /// sets progResult to Cancel, and running out of tries sets DeviceAbsent, both overwriting
        /// any earlier result.
        /// </summary>
        public static bool Connect()
        {
            int ncount = 10;
            SerialPortManager.ClearBuffer();
            SerialPortManager.SetDialogCaption(Lang.Warn2007[Lang.lang]);
            for (int i = 0; i < ncount; i++)
            {
                SerialPortManager.ClearBuffer();
                if (SerialPortManager.CancelSignal)
                {
                    DataManager.progResult = ProgResult.Cancel;
                    LogManager.LogInfo(Lang.Warn0012[Lang.lang]);
                    return false;
                }
                SerialPortManager.SetProgress(100 * (i + 1) / ncount);
                if (SerialPortManager.QueryX("MOK\r", "M\r", 2000))
                {
                    LogManager.LogInfo(Lang.Warn4002[Lang.lang]);
                    return true;
                }
            }

            DataManager.progResult = ProgResult.DeviceAbsent;
            LogManager.LogError(Lang.Warn2009[Lang.lang]);
            return false;
        }

        /// <summary>
        /// Sends "read" plus the block number in hex: block 10 gives "read00A\r" with cntdig 3, or
        /// "read0A\r" otherwise. It then expects, in order, the block bytes, two checksum bytes and
        /// an "OK" line. The BlockSize parameter hides the class constant.
        /// </summary>
        public static bool ReadBlock(int i, byte[] buffer, int offset, int BlockSize, int blockCount, int cntdig)
    	{
    	    string str;
    	    byte[] bcrc = new byte[16];
            if(cntdig==3)
                str = string.Format("read{0:X3}\r", i);
            else
                str = string.Format("read{0:X2}\r", i);

            if (!SerialPortManager.QueryBuffer(str, buffer, offset, BlockSize))
            {
                LogManager.LogError(Lang.Warn4004[Lang.lang], i, blockCount);
                return false;
            }

            if (!SerialPortManager.ReadBuffer(bcrc, 0, 2))
            {
                LogManager.LogError(Lang.Warn4004[Lang.lang], i, blockCount);
                return false;
            }
          
            if ("OK" != SerialPortManager.ReadTo("\r\n"))
            {
                LogManager.LogError(Lang.Warn4004[Lang.lang], i, blockCount);
                return false;
            }
            // The checksum is the plain sum of the block bytes, wrapping in 16 bits, with the high
            // byte sent first. For example, 128 bytes of 0xFF sum to 32640 = 0x7F80, sent as 0x7F,
            // 0x80.
            int v = bcrc[0] * 256 + bcrc[1];
            ushort crc = 0;
            for (int j = 0; j < BlockSize; j++)
                crc += buffer[offset + j];

            if (crc != v)
            {
                LogManager.LogError(Lang.Warn4005[Lang.lang], i, blockCount);
                return false;
            }

            Thread.Sleep(2);
    	    return true;
    	}

        /// <summary>
        /// Reads block 0 when a service code is needed. First the plain read command is sent and
        /// byte 45 of the reply must be 0, or DeviceMismatch is set. Next "rrred" plus the code's
        /// sha8 hash is sent, and the 5-byte reply must start with 'o', or ServiceCode is set. Then
        /// the block, its two checksum bytes and an "OK" line are read again and checked as in
        /// ReadBlock. A failed first query is not treated as an error; only a successful reply is
        /// inspected.
        /// </summary>
        public static bool ReadBlock0(int i, byte[] buffer, int offset, int BlockSize, int blockCount, int cntdig)
    	{
            bool ok;
    	    string str;
    	    byte[] bcrc = new byte[16];
    	    StringBuilder stb = new StringBuilder();

    	    string srvCode = DataManager.GetSrvCode();
            stb.Append("rrred");
            stb.Append(Sha.sha8(srvCode));
            stb.Append("\r");
            string strd = stb.ToString();
            // Only the first 5 bytes are used, for the reply to the service-code command.
            byte[] bd = new byte[BlockSizeFast];

            if (cntdig == 3)
                str = string.Format("read{0:X3}\r", i);
            else
                str = string.Format("read{0:X2}\r", i);

            Tracex.x("r1 wait, 0x80");
            ok = SerialPortManager.QueryBuffer(str, buffer, offset, BlockSize);
            Tracex.x("r1 read = {0}", ok);
            if (ok)
            {
                int t = buffer[45];
                if (t != 0)
                {
                    Tracex.x("---------- type= {0}", t);
                    DataManager.progResult = ProgResult.DeviceMismatch;
                    LogManager.LogError(Lang.Warn40043[Lang.lang], i, blockCount);
                    return false;
                }
            }

            // Drops whatever is left of the first reply before the service-code command is sent.
            SerialPortManager.ClearBuf();
            Tracex.x("r2 wait, 5");
            ok = SerialPortManager.QueryBuffer(strd, bd, 0, 5);
            Tracex.x("r2 read = {0} ", ok);
            if (!ok)
            {
                DataManager.progResult = ProgResult.Error;
                LogManager.LogError(Lang.Warn4004[Lang.lang], i, blockCount);
                return false;
            }

            if (bd[0] != 'o')
            {
                DataManager.progResult = ProgResult.ServiceCode;
                LogManager.LogError(Lang.Warn4013[Lang.lang], i, blockCount);
                return false;
            }

            Tracex.x("r3, 0x80");
            // Overwrites the block bytes from the first query with the block sent after the code
            // was accepted; these are the bytes that get checksummed.
            ok = SerialPortManager.ReadBuffer(buffer, offset, BlockSize);
            Tracex.x("r3 = {0} ", ok);
            if (!ok)
            {
                LogManager.LogError(Lang.Warn4004[Lang.lang], i, blockCount);
                return false;
            }

            Tracex.x("r4, 2");
            ok = SerialPortManager.ReadBuffer(bcrc, 0, 2);
            Tracex.x("r4 = {0} ", ok);
            if (!ok)
            {
                LogManager.LogError(Lang.Warn4004[Lang.lang], i, blockCount);
                return false;
            }

            Tracex.x("r5");
            if ("OK" != SerialPortManager.ReadTo("\r\n"))
            {
                LogManager.LogError(Lang.Warn4004[Lang.lang], i, blockCount);
                return false;
            }

            int v = bcrc[0] * 256 + bcrc[1];
            ushort crc = 0;
            for (int j = 0; j < BlockSize; j++)
                crc += buffer[offset + j];

            if (crc != v)
            {
                LogManager.LogError(Lang.Warn4005[Lang.lang], i, blockCount);
                return false;
            }

            Thread.Sleep(10);
    	    return true;
    	}

    }
}
