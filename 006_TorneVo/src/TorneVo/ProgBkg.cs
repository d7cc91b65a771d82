/*
 * Runs device firmware programming on a BackgroundWorker thread, choosing one of three step chains
 * in ProgBkgWorker1 by device type and file kind. Each step arms an expected answer with
 * conn.WaitAns, writes to the port through SerPort.WrPort, then sleeps in short slices while
 * polling the shared conn.ans, taking any nonzero value as a reply. File data, block counts and
 * flags such as msg and portusb_closed also live in conn and are shared between steps. A chain
 * stops at the first step that returns 0 and leaves an error text in e.Result. Most steps also
 * poll CancellationPending and set e.Cancel.
 */
using System.ComponentModel;

namespace TorneVo
{
    class ProgBkg
    {
        /// <summary>
        /// Status callbacks for info text, a label and the status bar; the steps call them without
        /// a null check, so each must be assigned before a chain that reaches it runs, and they run
        /// on the worker thread.
        /// </summary>
        public delegate void updInfo(string s);
        public static updInfo UpdInfo;
        public delegate void updLabel(string s);
        public static updLabel UpdLabel;
        public delegate void updSBar(string s);
        public static updSBar UpdSBar;
        //-----------------------1114----------------------
        public static int ProgStep_1114_1(object sender, DoWorkEventArgs e)
        {
            // Tries up to conn.TryCountConnect times to get a reply to the text in str, which
            // Str.StrToByte turns into bytes; each try waits up to about 1 s (100 × 10 ms).
            // Returns 1 as soon as conn.ans is nonzero, else 0; progress is i × 10, so ten tries
            // would reach 100.
            BackgroundWorker bw = sender as BackgroundWorker;

            int i, j;
            byte[] mbuf = new byte[10];
            string str = "M\r";

            for (i = 1; i <= conn.TryCountConnect; i++)
            {
                if (bw.CancellationPending == true)
                {
                    e.Cancel = true;
                    break;
                }
                conn.WaitAns(conn.ProgStage.WAIT_MOK);
                PortLog.PrgLog("U ", 0, 0);
                int lenObuf = Str.StrToByte(ref mbuf, str);
                SerPort.WrPort(mbuf, lenObuf, 1, 0);
                for (j = 0; j < 100; j++)
                {
                    System.Threading.Thread.Sleep(10);
                    if (conn.ans != 0)
                        break;
                }

                if (conn.ans != 0)
                    break;
                bw.ReportProgress(i * 10);
            }
            if (conn.ans != 0)
                return 1;
            return 0;
        }

        /// <summary>
        /// Arms WAIT_BOOTL, pauses 2 s, sends the text in str and waits up to about 1 s; returns 1
        /// on a reply and 0 on cancel or silence. strDeviceFact is emptied before the send.
        /// </summary>
        public static int ProgStep_1114_2(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bw = sender as BackgroundWorker;

            int j;
            byte[] mbuf = new byte[10];
            string str = "bootl\r";

            conn.WaitAns(conn.ProgStage.WAIT_BOOTL);
            System.Threading.Thread.Sleep(2000);
            if (bw.CancellationPending == true)
            {
                e.Cancel = true;
                return 0;
            }
            conn.strDeviceFact = "";
            PortLog.PrgLog("\r\nOK, P ", 0, 0);
            int lenObuf = Str.StrToByte(ref mbuf, str);
            SerPort.WrPort(mbuf, lenObuf, 1, 0);
            for (j = 0; j < 100; j++)
            {
                System.Threading.Thread.Sleep(10);
                if (conn.ans != 0)
                    break;
            }

            if (conn.ans != 0)
                return 1;
            return 0;
        }

