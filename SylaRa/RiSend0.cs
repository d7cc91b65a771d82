/*
 * Builds and writes outgoing frames from the shared fields TrCmd, TrDest, TrAddress and TrRepeat
 * and the payload in RiBufSend/RiLenSend, which callers fill before SendRfRi or SendRfRiBoot. RI
 * frames get a CRC and byte escaping, so 0xC0 to 0xC2 appear only as the start byte. Boot frames
 * get a CRC but no escaping.
 */
using System;

namespace SylaRa
{
	class RiSend0
	{
		public static UInt16 TrCmd;
		public static Byte TrAddress;
		public static Byte TrRepeat;
		public static Byte TrDest;
		public static Int32 BootEnd;
		public static Int32 RiLenSend;
		public static Byte[] RiBufSend = new Byte[512];

		public static void SetRepeat(int repeat)
		{
			// Only the first attempt goes out with repeat 0; any retry is flagged with 128.
			if (repeat > 0)
				RiSend0.TrRepeat = 128;
			else
				RiSend0.TrRepeat = 0;
		}
		//----------------------------------------------------------
		static int del_c0(ref Byte[] dst, Byte[] src, int len_src)
		{
			int i;
			int j = 0;
			Byte b;
			dst[j++] = src[0];
			for (i = 1; i < len_src; i++)
			{
				b = src[i];
				// 0xC1 becomes C0 01, the inverse of RiRec0.rest_c0.
				if ((b == 0xc0) || (b == 0xc1) || (b == 0xc2))
				{
					dst[j++] = 0xc0;
					dst[j++] = (Byte)(b ^ 0xc0);
				}
				else
				{
					dst[j++] = b;
				}
			}
			return j;
		}

		static int pack_ri(ref Byte[] dst, Byte[] src, int len_src)
		{
			int ret, len;
			UInt16 sum = 0;
			byte[] buf = new byte[256];
			len = Str.strncpy4(ref buf, 0, src, 0, len_src);
			sum = Str.calc_crc_ccitt(buf, len);
			// The CRC is computed over the unescaped frame and appended low byte first, the order
			// check_ss_ri reads back.
			buf[len++] = (Byte)(sum & 0xff);
			buf[len++] = (Byte)((sum >> 8) & 0xff);
			ret = del_c0(ref dst, buf, len);
			return ret;
		}

		public static void SendRfRi()
		{
			int i;
			int len;
			byte u;
			int is8x8 = 1;
			byte[] buf = new byte[512];
			byte[] buf_pack = new byte[512];
			u = (Byte)((TrCmd >> 8) & 0xff);
			if (u != 0)
			{
				is8x8 = 2;
			}
			//== буффер команды
			len = 0;
			buf[len++] = 0xc1; //=== это команда
			buf[len++] = TrDest; //== кому This? dest ri
			buf[len++] = TrAddress;
			buf[len++] = TrRepeat;
			// The length counts the payload plus one or two command bytes: TrCmd 0x7F05 with 3
			// payload bytes gives 5, followed by 7F 05.
			buf[len++] = (Byte)(RiLenSend + is8x8);
			if (u != 0)
			{
				buf[len++] = u;
			}
			buf[len++] = (Byte)(TrCmd & 0xff);
			if (RiLenSend != 0)
			{
				//== буффер содержимого
				len = len + Str.strncpy4(ref buf, len, RiSend0.RiBufSend, 0, RiLenSend);
			}
			RiLog0.LogSend0(TrCmd, buf, len);
			i = pack_ri(ref buf_pack, buf, len);
			SerPort.WrPort(buf_pack, i);
		}
		//-----------------------------------------------------------------
		static Int32 pack_ri_boot(ref Byte[] dst, Byte[] src, int len_src)
		{
			int ret, len;
			UInt16 sum = 0;
			byte[] buf = new byte[256];
			ret = 0;
			// The CRC skips the 0xFA start byte, which is copied in front unchanged.
			len = Str.strncpy4(ref buf, 0, src, 1, len_src - 1);
			sum = Str.calc_crc_ccitt(buf, len);
			buf[len++] = (Byte)(sum & 0xff);
			buf[len++] = (Byte)((sum >> 8) & 0xff);
			dst[ret++] = src[0];
			ret += Str.strncpy4(ref dst, 1, buf, 0, len);
			return ret;
		}

		public static void SendRfRiBoot()
		{
			int i;
			int len;
			byte[] buf = new byte[512];
			byte[] buf_pack = new byte[512];
			len = 0;
			buf[len++] = 0xFA; //=== это команда
			buf[len++] = (Byte)(RiLenSend + 3);
			buf[len++] = (Byte)TrCmd; //==cmd
			if (RiLenSend != 0)
			{
				//== буффер содержимого
				len = len + Str.strncpy4(ref buf, len, RiSend0.RiBufSend, 0, RiLenSend);
			}
			RiLog0.LogSend0(0xFA, buf, len);
			i = pack_ri_boot(ref buf_pack, buf, len);
			Tracex.x("Send0.SendRfRiBoot, cmd={0} len={1}", TrCmd, i);
			SerPort.WrPort(buf_pack, i);
		}
	}
}
