/*
 * Builds request frames for the radio units and runs the loops that send them. Each fill_ method
 * writes destination, address, command and payload into the shared static fields of RiSend0, and
 * the caller then passes that frame to a Send1 method, so a fill must come directly before its
 * send. The scans walk address, class and channel, set the matching Ri *_for_req fields, and skip
 * anything RiStat does not mark present; 1 means an answer, 0 none, 2 a cancel. Queue drains add
 * follow-up commands to RiQueue, and KoordBoot streams a file loaded by BootInit in 128-byte
 * blocks.
 */
using System;

namespace SylaRa
{
    class RiSend2
    {
        /// <summary>
        /// Boot state shared by BootInit, fill_boot and KoordBoot. ptboot is the file offset of the
        /// block being framed, sizeDumpBoot and n_blocks describe the file held in dumpBoot, and a
        /// size of 0 makes KoordBoot return 0 at once.
        /// </summary>
        private static int ptboot = 0;
        private static int sizeDumpBoot = 0;
        private static int n_blocks = 0;
        private static byte[] dumpBoot = null;

        /// <summary>
        /// When subscribed, receives boot progress from KoordBoot: 5, then 10, then percentages
        /// computed from the block index.
        /// </summary>
        public static Events.IntHandler EventBoot;

          
        /// <summary>
        /// Waits up to t steps of 100 ms and checks both cancel flags after each step, so a call
        /// with 20 blocks for at most about 2 seconds.
        /// </summary>
        public static void pausa_with_cancel(int t)
        {
            for (int i = 0; i < t; i++)
            {

                System.Threading.Thread.Sleep(100);
                if (Conn.IsCancel() || Conn.IsCancelBoot()) { break; }
            }
        }

        /// <summary>
        /// Sends command 97 to every address below Ri.RI_MAX_ADDR and marks each unit that answers
        /// as present in RiStat. Returns 1 when at least one unit answered and 0 when none did. A
        /// cancel returns 2 even if some units answered earlier in the pass.
        /// </summary>
        public static int cmd_find_4()
        {
            int r = 0;
            for (int i1 = 0; i1 < 2; i1++)  //вдруг запросим RI которому мало 10 сек. на включении
            {
                for (int ri_addr = 0; ri_addr < Ri.RI_MAX_ADDR; ri_addr++)
                {
                    if (Conn.IsCancel()) { r = 2; break; }
                    Ri.ri_addr_for_req = ri_addr;
                    fill_req_ri(97, Ri.ri_addr_for_req);
                    int rs = Send1.send_rec_ri();
                    if (rs == 1)
                    {
                        RiStat.set_ri_present(Ri.ri_addr_for_req);
                        r = 1;
                    }
                }
                // An answer or a cancel ends the search here, so the pause and the second pass run
                // only when the first pass found nothing.
                if (r != 0) break;
                pausa_with_cancel(20);

            }  //for (int i1 = 0
            return r;
        }

        //--------------------cla - 0=AA 1=99 2=55 3=D2 4=22

        private static ushort get_cmd_from_cla(ushort cmd_src, int cla)
        {
            // Maps a class index onto the command code. Class 0 adds 0x7f00, class 1 keeps the
            // code, and classes 2, 3 and 4 add 0x20, 0x40 and 0x80. Any other class also keeps the
            // code. For example, command 12 in class 2 becomes 0x2C.
            ushort c = cmd_src;
            if (cla == 0) { c = (ushort)(0x7f00 + cmd_src); }
            else if (cla == 1) { c = cmd_src; }
            else if (cla == 2) { c = (ushort)(0x20 + cmd_src); }
            else if (cla == 3) { c = (ushort)(0x40 + cmd_src); }
            else if (cla == 4) { c = (ushort)(0x80 + cmd_src); }
            return c;
        }

        /// <summary>
        /// Frames a request for one output unit. The destination is 6, and unit and channel indexes
        /// are sent plus one, so unit index 0 goes out as address 1. The class is folded into the
        /// command through get_cmd_from_cla.
        /// </summary>
        private static void fill_req_ou_ri(ushort cmd, int addr, int ou_class, int ou_chan)
        {
            int k = 0;
            byte[] b = new byte[64];

            RiSend0.TrDest = 6;
            RiSend0.TrAddress = (byte)(addr + 1);
            RiSend0.RiLenSend = 0;

            ushort k_cmd = get_cmd_from_cla(cmd, ou_class);

            // The payload choice tests the raw cmd, not the class-adjusted k_cmd. Commands 12, 15
            // and 0x1e carry the channel and a zero counter byte, and the rest carry only the
            // channel.
            if (cmd == 12 || cmd == 15 || cmd == 0x1e)
            {
                b[k++] = (byte)(ou_chan + 1);
                b[k++] = 0;  //счетчик
            }
            else
            {
                b[k++] = (byte)(ou_chan + 1);
            }

            RiSend0.TrCmd = k_cmd;
            // k is at least 1 on every path here, so the payload is always copied, and the value
            // Str.strncpy4 returns becomes RiLenSend.
            if (k != 0) RiSend0.RiLenSend = Str.strncpy4(ref RiSend0.RiBufSend, 0, b, 0, k);
        }