        /// <summary>
        /// Streams conn.fs_prg to the device in 131-byte blocks, one block per answer. num_block
        /// comes from integer division, so a tail shorter than 131 bytes is not sent: a 1000-byte
        /// file gives 7 blocks, or 917 bytes. Each block is read from its absolute offset i × 131,
        /// not from the current stream position.
        /// </summary>
        public static int ProgStep_1114_3(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bw = sender as BackgroundWorker;

            int i, j;
            // Only the first numbyte_in_packet bytes are filled and passed to WrPort; the rest of
            // the 544 is spare room.
            byte[] outbuf = new byte[544];
            int status_wr = 0;

            conn.numbyte_in_packet = 131;
            conn.num_block = (int)conn.fs_prg.Length / conn.numbyte_in_packet;
            System.Threading.Thread.Sleep(2000);

            if (bw.CancellationPending == true)
            {
                PortLog.PrgLog("\r\nCanceled ", 0, 0);
                e.Cancel = true;
                return status_wr;
            }
            for (i = 0; i < conn.num_block; i++)
            {

                PortLog.PrgLog("\r\n" + i.ToString(), 0, 0);
                // Cleared before each block so that the previous block's reply is not counted as
                // this block's answer.
                conn.ans = 0;
                if (bw.CancellationPending == true)
                {
                    PortLog.PrgLog("\r\nCanceled ", 0, 0);
                    e.Cancel = true;
                    break;
                }

                conn.WaitAns(conn.ProgStage.WAIT_OK);
                conn.fs_prg.Position = i * conn.numbyte_in_packet;
                for (j = 0; j < conn.numbyte_in_packet; j++)
                {
                    outbuf[j] = (byte)conn.fs_prg.ReadByte();
                }
                SerPort.WrPort(outbuf, conn.numbyte_in_packet, 2, i);

                // Ordinary blocks get up to about 4 s for an answer, the last block about 10 s.
                if (i < conn.num_block - 1)
                {
                    for (j = 0; j < 400; j++)
                    {
                        System.Threading.Thread.Sleep(10);
                        if (conn.ans != 0)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // Set once the last block has been sent, before its answer is checked, so the
                    // method returns 1 even if that final answer times out; a cancel or a silent
                    // earlier block leaves it 0.
                    status_wr = 1;
                    for (j = 0; j < 1000; j++)
                    {
                        System.Threading.Thread.Sleep(10);
                        if (conn.ans != 0)
                            break;
                    }
                }
                if (conn.ans == 0)
                {
                    PortLog.PrgLog(" No answer ", 0, 0);
                    break;
                }
                else
                    PortLog.PrgLog(" OK", 0, 0);
                // Reports the block index rather than a percentage.
                bw.ReportProgress(i);
            }
            return status_wr;
        }

        /// <summary>
        /// Waits up to 10 s (50 × 200 ms) for any message, then arms WAIT_VERSION, sends the single
        /// byte 0x76 and, after 200 ms, logs whatever conn.strVers holds. It sets conn.ans to 1 and
        /// always returns 1, so ProgF1114 never fails at this step.
        /// </summary>
        public static int ProgStep_1114_5(object sender, DoWorkEventArgs e)
        {
            int i;
            byte[] outbuf = new byte[544];

            conn.WaitAns(conn.ProgStage.WAIT_ANY);
            for (i = 0; i < 50; i++)
            {
                System.Threading.Thread.Sleep(200);
                if (conn.ans != 0)
                {
                    break;
                }
            }
            conn.WaitAns(conn.ProgStage.WAIT_VERSION);
            System.Threading.Thread.Sleep(200);
            outbuf[0] = 0x76;
            SerPort.WrPort(outbuf, 1, 0, 0);
            System.Threading.Thread.Sleep(200);
            PortLog.PrgLog("\r\nv: " + conn.strVers, 0, 0);
            conn.ans = 1;
            return 1;
        }
        /// <summary>
        /// Runs the 1114 chain: the connect loop, the second exchange, the block transfer and the
        /// closing version query. A failed first step gives its own result text and the later steps
        /// share another.
        /// </summary>
        public static void ProgF1114(object sender, DoWorkEventArgs e)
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
        }

        //-----------------------207----------------------
        public static int ProgStep1(object sender, DoWorkEventArgs e)
        {
            // Same retry loop as ProgStep_1114_1, but it arms WAIT_UOK and sends the single byte
            // 0x55; each try waits up to about 1 s.
            BackgroundWorker bw = sender as BackgroundWorker;

            int i, j;
            byte[] outbuf = new byte[10];
            for (i = 1; i <= conn.TryCountConnect; i++)
            {
                if (bw.CancellationPending == true)
                {
                    e.Cancel = true;
                    break;
                }
                conn.WaitAns(conn.ProgStage.WAIT_UOK);
                PortLog.PrgLog("U ", 0, 0);
                outbuf[0] = 0x55;
                SerPort.WrPort(outbuf, 1, 1, 0);
                for (j = 0; j < 100; j++)
                {
                    System.Threading.Thread.Sleep(10);
                    if (conn.ans != 0)
                        break;
                }

                if (conn.ans != 0)
                    break;
                bw.ReportProgress(i * 10);
            }
            if (conn.ans != 0)
                return 1;
            return 0;
        }

