/*
 * Handlers for replies to requests aimed at one output unit. Each reads the unit's RI address,
 * class and channel from the request fields in Ri. If RiStat says that unit is absent, the reply
 * is dropped with an error log; otherwise reply bytes go on to RfDevices.
 */
using System;

namespace SylaRa
{
	class Mes_01
	{
		public static void mes_01(Byte[] buf, int len)
		{
			int ri, cla, chan;
			ri = Ri.ri_addr_for_req;
			cla = Ri.ou_class_for_req;
			chan = Ri.ou_chan_for_req;
			if (!RiStat.Is_ou_present(ri, cla, chan))
			{
				RiLog.Error(" [ri] This ou is not with us, ri={0} cla={1} ch={2}", ri, cla, chan);
				return;
			}
			// Bytes 1 to 3 carry the status; byte 0 is not passed on.
			RfDevices.RiUpdStat(ri, cla, chan, buf[1], buf[2], buf[3]);

		}

		public static void mes_0c(Byte[] buf, int len)
		{
			int ri, cla, chan;
			ri = Ri.ri_addr_for_req;
			cla = Ri.ou_class_for_req;
			chan = Ri.ou_chan_for_req;
			if (!RiStat.Is_ou_present(ri, cla, chan))
			{
				RiLog.Error(" [ri] This ou is not with us, ri={0} cla={1} ch={2}", ri, cla, chan);
				return;
			}
			RfDevices.RiUpd0C(ri, cla, chan, buf[1], buf[2]);
		}

		public static void mes_1e(Byte[] buf, int len)
		{
			int ri, cla, chan;
			ri = Ri.ri_addr_for_req;
			cla = Ri.ou_class_for_req;
			chan = Ri.ou_chan_for_req;
			if (!RiStat.Is_ou_present(ri, cla, chan))
			{
				RiLog.Error(" [ri] This ou is not with us, ri={0} cla={1} ch={2}", ri, cla, chan);
				return;
			}
			RfDevices.RiSetVers(ri, cla, chan, buf[1], buf[2]);
		}
		public static void mes_12(Byte[] buf, int len)
		{
			int ri, cla, chan;
			RiLog.Debug3buf("[ri] -- mes 12: ", buf, 3);
			ri = Ri.ri_addr_for_req;
			cla = Ri.ou_class_for_req;
			chan = Ri.ou_chan_for_req;
			// Conn.RfCmdResult is set before the presence check, so the result is recorded even
			// for an absent unit; only a zero result updates the device, with byte 1.
			int n = buf[0];
			Conn.RfCmdResult = n;
			if (!RiStat.Is_ou_present(ri, cla, chan))
			{
				return;
			}
			if (n == 0)
			{
				RiLog.Debug3buf("[ri] -- mes 12 res=0: ", buf, 3);
				RfDevices.RiUpd12(ri, cla, chan, buf[1]);
			}
		}
	}
}