        /// <summary>
        /// Same header as fill_req_ou_ri, with the payload taken from src. Commands 2, 6, 7, 8, 13,
        /// 25, 18 and 19 send the channel and src[0], so src needs at least one byte for them.
        /// Commands 12, 15 and 0x1e send the channel and a zero counter. Commands 9 and 11 send the
        /// channel followed by len_src bytes of src, so len_src must stay at most 63 to fit the
        /// 64-byte buffer. Every other command sends only the channel.
        /// </summary>
        private static void fill_req_ou_buf(ushort cmd, int addr, int ou_class,
               int ou_chan, byte[] src, int len_src)
        {
            int k = 0;
            byte[] b = new byte[64];

            RiSend0.TrDest = 6;
            RiSend0.TrAddress = (byte)(addr + 1);
            RiSend0.RiLenSend = 0;

            ushort k_cmd = get_cmd_from_cla(cmd, ou_class);

            if (cmd == 2 || cmd == 6 || cmd == 7 || cmd == 8 || cmd == 13 || cmd == 25 || cmd == 18 || cmd == 19)
            {
                b[k++] = (byte)(ou_chan + 1);
                b[k++] = src[0];
            }
            else
            {
                if (cmd == 12 || cmd == 15 || cmd == 0x1e)
                {
                    b[k++] = (byte)(ou_chan + 1);
                    b[k++] = 0;  //счетчик
                }
                else
                {
                    if (cmd == 9 || cmd == 11) //штора, роллет
                    {
                        b[k++] = (byte)(ou_chan + 1);
                        for (int i = 0; i < len_src; i++)
                        {
                            b[k++] = src[i];
                        }
                    }
                    else
                    {
                        b[k++] = (byte)(ou_chan + 1);
                    }
                }
            }

            RiSend0.TrCmd = k_cmd;
            if (k != 0) RiSend0.RiLenSend = Str.strncpy4(ref RiSend0.RiBufSend, 0, b, 0, k);
        }

        /// <summary>
        /// Sends cmd to every present output unit of every present radio unit, in the order
        /// address, class, channel. A cancel is checked before each channel and returns 2 at once.
        /// Otherwise the result stays 1 whether or not any unit answered, since r starts at 1.
        /// </summary>
        public static int ri_cmd_32(ushort cmd)
        {
            int r = 1;

            for (int i_dest = 0; i_dest < Ri.RI_MAX_ADDR; i_dest++)
            {
                Ri.ri_addr_for_req = i_dest;
                if (RiStat.Is_ri_present(Ri.ri_addr_for_req))
                {
                    for (int i_cla = 0; i_cla < Ri.RI_MAX_CLASS; i_cla++)
                    {
                        Ri.ou_class_for_req = i_cla;
                        for (int i_chan = 0; i_chan < Ri.RI_MAX_CHAN; i_chan++)
                        {
                            if (Conn.IsCancel()) { r = 2; return r; }
                            Ri.ou_chan_for_req = i_chan;
                            if (RiStat.Is_ou_present(Ri.ri_addr_for_req, Ri.ou_class_for_req,
                                Ri.ou_chan_for_req))
                            {

                                fill_req_ou_ri(cmd, Ri.ri_addr_for_req,
                                    Ri.ou_class_for_req, Ri.ou_chan_for_req);

                                int rs = Send1.send_rec_ri();
                                if (rs == 1)
                                {
                                    r = 1;
                                }
                            }
                        }
                    }
                }
            }
            return r;
        }

        /// <summary>
        /// Same scan as ri_cmd_32, limited to the radio unit at ri_addr. An absent unit returns 1
        /// without anything being sent.
        /// </summary>
        public static int ri_cmd_k1(ushort cmd, int ri_addr)
        {
            int r = 1;
            Ri.ri_addr_for_req = ri_addr;
            if (!RiStat.Is_ri_present(Ri.ri_addr_for_req)) { return r; }
            for (int i_cla = 0; i_cla < Ri.RI_MAX_CLASS; i_cla++)
            {
                Ri.ou_class_for_req = i_cla;
                for (int i_chan = 0; i_chan < Ri.RI_MAX_CHAN; i_chan++)
                {
                    if (Conn.IsCancel()) { r = 2; return r; }
                    Ri.ou_chan_for_req = i_chan;
                    if (RiStat.Is_ou_present(Ri.ri_addr_for_req, Ri.ou_class_for_req,
                        Ri.ou_chan_for_req))
                    {

                        fill_req_ou_ri(cmd, Ri.ri_addr_for_req,
                            Ri.ou_class_for_req, Ri.ou_chan_for_req);

                        int rs = Send1.send_rec_ri();
                        if (rs == 1)
                        {
                            r = 1;
                        }
                    }
                }
            }
            return r;
        }


        /// <summary>
        /// Sends command 105 to each present radio unit. Returns 1 if any unit answered and 0 if
        /// none answered or none is present. A cancel stops the loop with 2.
        /// </summary>
        public static int ri_cmd_stat()
        {
            int r = 0;
            for (int i_dest = 0; i_dest < Ri.RI_MAX_ADDR; i_dest++)
            {
                Ri.ri_addr_for_req = i_dest;
                if (RiStat.Is_ri_present(Ri.ri_addr_for_req))
                {
                    if (Conn.IsCancel()) { r = 2; break; }
                    fill_req_ri(105, Ri.ri_addr_for_req);
                    int rs = Send1.send_rec_ri();
                    if (rs == 1) r = 1;
                }
            }
            return r;
        }

