/*
 * Handles replies that list units on a coordinator. mes_14 splits a reply into 4-byte records and
 * passes each one to mes_14_1. mes_14_1 adds a unit to RfDevices only if it matches the class and
 * channel of the pending request in Ri and has already been marked present. mes_15 reads a
 * presence bitmap and marks the channel of each set bit as present, which is what lets later
 * records pass that check.
 */
namespace SylaRa
{
    internal class Mes_14
    {

        public static void mes_14_1(int cla, byte[] buf, int second, int oug, int ser)
        {
            Tracex.h8("mes_14_1: ", buf, 0, 4); 
            Tracex.x("mes_14_1, second={0} oug={1} ", second, oug);
            RiLog.Debug3("[ri] mes_14  {0:X2} {1:X2} {2:X2} {3:X2} ", buf[0], buf[1], buf[2], buf[3]);
            int ri = Ri.ri_addr_for_req;
            // Channels arrive 1-based and are kept 0-based. The type is big-endian in bytes 1 and
            // 2, so record 05 12 34 gives ch=4 and tp=0x1234.
            int ch = buf[0] - 1;
            ushort tp = (ushort)((buf[1] << 8) + buf[2]);
            Tracex.x(" ou = {0} type = {1:X4}", ch + 1, tp);

            if (ch != Ri.ou_chan_for_req || cla != Ri.ou_class_for_req)
            {
                Tracex.x("[ri] I didn't req for this ou cla={0} ch={1} ", cla, ch + 1);
                return;
            }

            if (!RiStat.Is_ou_present(ri, cla, ch))
            {
                Tracex.x("[ri] This ou is not with us, cla={0} ch={1} ", cla, ch + 1);
                return;
            }
            RfDevices.AddRfDevice(ri, cla, ch, oug, tp, 0, second, ser);
        }

        public static void mes_14(int cla, byte[] src, int len)
        {
            // A reply needs at least one record after its 4-byte header and a zero status byte.
            // The header holds the group in byte 1 and a little-endian serial in bytes 2 and 3.
            if (len < 8)
                return;

            byte[] buf = new byte[16];

            if (src[0] != 0)
                return;
            int oug = src[1];
            int ser = (src[3] << 8) + src[2];
            // Bytes short of a full record are dropped, so len 11 gives cnt 1. Record i starts at
            // src[4+4*i], and its index is passed on as second.
            int cnt = (len - 4) / 4;

            Tracex.h8("mes_14: ", src, 0, len);
            Tracex.x("mes_cnt = {0} oug={1} ", cnt, oug);
            for (int i = 0; i < cnt; i++)
            {
                Str.strncpy4(ref buf, 0, src, i * 4 + 4, 4);
                mes_14_1(cla, buf, i, oug, ser);
            }
        }

        public static void mes_15(int cla, byte[] src, int len)
        {
            if (src[0] != 0)
            {
                RiLog0.TraceLog("err, mes 15, src[0] != 0");
                return;
            }

            if (len < 8)
            {
                RiLog0.TraceLog("err, mes 15, len < 8");
                return;
            }

            // Each byte after the status byte holds eight channels: bit i of src[p+1] stands for
            // channel p*8+i. For example, src[2]=0x05 marks channels 8 and 10. A channel number
            // above RI_MAX_CHAN ends the scan of that byte.
            for (int p = 0; p < len - 1; p++)
            {
                int i;
                byte b = src[p + 1];
                for (i = 0; i < 8; i++)
                {
                    int n = p * 8 + i;
                    if (n > Ri.RI_MAX_CHAN)
                        break;
                    if ((b & (1 << i)) != 0)
                    {
                        RiStat.set_ou_present(Ri.ri_addr_for_req, cla, n);
                    }
                }
            }
        }
    }
}
