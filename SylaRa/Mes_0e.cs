/*
 * A zero first byte clears the requested unit's presence mark and any other value is logged; both
 * paths reset the pending radio command to NONE.
 */
namespace SylaRa
{
	class Mes_0e
	{
		public static void mes_0e(byte[] src, int len_src)
		{
			if (src[0] == 0)
			{
				RiStat.clr_ou_present(Ri.ri_addr_for_req,
					Ri.ou_class_for_req, Ri.ou_chan_for_req);
				Conn.SetRfCmd(CmdRi.NONE);
			}
			else
			{
				RiLog.Debug3buf("[ri] mes_0e err", src, len_src);
				Conn.SetRfCmd(CmdRi.NONE);
			}
		}
	}
}
