/*
 * Runs request/reply exchanges with a remote server over one shared AsyncSocket: reading a device
 * dump or its event log, writing dump blocks, status queries, control commands, the object list,
 * and account registration or password changes. Each public operation builds a request, resets the
 * parse state with SetGcmd, sends, then polls every 100–200 ms until ansok, ansok1 or the cancel
 * flag changes, and maps the result to a reply string. Incoming bytes reach Socket_ReadEvent,
 * which appends them to rbuf1 and calls Grec; Grec parses them according to the current gcmd and
 * copies payloads into rbuf2, bufgDump or dumpEv. All state is static, so each operation
 * overwrites the buffers and flags of the one before. Most operations call CheckDisconnect first,
 * which picks the server and builds the object prefix that CmpObj matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.IO;

namespace Zenvofen.SelvaTec
{
    public static class GprsManager
    {
        /// <summary>
        /// Single connection shared by every operation. Its handlers are attached in Init, so Init
        /// must run before any operation or replies never reach Grec.
        /// </summary>
        private static AsyncSocket socket = new AsyncSocket();

        /// <summary>
        /// Relative file names, so the debug dumps are written to the process's working directory.
        /// </summary>
        public static string fileDump = "dump.bin";
        public static string fileFull = "dumpFull.bin";
        public static string fileDumpEv = "dumpEv.bin";
        /// <summary>
        /// sb collects socket-level traces (connect, send, raw reads) and sb1 collects
        /// per-operation steps and replies. WriteSb joins both into sb2.
        /// </summary>
        private static StringBuilder sb = new StringBuilder();
        private static StringBuilder sb1 = new StringBuilder();
        public static StringBuilder sb2 = new StringBuilder();
        public static StringBuilder rec = new StringBuilder();

        /// <summary>
        /// Staging copy of the last binary request. Socket_ConnectEvent resends it when messageSend
        /// is "byte"; requests longer than 2048 bytes do not fit.
        /// </summary>
        private static byte[] bufsend = new byte[2048];
        /// <summary>
        /// Holds "ans" followed by up to four bytes of the object number. CmpObj checks the start
        /// of each reply against it.
        /// </summary>
        public static byte[] bnumObj = new byte[20];
        /// <summary>
        /// The same prefix followed by ":OK" and a zero byte; only CmpObj_2 reads it.
        /// </summary>
        private static byte[] bnumObj2 = new byte[20];
        /// <summary>
        /// Raw bytes of the reply being assembled. Socket_ReadEvent stops appending at sizeBuf
        /// (65536), so only that part of the 1 MiB array is used.
        /// </summary>
        private static byte[] rbuf1 = new byte[1048576];       //на прием от объекта
        /// <summary>
        /// Payload taken out of rbuf1 for the caller; rcnt2 gives its valid length. Stream reads
        /// keep appending chunks here up to the array length.
        /// </summary>
        private static byte[] rbuf2 = new byte[1048576];     //на прием от сервера
        /// <summary>
        /// Fixed reply patterns, filled from text in Init. bcmp compares them with an explicit byte
        /// count, so only the compared prefix of each matters.
        /// </summary>
        private static byte[] str_ok = new byte[32];
        private static byte[] str_OK = new byte[32];
        private static byte[] str_er = new byte[32];
        private static byte[] str_er1 = new byte[32];
        private static byte[] str_slave = new byte[32];
        private static byte[] str_dev = new byte[32];
        private static byte[] str_ev = new byte[32];
        private static byte[] str_evstart = new byte[32];
        private static byte[] str_proarec = new byte[32];
        private static byte[] str_prorec_pass_err = new byte[32];
        /// <summary>
        /// Assembled device dump: block n occupies bytes n*sizeblock to n*sizeblock+sizeblock-1.
        /// </summary>
        public static byte[] bufgDump = new byte[1048576];
        /// <summary>
        /// Assembled event log, laid out like bufgDump with one block per 16 events.
        /// </summary>
        public static byte[] dumpEv = new byte[1048576];

        /// <summary>
        /// Pending request. The value "byte" marks that bufsend/lensend hold a binary request; any
        /// other non-null value is sent as text.
        /// </summary>
        private static string messageSend;
        /// <summary>
        /// Last endpoint used. CheckDisconnect compares it with the current settings and drops the
        /// connection when the server or port changes.
        /// </summary>
        private static string oldServ = "";
        private static string oldPort = "";

        /// <summary>
        /// rcnt1 is the byte count in rbuf1 and rcnt2 the byte count in rbuf2. Both are reset by
        /// SetGcmd, and rcnt1 also by Gclear.
        /// </summary>
        private static int rcnt1, rcnt2;
        private static int sizeBuf;  //длина буфера приема
        /// <summary>
        /// Payload bytes per block; most operations set it to 256 before sending.
        /// </summary>
        public static int sizeblock;

        /// <summary>
        /// Number of blocks expected. Grec rejects block numbers at or above it, and only block
        /// maxblock-1 completes a block read.
        /// </summary>
        public static int maxblock;
        /// <summary>
        /// Minimum bytes that must be collected before a stream chunk is accepted. Init and
        /// FormBufNumObj both set it to 270.
        /// </summary>
        public static int sizeReadOne;
        /// <summary>
        /// Total bytes expected from a stream read, used for the Ok test and the progress bar. For
        /// example, 270 per block times 120 blocks gives 32400.
        /// </summary>
        public static int sizeStream;
        /// <summary>
        /// number_of_events comes from the ReadEvent0 reply. number_of_block_events is that count
        /// divided by 16, rounded up.
        /// </summary>
        public static int number_of_events;
        public static int number_of_block_events;

        /// <summary>
        /// Chunk threshold and total expected size for the streamed event read, set in
        /// ReadEventsAll.
        /// </summary>
        public static int sizeReadEventOne;
        public static int sizeEventsStream;


        /// <summary>
        /// blockRec is the block number found in a reply and blockCmd the one requested. A reply
        /// whose numbers differ is discarded.
        /// </summary>
        private static int blockRec;
        private static int blockCmd;
        /// <summary>
        /// Length of the binary request in bufsend.
        /// </summary>
        private static int lensend;


        /// <summary>
        /// Text of the last non-OK device reply, as shown to listeners.
        /// </summary>
        private static string str_ans;
        /// <summary>
        /// Device name taken from the last successful ReqAndStatus.
        /// </summary>
        public static string NameDevice = "1";
        public static string StringError = "e";

        /// <summary>
        /// Final outcome of the current exchange. It stays Null while waiting, and Grec ignores
        /// further input once it is set.
        /// </summary>
        private static GprsAns ansok;
        /// <summary>
        /// Progress flag: set to 1 when one block, stream chunk or object list has arrived. Callers
        /// clear it to wait for the next one.
        /// </summary>
        private static int ansok1;
        /// <summary>
        /// Set to 1 as soon as the server itself answers ("ok", "error", "err1" or a password
        /// error). Callers read 0 as "server did not answer".
        /// </summary>
        private static int ansServer;

        /// <summary>
        /// Selects the parsing branch in Grec. While it is Null, Socket_ReadEvent drops all
        /// incoming bytes.
        /// </summary>
        private static Gcmd gcmd;

        /// <summary>
        /// Running total of bytes received during block reads, used only in the sb trace.
        /// </summary>
        private static int lenBig;

        /// <summary>
        /// Guards only CancelSignal. All other shared fields are read and written without it.
        /// </summary>
        private static System.Threading.Mutex mutexObj = new System.Threading.Mutex();
        private static bool CancelSignal;

        /// <summary>
        /// crc1 is computed over the stored block and crc2 read from the reply's last two bytes.
        /// </summary>
        private static UInt16 crc1;
        private static UInt16 crc2;
        private static string serv;
        private static string port;

        /// <summary>
        /// Parses rbuf1 each time new bytes arrive. First it checks for server-level prefixes at
        /// offset 0, then it requires the device prefix and branches on gcmd. A branch that needs
        /// more bytes simply returns, so the next call sees a longer buffer. A branch that finds a
        /// reply from another object calls Gclear to drop it.
        /// </summary>
        private static void Grec()
        {
            // Once an outcome is recorded, later bytes are ignored until the next SetGcmd resets
            // ansok to Null.
            if (ansok != GprsAns.Null) return;

            // A server "ok" only confirms delivery: it marks ansServer and clears rbuf1 so the
            // device reply that follows is parsed from offset 0.
            if(bcmp(rbuf1,0,str_ok,2))
            {
                ansServer = 1;
                Gclear();
                return;
            }
            else if(bcmp(rbuf1,0,str_er,5)) { ansServer = 1; ansok = GprsAns.NotDevice; Gclear(); return; }
            else if(bcmp(rbuf1,0,str_er1,4)) { ansServer = 1; ansok = GprsAns.PasswordError; Gclear(); return; }
            else if(bcmp(rbuf1, 0, str_prorec_pass_err, 15)) { ansServer = 1; ansok = GprsAns.PasswordError; Gclear(); return; }

            // Nothing below can be matched in fewer than four bytes.
            if (rcnt1 < 4) return;
            int off;
            if (gcmd == Gcmd.Read)
            {
                // Payload offset: the three "ans" bytes, the object bytes and one more separator
                // byte. For object "1234", off = 4 + 4 = 8.
                off = 4 + lenNobj;
                if (CmpObj(rbuf1, rcnt1))
                {
                    if (bcmp(rbuf1, off, str_OK, 2))
                    {
                        // A complete block reply after off is "OK" (2), block number (2),
                        // sizeblock data bytes and a 2-byte CRC. With off 8 and sizeblock 256 this
                        // needs 270 bytes.
                        if (rcnt1 >= sizeblock + 6 + off)
                        {
                            // Block number is big-endian: bytes 0x00 0x05 give block 5.
                            blockRec = (rbuf1[off + 2] << 8) + rbuf1[off + 3];
                            // A reply for a different block is dropped without setting an outcome,
                            // so the caller's wait runs out and it resends the request.
                            if (blockRec != blockCmd)
                            {
                                sb.Append("\r\nnot block: "); sb.Append(blockRec); Gclear(); return;
                            }

                            if (blockRec >= maxblock)
                            {
                                ansok = GprsAns.BlockError;
                                sb.Append("\r\nERR block: "); sb.Append(blockRec);
                                if (ReadEvent != null)
                                    ReadEvent("ERR block:" + blockRec.ToString());
                                Gclear();
                                return;
                            }
                            // The data is copied into bufgDump before the CRC is checked, so a
                            // corrupt block still overwrites that slot.
                            for (int j = 0; j < sizeblock; j++)
                                bufgDump[blockRec * sizeblock + j] = rbuf1[j + off + 4];
                            // The CRC covers the copy in bufgDump, not rbuf1. The received CRC is
                            // read high byte first.
                            crc1 = str.GetCrc16(bufgDump, blockRec * sizeblock, sizeblock);
                            crc2 = (ushort)((rbuf1[sizeblock + off + 4] << 8) + rbuf1[sizeblock + off + 5]);
                            if (crc1 != crc2)
                            {
                                sb.Append("\r\nsum: "); sb.Append(crc1.ToString()); sb.Append(','); sb.Append(crc2.ToString());
                                if (ReadEvent != null) ReadEvent("sum:" + crc1.ToString() + "," + crc2.ToString());
                                ansok = GprsAns.SumError;
                            }
                            Gclear();
                            // Only the last block finishes the read with Ok. Earlier blocks just
                            // raise ansOK1, which ReadOne treats as success for that block.
                            if (blockRec == maxblock - 1 && ansok != GprsAns.SumError) ansok = GprsAns.Ok;
                            ansok1 = 1;

                            sb.Append("\r\nblock:"); sb.Append(blockRec); sb.Append(" read");
                            if (ReadEvent != null) ReadEvent("block " + blockRec.ToString() + " read");
                            return;
                        }
                    }
                    else
                    {
                        // Any non-"OK" payload is taken as a text reason ("armed", "slave",
                        // "service" and so on). It is copied to rbuf2 so the caller can compare
                        // it, and rbuf1 is kept.
                        str_ans = Encoding.Default.GetString(rbuf1, off, rcnt1 - off);
                        rcnt2 = rcnt1 - off;
                        for (int i = 0; i < rcnt2; i++)
                            rbuf2[i] = rbuf1[i + off];
                        sb.Append("\r\nerr:"); sb.Append(str_ans);
                        if (ReadEvent != null) ReadEvent(str_ans);
                        ansok = GprsAns.Armed;
                        return;
                    }
                }
                else 
                {
                    // A reply that does not start with this object's prefix is discarded.
                    Gclear();
                    return;
                }
            }
            else if (gcmd == Gcmd.Write)
            {
                off = 4 + lenNobj;                
                if (CmpObj(rbuf1, rcnt1))
                {
                    // For writes, "OK" ends the exchange at once. The payload is still copied to
                    // rbuf2.
                    if (bcmp(rbuf1, off, str_OK, 2))
                    {
                        if (ReadEvent != null) ReadEvent("OK");
                        sb.Append("\r\nans=1");
                        ansok = GprsAns.Ok;
                        rcnt2 = rcnt1 - off;
                        for (int i = 0; i < rcnt2; i++) rbuf2[i] = rbuf1[i + off];
                        return;
                    }
                    else
                    {
                        str_ans = Encoding.Default.GetString(rbuf1, off, rcnt1 - off);
                        rcnt2 = rcnt1 - off;
                        for (int i = 0; i < rcnt2; i++)
                            rbuf2[i] = rbuf1[i + off];
                        sb.Append("\r\nerr:"); sb.Append(str_ans);
                        if (ReadEvent != null) ReadEvent(str_ans);
                        ansok = GprsAns.Armed;
                        return;
                    }
                }
                else
                {
                    Gclear();
                    return;
                }
            }
            else if (gcmd == Gcmd.ReadStream)
            {
                // Stream replies arrive in chunks. Each chunk must start with the object prefix
                // and reach sizeReadOne bytes before it is accepted.
                if (CmpObj(rbuf1, rcnt1))
                {
                    if (rcnt1 < sizeReadOne) return;
                    ansok1 = 1;

                    // The whole chunk, prefix included, is appended to rbuf2 for the dump parser.
                    // Bytes past the end of rbuf2 are dropped.
                    for (int i = 0; i < rcnt1; i++)
                    {
                        if (rcnt2 < rbuf2.Length)
                            rbuf2[rcnt2++] = rbuf1[i];
                    }
                    // Only the count is reset, so the next chunk overwrites rbuf1 from offset 0.
                    rcnt1 = 0;

                    if (rcnt2>=sizeStream) ansok = GprsAns.Ok;

                    // Progress percentage; for example rcnt2 = 16200 of sizeStream = 32400 gives
                    // 50.
                    int k = rcnt2*100/sizeStream ;
                    if (BarEvent != null) BarEvent(k);
                    Tracex.x("read k: {0}",k);


                        return;
                }
                else
                {
                    Gclear();
                    return;
                }
            }
            else if (gcmd == Gcmd.GetObj)
            {
                // The object list is copied raw, with no prefix check. Only ansok1 is set and
                // Getobj does not poll it; Getobj reads rbuf2 once its wait ends.
                rcnt2 = rcnt1;
                for (int i = 0; i < rcnt1; i++)
                    rbuf2[i] = rbuf1[i];
                ansok1 = 1;
                return;
            }
            else if (gcmd == Gcmd.Status)
            {
                Tracex.Rec(rbuf1, rcnt1);
                off = 4 + lenNobj;
                if (CmpObj(rbuf1, rcnt1))
                {
                    // The decimal length before the first comma is parsed once per exchange;
                    // SetGcmd resets len_status to 0.
                    if (len_status == 0)
                    {
                        lenLen = 0;
                        len_status = GetLenStat(rbuf1, off, rcnt1, ref lenLen);
                    }
                    if (len_status != 0)
                    {
                        // The reply is complete when rcnt1 covers off, the length digits, the
                        // comma and len_status bytes. Example: off 8, "12," gives z = 12 + 8 + 2 +
                        // 1 = 23.
                        int z = len_status + off + lenLen + 1;
                        if (rcnt1 >= z)
                        {
                            // rbuf2 receives everything from the length digits on, so callers skip
                            // up to the first comma.
                            rcnt2 = len_status + lenLen + 1;
                            for (int i = 0; i < rcnt2; i++)
                                rbuf2[i] = rbuf1[i + off];
                            Tracex.X(string.Format("len_status={0} lenLen={1}, {2}, {3}, of={4}",
                                        len_status, lenLen, z, len_status + lenLen + 1, off));

                            ansok = GprsAns.Ok;
                            return;
                        }
                    }
                    else if (bcmp(rbuf1, off, str_slave, 5))
                    {
                        sb.Append("\r\nrec slave, ansok=slave ");
                        ansok = GprsAns.Slave;
                        return;
                    }
                }
                else
                {
                    Gclear();
                    return;
                }

            }
            else if (gcmd == Gcmd.Command)
            {
                // For commands, "OK" means success. Any other payload is kept as text, and a reply
                // starting with "sla" is reported as Slave, not Armed.
                Tracex.Rec(rbuf1, rcnt1);
                off = 4 + lenNobj;
                if (CmpObj(rbuf1, rcnt1))
                {
                    if (bcmp(rbuf1, off, str_OK, 2))
                    {
                        ansok = GprsAns.Ok;
                        return;
                    }
                    else
                    {
                        str_ans = Encoding.Default.GetString(rbuf1, off, rcnt1 - off);
                        rcnt2 = rcnt1 - off;
                        for (int i = 0; i < rcnt2; i++) rbuf2[i] = rbuf1[i + off];
                        sb.Append("\r\nerr:"); sb.Append(str_ans);
                        if (ReadEvent != null) ReadEvent(str_ans);
                        if (bcmp(rbuf2, 0, str_slave, 3)) { ansok = GprsAns.Slave; return; }
                        ansok = GprsAns.Armed;
                        return;
                    }
                }
                else
                {
                    Gclear();
                    return;
                }
            }
            else if (gcmd == Gcmd.ReadEvent0)
            {
                off = 4 + lenNobj;
                if (CmpObj(rbuf1, rcnt1))
                {
                    // Compares only the first 8 bytes of the "eventstart" pattern.
                    if (bcmp(rbuf1, off, str_evstart, 8))
                    {
                        // Skips the 10-character marker and one separator, then parses the event
                        // count from the rest of the buffer.
                        int zz = off + 11;
                        number_of_events = str.StrToInt(rbuf1, zz, rcnt1-zz);
                        Gclear();
                        ansok = GprsAns.Ok;
                        ansok1 = 1;
                        sb.Append("\r\nnumber of events:"); sb.Append(number_of_events); sb.Append(" ");
                        if (ReadEvent != null) ReadEvent("number of events: " + number_of_events.ToString());
                        return;
                    }
                    else
                    {
                        // A reply starting with "ev" but not with the start marker is discarded,
                        // and the code keeps waiting for the count.
                        if (bcmp(rbuf1, off, str_ev, 2))
                        {
                            Gclear();
                            return;
                        }
                        str_ans = Encoding.Default.GetString(rbuf1, off, rcnt1 - off);
                        rcnt2 = rcnt1 - off;
                        for (int i = 0; i < rcnt2; i++)
                            rbuf2[i] = rbuf1[i + off];
                        sb.Append("\r\nerr:"); sb.Append(str_ans);
                        // The full text goes to sb; listeners get at most 30 characters.
                        if (str_ans.Length > 30) str_ans = str_ans.Substring(0, 30);
                        if (ReadEvent != null) ReadEvent(str_ans);
                        ansok = GprsAns.Armed;
                        return;
                    }
                }
                else
                {
                    Gclear();
                    return;
                }
            }
            else if (gcmd == Gcmd.ReadEventOne)
            {
                off = 4 + lenNobj;
                if (CmpObj(rbuf1, rcnt1))
                {
                    if (bcmp(rbuf1, off, str_ev, 2))
                    {
                        // Event blocks carry no CRC: "ev" (2), block number (2) and sizeblock data
                        // bytes. With off 8 that is 268 bytes.
                        if (rcnt1 >= sizeblock + 4 + off)
                        {
                            blockRec = (rbuf1[off + 2] << 8) + rbuf1[off + 3];
                            if (blockRec != blockCmd)
                            {
                                sb.Append("\r\nnot block: "); sb.Append(blockRec); Gclear(); return;
                            }

                            // The upper limit is number_of_block_events, not maxblock. Block
                            // number_of_block_events-1 completes the read.
                            if (blockRec >= number_of_block_events)
                            {
                                ansok = GprsAns.BlockError;
                                sb.Append("\r\nERR block: "); sb.Append(blockRec);
                                if (ReadEvent != null)
                                    ReadEvent("ERR block:" + blockRec.ToString());
                                Gclear();
                                return;
                            }
                            for (int j = 0; j < sizeblock; j++)
                                dumpEv[blockRec * sizeblock + j] = rbuf1[j + off + 4];
                            Gclear();
                            if (blockRec == number_of_block_events-1) ansok = GprsAns.Ok;
                            ansok1 = 1;

                            sb.Append("\r\nblock:"); sb.Append(blockRec); sb.Append(" read");
                            if (ReadEvent != null) ReadEvent("block " + blockRec.ToString() + " read");
                            return;
                        }
                    }
                    else
                    {
                        str_ans = Encoding.Default.GetString(rbuf1, off, rcnt1 - off);
                        rcnt2 = rcnt1 - off;
                        for (int i = 0; i < rcnt2; i++)
                            rbuf2[i] = rbuf1[i + off];
                        sb.Append("\r\nerr:"); sb.Append(str_ans);
                        if (ReadEvent != null) ReadEvent(str_ans);
                        ansok = GprsAns.Armed;
                        return;
                    }
                }
                else
                {
                    Gclear();
                    return;
                }
            }
            else if (gcmd == Gcmd.ReadEventsStream)
            {
                // Same chunk handling as ReadStream, using the event sizes set by ReadEventsAll.
                if (CmpObj(rbuf1, rcnt1))
                {
                    if (rcnt1 < sizeReadEventOne) return;
                    ansok1 = 1;

                    for (int i = 0; i < rcnt1; i++)
                    {
                        if (rcnt2 < rbuf2.Length)
                            rbuf2[rcnt2++] = rbuf1[i];
                    }
                    rcnt1 = 0;

                    if (rcnt2 >= sizeEventsStream) ansok = GprsAns.Ok;

                    int k = rcnt2 * 100 / sizeEventsStream;
                    if (BarEvent != null) BarEvent(k);
                    return;
                }
                else
                {
                    Gclear();
                    return;
                }
            }
            else if (gcmd == Gcmd.TmProgWait)
            {
                // Waits for the temperature-programming result. The first length field decides the
                // case.
                Tracex.Rec(rbuf1, rcnt1);
                off = 4 + lenNobj;
                if (CmpObj(rbuf1, rcnt1))
                {
                    if (len_status == 0)
                    {
                        lenLen = 0;
                        len_status = GetLenStat(rbuf1, off, rcnt1, ref lenLen);
                    }
                    // A length of exactly 5 marks the end-of-wait reply and finishes with TmEnd.
                    if (len_status == 5)
                    {
                        Tracex.X("tm end timeout");
                        ansok = GprsAns.TmEnd;
                        return;
                    }
                    // Lengths 1 to 4 fall through and keep waiting. Longer ones are complete once
                    // z bytes are in, as in the Status branch.
                    if (len_status > 5)
                    {
                        int z = len_status + off + lenLen + 1;
                        if (rcnt1 >= z)
                        {
                            rcnt2 = len_status + lenLen + 1;
                            for (int i = 0; i < rcnt2; i++)
                                rbuf2[i] = rbuf1[i + off];
                            Tracex.X(string.Format("len_status={0} lenLen={1}, {2}, {3}, of={4}",
                                        len_status, lenLen, z, len_status + lenLen + 1, off));

                            ansok = GprsAns.Ok;
                            return;
                        }
                    }
                }
                else
                {
                    Gclear();
                    return;
                }
            }
            else if (gcmd == Gcmd.Reg)
            {
                // Registration replies are copied raw and accepted on every call. Since ansok
                // becomes Ok, later chunks of the same reply are ignored.
                rcnt2 = rcnt1;
                for(int i=0;i<rcnt1;i++)
                    rbuf2[i] = rbuf1[i];
                ansok = GprsAns.Ok;
            }
        }

        /// <summary>
        /// Notifications for the UI: ReadEvent carries reply text, SendEvent progress messages,
        /// BarEvent a percentage, CapEvent a caption, and TmEvent a temperature or error with a
        /// success flag.
        /// </summary>
        public static event ReadEventHandler ReadEvent;
        public static event SendEventHandler SendEvent;
        public static event BarEventHandler BarEvent;
        public static event CapEventHandler CapEvent;
        public static event TmEventHandler TmEvent;

        public delegate void ReadEventHandler(string s);
        public delegate void SendEventHandler(string s);
        public delegate void BarEventHandler(int val);
        public delegate void CapEventHandler(string s);
        public delegate void TmEventHandler(string s, bool ok);


        /// <summary>
        /// Wires the socket callbacks, loads the reply patterns and sets default block sizes. Each
        /// call attaches the handlers again, so it must run once before the first operation.
        /// </summary>
        public static void Init()
        {
            socket.ReadEvent += new AsyncSocket.ReadEventHandler(Socket_ReadEvent);
            socket.SendEvent += new AsyncSocket.SendEventHandler(Socket_SendEvent);
            socket.ErrorEvent += new AsyncSocket.ErrorEventHandler(Socket_ErrorEvent);
            socket.ConnectEvent += new AsyncSocket.ConnectEventHandler(Socket_ConnectEvent);
            for (int i = 0; i < 32; i++)
            {
                str_ok[i] = 0;
            }
            for (int i = 0; i < 32; i++)
            {
                str_OK[i] = 0;
            }
            for (int i = 0; i < 32; i++)
            {
                str_er[i] = 0;
            }
            for (int i = 0; i < 32; i++)
            {
                str_dev[i] = 0;
            }
            for (int i = 0; i < 32; i++)
            {
                str_evstart[i] = 0;
            }
            for (int i = 0; i < 32; i++)
            {
                str_ev[i] = 0;
            }
            // Patterns are built after zeroing so that comparisons over the fixed lengths used in
            // Grec see zeros beyond the text.
            Str.StrToByte(ref str_ok, "ok");
            Str.StrToByte(ref str_OK, "OK");
            Str.StrToByte(ref str_er, "error");
            Str.StrToByte(ref str_er1, "err1");
            Str.StrToByte(ref str_slave, "slave");
            Str.StrToByte(ref str_dev, "device");
            Str.StrToByte(ref str_evstart, "eventstart");
            Str.StrToByte(ref str_ev, "ev");
            // This pattern is replaced by a new array rather than filled in place.
            str_proarec = Str.StrToByte("proarec");
            Str.StrToByte(ref str_prorec_pass_err, "prorec,passerr");
            // Defaults: 120 blocks of 256 bytes, and a receive cap of 65536 bytes for rbuf1.
            maxblock = 120;
            sizeblock = 256;
            sizeBuf = 65536;
            sizeReadOne = 270;
            ReplyReqStatus = "";
        }

        /// <summary>
        /// Raised by the UI to stop the polling loops. Every operation clears it at the start, so a
        /// cancel only affects the operation in progress.
        /// </summary>
        public static void SetCancelSignal(bool en)
        {
            mutexObj.WaitOne();
            CancelSignal = en;
            mutexObj.ReleaseMutex();
        }
        public static bool IsCancelSignal()
        {
            bool ret = false;
            mutexObj.WaitOne();
            if (CancelSignal) ret = true;
            mutexObj.ReleaseMutex();
            return ret;
        }

        /// <summary>
        /// Starts receiving, then sends the pending request. Send transmits directly only when
        /// socket.Connect returns true; otherwise the message left in messageSend/bufsend goes out
        /// from here when the connection event fires.
        /// </summary>
        private static void Socket_ConnectEvent(string s)
        {
            sb.Append("\r\nConnectEvent:" + s);
            socket.Receive();
            if (messageSend == "byte")
            {
                socket.Send(bufsend, lensend);
            }
            else if (messageSend != null) socket.Send(messageSend);
        }
        /// <summary>
        /// Records the error and reports "Rec End" but sets no outcome, so the waiting loop runs on
        /// to its timeout.
        /// </summary>
        private static void Socket_ErrorEvent(string s)
        {
            sb.Append("\r\nErrorEvent: " + s);
            if (SendEvent != null) SendEvent("\r\nRec End");
        }
        private static void Socket_SendEvent(string s)
        {
            sb.Append("\r\nSendEvent: ");
            sb.Append(s);
        }
        /// <summary>
        /// Appends received bytes to rbuf1 and reparses. Bytes are dropped when no command is
        /// active or once rcnt1 reaches sizeBuf.
        /// </summary>
        private static void Socket_ReadEvent(byte[] b, int len)
        {
            if (len == 0) return;
            if (gcmd == Gcmd.Null)
            {
                return;
            }
            for (int i = 0; i < len; i++)
            {
                if (rcnt1 < sizeBuf)
                    rbuf1[rcnt1++] = b[i];
            }
            Grec();
            // For block reads only the running byte total is traced. Other replies log their first
            // 32 bytes as text.
            if (gcmd != Gcmd.Read && gcmd != Gcmd.ReadStream)
            {
                string s;
                s = Encoding.Default.GetString(b, 0, len < 32 ? len : 32);
                sb.Append("\r\nReadEvent:"); sb.Append(s);
            }
            else
            {
                lenBig += len;
                sb.Append("\r\nReadEvent:len="); sb.Append(lenBig);
            }
        }


        /// <summary>
        /// Builds the reply prefixes from the object number. A null number becomes "1111", and only
        /// its first four bytes are used. Example: "56" gives bnumObj "ans56" and lenNobj 2, with
        /// bnumObj2 "ans56:OK\0".
        /// </summary>
        private static void FormBufNumObj(string nobj)
        {
            int i;
            int j = 0;
            byte[] b = new byte[8];

            if (nobj == null) nobj = "1111";
            lenNobj = Encoding.Default.GetByteCount(nobj);
            b = Encoding.Default.GetBytes(nobj);
            bnumObj2[j++] = (byte)'a';
            bnumObj2[j++] = (byte)'n';
            bnumObj2[j++] = (byte)'s';
            if (lenNobj > 4) lenNobj = 4;
            for (i = 0; i < lenNobj; i++)
            {
                bnumObj2[j++] = b[i];
            }
            // bnumObj is copied before the ":OK" suffix is added, so it holds only "ans" and the
            // object bytes.
            for (i = 0; i < j; i++) bnumObj[i] = bnumObj2[i];
            bnumObj2[j++] = (byte)':';
            bnumObj2[j++] = (byte)'O';
            bnumObj2[j++] = (byte)'K';
            bnumObj2[j++] = (byte)'\0';
            sizeReadOne = 270;
        }
        /// <summary>
        /// True when the buffer holds at least 8 bytes and starts with "ans" plus the object bytes.
        /// The 8-byte minimum holds whatever the object length.
        /// </summary>
        public static bool CmpObj(byte[] b, int len)
        {
            if (len < 8) return false;
            for (int i = 0; i < 3 + lenNobj; i++)
                if (b[i] != bnumObj[i]) return false;
            return true;
       }
       /// <summary>
       /// Same prefix test at an offset. It ignores len, so the caller must make sure the bytes
       /// exist.
       /// </summary>
       public static bool CmpObj(byte[] b, int offset, int len)
       {
            for (int i = 0; i < 3 + lenNobj; i++)
                if (b[offset+i] != bnumObj[i]) return false;
            return true;
        }
        /// <summary>
        /// Checks the longer "ans&lt;obj&gt;:OK" prefix, with an 11-byte minimum.
        /// </summary>
        private static bool CmpObj_2(byte[] b, int len)
        {
            if (len < 11) return false;
            for (int i = 0; i < 6 + lenNobj; i++)
                if (b[i] != bnumObj2[i]) return false;
            return true;
        }
        /// <summary>
        /// Byte-wise compare of len bytes of b1 at off1 with the start of b2. The caller must make
        /// sure b1 holds off1 + len bytes.
        /// </summary>
        private static bool bcmp(byte[] b1, int off1, byte[] b2, int len)
        {
            for (int i = 0; i < len; i++)
            {
                if (b1[i + off1] != b2[i]) return false;
            }
            return true;
        }
        public static int numBlockShort;
        /// <summary>
        /// Reads a 1–3 digit decimal length ending in a comma at b[off]. Example: "123,..." stops
        /// at i = 3, giving 123 and lenLen 3. With no comma in positions 1 to 3, i ends at 4, val
        /// stays 0 and lenLen is 4. It returns 0 when fewer than 4 bytes follow off or the value
        /// exceeds 1000.
        /// </summary>
        private static int GetLenStat(byte[] b, int off, int len, ref int lenLen)
        {
            int val = 0;
            if (len - off < 4) return 0;
            int i = 1;
            for (; i < 4; i++) if (b[i + off] == ',') break;
            if (i == 1) val = b[off] - '0';
            else if (i == 2) val = (b[off] - '0') * 10 + b[off + 1] - '0';
            else if (i == 3) val = (b[off] - '0') * 100 + (b[off + 1] - '0') * 10 + b[off + 2] - '0';
            lenLen = i;
            if (val > 1000) return 0;
            return val;
        }

        /// <summary>
        /// Sends text. messageSend is set first so that Socket_ConnectEvent can send it if the
        /// connection is still being opened.
        /// </summary>
        private static void Send(string serv, string port, string mes, bool discon)
        {
            Tracex.x("send to {0}:{1} message {2} ", serv, port, mes);
            messageSend = mes;
            if (socket.Connect(serv, Convert.ToInt32(port), discon))
                socket.Send(messageSend);
        }
        /// <summary>
        /// Sends binary data. The bytes are copied to bufsend and messageSend is set to "byte" so
        /// the connect handler resends the same buffer.
        /// </summary>
        private static void Send(string serv, string port, byte[] buf, int len, bool discon)
        {
            messageSend = "byte";
            for (int i = 0; i < len; i++) bufsend[i] = buf[i];
            lensend = len;
            if (socket.Connect(serv, Convert.ToInt32(port), discon))
                socket.Send(bufsend, lensend);
        }
        /// <summary>
        /// Converts the text with Str.StrToByte into a 1024-byte buffer and sends it as binary.
        /// Retries in CmdAndAns use this path.
        /// </summary>
        private static void SendBytes(string serv, string port, string mes, bool discon)
        {
            messageSend = "byte";
            byte[] b = new byte[1024];
            int l = Str.StrToByte(ref b, mes);

            for (int i = 0; i < l; i++) bufsend[i] = b[i];
            lensend = l;
            if (socket.Connect(serv, Convert.ToInt32(port), discon))
                socket.Send(bufsend, lensend);
        }

        /// <summary>
        /// Zeroes the first 1024 bytes and resets the count. Later bytes keep old data, but parsing
        /// reads only up to rcnt1.
        /// </summary>
        private static void Gclear()
        {
            for (int i = 0; i < 1024; i++) rbuf1[i] = 0;
            rcnt1 = 0;
        }
        /// <summary>
        /// Resets all reply state for a new exchange. It must run before each send: a stale ansok
        /// or ansok1 would end the next wait at once.
        /// </summary>
        private static void SetGcmd(Gcmd cmd)
        {
            Gclear();
            gcmd = cmd;
            ansok = GprsAns.Null;
            ansok1 = 0;
            rcnt2 = 0;
            ansServer = 0;
            len_status = 0;
        }
        
        /// <summary>
        /// Deletes the dump files and empties the traces. Deleting a missing file does not throw.
        /// </summary>
        public static void LogClear()
        {
            System.IO.FileInfo fi = new System.IO.FileInfo(fileDump);
            fi.Delete();
            System.IO.FileInfo fi1 = new System.IO.FileInfo(fileFull);
            fi1.Delete();
            sb.Length = 0;
            sb1.Length = 0;
            lenBig = 0;
        }
        #region WriteLog
        /// <summary>
        /// Copies the traces into the public sb2 and writes sb.log only in DebugTemplateMode. Any
        /// exception is swallowed.
        /// </summary>
        public static void WriteSb()
        {
            try
            {
                sb2.Length = 0;
                sb2.Append(sb);
                sb2.Append(sb1);
            }
            catch { }
            if (Program.DebugTemplateMode)
            {
                try
                {
                    using (System.IO.StreamWriter sw = new System.IO.StreamWriter("sb.log"))
                    {
                        sw.Write(sb2.ToString());
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// rec is cleared only after the file is written. If the write fails, the exception is
        /// swallowed and rec is kept.
        /// </summary>
        private static void WriteRb()
        {
            try
            {
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter("rec.log"))
                {
                    sw.Write(rec.ToString());
                }
                rec.Length = 0;
            }
            catch { }
        }
        /// <summary>
        /// Writes maxblock*sizeblock bytes, so it reflects the block count set by the last read.
        /// </summary>
        private static void WriteDumpToFile()
        {
            try
            {
                using (System.IO.FileStream sw = new System.IO.FileStream(fileDump,System.IO.FileMode.Create,System.IO.FileAccess.Write,System.IO.FileShare.Read))
                {
                    for (int i = 0; i < maxblock * sizeblock; i++) sw.WriteByte(bufgDump[i]);
                }
            }
            catch { }
        }
        /// <summary>
        /// Writes the raw stream payload (rcnt2 bytes of rbuf2) that the dump parser receives.
        /// </summary>
        private static void WriteToFileRbuf()
        {
            try
            {
                using (System.IO.FileStream sw = new System.IO.FileStream(fileFull, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read))
                {
                    for (int i = 0; i < rcnt2; i++) sw.WriteByte(rbuf2[i]);
                }
            }
            catch { }
        }
        /// <summary>
        /// Uses maxblock, which ReadEventsAll sets to the number of event blocks before calling
        /// this.
        /// </summary>
        private static void WriteDumpEvToFile()
        {
            try
            {
                using (System.IO.FileStream sw = new System.IO.FileStream(fileDumpEv, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read))
                {
                    for (int i = 0; i < maxblock * sizeblock; i++) sw.WriteByte(dumpEv[i]);
                }
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// Errors from the socket are ignored.
        /// </summary>
        public static void Disconnect()
        {
            try { socket.Disconnect(); }
            catch { }
        }

        // Считывание
        public static string Read0()
        {
            // Reads block 0 only: maxblock 1 makes block 0 the last block, so a good CRC ends with
            // Ok. Up to 4 attempts, each waiting up to 100 × 200 ms = 20 s. The first attempt
            // sends the request as text, later ones as binary.
            CheckDisconnect();

            byte[] bufPro = new byte[1024];
            int sizePro;
            string reply = "a9";
            sizeblock = 256;
            maxblock = 1;
            blockCmd = 0;

            SetCancelSignal(false);

            sizePro = DevCmd.ReadPro0(DevManager.numObj, 0, ref bufPro);
            string spro = Str.ByteToStr(bufPro, sizePro);

            if (CapEvent != null) CapEvent(Lang.Warn7013[Lang.lang]);
            if (BarEvent != null) BarEvent(0);

            sb.Append("\r\nRead0");
            sb1.Append("\r\nsb2 Read0");

            int k;
            for (k = 0; k < 4; k++)
            {
                if (SendEvent != null) SendEvent(Lang.Warn7005[Lang.lang]);
                SetGcmd(Gcmd.Read);
                if (k == 0) Send(serv, port, spro, false);
                else Send(serv, port, bufPro, sizePro, false);

                for (int i = 0; i < 100; i++)
                {
                    Thread.Sleep(200);
                    // The wait ends on any outcome, a block arrival or a cancel.
                    if (ansok != 0 || IsCancelSignal() || ansok1 != 0) break;
                }
                if (IsCancelSignal()) { sb1.Append("\r\nCanceled"); break; }
                else if (ansok != 0 && ansok != GprsAns.NotDevice)
                {
                    sb1.Append("\r\nans "); sb1.Append(ansok.ToString()); break;
                }
                else if (ansok1 != 0)
                {
                    sb1.Append("\r\n+"); break;
                }
            }
            // "a0" means cancelled, "a9" an unclassified failure. ansServer 0 means the server
            // never answered.
            if (IsCancelSignal()) reply = "a0";
            else if (ansServer == 0) reply = Lang.Warn7007[Lang.lang];
            else if (ansok == GprsAns.Ok) reply = "OK";
            else if (ansok == GprsAns.PasswordError) reply = Lang.Warn7023[Lang.lang];
            else if (ansok == GprsAns.NotDevice) reply = Lang.Warn7008[Lang.lang];
            else if (ansok == GprsAns.Armed)
            {
                reply = Encoding.Default.GetString(rbuf2, 0, rcnt2);
                if (reply == "armed") reply = Lang.Warn7009[Lang.lang];
                else if (reply == "slave") reply = Lang.Warn7027[Lang.lang];
                else if (reply == "service") { reply = Lang.Warn7010[Lang.lang]; DataManager.progResult = ProgResult.ServiceCode; }
            }
            else if (ansok == GprsAns.SumError) reply = Lang.Warn7014[Lang.lang];
            else
                reply = "a9";
            sb1.Append("\r\nread0 reply="); sb1.Append(reply);
            return reply;
        }

        /// <summary>
        /// Same exchange as Read0, except the request form depends on dumpShort and each outcome
        /// also sets DataManager.progResult.
        /// </summary>
        public static string ReadWithCode(bool dumpShort, int sz)
        {
            CheckDisconnect();

            byte[] bufPro = new byte[1024];
            int sizePro=0;
            string reply = "a9";
            sizeblock = 256;
            maxblock = 1;
            blockCmd = 0;

            SetCancelSignal(false);

            if (dumpShort)
            {
                sizePro = DevCmd.ReadProC1(DevManager.numObj, 0, sz, ref bufPro);
            }
            else
            {
                sizePro = DevCmd.ReadProC(DevManager.numObj, 0, ref bufPro);
            }
            string spro = Str.ByteToStr(bufPro, sizePro);

            if (CapEvent != null) CapEvent(Lang.Warn7013[Lang.lang]);
            if (BarEvent != null) BarEvent(0);

            sb.Append("\r\nRead0");
            sb1.Append("\r\nsb2 Read0");

            int k;
            for (k = 0; k < 4; k++)
            {
                if (SendEvent != null) SendEvent(Lang.Warn7005[Lang.lang]);
                SetGcmd(Gcmd.Read);
                if (k == 0) Send(serv, port, spro, false);
                else Send(serv, port, bufPro, sizePro, false);

                for (int i = 0; i < 100; i++)
                {
                    Thread.Sleep(200);
                    if (ansok != 0 || IsCancelSignal() || ansok1 != 0) break;
                }
                if (IsCancelSignal()) { sb1.Append("\r\nCanceled"); break; }
                else if (ansok != 0 && ansok != GprsAns.NotDevice)
                {
                    sb1.Append("\r\nans "); sb1.Append(ansok.ToString()); break;
                }
                else if (ansok1 != 0)
                {
                    sb1.Append("\r\n+"); break;
                }
            }
            if (IsCancelSignal()) reply = "a0";
            else if (ansServer == 0)
            {
                reply = Lang.Warn7007[Lang.lang];
                DataManager.progResult = ProgResult.ServerError;
            }
            else if (ansok == GprsAns.Ok)
            {
                reply = "OK";
                DataManager.progResult = ProgResult.OK;
            }
            else if (ansok == GprsAns.PasswordError)
            {
                reply = Lang.Warn7023[Lang.lang];
                DataManager.progResult = ProgResult.ServerPass;
            }
            else if (ansok == GprsAns.NotDevice)
            {
                reply = Lang.Warn7008[Lang.lang];
                DataManager.progResult = ProgResult.GprsError;
            }
            else if (ansok == GprsAns.Armed)
            {
                reply = Encoding.Default.GetString(rbuf2, 0, rcnt2);
                if (reply == "armed")
                {
                    reply = Lang.Warn7009[Lang.lang];
                    DataManager.progResult = ProgResult.Armed;
                }
                else if (reply == "slave")
                {
                    reply = Lang.Warn7027[Lang.lang];
                    DataManager.progResult = ProgResult.Slave;
                }
                else if (reply == "service")
                {
                    reply = Lang.Warn7010[Lang.lang];
                    DataManager.progResult = ProgResult.ServiceCode;
                }
            }
            else if (ansok == GprsAns.SumError)
            {
                reply = Lang.Warn7014[Lang.lang];
                DataManager.progResult = ProgResult.SumError;
            }
            else
                reply = "a9";
            sb1.Append("\r\nread0 reply="); sb1.Append(reply);
            return reply;
        }

             
        /// <summary>
        /// Streams a dump of sz bytes in which only sizeDumpShort blocks are sent. The parser then
        /// lists the blocks that are missing. If at most half are missing, or after two stream
        /// passes, ReadOne fetches them one by one. The result is saved through Dumps.DumpSave.
        /// </summary>
        public static string Read3(int sz, int sizeDumpShort)  // If dump doesn't complete
        {
            CheckDisconnect();

            byte[] bufPro = new byte[1024];
            int sizePro;
            string reply = "a9";
            sizeblock = 256;
            // Example: sz 30720 gives 120 blocks. sizeStream is then 270 per short block.
            maxblock = sz / sizeblock;
            SetCancelSignal(false);

            sizeStream = sizeReadOne * sizeDumpShort;    // длина всего запроса
            Tracex.x("sizeStream = {0:X4} ", sizeStream);
            int cnt = 0;
            numBlockShort = sizeDumpShort;
            // Must follow the maxblock assignment, since it clears maxblock*sizeblock bytes.
            ClrBufgDump();
            if (CapEvent != null) CapEvent(Lang.Warn7015[Lang.lang]);

            sb.Append("\r\nStart read all");

            int[] block;
            int numbLock;
            while (true)
            {
                if (BarEvent != null) BarEvent(0);
                sb1.Append("\r\nsb2 Start read all");

                SetGcmd(Gcmd.ReadStream);
                sizePro = DevCmd.ReadPro2(DevManager.numObj, 0, ref bufPro);
                string spro = Str.ByteToStr(bufPro, sizePro);
                Tracex.x("read pro: {0}", spro);
                Send(serv, port, spro, false);

                int j;
                // Waits up to 40 × 200 ms = 8 s for each chunk. If nothing arrives in that time,
                // the stream is taken as finished and marked Ok, so parsing then decides what is
                // missing.
                for (j = 0; j < numBlockShort; j++)
                {
                    int i;
                    for (i = 0; i < 40; i++)
                    {
                        Thread.Sleep(200); if (ansok != 0 || IsCancelSignal() || ansok1 != 0) break;
                    }
                    if (ansok1 == 0)
                    {
                        sb1.Append("\r\nexit read all");
                        ansok = GprsAns.Ok;
                        break;
                    }
                    ansok1 = 0;
                    if (IsCancelSignal()) { sb1.Append("\r\nCanceled"); break; }
                    else if (ansok != 0) { sb1.Append("\r\nans "); sb1.Append(ansok.ToString()); break; }
                }
                Tracex.x("read ans: {0}, j={1}",ansok, j);

                sb1.Append("\r\nj="); sb1.Append(j);

                // cnt is shared by both retry reasons: one unclassified failure allows one more
                // stream pass, and a second gives "a9".
                if (IsCancelSignal()) reply = "a0";
                else if (ansok == GprsAns.Ok) reply = "OK";
                else if (ansok == GprsAns.PasswordError) reply = Lang.Warn7023[Lang.lang];
                else if (ansok == GprsAns.NotDevice) reply = Lang.Warn7008[Lang.lang];
                else if (ansok == GprsAns.Slave) reply = Lang.Warn7027[Lang.lang];
                else if (ansok != GprsAns.Ok)
                {
                    cnt++;
                    if (cnt >= 2) reply = "a9";
                    else continue;
                }

                if (Program.DebugTemplateMode) WriteToFileRbuf();

                // Any failure returns here without disconnecting or saving.
                if (reply != "OK") return reply;


                DumpParse dmp = new DumpParse();
                block = new int[numBlockShort];
                numbLock = 0;

                // The parser fills bufgDump and lists the missing block numbers in block, with
                // their count in numbLock.
                if (!dmp.FormDumpBytesShort(rbuf2, rcnt2, ref bufgDump, ref block, ref numbLock))
                {
                    sb1.Append("\r\nCan't parse dump");
                    Tracex.x("Can't parse dump");
                    reply = Lang.Warn7014[Lang.lang];
                    return reply;
                }
                else if (numbLock == 0 )
                {
                    sb1.Append("\r\nRead all ok");
                    if (SendEvent != null) SendEvent(Lang.Warn7016[Lang.lang]);
                    break;
                }
                else
                {
                    sb1.Append("\r\nAbsent: "); sb1.Append(numbLock);
                    if (SendEvent != null) SendEvent(Lang.Warn7017[Lang.lang] + numbLock.ToString());
                    // If at most half the blocks are missing (e.g. 5 of 12), they are fetched one
                    // by one. Otherwise the stream is requested again, at most twice in total.
                    if (numbLock <= numBlockShort / 2) break;
                    cnt++;
                    if (cnt >= 2)break;

                }
            }

            if (numbLock != 0) reply = ReadOne(block, numbLock);

            if (Program.DebugTemplateMode) WriteDumpToFile();

            socket.Disconnect();
            sb1.Append("\r\nreply="); sb1.Append(reply);

            // The dump is saved twice, with last arguments 0 and 1.
            Dumps.DumpSave(bufgDump,sz,0);
            Dumps.DumpSave(bufgDump,sz,1);
            Tracex.X("oooooooooooo ------------ oooooooooooooooo");
            return reply;
        }

        // Считывание
        public static string Read2(int sz)  // Если полный дамп
        {
            CheckDisconnect();

            byte[] bufPro = new byte[1024];
            int sizePro;
            string reply = "a9";
            sizeblock = 256;
            maxblock = sz / sizeblock;
            SetCancelSignal(false);

            sizeStream = sizeReadOne * maxblock;    // длина всего запроса
            int cnt = 0;
            ClrBufgDump();
            if (CapEvent != null) CapEvent(Lang.Warn7015[Lang.lang]);

            sb.Append("\r\nStart read all");

            int[] block;
            int n;
            while (true)
            {
                if (BarEvent != null) BarEvent(0);
                sb1.Append("\r\nsb2 Start read all");

                SetGcmd(Gcmd.ReadStream);
                sizePro = DevCmd.ReadPro2(DevManager.numObj, 0, ref bufPro);
                string spro = Str.ByteToStr(bufPro, sizePro);
                Tracex.x("read pro: {0}", spro);
                Send(serv, port, spro, false);

                int j;
                for (j = 0; j < maxblock; j++)
                {
                    int i;
                    for (i = 0; i < 40; i++)
                    {
                        Thread.Sleep(200); if (ansok != 0 || IsCancelSignal() || ansok1 != 0) break;
                    }
                    if (ansok1 == 0)
                    {
                        sb1.Append("\r\nexit read all");
                        ansok = GprsAns.Ok;
                        break;
                    }
                    ansok1 = 0;
                    if (IsCancelSignal()) { sb1.Append("\r\nCanceled"); break; }
                    else if (ansok != 0) { sb1.Append("\r\nans "); sb1.Append(ansok.ToString()); break; }
                }
                Tracex.x("read ans: {0}, j={1}",ansok, j);

                sb1.Append("\r\nj="); sb1.Append(j);

                if (IsCancelSignal()) reply = "a0";
                else if (ansok == GprsAns.Ok) reply = "OK";
                else if (ansok == GprsAns.PasswordError) reply = Lang.Warn7023[Lang.lang];
                else if (ansok == GprsAns.NotDevice) reply = Lang.Warn7008[Lang.lang];
                else if (ansok == GprsAns.Slave) reply = Lang.Warn7027[Lang.lang];
                else if (ansok != GprsAns.Ok)
                {
                    cnt++;
                    if (cnt >= 2) reply = "a9";
                    else continue;
                }

                if (Program.DebugTemplateMode) WriteToFileRbuf();

                if (reply != "OK") return reply;


                DumpParse dmp = new DumpParse();
                block = new int[maxblock];
                n = 0;
                if (!dmp.FormDumpBytes(rbuf2, rcnt2, ref bufgDump, ref block, ref n))
                {
                    sb1.Append("\r\nCan't parse dump");
                    Tracex.x("Can't parse dump");
                    reply = Lang.Warn7014[Lang.lang];
                    return reply;
                }
                else if (n == 0)
                {
                    sb1.Append("\r\nRead all ok");
                    if (SendEvent != null) SendEvent(Lang.Warn7016[Lang.lang]);
                    break;
                }
                else
                {
                    sb1.Append("\r\nAbsent: "); sb1.Append(n);
                    if (SendEvent != null) SendEvent(Lang.Warn7017[Lang.lang] + n.ToString());
                    // Example: with 120 blocks, up to 60 missing go to ReadOne and more than 60
                    // restart the stream.
                    if (n <= maxblock / 2) break;
                    cnt++;
                    if (cnt >= 2) break;

                }
            }

            if (n != 0) reply = ReadOne(block, n);

            if (Program.DebugTemplateMode) WriteDumpToFile();

            socket.Disconnect();
            sb1.Append("\r\nreply="); sb1.Append(reply);
            Dumps.DumpSave(bufgDump,sz,0);
            Dumps.DumpSave(bufgDump,sz,1);
            Tracex.X("oooooooooooo ------------ oooooooooooooooo");
            return reply;
        }

        // Дочитывание
        public static string ReadOne(int[] block, int blockCnt)
        {
            byte[] bufPro = new byte[1024];
            int sizePro;
            string reply = "a9";
            sizeblock = 256;
            SetCancelSignal(false);

            sb.Append("\r\naddRead "); sb1.Append("\r\nsb2 addRead ");
            for (int j = 0; j < blockCnt; j++)
            {
                ansok1 = 0;
                int cnt = 0;
                bool stop = false;

                // Progress is computed before the request: 4 blocks give 25, 50, 75 and 100.
                if (BarEvent != null) BarEvent(100 * (j + 1) / blockCnt);

                sb1.Append("\r\naddRead "); sb1.Append(block[j]);
                // Grec compares each reply's block number with blockCmd.
                blockCmd = block[j];

                while (true)
                {
                    SetGcmd(Gcmd.Read);

                    sizePro = DevCmd.ReadPro(DevManager.numObj, block[j], ref bufPro);
                    string spro = Str.ByteToStr(bufPro, sizePro);

                    Send(serv, port, spro, false);

                    for (int i = 0; i < 400; i++)
                    {
                        Thread.Sleep(100);
                        if (ansok != 0 || IsCancelSignal() || ansok1 != 0) break;
                    }
                    if (IsCancelSignal()) { sb1.Append("\r\nCanceled"); stop = true; break; }
                    else if (ansok == GprsAns.SumError || ansok == GprsAns.Armed) { sb1.Append("\r\nans-"); sb1.Append((int)ansok); stop = true; break; }
                    else if (ansok1 == 1) break;
                    else
                    {
                        sb1.Append("\r\nnot read");
                        cnt++;
                        if (cnt >= 3) { stop = true; break; }
                    }
                }
                if (stop) break;
            }

            if (IsCancelSignal()) reply = "a0";
            else if (ansServer == 0) reply = Lang.Warn7007[Lang.lang];
            else if (ansok1 != 0 && ansok != GprsAns.SumError) reply = "OK";
            else if (ansok == GprsAns.NotDevice) reply = Lang.Warn7008[Lang.lang];
            else if (ansok == GprsAns.Armed)
            {
                reply = Encoding.Default.GetString(rbuf2, 0, rcnt2);
                if (reply == "armed") reply = Lang.Warn7009[Lang.lang];
                else if (reply == "slave") reply = Lang.Warn7027[Lang.lang];
            }
            else if (ansok == GprsAns.SumError) reply = Lang.Warn7014[Lang.lang];
            else
                reply = "a9";

            sb1.Append("\r\nadd reply="); sb1.Append(reply);

            return reply;
        }

        // Запись
        public static string Write()
        {
            CheckDisconnect();

            byte[] bufPro = new byte[1024];
            int sizePro;
            // This local shadows the static sizeblock, so the static value is left unchanged.
            int sizeblock = 256;
            int n = Dumps.LenMis;
            string reply = "a9";
            SetCancelSignal(false);

            if (CapEvent != null) CapEvent(Lang.Warn7006[Lang.lang]);

            sb.Append("\r\nStart write");
            sb1.Append("\r\nsb2 Start write "); sb1.Append(n); sb1.Append(" blocks");
            // The extra iteration j == n sends the end command.
            for (int j = 0; j < n + 1; j++)
            {
                int cnt = 0;
                bool stop = false;
                int cblock;
                if (j < n)
                {
                    cblock = Dumps.BlockMis[j];
                    if (BarEvent != null) BarEvent(100 * (j + 1) / n);
                    if (SendEvent != null) SendEvent("\r\nSend " + cblock.ToString());
                }
                else
                {
                    cblock = n;
                    if (SendEvent != null) SendEvent("\r\nSend cmd end");
                }
                while (true)
                {
                    sb1.Append("\r\nSend block "); sb1.Append(j); sb1.Append(' ');
                    SetGcmd(Gcmd.Write);
                    if (j < n)
                    {
                        sb1.Append(cblock);
                        sizePro = DevCmd.WritePro(DevManager.numObj, cblock, sizeblock, Dumps.dump2, ref bufPro);
                    }
                    else
                    {
                        sb1.Append("cmd end");
                        sizePro = DevCmd.WriteProEnd(DevManager.numObj, n, Dumps.crc2, ref bufPro);
                    }
                    Send(serv, port, bufPro, sizePro, false);

                    // Each send waits up to 200 × 100 ms = 20 s. Only ansok ends the wait, since
                    // write replies never set ansok1.
                    for (int i = 0; i < 200; i++)
                    {
                        Thread.Sleep(100);
                        if (ansok != 0 || IsCancelSignal()) break;
                    }
                    if (IsCancelSignal()) { sb1.Append("\r\n canceled"); stop = true; break; }
                    else if (ansServer == 0) { sb1.Append("\r\nno ans from server"); cnt++; if (cnt >= 3) { stop = true; break; } }
                    else if (ansok == 0) { cnt++; if (cnt < 3) continue; break; }
                    else if (ansok == GprsAns.NotDevice) { cnt++; if (cnt >= 3) break; }
                    else break;
                }
                if (stop) break;
                // A block that is not confirmed with Ok ends the whole write before the next
                // block.
                if (ansok != GprsAns.Ok) { sb1.Append("\r\nans not ok "); sb1.Append((int)ansok); break; }
            }
            if (IsCancelSignal()) reply = "a0";
            else if (ansServer == 0) reply = Lang.Warn7007[Lang.lang];
            else if (ansok == GprsAns.Ok) reply = "OK";
            else if (ansok == GprsAns.NotDevice) reply = Lang.Warn7008[Lang.lang];
            else if (ansok == GprsAns.Armed)
            {
                reply = Encoding.Default.GetString(rbuf2, 0, rcnt2);
                if (reply == "armed") reply = Lang.Warn7009[Lang.lang];
                else if (reply == "service") reply = Lang.Warn7010[Lang.lang];
                else if (reply == "ersum") reply = Lang.Warn7011[Lang.lang];
                else if (reply == "ermis") reply = Lang.Warn7012[Lang.lang];
                else if (reply == "slave") reply = Lang.Warn7027[Lang.lang];
            }
            else
                reply = "a9";

            sb1.Append("\r\nreply="); sb1.Append(reply);

            socket.Disconnect();

            return reply;
        }

        // Получение списка объектов
        public static string Getobj()
        {
            CheckDisconnect();
            string reply = "";
            string[] ars = new string[2];
            List<string> listObj = new List<string>();

            string strGetObj = FormStringCommands.FillStrGetObj();

            SetGcmd(Gcmd.GetObj);

            if (CapEvent != null) CapEvent(Lang.Warn7001[Lang.lang]);

            sb.Append("\r\nsend "); sb.Append(strGetObj);
 
            Send(serv, port, strGetObj, false);

            // Waits 2 s unless a server-level error sets ansok. The object branch sets only
            // ansok1, so a normal reply is read after the full wait.
            for (int i = 0; i < 20; i++)
            {
                Thread.Sleep(100); if (ansok != 0) break;
            }
            string st = Encoding.Default.GetString(rbuf2, 0, rcnt2);
            Tracex.x("ans = {0} ", st);

            ars = st.Split(',');
            string err = GetStrErr(ars);
            if (err != "") reply = err;
            else
            {
                // Objects start at field 2. In G2 mode field 2 is also skipped, because that reply
                // has one more leading field.
                for (int i = 2; i < ars.Length; i++)
                {
                    if (Pa3.IsG2Enabled() && i == 2) continue;
                    listObj.Add(ars[i]);
                }
                try
                {
                    // Sorted as strings, so "10" comes before "9".
                    listObj.Sort();
                }
                catch
                {
                }
                for (int i = 0; i < listObj.Count; i++)
                {
                    if (ReadEvent != null) ReadEvent(listObj[i]);
                }
                reply = Lang.Warn7004[Lang.lang] + listObj.Count.ToString();
            }
            if (ReadEvent != null) ReadEvent(reply);
            return reply;
        }

        // Получение статуса
        public static string ReqStatus()
        {
            CheckDisconnect();

            byte[] bufReq = new byte[1024];
            int sizeReq;
            string reply = "a9";
            SetCancelSignal(false);
            sizeReq = FormStringCommands.FillStrReqStatus(DevManager.numObj, ref bufReq);
            string sreq = Str.ByteToStr(bufReq, sizeReq);

            if (CapEvent != null) CapEvent(Lang.Warn7018[Lang.lang]);
            if (BarEvent != null) BarEvent(0);

            sb.Append("\r\n");
            sb.Append(sreq);
            sb1.Append("\r\nsb2");
            sb1.Append(sreq);
            for (int k = 0; k < 4; k++)
            {
                if (SendEvent != null) SendEvent(Lang.Warn7005[Lang.lang]);
                sb1.Append(Lang.Warn7005[Lang.lang]);
                SetGcmd(Gcmd.Status);
                Send(serv, port, sreq, false);

                for (int i = 0; i < 100; i++)
                {
                    Thread.Sleep(200);
                    if (ansok != 0 || IsCancelSignal() || ansok1 != 0) break;
                }
                if (IsCancelSignal()) { sb1.Append("\r\nCanceled"); break; }
                else if (ansok != 0 && ansok != GprsAns.NotDevice)
                {
                    sb1.Append("\r\nans "); sb1.Append(ansok.ToString()); break;
                }
            }
            if (IsCancelSignal()) reply = Lang.Warn0012[Lang.lang];
            else if (ansServer == 0) reply = Lang.Warn7007[Lang.lang];
            else if (ansok == GprsAns.Ok)
            {
                string tretReq = Encoding.Default.GetString(rbuf2, 0, rcnt2);
                sb1.Append("\r\n strStat="); sb1.Append(tretReq);
                // rbuf2 starts at the length digits, so the text after the first comma is the
                // status itself. Example: "12,abc" gives "abc".
                reply = tretReq.Substring(tretReq.IndexOf(',') + 1);                
            }
            else if (ansok == GprsAns.PasswordError) reply = Lang.Warn7023[Lang.lang];
            else if (ansok == GprsAns.NotDevice) reply = Lang.Warn7008[Lang.lang];
            else if (ansok == GprsAns.Slave) reply = Lang.Warn7027[Lang.lang];
            else reply = Lang.Warn7019[Lang.lang];

            sb1.Append("\r\n reply="); sb1.Append(reply);

            return reply;
        }

        public static string ReplyReqStatus;
        // Получение статуса
        public static string ReqAndStatus()
        {
            CheckDisconnect();

            byte[] bufReq = new byte[1024];
            int sizeReq;
            string reply = "a9";
            SetCancelSignal(false);

            ReplyReqStatus = "";

            sizeReq = FormStringCommands.FillStrReqStatus(DevManager.numObj, ref bufReq);
            string sreq = Str.ByteToStr(bufReq, sizeReq);
            if (CapEvent != null) CapEvent(Lang.Warn2007[Lang.lang]);
            sb.Append("\r\n");
            sb.Append(sreq);
            sb1.Append("\r\nsb2");
            sb1.Append(sreq);
            for (int k = 0; k < 4; k++)
            {
                if (SendEvent != null) SendEvent(Lang.Warn7005[Lang.lang]+k.ToString());
                sb1.Append(Lang.Warn7005[Lang.lang]);
                SetGcmd(Gcmd.Status);
                Send(serv, port, sreq, false);

                for (int i = 0; i < 100; i++)
                {
                    Thread.Sleep(200);
                    if (ansok != 0 || IsCancelSignal() || ansok1 != 0) break;
                }
                if (IsCancelSignal()) { sb1.Append("\r\nCanceled"); break; }
                else if (ansok != 0 && ansok != GprsAns.NotDevice)
                {
                    sb1.Append("\r\nans "); sb1.Append(ansok.ToString()); break;
                }
                // If the server gave no answer at all, it does not try again.
                if (ansServer == 0) break;                
            }
            if (IsCancelSignal()) reply = "a0";
            else if (ansServer == 0) reply = "a8";
            else if (ansok == GprsAns.Ok)
            {
                string tretReq = Encoding.Default.GetString(rbuf2, 0, rcnt2);
                sb1.Append("\r\n strStat="); sb1.Append(tretReq);
                ReplyReqStatus = FormStringCommands.GetFullStat(tretReq);
                if (ReplyReqStatus != "")
                {
                    NameDevice = FormStringCommands.GetNameDevice(ReplyReqStatus);
                    // OK requires both a parsed status and a non-empty device name.
                    if (NameDevice != "")reply = "OK";
                    else reply = "a9";
                }
                else reply = "a9";
            }
            else if (ansok == GprsAns.NotDevice) reply = "a2";
            else if (ansok == GprsAns.PasswordError) reply = "a3";
            else if (ansok == GprsAns.Slave) reply = "a4";
            else reply = "a9";

            sb1.Append("\r\n reply="); sb1.Append(reply);

            return reply;
        }

        /// <summary>
        /// Returns an error text, or "" when the list reply is valid. Without G2 the reply must
        /// start "obj" with a non-zero count. With G2 it must start "prorec,obj", where "passerr"
        /// and a zero count are reported separately.
        /// </summary>
        private static string GetStrErr(string[] ars)
        {
            string ret = "";
            if (!Pa3.IsG2Enabled())
            {
                if (ars[0] != "obj")
                    ret = Lang.Warn7002[Lang.lang];
                else if (ars[1] == "0")
                    ret = Lang.Warn7003[Lang.lang]; 
            }
            else
            {
                if (ars[0] != "prorec") 
                    ret = Lang.Warn7002[Lang.lang];
                else if (ars[1] == "passerr")
                    ret = Lang.Warn1004[Lang.lang];
                else if (ars[1] != "obj")
                   ret = Lang.Warn7002[Lang.lang];
                else if (ars[2] == "0") 
                    ret = Lang.Warn7003[Lang.lang];
            }
            return ret;
        }

        // Посылка команд
        public static string CmdControl()
        {
            CheckDisconnect();

            byte[] bufReq = new byte[1024];
            int sizeReq;
            string reply = "a9";
            SetCancelSignal(false);
            string sreq;
            bool reload = DevManager.CmdControl == DevManager.Gctrl.Reload;
            int time = 100;
            if(reload) time = 10;
 
            sizeReq = FormStringCommands.StrCmdCommand(DevManager.numObj, ref bufReq);
            sreq = Str.ByteToStr(bufReq, sizeReq);
            if (CapEvent != null) CapEvent(Lang.Warn7020[Lang.lang]);
            if (BarEvent != null) BarEvent(0);
            sb.Append("\r\n");
            sb.Append(sreq);
            sb1.Append("\r\nsb2"); sb1.Append(sreq);
            for (int k = 0; k < 4; k++)
            {
                if (SendEvent != null) SendEvent(Lang.Warn7021[Lang.lang]);
                SetGcmd(Gcmd.Command);
                if (k == 0) Send(serv, port, sreq, false);
                else Send(serv, port, bufReq, sizeReq, false);

                for (int i = 0; i < time; i++)
                {
                    Thread.Sleep(200);
                    if (ansok != 0 || IsCancelSignal() || ansok1 != 0) break;
                }
                if (IsCancelSignal()) { sb1.Append("\r\nCanceled"); break; }
                else if (ansok != 0 && ansok != GprsAns.NotDevice)
                {
                    sb1.Append("\r\nans "); sb1.Append(ansok.ToString());
                    break;
                }
                else if (ansok1 != 0)
                {
                    sb1.Append("\r\n+"); break;
                }
                else if (reload)
                {
                    if (k > 1) break;
                }
            }
            if (IsCancelSignal()) reply = Lang.Warn0012[Lang.lang];
            else if (ansServer == 0) reply = Lang.Warn7007[Lang.lang];
            else if (ansok == GprsAns.Ok | reload) reply = Lang.Warn7022[Lang.lang];
            else if (ansok == GprsAns.PasswordError) reply = Lang.Warn7023[Lang.lang];
            else if (ansok == GprsAns.NotDevice) reply = Lang.Warn7008[Lang.lang];
            else if (ansok == GprsAns.Slave) reply = Lang.Warn7027[Lang.lang];
            else reply = Lang.Warn7019[Lang.lang];
            sb1.Append("\r\n reply="); sb1.Append(reply);
            return reply;
        }

        /// <summary>
        /// Sends an already-formed text command and waits as CmdControl does. Attempt 0 sends text
        /// and later attempts send the converted bytes. It returns lowercase "ok" on success, which
        /// CmdKeyTm checks. There is no CheckDisconnect, so the caller must have called it.
        /// </summary>
        public static string CmdAndAns(string strSend)
        {
            string reply = "a9";

            SetCancelSignal(false);

            bool reload = DevManager.CmdControl == DevManager.Gctrl.Reload;
            int time = 100;
            if (reload) time = 10;

            if (CapEvent != null) CapEvent(Lang.Warn7018[Lang.lang]);
            if (BarEvent != null) BarEvent(0);
            sb.Append("\r\n");
            sb.Append(strSend);
            sb1.Append("\r\nsb2");
            sb1.Append(strSend);
            for (int k = 0; k < 4; k++)
            {
                if (SendEvent != null) SendEvent(Lang.Warn7021[Lang.lang]);
                // Reuses the current gcmd, so the caller must set the command type first; CmdKeyTm
                // sets Command.
                SetGcmd(gcmd);
                if (k == 0) Send(serv, port, strSend, false);
                else SendBytes(serv, port, strSend, false);

                for (int i = 0; i < time; i++)
                {
                    Thread.Sleep(200);
                    if (ansok != 0 || IsCancelSignal() || ansok1 != 0) break;
                }
                if (IsCancelSignal()) { sb1.Append("\r\nCanceled"); break; }
                else if (ansok != 0 && ansok != GprsAns.NotDevice)
                {
                    sb1.Append("\r\nans "); sb1.Append(ansok.ToString());
                    break;
                }
                else if (ansok1 != 0) { sb1.Append("\r\n+"); break; }
                else if (reload)
                {
                    if (k > 1) break;
                }
            }
            if (IsCancelSignal()) reply = Lang.Warn0012[Lang.lang];
            else if (ansServer == 0) reply = Lang.Warn7007[Lang.lang];
            else if (ansok == GprsAns.Ok | reload) reply = "ok";
            else if (ansok == GprsAns.PasswordError) reply = Lang.Warn7023[Lang.lang];
            else if (ansok == GprsAns.NotDevice) reply = Lang.Warn7008[Lang.lang];
            else if (ansok == GprsAns.Slave) reply = Lang.Warn7027[Lang.lang];
            else reply = Lang.Warn7019[Lang.lang];
            sb1.Append("\r\n reply="); sb1.Append(reply);

            return reply;
        }

        /// <summary>
        /// Two phases: it sends the temperature-programming command through CmdAndAns, then
        /// switches to TmProgWait and waits up to 1000 × 200 ms = 200 s for the result. TmEvent
        /// reports the temperature with true, or each failure with false.
        /// </summary>
        public static string CmdKeyTm()
        {
            CheckDisconnect();

            byte[] bufReq = new byte[1024];
            int sizeReq;
            string reply = "a9";
            SetCancelSignal(false);
            string temperature = "";

            SetGcmd(Gcmd.Command);

            sizeReq = DevCmd.TmProg1(DevManager.numObj, ref bufReq);
            string sreq = Str.ByteToStr(bufReq, sizeReq);

            Tracex.Flow("send prog tm, step 1");
            reply = CmdAndAns(sreq);
            if (reply != "ok")
            {
                if (TmEvent != null) TmEvent(reply, false);
                return reply;
            }
            else
            {
                Tracex.Flow("cmd ans ok, wait tm");
                SetGcmd(Gcmd.TmProgWait);
                if (CapEvent != null) CapEvent(Lang.WarnA001[Lang.lang]);
                if (TmEvent != null) TmEvent(Lang.Warn70181[Lang.lang], false);
                if (SendEvent != null) SendEvent("\r\n\r\n" + Lang.WarnA008[Lang.lang]);
                if (BarEvent != null) BarEvent(0);
                sb.Append("\r\n cmd ans ok, wait tm");

                for (int i = 0; i < 1000; i++)
                {
                    Thread.Sleep(200);
                    if (ansok != 0 || IsCancelSignal() || ansok1 != 0) break;
                    // Every 100 polls (20 s) the bar advances by 10: 0, 10, …, 90.
                    if(i%100==0)if (BarEvent != null) BarEvent(i / 10);

                }
                Tracex.X(string.Format("ansok={0}, ansok1= {1}", ansok, ansok1));
                sb.Append("\r\n"); sb.Append(string.Format("ansok={0}, ansok1= {1}", ansok, ansok1));

                if (IsCancelSignal()) reply = Lang.Warn0012[Lang.lang];
                else if (ansok == GprsAns.Ok)
                {
                    string tretReq = Encoding.Default.GetString(rbuf2, 0, rcnt2);
                    sb1.Append("\r\n strStat="); sb1.Append(tretReq);
                    // Skips the comma and the next three characters of the status reply; the rest
                    // is reported as the temperature.
                    temperature = tretReq.Substring(tretReq.IndexOf(',') + 4);
                    reply = "ok";
                    if (TmEvent != null) TmEvent(temperature, true);
                }
                else if (ansok == GprsAns.PasswordError) reply = Lang.Warn7023[Lang.lang];
                else if (ansok == GprsAns.NotDevice) reply = Lang.Warn7008[Lang.lang];
                else if (ansok == GprsAns.Slave) reply = Lang.Warn7027[Lang.lang];
                else if (ansok == GprsAns.TmEnd) reply = Lang.Warn70271[Lang.lang];
                else reply = Lang.Warn7019[Lang.lang];

                sb1.Append("\r\n reply="); sb1.Append(reply);
                Tracex.X(string.Format("end, r= {0}",reply));
                if (reply != "ok" && TmEvent != null) TmEvent(reply,false);
                
                return reply;

            }
            
        }

        // Чтение событий
        public static string ReadEvent0()
        {
            CheckDisconnect();

            byte[] bufPro = new byte[1024];
            int sizePro;
            string reply = "a9";
            // Cleared first so that a failed query leaves 0, which ReadEventsAll rejects.
            number_of_events = 0;
            sizeblock = 256;
            maxblock = 1;
            blockCmd = 0;

            SetCancelSignal(false);

            sizePro = DevCmd.ReadProEvents0(DevManager.numObj, 0, ref bufPro);
            string spro = Str.ByteToStr(bufPro, sizePro);

            if (CapEvent != null) CapEvent(Lang.Warn7028[Lang.lang]);
            if (BarEvent != null) BarEvent(0);

            sb.Append("\r\nRead0");
            sb1.Append("\r\nsb2 Read0");

            int k;
            for (k = 0; k < 4; k++)
            {
                if (SendEvent != null) SendEvent(Lang.Warn7005[Lang.lang]);
                SetGcmd(Gcmd.ReadEvent0);
                if (k == 0) Send(serv, port, spro, false);
                else Send(serv, port, bufPro, sizePro, false);

                for (int i = 0; i < 100; i++)
                {
                    Thread.Sleep(200);
                    if (ansok != 0 || IsCancelSignal() || ansok1 != 0) break;
                }
                if (IsCancelSignal()) { sb1.Append("\r\nCanceled"); break; }
                else if (ansok != 0 && ansok != GprsAns.NotDevice)
                {
                    sb1.Append("\r\nans "); sb1.Append(ansok.ToString()); break;
                }
                else if (ansok1 != 0)
                {
                    sb1.Append("\r\n+"); break;
                }
            }
            if (IsCancelSignal()) reply = "a0";
            else if (ansServer == 0) reply = Lang.Warn7007[Lang.lang];
            else if (ansok == GprsAns.Ok) reply = "OK";
            else if (ansok == GprsAns.PasswordError) reply = Lang.Warn7023[Lang.lang];
            else if (ansok == GprsAns.NotDevice) reply = Lang.Warn7008[Lang.lang];
            else if (ansok == GprsAns.Armed)
            {
                reply = Encoding.Default.GetString(rbuf2, 0, rcnt2);
                if (reply == "armed") reply = Lang.Warn7009[Lang.lang];
                else if (reply == "slave") reply = Lang.Warn7027[Lang.lang];
            }
            else if (ansok == GprsAns.SumError) reply = Lang.Warn7014[Lang.lang];
            else
                reply = "a9";

            sb1.Append("\r\nread0 reply="); sb1.Append(reply);

            return reply;
        }

        /// <summary>
        /// Event counterpart of ReadOne: it re-reads each missing event block into dumpEv. Event
        /// blocks have no CRC, so only a text refusal or three silent attempts stop it.
        /// </summary>
        public static string ReadEventOne(int[] block, int blockCnt)
        {
            byte[] bufPro = new byte[1024];
            int sizePro;
            string reply = "a9";
            sizeblock = 256;
            SetCancelSignal(false);

            sb.Append("\r\naddRead "); sb1.Append("\r\nsb2 addRead ");
            for (int j = 0; j < blockCnt; j++)
            {
                ansok1 = 0;
                int cnt = 0;
                bool stop = false;

                if (BarEvent != null) BarEvent(100 * (j + 1) / blockCnt);

                sb1.Append("\r\naddRead "); sb1.Append(block[j]);
                blockCmd = block[j];

                while (true)
                {
                    SetGcmd(Gcmd.ReadEventOne);

                    sizePro = DevCmd.ReadProEventOne(DevManager.numObj, block[j], ref bufPro);
                    string spro = Str.ByteToStr(bufPro, sizePro);

                    Send(serv, port, spro, false);

                    for (int i = 0; i < 400; i++)
                    {
                        Thread.Sleep(100);
                        if (ansok != 0 || IsCancelSignal() || ansok1 != 0) break;
                    }
                    if (IsCancelSignal()) { sb1.Append("\r\nCanceled"); stop = true; break; }
                    else if (ansok == GprsAns.SumError || ansok == GprsAns.Armed) { sb1.Append("\r\nans-"); sb1.Append((int)ansok); stop = true; break; }
                    else if (ansok1 == 1) break;
                    else
                    {
                        sb1.Append("\r\nnot read");
                        cnt++;
                        if (cnt >= 3) { stop = true; break; }
                    }
                }
                if (stop) break;
            }

            if (IsCancelSignal()) reply = "a0";
            else if (ansServer == 0) reply = Lang.Warn7007[Lang.lang];
            else if (ansok1 != 0) reply = "OK";
            else if (ansok == GprsAns.NotDevice) reply = Lang.Warn7008[Lang.lang];
            else if (ansok == GprsAns.Armed)
            {
                reply = Encoding.Default.GetString(rbuf2, 0, rcnt2);
                if (reply == "armed") reply = Lang.Warn7009[Lang.lang];
                else if (reply == "slave") reply = Lang.Warn7027[Lang.lang];
            }
            else if (ansok == GprsAns.SumError) reply = Lang.Warn7014[Lang.lang];
            else
                reply = "a9";

            sb1.Append("\r\nadd reply="); sb1.Append(reply);

            return reply;
        }

        public static string strEvents;
        /// <summary>
        /// Streams all event blocks, fills in missing ones through ReadEventOne, and formats them
        /// as text in strEvents in the format the template selects. ReadEvent0 must run first.
        /// </summary>
        public static string ReadEventsAll()
        {
            CheckDisconnect();

            byte[] bufPro = new byte[1024];
            int sizePro;

            string reply = "a9";
            string tmp;
            strEvents = "";
            sizeblock = 256;

            if (number_of_events == 0)
            {
                reply = Lang.Warn7029[Lang.lang];
                return reply;
            }
            // 16 events per block, rounded up: 35 events give 3 blocks, a stream size of 3 × 268 =
            // 804, and sizeFull 768.
            number_of_block_events = number_of_events / 16;
            if (number_of_events % 16 != 0) number_of_block_events++;
            SetCancelSignal(false);

            sizeReadEventOne = 260 + 8;
            sizeEventsStream = sizeReadEventOne * number_of_block_events;    
            int sizeFull = number_of_block_events * 256;
            int cnt = 0;
            if (CapEvent != null) CapEvent(Lang.Warn7028[Lang.lang]);

            sb.Append("\r\nStart read events");

            DumpEventParse dmp;
            int[] block;
            int numbLock;
            while (true)
            {
                if (BarEvent != null) BarEvent(0);
                sb1.Append("\r\nsb2 Start read events");

                SetGcmd(Gcmd.ReadEventsStream);
                sizePro = DevCmd.ReadProEventsAll(DevManager.numObj, 0, ref bufPro);
                tmp = Str.ByteToStr(bufPro, sizePro);
                Send(serv, port, tmp, false);

                int j;
                for (j = 0; j < number_of_block_events; j++)
                {
                    int i;
                    for (i = 0; i < 40; i++)
                    {
                        Thread.Sleep(200); if (ansok != 0 || IsCancelSignal() || ansok1 != 0) break;
                    }
                    if (ansok1 == 0)
                    {
                        sb1.Append("\r\nexit read all");
                        ansok = GprsAns.Ok;
                        break;
                    }
                    ansok1 = 0;
                    if (IsCancelSignal()) { sb1.Append("\r\nCanceled"); break; }
                    else if (ansok != 0) { sb1.Append("\r\nans "); sb1.Append(ansok.ToString()); break; }
                }

                sb1.Append("\r\nj="); sb1.Append(j);

                if (IsCancelSignal()) reply = "a0";
                else if (ansok == GprsAns.Ok) reply = "OK";
                else if (ansok == GprsAns.PasswordError) reply = Lang.Warn7023[Lang.lang];
                else if (ansok == GprsAns.NotDevice) reply = Lang.Warn7008[Lang.lang];
                else if (ansok == GprsAns.Slave) reply = Lang.Warn7027[Lang.lang];
                else if (ansok != GprsAns.Ok)
                {
                    cnt++;
                    if (cnt >= 2) reply = "a9";
                    else continue;
                }

                if (Program.DebugTemplateMode) WriteToFileRbuf();

                if (reply != "OK") return reply;


                // maxblock is set to the event block count so the parser, the half-missing test
                // and WriteDumpEvToFile use it.
                maxblock = number_of_block_events;

                dmp = new DumpEventParse();
                block = new int[maxblock];
                numbLock = 0;
                // Cleared so that blocks the parser does not fill stay zero.
                for (int jj = 0; jj < maxblock * sizeblock; jj++) dumpEv[jj] = 0;
                if (!dmp.Dp1(rbuf2, rcnt2, ref dumpEv, ref block, ref numbLock))
                {
                    sb1.Append("\r\nCan't parse dump");
                    reply = Lang.Warn7014[Lang.lang];
                    return reply;
                }
                else if (numbLock == 0)
                {
                    sb1.Append("\r\nRead all ok");
                    if (SendEvent != null) SendEvent(Lang.Warn7016[Lang.lang]);
                    break;
                }
                else
                {
                    sb1.Append("\r\nAbsent: "); sb1.Append(numbLock);
                    if (SendEvent != null) SendEvent(Lang.Warn7017[Lang.lang] + numbLock.ToString());
                    if (numbLock <= maxblock / 2) break;
                    cnt++;
                    if (cnt >= 2) break;
                }
            }

            if (numbLock != 0) reply = ReadEventOne(block, numbLock);

            if (Program.DebugTemplateMode) WriteDumpEvToFile();

            socket.Disconnect();
            sb1.Append("\r\nreply="); sb1.Append(reply);

            if (DataManager.templateController.Info.EvCsvLite)
            {
                // The lite formatter returns "-1" when it cannot produce output, in which case the
                // full CSV format is used.
                strEvents = dmp.getTextEventLite(dumpEv, number_of_events);
                if(strEvents=="-1") strEvents = dmp.getTextEvent(dumpEv, number_of_events,true);
            }
            else if (DataManager.templateController.Info.EvCsv)
            {
                strEvents = dmp.getTextEvent(dumpEv, number_of_events, true);
            }
            else if (DataManager.templateController.Info.EvTxt2)
            {
                strEvents = dmp.getTextEventShort2(dumpEv, number_of_events);
            }
            else
            {
                strEvents = dmp.getTextEventShort(dumpEv, number_of_events);
            }
            // Saves sizeFull bytes of dumpEv.
            Dumps.DumpSaveEv(dumpEv, sizeFull, 0);

            return reply;
        }

        /// <summary>
        /// Writes buf in order as sz/256 blocks, with no end command. Bytes beyond the last whole
        /// block are not sent; for example sz 1000 writes 3 blocks. Retry rules are those of Write.
        /// </summary>
        public static string WriteAll(byte[] buf, int sz)
        {
            CheckDisconnect();

            byte[] bufPro = new byte[2048];
            int sizePro;
            int sizeblock = 256;
            int n = sz / sizeblock;
            string reply = "a9";
            SetCancelSignal(false);

            if (CapEvent != null) CapEvent(Lang.Warn7006[Lang.lang]);

            sb.Append("\r\nStart write");
            sb1.Append("\r\nsb2 Start write");
            for (int j = 0; j < n; j++)
            {
                int cnt = 0;
                bool stop = false;
                if (BarEvent != null) BarEvent(100 * (j + 1) / n);
                if (SendEvent != null) SendEvent("\r\nSend " + j.ToString());
                while (true)
                {
                    sb1.Append("\r\nSend block "); sb1.Append(j);
                    SetGcmd(Gcmd.Write);
                    sizePro = DevCmd.WritePro(DevManager.numObj, j, sizeblock, buf, ref bufPro);
                    Send(serv, port, bufPro, sizePro, false);

                    for (int i = 0; i < 200; i++)
                    {
                        Thread.Sleep(100);
                        if (ansok != 0 || IsCancelSignal()) break;
                    }
                    if (IsCancelSignal()) { sb1.Append("\r\n canceled"); stop = true; break; }
                    else if (ansServer == 0) { sb1.Append("\r\nno ans from server"); cnt++; if (cnt >= 3) { stop = true; break; } }
                    else if (ansok == 0) { cnt++; if (cnt < 3) continue; break; }
                    else if (ansok == GprsAns.NotDevice) { cnt++; if (cnt >= 3) break; }
                    else break;
                }
                if (stop) break;
                // A Slave answer stops the sequence without the "ans not ok" trace.
                if (ansok == GprsAns.Slave) break;
                else if (ansok != GprsAns.Ok) { sb1.Append("\r\nans not ok "); sb1.Append((int)ansok); break; }
            }
            if (IsCancelSignal()) reply = "a0";
            else if (ansServer == 0) reply = Lang.Warn7007[Lang.lang];
            else if (ansok == GprsAns.Ok) reply = "OK";
            else if (ansok == GprsAns.NotDevice) reply = Lang.Warn7008[Lang.lang];
            else if (ansok == GprsAns.Armed)
            {
                reply = Encoding.Default.GetString(rbuf2, 0, rcnt2);
                if (reply == "armed") reply = Lang.Warn7009[Lang.lang];
                else if (reply == "service") reply = Lang.Warn7010[Lang.lang];
                else if (reply == "ersum") reply = Lang.Warn7011[Lang.lang];
                else if (reply == "slave") reply = Lang.Warn7027[Lang.lang];
            }
            else
                reply = "a9";

            sb1.Append("\r\nreply="); sb1.Append(reply);

            socket.Disconnect();

            return reply;
        }

        /// <summary>
        /// Chooses the G1 or G2 server and port from Pa3. It drops the connection when they differ
        /// from the last ones used, and rebuilds the object prefix on every call.
        /// </summary>
        public static void CheckDisconnect()
        {
            if (!Pa3.IsG2Enabled())
            {
                serv = Pa3.G1_server;
                port = Pa3.G1_port;
                if (oldServ != serv || oldPort != port)
                {
                    oldServ = serv; oldPort = port;
                    socket.Disconnect();
                }
                FormBufNumObj(DevManager.numObj);
            }
            else
            {
                serv = Pa3.G2_server;
                port = Pa3.G2_port;
                if (oldServ != serv || oldPort != port)
                {
                    oldServ = serv; oldPort = port;
                    socket.Disconnect();
                }
                FormBufNumObj(DevManager.numObj);
            }
        }

       
        /// <summary>
        /// Clears maxblock*sizeblock bytes, so both values must be set first.
        /// </summary>
        private static void ClrBufgDump()
        {
            for (int i = 0; i < maxblock * sizeblock; i++)
                bufgDump[i] = 0;
        }



        // G2
        public static int len_status;

        /// <summary>
        /// Number of digits in the status length field, set by GetLenStat.
        /// </summary>
        public static int lenLen;
        /// <summary>
        /// Byte count of the object number within the reply prefix, at most 4, set by
        /// FormBufNumObj.
        /// </summary>
        public static int lenNobj;
        // регистрация
        public static string G2_reg()
        {
            CheckDisconnect();
            bool verificate = false;
            if (CapEvent != null) CapEvent(Lang.Warn7101[Lang.lang]);

            string reply = "au";
            SetCancelSignal(false);
            int k;
            string login = Pa3.LoginReg;
            string strReq = string.Format("proasend,reqs,{0}", login);

            for (k = 0; k < 2; k++)
            {
                if (SendEvent != null) SendEvent(Lang.Warn7005[Lang.lang] + k.ToString());
                sb1.Append(Lang.Warn7005[Lang.lang]);
                SetGcmd(Gcmd.Reg);

                Send(serv, port, strReq, false);
                for (int i = 0; i < 25; i++)
                {
                    Thread.Sleep(200);
                    // A cancel returns at once, without the final trace.
                    if (ansok != 0) break;
                    else if (IsCancelSignal()) return "a0";
                }
                if (ansok != 0) break;      
            }
            if (ansok == GprsAns.Ok)
            {
                string ss1 = Encoding.Default.GetString(rbuf2, 0, rcnt2);
                Tracex.x("ans = {0} ", ss1);
                string[] tok = ss1.Split(',');
                if(tok.Length<3||(tok[0]!="proarec")||(tok[1]!="s"))
                {
                    reply = "loginerr";
                    return reply;
                }
                verificate = Sha.SetKk(tok[2]);
            }
            
            // If the first step failed or its value was rejected, the default "au" is returned.
            if (!verificate) return reply;
            string email = Pa3.EmailReg;
            string pass = Sha.XEnc(Pa3.PassReg);

            strReq = string.Format("proasend,reg,{0},{1},{2}", login, email, pass);
            for (k = 0; k < 2; k++)
            {
                if (SendEvent != null) SendEvent(Lang.Warn7005[Lang.lang] + k.ToString());
                sb1.Append(Lang.Warn7005[Lang.lang]);
                SetGcmd(Gcmd.Reg);

                Send(serv, port, strReq, false);
                for (int i = 0; i < 25; i++)
                {
                    Thread.Sleep(200);
                    if (ansok != 0) break;
                    else if (IsCancelSignal()) return "a0";
                }
                if (ansok != 0) break;       
            }
            if (ansok == GprsAns.Ok)
            {
                string ss1 = Encoding.Default.GetString(rbuf2, 0, rcnt2);
                Tracex.x("ans = {0} ", ss1);
                string[] tok = ss1.Split(',');
                if (tok.Length < 2) reply = "loginerr";
                else if (tok[0] != "proarec") reply = "loginerr";
                else if (tok[1] == "loginerr") reply = "loginerr";
                else if (tok[1] == "loginok") 
                {
                    reply = "loginok";
                    // On "loginok", Pa3.CopyRegLogin is called.
                    Pa3.CopyRegLogin();
                }
                else reply = "au";
            }
            else reply = "au";
            sb1.Append("\r\n reply="); sb1.Append(reply);
            return reply;
        }

        // смена пароля
        public static string ChangePassword()
        {
            bool verificate = false;
            if (CapEvent != null) CapEvent(Lang.Warn7107[Lang.lang]);

            string reply = "au";
            SetCancelSignal(false);
            int k;
            string login = Pa3.G2_login;
            string strReq = string.Format("proasend,reqs,{0}", login);

            for (k = 0; k < 2; k++)
            {
                if (SendEvent != null) SendEvent(Lang.Warn7005[Lang.lang] + k.ToString());
                sb1.Append(Lang.Warn7005[Lang.lang]);
                SetGcmd(Gcmd.Reg);

                Send(Pa3.G2_server, Pa3.G2_port, strReq, false);
                for (int i = 0; i < 40; i++)
                {
                    Thread.Sleep(200);
                    if (ansok != 0) break;
                    else if (IsCancelSignal()) return "a0";
                }
                if (ansok != 0) break;
            }
            if (ansok == GprsAns.Ok)
            {
                string ss1 = Encoding.Default.GetString(rbuf2, 0, rcnt2);
                Tracex.x("ans = {0} ", ss1);
                string[] tok = ss1.Split(',');
                if (tok.Length < 3 || (tok[0] != "proarec") || (tok[1] != "s"))
                {
                    reply = "chgperr";
                    return reply;
                }
                verificate = Sha.SetKk(tok[2]);
            }

            if (!verificate) return reply;

            string passOld = Sha.XEnc(Pa3.PassOld);
            string pass = Sha.XEnc(Pa3.PassNew);
            strReq = string.Format("proasend,chgpass,{0},{1},{2}", login, passOld, pass);
            for (k = 0; k < 2; k++)
            {
                if (SendEvent != null) SendEvent(Lang.Warn7005[Lang.lang] + k.ToString());
                sb1.Append(Lang.Warn7005[Lang.lang]);
                SetGcmd(Gcmd.Reg);

                Send(Pa3.G2_server, Pa3.G2_port, strReq, false);
                for (int i = 0; i < 20; i++)
                {
                    Thread.Sleep(200);
                    if (ansok != 0) break;
                    else if (IsCancelSignal()) return "a0";
                }
                if (ansok != 0) break;
            }
            if (ansok == GprsAns.Ok)
            {
                string ss1 = Encoding.Default.GetString(rbuf2, 0, rcnt2);
                Tracex.x("ans = {0} ", ss1);
                string[] tok = ss1.Split(',');
                if (tok.Length < 2) reply = "chgperr";
                else if (tok[0] != "proarec") reply = "chgperr";
                else if (tok[1] == "chgperr") reply = "chgperr";
                else if (tok[1] == "chgpok")
                {
                    reply = "chgpok";
                    // On "chgpok", Pa3.CopyChagePass is called.
                    Pa3.CopyChagePass();
                }
                else reply = "au";
            }
            else reply = "au";
            sb1.Append("\r\n reply="); sb1.Append(reply);
            return reply;
        }

        // сброс пароля
        public static string ResetPassword()
        {

            if (CapEvent != null) CapEvent(Lang.Warn7108[Lang.lang]);

            string reply = "au";
            SetCancelSignal(false);
            int k;
            string login = Pa3.G2_login;
            string email = Pa3.EmailForReset;

            string strReq = string.Format("proasend,rstpass,{0},{1}", login, email);
            for (k = 0; k < 2; k++)
            {
                if (SendEvent != null) SendEvent(Lang.Warn7005[Lang.lang] + k.ToString());
                sb1.Append(Lang.Warn7005[Lang.lang]);
                SetGcmd(Gcmd.Reg);

                Send(Pa3.G2_server, Pa3.G2_port, strReq, false);
                for (int i = 0; i < 40; i++)
                {
                    Thread.Sleep(200);
                    if (ansok != 0) break;
                    else if (IsCancelSignal()) return "a0";
                }
                if (ansok != 0) break;
            }
            if (ansok == GprsAns.Ok)
            {
                string ss1 = Encoding.Default.GetString(rbuf2, 0, rcnt2);
                Tracex.x("ans = {0} ", ss1);
                string[] tok = ss1.Split(',');

                if (tok.Length < 2 || tok[0] != "proarec") reply = "rstpasserr";
                else if (tok[1] == "rstpasserr") reply = "rstpasserr";
                else if (tok[1] == "rstpassok") reply = "rstpassok";
                else reply = "au";

            }
            else reply = "au";
            sb1.Append("\r\n reply="); sb1.Append(reply);
            return reply;
        }

        /// <summary>
        /// Selects how Grec reads the next reply. Null disables reception.
        /// </summary>
        private enum Gcmd
        {
            Null = 0,
            Req = 1,
            Read = 2,
            Write = 3,
            GetObj = 4,
            ReadStream = 5,
            Command = 6,
            Status = 7,
            Slave = 8,
            ReadEvent0 = 9,
            ReadEventOne = 10,
            ReadEventsStream = 11,
            TmProg = 12,
            TmProgWait = 13,
            Reg = 14,
        }

        /// <summary>
        /// Outcome stored in ansok. Null is 0, so the loops' "ansok != 0" tests mean "any outcome
        /// recorded".
        /// </summary>
        private enum GprsAns
        {
            Null = 0,
            Cancel = 1,
            Ok = 2,
            NotDevice = 3,
            PasswordError = 4,
            Servise = 5,
            Armed = 6,
            SumError = 7,
            BlockError = 8,
            NoAns = 9,
            Slave = 10,
            TmEnd = 11,
            RegOk = 12,
            RegErr = 13,
        }
    }

}