        /// <summary>
        /// Arms WAIT_PDEV, pauses 2 s, sends the byte 0x50 and waits up to about 1 s. On a reply
        /// with conn.dg2010 equal to 1, it reopens the port at 57600 baud and waits 2 s, then logs
        /// any text found in strDeviceFact, which was emptied before the send.
        /// </summary>
        public static int ProgStep2(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bw = sender as BackgroundWorker;

            int j;
            byte[] outbuf = new byte[10];

            conn.WaitAns(conn.ProgStage.WAIT_PDEV);
            System.Threading.Thread.Sleep(2000);
            if (bw.CancellationPending == true)
            {
                e.Cancel = true;
                return 0;
            }
            conn.strDeviceFact = "";
            PortLog.PrgLog("\r\nOK, P ", 0, 0);
            outbuf[0] = 0x50;
            SerPort.WrPort(outbuf, 1, 1, 0);
            for (j = 0; j < 100; j++)
            {
                System.Threading.Thread.Sleep(10);
                if (conn.ans != 0)
                    break;
            }

            if (conn.ans != 0)
            {
                if (conn.dg2010 == 1)
                {
                    SerPort.CloseAndOpenPortWoInfo(57600);
                    System.Threading.Thread.Sleep(2000);
                }
                PortLog.PrgLog("\r\nOK ", 0, 0);
                if (conn.strDeviceFact != "")
                {
                    PortLog.PrgLog(conn.strDeviceFact, 0, 0);
                }
            }
            if (conn.ans != 0)
                return 1;
            return 0;
        }

