/*
 * Records which panel addresses are present and, for each address, which device class and channel
 * are in use, as 0/1 flags in static arrays. Every setter, clearer and query ignores negative or
 * too-large arguments, and the queries return false for them. Clearing a device flag also calls
 * RfDevices.DelRfDevice with the same three values.
 */
using System.Net.Sockets;
using System.Windows.Forms;

namespace SylaRa
{
    /// <summary>
    /// блок определений на уровне панели - сколько и какие типы внешних устройств определены
    /// </summary>
    class RiStat
    {
        /// <summary>
        /// Presence flag per zero-based panel address.
        /// </summary>
        private static int[] ri_present = new int[Ri.RI_MAX_ADDR];
        /// <summary>
        /// Presence flag per address, device class and channel, all zero-based.
        /// </summary>
        private static int[, ,] ri_ou_present = new int[Ri.RI_MAX_ADDR, Ri.RI_MAX_CLASS, Ri.RI_MAX_CHAN];
        private static int[] ri_must_present = new int[Ri.RI_MAX_ADDR];
        /// <summary>
        /// Zeros only the class-and-channel table for every address; address flags change only
        /// through set_ri_present and clr_ri_present.
        /// </summary>
        public static void RiStat_Init()
        {
            for (int i = 0; i < Ri.RI_MAX_ADDR; i++)
            {
                for (int j = 0; j < Ri.RI_MAX_CLASS; j++)
                {
                    for (int k = 0; k < Ri.RI_MAX_CHAN; k++)
                    {
                        ri_ou_present[i, j, k] = 0;
                    }
                }
            }
        }
        
        public static void set_ri_present(int ri_addr)
        {
            if (ri_addr < 0) return;
            if (ri_addr >= Ri.RI_MAX_ADDR) return;
            ri_present[ri_addr] = 1;
        }

        public static void clr_ri_present(int ri_addr)
        {
            if (ri_addr < 0) return;
            if (ri_addr >= Ri.RI_MAX_ADDR) return;
            ri_present[ri_addr] = 0;
        }
    
        public static bool Is_ri_present(int ri_addr)
        {
            if (ri_addr < 0) return false;
            if (ri_addr >= Ri.RI_MAX_ADDR) return false;
            if (ri_present[ri_addr] == 0) return false;
            return true;
        }

        /// <summary>
        /// The log line shows the zero-based values. The trace shows address and channel one-based
        /// and the class unchanged: ri_addr 0, class 1, chan 2 traces as "1 1 3".
        /// </summary>
        public static void set_ou_present(int ri_addr, int ou_class, int ou_chan)
        {
            if ((ri_addr < 0) || (ou_class < 0) || (ou_chan < 0))
                return;
            if (ri_addr >= Ri.RI_MAX_ADDR) return;
            if (ou_class >= Ri.RI_MAX_CLASS) return;
            if (ou_chan >= Ri.RI_MAX_CHAN) return;
            ri_ou_present[ri_addr, ou_class, ou_chan] = 1;
            RiLog.Debug2("[ri] set_ou_present {0} {1} {2} ", ri_addr, ou_class, ou_chan);
            Tracex.x("set_ou_present {0} {1} {2} ", ri_addr + 1, ou_class, ou_chan + 1);
        }

        /// <summary>
        /// After clearing the flag, passes the same zero-based values to RfDevices.DelRfDevice.
        /// Out-of-range input returns before either step.
        /// </summary>
        public static void clr_ou_present(int ri_addr, int ou_class, int ou_chan)
        {
            if ((ri_addr < 0) || (ou_class < 0) || (ou_chan < 0))
                return;
            if (ri_addr >= Ri.RI_MAX_ADDR) return;
            if (ou_class >= Ri.RI_MAX_CLASS) return;
            if (ou_chan >= Ri.RI_MAX_CHAN) return;
            ri_ou_present[ri_addr, ou_class, ou_chan] = 0;
            RfDevices.DelRfDevice(ri_addr, ou_class, ou_chan);
        }

        public static bool Is_ou_present(int ri_addr, int ou_class, int ou_chan)
        {
            if ((ri_addr < 0) || (ou_class < 0) || (ou_chan < 0))
                return false;
            if (ri_addr >= Ri.RI_MAX_ADDR) return false;
            if (ou_class >= Ri.RI_MAX_CLASS) return false;
            if (ou_chan >= Ri.RI_MAX_CHAN) return false;
            if (ri_ou_present[ri_addr, ou_class, ou_chan] != 0) return true;
            return false;
        }
    }
}
