/*
 * Routes a parsed payload to its handler. The route comes from RiSend0.TrCmd, the command last
 * sent, not from the payload. Device-file replies are decoded here into channel use, channel map,
 * channel type and version data. RI replies go to the Mes_* handlers by class and message number,
 * and both paths set RiRec0.RecAns to end the sender's wait.
 */
using System;

namespace SylaRa
{
	class RiRec1
	{
		public static void rec_message(byte[] buf, int len)
		{
			if (RiSend0.TrDest == 57)
				rec_message_nv(buf, len);
			else
				rec_message_ri(buf, len);
		}
		//-----------------------------------------------------------------
		public static void rec_message_ri(byte[] buf, int len)
		{
			UInt16 cmd;
			int id = 255; //== незаполненным классам класс = 255
			int i, mes;
			int is_trace = 0;
			cmd = RiSend0.TrCmd;
			// Bits 5 to 7 give the class group: for 0x41, (0x41 >> 5) & 7 = 2 gives class 3, and
			// message 0x01 goes to Mes_01.mes_01. A high byte of 0x7F overrides this with class 0,
			// group 3 is dispatched on the whole command, and groups 5 to 7 keep 255.
			i = (cmd >> 5) & 0x07;
			if ((cmd & 0xff00) == 0x7f00) id = 0; //== TICkKdc
			else if (i == 0) id = 1; //== tic_clain
			else if (i == 1) id = 2; //== tic_clxiao
			else if (i == 2) id = 3; //== tic_clme
			else if (i == 3)
				is_trace = 1;
			else if (i == 4) id = 4; //== tic_clkoord
			if (is_trace == 0)
			{
				// An out-of-range class returns before RecAns is set, so the sender sees no
				// answer.
				if (id >= Ri.RI_MAX_CLASS)
				{
					Tracex.x("cla ??? {0} ", id);
					return;
				}
				mes = (cmd & 0x1f);
				if (mes == 0x15)
					Mes_14.mes_15(id, buf, len);
				else if (mes == 0x14) //==CmdGetAdress)
					Mes_14.mes_14(id, buf, len);
				else if (mes == 0x0f)
					Mes_0f.mes_0f(buf, len); //== контроль связи после старта id
				else if (mes == 0x0a)
					Mes_0a.mes_0a(buf, len); //== отклик контроля связи для повторителя
				else if (mes == 0x0e)
					Mes_0e.mes_0e(buf, len); //== начало программирования
				else if (mes == 0x01)
					Mes_01.mes_01(buf, len);
				else if (mes == 0x0c)
					Mes_01.mes_0c(buf, len);
				else if (mes == 0x1e)
					Mes_01.mes_1e(buf, len);
				else if (mes == 0x12)
					Mes_01.mes_12(buf, len);
				else if (RiSend2.IsCmdWithWaitAns(mes))
					Mes_02.mes_02(mes, buf, len);
			}
			else
			{
				if (cmd == 0x61)
					Mes_6x.mes_61(buf, len);
				else if (cmd == 0x69)
					Mes_69.mes_69(buf, len);
				else if (cmd == 0x63)
					Mes_6x.mes_63(buf, len);
				else if (cmd == 0x62)
					Mes_6x.mes_62(buf, len);
				else if (cmd == 0x64)
					Mes_6x.mes_64(buf, len);
				else if (cmd == 0x6c)
					Mes_6x.mes_6c(buf, len);
				else if (cmd == 0x60)
					Mes_6x.mes_60(buf, len);
			}
			RiRec0.RecAns = 1;
		}
		//-------------------------------------------------------------------
		public static void rec_message_nv(byte[] src, int len)
		{
			UInt16 cmd;
			byte[] buf = new byte[16];
			int index, n, m, k;
			cmd = RiSend0.TrCmd;
			int cla = Ri.ou_class_for_req;
			if (cmd == 0x12)
			{
				int cnt_use = len;
				for (index = 0; index < cnt_use; index++)
				{
					m = src[index];
					for (n = 0; n < 8; n++)
					{
						k = index * 8 + n;
						// Bit n of byte index marks channel index*8+n as used; byte 1 = 0x05 marks
						// channels 8 and 10.
						if ((m & (1 << n)) != 0)
						{
							RiNv.set_nv_use(cla, k);
						}
					}
				}
			}
			else if (cmd == 0x11)
			{
				RfDevices.ClrNvChan(Ri.ou_class_for_req);
				int cnt = len / 4;
				for (index = 0; index < cnt; index++)
				{
					// Each 4-byte record is k followed by three fields, the first and third
					// converted from 1-based to 0-based; a trailing partial record is ignored.
					Str.strncpy4(ref buf, 0, src, index * 4, 4);
					k = buf[0];
					RfDevices.SetNvChan(buf[1] - 1, buf[2], buf[3] - 1, k, Ri.ou_class_for_req);
				}
				RfDevices.SetNvChanEnd(Ri.ou_class_for_req);
			}
			else if (cmd == 0x15)
			{
				k = len;
				for (index = 0; index < k; index++)
				{
					int type = src[index];
					RiNv.set_nv_type(cla, index, type);
				}
			}
			else if (cmd == 0x21) //== версию считаем только при старте
			{
				RiLog.Debug3(" [ri] mes_21, vers {0:X2} {1:X2} {2:X2} ", src[0], src[1], src[6]);
				RiKoords.SetNvVers(src, 0, len);
			}
			RiRec0.RecAns = 1;
		}
	}
}
