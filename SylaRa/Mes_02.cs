/*
 * Stores the first reply byte in Conn.RfCmdResult as the result of the pending radio command,
 * after a debug log.
 */
using System;

namespace SylaRa
{
	class Mes_02
	{
		public static void mes_02(int cmd, Byte[] buf, int len)
		{
			int ri, cla, chan;
			RiLog.Debug3("[ri] mes_02 - cmd={0:X2} {1:X2} {2:X2}", cmd, buf[0], buf[1]);
			ri = Ri.ri_addr_for_req;
			cla = Ri.ou_class_for_req;
			chan = Ri.ou_chan_for_req;
			int res1 = buf[0];
			Conn.RfCmdResult = res1;
		}
	}
}
