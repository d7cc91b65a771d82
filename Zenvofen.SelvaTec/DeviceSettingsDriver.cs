/*
 * Reads and writes a device's settings dump over the serial port in 128-byte blocks. Reading sends
 * "rdump", parses the block count the device reports in hex, checks it against the template's dump
 * size, and hands the transfer to DeviceDriver. Writing first reads block 0 and checks its version
 * with the template. It then sends each block as a "prog" header, 128 data bytes and a two-byte
 * sum checksum, and waits for "OK". Failures are recorded in DataManager.progResult, which is set
 * only while it is still None, except on cancel, so the first failure wins. After a successful
 * write the port is closed and progress is run on for about four seconds.
 */
using System;
using System.Text;
using System.Threading;
namespace Zenvofen.SelvaTec
{
    class DeviceSettingsDriver
    {
        /// <summary>
        /// Unit of every transfer: block counts, the "pdum"/"prog" indices and each checksum all
        /// work per 128 bytes.
        /// </summary>
        private const int BlockSize = 128;

        /// <summary>
        /// Scratch block that WriteSettingsData reuses to zero-pad a final partial block; one
        /// instance shares it across calls.
        /// </summary>
        private byte[] blockBuffer = new byte[BlockSize];

        public DeviceSettingsDriver()
        {
        }

        // Reading the dump
        public byte[] ReadSettings(TemplateController templateController)
        {
            SerialPortManager.SetDialogCaption(Lang.Warn4006[Lang.lang]);
            byte[] query = new byte[16];
            Thread.Sleep(10);
            // When Info.DumpInt is non-zero, block counts and indices use three hex digits instead
            // of two, both in the device's reply here and in the commands sent by the write
            // methods.
            int queryTo = 2;    //Two char data sizes
            if (templateController.Info.DumpInt != 0)
            {
                queryTo++;      //Three char data sizes
            }
            // The device answers "rdump" with the block count as 2 or 3 ASCII hex characters, read
            // into query.
            if (!SerialPortManager.QueryBuffer("rdump\r", query, 0, queryTo))     //romdump
            {
                LogManager.LogError(Lang.Warn4009[Lang.lang]);
                return null;
            }
            int count = 0;
            try
            {
                String dataSize = "";

                dataSize += Convert.ToChar(query[0]).ToString();
                dataSize += Convert.ToChar(query[1]).ToString();
                if (queryTo == 3)
                {
                    dataSize += Convert.ToChar(query[2]).ToString();
                }

                // The characters parse as hex, so "10" gives 16 blocks and, in three-digit mode,
                // "010" gives the same; a non-hex character throws and the method returns null.
                count = Convert.ToInt32(dataSize, 16);
            }
            catch (Exception)
            {
                LogManager.LogInfo(Lang.Warn4007[Lang.lang]);
                return null;
            }
            Tracex.x("block count = " + "{0} " + "{1} ", count, templateController.DumpSize / BlockSize);
            LogManager.LogInfo("blockCount=" + "{0} " + "{1}", count, templateController.DumpSize / BlockSize);
            // The reported count must equal DumpSize / 128; for example, a 2048-byte template
            // expects 16. Any other count is treated as a different device and nothing is read.
            if (count != templateController.DumpSize / BlockSize)
            {
                LogManager.LogInfo(Lang.Warn40042[Lang.lang]);
                DataManager.progResult = ProgResult.DeviceMismatch;
                return null;
            }

            byte[] dump = new byte[count * BlockSize];

            // DumpFast picks between the two DeviceDriver read paths; the count and digit width go
            // only to the block-by-block path.
            if (templateController.Info.DumpFast != 0)
            {
                dump = DeviceDriver.ReadSettingFast(templateController);
            }
            else
            {
                dump = DeviceDriver.ReadSettingData(templateController, count, queryTo);
            }

            return dump;
        }

