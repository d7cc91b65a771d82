/*
 * Runs device firmware programming on a BackgroundWorker thread. ProgBkgWorker1 chooses a step
 * chain by Connection.typeDev and runs the steps in order. The first step that returns 0 ends the
 * run with an error text in e.Result; reaching the end stores "OK". The steps share state only
 * through Connection's static fields. Each step calls WaitAns with a code, writes bytes with
 * SerPort.WrPort, then polls AnswerCode, MessageCode or stm_buf in sleep loops, so whatever sets
 * those fields must run on another thread. Data packets are read from Connection.programFile at
 * offset i*numbyte_in_packet. Progress and messages go out through ReportProgress and the UpdInfo,
 * UpdLabel and UpdSBar delegates.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;
using System.Diagnostics;

namespace TorneVo
{
    static class ProgBkg1
    {
        /// <summary>
        /// All three delegates are invoked without a null check, so each must be assigned before
        /// any step that calls it runs.
        /// </summary>
        public delegate void updInfo(string s);
        // Update information
        public static updInfo UpdInfo;
        public delegate void updLabel(string s);
        // Update Lable
        public static updLabel UpdLabel;
        public delegate void updSBar(string s);
        // Update StatusBar
        public static updSBar UpdSBar;
        /// <summary>
        /// Tries up to Connection.TryCountConnect times to get an answer to the single byte 0x55.
        /// Each try waits up to 100 × 10 ms, about 1 s. Returns 1 as soon as AnswerCode is
        /// non-zero, and 0 after the last try times out or on cancellation.
        /// </summary>
        public static int ProgStep1(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            byte[] strSpecial = new byte[10]; int i1, i2;
            for (i1 = 1; i1 <= Connection.TryCountConnect; i1++)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
                // As in every step here, WaitAns is called with the step's code before anything is
                // written, and only then is AnswerCode polled.
                Connection.WaitAns(1);
                PortLog.PrgLog("U ", 0, 0);
                strSpecial[0] = 0x55; // 'U'
                SerPort.WrPort(strSpecial, 1, 1, 0);
                for (i2 = 0; i2 < 100; i2++)
                {
                    Thread.Sleep(10);
                    if (Connection.AnswerCode != 0)
                        break;
                }
                if (Connection.AnswerCode != 0)
                    break;
                // Reached only after a try timed out, so progress rises by 10 per failed try: try
                // 3 reports 30.
                worker.ReportProgress(i1 * 10);
            }
            if (Connection.AnswerCode != 0)
                return 1;
            return 0;
        }
        /// <summary>
        /// After a 2 s pause, sends 0x50 and waits up to 1 s for an answer. strDeviceFact is
        /// cleared first, so only text set after the clear is logged.
        /// </summary>
        public static int ProgStep2(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i2;
            byte[] strSpecial = new byte[10];
            Connection.WaitAns(2);
            // The 2 s pause comes before the cancellation check, so a cancel requested now takes
            // effect only after the pause.
            Thread.Sleep(2000);
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return 0;
            }
            Connection.strDeviceFact = "";
            PortLog.PrgLog("\r\nOK, P ", 0, 0);
            strSpecial[0] = 0x50; // 'P'
            SerPort.WrPort(strSpecial, 1, 1, 0);
            for (i2 = 0; i2 < 100; i2++)
            {
                Thread.Sleep(10);
                if (Connection.AnswerCode != 0)
                    break;
            }
            if (Connection.AnswerCode != 0)
            {
                // When Device2010Flag is 1, the port is reopened at 57600 and another 2 s pass
                // before the caller continues.
                if (Connection.Device2010Flag == 1)
                {
                    SerPort.CloseAndOpenPortWoInfo(57600);
                    Thread.Sleep(2000);
                }
                PortLog.PrgLog("\r\nOK ", 0, 0);
                if (Connection.strDeviceFact != "")
                    PortLog.PrgLog(Connection.strDeviceFact, 0, 0);
            }
            if (Connection.AnswerCode != 0)
                return 1;
            return 0;
        }
        /// <summary>
        /// Sends the program file in num_block packets of numbyte_in_packet bytes, each taken from
        /// offset i*numbyte_in_packet. After each packet it waits for an answer: up to 400 × 10 ms
        /// = 4 s for ordinary packets and 1000 × 10 ms = 10 s for the last one.
        /// </summary>
        public static int ProgStep3(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i2;
            // Packets are copied into this 544-byte buffer, so numbyte_in_packet must stay at or
            // below 544 for this step.
            byte[] strSpecial = new byte[544];
            int ret = 0;
            Thread.Sleep(2000);
            if (worker.CancellationPending)
            {
                PortLog.PrgLog("\r\nCanceled ", 0, 0);
                e.Cancel = true;
                return ret;
            }
            for (int i = 0; i < Connection.num_block; i++)
            {
                int k = i;
                PortLog.PrgLog("\r\n" + i.ToString(), 0, 0);
                // AnswerCode is cleared for each packet, so the previous packet's answer is not
                // taken for this one.
                Connection.AnswerCode = 0;
                if (worker.CancellationPending)
                {
                    PortLog.PrgLog("\r\nCanceled ", 0, 0);
                    e.Cancel = true;
                    break;
                }
                Connection.WaitAns(3);
                Connection.programFile.Position = i * Connection.numbyte_in_packet;
                for (i2 = 0; i2 < Connection.numbyte_in_packet; i2++)
                {
                    // ReadByte returns -1 past the end of the file, and the cast turns that into
                    // 0xFF. A block that reaches past the end is therefore padded with 0xFF.
                    strSpecial[i2] = (byte)Connection.programFile.ReadByte();
                }
                SerPort.WrPort(strSpecial, Connection.numbyte_in_packet, 2, i);
                // if it is not last packet
                if (i < Connection.num_block - 1)
                {
                    for (i2 = 0; i2 < 400; i2++)
                    {
                        Thread.Sleep(10);
                        if (Connection.AnswerCode != 0)
                            break;
                    }
                }
                else
                {
                    UpdLabel("Не выключайте устройство!");
                    // ret becomes 1 as soon as the last packet is sent, before its answer arrives,
                    // so only an unanswered earlier packet leaves ret at 0. With num_block 0 the
                    // loop does not run and 0 is returned.
                    ret = 1;
                    Connection.MessageCode = 0;
                    for (i2 = 0; i2 < 1000; i2++)
                    {
                        Thread.Sleep(10);
                        if (Connection.AnswerCode != 0)
                            break;
                    }
                }
                if (Connection.AnswerCode == 0)
                {
                    // A missing answer ends the transfer, and the caller then gets ret as it
                    // stands.
                    PortLog.PrgLog(" No answer ", 0, 0);
                    break;
                }
                else
                {
                    PortLog.PrgLog(" OK", 0, 0);
                    // Progress is the packet index, not a percentage: packet 150 reports 150.
                    worker.ReportProgress(i);
                }
            }
            return ret;
        }
        /// <summary>
        /// After the transfer, waits for an answer under code 5, checking every 100 ms for waitcnt
        /// rounds, that is waitcnt/10 seconds. Progress continues from num_block, so the reported
        /// value carries on past the last packet index. Returns 1 on an answer, and 0 on timeout or
        /// cancellation.
        /// </summary>
        public static int ProgStep4(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i2;
            byte[] strSpecial = new byte[544];
            int ret = 0;
            Connection.WaitAns(5); /*{R} */

            for (i2 = Connection.num_block; i2 < Connection.num_block + Connection.waitcnt; i2++)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return 0;
                }
                if (Connection.AnswerCode != 0)
                {
                    // The reset notice is shown only when program-log viewing is on.
                    if (classSet.LogViewProg != 0)
                        UpdInfo("\r\nInfo:reset");
                    ret = 1;
                    break;
                }
                Thread.Sleep(100);
                worker.ReportProgress(i2);
            }
            return ret;
        }
        /// <summary>
        /// Waits up to 100 × 200 ms = 20 s for an answer under code 5, pauses 200 ms, then sends
        /// 0x76 under code 4. After another 200 ms it logs Connection.strVers. AnswerCode is then
        /// forced to 1 and 1 is returned whatever happened, so this step never fails the chain.
        /// </summary>
        public static int ProgStep5(object sender, DoWorkEventArgs e)
        {
            int i2, ret = 0;
            BackgroundWorker worker = sender as BackgroundWorker;
            byte[] strSpecial = new byte[544];
            Connection.WaitAns(5); /*{R} */
            for (i2 = 0; i2 < 100; i2++)
            {
                Thread.Sleep(200);
                if (Connection.AnswerCode != 0)
                    break;
            }
            Thread.Sleep(200);
            Connection.WaitAns(4); /* {V} */
            strSpecial[0] = 0x76; // 'v'
            SerPort.WrPort(strSpecial, 1, 0, 0);
            Thread.Sleep(200);
            PortLog.PrgLog("\r\nv: " + Connection.strVers, 0, 0);
            Connection.AnswerCode = 1;
            ret = 1;
            return ret;
        }

        /// <summary>
        /// Performs the same packet transfer as ProgStep3, except that the wait on the last packet
        /// also ends when MessageCode becomes 1 or 2. Afterwards the port is closed, unless it was
        /// already closed or typeDev is 6.
        /// </summary>
        public static int ProgStep3_usb(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i2;
            byte[] strSpecial = new byte[544];
            int ret = 0;
            // Both flags are cleared here, so only messages that arrive during this transfer can
            // end the last wait.
            Connection.MessageCode = 0;
            Connection.portusb_closed = 0;

            // wait after disconnect port swith to application
            Thread.Sleep(2000);
            if (worker.CancellationPending)
            {
                PortLog.PrgLog("\r\nCanceled ", 0, 0);
                e.Cancel = true;
                return ret;
            }
            for (int i = 0; i < Connection.num_block; i++)
            {
                int k = i;
                PortLog.PrgLog("\r\n" + i.ToString(), 0, 0);
                Connection.AnswerCode = 0;
                if (worker.CancellationPending)
                {
                    PortLog.PrgLog("\r\nCanceled ", 0, 0);
                    e.Cancel = true;
                    break;
                }
                Connection.WaitAns(3);
                Connection.programFile.Position = i * Connection.numbyte_in_packet;
                for (i2 = 0; i2 < Connection.numbyte_in_packet; i2++)
                {
                    strSpecial[i2] = (byte)Connection.programFile.ReadByte();
                }
                SerPort.WrPort(strSpecial, Connection.numbyte_in_packet, 2, i);
                // if it is not last packet
                if (i < Connection.num_block - 1)
                {
                    for (i2 = 0; i2 < 400; i2++)
                    {
                        Thread.Sleep(10);
                        if (Connection.AnswerCode != 0)
                            break;
                    }
                }
                else
                {
                    ret = 1;
                    UpdLabel("Не выключайте устройство!");
                    for (i2 = 0; i2 < 1000; i2++)
                    {
                        Thread.Sleep(10);
                        if (Connection.AnswerCode != 0)
                            break;
                        // MessageCode 1 is logged as an automatic port close, and portusb_closed
                        // is set so the port is not closed a second time below.
                        if (Connection.MessageCode == 1)
                        {
                            UpdInfo("\r\nInfo:port closed auto");
                            Connection.portusb_closed = 1;
                            break;
                        }
                        // MessageCode 2 ends the wait without marking the port closed, so the
                        // close below still runs for other device types.
                        if (Connection.MessageCode == 2)
                        {
                            UpdInfo("\r\nInfo:port reopen auto");
                            break;
                        }
                    }
                }
                if (Connection.AnswerCode == 0)
                {
                    PortLog.PrgLog(" No answer ", 0, 0);
                    break;
                }
                else
                {
                    PortLog.PrgLog(" OK", 0, 0);
                    worker.ReportProgress(i);
                }
            }
            //close port
            if (Connection.portusb_closed == 0)
            {
                // With typeDev 6 the port is left open at this point.
                if (Connection.typeDev != 6)
                {
                    UpdInfo("\r\nInfo:port closed");
                    SerPort.CloseComPortOnly();
                    Connection.portusb_closed = 1;
                    PortLog.PrgLog("\r\nUSB-COM port closed", 0, 0);
                }

            }

            return ret;
        }
        /// <summary>
        /// Waits for MessageCode 2 for up to waitcnt × 100 ms. When it appears, MessageCode and
        /// portusb_closed are cleared and 1 is returned. AnswerCode is cleared at the start but not
        /// polled in this step.
        /// </summary>
        public static int ProgStep4_usb(object sender, DoWorkEventArgs e)
        {
            int i2, ret = 0;
            BackgroundWorker worker = sender as BackgroundWorker;
            byte[] strSpecial = new byte[544];
            Connection.AnswerCode = 0;
            for (i2 = Connection.num_block; i2 < Connection.num_block + Connection.waitcnt; i2++)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return 0;
                }
                if (Connection.MessageCode == 2)
                {
                    UpdInfo("\r\nInfo:port opened");
                    Connection.MessageCode = 0; Connection.portusb_closed = 0;
                    ret = 1;
                    break;
                }
                Thread.Sleep(100);
                worker.ReportProgress(i2);
            }
            return ret;
        }
        /// <summary>
        /// Works like ProgStep1, but each try sends the text "M\r" under wait code 11. The count
        /// returned by StrToByte is the number of bytes sent.
        /// </summary>
        public static int ProgStep_1114_1(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i1, i2;
            byte[] strSpecial = new byte[10];
            string s = "M\r";
            for (i1 = 1; i1 <= Connection.TryCountConnect; i1++)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
                Connection.WaitAns(11);
                PortLog.PrgLog("U ", 0, 0);
                int ret = TextConverter.StrToByte(ref strSpecial, s);
                SerPort.WrPort(strSpecial, ret, 1, 0);
                for (i2 = 0; i2 < 100; i2++)
                {
                    Thread.Sleep(10);
                    if (Connection.AnswerCode != 0)
                        break;
                }
                if (Connection.AnswerCode != 0)
                    break;
                worker.ReportProgress(i1 * 10);
            }
            if (Connection.AnswerCode != 0)
                return 1;
            return 0;
        }
        /// <summary>
        /// After a 2 s pause, sends "bootl\r" under wait code 12 and waits up to 1 s for a non-zero
        /// AnswerCode. strDeviceFact is cleared here but not logged in this step.
        /// </summary>
        public static int ProgStep_1114_2(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i2;
            byte[] strSpecial = new byte[10];
            string ss = "bootl\r";
            Connection.WaitAns(12);

            Thread.Sleep(2000);
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return 0;
            }
            Connection.strDeviceFact = "";
            PortLog.PrgLog("\r\nOK, P ", 0, 0);
            int ret = TextConverter.StrToByte(ref strSpecial, ss);
            SerPort.WrPort(strSpecial, ret, 1, 0);

            for (i2 = 0; i2 < 100; i2++)
            {
                Thread.Sleep(10);
                if (Connection.AnswerCode != 0)
                    break;
            }
            if (Connection.AnswerCode != 0)
                return 1;
            return 0;
        }
        /// <summary>
        /// Fixes the packet size at 131 bytes and derives num_block from the file length, then
        /// transfers the packets as ProgStep3 does, without changing the label.
        /// </summary>
        public static int ProgStep_1114_3(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i2;
            byte[] strSpecial = new byte[544];
            int ret = 0;
            Connection.numbyte_in_packet = 131; //length of packet without checksumm
            // Integer division leaves out a partial final block: a 1000-byte file gives 7 blocks
            // covering bytes 0 to 916.
            Connection.num_block = (int)Connection.programFile.Length / Connection.numbyte_in_packet;
            Thread.Sleep(2000);
            if (worker.CancellationPending)
            {
                PortLog.PrgLog("\r\nCanceled ", 0, 0);
                e.Cancel = true;
                return ret;
            }
            for (int i = 0; i < Connection.num_block; i++)
            {
                int k = i;
                PortLog.PrgLog("\r\n" + i.ToString(), 0, 0);
                Connection.AnswerCode = 0;
                if (worker.CancellationPending)
                {
                    PortLog.PrgLog("\r\nCanceled ", 0, 0);
                    e.Cancel = true;
                    break;
                }
                Connection.WaitAns(3);
                Connection.programFile.Position = i * Connection.numbyte_in_packet;
                for (i2 = 0; i2 < Connection.numbyte_in_packet; i2++)
                {
                    strSpecial[i2] = (byte)Connection.programFile.ReadByte();
                }
                SerPort.WrPort(strSpecial, Connection.numbyte_in_packet, 2, i);
                // if it is not last packet
                if (i < Connection.num_block - 1)
                {
                    for (i2 = 0; i2 < 400; i2++)
                    {
                        Thread.Sleep(10);
                        if (Connection.AnswerCode != 0)
                            break;
                    }
                }
                else
                {
                    ret = 1;
                    for (i2 = 0; i2 < 1000; i2++)
                    {
                        Thread.Sleep(10);
                        if (Connection.AnswerCode != 0)
                            break;
                    }
                }
                if (Connection.AnswerCode == 0)
                {
                    PortLog.PrgLog(" No answer ", 0, 0);
                    break;
                }
                else
                {
                    PortLog.PrgLog(" OK", 0, 0);
                    worker.ReportProgress(i);
                }
            }
            return ret;
        }
        /// <summary>
        /// Works like ProgStep5, but the first wait lasts up to 50 × 200 ms = 10 s. It also always
        /// reports success.
        /// </summary>
        public static int ProgStep_1114_5(object sender, DoWorkEventArgs e)
        {
            int i2, ret = 0;
            BackgroundWorker worker = sender as BackgroundWorker;
            byte[] strSpecial = new byte[544];

            Connection.WaitAns(5);
            for ( i2 = 0; i2 < 50; i2++)
            {
                Thread.Sleep(200);//for device gsm1041
                if (Connection.AnswerCode != 0)
                    break;
            }
                
            Connection.WaitAns(4); /* {V} */
            Thread.Sleep(200);
            strSpecial[0] = 0x76; // 'v'
            SerPort.WrPort(strSpecial, 1, 0, 0);
            Thread.Sleep(200);
            PortLog.PrgLog("\r\nv: " + Connection.strVers, 0, 0);
            Connection.AnswerCode = 1; ret = 1;
            return ret;
        }
        /// <summary>
        /// Sends the single byte 0x7F up to 5 times under wait code 21, each try waiting up to 20 ×
        /// 50 ms = 1 s. AnswerCode 1 returns 1. AnswerCode 2 prints any received bytes and returns
        /// 0. No answer, or any other code, returns 0.
        /// </summary>
        public static int ProgStep_Stm_1(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i1, i2;
            byte[] strSpecial = new byte[10];
            for (i1 = 1; i1 <= 5; i1++)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
                Connection.WaitAns(21);
                PortLog.PrgLog("0x7F ", 0, 0);
                strSpecial[0] = 0x7F;
                int ret = 1;
                SerPort.WrPort(strSpecial, ret, 3, 0);
                for (i2 = 0; i2 < 20; i2++)
                {
                    Thread.Sleep(50);
                    if (Connection.AnswerCode != 0)
                        break;
                }
                if (Connection.AnswerCode != 0)
                    break;
                worker.ReportProgress(i1 * 10);
            }
            if (Connection.AnswerCode == 1)
            {
                UpdInfo(" OK\r\n");
                return 1;
            }
            if (Connection.AnswerCode == 2)
            {
                if (Connection.stm_len != 0)
                {
                    string s = "";
                    for (i1 = 0; i1 < Connection.stm_len; i1++)
                        s = s + String.Format("{0:X2} ", Connection.stm_buf[i1]);
                    s += "\r\n";
                    UpdInfo(s);
                }
                UpdInfo(" Error\r\n");
                return 0;
            }
            return 0;
        }
        /// <summary>
        /// Sends command 0x00 with its checksum in one attempt under wait code 22. Byte 9 of the
        /// reply is kept in stm_erase, which decides later how erasing is done.
        /// </summary>
        public static int ProgStep_Stm_2(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i1, i2;
            byte[] strSpecial = new byte[10]; int ret = 0;
            for (i1 = 0; i1 < 1; i1++)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
                Connection.WaitAns(22);
                PortLog.PrgLog("2 ", 0, 0);
                ret = 0;
                // Frame layout is the command byte at index 0, then at index ret the checksum of
                // the first ret bytes. This frame is therefore two bytes long.
                strSpecial[ret++] = 0;
                strSpecial[ret] = TextConverter.Checksum(strSpecial, ret);
                ret++;
                SerPort.WrPort(strSpecial, ret, 3, 0);
                for (i2 = 0; i2 < 20; i2++)
                {
                    Thread.Sleep(50);
                    if (Connection.AnswerCode != 0)
                        break;
                }
                if (Connection.AnswerCode != 0)
                    break;
                worker.ReportProgress(i1 * 10);
            }
            string s = "";
            if (Connection.stm_len != 0)
            {
                for (i1 = 0; i1 < Connection.stm_len; i1++)
                    s = s + String.Format("{0:X2} ", Connection.stm_buf[i1]);
                s += "\r\n";
                // stm_buf[9] is read whenever any reply bytes exist. The value comes from this
                // reply only when stm_len was at least 10.
                Connection.stm_erase = Connection.stm_buf[9];
                s += "Erase: " + String.Format("{0:X2} ", Connection.stm_erase);
                s += "\r\n";
            }
            if (Connection.AnswerCode == 1)
            {
                UpdInfo(" OK\r\n");
                return 1;
            }
            if (Connection.AnswerCode == 2)
            {
                // The hex dump is shown only on error; a successful answer prints just OK.
                UpdInfo(s);
                UpdInfo(" Error\r\n");
                return 0;
            }
            return 0;
        }
        /// <summary>
        /// Sends command 0x01 with its checksum under wait code 22 and waits up to 1 s. AnswerCode
        /// 1 returns 1, and anything else returns 0.
        /// </summary>
        public static int ProgStep_Stm_3(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i1, i2;
            byte[] strSpecial = new byte[10]; int ret = 0;
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return 0;
            }

            Connection.WaitAns(22);
            PortLog.PrgLog("3 ", 0, 0);
            ret = 0;
            strSpecial[ret++] = 1;
            strSpecial[ret] = TextConverter.Checksum(strSpecial, ret);
            ret++;
            SerPort.WrPort(strSpecial, ret, 3, 0);
            for (i2 = 0; i2 < 20; i2++)
            {
                Thread.Sleep(50);
                if (Connection.AnswerCode != 0)
                    break;
            }

            if (Connection.AnswerCode == 1)
            {
                UpdInfo(" OK\r\n");
                return 1;
            }
            if (Connection.AnswerCode == 2)
            {
                if (Connection.stm_len != 0)
                {
                    string s = "";
                    for (i1 = 0; i1 < Connection.stm_len; i1++)
                        s = s + String.Format("{0:X2} ", Connection.stm_buf[i1]);
                    s += "\r\n";
                    UpdInfo(s);
                }
                UpdInfo(" Error\r\n");
                return 0;
            }
            return 0;
        }
        /// <summary>
        /// Sends stm_erase as the command byte with its checksum and waits up to 1 s, printing the
        /// reply bytes either way. A 0 result makes ProgBkgWorker1 switch to the full erase in
        /// ProgStep_Stm_32.
        /// </summary>
        public static int ProgStep_Stm_31(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i1, i2;
            byte[] strSpecial = new byte[10]; int ret = 0;
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return 0;
            }

            Connection.WaitAns(21);
            PortLog.PrgLog("31 ", 0, 0);
            ret = 0;
            strSpecial[ret++] = Connection.stm_erase;
            strSpecial[ret] = TextConverter.Checksum(strSpecial, ret);
            ret++;
            UpdInfo("erase? \r\n");
            SerPort.WrPort(strSpecial, ret, 3, 0);
            for (i2 = 0; i2 < 20; i2++)
            {
                Thread.Sleep(50);
                if (Connection.AnswerCode != 0)
                    break;
            }
            if (Connection.stm_len != 0)
            {
                string s = "";
                for (i1 = 0; i1 < Connection.stm_len; i1++)
                    s = s + String.Format("{0:X2} ", Connection.stm_buf[i1]);
                s += "\r\n";
                UpdInfo(s);
            }
            if (Connection.AnswerCode == 1)
            {
                UpdInfo(" OK\r\n");
                return 1;
            }
            if (Connection.AnswerCode == 2)
            {
                if (Connection.stm_len != 0)
                {
                    string s = "";
                    for (i1 = 0; i1 < Connection.stm_len; i1++)
                        s = s + String.Format("{0:X2} ", Connection.stm_buf[i1]);
                    s += "\r\n";
                    UpdInfo(s);
                }
                return 0;
            }
            return 0;
        }
        /// <summary>
        /// Sends 0x92 with its checksum under wait code 22 and waits up to 500 × 100 ms = 50 s. The
        /// loop count is reported as progress, so about 20 s in it reports roughly 200.
        /// </summary>
        public static int ProgStep_Stm_32(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i1, i2;
            byte[] strSpecial = new byte[10];
            int ret = 0;
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return 0;
            }
            Connection.WaitAns(22);
            PortLog.PrgLog("3 ", 0, 0);
            ret = 0;
            strSpecial[ret++] = 0x92;
            strSpecial[ret] = TextConverter.Checksum(strSpecial, ret);
            ret++;
            UpdInfo("full Erase \r\n");
            SerPort.WrPort(strSpecial, ret, 3, 0);
            for (i2 = 0; i2 < 500; i2++)
            {
                Thread.Sleep(100);
                if (Connection.AnswerCode != 0)
                    break;
                worker.ReportProgress(i2);
            }
            if (Connection.AnswerCode == 1)
            {
                UpdInfo(" OK\r\n");
                return 1;
            }
            if (Connection.AnswerCode == 2)
            {
                if (Connection.stm_len != 0)
                {
                    string s = "";
                    for (i1 = 0; i1 < Connection.stm_len; i1++)
                        s = s + String.Format("{0:X2} ", Connection.stm_buf[i1]);
                    s += "\r\n";
                    UpdInfo(s);
                }
                UpdInfo(" Error\r\n");
                return 0;
            }
            return 0;
        }
        /// <summary>
        /// Sends one 0xFF byte, or two when stm_erase is 0x44, followed by the checksum. It then
        /// waits up to 500 × 200 ms = 100 s, reporting the loop count as progress.
        /// </summary>
        public static int ProgStep_Stm_33(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i1, i2;
            byte[] strSpecial = new byte[10];
            int ret = 0;
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return 0;
            }
            Connection.WaitAns(21);
            PortLog.PrgLog("3 ", 0, 0);
            ret = 0;
            strSpecial[ret++] = 0xFF;
            if (Connection.stm_erase == 0x44)
                strSpecial[ret++] = 0xFF;
            // The checksum covers every byte before it. With stm_erase 0x44 the frame is FF FF
            // plus checksum (three bytes); otherwise it is FF plus checksum.
            strSpecial[ret] = TextConverter.Checksum(strSpecial, ret);
            ret++;
            UpdInfo("Erase \r\n");
            SerPort.WrPort(strSpecial, ret, 3, 0);
            for (i2 = 0; i2 < 500; i2++)
            {
                Thread.Sleep(200);
                if (Connection.AnswerCode != 0)
                    break;
                worker.ReportProgress(i2);
            }
            if (Connection.AnswerCode == 1)
            {
                UpdInfo(" OK\r\n");
                return 1;
            }
            if (Connection.AnswerCode == 2)
            {
                if (Connection.stm_len != 0)
                {
                    string s = "";
                    for (i1 = 0; i1 < Connection.stm_len; i1++)
                        s = s + String.Format("{0:X2} ", Connection.stm_buf[i1]);
                    s += "\r\n";
                    UpdInfo(s);
                }
                UpdInfo(" Error\r\n");
                return 0;
            }
            return 0;
        }
        /// <summary>
        /// Writes each block in three exchanges, and each must end with AnswerCode 1: command 0x31
        /// with checksum (up to 1 s), then the 4-byte address with checksum (up to 1 s), then the
        /// length byte, data and checksum (up to 5 s). Returns 1 only if the final exchange left
        /// AnswerCode at 1.
        /// </summary>
        public static int ProgStep_Stm_4(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i1, i2;
            byte[] strSpecial = new byte[1024]; int ret = 0;
            UpdSBar("Запись");
            for (int i = 0; i < Connection.num_block; i++)
            {
                int k = i;
                PortLog.PrgLog("\r\n" + i.ToString(), 0, 0);
                if (worker.CancellationPending)
                {
                    PortLog.PrgLog("\r\nCanceled ", 0, 0);
                    e.Cancel = true;
                    break;
                }
                Connection.WaitAns(21);
                ret = 0;
                strSpecial[ret++] = 0x31;
                strSpecial[ret] = TextConverter.Checksum(strSpecial, ret);
                ret++;
                SerPort.WrPort(strSpecial, ret, 0, 0);
                // Here AnswerCode is checked before the first sleep, so an answer that is already
                // present ends the wait at once.
                for (i2 = 0; i2 < 100; i2++)
                {
                    if (Connection.AnswerCode != 0)
                        break;
                    Thread.Sleep(10);
                }
                if (Connection.AnswerCode != 1)
                {
                    UpdInfo("Err1");
                    break;
                }
                Connection.WaitAns(21);
                int addr = i * Connection.numbyte_in_packet;
                // The address is the block offset plus 0x8000000, sent high byte first. With
                // 256-byte packets, block 3 gives 0x8000300, sent as 08 00 03 00.
                int addr1 = addr + 0x8000000;
                ret = 0;
                strSpecial[ret++] = (byte)((addr1 >> 24) & 0xFF);
                strSpecial[ret++] = (byte)((addr1 >> 16) & 0xFF);
                strSpecial[ret++] = (byte)((addr1 >> 8) & 0xFF);
                strSpecial[ret++] = (byte)((addr1) & 0xFF);
                strSpecial[ret] = TextConverter.Checksum(strSpecial, ret);
                ret++;
                SerPort.WrPort(strSpecial, ret, 0, 0);
                for (i2 = 0; i2 < 100; i2++)
                {
                    if (Connection.AnswerCode != 0)
                        break;
                    Thread.Sleep(10);
                }
                if (Connection.AnswerCode != 1)
                {
                    UpdInfo("Err2");
                    break;
                }
                ret = 0;
                // The length is sent as count minus one, so 256 bytes becomes 0xFF. The 1024-byte
                // buffer holds 1 + numbyte_in_packet + 1 bytes, so packets of up to 1022 bytes
                // fit.
                strSpecial[ret++] = (byte)(Connection.numbyte_in_packet - 1);
                Connection.programFile.Position = i * Connection.numbyte_in_packet;
                for (i2 = 0; i2 < Connection.numbyte_in_packet; i2++)
                {
                    strSpecial[ret++] = (byte)Connection.programFile.ReadByte();
                }
                strSpecial[ret] = TextConverter.Checksum(strSpecial, ret);
                ret++;
                Connection.WaitAns(21);
                SerPort.WrPort(strSpecial, ret, 0, i);
                for (i2 = 0; i2 < 500; i2++)
                {
                    if (Connection.AnswerCode != 0)
                        break;
                    Thread.Sleep(10);
                }
                // Any code other than 1 or 2, including no answer, ends the write; code 2 is
                // reported first and then also ends it.
                if (Connection.AnswerCode != 1 && Connection.AnswerCode != 2)
                    break;
                if (Connection.AnswerCode == 1)
                {
                }
                else if (Connection.AnswerCode == 2)
                {
                    UpdInfo(" Rec: 0x1F, Error\r\n");
                    break;
                }
                worker.ReportProgress(i);
            }
            // With num_block 0 the loop does not run, and the result reflects the AnswerCode left
            // by the erase step.
            if (Connection.AnswerCode == 1)
                return 1;
            return 0;
        }
        /// <summary>
        /// Sends byte b1 up to TryCountConnect times under wait code 21, each try waiting up to 10
        /// × 100 ms = 1 s. Progress reports the try number. Returns 1 on any non-zero AnswerCode.
        /// </summary>
        public static int ProgStep_Swim_1(object sender, DoWorkEventArgs e, byte b1)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i1, i2;
            byte[] strSpecial = new byte[10];
            // This value stays in Connection after the step, so later readers of TryCountConnect,
            // such as ProgStep1, also see 4.
            Connection.TryCountConnect = 4;
            for (i1 = 1; i1 <= Connection.TryCountConnect; i1++)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
                Connection.WaitAns(21);
                PortLog.PrgLog("L ", 0, 0);
                strSpecial[0] = b1;
                SerPort.WrPort(strSpecial, 1, 1, 0);
                for (i2 = 0; i2 < 10; i2++)
                {
                    Thread.Sleep(100);
                    if (Connection.AnswerCode != 0)
                        break;
                }
                if (Connection.AnswerCode != 0)
                    break;
                worker.ReportProgress(i1);
            }
            if (Connection.AnswerCode != 0)
                return 1;
            return 0;
        }
        /// <summary>
        /// Sends each block in one frame: the bytes 00 00 00 45, then the 4-byte address
        /// i*numbyte_in_packet + 0x8000 high byte first, then the block data, with no checksum.
        /// Each frame waits up to 100 × 100 ms = 10 s and must end with AnswerCode 1.
        /// </summary>
        public static int ProgStep_Swim_4(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i1, i2;
            byte[] strSpecial = new byte[1024]; int ret = 0;
            UpdSBar("Запись");
            for (int i = 0; i < Connection.num_block; i++)
            {
                int k = i;
                PortLog.PrgLog("\r\n" + i.ToString(), 0, 0);
                if (worker.CancellationPending)
                {
                    PortLog.PrgLog("\r\nCanceled ", 0, 0);
                    e.Cancel = true;
                    break;
                }
                //Пакет данных [4 байта адреса][4 байта размера][N байт данных]
                ret = 0;
                strSpecial[ret++] = 0x0;
                strSpecial[ret++] = 0x0;
                strSpecial[ret++] = 0x0;
                strSpecial[ret++] = 0x45;
                int addr = i * Connection.numbyte_in_packet;
                // With 128-byte packets, block 2 gives 0x8100, sent as 00 00 81 00. The frame is 8
                // + numbyte_in_packet bytes, so packets of up to 1016 bytes fit the buffer.
                int addr1 = addr + 0x8000;
                strSpecial[ret++] = (byte)((addr1 >> 24) & 0xFF);
                strSpecial[ret++] = (byte)((addr1 >> 16) & 0xFF);
                strSpecial[ret++] = (byte)((addr1 >> 8) & 0xFF);
                strSpecial[ret++] = (byte)((addr1) & 0xFF);
                Connection.programFile.Position = i * Connection.numbyte_in_packet;
                for (i2 = 0; i2 < Connection.numbyte_in_packet; i2++)
                {
                    strSpecial[ret++] = (byte)Connection.programFile.ReadByte();
                }
                Connection.WaitAns(21);
                SerPort.WrPort(strSpecial, ret, 0, i);
                for (i2 = 0; i2 < 100; i2++)
                {
                    if (Connection.AnswerCode != 0)
                        break;
                    Thread.Sleep(100);
                }
                if (Connection.AnswerCode == 1)
                {
                }
                else if (Connection.AnswerCode == 2)
                {
                    UpdInfo(" Rec: 0x1F, Error\r\n");
                    break;
                }
                // This check follows the code-2 branch, so a code of 0 or any other value ends the
                // write with "no ans".
                if (Connection.AnswerCode != 1)
                {
                    UpdInfo("no ans\r\n");
                    break;
                }
                worker.ReportProgress(i);
            }

            if (Connection.AnswerCode == 1)
                return 1;
            return 0;
        }
        /// <summary>
        /// Sends a single frame with header 00 00 00 46 for address 0x8000, filled with
        /// numbyte_in_packet bytes of 0xFF, and reports OK when AnswerCode is 1. The loop runs
        /// exactly once, with i 0.
        /// </summary>
        public static int ProgStep_Swim_5(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            int i1, i2;
            byte[] strSpecial = new byte[1024]; int ret = 0;

            UpdSBar("Запись");
            //Пакет данных [4 байта адреса][4 байта размера][N байт данных]
            for (int i = 0; i < 1; i++)
            {
                int k = i;
                PortLog.PrgLog("\r\n" + i.ToString(), 0, 0);
                if (worker.CancellationPending)
                {
                    PortLog.PrgLog("\r\nCanceled ", 0, 0);
                    e.Cancel = true;
                    break;
                }
                ret = 0;
                strSpecial[ret++] = 0x0;
                strSpecial[ret++] = 0x0;
                strSpecial[ret++] = 0x0;
                strSpecial[ret++] = 0x46;
                int addr = i * Connection.numbyte_in_packet;
                int addr1 = addr + 0x8000;
                strSpecial[ret++] = (byte)((addr1 >> 24) & 0xFF);
                strSpecial[ret++] = (byte)((addr1 >> 16) & 0xFF);
                strSpecial[ret++] = (byte)((addr1 >> 8) & 0xFF);
                strSpecial[ret++] = (byte)((addr1) & 0xFF);
                for (i2 = 0; i2 < Connection.numbyte_in_packet; i2++)
                {
                    strSpecial[ret++] = 0xFF;
                }
                Connection.WaitAns(21);
                SerPort.WrPort(strSpecial, ret, 0, i);
                for (i2 = 0; i2 < 100; i2++)
                {
                    if (Connection.AnswerCode != 0)
                        break;
                    Thread.Sleep(100);
                }
                if (Connection.AnswerCode == 1)
                {
                    UpdInfo("OK\r\n");
                }
                else if (Connection.AnswerCode == 2)
                {
                    UpdInfo(" Rec: 0x1F, Error\r\n");
                    break;
                }
                if (Connection.AnswerCode != 1)
                {
                    UpdInfo("no ans\r\n");
                    break;
                }
            }

            if (Connection.AnswerCode == 1)
                return 1;
            return 0;
        }
        /// <summary>
        /// Runs the step chain for Connection.typeDev. DG1114 uses its own four steps. DGSTM32 runs
        /// sync, two queries, an erase and the block write. DG535 runs two single-byte handshakes,
        /// the block write and a final 0xFF frame. Any other type runs the 0x55 and 0x50
        /// handshakes, an optional device check, the transfer, a wait and the version query. The
        /// first step that returns 0 stores its error text and returns.
        /// </summary>
        public static void ProgBkgWorker1(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            byte[] strSpecial = new byte[10];
            PortLog.PrgLog("\r\nStart connecting...", 0, 0);
            int ret;
            // If a step sets e.Cancel, BackgroundWorker reports the run as cancelled, and reading
            // RunWorkerCompletedEventArgs.Result then throws. The error text therefore matters
            // only for runs that were not cancelled.
            switch (Connection.typeDev)
            {
                case const_app.DG1114:
                    {
                        if (ProgStep_1114_1(sender, e) == 0)
                        {
                            e.Result = "Нет связи";
                            return;
                        }
                        if (ProgStep_1114_2(sender, e) == 0)
                        {
                            e.Result = "Error";
                            return;
                        }
                        if (ProgStep_1114_3(sender, e) == 0)
                        {
                            e.Result = "Error";
                            return;
                        }
                        if (ProgStep_1114_5(sender, e) == 0)
                        {
                            e.Result = "Error";
                            return;
                        }
                        break;
                    }
                case const_app.DGSTM32:
                    {
                        if (ProgStep_Stm_1(sender, e) == 0)
                        {
                            e.Result = "Нет связи";
                            return;
                        }
                        if (ProgStep_Stm_2(sender, e) == 0)
                        {
                            e.Result = "Нет связи";
                            return;
                        }
                        if (ProgStep_Stm_3(sender, e) == 0)
                        {
                            e.Result = "Нет связи";
                            return;
                        }

                        UpdSBar("Стирание");
                        // A 0 from ProgStep_Stm_31 switches to the full erase with 0x92 and then
                        // repeats the sync and both queries before writing. A 1 runs
                        // ProgStep_Stm_33 instead.
                        if (ProgStep_Stm_31(sender, e) == 0)
                        {
                            if (ProgStep_Stm_32(sender, e) == 0)
                            {
                                e.Result = "Нет связи";
                                return;
                            }
                            if (ProgStep_Stm_1(sender, e) == 0)
                            {
                                e.Result = "Нет связи";
                                return;
                            }
                            if (ProgStep_Stm_2(sender, e) == 0)
                            {
                                e.Result = "Нет связи";
                                return;
                            }
                            if (ProgStep_Stm_3(sender, e) == 0)
                            {
                                e.Result = "Нет связи";
                                return;
                            }
                        }
                        else
                        {
                            if (ProgStep_Stm_33(sender, e) == 0)
                            {
                                e.Result = "Нет связи";
                                return;
                            }
                        }
                        if (ProgStep_Stm_4(sender, e) == 0)
                        {
                            e.Result = "Нет связи";
                            return;
                        }

                        break;
                    }
                case const_app.DG535:
                    {
                        // 0x4C and then 0x50 are sent as separate handshakes, each with up to four
                        // tries.
                        if (ProgStep_Swim_1(sender, e, 0x4C) == 0)
                        {
                            e.Result = "Нет связи";
                            return;
                        }
                        if (ProgStep_Swim_1(sender, e, 0x50) == 0)
                        {
                            e.Result = "Нет связи";
                            return;
                        }
                        if (ProgStep_Swim_4(sender, e) == 0)
                        {
                            e.Result = "Нет связи";
                            return;
                        }
                        if (ProgStep_Swim_5(sender, e) == 0)
                        {
                            e.Result = "Нет связи";
                            return;
                        }

                        break;
                    }
                default:
                    {
                        if (ProgStep1(sender, e) == 0)
                        {
                            e.Result = "Нет связи";
                            return;
                        }
                        if (ProgStep2(sender, e) == 0)
                        {
                            e.Result = "Error";
                            return;
                        }
                        // The device and file check runs only when typeSoft is PROG or DGTEST.
                        if (const_app.typeSoft == const_app.Tsoft.PROG || const_app.typeSoft == const_app.Tsoft.DGTEST)
                        {
                            ret = CheckDevice.CheckDevAndFile();
                            if (ret == 0)
                            {
                                e.Result = "Error";
                                return;
                            }
                        }
                        // port_usb selects the USB variants of the transfer and wait steps. It is
                        // read separately before each step, so both come from the same variant
                        // unless the flag changes in between.
                        if (Connection.port_usb != 0)
                        {
                            if (ProgStep3_usb(sender, e) == 0)
                            {
                                e.Result = "Error";
                                return;
                            }
                        }
                        else
                        {
                            if (ProgStep3(sender, e) == 0)
                            {
                                e.Result = "Error";
                                return;
                            }
                        }
                        // Debug.WriteLine is conditional on DEBUG, so this line produces output
                        // only in debug builds.
                        Debug.WriteLine("port_usb={0}", Connection.port_usb);
                        if (Connection.port_usb != 0)
                        {
                            ret = ProgStep4_usb(sender, e);
                            if (ret == 0)
                            {
                                e.Result = "Error";
                                return;
                            }
                        }
                        else
                        {
                            ret = ProgStep4(sender, e);
                            if (ret == 0)
                            {
                                e.Result = "Error";
                                return;
                            }
                        }
                        // ProgStep5 always returns 1, so its result is not checked.
                        ret = ProgStep5(sender, e);
                        break;
                    }
            }
            e.Result = "OK";
        }
    }
}
