/*
 * Receiving side of the serial exchange with the panel. Nvsend arms a state with ScRec before
 * writing, then ReadMessage is fed each received chunk and reads it according to that state.
 * States 1 and 3 look for a short reply at the end of a chunk. State 2 collects the settings dump
 * and its two CRC bytes, then hands the dump to Nvset. Results are published through the static
 * flags RecAns and RecErr, which callers poll. WaitAnsNv stays true while a request is armed and
 * is cleared by ScRec(0) or when a dump read ends or fails.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;
using System.Timers;
using System.Management;


namespace SylaRa
{
    class Nvrec
    {
        public static Boolean RecAns; // answer flag
        public static Boolean WaitAnsNv; // wait mess
        public static Boolean RecEnd;    // receive end
        public static Boolean RecErr;    // error receive
        /// <summary>
        /// statRec values: 0 idle, 1 connect reply, 2 dump read, 3 block-write reply. It is set
        /// only through ScRec.
        /// </summary>
        public static Int32 statRec;      // stat rec rr, wr,
        /// <summary>
        /// rbuf holds the tail of the reply in states 1 and 3 and the whole dump in state 2. rcnt
        /// counts the bytes stored in state 2 and is reset by ScRec.
        /// </summary>
        static byte[] rbuf = new byte[Nvset.SIZE_BUF];
        static int rcnt;
        //------
        public static UInt16 crc1, crc2;
        // ---------------- функции -----------------------
        // ------
        public static void Nvrec_Init()
        {
            WaitAnsNv = false;
        }
        // ------
        public static void ScRec(Int32 stat)
        {
            // The flags and rcnt are reset before statRec changes, so no flag from an earlier
            // request stands as this request's answer. Stat 0 also drops WaitAnsNv.
            RecAns = false;
            RecEnd = false;
            RecErr = false;
            WaitAnsNv = true;
            rcnt = 0;
            statRec = stat;
            if (stat == 0)
                WaitAnsNv = false;
        }
        // ------
        public static void ReadMessage(Byte[] src, Int32 len_src)
        {
            Int32 i, n, num=0;
            String s;
            // ------
            if (statRec == 1)
            { /// connect
                if (len_src < 4)
                    return;
                // Only the last four bytes of this chunk are compared, so the reply counts only if
                // it ends a chunk. Chunks shorter than four bytes are skipped.
                n = len_src - 4;
                for (i = 0; i < 4; i++)
                {
                    rbuf[i] = src[n+i];
                }
                s =  Str.ByteToStr(rbuf,2);
                Tracex.x("rec: {0}", s);
                if (Str.strcmp(rbuf, 0, "OK\r\n"))
                {
                    RecAns = true;
                }
            }
            else if (statRec == 2)
            { // read all
                for (i = 0; i < len_src; i++)
                {
                    if (rcnt < Nvset.SIZE_BUF)
                        rbuf[rcnt++] = src[i];
                    // When the first 46 bytes are in, byte 45 goes through Nvset.CheckTypeDevice.
                    // A result under 1000 aborts the read with RecErr set.
                    if (rcnt == 46)
                    {
                        num = rbuf[45];
                        num = Nvset.CheckTypeDevice(num);
                        Tracex.x("sz_dump={0} {1} ",num,rbuf[45]);
                        if (num < 1000)
                        { // device was not foind ! remart: dont wait read to end ( !!! bug !!! windows hang)
                            RiLog.Info("неизвестный тип устройства");
                            Tracex.x(" size dump unknown ");
                            RecErr = true;
                            WaitAnsNv = false;
                            return;
                        }
                    }
                    // ------
                    if (rcnt >= (Nvset.size_dump + 2))
                    {
                        Tracex.x("rec dump");

                        Nvrec.checkReadSet();
                        WaitAnsNv = false;
                        break;
                    }
                }
                // A total under six bytes is compared with a fixed error reply; a match sets
                // RecErr and stops waiting. Any other short reply waits for more data.
                if (rcnt < 6)
                {  // check hh
                    if (Str.strcmp(rbuf, 0, "ee22o"))
                    {
                        RiLog.Info("неправильный пароль установщика");
                        Tracex.x(" service code ");
                        RecErr = true;
                        WaitAnsNv = false;
                    }
                    return;
                }
            }
            if (statRec == 3)
            { /// write , dont check crc
                if (len_src < 4)
                    return;
                n = len_src - 4;
                for (i = 0; i < 4; i++)
                {
                    rbuf[i] = src[n + i];
                }
                s = Str.ByteToStr(rbuf, 2);
                Tracex.x("rec: {0}", s);
                if (Str.strcmp(rbuf, 0, "OK\r\n"))
                {
                    RecAns = true;
                }
                else if (Str.strcmp(rbuf, 0, "e22o"))
                {
                    RiLog.Info("неправильный пароль установщика");
                    Tracex.x(" service code ");
                    RecErr = true;
                }
            }
            Tracex.x("nv rec: stat={0} len={1} rcnt={2}", statRec, len_src, rcnt);
        }   // function
        // ------
        static Boolean checkReadSet()
        {
            UInt16 crc1, crc2;
            // The CRC over the first size_dump bytes is compared with the big-endian value that
            // follows them: bytes 0x12 0x34 give 0x1234. Only on a match is the dump passed to
            // Nvset.DumpReceived and RecAns set; otherwise RecErr is set.
            crc1 = Str.GetCrc16(rbuf, 0, Nvset.size_dump);
            crc2 = (UInt16)((rbuf[Nvset.size_dump] << 8) + rbuf[Nvset.size_dump + 1]);
            if (crc1 != crc2)
            {
                Tracex.x("check crc dump, crc1={0:X4} crc2={1:X4}", crc1, crc2);
                RecErr = true;
                return false;
            }
            // ---- client function
            Nvset.DumpReceived(rbuf);
            RecAns = true;
            return true;
        }
    } // class
}