        /// <summary>
        /// Sends conn.fs_prg in blocks like ProgStep_1114_3, but uses the num_block and
        /// numbyte_in_packet values already in conn instead of setting them. Once the last block is
        /// sent it shows a warning label and clears conn.msg before waiting.
        /// </summary>
        public static int ProgStep3(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bw = sender as BackgroundWorker;

            int i, j;
            byte[] outbuf = new byte[544];
            int status_wr = 0;

            System.Threading.Thread.Sleep(2000);
            if (bw.CancellationPending == true)
            {
                PortLog.PrgLog("\r\nCanceled ", 0, 0);
                e.Cancel = true;
                return status_wr;
            }
            for (i = 0; i < conn.num_block; i++)
            {

                PortLog.PrgLog("\r\n" + i.ToString(), 0, 0);
                conn.ans = 0;
                if (bw.CancellationPending == true)
                {
                    PortLog.PrgLog("\r\nCanceled ", 0, 0);
                    e.Cancel = true;
                    break;
                }

                conn.WaitAns(conn.ProgStage.WAIT_OK);
                conn.fs_prg.Position = i * conn.numbyte_in_packet;
                for (j = 0; j < conn.numbyte_in_packet; j++)
                {
                    outbuf[j] = (byte)conn.fs_prg.ReadByte();
                }
                SerPort.WrPort(outbuf, conn.numbyte_in_packet, 2, i);

                if (i < conn.num_block - 1)
                {
                    for (j = 0; j < 400; j++)
                    {
                        System.Threading.Thread.Sleep(10);
                        if (conn.ans != 0)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    UpdLabel("Не выключайте устройство!");
                    // As in the 1114 transfer, 1 means the last block went out, whether or not its
                    // answer arrived.
                    status_wr = 1;
                    conn.msg = 0;
                    for (j = 0; j < 1000; j++)
                    {
                        System.Threading.Thread.Sleep(10);
                        if (conn.ans != 0)
                            break;
                    }
                }
                if (conn.ans == 0)
                {
                    PortLog.PrgLog(" No answer ", 0, 0);
                    break;
                }
                else
                    PortLog.PrgLog(" OK", 0, 0);
                bw.ReportProgress(i);
            }
            return status_wr;
        }

        /// <summary>
        /// Waits for the device to speak again after the transfer, up to conn.waitcnt × 100 ms,
        /// checking cancel and conn.ans on each pass. Returns 1 on any answer, and 0 on timeout or
        /// cancel.
        /// </summary>
        public static int ProgStep4(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bw = sender as BackgroundWorker;

            int i;
            byte[] outbuf = new byte[544];
            int res4 = 0;

            conn.WaitAns(conn.ProgStage.WAIT_ANY);
                // The counter starts at num_block, so the progress values carry on from the block
                // indexes the transfer reported.
                for (i = conn.num_block; i < (conn.num_block + conn.waitcnt); i++)
                {
                    if (bw.CancellationPending == true)
                    {
                        e.Cancel = true;
                        return 0;
                    }
                    if (conn.ans != 0)
                    {
                        if (classSet.LogViewProg != 0) UpdInfo("\r\nInfo:reset");
                        res4 = 1;
                        break;
                    }
                    System.Threading.Thread.Sleep(100);
                    bw.ReportProgress(i);
                }
            return res4;
        }

        /// <summary>
        /// Final 207 step: makes sure the port is open, waits up to 20 s (100 × 200 ms) for any
        /// message, then sends the byte 0x76 twice 200 ms apart, re-arming WAIT_VERSION each time,
        /// and logs conn.strVers. It always returns 1, and ProgF207 ignores the result.
        /// </summary>
        public static int ProgStep5(object sender, DoWorkEventArgs e)
        {
            int i;
            byte[] outbuf = new byte[544];

            SerPort.CheckOpenPort();
            conn.WaitAns(conn.ProgStage.WAIT_ANY);
            for (i = 0; i < 100; i++)
            {
                System.Threading.Thread.Sleep(200);
                if (conn.ans != 0)
                {
                    break;
                }
            }
            System.Threading.Thread.Sleep(200);
            conn.WaitAns(conn.ProgStage.WAIT_VERSION);
            outbuf[0] = 0x76;
            SerPort.WrPort(outbuf, 1, 0, 0);
            System.Threading.Thread.Sleep(200);
            conn.WaitAns(conn.ProgStage.WAIT_VERSION);
            SerPort.WrPort(outbuf, 1, 0, 0);
            System.Threading.Thread.Sleep(200);
            PortLog.PrgLog("\r\nv: " + conn.strVers, 0, 0);
            conn.ans = 1;
            return 1;
        }

        /// <summary>
        /// Chain for devices other than type 4 when fileTsk is not 1: connect, the second exchange,
        /// an optional device-to-file match check, then the transfer and the post-transfer wait in
        /// a USB or serial form chosen by conn.port_usb, and finally the version query.
        /// </summary>
        public static void ProgF207(object sender, DoWorkEventArgs e)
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
            // The match check runs only when the app type is PROG or DGTEST; other types go
            // straight to the transfer.
            if (const_app.typeSoft == const_app.Tsoft.PROG || const_app.typeSoft == const_app.Tsoft.DGTEST)
                if (CheckDevice.CheckDevAndFile() == 0)
                {
                    e.Result = "Error";
                    return;
                }
            if (conn.port_usb != 0)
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
            if (conn.port_usb != 0)
            {
                if (ProgStep4_usb(sender, e) == 0)
                {
                    e.Result = "Error";
                    return;
                }
            }
            else
            {
                if (ProgStep4(sender, e) == 0)
                {
                    e.Result = "Error";
                    return;
                }
            }
            ProgStep5(sender, e);
        }
        //--------USB
        public static int ProgStep3_usb(object sender, DoWorkEventArgs e)
        {
            // USB form of ProgStep3. The last block is watched in 100 ms slices for up to 10 s,
            // and besides conn.ans it watches conn.msg, where 1 marks the port as closed
            // automatically and 2 as reopened. Either msg value ends the wait without an answer,
            // so " No answer " is logged, but status_wr is already 1 and the method still returns
            // 1.
            BackgroundWorker bw = sender as BackgroundWorker;

            int i, j;
            byte[] outbuf = new byte[544];
            int status_wr = 0;

            // Both flags are cleared first because the last-block wait ends on msg, and a value
            // left from an earlier run would end it at once.
            conn.msg = 0;
            conn.portusb_closed = 0;
            System.Threading.Thread.Sleep(2000);
            if (bw.CancellationPending == true)
            {
                PortLog.PrgLog("\r\nCanceled ", 0, 0);
                e.Cancel = true;
                return status_wr;
            }
            for (i = 0; i < conn.num_block; i++)
            {

                PortLog.PrgLog("\r\n" + i.ToString(), 0, 0);
                conn.ans = 0;
                if (bw.CancellationPending == true)
                {
                    PortLog.PrgLog("\r\nCanceled ", 0, 0);
                    e.Cancel = true;
                    break;
                }

                conn.WaitAns(conn.ProgStage.WAIT_OK);
                conn.fs_prg.Position = i * conn.numbyte_in_packet;
                for (j = 0; j < conn.numbyte_in_packet; j++)
                {
                    outbuf[j] = (byte)conn.fs_prg.ReadByte();
                }
                SerPort.WrPort(outbuf, conn.numbyte_in_packet, 2, i);

                if (i < conn.num_block - 1)
                {
                    for (j = 0; j < 400; j++)
                    {
                        System.Threading.Thread.Sleep(10);
                        if (conn.ans != 0)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    status_wr = 1;
                    UpdLabel("Не выключайте устройство!");
                    for (j = 0; j < 100; j++)
                    {
                        System.Threading.Thread.Sleep(100);

                        if (conn.ans != 0)
                            break;
                        if (conn.msg == 1)
                        {
                            UpdInfo("\r\nInfo:port closed auto");
                            conn.portusb_closed = 1;
                            break;
                        }
                        if (conn.msg == 2)
                        {
                            UpdInfo("\r\nInfo:port reopen auto");
                            break;
                        }
                    }
                }
                if (conn.ans == 0)
                {
                    PortLog.PrgLog(" No answer ", 0, 0);
                    break;
                }
                else
                    PortLog.PrgLog(" ..OK", 0, 0);
                bw.ReportProgress(i);
            }
            // If neither the automatic close nor a reopen was seen, the port is closed here,
            // except for typeDev 5 and 6, and portusb_closed records this.
            if (conn.portusb_closed == 0 && conn.msg != 2 && conn.typeDev != 5 && conn.typeDev != 6)
            {
                UpdInfo("\r\nInfo:port closed");
                SerPort.CloseComPortOnly();
                conn.portusb_closed = 1;
            }
            return status_wr;
        }
        /// <summary>
        /// Waits up to conn.waitcnt × 100 ms for conn.msg to become 2, its only success path;
        /// conn.ans is zeroed but never read. On success it clears msg and portusb_closed.
        /// </summary>
        public static int ProgStep4_usb(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bw = sender as BackgroundWorker;

            int i;
            byte[] outbuf = new byte[544];
            int res4 = 0;

            conn.ans = 0;
            for (i = conn.num_block; i < (conn.num_block + conn.waitcnt); i++)
            {
                if (bw.CancellationPending == true)
                {
                    e.Cancel = true;
                    return 0;
                }
                if (conn.msg == 2)
                {
                    UpdInfo("\r\nInfo:port opened");
                    conn.msg = 0;
                    conn.portusb_closed = 0;
                    res4 = 1;
                    break;
                }
                System.Threading.Thread.Sleep(100);
                bw.ReportProgress(i);
            }
            return res4;
        }
        //-------
        public static int ProgStep_Tsk_1(object sender, DoWorkEventArgs e, byte sym)
        {
            // Sends the single byte sym up to three times and waits for any answer. ProgTsk calls
            // it with 0x46, which arms WAIT_UOK, and then with 0x50, which arms WAIT_OK. The first
            // try waits up to about 1 s and later tries about 5 s.
            BackgroundWorker bw = sender as BackgroundWorker;

            int i, j, k;
            byte[] outbuf = new byte[10];

            // Overwrites the shared retry count and does not restore it afterwards.
            conn.TryCountConnect = 3;

            for (i = 1; i <= conn.TryCountConnect; i++)
            {
                if (bw.CancellationPending == true)
                {
                    e.Cancel = true;
                    break;
                }
                if (sym == 0x46) conn.WaitAns(conn.ProgStage.WAIT_UOK);
                else conn.WaitAns(conn.ProgStage.WAIT_OK);
                if (i == 1) k = 100;
                else k = 500;
                PortLog.PrgLog("F ", 0, 0);
                outbuf[0] = sym;
                SerPort.WrPort(outbuf, 1, 1, 0);
                for (j = 0; j < k; j++)
                {
                    System.Threading.Thread.Sleep(10);
                    if (conn.ans != 0)
                        break;
                }

                if (conn.ans != 0)
                    break;
                bw.ReportProgress(i * 10);
            }
            if (conn.ans != 0)
                return 1;
            return 0;
        }

        /// <summary>
        /// Sends the prebuilt packets in AstraTsk.buf. Block i is the numbyte_in_packet bytes at
        /// offset i × numbyte_in_packet, and each gets up to 10 s (100 × 100 ms) for conn.ans. An
        /// answer of 1 moves on, 2 logs a receive error and stops, and any other value counts as no
        /// answer. Returns 1 only if the last answer seen was 1.
        /// </summary>
        public static int ProgStep_Tsk_3(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bw = sender as BackgroundWorker;

            int i, j;
            byte[] outbuf = new byte[1024];
            int inptr = 0;


            UpdSBar("Запись");
            for (i = 0; i < conn.num_block; i++)
            {
                PortLog.PrgLog("\r\n" + i.ToString(), 0, 0);
                if (bw.CancellationPending == true)
                {
                    PortLog.PrgLog("\r\nCanceled ", 0, 0);
                    e.Cancel = true;
                    break;
                }
                inptr = 0;
                int l_ptr = i * conn.numbyte_in_packet;
                for (j = 0; j < conn.numbyte_in_packet; j++)
                {
                    outbuf[inptr++] = AstraTsk.buf[l_ptr + j];
                }

                conn.WaitAns(conn.ProgStage.WAIT_OK);
                SerPort.WrPort(outbuf, inptr, 2, i);
                for (j = 0; j < 100; j++)
                {
                    if (conn.ans != 0)
                        break;
                    System.Threading.Thread.Sleep(100);
                }
                if (conn.ans == 1) { }
                else if (conn.ans == 2)
                {
                    UpdInfo("[pc] Rec Error\r\n");
                    break;
                }
                else
                {
                    UpdInfo("[pc] no ans\r\n");
                    break;
                }
                bw.ReportProgress(i);
            }
            if (conn.ans == 1) return 1;
            return 0;
        }
        /// <summary>
        /// Arms WAIT_OK and waits up to 10 s for a final answer, where 1 means success. Every
        /// branch of the answer check leaves the loop, so only its first pass runs and progress is
        /// never reported.
        /// </summary>
        public static int ProgStep_Tsk_4(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bw = sender as BackgroundWorker;

            int i, j;
            byte[] outbuf = new byte[544];
            int res4 = 0;

            conn.WaitAns(conn.ProgStage.WAIT_OK);
            for (i = conn.num_block; i < (conn.num_block + conn.waitcnt); i++)
            {
                if (bw.CancellationPending == true)
                {
                    e.Cancel = true;
                    return 0;
                }
                for (j = 0; j < 100; j++)
                {
                    if (conn.ans != 0)
                        break;
                    System.Threading.Thread.Sleep(100);
                }
                if (conn.ans == 1)
                {
                    res4 = 1;
                    break;
                }
                else if (conn.ans == 2)
                {
                    UpdInfo("[pc] Rec Error\r\n");
                    break;
                }
                else
                {
                    UpdInfo("[pc] no ans\r\n");
                    break;
                }
            }
            return res4;
        }
        /// <summary>
        /// Tsk chain: two single-byte handshakes, the packet transfer, then the final answer. The
        /// first three steps share one failure text and the last step uses another.
        /// </summary>
        public static void ProgTsk(object sender, DoWorkEventArgs e)
        {
            if (ProgStep_Tsk_1(sender, e, 0x46) == 0)
            {
                e.Result = "Нет связи";
                return;
            }
            if (ProgStep_Tsk_1(sender, e, 0x50) == 0)
            {
                e.Result = "Нет связи";
                return;
            }
            if (ProgStep_Tsk_3(sender, e) == 0)
            {
                e.Result = "Нет связи";
                return;
            }
            if (ProgStep_Tsk_4(sender, e) == 0)
            {
                e.Result = "Нет ответа";
                return;
            }
        }

        /// <summary>
        /// DoWork entry point. typeDev 4 selects the 1114 chain; otherwise fileTsk equal to 1
        /// selects the Tsk chain, and anything else the 207 chain. A run in which no step set a
        /// result is reported as OK.
        /// </summary>
        public static void ProgBkgWorker1(object sender, DoWorkEventArgs e)
        {
            PortLog.PrgLog("\r\nStart connecting...", 0, 0);
            if (conn.typeDev == 4)
            {
                ProgF1114(sender, e);
            }
            else if (conn.fileTsk == 1)
            {
                ProgTsk(sender, e);
            }
            else
            {
                ProgF207(sender, e);
            }
            if (e.Result == null)
                e.Result = "OK";
        }
    }
}
