/*
 * Sending side of the panel session. Connect frees the port from any RF session, opens the serial
 * port if needed and sends the connect command. It then polls Nvrec.RecAns for the reply and
 * retries once. ReadAll and WriteBlock each arm Nvrec with their state before writing. EndProgNv
 * disarms Nvrec and closes the port only when NvConnect opened it.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO.Ports;
using System.Timers;
using System.Threading;
using Zenvofen.SelvaTec;

namespace SylaRa
{
    class Nvsend
    {
        /// <summary>
        /// Set by NvConnect when it had to open the port itself, so EndProgNv leaves a port opened
        /// elsewhere open.
        /// </summary>
        static Boolean close_after_prog; // flag of close port after program
        /// <summary>
        /// CRC over the whole dump2. It is computed when block 0 is written and reused in every
        /// later block header, so block 0 must be written first.
        /// </summary>
        static UInt16 crc_dump;

        // ------ end prog
        public static void EndProgNv()
        {
            Tracex.x("EndProgNv");
            Nvrec.ScRec(0);
            if (close_after_prog == true)
                SerPort.CloseComPort();
        }
        // ------
        public static void NvConnect1()
        {
            String s1 = "M\r";
            // Arming state 1 before the write means a reply that arrives right after it is read in
            // the right state.
            Nvrec.ScRec(1);
            SerPort.WrPort(s1);
        }
        // ------  begin connect ZenvoFen
        public static Boolean NvConnect()
        {
            close_after_prog = false;
            if (!SerPort.IsOpen())
            {
                SerPort.OpenPort(0);
                close_after_prog = true;
            }
            if (!SerPort.IsOpen())
                return false;
            // ------
            Tracex.x("start connecting");
            // ------
            Thread.Sleep(100);
            // ------
            NvConnect1();
            return true;
        }
        // ------  прибор на связи
        public static Boolean Connect()
        {
            int toc, c;
            // Requests an RF cancel every 100 ms, up to 40 times (about four seconds), until Conn
            // reports no RF connection.
            for (c=0;c<40;c++)
            {   // wait cancel
                if (!Conn.IsRfConnect())
                    break;
                Tracex.x("cancel rfconnect");
                Conn.SetCancel(true);
                Thread.Sleep(100);
            }
            Tracex.x("rf disconnected?, c={0}",Conn.IsRfConnect());
            // ------
            toc = 0;
            int n = 10;
            if (!NvConnect())
            {
                return false;
            }
            // With n at 10 the loop sleeps nine times, so each attempt waits about 0.9 s before
            // the single retry of the connect command.
            while (true)
            {
                toc++;
                if (toc >= n)
                    break;
                if (Nvrec.RecAns)
                    break;
                Thread.Sleep(100);
            }
            if (!Nvrec.RecAns)
            {   // try other variant
                toc = 0;
                NvConnect1();
                while (true)
                {
                    toc++;
                    if (toc >= n)
                        break;
                    if (Nvrec.RecAns)
                        break;
                    Thread.Sleep(100);
                }
            }
            if (!Nvrec.RecAns)
            {
                return false;   // wait for device answer, then read all
            }
            return true;
        }


        // ------ начать чтения (после лриема ok из 'connect')
        public static void ReadAll()
        {
            Tracex.x("start reading, connect ok");
            StringBuilder sb = new StringBuilder();
            // ---- get cod
            String sCod = Nvset.SrvCode;
            // A null or empty installer code is replaced by eight zeros before it goes through
            // Sha.sha8.
            if ((sCod == null) || (sCod == ""))
                sCod = "00000000";
            // ------ read q
            sb.Append("brred");
            sb.Append(Sha.sha8(sCod));
            sb.Append("\r");
            String sq = sb.ToString();
            // ------
            Nvrec.ScRec(2);
            SerPort.WrPort(sq);
        }
        // ------  запись
        public static void WriteBlock(Int32 n)
        {
            String s1;
            Int32 i;
            Byte[] rbuf = new byte[1280];
            Byte[] sbuf;
            Int32 cnt;
            Int32 size_block;
            size_block = Nvset.SIZE_BLOCK;
            // ------
            if (n == 0)
            {
                crc_dump = Str.GetCrc16(Nvset.dump2, 0, Nvset.size_dump);
            }
            // ------
            cnt = 0;
            Tracex.x("write block {0}", n);
            // Frame layout: the fixed ASCII prefix, a zero byte, the block number cut to one byte,
            // the CRC high byte then low byte, then SIZE_BLOCK bytes of dump2 from n * SIZE_BLOCK.
            // For example, n 2 with SIZE_BLOCK 256 sends dump bytes 512 to 767. The whole frame
            // must fit in the 1280-byte buffer.
            s1 = "bppg00000000";
            sbuf = Str.StrToByte(s1);
            for (i = 0; i < sbuf.Length; i++)
            {
                rbuf[cnt++] = sbuf[i];
            }
            rbuf[cnt++] = 0;
            rbuf[cnt++] = (byte)n;
            rbuf[cnt++] = (byte)((crc_dump >> 8) & 0xff);
            rbuf[cnt++] = (byte)(crc_dump & 0xff);
            // ------
            for (i = 0; i < size_block; i++)
            {
                rbuf[cnt++] = Nvset.dump2[n * size_block + i];
            }
            // ------
            Nvrec.ScRec(3);
            SerPort.WrPort(rbuf, cnt);
        }

    } // class
}
