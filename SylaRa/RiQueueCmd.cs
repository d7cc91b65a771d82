/*
 * A queue of commands with a retry count; RiQueue.DelQueue adds requests here whose send returned
 * 7. Callers read entries by position and report each outcome through ResultSend. DelQueue
 * renumbers so that Ind equals the list position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SylaRa
{
	internal class Qcmd
	{
		public Int32 Ind;
		public Int32 cmd;
		public Int32 ri;
		public Int32 cla;
		public Int32 chan;
		public Int32 mes;
		public byte[] buf = new byte[16];
		public Int32 len_buf;
		public Int32 cnt; //== Количество попыток отправки
		public bool post_info; //== опрашиваем прибор - послать запрос состояния
		//== Индекс в очереди, Команда, Ри, Класс, Канал, Буфер с данными, Количество данных
		public Qcmd(Int32 ind, Int32 cmd, Int32 ri, Int32 cla, Int32 chan, byte[] buf1, int len_buf, bool post_info)
		{
			int i;
			this.Ind = ind;
			this.cmd = cmd;
			this.ri = ri;
			this.cla = cla;
			this.chan = chan;
			mes = buf1[0];
			this.post_info = post_info;
			// len_buf must not exceed 16, the size of buf, and buf1 must hold at least one byte
			// for mes.
			for (i = 0; i < len_buf; i++)
			{
				buf[i] = buf1[i];
			}
			this.len_buf = len_buf;
		}
	}

	internal class RiQueueCmd
	{
		static List<Qcmd> lqa = new List<Qcmd>();
		static List<Qcmd> lqa_temp = new List<Qcmd>();

		public static void Clear()
		{
			lqa.Clear();
			lqa_temp.Clear();
		}

		public static void AddQueue(Int32 cmd, Int32 ri, Int32 cla, Int32 chan, Byte[] buf, Int32 len_buf, bool post_info)
		{
			Qcmd q = new Qcmd(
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

		public static void DelQueue(int ind)
		{
			if (lqa.Count == 1)
			{
				RiQueueCmd.Clear();
				return;
			}
			lqa_temp.Clear();
			int px2 = 0;
			for (int i = 0; i < lqa.Count; i++)
			{
				Qcmd q = lqa[i];
				if (q.Ind != ind)
				{
					// Renumbering while filtering keeps Ind equal to position: deleting Ind 1 from
					// 0, 1, 2 leaves 0, 1.
					q.Ind = px2++;
					lqa_temp.Add(q);
				}
			}
			lqa.Clear();
			int l = lqa_temp.Count;
			for (int i = 0; i < l; i++)
			{
				lqa.Add(lqa_temp[i]);
			}
		}

		public static bool ResultSend(Qcmd q, int res)
		{
			bool is_del = false;
			// Result 7 counts a failed attempt, and the command stays until the sixth such result,
			// when it is dropped and true returned. Any other result drops it at once.
			if (res != 7)
			{
				is_del = true;
				DelQueue(q.Ind);
			}
			else
			{
				q.cnt++;
				if (q.cnt >= 6)
				{
					DelQueue(q.Ind);
					is_del = true;
				}
			}
			return is_del;
		}

		public static Qcmd GetMesFromQueue(int ind)
		{
			if (lqa.Count == 0)
			{
				return null;
			}
			if (lqa.Count <= ind)
			{
				return null;
			}
			return lqa[ind];
		}

		public static int GetQueueCount()
		{
			return lqa.Count;
		}

		public static Boolean IsQueue()
		{
			if (lqa.Count != 0)
				return true;
			else
				return false;
		}
	}
}
