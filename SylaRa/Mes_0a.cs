/*
 * Routes a reply by the class of the unit named in the pending request in Ri. Class 1 and 4
 * replies go to mes_8a_temper, class 3 replies go to mes_4a_kp, and any other class is ignored.
 */
namespace SylaRa
{
    internal class Mes_0a
    {

        public static void mes_4a_kp(byte[] buf, int len)
        {
        }

        public static void mes_8a_temper(byte[] src, int len_src)
        {
            // A reply reaches RfDevices only if its status byte is zero and it holds at least
            // three bytes. The address, class and channel of the pending request identify the unit
            // to update.
            if (src[0] != 0)
                return;

            if (len_src < 3)
                return;

            RfDevices.RiUpdSensor(Ri.ri_addr_for_req, Ri.ou_class_for_req, Ri.ou_chan_for_req, src);
        }

        public static void mes_0a(byte[] src, int len_src)
        {
            if (Ri.ou_class_for_req == 3)//kp
            {
                mes_4a_kp(src, len_src);
                return;
            }

            if (Ri.ou_class_for_req == 4)
            {
                mes_8a_temper(src, len_src);
                return;
            }
            if (Ri.ou_class_for_req == 1)
            {
                mes_8a_temper(src, len_src);
                return;
            }
        }

    }
}