        /// <summary>
        /// Sends command 10 to every present output unit, using the same class mapping as
        /// fill_req_ou_ri, and traces the one-based address and channel. This scan has no cancel
        /// check, so it always runs to the end; it returns 1 if any unit answered.
        /// </summary>
        public static int ri_cmd_0a()
        {
            int r = 0;
            ushort ch = 10;
            Tracex.x("Send2.ri_cmd_0a");
            for (int i_dest = 0; i_dest < Ri.RI_MAX_ADDR; i_dest++)
            {
                Ri.ri_addr_for_req = i_dest;
                if (RiStat.Is_ri_present(Ri.ri_addr_for_req))
                {
                    for (int i_cla = 0; i_cla < Ri.RI_MAX_CLASS; i_cla++)
                    {
                        Ri.ou_class_for_req = i_cla;
                        for (int i_chan = 0; i_chan < Ri.RI_MAX_CHAN; i_chan++)
                        {
                            Ri.ou_chan_for_req = i_chan;

                            if (RiStat.Is_ou_present(Ri.ri_addr_for_req, Ri.ou_class_for_req, Ri.ou_chan_for_req))
                            {
                                Tracex.x("cmd 0x0a {0} {1} {2} ", Ri.ri_addr_for_req + 1, Ri.ou_class_for_req, Ri.ou_chan_for_req + 1);
                                fill_req_ou_ri(ch, Ri.ri_addr_for_req, Ri.ou_class_for_req, Ri.ou_chan_for_req);
                                int rs = Send1.send_rec_ri();  //двигаем
                                if (rs == 1) r = 1;
                            }
                        }
                    }
                }
            }
            return r;
        }


        //---сетевые команды
        public static int ri_cmd_ou(ushort cmd, int ri_addr, int cla, int chan)
        {
            // Sends cmd to a single output unit once both the radio unit and the output unit are
            // marked present. The reply of send_rec_ri is not read, so the result is 1 both when
            // the command is sent and when an absent unit skips it.
            int r = 1;

            Ri.ri_addr_for_req = ri_addr;
            if (!RiStat.Is_ri_present(Ri.ri_addr_for_req)) { return r; }

            Ri.ou_class_for_req = cla;
            Ri.ou_chan_for_req = chan;

            if (!RiStat.Is_ou_present(Ri.ri_addr_for_req, Ri.ou_class_for_req,
                Ri.ou_chan_for_req))
            {
                return r;
            }

            fill_req_ou_ri(cmd, Ri.ri_addr_for_req, Ri.ou_class_for_req, Ri.ou_chan_for_req);
            Send1.send_rec_ri();
            return r;
        }


        /// <summary>
        /// Like ri_cmd_ou, but the payload comes from src and cnt is passed to send_rec_ri_repeat.
        /// The result is always 1, so the queue methods pass Conn.RfCmdResult to ResultSend as the
        /// outcome instead.
        /// </summary>
        public static int ri_cmd_ou_q(ushort cmd, int ri_addr, int cla, int chan,
            byte[] src, int len_src, int cnt)
        {
            int r = 1;

            Ri.ri_addr_for_req = ri_addr;
            if (!RiStat.Is_ri_present(Ri.ri_addr_for_req)) { return r; }

            Ri.ou_class_for_req = cla;
            Ri.ou_chan_for_req = chan;

            if (!RiStat.Is_ou_present(Ri.ri_addr_for_req, Ri.ou_class_for_req, Ri.ou_chan_for_req))
            {
                return r;
            }

            fill_req_ou_buf(cmd, Ri.ri_addr_for_req, Ri.ou_class_for_req, Ri.ou_chan_for_req, src, len_src);
            Send1.send_rec_ri_repeat(cnt);
            return r;
        }

        //-  регистрация модуля

        public static int ri_cmd_add()
        {
            // Sends command 99 to the unit at Conn.RfCmdAddr, repeated Conn.CntTry times, and
            // returns 0 without sending when that unit is absent. On an answer, RfRegOk is checked
            // before RfRegErr. RfRegOk sends one entry from the local queue and sets RfRegAfterOk.
            // RfRegErr sets RfRegAfterError. Both paths return 1 at once.
            int r = 0;
            RiLog.Debug3("[ri] ri_cmd_add ");
            Ri.ri_addr_for_req = Conn.RfCmdAddr;
            if (!RiStat.Is_ri_present(Ri.ri_addr_for_req)) { return r; }
            fill_req_ri(99, Ri.ri_addr_for_req);
            if (Send1.send_rec_ri_repeat(Conn.CntTry) == 1)
            {
                r = 1;
                if (Conn.RfRegOk)
                {
                    ri_from_queue_one();
                    RiLog.Debug3("[ri] ri_cmd_add, RfRegAfterOk");
                    Conn.RfRegAfterOk = true;
                    return r;
                }
                if (Conn.RfRegErr)
                {
                    RiLog.Debug3("[ri] ri_cmd_add, RfRegAfterError");
                    Conn.RfRegAfterError = true;
                    return r;
                }
            }
            // Reached on no answer, or on an answer with neither flag set; a CntTry of 0 is raised
            // to 1 for later calls.
            if (Conn.CntTry == 0) Conn.CntTry = 1;
            return r;
        }