        // Writing the dump
        private bool WriteSettingsData(TemplateController templateController, byte[] buffer)
        {
            SerialPortManager.SetDialogCaption(Lang.Warn4011[Lang.lang]);
            // Rounds up: a 300-byte buffer gives 2 whole blocks plus 44 bytes, so 3 blocks are
            // sent, with the last one zero-padded.
            int blockCount = buffer.Length / BlockSize;
            bool incompletedBlock = (buffer.Length % BlockSize) != 0;
            if (incompletedBlock)
            {
                blockCount++;
            }
            byte[] readBuf = new byte[16];
            int count = 0;
            int queryTo = 2;    //Two char data sizes
            if (templateController.Info.DumpInt != 0)
            {
                queryTo++;      //Three char data sizes
            }

            byte[] pdum = new byte[256];
            byte[] buff = new byte[256];
            const int CountWaitSec = 20;
            // The progress scale counts the data blocks plus the 20 wait steps after writing. With
            // 16 blocks, block i reports 100*(i+1)/36, so the data phase ends at 44% and the wait
            // phase reaches 100%.
            int totalBlocksprogress = blockCount + CountWaitSec;
            byte[] bufferCheck = new byte[BlockSize];

            Thread.Sleep(100);
            bool check1;

            // Проверка на запись с помощью сервисного кода
            if (templateController.Info.ServiceCode)
            {
                check1 = DeviceDriver.ReadBlock0(0, bufferCheck, 0, BlockSize, blockCount, queryTo);
            }
            else
            {
                check1 = DeviceDriver.ReadBlock(0, bufferCheck, 0, BlockSize, blockCount, queryTo);
            }

            if (!check1)
            {
                if (DataManager.progResult == ProgResult.None)
                    DataManager.progResult = ProgResult.WriteError;
                return false;
            }

            // Block 0 read back from the device must pass the template's version check before
            // anything is written, so a dump is never sent to a mismatched device.
            if (!templateController.CheckVersion(bufferCheck, 0, BlockSize))
            {
                if (DataManager.progResult == ProgResult.None)
                    DataManager.progResult = ProgResult.DeviceMismatch;
                return false;
            }
            Thread.Sleep(100);
            string reply;
            // "pdum" announces the total block count in the same digit width, and the device must
            // reply "OK" before any block is sent.
            if (queryTo == 3)
            {
                reply = SerialPortManager.Query("\r\n", String.Format("pdum" + "{0:X3}\r", blockCount), 2000);
            }
            else
            {
                reply = SerialPortManager.Query("\r\n", String.Format("pdum" + "{0:X2}\r", blockCount), 2000);
            }

            if ("OK" == reply)
            {
                for (int forCounter = 0; forCounter < blockCount; forCounter++)
                {
                    if (SerialPortManager.CancelSignal)
                    {
                        DataManager.progResult = ProgResult.Cancel;
                        LogManager.LogInfo(Lang.Warn4012[Lang.lang]);
                        return false;
                    }
                    byte[] bufferWrite = buffer;
                    int offsetData = forCounter * BlockSize;
                    // Only the last block can be partial; it is copied into blockBuffer after
                    // clearing, and offsetData is reset so the send loop reads from index 0 of
                    // that buffer.
                    if (forCounter == blockCount - 1 && incompletedBlock)
                    {
                        bufferWrite = blockBuffer;
                        Array.Clear(bufferWrite, 0, BlockSize);
                        Array.Copy(buffer, offsetData, bufferWrite, 0, buffer.Length - offsetData);
                        offsetData = 0;
                    }
                    //CRC
                    int crc = 0;

                    int buferindex;
                    count = 0;
                    // Each block gets up to three attempts. An ordinary bad reply fails the write
                    // only on the third try (count 2), while "Service code" fails it at once.
                    for (count = 0; count < 3; count++)
                    {
                        buferindex = 0;
                        String tempStr;
                        if (queryTo == 3)
                        {
                            tempStr = String.Format("prog" + "{0:X3}\r", forCounter);
                        }
                        else
                        {
                            tempStr = String.Format("prog" + "{0:X2}\r", forCounter);
                        }
                        pdum = Encoding.UTF8.GetBytes(tempStr);
                        int NumBytes = Encoding.UTF8.GetByteCount(tempStr);
                        for (int ix = 0; ix < NumBytes; ++ix)
                            buff[buferindex++] = pdum[ix];
                        crc = 0;
                        // The checksum is a plain int sum of the 128 bytes, at most 128*255 =
                        // 32640, so it fits in two bytes.
                        for (int ix = 0; ix < BlockSize; ix++)
                        {
                            buff[buferindex++] = bufferWrite[offsetData + ix];
                            crc += bufferWrite[offsetData + ix];
                        }

                        //crc
                        readBuf[0] = (byte)(crc / 256);
                        readBuf[1] = (byte)(crc % 256);
                        // The checksum is sent high byte first; for example, a sum of 300 is sent
                        // as 0x01, 0x2C.
                        buff[buferindex++] = (byte)(crc / 256);
                        buff[buferindex++] = (byte)(crc % 256);

                        //Notify
                        SerialPortManager.SetProgress(100 * (forCounter + 1) / (totalBlocksprogress)); //fwrite

                        //Write
                        Thread.Sleep(10);
                        // The frame is sent in three writes: the header text, then 128 data bytes,
                        // then 2 checksum bytes, all from buff.
                        SerialPortManager.Write(buff, 0, NumBytes);
                        SerialPortManager.Write(buff, NumBytes, BlockSize);
                        SerialPortManager.Write(buff, NumBytes + BlockSize, 2);

                        //Replay on write
                        String replay1 = SerialPortManager.ReadTo("\r\n", 5000);
                        // Each attempt waits up to 5 s for a reply line ending in CR LF.
                        if ("OK" == replay1)
                        {
                            break;
                        }
                        else
                            if ("Service code" == replay1)
                            {
                                if (DataManager.progResult == ProgResult.None)
                                    DataManager.progResult = ProgResult.ServiceCode;
                                LogManager.LogError(Lang.Warn4013[Lang.lang]);
                                return false;
                            }
                            else
                            {
                                if (count > 1)
                                {
                                    if (DataManager.progResult == ProgResult.None)
                                        DataManager.progResult = ProgResult.WriteError;
                                    LogManager.LogError(Lang.Warn4014[Lang.lang], forCounter, blockCount, replay1);
                                    return false;
                                }
                            }
                    }
                }

                // The port is closed once all blocks are sent. The loop that follows only advances
                // progress in 200 ms steps, 20 times (about 4 s), and stops early on cancel.
                SerialPortManager.Close();
                for (int iy = blockCount; iy < CountWaitSec + blockCount; iy++)
                {
                    if (SerialPortManager.CancelSignal) break;

                    SerialPortManager.SetProgress(100 * (iy + 1) / (totalBlocksprogress));
                    Thread.Sleep(200);
                }
                LogManager.LogInfo(Lang.Warn4015[Lang.lang], blockCount, BlockSize);
                return true;
            }
            else
            {
                if (DataManager.progResult == ProgResult.None)
                    DataManager.progResult = ProgResult.WriteError;
                //no replay pdum
                LogManager.LogError(Lang.Warn4017[Lang.lang], reply);

                return false;
            }
        }

