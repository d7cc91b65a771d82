/*
 * Processes a status reply. Byte 1 updates the coordinator's own status through RiKoords, then
 * each following 5-byte record updates one unit, provided that unit is marked present.
 */
namespace SylaRa
{
    class Mes_69
    {
        public static void mes_69_ri(int addr, int stat)
        {
            RiKoords.UpdStat(addr, stat);
        }

        public static void mes_69_one(byte[] buf)
        {
            int ri_addr = Ri.ri_addr_for_req;
            // Class is the low three bits of byte 0, the channel is 1-based in byte 1, and bytes 2
            // to 4 are passed on as the status values.
            int cla = buf[0] & 7;
            int ou = buf[1] - 1;
            if (!RiStat.Is_ou_present(ri_addr, cla, ou))
            {
                RiLog.Error(" [ri] This ou is not with us, ri={0} cla={1} ch={2}", ri_addr, cla, ou);
                return;
            }
            RfDevices.RiUpdStat(ri_addr, cla, ou, buf[2], buf[3], buf[4]);
        }

        public static void mes_69(byte[] src, int len)
        {
            byte[] buf = new byte[16];

            mes_69_ri(Ri.ri_addr_for_req, src[1]);
            // Records start at byte 2, so a 7-byte reply holds one record and a 12-byte reply
            // holds two. Shorter replies update only the coordinator.
            if (len < 7)
                return;

            len -= 2;
            int cnt = len / 5;
            for (int i = 0; i < cnt; i++)
            {
                Str.strncpy4(ref buf, 0, src, i * 5 + 2, 5);
                mes_69_one(buf);
            }
        }

    }
}