        /// <summary>
        /// Sends command 100 through ri_cmd_1, so the result is 0 when the unit at Conn.RfCmdAddr
        /// is absent or silent.
        /// </summary>
        public static int ri_cmd_cancel()
        {
            RiLog.Debug3("[ri] ri_cmd_cancel");
            return ri_cmd_1(100, Conn.RfCmdAddr);
        }

        /// <summary>
        /// Sends command 98 to the unit at Conn.RfCmdAddr and ignores its result. Unless a cancel
        /// is pending, it then sends command 14 to the output unit at RfCmdCla and RfCmdChan
        /// through ri_cmd_ou. The result is therefore 2 on cancel and 1 otherwise.
        /// </summary>
        public static int ri_cmd_del()
        {
            RiLog.Debug3("[ri] ri_cmd_del, ri={0} cla={1} chan={2}", Conn.RfCmdAddr,
                Conn.RfCmdCla, Conn.RfCmdChan);
            ri_cmd_1(98, Conn.RfCmdAddr);  //удаление модуля
            if (Conn.IsCancel()) { return 2; }
            //обнуление коодинат (действия или адреса или перезапуск, возможно не здесь)
            return ri_cmd_ou(14, Conn.RfCmdAddr, Conn.RfCmdCla, Conn.RfCmdChan);
        }

        //-------------------------------------------state
        public static int ri_cmd_12()
        {
            // Sends nothing itself. For each present output unit that RfDevices.Is_cmd12 accepts,
            // it adds command 18 to RiQueue, where ri_from_queue_one picks entries up. Returns 2
            // on cancel and 1 otherwise.
            int r = 1;

            for (int i_dest = 0; i_dest < Ri.RI_MAX_ADDR; i_dest++)
            {
                Ri.ri_addr_for_req = i_dest;
                if (RiStat.Is_ri_present(Ri.ri_addr_for_req))
                {

                    for (int i_cla = 0; i_cla < Ri.RI_MAX_CLASS; i_cla++)
                    {
                        Ri.ou_class_for_req = i_cla;
                        for (int i_chan = 0; i_chan < Ri.RI_MAX_CHAN; i_chan++)
                        {
                            if (Conn.IsCancel()) { r = 2; return r; }

                            Ri.ou_chan_for_req = i_chan;

                            if (RiStat.Is_ou_present(Ri.ri_addr_for_req, Ri.ou_class_for_req,
                                Ri.ou_chan_for_req) && RfDevices.Is_cmd12(Ri.ri_addr_for_req,
                                 Ri.ou_class_for_req, Ri.ou_chan_for_req))
                            {
                                RiQueue.AddQueue(18, Ri.ri_addr_for_req, Ri.ou_class_for_req,
                                    Ri.ou_chan_for_req, 0, false);
                            }
                        }
                    }
                }
            }
            return r;
        }

        /// <summary>
        /// Queues the same command-18 requests as ri_cmd_12 for the single radio unit at ri_addr.
        /// An absent unit returns 1 with nothing queued.
        /// </summary>
        public static int ri_cmd_12_k1(int ri_addr)
        {
            int r = 1;
            Ri.ri_addr_for_req = ri_addr;
            if (!RiStat.Is_ri_present(Ri.ri_addr_for_req)) { return r; }

            for (int i_cla = 0; i_cla < Ri.RI_MAX_CLASS; i_cla++)
            {
                Ri.ou_class_for_req = i_cla;
                for (int i_chan = 0; i_chan < Ri.RI_MAX_CHAN; i_chan++)
                {
                    if (Conn.IsCancel()) { r = 2; return r; }

                    Ri.ou_chan_for_req = i_chan;

                    if (RiStat.Is_ou_present(Ri.ri_addr_for_req, Ri.ou_class_for_req,
                        Ri.ou_chan_for_req) && RfDevices.Is_cmd12(Ri.ri_addr_for_req,
                         Ri.ou_class_for_req, Ri.ou_chan_for_req))
                    {
                        RiQueue.AddQueue(18, Ri.ri_addr_for_req, Ri.ou_class_for_req,
                            Ri.ou_chan_for_req, 0, false);
                    }
                }
            }
            return r;
        }

        //---------коды на БУ

        public static void fill_req_ri_0(int cmd,  int addr)
        {


            // Unlike fill_req_ri, the address is written as given, without the plus-one offset,
            // and no payload is ever attached.
            RiSend0.TrDest = 6;
            RiSend0.TrAddress = (byte)addr;
            RiSend0.TrCmd = (ushort)cmd;
            RiSend0.RiLenSend = 0;
        }


        /// <summary>
        /// Frames a request to the radio unit at addr plus one, with no payload by default. When
        /// the low five bits of cmd equal 0x15, eight 0xff bytes are attached. This holds for 0x15
        /// itself and also for 0x35 or 0x55, but not for 97 or 105.
        /// </summary>
        public static void fill_req_ri(int cmd, int addr)
        {
            RiSend0.TrDest = 6;
            RiSend0.TrAddress = (byte)(addr + 1);
            RiSend0.TrCmd = (ushort)cmd;
            RiSend0.RiLenSend = 0;

            byte[] b = new byte[8] { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };

            if ((cmd & 0x1f) == 0x15)  //get_protocol
            {
                RiSend0.RiLenSend = Str.strncpy4(ref RiSend0.RiBufSend, 0, b, 0, b.Length);
            }
        }

