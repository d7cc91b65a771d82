/*
 * Converts a signal report into a level from 0 to 100 and stores it in RfDevices for the unit
 * named by the pending request in Ri.
 */
namespace SylaRa
{
    internal class Mes_0f
    {
        /// <summary>
        /// buf[1] selects a band and buf[2] is a raw value. Each band has a base level, adds the
        /// part of the value above the band's threshold, and caps at the next band's base. Example:
        /// buf[1]=2, buf[2]=115 gives 40+15=55, while buf[2]=150 caps at 70. Any other buf[1] gives
        /// 0.
        /// </summary>
        public static int get_rssi(byte[] buf)
        {
            int x, db;
            int rssi = 0;
            x = buf[1];
            db = buf[2];

            if (x == 1)
            {
                rssi = 15;
                db -= 90;
                if (db > 0)
                    rssi += db;
                if (rssi > 40) rssi = 40;
            }
            else if (x == 2)
            {
                rssi = 40;
                db -= 100;
                if (db > 0)
                    rssi += db;
                if (rssi > 70) rssi = 70;
            }
            else if (x == 3)
            {
                rssi = 70;
                db -= 117;
                if (db > 0)
                    rssi += db;
                if (rssi > 100) rssi = 100;
            }
            return rssi & 0xff;
        }

        public static void mes_0f(byte[] buf, int len)
        {
            int rssi = 0;
            rssi = get_rssi(buf);

            RfDevices.UpdRssi(Ri.ri_addr_for_req, Ri.ou_class_for_req, Ri.ou_chan_for_req, rssi);
        }

    }
}
