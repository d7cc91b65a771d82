/*
 * Parses received frames and hands their payload to RiRec1.rec_message. ReadMessage picks the
 * parser from RiSend0.TrDest: device-file reads, boot loader replies or ordinary RI replies.
 * RecAns is the flag the Send1 methods poll: ScWait clears it before sending, and a parsed reply
 * sets it.
 */
using System;

namespace SylaRa
{
	class RiRec0
	{
		public static int RecAns;
		public static int WaitAns;

		//-----------------------------------------------------------------
		public static void ScWait()
		{
			RecAns = 0;
			WaitAns = 1;
		}
		//----------------------------------------------------
		static int rest_c0(ref Byte[] dst, Byte[] src, int len_src)
		{
			int i;
			int j = 0;
			Byte b;
			dst[j++] = src[0];
			for (i = 1; i < len_src; i++)
			{
				b = src[i];
				if (b == 0xc0)
				{
					i++;
					dst[j++] = (Byte)(src[i] ^ 0xc0);
				}
				else
				{
					dst[j++] = b;
				}
			}
			return j;
		}

		static int check_ss_ri(Byte[] src, int len_src)
		{
			UInt16 sum1, sum2 = 0;

			if (len_src < 5)
				return 0;
			// The last two bytes are a little-endian CRC-CCITT over all preceding unescaped bytes;
			// frames under 5 bytes are rejected.
			sum1 = (UInt16)((src[len_src - 1] << 8) + src[len_src - 2]);
			sum2 = Str.calc_crc_ccitt(src, len_src - 2);
			if (sum1 != sum2)
			{
				RiLog.Debug1("[ri] err sum, sum1={0:X4} sum2={1:X4}", sum1, sum2);
				return 0;
			}
			return 1;
		}

		public static Int32 ReadMessageRi(byte[] src, int len_src)
		{
			int i;
			int len_one;
			Byte[] buf = new Byte[1024];
			Byte[] buf_temp = new Byte[1024];
			RiLog0.LogRec0(src, len_src);
			if (src[0] != 0xc2)
			{
				return 0;
			}
			if (src[1] != RiSend0.TrDest)
			{
				RiLog0.TraceLog("err, src[1] != TrDest", new Object[] { });
				return 0;
			}
			// A TrAddress of 0 accepts a reply from any address.
			if (src[2] != RiSend0.TrAddress)
			{
				if (RiSend0.TrAddress != 0)
				{
					RiLog0.TraceLog("err, src[2] != TrAddr", new Object[] { });
					return 0;
				}
			}
			len_src = rest_c0(ref buf, src, len_src);
			i = check_ss_ri(buf, len_src);
			if (i == 0)
			{
				return 0;
			}
			// Byte 4 is the payload length, and 7 is the 5 header bytes plus 2 CRC bytes. A
			// 12-byte unescaped frame with byte 4 = 5 copies bytes 5 to 9. A mismatch is only
			// logged unless the stated length runs past the frame.
			len_one = buf[4];
			len_src = len_src - 7;
			if (len_one != len_src)
			{
				RiLog0.TraceLog("err, len_one != len {0} {1}", len_one, len_src);
			}
			for (i = 0; i < len_one; i++)
			{
				if (i >= len_src)
				{
					RiLog0.TraceLog("err, len in src > len {0} {1}", len_one, len_src);
					return 0;
				}
				buf_temp[i] = buf[i + 5];
			}
			RiLog0.LogRec1(buf_temp, len_one);
			RiRec1.rec_message(buf_temp, len_one);
			return 1;
		}

		public static Int32 ReadMessageFromNv(byte[] src, int len_src)
		{
			int i;
			int len_one;
			Byte[] buf = new Byte[4096];
			Byte[] buf_temp = new Byte[4096];
			RiLog0.LogRec0(src, len_src);
			if (src[0] != 0xc2)
			{
				return 0;
			}
			if (src[2] != RiSend0.TrAddress)
			{
				return 0;
			}
			len_src = rest_c0(ref buf, src, len_src);
			i = check_ss_ri(buf, len_src);
			if (i == 0)
			{
				return 0;
			}
			// Device-file replies carry a 16-bit big-endian length in bytes 3 and 4, and skip the
			// TrDest check.
			len_one = (buf[3] << 8) + buf[4];
			if (len_one + 7 > len_src)
			{
				RiLog0.TraceLog("err, len in src > len {0} {1}", len_one, len_src);
				return 0;
			}
			for (i = 0; i < len_one; i++)
			{
				buf_temp[i] = buf[i + 5];
			}
			RiLog0.LogRec1(buf_temp, len_one);
			RiRec1.rec_message(buf_temp, len_one);
			return 1;
		}

		public static Int32 ReadMessageBoot(byte[] src, int len_src)
		{
			int cmd = 0;
			int i;
			int len_one;
			int n;
			byte[] buf = new byte[1024];
			byte[] buf_temp = new Byte[1024];
			RiLog0.LogRec0(src, len_src);
			Tracex.h8("ans: ", src, 0, len_src);
			if (src[0] != 0xFA)
			{
				return 0;
			}
			n = Str.strncpy4(ref buf, 0, src, 0, len_src);
			// Boot replies are copied without unescaping or a checksum check. Byte 1 gives the
			// frame length, and the payload starts at byte 2, so it begins with the command byte.
			len_src = buf[1] - 2;
			len_one = len_src - 2;
			if (len_one != len_src)
			{
				RiLog0.TraceLog("err, len_one != len {0} {1}", len_one, len_src);
			}
			cmd = buf[2];
			for (i = 0; i < len_one; i++)
			{
				buf_temp[i] = buf[i + 2];
			}
			if (cmd == 2)
			{ //== отладочная команда выход  из загрузчика
				RiSend0.BootEnd = 1;
			}
			RiLog0.LogRec1(buf_temp, len_one);
			RiRec1.rec_message(buf_temp, len_one);
			// Only commands 0 and 2 return 1 here, but ReadMessage ignores the return value.
			switch (cmd)
			{
				case 0:
				case 2:
					RiRec0.RecAns = 1;
					return (1);
			}
			return (0);
		}

		public static Int32 ReadMessage(byte[] src, int len_src)
		{
			if (RiSend0.TrDest == 57)
			{
				//== это чтение из файла
				ReadMessageFromNv(src, len_src);
			}
			else if (RiSend0.TrDest == 250)
			{
				ReadMessageBoot(src, len_src);
			}
			else
			{
				ReadMessageRi(src, len_src);
			}
			return 1;
		}
	}
}