        /// <summary>
        /// Sends a payload-free cmd to every present radio unit. Returns 1 if any answered and 0
        /// otherwise. A cancel stops the loop with 2.
        /// </summary>
        public static int ri_cmd_4(ushort cmd)
        {
            int r = 0;

            for (int i_dest = 0; i_dest < Ri.RI_MAX_ADDR; i_dest++)
            {
                Ri.ri_addr_for_req = i_dest;
                if (RiStat.Is_ri_present(Ri.ri_addr_for_req))
                {
                    if (Conn.IsCancel()) { r = 2; break; }
                    fill_req_ri(cmd, Ri.ri_addr_for_req);
                    int rs = Send1.send_rec_ri();
                    if (rs == 1) r = 1;
                }
            }
            return r;
        }


        /// <summary>
        /// Skips the presence check and frames through fill_req_ri_0, so callers pass the address
        /// exactly as it must appear in the frame.
        /// </summary>
        public static int ri_cmd_wo_present(ushort cmd, int ri_addr)
        {
            int r = 0;
            Ri.ri_addr_for_req = ri_addr;

            if (Conn.IsCancel()) { r = 2; return r; }
            fill_req_ri_0(cmd, Ri.ri_addr_for_req);
            int rs = Send1.send_rec_ri();
            if (rs == 1) r = 1;

            return r;
        }

        /// <summary>
        /// Sends a payload-free cmd to one radio unit. The presence test comes before the cancel
        /// test, so an absent unit yields 0 even while a cancel is pending.
        /// </summary>
        public static int ri_cmd_1(ushort cmd, int ri_addr)
        {
            int r = 0;
            Ri.ri_addr_for_req = ri_addr;

            if (!RiStat.Is_ri_present(Ri.ri_addr_for_req)) { return r; }
            if (Conn.IsCancel()) { r = 2; return r; }
            fill_req_ri(cmd, Ri.ri_addr_for_req);
            int rs = Send1.send_rec_ri();
            if (rs == 1) r = 1;

            return r;
        }

        /// <summary>
        /// Ignores ri_addr and always addresses unit index 0, which fill_req_ri sends as address 1.
        /// Only the boot cancel flag is honoured, as in the other boot steps.
        /// </summary>
        public static int ri_cmd_before_boot(ushort cmd, int ri_addr)
        {
            int r = 0;
            Ri.ri_addr_for_req = 0;

            if (Conn.IsCancelBoot()) { r = 2; return r; }
            fill_req_ri(cmd, Ri.ri_addr_for_req);
            int rs = Send1.send_rec_ri();
            if (rs == 1) r = 1;

            return r;
        }

        //------------команды с КОРДИНАТОРА --------------

        public static void fill_req_from_queue_koord(Qkoord q)
        {
            // Copies a coordinator queue entry into the frame. Only command 0x6d carries a
            // payload: the low bytes of NumNet, Litera and Period, in that order. Every other
            // command goes out empty.
            ushort cmd = (ushort)q.Cmd;
            RiSend0.TrDest = 6;
            RiSend0.TrAddress = (byte)(q.Ri + 1);
            RiSend0.TrCmd = cmd;
            RiSend0.RiLenSend = 0;
            byte[] b = new byte[8];
            if (cmd == 0x6d)
            {
                b[0] = (byte)q.NumNet;
                b[1] = (byte)q.Litera;
                b[2] = (byte)q.Period;
                RiSend0.RiLenSend = Str.strncpy4(ref RiSend0.RiBufSend, 0, b, 0, 3);
            }
        }


        /// <summary>
        /// Sends one coordinator entry if its radio unit is present; otherwise it returns 0 before
        /// the cancel check. Commands 0x6e and 0x6f return 5 whatever the reply and store the unit
        /// in Conn.CurrentKoordAddr.
        /// </summary>
        public static int ri_cmd_qk(Qkoord q)
        {
            int r = 0;
            RiLog.Debug3("[ri] ri_cmd_qk cmd={0:X2}", q.Cmd);
            Ri.ri_addr_for_req = q.Ri;
            if (!RiStat.Is_ri_present(Ri.ri_addr_for_req))
            {
                return r;
            }

            if (Conn.IsCancel()) { r = 2; return r; }
            fill_req_from_queue_koord(q);
            int rs = Send1.send_rec_ri();
            if (rs == 1) r = 1;
            if (q.Cmd == 0x6e || q.Cmd == 0x6f) { r = 5; Conn.CurrentKoordAddr = q.Ri; }

            return r;
        }


        /// <summary>
        /// Takes entries from RiQueueKoord until it yields null, a cancel gives 2, or an entry
        /// gives 5. Returns 1 when the queue yields nothing at the start, and otherwise the result
        /// of the last entry sent, including 0 for an absent unit.
        /// </summary>
        public static int ri_from_queue_koord()
        {
            int r = 1;
            for (; ; )
            {
                Qkoord q = RiQueueKoord.GetMesFromQueue();
                if (q == null) break;
                r = ri_cmd_qk(q);
                if (r == 2 || r == 5) break;
            }
            return r;
        }

        //--------------------cmd_nv

        public static int ri_cmd_nv_vers()
        {
            // Sends command 33 for unit index 0 and class 0 through fill_req_nv. The send result
            // never changes r, so the result is 1 unless a cancel was pending.
            int r = 1;
            ushort cmd = 33;
            int addr = 0;
            int cla = 0;
            if (Conn.IsCancel()) { r = 2; return r; }

            Ri.ri_addr_for_req = addr;
            Ri.ou_class_for_req = cla;

            fill_req_nv(cmd, addr, cla);
            if (Send1.send_rec_ri() == 1) r = 1;
            return r;
        }