        /// <summary>
        /// Sends the same "prog" frames as WriteSettingsData, with the same version check first,
        /// but skips the "pdum" announcement, makes one attempt per block and waits 1 s for each
        /// reply. blockCount rounds down, so only whole 128-byte blocks are sent.
        /// </summary>
        private bool WriteSettingsFast(TemplateController templateController, byte[] buffer)
        {
            SerialPortManager.SetDialogCaption(Lang.Warn4011[Lang.lang]);
            int blockCount = buffer.Length / BlockSize;

            int queryTo = 2;    //Two char data sizes
            if (templateController.Info.DumpInt != 0)
            {
                queryTo++;      //Three char data sizes
            }

            // These 1280-byte buffers leave room for the header, 128 data bytes and 2 checksum
            // bytes of one frame.
            byte[] pdum = new byte[10 * BlockSize];
            byte[] buff = new byte[10 * BlockSize];
            const int CountWaitSec = 20;
            int totalBlocksprogress = blockCount + CountWaitSec;
            byte[] bufferCheck = new byte[BlockSize];

            Thread.Sleep(100);
            Tracex.x("write dump ... ");
            bool check1;

            // Проверка на запись с помощью сервисного кода
            if (templateController.Info.ServiceCode)
            {
                check1 = DeviceDriver.ReadBlock0(0, bufferCheck, 0, BlockSize, blockCount, queryTo);
            }
            else
            {
                check1 = DeviceDriver.ReadBlock(0, bufferCheck, 0, BlockSize, blockCount, queryTo);
            }

            if (!check1)
            {
                if (DataManager.progResult == ProgResult.None)
                    DataManager.progResult = ProgResult.WriteError;
                return false;
            }

            if (!templateController.CheckVersion(bufferCheck, 0, BlockSize))
            {
                if (DataManager.progResult == ProgResult.None)
                    DataManager.progResult = ProgResult.DeviceMismatch;
                return false;
            }
            Thread.Sleep(100);
            for (int forCounter = 0; forCounter < blockCount; forCounter++)
            {
                String tempStr;
                int buferindex = 0;
                if (SerialPortManager.CancelSignal)
                {
                    DataManager.progResult = ProgResult.Cancel;
                    LogManager.LogInfo(Lang.Warn4012[Lang.lang]);
                    return false;
                }

                int offsetData = (int)(forCounter * BlockSize);
                if (queryTo == 3)
                {
                    tempStr = String.Format("prog" + "{0:X3}\r", forCounter);
                }
                else
                {
                    tempStr = String.Format("prog" + "{0:X2}\r", forCounter);
                }
                pdum = Encoding.UTF8.GetBytes(tempStr);
                int NumBytes = Encoding.UTF8.GetByteCount(tempStr);
                for (int ix = 0; ix < NumBytes; ++ix)
                    buff[buferindex++] = pdum[ix];
                int crc = 0;
                for (int ix = 0; ix < BlockSize; ix++)
                {
                    buff[buferindex++] = buffer[offsetData + ix];
                    crc += buffer[offsetData + ix];
                }

                //crc
                buff[buferindex++] = (byte)(crc / 256);
                buff[buferindex++] = (byte)(crc % 256);
                //Notify
                SerialPortManager.SetProgress((int)(100 * (forCounter + 1) / (totalBlocksprogress))); //fwrite

                // The whole frame goes in one write of buferindex bytes: the header length plus
                // 130.
                SerialPortManager.Write(buff, 0, buferindex);

                //Replay on write
                String replay1 = SerialPortManager.ReadTo("\r\n", 1000);
                // Any reply other than "OK" ends the write with no retry; "Service code" is
                // recorded separately from other write errors.
                if ("Service code" == replay1)
                {
                    if (DataManager.progResult == ProgResult.None)
                        DataManager.progResult = ProgResult.ServiceCode;
                    LogManager.LogError(Lang.Warn4013[Lang.lang]);
                    return false;
                }
                else if ("OK" != replay1)
                {
                    if (DataManager.progResult == ProgResult.None)
                        DataManager.progResult = ProgResult.WriteError;
                    LogManager.LogError(Lang.Warn4014[Lang.lang], forCounter, blockCount, replay1);
                    return false;
                }
            }

            // After the last block, the port is closed and the same 20 progress steps of 200 ms
            // run as on the other write path.
            SerialPortManager.Close();
            for (int iy = blockCount; iy < CountWaitSec + blockCount; iy++)
            {
                if (SerialPortManager.CancelSignal) break;

                SerialPortManager.SetProgress(100 * (iy + 1) / (totalBlocksprogress));
                Thread.Sleep(200);
            }
            LogManager.LogInfo(Lang.Warn4015[Lang.lang], blockCount, BlockSize);
            return true;
        }

        public bool WriteSettings(TemplateController templateController, byte[] buffer)
        {
            bool isOk = false;

            // DumpFast selects the write path, matching the read side's choice in ReadSettings.
            if (templateController.Info.DumpFast != 0)
            {
                isOk = WriteSettingsFast(templateController, buffer);
            }
            else
            {
                isOk = WriteSettingsData(templateController, buffer);
            }
            return isOk;
        }
    }
}
