/*
 * Keeps the radio coordinators found on the link, with their link parameters and status bits.
 * Replies add coordinators by address, and the first one added becomes Conn.CurrentKoord. The
 * setters never edit a stored coordinator: they change a copy of the current one and queue
 * commands in RiQueueKoord, so stored values change only when a parameter reply comes back through
 * SetParams. SetParams rebuilds listKoords and raises EventUpdStatK, while a status byte change
 * raises only the event.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace SylaRa
{
    internal class RiKoords
    {
        /// <summary>
        /// Every coordinator in the order it was found. Ind is its position at the moment it was
        /// added.
        /// </summary>
        private static List<RiKoord> lk = new List<RiKoord>(); 
        private static List<RiKoord> lk_temp = new List<RiKoord>();

        /// <summary>
        /// Holds only enabled coordinators and is cleared and refilled by UpdListKoords.
        /// </summary>
        public static ObservableCollection<RiKoord> listKoords = new ObservableCollection<RiKoord>();

        public static Events.EmptyHandler EventUpdStatK;
        /// <summary>
        /// Panel version text built by SetNvVers.
        /// </summary>
        public static string NvVers = "";

        public static void RiKoords_Init()
        {
            // Clears lk only; listKoords keeps its old entries until the next UpdListKoords.
            lk.Clear();
        }

        /// <summary>
        /// A repeated report from a known, enabled address is ignored, so version and serial keep
        /// their first values. Addresses are 0-based and are logged as Addr+1.
        /// </summary>
        public static void AddRiKoord(int ri_addr, string vers, string sernum)
        {
            if (GetKoordByAddr(ri_addr) != null)
                return;

            RiKoord rk = new RiKoord(lk.Count, ri_addr, vers, sernum);

            lk.Add(rk);

            if (lk.Count == 1)
                Conn.CurrentKoord = ri_addr;

            RiLog.Debug3("[ri] Ri add koord {0}", ri_addr + 1);
            RiLog.Info("Обнаружен координатор (БРШС), адрес {0} ", rk.Addr + 1);
        }

        /// <summary>
        /// Linear scan that skips disabled entries. Returns null when no enabled entry has the
        /// address.
        /// </summary>
        public static RiKoord GetKoordByAddr(int ri_addr)
        {
            for (int i = 0; i < lk.Count; i++)
            {
                RiKoord r = lk[i];
                if (!r.Enabled) continue;
                if (r.Addr == ri_addr)
                    return r;
            }
            return null;
        }

        /// <summary>
        /// Maps a list index to an address, or returns -1 if no enabled entry has that index.
        /// </summary>
        public static int GetKoordByInd(int ind)
        {
            for (int i = 0; i < lk.Count; i++)
            {
                RiKoord r = lk[i];
                if (!r.Enabled) continue;
                if (r.Ind == ind)
                    return r.Addr;
            }
            return -1;
        }

        /// <summary>
        /// Replies for unknown addresses are dropped. Byte 1 is the network number, the low five
        /// bits of byte 2 are the litera, and byte 3 holds the index period in its high nibble and
        /// the period in its low nibble. For example, 0x25 gives index 2 and period 5.
        /// </summary>
        public static void SetParams(int ri_addr, byte[] buf, int len)
        {
            RiKoord r = GetKoordByAddr(ri_addr);
            if (r == null)
                return;

            int numNet = buf[1];
            int literaCode = buf[2] & 0x1f;
            int indexPeriod = (buf[3] >> 4) & 0xf;
            int periodCode = buf[3] & 0xf;

            r.SetLitera(literaCode, numNet, periodCode, indexPeriod);

            UpdStat();
        }

        public static void UpdListKoords()
        {
            listKoords.Clear();
            for (int i = 0; i < lk.Count; i++)
            {
                if (lk[i].Enabled)
                    listKoords.Add(lk[i]);
            }
        }

        public static void UpdStat()
        {
            UpdListKoords();
            if (EventUpdStatK != null)
                EventUpdStatK();
        }

        /// <summary>
        /// Lists every entry, disabled ones included, as 1-based address text.
        /// </summary>
        public static List<string> GetListKoord()
        {
            List<string> m = new List<string>();
            for (int i = 0; i < lk.Count; i++)
            {
                RiKoord r = lk[i];
                m.Add((r.Addr + 1).ToString());
            }
            return m;
        }

        public static RiKoord GetCurrentKoord()
        {
            return RiKoords.GetKoordByAddr(Conn.CurrentKoord);
        }

        /// <summary>
        /// Needs at least seven bytes from i. Bytes 01 23 00 41 01 02 03 give "NV123A v01.02.03",
        /// because zero letter bytes are skipped. A byte at i+7 supplies the panel flags only when
        /// len exceeds 7.
        /// </summary>
        public static void SetNvVers(byte[] buf, int i, int len)
        {
            Tracex.h8("vers:", buf, i, len);
            string s = string.Format("NV{0:X}{1:X2}", buf[i], buf[i + 1]);
           
            if (buf[i + 2] != 0)
                s += string.Format("{0}", (char)buf[i + 2]);

            if (buf[i + 3] != 0)
                s += string.Format("{0}", (char)buf[i + 3]);

            s += string.Format(" v{0:X2}.{1:X2}.{2:X2}", buf[i + 4], buf[i + 5], buf[i + 6]);

            Tracex.d("vers:", s);
            NvVers = s;
            RiLog.Info("Подключен к панели {0} ", s);

            int pan_flags = 0;

            if(len > 7)
                pan_flags = buf[i + 7];

            Ri.FillTypeDeviceMain(s, pan_flags, true);
        }

        /// <summary>
        /// Raises EventUpdStatK only when the coordinator reports a changed status byte, and does
        /// not rebuild listKoords.
        /// </summary>
        public static void UpdStat(int ri_addr, int stat)
        {
            RiKoord r = GetKoordByAddr(ri_addr);
            if (r == null)
                return;

            if (r.UpdStat(stat))
            {
                if (EventUpdStatK != null)
                    EventUpdStatK();
            }
        }

        /// <summary>
        /// Copies only the index, address and four link parameters into a new object, so the
        /// setters can alter one value without touching the stored coordinator. Returns null when
        /// the current address is not found.
        /// </summary>
        public static RiKoord GetCopyKoord()
        {
            RiKoord r = GetKoordByAddr(Conn.CurrentKoord);
            if (r == null)
                return null;
            RiKoord k = new RiKoord(0, 0, "", "");
            k.Ind = r.Ind;
            k.Addr = r.Addr;
            k.Litera = r.Litera;
            k.NumNet = r.NumNet;
            k.Period = r.Period;
            k.IndexPeriod = r.IndexPeriod;
            return k;
        }

        /// <summary>
        /// Reverses SetParams' packing: NumNet, then Litera, then (IndexPeriod&lt;&lt;4)+Period, so
        /// index 2 and period 5 give 0x25.
        /// </summary>
        static public void FillParams(ref byte[] dst, RiKoord r)
        {
            dst[0] = (byte)r.NumNet;
            dst[1] = (byte)r.Litera;
            dst[2] = (byte)((r.IndexPeriod << 4) + r.Period);
        }

        /// <summary>
        /// Queues the write of all three parameter bytes, then a 0x6c request. The stored
        /// coordinator is not changed here.
        /// </summary>
        static public void CmdToQueue(RiKoord r)
        {
            byte[] buf = new byte[8];
            FillParams(ref buf, r);

            RiQueueKoord.AddQueue(0x6d, r.Addr, buf[0], buf[1], buf[2]);
            RiQueueKoord.AddQueue(0x6c, r.Addr, 0, 0, 0);
        }

        /// <summary>
        /// Each setter changes one field on the copy but sends all three bytes, so the other fields
        /// come from the last values stored by SetParams.
        /// </summary>
        public static void SetLitera(int litera)
        {
            RiKoord rk = GetCopyKoord();
            if (rk == null)
                return;
            rk.Litera = litera;
            CmdToQueue(rk);

            RiLog.Info("Изменение параметра Литера, БРШС={0} val={1}", rk.Addr + 1, litera);
        }

        public static void SetNumNet(int numNet)
        {
            RiKoord rk = GetCopyKoord();
            if (rk == null)
                return;
            rk.NumNet = numNet;
            CmdToQueue(rk);

            RiLog.Info("Изменение параметра Номер сети, БРШС={0} val={1}", rk.Addr + 1, numNet);
        }

        public static void SetPeriod(int period)
        {
            RiKoord rk = GetCopyKoord();
            if (rk == null)
                return;
            rk.Period = period;
            CmdToQueue(rk);
            RiLog.Info("Изменение параметра Период связи, БРШС={0} val={1}", rk.Addr + 1, period);
        }



        public static void SetIndexPeriod(int indexPeriod)
        {
            RiKoord rk = GetCopyKoord();
            if (rk == null)
                return;
            rk.IndexPeriod = indexPeriod;
            CmdToQueue(rk);

            RiLog.Info("Изменение параметра Индекс периода, БРШС={0} val={1}", rk.Addr + 1, indexPeriod);
        }

        public static void CmdClearMem()
        {
            RiKoord rk = GetCopyKoord();
            if (rk == null)
                return;

            // Only the address matters for this command, and no parameter request follows it.
            RiQueueKoord.AddQueue(0x6e, rk.Addr, 0, 0, 0);

            RiLog.Info("Очистка памяти в БРШС адрес {0} ", rk.Addr + 1);
        }

        public static void CmdRestart()
        {
            RiKoord rk = GetCopyKoord();
            if (rk == null)
                return;

            RiQueueKoord.AddQueue(0x6f, rk.Addr, 0, 0, 0);

            RiLog.Info("Перезапуск БРШС адрес {0} ", rk.Addr + 1);
        }

        /// <summary>
        /// Queues nothing; it hands the address to Conn.SetKoordBoot.
        /// </summary>
        public static void CmdBoot()
        {
            Tracex.x("RiKoords.CmdBoot");
            RiKoord rk = GetCopyKoord();
            if (rk == null)
                return;

            Conn.SetKoordBoot(rk.Addr);
            RiLog.Info("Обновление версии в БРШС адрес {0} ", rk.Addr + 1);
        }
    }

    /// <summary>
    /// One coordinator with its link parameters and the status flags decoded from its last status
    /// byte. StatEx is kept in step with those flags.
    /// </summary>
    internal class RiKoord
    {
        public int Ind;
        public int Addr;
        public string Vers;
        public int Litera;
        public int NumNet;
        public int Period;
        public int IndexPeriod;
        public string SerNum;

        public bool Enabled;

        public bool Pwr1;
        public bool Pwr2;
        public bool Tamp;
        public bool Retr;
        public bool Inp1;
        public bool Inp2;
        public bool Reg;
        public string StatEx;

        /// <summary>
        /// Last status byte, starting at 0. A first status of 0 therefore counts as no change and
        /// leaves the cleared flags in place.
        /// </summary>
        private int stat_b1;

        public RiKoord(int ind, int addr, string vers, string serNum)
        {
            Ind = ind;
            Addr = addr;
            Vers = vers;
            SerNum = serNum;
            Enabled = true;
            ClrStat();
            StatEx = GetStatEx();
        }

        public RiKoord(int ind, int addr, string vers, string serNum, int litera, int numNet, int period, int indexPeriod)
        {
            Ind = ind;
            Addr = addr;
            Vers = vers;
            Litera = litera;
            NumNet = numNet;
            Period = period;
            IndexPeriod = indexPeriod;
            SerNum = serNum;
            Enabled = true;
            ClrStat();
            StatEx = GetStatEx();
        }

        public void SetLitera(int litera)
        {
            Litera = litera;
        }


        public void SetLitera(int litera, int numNet, int period, int indexPeriod)
        {
            Litera = litera;
            NumNet = numNet;
            Period = period;
            IndexPeriod = indexPeriod;
        }

        public void ClrStat()
        {
            Pwr1 = false;
            Pwr2 = false;
            Tamp = false;
            Retr = false;
            Inp1 = false;
            Inp2 = false;
            Reg = false;
        }

        /// <summary>
        /// Retr and Reg do not count against normal state.
        /// </summary>
        public bool IsOk()
        {
            if (!Pwr1 && !Pwr2 && !Tamp && !Inp1 && !Inp2)
                return true;
            return false;
        }


        /// <summary>
        /// Returns true only when b1 differs from the last byte. Bit 0 is ignored, and bits 1 to 7
        /// set Inp1, Inp2, Reg, Pwr1, Pwr2, Tamp and Retr in that order, so 0x50 sets Pwr1 and
        /// Tamp.
        /// </summary>
        public bool UpdStat(int b1)
        {
            if (stat_b1 == b1)
                return false;
            stat_b1 = b1;
            ClrStat();
            if ((b1 & 0x2) != 0)
                Inp1 = true;
            if ((b1 & 0x4) != 0)
                Inp2 = true;
            if ((b1 & 0x8) != 0)
                Reg = true;
            if ((b1 & 0x10) != 0)
                Pwr1 = true;
            if ((b1 & 0x20) != 0)
                Pwr2 = true;
            if ((b1 & 0x40) != 0)
                Tamp = true;
            if ((b1 & 0x80) != 0)
                Retr = true;

            StatEx = GetStatEx();
            return true;
        }

        /// <summary>
        /// When IsOk holds, the whole text is replaced by the normal line, which drops any relay or
        /// binding lines built above.
        /// </summary>
        public string GetStatEx()
        {
            string str = "";
            if (Retr)
                str = "Ретранслятор\r\n";

            if (Tamp)
                str += "Тампер\r\n";
            if (Pwr1)
                str += "Неиспр.питания 1\r\n";

            if (Pwr2)
                str += "Неиспр.питания 2\r\n";

            if (Reg)
                str += "Связывание\r\n";

            if (Inp1)
                str += "Вход1\r\n";

            if (Inp2)
                str += "Вход2\r\n";

            if (IsOk()) str = "Норма\r\n";

            return str;
        }


    }
}