        /// <summary>
        /// Frames a request for destination 57 with a single payload byte, the class number as
        /// given. The address gets the usual plus-one offset.
        /// </summary>
        private static void fill_req_nv(ushort cmd, int ri_addr, int ou_class)
        {
            int k = 0;
            byte[] b = new byte[64];

            RiSend0.TrDest = 57;
            RiSend0.TrAddress = (byte)(ri_addr + 1);
            RiSend0.RiLenSend = 0;

            ushort k_cmd = cmd;

            RiSend0.TrCmd = k_cmd;

            b[k++] = (byte)(ou_class);

            if (k != 0) RiSend0.RiLenSend = Str.strncpy4(ref RiSend0.RiBufSend, 0, b, 0, k);
        }


        /// <summary>
        /// Runs three passes on unit index 0, sending 0x12, then 0x15, then 0x11 with
        /// send_rec_ri_nv to classes 1 up to RI_MAX_CLASS - 1. Class 0 is skipped in every pass. A
        /// cancel in any pass returns 2 at once; otherwise the result is 1.
        /// </summary>
        public static int ri_cmd_nv()
        {
            int r = 1;

            int addr = 0;
            ushort cmd = 0x12; //18;
            Ri.ri_addr_for_req = addr;
            for (int i_cla = 1; i_cla < Ri.RI_MAX_CLASS; i_cla++)
            {
                if (Conn.IsCancel()) { r = 2; return r; }

                Ri.ou_class_for_req = i_cla;

                fill_req_nv(cmd, addr, i_cla);

                int rs = Send1.send_rec_ri_nv();
                if (rs == 1) r = 1;
            }

            cmd = 0x15;
            Ri.ri_addr_for_req = addr;
            for (int i_cla = 1; i_cla < Ri.RI_MAX_CLASS; i_cla++)
            {
                RiLog.Debug3("send cmd_15, cla={0} ", i_cla);
                if (Conn.IsCancel()) { r = 2; return r; }

                Ri.ou_class_for_req = i_cla;

                fill_req_nv(cmd, addr, i_cla);

                int rs = Send1.send_rec_ri_nv();
                if (rs == 1) r = 1;
            }


            cmd = 0x11;
            Ri.ri_addr_for_req = addr;
            for (int i_cla = 1; i_cla < Ri.RI_MAX_CLASS; i_cla++)
            {
                RiLog.Debug3("send cmd_11, cla={0} ", i_cla);
                if (Conn.IsCancel()) { r = 2; return r; }

                Ri.ou_class_for_req = i_cla;

                fill_req_nv(cmd, addr, i_cla);

                int rs = Send1.send_rec_ri_nv();
                if (rs == 1) r = 1;
            }


            return r;
        }

        public static int ri_cmd_nv_req()
        {
            int r = 1;
            ushort cmd = 17;
            int addr = 0;
            int cla = Conn.mesNvDest.ncla;
            // Class 0 is replaced by 1, the lowest class the passes of ri_cmd_nv visit.
            if (cla == 0) { cla = 1; }
            if (Conn.IsCancel()) { r = 2; return r; }

            Ri.ri_addr_for_req = addr;
            Ri.ou_class_for_req = cla;

            fill_req_nv(cmd, addr, cla);
            if (Send1.send_rec_ri() == 1) r = 1;

            return r;
        }


        /// <summary>
        /// Packs a MesNvDest into nine bytes: zone, one-based unit address, class, one-based
        /// channel, ncla, type as high then low byte, chan_in_ou and oug. For example, a type of
        /// 0x1234 is sent as 0x12 then 0x34. The frame address itself is fixed at 1.
        /// </summary>
        private static void fill_req_nv_dest(ushort cmd, MesNvDest mes)
        {
            int k = 0;
            byte[] b = new byte[64];

            RiSend0.TrDest = 57;
            RiSend0.TrAddress = 1;
            RiSend0.RiLenSend = 0;

            ushort k_cmd = cmd;

            RiSend0.TrCmd = k_cmd;

            b[k++] = (byte)mes.zone;
            b[k++] = (byte)(mes.ri_addr + 1);
            b[k++] = (byte)(mes.cla);
            b[k++] = (byte)(mes.chan + 1);
            b[k++] = (byte)(mes.ncla);
            b[k++] = (byte)((mes.type >> 8) & 0xff);
            b[k++] = (byte)(mes.type & 0xff);
            b[k++] = (byte)(mes.chan_in_ou);
            b[k++] = (byte)(mes.oug);

            if (k != 0) RiSend0.RiLenSend = Str.strncpy4(ref RiSend0.RiBufSend, 0, b, 0, k);
        }

        /// <summary>
        /// Sends command 20 built from Conn.mesNvDest using send_rec_ri_slow. The log shows address
        /// and channel one-based, as they appear in the payload.
        /// </summary>
        public static int ri_cmd_nv_dest()
        {
            int r = 1;
            RiLog.Debug3("[ri] ri_cmd_nv_dest, ri={0} cla={1} chan={2} z={3}",
         Conn.mesNvDest.ri_addr + 1, Conn.mesNvDest.cla, Conn.mesNvDest.chan + 1, Conn.mesNvDest.zone);

            ushort cmd = 20;

            if (Conn.IsCancel()) { r = 2; return r; }
            fill_req_nv_dest(cmd, Conn.mesNvDest);
            if (Send1.send_rec_ri_slow() == 1) r = 1;

            return r;
        }



