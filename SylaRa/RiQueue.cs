/*
 * A list of pending device requests kept in arrival order. GetMesFromQueue reads the head and
 * leaves it in place. The caller then reports the send result through ResultSend, which removes
 * the entry and, for result 7, hands a copy to RiQueueCmd. Each entry's Ind equals its list
 * position, and DelQueue renumbers after every removal to keep it so.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SylaRa
{
	internal class Qdev
	{
		public Int32 Ind;
		public Int32 cmd;
		public Int32 ri;
		public Int32 cla;
		public Int32 chan;
		public Int32 mes;
		public byte[] buf = new byte[16];
		public Int32 len_buf;
		public bool post_info; //== опрашиваем прибор - послать запрос состояния
		public int q2;
		//== Индекс в очереди, Команда, Ри, Класс, Канал, Информационный байт данной команды
		public Qdev(Int32 ind, Int32 cmd, Int32 ri, Int32 cla, Int32 chan, Int32 mes, bool post_info)
		{
			this.Ind = ind;
			this.cmd = cmd;
			this.ri = ri;
			this.cla = cla;
			this.chan = chan;
			this.mes = mes;
			this.post_info = post_info;
			// This form stores only the low byte of mes, as a one-byte payload.
			buf[0] = (byte)(mes & 0xff);
			len_buf = 1;
		}

		public Qdev(Int32 ind, Int32 cmd, Int32 ri, Int32 cla, Int32 chan, Byte[] buf1, Int32 len_buf, bool post_info)
		{
			int i;
			this.Ind = ind;
			this.cmd = cmd;
			this.ri = ri;
			this.cla = cla;
			this.chan = chan;
			// buf1 must hold at least one byte, and len_buf may be at most 16, the size of buf.
			mes = buf1[0];
			for (i = 0; i < len_buf; i++)
			{
				buf[i] = buf1[i];
			}
			this.len_buf = len_buf;
			this.post_info = post_info;
		}
	}

	internal class RiQueue
	{
		static List<Qdev> lqa = new List<Qdev>();
		/// <summary>
		/// Scratch list for DelQueue; AddQueue also appends to it, but DelQueue clears it before
		/// use.
		/// </summary>
		static List<Qdev> lqa_temp = new List<Qdev>();

		public static void Clear()
		{
			lqa.Clear();
			lqa_temp.Clear();
		}
		public static void AddQueue(Int32 cmd, Int32 ri, Int32 cla, Int32 chan, Int32 mes, bool post_info)
		{
			Qdev q = new Qdev(
				lqa.Count,
				cmd,
				ri,
				cla,
				chan,
				mes,
				post_info
			);
			lqa.Add(q);
			lqa_temp.Add(q);
		}
		public static void AddQueue(CmdRi cmd, Int32 ri, Int32 cla, Int32 chan, Int32 mes, bool post_info)
		{
			AddQueue((Int32)cmd, ri, cla, chan, mes, post_info);
		}
		//== Индекс в очереди, Команда, Ри, Класс, Канал, Буфер с данными, Количество данных
		public static void AddQueue(Int32 cmd, Int32 ri, Int32 cla, Int32 chan, Byte[] buf, Int32 len_buf, bool post_info)
		{
			Qdev q = new Qdev(
				lqa.Count,
				cmd,
				ri,
				cla,
				chan,
				buf,
				len_buf,
				post_info
			);
			lqa.Add(q);
			lqa_temp.Add(q);
		}

		public static void DelQueue(Qdev q_del, bool move)
		{
			if (move)
			{
				RiQueueCmd.AddQueue(q_del.cmd, q_del.ri, q_del.cla, q_del.chan, q_del.buf, q_del.len_buf, q_del.post_info);
			}
			// With one entry left, the queue is emptied without comparing Ind.
			if (lqa.Count == 1)
			{
				RiQueue.Clear();
				return;
			}
			lqa_temp.Clear();
			int px2 = 0;
			for (int i = 0; i < lqa.Count; i++)
			{
				Qdev q = lqa[i];
				if (q.Ind != q_del.Ind)
					lqa_temp.Add(q);
			}
			lqa.Clear();
			for (int i = 0; i < lqa_temp.Count; i++)
			{
				Qdev q = lqa_temp[i];
				q.Ind = px2++;
				lqa.Add(q);
			}
		}

		public static bool ResultSend(Qdev q, int res)
		{
			bool is_del = false;
			// Result 7 moves the request to the command queue and returns false; any other result
			// drops it and returns true.
			if (res == 7)
			{
				DelQueue(q, true);
			}
			else
			{
				DelQueue(q, false);
				is_del = true;
			}
			return is_del;
		}

		public static Qdev GetMesFromQueue()
		{
			Qdev q;
			if (lqa.Count == 0)
			{
				return null;
			}
			q = lqa[0];
			RiLog.Debug3
				(" send cmd={0:X2}", q.cmd);
			return q;
		}

		public static Boolean IsQueue()
		{
			if (lqa.Count > 0)
				return true;
			else
				return false;
		}
	}
}
