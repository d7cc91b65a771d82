/*
 * Handles coordinator replies for the request pending in Ri. mes_61 records a version and
 * registers the coordinator in RiKoords. mes_63 takes a registration result and, on success, adds
 * each listed unit and queues follow-up requests for it. mes_6c passes a parameter reply to
 * RiKoords.SetParams. The outcome of mes_63 is reported through flags in Conn.
 */
namespace SylaRa
{
    class Mes_6x
    {

        public static void mes_61(byte[] src, int len_src)
        {
            // RiSend.GetVersPanel sets Conn.Dummy around its first version probes, so their
            // replies register nothing.
            if (Conn.Dummy)
                return;

            int ri = Ri.ri_addr_for_req;
            if (src[0] != 0)
                return;

            // The version is bytes 4 and 3 printed as two-digit numbers, so src[3]=2 and src[4]=3
            // give "03.02". The serial is little-endian in bytes 1 and 2, so 0x10 and 0x01 give
            // "272".
            string vers = string.Format("{0:d2}.{1:d2}", src[4], src[3]);
            string nv_num = string.Format("{0}", (src[2] << 8) + src[1]);

            RiLog0.LogVersion(ri, vers, nv_num);

            RiKoords.AddRiKoord(ri, vers, nv_num);
        }

        public static void mes_62(byte[] src, int len_src)
        {
            return;
        }

        public static void mes_63(byte[] src, int len_src)
        {
            byte[] buf = new byte[16];

            int r = src[0];
            int ser = (src[3] << 8) + src[2];

            // Status 7 sets neither flag. Status 0 sets RfRegOk, even when no units are listed,
            // and any other status sets RfRegErr.
            if (r == 7)
                return;

            if (r == 0)
            {
                int oug = src[1];
                int cnt = (len_src - 4) / 4;

                for (int i = 0; i < cnt; i++)
                {
                    Str.strncpy4(ref buf, 0, src, i * 4 + 4, 4);

                    int ri = Ri.ri_addr_for_req;
                    int ou = buf[0] - 1;
                    // Class is bits 4 to 6 of byte 1. The type spans bytes 1 and 2, so it includes
                    // those class bits.
                    int cla = (buf[1] >> 4) & 7;
                    int tp = (buf[1] << 8) + buf[2];
                    // The unit is marked present before it is added, so later replies for it pass
                    // the presence checks. Four requests are queued for it, plus a fifth when
                    // Is_cmd12 holds.
                    RiStat.set_ou_present(ri, cla, ou);
                    RfDevices.AddRfDevice(ri, cla, ou, oug, tp, 0, i, ser);

                    RiQueue.AddQueue(CmdRi.C_15, ri, cla, ou, 0, false);
                    RiQueue.AddQueue(CmdRi.C_12, ri, cla, ou, 0, false);
                    RiQueue.AddQueue(CmdRi.C_1, ri, cla, ou, 0, false);
                    RiQueue.AddQueue(CmdRi.C_30, ri, cla, ou, 0, false);

                    if (RfDevices.Is_cmd12(ri, cla, ou))
                        RiQueue.AddQueue(CmdRi.C_18, ri, cla, ou, 0, false);

                }
                RiLog.Debug3("[ri] mes_63, RfRegOk");
                Conn.RfRegOk = true;
            }
            else
            {
                RiLog.Debug3buf("[ri] mes_63, RfRegErr ", src, len_src);
                Conn.RfRegErr = true;
            }
        }

        public static void mes_64(byte[] src, int len_src)
        {
            return;
        }

        public static void mes_60(byte[] src, int len_src)
        {
            int ri = Ri.ri_addr_for_req;
        }


        public static void mes_6c(byte[] src, int len_src)
        {
            RiKoords.SetParams(Ri.ri_addr_for_req, src, len_src);

        }

    }
}