        //----------------
        public static bool IsCmdWithWaitAns(int cmd)
        {
            // True for commands 2, 6, 7, 8, 9, 11, 13, 18, 19 and 25. This is the same set for
            // which fill_req_ou_buf puts data from src into the payload.
            if (cmd == 2 || cmd == 6 || cmd == 7 || cmd == 8
                || cmd == 13 || cmd == 25
                || cmd == 9 || cmd == 18 || cmd == 19
                || cmd == 11)
            {
                return true;
            }
            return false;
        }

        //--- локальная очередь команд

        public static int ri_from_queue_one()
        {
            // Sends at most one entry from RiQueue, with 0 passed as the repeat count.
            // Conn.RfCmdResult is cleared first, so a value left by an earlier command is not
            // passed to RiQueue.ResultSend. When ResultSend returns true, a follow-up is queued: 1
            // after 2, 6, 7, 8 or 25; 12 after 13; 10 after 11; and 18 with the last flag set
            // after 19. An empty queue returns 1.
            int r = 1;
            int cnt = 0;
            Conn.RfCmdResult = 0;
            Qdev q = RiQueue.GetMesFromQueue();
            if (q == null) return r;
            r = ri_cmd_ou_q((ushort)q.cmd, q.ri, q.cla, q.chan, q.buf, q.len_buf, cnt);
            if (RiQueue.ResultSend(q, Conn.RfCmdResult))
            {
                if (q.cmd == 2 || q.cmd == 6 || q.cmd == 7 || q.cmd == 8 || q.cmd == 25)
                    RiQueue.AddQueue(1, q.ri, q.cla, q.chan, 0, false);
                if (q.cmd == 13)
                    RiQueue.AddQueue(12, q.ri, q.cla, q.chan, 0, false);
                if (q.cmd == 11)
                    RiQueue.AddQueue(10, q.ri, q.cla, q.chan, 0, false);
                if (q.cmd == 19)
                    RiQueue.AddQueue(18, q.ri, q.cla, q.chan, 0, true);
                RiLog.Debug3("[ri] Cmd ok, ri={0} cla={1} chan={2} cmd={3}", q.ri + 1, q.cla, q.chan + 1, q.cmd);
            }
            return r;
        }

        /// <summary>
        /// Walks RiQueueCmd by index up to the count read at the start, and sends each entry with
        /// its own repeat count. On success it queues the same follow-ups as ri_from_queue_one,
        /// except that 19 queues 18, 1 and 12. Entries with post_info also write a user log line. A
        /// null entry ends the walk with the last result, and a cancel ends it with 2.
        /// </summary>
        public static int ri_from_queue_cmd()
        {
            int r = 1;
            int cnt_que = RiQueueCmd.GetQueueCount();
            if (cnt_que == 0) return r;
            for (int i = 0; i < cnt_que; i++)
            {
                if (Conn.IsCancel()) { r = 2; return r; }
                // Preset to 1 before every entry, unlike the 0 used by ri_from_queue_one, so
                // ResultSend sees 1 unless the exchange changes it.
                Conn.RfCmdResult = 1;
                Qcmd q = RiQueueCmd.GetMesFromQueue(i);
                if (q == null) return r;
                r = ri_cmd_ou_q((ushort)q.cmd, q.ri, q.cla, q.chan, q.buf, q.len_buf, q.cnt);

                if (RiQueueCmd.ResultSend(q, Conn.RfCmdResult))

                {
                    if (q.cmd == 2 || q.cmd == 6 || q.cmd == 7 || q.cmd == 8 || q.cmd == 25)
                        RiQueue.AddQueue(1, q.ri, q.cla, q.chan, 0, false);
                    if (q.cmd == 13)
                        RiQueue.AddQueue(12, q.ri, q.cla, q.chan, 0, false);

                    if (q.cmd == 19)
                    {
                        RiQueue.AddQueue(18, q.ri, q.cla, q.chan, 0, true);
                        RiQueue.AddQueue(1, q.ri, q.cla, q.chan, 0, false);
                        RiQueue.AddQueue(12, q.ri, q.cla, q.chan, 0, false);
                    }

                    if (q.cmd == 11)
                        RiQueue.AddQueue(10, q.ri, q.cla, q.chan, 0, false);
                    if (q.post_info)
                    {
                        RiLog.Debug3("[ri] Cmd ok, ri={0} cla={1} chan={2} cmd={3}",
                            q.ri + 1, q.cla, q.chan + 1, q.cmd);
                        RiLog.Info("Команда выполнена ({0}) ", RiLog0.GetStrCmd(q.cmd, q.buf[0]));
                    }
                }
            }
            return r;
        }
        //-----------boot

        public static void RiBootInit()
        {
            // Sets size and block count to 0, so KoordBoot returns 0 until BootInit loads a file;
            // dumpBoot itself is kept.
            sizeDumpBoot = 0;
            n_blocks = 0;
        }
        /// <summary>
        /// Reads the whole file into dumpBoot. On any read error the exception is traced and size
        /// and block count are set to 0.
        /// </summary>
        public static void BootInit(string filename)
        {
            dumpBoot = null;
            try
            {
                dumpBoot = System.IO.File.ReadAllBytes(filename);
            }
            catch (Exception ex)
            {
                Tracex.x("ex: {0}", ex);
            }
            if (dumpBoot == null)
            {
                sizeDumpBoot = 0;
                n_blocks = 0;
                return;
            }
            sizeDumpBoot = dumpBoot.Length;

            // The first two bytes go out separately with boot command 4, and the rest is split
            // into 128-byte blocks rounded up. A 1000-byte file leaves 998 bytes: 998 / 128 is 7
            // with remainder 102, so there are 8 blocks.
            n_blocks = (sizeDumpBoot - 2) / 128;
            if (((sizeDumpBoot - 2) % 128) != 0) { n_blocks++; }

            Tracex.x("file boot, size={0:X5} n_blocks={1:X4} ", sizeDumpBoot, n_blocks);
        }


        /// <summary>
        /// Frames boot steps for destination 250. RiSend0.BootEnd is cleared before each step, so
        /// after a step it holds only what that exchange left. Commands other than 4 and 5 carry no
        /// payload.
        /// </summary>
        public static void fill_boot(int cmd, int ind)
        {
            RiSend0.TrDest = 250;
            RiSend0.TrCmd = (ushort)cmd;
            RiSend0.RiLenSend = 0;
            RiSend0.BootEnd = 0;
            int k = 0;
            // Command 4 sends the first two bytes of the file and resets ptboot.
            if (cmd == 4)
            {
                ptboot = 0;
                byte[] b = new byte[2];
                for (int i = 0; i < 2; i++)
                {
                    b[i] = dumpBoot[i];
                }
                RiSend0.RiLenSend = Str.strncpy4(ref RiSend0.RiBufSend, k, b, 0, 2);
                Tracex.h8("b:", b, 0, k);
                return;
            }
            //--------------command "boot data block"
            if (cmd == 5)
            {
                // Block ind starts at file offset ind * 128 + 2 and carries up to 128 bytes after
                // a leading byte holding the low eight bits of ind. For the last block of a
                // 1000-byte file, ind 7 gives ptboot 898, k 102 and then 103, so the frame has 103
                // bytes.
                ptboot = ind * 128 + 2;
                k = sizeDumpBoot - ptboot;
                if (k > 128) { k = 128; }
                k++;
                byte[] b = new byte[k];
                b[0] = (byte)(ind & 0xff);
                for (int i = 0; i < (k - 1); i++)
                {
                    b[i + 1] = dumpBoot[ptboot + i];
                }
                RiSend0.RiLenSend = Str.strncpy4(ref RiSend0.RiBufSend, 0, b, 0, k);
            }
        }

        /// <summary>
        /// Runs one boot step on unit index 0 with send_rec_ri_boot. Returns 2 if a boot cancel was
        /// requested before sending, 1 on a reply, and 0 otherwise.
        /// </summary>
        public static int ri_cmd_b(ushort cmd, int ind)
        {
            int r = 0;
            Tracex.x("Send2.ri_cmd_b, cmd={0} ind={1:X4} ", cmd, ind);
            Ri.ri_addr_for_req = 0;

            if (Conn.IsCancelBoot()) { r = 2; return r; }
            fill_boot(cmd, ind);
            if (Send1.send_rec_ri_boot() == 1) r = 1;

            return r;
        }


        //-------------------
        public static int KoordBoot()
        {
            // Runs the boot in a fixed order: a cancellable half-second pause and command 111,
            // whose result is discarded. Next come boot commands 2, 3 and 4, each of which must
            // return 1 or the boot stops with that result. Every data block follows, and command 1
            // is sent last only if BootEnd is 1.
            Tracex.x("RiSend.Boot");
            int r = 0;

            if (sizeDumpBoot == 0) return r;
            // Progress is reported about every tenth of the blocks. With 250 blocks k_proc is 25,
            // so the first report comes after index 24 and shows 24 * 100 / 250 = 9. With fewer
            // than 10 blocks k_proc is 0 and every block reports.
            int k_proc = (n_blocks / 10);
            int cnt_proc = 0;

            //boot
            pausa_with_cancel(5);
            if (EventBoot != null) EventBoot(5);

            //cmd 111
            r = ri_cmd_before_boot(111, 0);  //пусть будет задержка

            //cmd 2. boot start
            r = ri_cmd_b(2, 0);
            if (r != 1) return r;
            //cmd 3. boot erase flash
            r = ri_cmd_b(3, 0);
            if (r != 1) return r;

            //cmd 4. boot id
            r = ri_cmd_b(4, 0);
            if (r != 1) return r;
            if (EventBoot != null) EventBoot(10);

            //data
            for (int i = 0; i < n_blocks; i++)
            {
                Tracex.x("for, i={0} n_block={1} ", i, n_blocks);
                r = ri_cmd_b(5, i);
                if (r != 1) return r;
                cnt_proc++;
                if (cnt_proc >= k_proc)
                {
                    cnt_proc = 0;
                    if (EventBoot != null) EventBoot(i * 100 / n_blocks);
                }
            } // for (int i = 0; i < n_blocks; i++)

            //cmd 1. boot finish
            if (RiSend0.BootEnd != 1)
            {
                Tracex.x("boot end error");
                return 0;
            }
            r = ri_cmd_b(1, 0);

            return r;
        }




    }
}
